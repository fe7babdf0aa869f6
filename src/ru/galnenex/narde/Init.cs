/*
 * Returns the app to the main menu. On entry it leaves any game-server room, clears the room ID
 * and the in-game and time-sync flags, and asks for the menu to be built. When end_menu_created
 * arrives, it logs the screen, pushes the player's stats and selected button, and hands control to
 * the moneygames logic.
 */
using UnityEngine;
using ru.galnenex.narde;

namespace ru.galnenex.narde
{
    public class Init : MenuLogicBase
    {
        private bool showprompt = false;
        public Init()
        {
        }

        public override void OnEnter(params object[] args)
        {
            MainSettings.InGame = false;

            // The room is left only when connected to the game server, not to any other server.
            if (StaticHelpers.NetworkIsConnected && PhotonNetwork.Server == ServerConnection.GameServer)
                ParentAdvanced.DoGlobalEvent(this, "on_leave_room", "3");

            Nardi.Instance.RoomUUID = string.Empty;
            ParentAdvanced.DoGlobalEvent(this, "on_create_main_menu");
            StaticHelpers.InGame = false;
            StaticHelpers.TimeSynced = false;
            StaticHelpers.SyncTimerCounter = 0;
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------======= " + (string)args[0] + "=======--------");
            switch ((string)args[0])
            {
                // end_created_mainmenu is acknowledged with no action; only end_menu_created
                // continues the flow.
                case "end_created_mainmenu":
                    break;


                case "end_menu_created":


                    MainSettings.GA.LogScreen("mainmenu");

                    ParentAdvanced.DoGlobalEvent(this, "on_set_stat",
                        Controller.Wins,
                        Controller.Mars,
                        Controller.Lose,
                        Controller.LoseMars,
                        Controller.Games,
                        Controller.WinStreak);

                    ParentAdvanced.DoGlobalEvent(this, "on_select_btn", menu);
                    ParentAdvanced.SetActiveLogic("moneygames");

                    break;
            }
        }
    }
}
