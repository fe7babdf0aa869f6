/*
 * Runs the personal-info screen: social sign-in and sign-out, community joins, sharing, and
 * fetching the player's history. OnEnter sends a get_history request, and OnUpdate resends it once
 * a second, up to three times, until Response sees the reply and clears sentReq. Social buttons
 * disable the whole social row and show a wait message. The End results then show a message and,
 * for sign-in and sign-out, start init or unbind requests whose timers come back as end_late_init
 * and end_late_unbind. EnableBtns rebuilds the enabled buttons from Controller.AuthType.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using ru.galnenex.logic;
using ru.galnenex.narde;
using Newtonsoft.Json;

namespace ru.galnenex.narde
{
    public class PersonalInfoLogic : MenuLogicBase
    {
        /// <summary>
        /// Seconds left before the next history resend; it counts down by frame time and is reset
        /// to 1 after each resend.
        /// </summary>
        private float ReqTime = 1.0f;
        /// <summary>
        /// True until a get_history reply arrives; it gates the resends in OnUpdate.
        /// </summary>
        private bool sentReq;
        /// <summary>
        /// History resends done so far, three at most.
        /// </summary>
        private int ReqCtr;

        /// <summary>
        /// Clicking any of these disables all social buttons until a result arrives or the OK
        /// button re-enables them.
        /// </summary>
        private string[] socialBtns = new string[] {"btn_VKLoginBtn", "btn_VKLogoutBtn", "btn_FBLogoutBtn", "btn_GameCommunityBtn", "btn_VKCommunityBtn", "btn_ShareBtn"};

        public override void OnEnter(params object[] args)
        {
            EnableBtns();
            ParentAdvanced.DoGlobalEvent(this, "on_pers_info_show");
            RequestHistory();
            sentReq = true;
            ReqCtr = 0;
        }

        public override void Btn(params object[] args)
        {
            string button = (string)args[0];
            // Every click hides the current message first.
            ParentAdvanced.DoGlobalEvent(this, "on_shop_message_hide");
            if (Array.IndexOf(socialBtns, button) > -1)
            {
                DisableBtns();
                ParentAdvanced.DoGlobalEvent(this, "on_social_message_show_wait");
            }
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch (button)
            {
                case "btn_VKLoginBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_auth_vk");
                    break;
                case "btn_VKLogoutBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_logout_vk");
                    break;
                case "btn_FBLoginBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_auth_fb");
                    break;
                case "btn_FBLogoutBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_logout_fb");
                    break;
                case "btn_GameCommunityBtn":
                    switch (Controller.AuthType)
                    {
                        case AuthType.VK:
                            // The group index, 0 or 1, comes back as dLogic[1] in end_group_joined
                            // and selects the success message.
                            ParentAdvanced.DoGlobalEvent(this, "on_join_group_vk", 0);
                            break;
                        case AuthType.FB:
                            break;
                    }
                    break;
                case "btn_VKCommunityBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_join_group_vk", 1);
                    break;
                case "btn_ShareBtn":
                    switch (Controller.AuthType)
                    {
                        case AuthType.VK:
                            ParentAdvanced.DoGlobalEvent(this, "on_share_vk");
                            break;
                        case AuthType.FB:
                            break;
                    }
                    break;
                case "btn_OkBtn":
                    // Restores the buttons that a social click disabled.
                    EnableBtns();
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }

        private void RequestHistory()
        {
            // The same request is sent every time; Response recognizes the reply by its cmd
            // "get_history".
            ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_hist", new Dictionary<string, object>()
            {
                {"cmd", "get_history"},
                {"uid", AfApi.UUID}
            }, "POST");
        }

        public override void OnExit(params object[] args)
        {
            // Re-enables the buttons before the screen closes; going through Btn also hides the
            // message and plays the button sound.
            Btn("btn_OkBtn");
            ParentAdvanced.DoGlobalEvent(this, "on_pers_info_hide");
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + args[0].ToString());
            object[] dLogic = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_auth_ok":
                    // dLogic[1] must be a boxed int, and dLogic[0] is the string given to
                    // GetUserData.
                    Controller.AuthType = (AuthType)(int)dLogic[1];
                    StaticHelpers.GetUserData(Controller, Controller.AuthType, (string)dLogic[0]);
                    SendInit();
                    break;
                case "end_auth_off":
                    // dLogic[0] tells whether sign-out succeeded. Only then are user data cleared
                    // and AuthType set to Unknown, which makes EnableBtns offer the login buttons.
                    if ((bool)dLogic[0])
                    {
                        SendUnbind();
                        gotUnbindResp = false;
                        unbindRetry = 3;
                        Controller.ClearUserData();
                        Controller.AuthType = AuthType.Unknown;
                    }
                    else
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_shop_message_show", TextManager.GetString("Oops! Action failed. Please try again"));
                    }
                    break;
                case "end_late_init":
                    // Resends init while no reply has arrived and retries remain; initRetry counts
                    // down to 0.
                    if (!gotInitResp && initRetry > 0)
                    {
                        initRetry--;
                        ReSendInit();
                    }
                    break;
                case "end_auth_fail":
                case "end_data_fail":
                    ParentAdvanced.DoGlobalEvent(this, "on_shop_message_show", TextManager.GetString("Oops! Action failed. Please try again"));
                    break;
                case "end_late_unbind":
                    // The same countdown applies to unbind while gotUnbindResp is false.
                    if (!gotUnbindResp && unbindRetry > 0)
                    {
                        unbindRetry--;
                        SendUnbind();
                    }
                    break;
                case "end_share":
                    if ((bool)dLogic[0])
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_shop_message_show", TextManager.GetString("Share successfull"));
                    }
                    else
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_shop_message_show", TextManager.GetString("Oops! Action failed. Please try again"));
                    }
                    break;
                case "end_group_joined":
                    if ((bool)dLogic[0])
                    {
                        switch ((int)dLogic[1])
                        {
                            case 0:
                                ParentAdvanced.DoGlobalEvent(this, "on_shop_message_show", TextManager.GetString("You’ve successfully joined Narde Tournament community"));
                                break;
                            case 1:
                                ParentAdvanced.DoGlobalEvent(this, "on_shop_message_show", TextManager.GetString("You’ve successfully joined VK Games community"));
                                break;
                        }
                    }
                    else
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_shop_message_show", TextManager.GetString("Oops! Action failed. Please try again"));
                    }
                    break;
                default:
                    base.End(args);
                    break;
            }
        }

        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Btn("btn_BackBtn");
            }
            // Resends stop once ReqCtr reaches 3, even when no reply has come.
            if (sentReq && ReqCtr < 3)
            {
                ReqTime -= Time.deltaTime;
                if (ReqTime <= 0)
                {
                    ReqCtr++;
                    ReqTime = 1.0f;
                    RequestHistory();
                }
            }
        }

        public override void Response(params object[] args)
        {
            Debug.LogError(args[1].ToString());
            switch ((string)args[0])
            {
                case "response_jsonrpc":
                case "response_get_update_info":
                    string str = args[1] as string;
                    // Populate fills fields missing from the JSON with their declared defaults;
                    // cmd then selects the handler in ExecuteResponse.
                    CmdModel cm = JsonConvert.DeserializeObject<CmdModel>(str, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Populate });

                    // Only the history reply stops the resends; other replies leave sentReq as it
                    // is.
                    if (cm.cmd.Equals("get_history"))
                    {
                        sentReq = false;
                    }

                    ExecuteResponse(str, cm.cmd);
                    break;
                case "response_jsonrpc_error":
                case "response_jsonrpc_rpcerror":
                    Debug.LogError("ALARMA");
                    break;
            }
        }

        protected override void AdditionalInitFunction()
        {
            // Both overrides refresh the buttons to match the current AuthType.
            EnableBtns();
        }

        protected override void AdditionalUnbindFunction()
        {
            EnableBtns();
        }

        private void EnableBtns()
        {
            // Disables everything first, so only the set for the current AuthType stays enabled.
            DisableBtns();
            switch (Controller.AuthType)
            {
                case AuthType.VK:
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "VKLogoutBtn", "GameCommunityBtn", "VKCommunityBtn", "ShareBtn"});
                    break;
                case AuthType.FB:
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "FBLogoutBtn"});
                    break;
                default:
                    // Unknown, or any other type, falls here and offers both login buttons.
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "VKLoginBtn", "FBLoginBtn"});
                    break;
            }
        }

        private void DisableBtns()
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "VKLoginBtn", "VKLogoutBtn", "GameCommunityBtn", "VKCommunityBtn", "ShareBtn", "FBLoginBtn", "FBLogoutBtn"});
        }
    }
}
