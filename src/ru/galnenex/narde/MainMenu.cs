/*
 * Drives the main menu: on entry it resets its window flags, sends UI events, starts a DNS lookup
 * of MainSettings.HOST on a pool thread and asks to connect to the master server. Button presses
 * and async results come in through Btn and End, which switch on a string key; End's second
 * argument carries the payload as an object[]. OnUpdate polls the volatile gotIp flag set by the
 * pool thread so that SendInit runs on the main thread, handles Escape, and adds up time spent in
 * the menu, which OnExit reports. Init and unbind requests are resent by timed end_late_init and
 * end_late_unbind events until a response flag is set or the retry counter runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using DG.Tweening;
using Facebook.Unity;
using Newtonsoft.Json;
using ru.galnenex.narde.Model;
using ru.galnenex.utils;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Button = UnityEngine.UI.Button;
using Random = System.Random;

namespace ru.galnenex.narde
{
    public class MainMenu : MenuLogicBase
    {
        /// <summary>
        /// Name of the chat channel requested once the chat reports end_chat_connected.
        /// </summary>
        private const string GeneralChannel = "general";
        private bool pvpWind;
        private bool records;
        private bool settingsWnd;
        private bool isChat;
        private float elapsedTimeInGame;
        private bool isPauseGame;
        /// <summary>
        /// Set when an init response deserializes to a non-null object or when
        /// end_dailybonus_inited arrives.
        /// </summary>
        private bool db_inited = false;
        /// <summary>
        /// Written by the DNS worker thread and read in OnUpdate on the main thread; volatile so
        /// the main thread sees the change without caching the old value.
        /// </summary>
        private volatile bool gotIp = false;

        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "FwdBtn");
            ParentAdvanced.DoGlobalEvent(this, "on_close_chat_connection");
            ParentAdvanced.DoGlobalEvent(this, "on_show_mainlobby");
            pvpWind = false;
            records = false;
            settingsWnd = false;
            isChat = false;
            isPauseGame = false;
            elapsedTimeInGame = 0;
            // Cleared here so a late init response from an earlier visit does not stop the
            // end_late_init retries.
            gotInitResp = false;
            gotIp = false;

            // The DNS lookup can block, so it runs on a pool thread; the result goes back to the
            // main thread only through MainSettings.IP and the gotIp flag.
            System.Threading.ThreadPool.QueueUserWorkItem(s =>
            {
                try
                {
                    MainSettings.IP =
                        System.Net.Dns.GetHostEntry(MainSettings.HOST).AddressList[0].ToString();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    // If resolving fails or the address list is empty, a fixed address literal is
                    // used so that init still gets sent.
                    MainSettings.IP = "203.0.113.10";
                }
                finally
                {
                    // Set in finally so OnUpdate calls SendInit on both success and failure; the
                    // IP is assigned before this flag, so once the main thread sees true the
                    // address is already there.
                    gotIp = true;
                }
            });
            ParentAdvanced.DoGlobalEvent(this, "on_main_menu");
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "MainLobbyBtn", "GameBtn", "RecordsBtn", "SettingsBtn",
                "ShopBtn", "RulesBtn", "PvPBtn", "ChatBtn", "BackBtn");

            ParentAdvanced.DoGlobalEvent(this, "on_fade", 1f);
            MainSettings.MPState = State.Idle;
            StaticHelpers.IsPrivateGame = false;

            RefreshXP();
            ParentAdvanced.DoGlobalEvent(this, "on_balance_changed", Controller.Balance);

            StaticHelpers.MyName = this.Controller.UserName;
            ParentAdvanced.DoGlobalEvent(this, "on_set_myname", StaticHelpers.MyName);

            ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.MasterServer, MainSettings.MASTER);
            // Marks the connection as in progress right after the connect request;
            // end_main_connect reports the outcome.
            MainSettings.MPState = State.Connecting;
        }

        protected override void ExecuteInit(string data)
        {
            base.ExecuteInit(data);
            // DefaultValueHandling.Populate fills members missing from the JSON with their
            // declared default values instead of leaving them unset.
            InitResponse initResponse = JsonConvert.DeserializeObject<InitResponse>(data,
                new JsonSerializerSettings
                {
                    DefaultValueHandling = DefaultValueHandling.Populate
                });
            if (initResponse != null)
            {
                db_inited = true;
            }
        }

        public override void Btn(params object[] args)
        {
            // Every press plays the button sound before the switch, including presses handed on to
            // the base class.
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string) args[0])
            {
                case "btn_SingleGameBtn":
                    MainSettings.GA.LogScreen("singleplayer");
                    ParentAdvanced.SetActiveLogic("game", false, string.Empty);
                    break;
                case "btn_OnlineBtn":
                    MainSettings.GA.LogScreen("raitinggame");
                    StaticHelpers.IsPrivateGame = false;
                    Controller.GameType = GameType.MoneyGame;
                    ParentAdvanced.SetActiveLogic("moneygames");
                    break;
                case "btn_FriendGameBtn":
                    MainSettings.GA.LogScreen("customgame");
                    StaticHelpers.IsPrivateGame = true;
                    Controller.GameType = GameType.FriendGame;
                    ParentAdvanced.SetActiveLogic("moneygames");
                    break;
                case "btn_TournamentBtn":
                    MainSettings.GA.LogScreen("tournament");
                    StaticHelpers.IsPrivateGame = true;
                    Controller.GameType = GameType.FriendGame;
                    ParentAdvanced.SetActiveLogic("tournament");
                    break;
                case "btn_SocialBtn":
                    // A player with a non-empty name opens the social panel directly; otherwise
                    // registration opens first and is given the social panel's key, presumably as
                    // the screen to open afterwards.
                    if (Controller.UserName.Length > 0)
                    {
                        ParentAdvanced.SetActiveLogic("appsocialstartpanel");
                    }
                    else
                    {
                        ParentAdvanced.SetActiveLogic("registration", "appsocialstartpanel");
                    }
                    break;
                case "btn_ChatBtn":
                    // Makes Escape in OnUpdate close the chat instead of quitting or going back to
                    // the lobby.
                    isChat = true;
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
                    ParentAdvanced.DoGlobalEvent(this, "on_show_chat", true);
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }

        public override void OnExit(params object[] args)
        {
            // elapsedTimeInGame holds milliseconds as a float, so the cast drops the fraction; for
            // example 2500.7 is logged as 2500.
            MainSettings.GA.LogTiming("menutime", (long) elapsedTimeInGame, "mainmenu", "mainmenu");
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + (args[0] as string));
            // Null when the second argument is not an object[], as in the Escape path that passes
            // null for end_chat_back; only cases that read it depend on it.
            object[] passedArgs = (args[1] as object[]);
            switch ((string) args[0])
            {
                case "end_friends_response":
                    string passedArg = (string) passedArgs[1];
                    Controller.Friends = JsonConvert.DeserializeObject<FriendsResponseModel>(passedArg);
                    Debug.Log(JsonConvert.SerializeObject(Controller.Friends));
                    break;
                // The mail list is only deserialized and logged here; this menu shows no mail UI.
                case "end_new_mail_response":
                    passedArg = (string) passedArgs[1];
                    Debug.Log(passedArg);
                    var mails =
                        JsonConvert
                            .DeserializeObject<MailsListModel>(passedArg);
                    Debug.Log(JsonConvert.SerializeObject(mails));
                    break;
                case "end_chat_connected":
                    ParentAdvanced.DoGlobalEvent(this, "on_create_chat_channel", GeneralChannel);
                    break;
                case "end_main_connect":
                    // passedArgs[0] is the connect success flag; on failure nothing happens here.
                    if ((bool) passedArgs[0])
                    {
                        Controller.IsInitedCloud = true;
                        ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_lb",
                            new GetStatisticRequest().ToDictionary(),
                            "POST");
                    }
                    break;
                case "end_chat_back":
                    isChat = false;
                    // Returns to the lobby through the base handler before hiding the chat panel.
                    Btn("btn_MainLobbyBtn");
                    ParentAdvanced.DoGlobalEvent(this, "on_show_chat", false);
                    break;
                case "end_game_background":
                    // While the game is in the background, OnUpdate stops adding frame time to
                    // elapsedTimeInGame.
                    isPauseGame = (bool) passedArgs[0];
                    break;
                case "end_network_connected":
                    break;
                case "end_dailybonus_inited":
                    db_inited = true;
                    break;
                case "end_server_new_event":
                    if ((bool) passedArgs[0])
                    {
                        switch ((string) passedArgs[1])
                        {
                            case "dailybonus":
                                break;
                        }
                    }
                    break;
                case "end_late_init":
                    // Each firing with no init response and retries left uses one retry, resends
                    // init with the stored auth payload and schedules itself again after 5
                    // seconds; once a response arrives or initRetry reaches 0, the chain stops.
                    if (!gotInitResp && initRetry > 0)
                    {
                        initRetry--;
                        ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", 
                            "send_init",
                            Controller.AuthToServer,
                            "POST");
                        ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 5f, "end_late_init");
                    }
                    break;
                // Sends an unbind request for this device's UUID and starts a 5-second retry chain
                // like the init one.
                case "end_auth_off":
                    ParentAdvanced.DoGlobalEvent(this, "on_afapi_request",
                        "send_init",
                        new Dictionary<string, object>()
                        {
                            {"cmd", "unbind"},
                            {"uid", AfApi.UUID}
                        },
                        "POST");
                    ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 5f, "end_late_unbind");
                    // The flag and counter are reset after dispatch, which still happens before
                    // the scheduled end_late_unbind runs 5 seconds later.
                    gotUnbindResp = false;
                    unbindRetry = 3;
                    break;
                case "end_late_unbind":
                    // With unbindRetry starting at 3, at most three resends follow the first
                    // request: 3 to 2, 2 to 1, 1 to 0, then the chain stops.
                    if (!gotUnbindResp && unbindRetry > 0)
                    {
                        unbindRetry--;
                        ParentAdvanced.DoGlobalEvent(this, "on_afapi_request",
                            "send_init",
                            new Dictionary<string, object>()
                            {
                                {"cmd", "unbind"},
                                {"uid", AfApi.UUID}
                            },
                            "POST");
                        ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 5f, "end_late_unbind");
                    }
                    break;
            }
        }

        public override void OnUpdate(params object[] args)
        {
            // Cleared before SendInit, so each finished lookup sends init once.
            if (gotIp)
            {
                gotIp = false;
                SendInit();
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // With no sub-window or chat open, Escape quits the app; in chat it closes the
                // chat; otherwise it goes back to the lobby.
                if (!pvpWind && !records && !settingsWnd && !isChat)
                {
                    Application.Quit();
                }
                else if (isChat)
                {
                    End("end_chat_back", null);
                }
                else
                {
                    Btn("btn_MainLobbyBtn");
                }
            }
            if (isPauseGame == false)
            {
                // Time.deltaTime is in seconds, so multiplying by 1000 keeps milliseconds; at 60
                // fps one second adds about 1000.
                elapsedTimeInGame += Time.deltaTime * 1000;
            }
        }

        private void ConnectToServer(string host)
        {
            if (!Controller.IsInitedCloud)
            {
                ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.MasterServer, MainSettings.MASTER);
            }
        }
    }
}
