/*
 * Serves as the shared base for game logic states and handles the server side of the protocol.
 * Response takes raw JSON, reads only its "cmd" field, and ExecuteResponse hands the full text to
 * a handler for that command. Each handler deserializes its own model, updates the NardiController
 * reached through Controller, and raises global events for the UI. Outgoing requests also go out
 * as global events: "on_afapi_request" for web commands and "on_send_opcustom" for numbered
 * commands. The static queue and connecting flag are shared by every instance of every subclass.
 */
namespace ru.galnenex.narde
{
    using ru.galnenex.logic;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class NardiUnityLogicAdvanced : UnityLogicAdvanced
    {
        /// <summary>
        /// SendInit resets this to false and ExecuteInit sets it to true once a response
        /// deserializes.
        /// </summary>
        protected bool gotInitResp = false;
        protected bool gotUnbindResp = false;
        protected int initRetry = 3;
        
        /// <summary>
        /// Commands made while offline wait here. This is static, so a command queued by one logic
        /// stays visible to all others.
        /// </summary>
        protected static Queue<DelayedCmd> cmds = new Queue<DelayedCmd>();
        /// <summary>
        /// Once set by TrySendCmd, this stops further connect events while commands keep queueing.
        /// Nothing in this class sets it back to false.
        /// </summary>
        protected static bool isConnecting = false;

        protected int retryCount = 3;

        protected static string currentMenu = string.Empty;

        /// <summary>
        /// A cast, not a lookup, so it throws if the parent logic is not a NardiController.
        /// </summary>
        public NardiController Controller { get { return (NardiController)ParentAdvanced; } }

        public override void Response(params object[] args)
        {
            // args must hold at least two items, and args[1] must be non-null, because args[1] is
            // logged before the kind in args[0] is checked.
            Debug.LogError(args[1].ToString());
            switch ((string)args[0])
            {
                case "response_jsonrpc":
                case "response_get_update_info":
                    {
                        string data = args[1] as string;
                        // Only cmd is read from this first pass; the raw string is passed on for
                        // the handler to parse into its own type. Populate gives missing JSON
                        // members their declared default values.
                        CmdModel m = Newtonsoft.Json.JsonConvert.DeserializeObject<CmdModel>(data,
                            new Newtonsoft.Json.JsonSerializerSettings()
                            {DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate});
                        ExecuteResponse(data, m.cmd);
                        break;
                    }
                case "response_jsonrpc_error":
                case "response_jsonrpc_rpcerror":
                    // Error kinds are only logged. Kinds not listed here are ignored.
                    Debug.LogError("ALARMA");
                    break;
            }
        }

        protected virtual void ExecuteResponse(string data, string cmd)
        {
            // Unknown commands are ignored. "around" is accepted and does nothing. Subclasses can
            // override this to add commands.
            switch (cmd)
            {
                case "init":
                    ExecuteInit(data);
                    break;
                
                case "unbind":
                    ExecuteUnbind(data);
                    break;

                case "get_statistic":
                    ExecuteLocalStat(data);
                    break;

                case "invite":
                    ExecuteFriendInvite(data);
                    break;

                case "receipt":
                    ExecuteReceipt(data);
                    break;

                case "get_bonus_info":
                    ExecuteBonusInfo(data);
                    break;

                case "get_bonus":
                    ExecuteBonus(data);
                    break;

                case "around":
                    break;

                case "get_history":
                    GetHistory(data);
                    break;
            }

           
        }

        protected virtual void ExecuteInit(string data)
        {
            InitResponse d = Newtonsoft.Json.JsonConvert.DeserializeObject<InitResponse>(data,
                new Newtonsoft.Json.JsonSerializerSettings()
                { DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate });
            if (d != null)
            {
                gotInitResp = true;

                // A local name that is already set wins over the server's name; the server name is
                // used only when none is stored.
                if (Controller.UserName.Length == 0)
                {
                    Controller.UserName = d.username;
                }
                StaticHelpers.MyName = Controller.UserName;
                ParentAdvanced.DoGlobalEvent(this, "on_set_myname", new object[] { StaticHelpers.MyName });
                ParentAdvanced.DoGlobalEvent(this, "on_set_new_msg", new object[] { d.new_mail });

                // Setting Balance saves it and raises "on_balance_changed".
                Controller.Balance = d.balance;
                Controller.IsInitedCloud = true;

                Controller.AdsEnabled = d.ad_enable;

                // Experience must be stored before RefreshXP, which reads it back to compute the
                // level.
                Controller.Experience = d.exp;
                RefreshXP();

                // The server avatar is applied only while the default avatar or none is shown, so
                // a loaded avatar is not replaced. The UserAvatarUrl setter raises its own events
                // too.
                if (StaticHelpers.MyAvatar == StaticHelpers.DefaultAvatar || StaticHelpers.MyAvatar == null)
                {
                    Controller.UserAvatarUrl = d.avatar;
                    if (d.avatar.Length > 0)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_download_my_avatar", new object[] { d.avatar });
                    }
                    else
                    {
                        StaticHelpers.MyAvatar = StaticHelpers.DefaultAvatar;
                    }
                }

                // Because reading IsFirstInit clears it, the statistics request is sent only on
                // the first successful init ever on this device.
                if (Controller.IsFirstInit)
                {
                    ParentAdvanced.DoGlobalEvent(this, "on_afapi_request",
                        new object[] { "send_lb", new GetStatisticRequest().ToDictionary(), "GET" });
                }
                // The hook runs after all controller state from the response is set.
                AdditionalInitFunction();
            }
        }

