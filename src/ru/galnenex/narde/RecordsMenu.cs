/*
 * Shows the records screen with only the leaderboard and main-menu buttons enabled, and returns to
 * "mainmenu" on the lobby button. OnExit disables the buttons and hides the records view.
 */
using UnityEngine;
using ru.galnenex.logic;

namespace ru.galnenex.narde
{
    public class RecordsMenu : NardiUnityLogicAdvanced
    {

        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_fade", 0.5f);
            // All other buttons stay disabled while this screen is active.
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "LeaderboardBtn", "MainMenu" });
            ParentAdvanced.DoGlobalEvent(this, "on_show_records", true);
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_MainLobbyBtn":
                    ParentAdvanced.SetActiveLogic("mainmenu");
                    break;
            }
        }

        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
            ParentAdvanced.DoGlobalEvent(this, "on_show_records", false);
        }

        public override void OnUpdate(params object[] args)
        {

        }
    }
}
