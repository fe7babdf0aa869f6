/*
 * Shows the dice roll statistics after a multiplayer game and lets either player's roll record be
 * copied to the clipboard. Back, Escape, or a rematch or statistics end event returns to the
 * mp_end state.
 */
using UnityEngine;

namespace ru.galnenex.narde
{
    public class MPEndDiceStat : EndGameBase
    {
        public MPEndDiceStat()
        {
        }

        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_roll_statistic_show");
            // Every button is disabled first, so only the listed ones stay usable while the panel
            // is open.
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "MenuOn", "MenuOff", "Copy", "Back" });
        }

        private void Copy(string text)
        {
            StaticHelpers.CopyClipboard(text);
        }

        public override void Btn(params object[] args)
        {
            switch ((string)args[0])
            {
                case "btn_CopyMe":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                    // rolls comes from EndGameBase. The own-copy button copies index 0 and the
                    // opponent button copies index 1.
                    Copy(rolls[0]);
                    break;
                case "btn_CopyOpp":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                    Copy(rolls[1]);
                    break;
                case "btn_Back":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                    ParentAdvanced.DoGlobalEvent(this, "on_roll_statistic_hide");
                    // The panel is hidden before switching back to the mp_end state.
                    ParentAdvanced.SetActiveLogic("mp_end");
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + args[0].ToString());

            switch ((string)args[0])
            {
                case "end_rematch_response":
                case "end_rematch_invite":
                case "end_stat_set":
                    // These events close the panel and return to mp_end before the base handles
                    // them. Any other end event is neither acted on nor passed to the base.
                    Btn("btn_Back");
                    base.End(args);
                    break;
            }
        }
        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Btn("btn_Back");
            }
        }

        public override void OnExit(params object[] args)
        {
            // Disables the Copy and Back buttons and hides the panel however the state is left,
            // not only through Back.
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Copy", "Back" });
            ParentAdvanced.DoGlobalEvent(this, "on_roll_statistic_hide");
        }
    }
}