        protected virtual void AdditionalInitFunction(){}
        protected virtual void AdditionalUnbindFunction() { }
        protected virtual void ExecuteUnbind(string data)
        {
            CmdModel d = Newtonsoft.Json.JsonConvert.DeserializeObject<CmdModel>(data, 
                new Newtonsoft.Json.JsonSerializerSettings()
                { DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate });
            if (d != null)
            {
                gotUnbindResp = true;
                // Only an "OK" status clears the profile. The init sent afterwards is built from
                // the now-empty fields, and the subclass hook runs last.
                if (d.status.Equals("OK"))
                {
                    Controller.ClearUserData();
                    StaticHelpers.MyAvatar = StaticHelpers.DefaultAvatar;
                    SendInit();
                    AdditionalUnbindFunction();
                }
            }
        }

        protected virtual void ExecuteLocalStat(string data)
        {
            LocalStatisticModel d = Newtonsoft.Json.JsonConvert.DeserializeObject<LocalStatisticModel>(data,
                new Newtonsoft.Json.JsonSerializerSettings()
                { DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate });
            // A field is copied only when it is above -1, so -1 leaves the local value unchanged.
            // The event then sends Wins, Mars, Lose, LoseMars, Games and WinStreak in that order,
            // with Lose recomputed from the updated values.
            if (d.values != null)
            {
                if (d.values.game > -1)
                {
                    Controller.Games = d.values.game;
                }

                if (d.values.win > -1)
                {
                    Controller.Wins = d.values.win;
                }

                if (d.values.mars > -1)
                {
                    Controller.Mars = d.values.mars;
                }

                if (d.values.lose_mars > -1)
                {
                    Controller.LoseMars = d.values.lose_mars;
                }

                if (d.values.win_streak > -1)
                {
                    Controller.WinStreak = d.values.win_streak;
                }

                ParentAdvanced.DoGlobalEvent(this, "on_set_stat", new object[] { Controller.Wins, Controller.Mars,
                    Controller.Lose, Controller.LoseMars, Controller.Games, Controller.WinStreak });
            }
        }

