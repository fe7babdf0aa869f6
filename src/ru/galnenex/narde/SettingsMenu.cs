/*
 * Shows the settings screen and maps its buttons to other logics: dice statistics opens
 * "dicestatoverall", and account opens "registration", whose default return block is "settings".
 */
using UnityEngine;
using ru.galnenex.logic;

namespace ru.galnenex.narde
{
    public class SettingsMenu : MenuLogicBase
    {

        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_show_settings");
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                // Sound and help clicks only play the button sound, and they are kept out of
                // base.Btn.
                case "btn_SoundBtn":
                    break;
                case "btn_HelpMarkBtn":
                    break;
                case "btn_DiceStatBtn":
                    ParentAdvanced.SetActiveLogic("dicestatoverall");
                    break;
                case "btn_AccountBtn":
                    ParentAdvanced.SetActiveLogic("registration");
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }
    }
}
