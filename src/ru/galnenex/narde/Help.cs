/*
 * Shows the help screen and fills it with seven localized section titles on entry. Every button
 * plays a sound and is then handed to the base menu logic. End events go to the base as well,
 * except end_rule_section, which is dropped.
 */
using System;
using ru.galnenex.logic;
using ru.galnenex.narde;
using ru.galnenex.utils;
using UnityEngine;

namespace ru.galnenex.narde
{
    public class Help : MenuLogicBase
    {
        public Help()
        {
        }

        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_show_help");
            ParentAdvanced.DoGlobalEvent(this, "on_set_help",
                TextManager.GetString("Setup"),
                TextManager.GetString("Object"),
                TextManager.GetString("Movement"),
                TextManager.GetString("Moving off the \"head\""),
                TextManager.GetString("No hitting"),
                TextManager.GetString("Bearing off"),
                TextManager.GetString("Scoring"));
        }

        public override void Btn(params object[] args)
        {
            // The switch has only a default, so every button, after the sound, reaches base.Btn.
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                default:
                    base.Btn(args);
                    break;
            }
        }

        public override void End(params object[] args)
        {
            object[] prms = args[1] as object[];
            switch ((string)args[0])
            {
                // Section selection is accepted here with no further action.
                case "end_rule_section":
                    break;

                default:
                    base.End(args);
                    break;
            }
        }
    }
}