        protected virtual void ExecuteBonusInfo(string data)
        {
            BonusInfo d = Newtonsoft.Json.JsonConvert.DeserializeObject<BonusInfo>(data,
                new Newtonsoft.Json.JsonSerializerSettings()
                { DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate });
            if (d != null)
            {
                switch (d.status)
                {
                    case "OK":
                        // A claimable bonus shows the claim view with its reward. Otherwise the
                        // progress view gets the bonus level, the reward and the timer. "ERR"
                        // shows nothing.
                        if (d.daily_bonus)
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_bonus_show_claim", new object[] {
                                d.daily_reward
                            });
                        }
                        else
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_bonus_show_progress",
                                new object[] { d.daily_bonus_level, d.daily_reward, d.bonus_timer });
                        }
                        break;
                    case "ERR":
                        break;
                }
            }
        }
        protected virtual void ExecuteReceipt(string data)
        {
            ReceiptModel d = Newtonsoft.Json.JsonConvert.DeserializeObject<ReceiptModel>(data,
                new Newtonsoft.Json.JsonSerializerSettings()
                { DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate });
            //Get tID before switch
            string transactionId = d.transactionId;
            // The transaction id is read first because both branches need it to drop the stored
            // receipt.
            switch (d.status)
            {
                case "OK":
                    //Remove receipt by transactionID
                    Controller.receipts.RemoveByTransactionId(transactionId);
                    Controller.receipts.SaveReceipts();

                    Controller.Balance = d.balance;
                    // The raw key and AdsEnabled = false both store 1 under "ads_disable".
                    PlayerPrefs.SetInt("ads_disable", 1);
                    PlayerPrefs.Save();
                    Controller.AdsEnabled = false;

                    break;

                case "ERR":

                    string msg = d.msg;
                    // Only these two messages drop the receipt. Any other error leaves it stored.
                    if (msg == "Not valid receipt" || msg == "Invalid signature")
                    {
                        //Remove receipt by transactionID
                        Controller.receipts.RemoveByTransactionId(transactionId);
                        Controller.receipts.SaveReceipts();
                    }
                    break;
            }
        }

        protected virtual void ExecuteBonus(string data)
        {
            DailyBonusCollected d = Newtonsoft.Json.JsonConvert.DeserializeObject<DailyBonusCollected>(data,
                new Newtonsoft.Json.JsonSerializerSettings()
                { DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate });
            if (d != null)
            {
                switch (d.status)
                {
                    case "OK":
                        // The balance is updated before the progress event, and that event carries
                        // the next reward rather than the current one.
                        Controller.Balance = d.balance;
                        ParentAdvanced.DoGlobalEvent(this, "on_bonus_show_progress",
                            new object[] { d.daily_bonus_level, d.daily_next_reward, d.bonus_timer });
                        break;
                    case "ERR":
                        break;
                }
            }
        }

        void GetHistory(string data)
        {
            Debug.LogError(data);

            HistoryResponse hr = Newtonsoft.Json.JsonConvert.DeserializeObject<HistoryResponse>(data,
               new Newtonsoft.Json.JsonSerializerSettings()
               { DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate });

            // The command is checked again here, although ExecuteResponse already routes only
            // "get_history" to this method.
            if (hr != null && hr.cmd.Equals("get_history"))
            {
                switch (hr.status)
                {
                    case "OK":
                        // The result array has the same length as the server's history. Each
                        // element is filled from it and given its localized result text before the
                        // whole array is sent.
                        HistoryModel[] hm = new HistoryModel[hr.history.Length];

                        for (int i = 0; i < hm.Length; ++i)
                        {
                            hm[i] = hr.history[i];
                            hm[i].result_text = GetResultText(hr.history[i]);
                        }
                        ParentAdvanced.DoGlobalEvent(this, "on_set_hist", hm);

                        break;
                    case "ERR":
                        break;
                }
            }
        }

        string GetResultText(HistoryModel m)
        {
            string res = string.Empty;
            // The code picks the text and win chooses the player's side of it. Codes 3 to 5 add a
            // second line under the victory or defeat text, and any other code gives an empty
            // string.
            switch (m.result)
            {
                case 0:
                    res = TextManager.GetString(m.win ? "VICTORY" : "DEFEAT");
                    break;
                case 1:
                    res = TextManager.GetString(m.win ? "OPPONENT RESIGNED" : "YOU RESIGNED");
                    break;
                case 2:
                    res = TextManager.GetString(m.win ? "OPPONENT TIMED OUT" : "TIMED OUT");
                    break;
                case 3:
                    res = TextManager.GetString(m.win ? "VICTORY" : "DEFEAT") + "\n" + TextManager.GetString("GAMMON");
                    break;
                case 4:
                    res = TextManager.GetString(m.win ? "VICTORY" : "DEFEAT") + "\n" + TextManager.GetString("BACKGAMMON");
                    break;
                case 5:
                    res = TextManager.GetString(m.win ? "VICTORY" : "DEFEAT") + "\n" + TextManager.GetString("X2 REJECTED");
                    break;
            }
            return res;
        }

        int GetAmountHist(HistoryModel m)
        {
            int res = 0;
            // A result above 0 doubles the stake. A win then loses a tenth, truncated, and a loss
            // becomes negative. Example: bet 25, result 0, win gives 25 - 2 = 23; bet 15, result
            // 1, loss gives -30.
            if (m.result > 0) res = m.bet * 2;
            else res = m.bet;
            if (m.win) res -= (int)(res / 10f);
            else res = -res;
            return res;
        }

        protected virtual void ExecuteFriendInvite(string data)
        {
            ImportFriendsResponse d = Newtonsoft.Json.JsonConvert.DeserializeObject<ImportFriendsResponse>(data,
                new Newtonsoft.Json.JsonSerializerSettings()
                { DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate });
            // A null response and a non-"OK" status both show the failure message.
            if (d != null && d.status == "OK")
            {
                Debug.LogErrorFormat("You've successfully imported {0} new friends!", d.count);

                if (d.count > 0)
                {
                    // Custom command 140 is sent with the single argument 0 only when new friends
                    // were imported.
                    TrySendCmd(140, new object[] { 0 });
                }
            }
            else ParentAdvanced.DoGlobalEvent(this, "on_show_fail", new object[] { TextManager.GetString("Something wrong. Please try again later") });
        }

        protected void RefreshXP()
        {
            // A new table is built for each call. At the top level CurXpByLvl and GetNeedXp both
            // return -1, and all three values are sent as strings.
            MyXpController xpController = new MyXpController();
            int curlvl = xpController.XpToLvl(Controller.Experience);
            int curxp = xpController.CurXpByLvl(curlvl, Controller.Experience);
            int needxp = xpController.GetNeedXp(curlvl);
           
            ParentAdvanced.DoGlobalEvent(this, "on_refresh_xp", new object[] { curlvl.ToString(), curxp.ToString(), needxp.ToString() });
        }

        protected void ReSendInit()
        {
            // The init payload comes from Controller.AuthToServer each time, so it reflects the
            // current profile. The wait of 5f is tagged "end_late_init".
            ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", 
                new object[] { "send_init", Controller.AuthToServer, "POST" });
            ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", new object[] { 5f, "end_late_init" });
        }

        protected void GetBonusInfo()
        {
            // Reuses the "send_init" request channel with its own command and no follow-up wait.
            ParentAdvanced.DoGlobalEvent(this, "on_afapi_request",
                new object[] { "send_init", new Dictionary<string, object>(){
                { "cmd", "get_bonus_info" },
                {"uid", AfApi.UUID}}, "POST" });
        }

        protected void SendInit()
        {
            // Resets the response flag and the retry counter before sending. ReSendInit on its own
            // leaves both as they are.
            gotInitResp = false;
            initRetry = 3;
            ReSendInit();
        }

        protected void SendUnbind()
        {
            ParentAdvanced.DoGlobalEvent(this, "on_afapi_request",
                  new object[] { "send_init", new Dictionary<string, object>(){
                { "cmd", "unbind" },
                {"uid", AfApi.UUID}}, "POST" });
            // Starts its own wait of 5f tagged "end_late_unbind". gotUnbindResp is not reset here.
            ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", new object[] { 5f, "end_late_unbind" });
        }

        protected void TrySendCmd(int cmd, params object[] args)
        {
            // When connected, the command goes out at once with its arguments.
            if (StaticHelpers.NetworkIsConnected)
                ParentAdvanced.DoGlobalEvent(this, "on_send_opcustom", new object[] { cmd, args });
            else
            {
                DelayedCmd dc = new DelayedCmd(cmd, args);
                // Otherwise the command is queued if the queue does not already contain an equal
                // one, and only the first queued command raises the connect event, because
                // isConnecting stays set after it.
                if (!cmds.Contains(dc)) cmds.Enqueue(dc);
                if (!isConnecting)
                {
                    isConnecting = true;
                    ParentAdvanced.DoGlobalEvent(this, "on_main_connect", new object[] { MainSettings.MasterServer, MainSettings.MASTER });
                }
            }
        } 
        
        protected void TrySendCmd(DelayedCmd cmd)
        {
            // Unpacks a queued command so it goes through the same online check as a new one.
            TrySendCmd(cmd.CMD, cmd.Args);
        }
    }
}
