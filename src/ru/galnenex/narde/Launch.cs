/*
 * Decides between the auth screen and the main flow: guests get on_show_auth, and anyone else goes
 * straight to init. The login button fires an auth request chosen by system language. A successful
 * auth stores the auth type, loads the user's data, then re-enters init through the guest button
 * path; a failed one re-enables both buttons.
 */
using ru.galnenex.logic;
using ru.galnenex.narde;
using UnityEngine;

namespace ru.galnenex.narde
{
	public class Launch: NardiUnityLogicAdvanced
	{
		public Launch()
		{
		}

        public override void OnEnter(params object[] args)
        {
            if (Controller.AuthType == AuthType.Guest)
            {
                ParentAdvanced.DoGlobalEvent(this, "on_show_auth");
            }
            else
            {
                ParentAdvanced.SetActiveLogic("init");
            }
        }

        public override void Btn(params object[] args)
        {
            // All buttons are disabled before handling, which is why end_auth_fail has to
            // re-enable them.
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");

			switch((string)args[0])
			{
				case "btn_VKontakteBtn":
                    // Russian, Ukrainian and Belarusian system languages get on_auth_vk; any other
                    // language gets on_auth_fb.
                    if (Application.systemLanguage == SystemLanguage.Russian ||
                        Application.systemLanguage == SystemLanguage.Ukrainian ||
                        Application.systemLanguage == SystemLanguage.Belarusian)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_auth_vk");
                    }
                    else
                        ParentAdvanced.DoGlobalEvent(this, "on_auth_fb");
					break;
                case "btn_GuestBtn":
                    ParentAdvanced.SetActiveLogic("init");
					break;
			}
		}
        
        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + args[0].ToString());
            object[] prms = args[1] as object[];
			switch((string)args[0])
            {
				case "end_auth_ok":
                    // prms[1] carries the auth type as an int and prms[0] the string passed on to
                    // GetUserData.
                    Controller.AuthType = (AuthType)((int)prms[1]);
                    StaticHelpers.GetUserData(Controller, Controller.AuthType, (string)prms[0]);
                    Btn("btn_GuestBtn");
					break;
				case "end_auth_fail":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "VKontakteBtn", "GuestBtn");
					break;
			}
        }

        public override void OnExit(params object[] args)
        {
            // Whichever path leaves this logic, CanSend130 is set and the auth screen hidden.
            StaticHelpers.CanSend130 = true;
            ParentAdvanced.DoGlobalEvent(this, "on_hide_auth");
        }
    }
}
