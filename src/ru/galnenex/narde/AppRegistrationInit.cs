/*
 * Drives the account-registration screen, which binds a social login to the game server and can
 * also unbind it. Btn turns clicks into global events for the sign-in providers, and End receives
 * their results. A successful sign-in loads user data and sends an "init" request; a 5-second
 * pause event then comes back as end_late_bind and resends until ExecuteResponse sees the "init"
 * reply. sentBindReq and bindRetry are shared by End and ExecuteResponse, and unbinding has a
 * matching gotUnbindResp/unbindRetry loop. Closing returns to the logic named by nameBlock.
 */
using UnityEngine;
using System.Collections.Generic;
using ru.galnenex.logic;
using ru.galnenex.narde;
using Newtonsoft.Json;

namespace ru.galnenex.narde
{
    public class AppRegistrationInit : NardiUnityLogicAdvanced
    {

        /// <summary>
        /// Logic to reactivate on back, close or end_close; OnEnter resets it on each entry, so a
        /// previous caller's value never carries over.
        /// </summary>
        private string nameBlock = "settings";
        /// <summary>
        /// True while an init request waits for its reply; ExecuteResponse clears it, which turns
        /// any later end_late_bind timer into a no-op.
        /// </summary>
        private bool sentBindReq;
        /// <summary>
        /// Resends left after the first init request; 3 allows at most four requests in all.
        /// </summary>
        private int bindRetry = 3;
        private bool gotUnbindResp;
        private int unbindRetry = 3;

        public override void OnEnter(params object[] args)
        {
            // args[0] must be a string when present, since the cast is direct.
            if (args.Length > 0)
                nameBlock = (string)args[0];
            else
                nameBlock = "settings";
            ParentAdvanced.DoGlobalEvent(this, "on_show_registration");
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_BackBtn":
                case "btn_CloseBtn":
                    ParentAdvanced.SetActiveLogic(nameBlock);
                    break;
                case "btn_RenameBtn":
                    // Renaming needs a user name from an earlier sign-in; without one, the fail
                    // message is shown instead of the input field.
                    if (Controller.UserName.Length > 0)
                        ParentAdvanced.DoGlobalEvent(this, "on_select_inputfield");
                    else
                        ParentAdvanced.DoGlobalEvent(this, "on_show_fail", "*Сперва необходимо залогиниться какой-либо социвальной сетью!");
                    break;
                case "btn_FacebookBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_auth_fb");
                    break;
                case "btn_GooglePlusBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_auth_g+");
                    break;
                case "btn_TwitterBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_auth_tw");
                    break;
                case "btn_VKontakteBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_auth_vk");
                    break;
            }
        }

        public override void End(params object[] args)
        {
            // Null when args[1] is not an object array; only the end_auth_ok branch reads it.
            object[] dLogic = args[1] as object[];
            Debug.Log("---------------- " + (string)args[0]);
            switch ((string)args[0])
            {
                case "end_auth_ok":
                    // dLogic[1] must be a boxed int, unboxed before the enum conversion; dLogic[0]
                    // is the string handed to GetUserData.
                    Controller.AuthType = (AuthType)(int)dLogic[1];
                    StaticHelpers.GetUserData(Controller, Controller.AuthType, (string)dLogic[0]);
                    ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_init", Controller.AuthToServer, "POST");
                    // The pause event comes back to End as end_late_bind after 5 seconds, which
                    // starts the retry loop below.
                    ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 5f, "end_late_bind");
                    sentBindReq = true;
                    bindRetry = 3;
                    ParentAdvanced.DoGlobalEvent(this, "on_enable_btns");
                    break;
                case "end_data_fail":
                case "end_auth_fail":
                    ParentAdvanced.DoGlobalEvent(this, "on_enable_btns");
                    ParentAdvanced.DoGlobalEvent(this, "on_show_fail", TextManager.GetString("Something wrong. Please try again later"));
                    break;
                case "end_close":
                    ParentAdvanced.SetActiveLogic(nameBlock);
                    break;
                case "end_late_bind":
                    // Trace: with bindRetry at 3, resends happen at about 5, 10 and 15 seconds and
                    // drop it to 0. The fourth timer, at about 20 seconds, shows the failure and
                    // clears sentBindReq.
                    if (sentBindReq && bindRetry > 0)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_init", Controller.AuthToServer, "POST");
                        ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 5f, "end_late_bind");
                        bindRetry--;
                    }
                    else if (sentBindReq && bindRetry <= 0)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_show_fail", TextManager.GetString("Something wrong. Please try again later"));
                        sentBindReq = false;
                    }
                    break;
                case "end_auth_off":
                    ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_init", new Dictionary<string, object>()
                    {
                        {"cmd", "unbind"},
                        {"uid", AfApi.UUID}
                    }, "POST");
                    ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 5f, "end_late_unbind");
                    // Unbind resends repeat while gotUnbindResp stays false, at most three times.
                    // Unlike binding, they end without a failure message.
                    gotUnbindResp = false;
                    unbindRetry = 3;
                    break;
                case "end_late_unbind":
                    if (!gotUnbindResp && unbindRetry > 0)
                    {
                        unbindRetry--;
                        ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_init", new Dictionary<string, object>()
                        {
                            {"cmd", "unbind"},
                            {"uid", AfApi.UUID}
                        }, "POST");
                        ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 5f, "end_late_unbind");
                    }
                    break;
            }
        }

        protected override void ExecuteResponse(string data, string cmd)
        {
            switch (cmd)
            {
                case "init":
                    sentBindReq = false;
                    // Populate fills members missing from the JSON with their declared default
                    // values. A null result or a status other than "OK" shows the failure message.
                    InitResponse ir = JsonConvert.DeserializeObject<InitResponse>(data, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Populate });
                    if (ir != null && ir.status == "OK")
                    {
                        // Keeps a locally set name and takes the server's username only when none
                        // is set.
                        if (Controller.UserName.Length == 0)
                            Controller.UserName = ir.username;
                    }
                    else
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_show_fail", TextManager.GetString("Something wrong. Please try again later"));
                    }
                    break;
                default:
                    // Replies to any other command go to the base handler.
                    base.ExecuteResponse(data, cmd);
                    break;
            }
        }

        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_hide_registration");
        }
    }
}
