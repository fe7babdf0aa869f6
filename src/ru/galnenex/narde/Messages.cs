/*
 * Runs the messages screen: it asks for mail on entry, passes server results to the UI and hosts a
 * feedback form. While that form is open (isFdb), the mail, friend-request and selection handlers
 * return at once. Outgoing actions go through TrySendCmd with numeric opcodes 132, 133 and 134.
 * Commands queued in NardiUnityLogicAdvanced.cmds are replayed once the master connection
 * succeeds, and a connectivity change with commands still queued schedules a delayed reconnect.
 */
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using ru.galnenex.narde.Model;
using ru.galnenex.utils;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ru.galnenex.narde
{
    public class Messages : MenuLogicBase
    {
        /// <summary>
        /// True while the feedback form is shown; set by FeedbackBtn and cleared by Back, sending
        /// feedback and OnExit.
        /// </summary>
        private bool isFdb;

        public override void OnEnter(params object[] args)
        {
            RequestNewMail();
            ParentAdvanced.DoGlobalEvent(this, "on_show_msg");
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + (args[0] as string));
            object[] passedArgs = (args[1] as object[]);
            switch ((string) args[0])
            {
                case "end_main_connect":
                    if ((bool) passedArgs[0])
                    {
                        // Clears the shared connecting flag before replaying the queued commands,
                        // then lets the base class finish the connect handling.
                        NardiUnityLogicAdvanced.isConnecting = false;
                        // Each queued command is passed to TrySendCmd in queue order; this loop
                        // does not remove anything from the queue.
                        foreach (var cmdarg in NardiUnityLogicAdvanced.cmds)
                        {
                            TrySendCmd(cmdarg);
                        }
                        base.End(args);
                    }
                    break;
                case "end_new_mail_response":
                    // The early return also skips the base handler, so these events are dropped
                    // while feedback is being written.
                    if (this.isFdb) return;
                    string passedArg = (string) passedArgs[1];
                    Debug.Log(passedArg);
                    var mails =
                        JsonConvert
                            .DeserializeObject<MailsListModel>(passedArg);
                    Debug.Log(JsonConvert.SerializeObject(mails));
                    ParentAdvanced.DoGlobalEvent(this, "on_update_msg_list", mails);
                    break;
                case "end_inc_friend_request":
                    if (this.isFdb) return;

                    object[] friend = args[1] as object[];
                    Debug.LogError(U.ToString(friend));
                    // The payload carries the accept flag first and the friend code second; opcode
                    // 134 is sent with the code first and then the flag.
                    var isAccepted = (int) friend[0];
                    var friendCode = (int) friend[1];
                    TrySendCmd(134, friendCode, isAccepted);
                    break;
                case "end_system_msg_read":
                    if (this.isFdb) return;
                    Debug.LogError(U.ToString(passedArgs));
                    // Only a successful read result sends the int[] of message ids with opcode
                    // 133; if the payload is not an int[], null is sent.
                    if ((bool) passedArgs[0])
                    {
                        var messagesIds = passedArgs[1] as int[];
                        TrySendCmd(133, messagesIds);
                    }

                    break;
                case "end_mail_selected":
                    if (this.isFdb)
                        return;
                    MailModel mail = (MailModel) args[1];

                    ParentAdvanced.DoGlobalEvent(this, "on_select_msg", mail);
                    break;
                case "end_mail_banner_clicked":
                    if (this.isFdb) return;
                    var mailModel = (MailModel) args[1];
                    switch (mailModel.action)
                    {
                        case MailActions.JoinSocialGroup:
                            break;
                        case MailActions.StoreAction:
                            break;
                    }
                    break;
                case "end_feedback_message":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                    // Posts the text from passedArgs[0] with this device's UUID and user name,
                    // then closes the form.
                    ParentAdvanced.DoGlobalEvent(this, "on_afapi_request","send_feedback",
                        new Dictionary<string, object>()
                        {
                            {"cmd", "feedback"},
                            {"uid", AfApi.UUID},
                            {"username", Controller.UserName},
                            {"title", "zanuda"},
                            {"text", passedArgs[0]}
                        },
                        "POST");
                    this.isFdb = false;
                    ParentAdvanced.DoGlobalEvent(this, "on_hide_fdb");
                    break;
                case "end_internet_status_changed":
                    // Reconnects only when commands are waiting to be replayed, after
                    // StaticHelpers.TimeoutBetweenConnectAttempt.
                    if (NardiUnityLogicAdvanced.cmds.Count > 0)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttempt);
                    }
                    break;
                case "end_late_reconnect":
                    ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.MasterServer, MainSettings.MASTER);
                    break;
                default:
                    base.End(args);
                    break;
            }
        }

        private void RequestNewMail()
        {
            // Sends opcode 132 with NardiController.MailLocal; the reply comes back as
            // end_new_mail_response.
            TrySendCmd(132, NardiController.MailLocal);
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string) args[0])
            {
                case "btn_BackBtn":
                    // Back first closes the feedback form if it is open; only a second press
                    // leaves the screen through the base handler.
                    if (this.isFdb)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_hide_fdb");
                        this.isFdb = false;
                    }
                    else
                    {
                        base.Btn(args);
                    }
                    break;
                case "btn_FeedbackBtn":
                    this.isFdb = true;
                    ParentAdvanced.DoGlobalEvent(this, "on_show_fdb");
                    break;
                case "btn_RefreshMailBtn":
                    RequestNewMail();
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }

        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_hide_fdb");
            ParentAdvanced.DoGlobalEvent(this, "on_hide_msg");
            this.isFdb = false;
            // Clears the shared connecting flag so that it does not stay set after the screen
            // closes.
            NardiUnityLogicAdvanced.isConnecting = false;
        }

        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape takes the same path as the Back button.
                Btn(new object[]{"btn_BackBtn"});
            }
        }
    }
}
