/*
 * Runs the player-versus-player menu and tracks whether online play is available. OnEnter keeps
 * the online button disabled and resets the flags. End receives the master-server connection
 * results and enables online play half a second after a successful reply. A failure, a socket
 * timeout, or ten seconds without a reply in OnUpdate instead queues "DC" and shows the offline
 * status. End and OnUpdate share gotresponse so the offline fallback cannot fire after a reply.
 */
using UnityEngine;
using ru.galnenex.logic;

namespace ru.galnenex.narde
{
    public class PVPMenu : NardiUnityLogicAdvanced
    {

        /// <summary>
        /// Last connection result, shown when end_late_mp_available arrives.
        /// </summary>
        private bool status;
        private bool gotresponse;
        /// <summary>
        /// Set when the player picks online play, so OnExit does not leave the room.
        /// </summary>
        private bool isOnline;
        /// <summary>
        /// Seconds since entry, counted only while no reply has arrived.
        /// </summary>
        private float counter;

        public override void OnEnter(params object[] args)
        {
            status = false;
            gotresponse = false;
            counter = 0;
            isOnline = false;

            ParentAdvanced.DoGlobalEvent(this, "on_fade", 0.5f);
            // The online button stays disabled until the connection succeeds.
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "OnlineBtn" });
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "HotSeatBtn", "MainMenu", "BTBtn" });
            ParentAdvanced.DoGlobalEvent(this, "on_show_pvp", true);
            ParentAdvanced.DoGlobalEvent(this, "on_show_check_status");
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_OnlineBtn":
                    MainSettings.GA.LogScreen("raitinggame");
                    isOnline = true;
                    ParentAdvanced.SetActiveLogic("moneygames");
                    break;
                case "btn_HotSeatBtn":
                    ParentAdvanced.SetActiveLogic("game", true, string.Empty); //HOTSEAT
                    break;
                case "btn_BTBtn":
                    ParentAdvanced.SetActiveLogic("btmenu");
                    break;
                case "btn_MainLobbyBtn":
                    ParentAdvanced.SetActiveLogic("mainmenu");
                    break;
            }
        }

        public override void OnExit(params object[] args)
        {
            // Leaves the room only when heading somewhere other than online play while the network
            // is up.
            if (!isOnline && StaticHelpers.NetworkIsConnected)
                ParentAdvanced.DoGlobalEvent(this, "on_leave_room", "3");
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + args[0].ToString());
            // Null when args[1] is not an object array; every branch that reads dLogic needs one.
            object[] dLogic = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_game_background":
                    break;
                case "end_main_connect":
                    // On success, the online button comes on after a 0.5-second pause and a player
                    // count is requested.
                    if ((bool)dLogic[0])
                    {
                        gotresponse = true;
                        status = (bool)dLogic[0];
                        if ((bool)dLogic[0])
                            ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 0.5f, "end_late_mp_available");
                        else
                            ParentAdvanced.DoGlobalEvent(this, "on_set_online_status", (bool)dLogic[0]);
                        ParentAdvanced.DoGlobalEvent(this, "on_get_count_players", "130|05");
                    }
                    else
                    {
                        // "DC" is queued for processing through MainSettings.inCommands.
                        MainSettings.inCommands.Enqueue("DC");
                        ParentAdvanced.DoGlobalEvent(this, "on_set_online_status", false);
                        break;
                    }
                    break;
                case "end_late_mp_available":
                    ParentAdvanced.DoGlobalEvent(this, "on_set_online_status", status);
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "OnlineBtn" });
                    break;
                case "end_socket_timeout":
                    // Acts only if no reply has arrived, so a late timeout cannot override a
                    // success.
                    if (!gotresponse)
                    {
                        MainSettings.inCommands.Enqueue("DC");
                        ParentAdvanced.DoGlobalEvent(this, "on_set_online_status", false);
                    }
                    break;
                case "end_transition_btns":
                    // Connects only when MainSettings.IP is non-empty.
                    if (MainSettings.IP.Length > 0)
                        ParentAdvanced.DoGlobalEvent(this, "on_main_connect", new object[] { MainSettings.MasterServer, MainSettings.MASTER });
                    break;
                case "end_internet_status_changed":
                    if (!(bool)dLogic[0] && !gotresponse)
                        End("end_transition_btns", new object[1]);
                    break;
            }
        }

        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Btn("btn_MainLobbyBtn");
            }
            if (!gotresponse)
            {
                counter += Time.deltaTime;
                // The timeout fires once: setting gotresponse stops the counter after the first 10
                // seconds.
                if (counter >= 10)
                {
                    MainSettings.inCommands.Enqueue("DC");
                    ParentAdvanced.DoGlobalEvent(this, "on_set_online_status", false);
                    gotresponse = true;
                }
            }
        }
    }
}
