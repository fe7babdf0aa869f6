/*
 * Runs the stake-selection screen: it builds the MoneyGames collection from
 * Controller.MoneyGamesList, marks each game active when the player's level reaches the game's
 * level, and connects to the master server if no connection is under way. Every 10 units of update
 * time it sends custom op 130. The end_get_count_players reply updates balance, experience, player
 * counts per game and tournament data, unless dontUpdate is set during a scroll. Like the main
 * menu it resolves MainSettings.HOST on a pool thread and sends init once gotIp flips. Choosing an
 * active game takes its cost from the local balance or opens the fast-buy screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ru.galnenex.narde.Model;
using ru.galnenex.utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ru.galnenex.narde
{
    public class MoneyGameLogic : MenuLogicBase
    {
        private MyXpController myXpController = new MyXpController();

        /// <summary>
        /// Update time collected since the last periodic request; it is reset to 0 each time it
        /// reaches 10.
        /// </summary>
        private float df;

        /// <summary>
        /// Written by the DNS worker thread and read in OnUpdate; volatile so the main thread sees
        /// the change.
        /// </summary>
        private volatile bool gotIp = false;
        /// <summary>
        /// True when this screen was entered from another menu or its menu was just created; it
        /// allows op 130 on a successful connect.
        /// </summary>
        private bool firstStart = false;
        private bool dontUpdate = false;

        public override void OnEnter(params object[] args)
        {
            // Compared against the shared current menu before that value is overwritten, so
            // re-entering the same menu gives false.
            firstStart = !NardiUnityLogicAdvanced.currentMenu.Equals(menu);
            NardiUnityLogicAdvanced.currentMenu = menu;
            dontUpdate = false;
            ParentAdvanced.DoGlobalEvent(this, "on_using_my_board_changed", Controller.UsingMyBoard);
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_mm", true);
            ParentAdvanced.DoGlobalEvent(this, "on_set_freecoins_btn_state", false);
            ParentAdvanced.DoGlobalEvent(this, "on_get_adcolony_state");
                RefreshXp();
                // Makes sure a collection exists; an empty one is replaced, announced to the UI,
                // then filled from MoneyGamesList.
                if (this.Controller.MoneyGames == null)
                {
                    this.Controller.MoneyGames = new MoneyGameCollection();
                }
                if (this.Controller.MoneyGames.Count == 0)
                {
                    this.Controller.MoneyGames =
                        new MoneyGameCollection();
                    ParentAdvanced.DoGlobalEvent(this, "on_init_moneygames", this.Controller.MoneyGames);
                    InitGames();
                }
                // Without a network, level 0 is used, which shows the connecting message and turns
                // off games whose level is above 0, and the friend game button is disabled.
                if (StaticHelpers.NetworkIsConnected)
                {
                    SetActiveGame(myXpController.XpToLvl(this.Controller.Experience));
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "FriendGameBtn");
                }
                else
                {
                    SetActiveGame(0);
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "FriendGameBtn");
                }
            ParentAdvanced.DoGlobalEvent(this, "on_show_moneygames");

            // Same background lookup as in the main menu; on failure a fixed address literal is
            // used, and gotIp is set in finally so OnUpdate always follows up.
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
                    MainSettings.IP = "203.0.113.10";
                }
                finally
                {
                    gotIp = true;
                }
            });

            ParentAdvanced.DoGlobalEvent(this, "on_balance_changed", Controller.Balance);

            StaticHelpers.MyName = this.Controller.UserName;
            ParentAdvanced.DoGlobalEvent(this, "on_set_myname", StaticHelpers.MyName);


            // Skips the connect request when one is already pending or done, so entering the
            // screen again does not start a second connection.
            if (MainSettings.MPState != State.Connecting && MainSettings.MPState != State.Connected)
            {
                ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.MasterServer, MainSettings.MASTER);
                MainSettings.MPState = State.Connecting;
                ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("CONNECTING. PLEASE WAIT."),
                    true);
            }
        }

        private void RefreshXp()
        {
            // Rebuilds the XP helper, then derives level, progress inside that level and the XP
            // needed for it, all from Controller.Experience, and sends the three as strings to the
            // UI.
            myXpController =
                new MyXpController();
            var lvl = myXpController.XpToLvl(this.Controller.Experience);
            var expValue = myXpController.CurXpByLvl(lvl,
                this.Controller.Experience);
            var xpMax = myXpController.GetNeedXp(lvl);
            ParentAdvanced.DoGlobalEvent(this, "on_refresh_xp", lvl.ToString(), expValue.ToString(), xpMax.ToString());
        }

        public override void Btn(params object[] args)
        {
            string btnName = (string) args[0];
            // The claim button gets its own sound; every other button plays the default one.
            if (btnName.Equals("btn_ClaimBonusBtn"))
            {
                ParentAdvanced.DoGlobalEvent(this, "on_btn_sound", "claim");
            }
            else
            {
                ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            }

            switch (btnName)
            {
                case "btn_ConncectBtn":
                    // Reconnects with no delay, only when the multiplayer state is Idle.
                    if (MainSettings.MPState == State.Idle)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", 0);
                    }
                    break;
                case "btn_SingleGameBtn":
                    MainSettings.GA.LogScreen("singleplayer");
                    ParentAdvanced.DoGlobalEvent(this, "on_hide_menu_complete");
                    ParentAdvanced.SetActiveLogic("game", false, string.Empty);
                    break;
                case "btn_FriendGameBtn":
                    MainSettings.GA.LogScreen("customgame");
                    StaticHelpers.IsPrivateGame = true;
                    this.Controller.GameType = GameType.FriendGame;
                    this.Controller.IsMoneyGame = true;
                    // A friend game always uses games[1] as its current money game and the photon
                    // protocol.
                    this.Controller.CurrentMoneyGame = Controller.MoneyGames.games[1];
                    StaticHelpers.NetworkProtocol = "photon";
                    ParentAdvanced.SetActiveLogic("mp_start", false);
                    break;
                case "btn_BackBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_disable_raycast");
                    // Shows a quit confirmation with raycasts turned off; Exit+ quits the app, and
                    // Exit- hides the dialog and turns raycasts back on.
                    ParentAdvanced.DoGlobalEvent(this, "on_message_show_react",
                        TextManager.GetString("DO YOU REALLY WANT TO QUIT?"), "Exit",
                        TextManager.GetString("QUIT"), TextManager.GetString("CANCEL"));
                    break;
                case "btn_Exit+Btn":
                    Application.Quit();
                    break;
                case "btn_Exit-Btn":
                    ParentAdvanced.DoGlobalEvent(this, "on_enable_raycast");
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + (args[0] as string));
            object[] passedArgs = (args[1] as object[]);
            switch ((string) args[0])
            {
                case "end_on_item_click":
                    IMoneyGame moneyGame = (IMoneyGame) args[1];
                    // A click is ignored unless the game is active for the player's level and the
                    // network is connected.
                    if (moneyGame.ActiveGame && StaticHelpers.NetworkIsConnected)
                    {
                        StaticHelpers.IsPrivateGame = false;
                        Controller.GameType = GameType.MoneyGame;
                        EnterMoneyGame(moneyGame);
                    }
                    break;
                case "end_get_count_players":
                    // args is reused to hold the payload; [0] is the success flag and [1] a string
                    // array.
                    args = args[1] as object[];
                    if ((bool) args[0])
                    {
                        // dontUpdate stays set from "end_stop_update_scroll" until the scroll
                        // transition ends, so replies are ignored while the scroll is being moved.
                        if (!dontUpdate)
                        {
                            // Fields: [0] balance, [2] experience, [3] comma list of bets, [4]
                            // comma list of tournaments or empty; [1] is not read. The game
                            // activity is updated again for the new experience.
                            string[] passedArg = (string[]) args[1];
                            SetBalance(int.Parse(passedArg[0]));
                            SetXp(int.Parse(passedArg[2]));
                            var s3 = passedArg[3].Split(',');
                            Debug.LogError(U.ToString(s3));
                            var s4 = passedArg[4].Split(',');
                            RefreshMoneyItem(passedArg[3].Split(','),
                                string.IsNullOrEmpty(passedArg[4]) ? new string[0] : passedArg[4].Split(','));
                            SetActiveGame(myXpController.XpToLvl(Controller.Experience));
                        }
                    }
                    break;
                case "end_internet_status_changed":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "FriendGameBtn");
                    // Losing connectivity makes every game with a level above 0 inactive and shows
                    // the connecting message before the base class handles the event.
                    SetActiveGame(0);
                    base.End(args);
                    break;
                case "end_menu_created":
                    // A freshly created menu always counts as a first start; if a connection is
                    // already pending or up, the success path runs at once.
                    firstStart = true;
                    if (MainSettings.MPState != State.Connecting && MainSettings.MPState != State.Connected)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.MasterServer,
                            MainSettings.MASTER);
                        MainSettings.MPState = State.Connecting;
                    }
                    else
                    {
                        End("end_main_connect", new object[] { true });
                    }

                    break;
                case "end_main_connect":
                    if ((bool) passedArgs[0])
                    {
                        Controller.IsInitedCloud = true;
                        // Resets the reconnect counter and records the Connected state before the
                        // follow-up requests are sent.
                        recnctCtr = 0;
                        MainSettings.MPState = State.Connected;
                        ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_lb",
                            new GetStatisticRequest().ToDictionary(),
                            "POST");
                        // Op 130 goes out here only on a first start while sending it is allowed;
                        // afterwards the periodic SendRequest takes over.
                        if (firstStart && StaticHelpers.CanSend130)
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_send_opcustom", 130);
                        }
                        GetBonusInfo();

                        // If a friends list is loaded but its online, offline and ignore lists are
                        // all empty, op 140 is sent with argument 0.
                        if (Controller.Friends != null &&
                            this.Controller.Friends.friends_online.Length == 0 &&
                            this.Controller.Friends.friends_offline.Length == 0 &&
                            this.Controller.Friends.ignore.Length == 0)
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_send_opcustom", 140, 0);
                        }
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "FriendGameBtn");
                        base.End(args);
                    }
                    break;
                case "end_friends_response":
                    if ((bool) passedArgs[0])
                    {
                        string passedArg = (string) passedArgs[1];
                        // A failed friends response leaves the earlier Controller.Friends
                        // unchanged.
                        Controller.Friends = JsonConvert.DeserializeObject<FriendsResponseModel>(passedArg);
                    }
                    break;
                case "end_tournament_join":
                    if ((bool) passedArgs[0])
                    {
                        ParentAdvanced.SetActiveLogic("tournament", StaticHelpers.TournamentGame, passedArgs[1]);
                    }
                    break;
                case "end_transition_scroll":
                    // When the scroll stops, updates resume, op 130 is allowed again and sent at
                    // once so the list refreshes without waiting for the timer.
                    dontUpdate = false;
                    StaticHelpers.CanSend130 = true;
                    ParentAdvanced.DoGlobalEvent(this, "on_send_opcustom", 130);
                    break;
                case "end_stop_update_scroll":
                    dontUpdate = true;
                    break;
                case "end_kicked_from_room":
                    Nardi.Instance.RoomUUID = string.Empty;
                    break;
                default:
                    base.End(args);
                    break;
            }
        }

        public override void OnUpdate(params object[] args)
        {
            // args[0] is added to df on each update; when the sum reaches 10 it resets and
            // SendRequest runs, so steps of 0.5 send one request every 20 updates.
            df += (float) args[0];
            if (df >= 10.0f)
            {
                df = 0.0f;
                SendRequest();
            }
            if (gotIp)
            {
                gotIp = false;
                // Cleared first, so each finished lookup sends init and asks for bonus info once.
                SendInit();
                GetBonusInfo();
            }
            base.OnUpdate(args);
        }

        private void SetBalance(int balance)
        {
            this.Controller.Balance = balance;
        }

        private void SetXp(int xp)
        {
            this.Controller.Experience = xp;
            RefreshXp();
        }

        private void SetCountPlayers(string strCountPlayers)
        {
            string[] s = strCountPlayers.Split(',');
            for (int i = 0; i < this.Controller.MoneyGames.games.Count; i++)
            {
                this.Controller.MoneyGames.SetMaxCountPlayers(this.Controller.MoneyGames.games[i].Cost, string.Empty);
            }
            for (int i = 0; i < s.Length; i++)
            {
                int id = int.Parse(s[i].Split(':')[0]);
                string countMax = s[i].Split(':')[1];
                this.Controller.MoneyGames.SetMaxCountPlayers(id, countMax);
            }
        }

        private void RefreshMoneyItem(string costWithCount)
        {
            Dictionary<int, int> dictionary = costWithCount.Split(',').ToDictionary(cc => int.Parse(cc.Split(':')[0]),
                cc => int.Parse(cc.Split(':')[1]));
            var keys = dictionary.Keys.ToList();
            keys.Sort();
            for (int i = 0; i < dictionary.Count; i++)
            {
                int cost = keys[i];
                int count = dictionary[cost];
                this.Controller.MoneyGames.RefreshMoneyGame(i, cost, count);
            }
        }
        private void RefreshMoneyItem(string[] bets, string[] tournaments)
        {
            TournamentData[] tournamentsData = new TournamentData[tournaments.Length];
            // One flag per game slot, indexed by bet id; every id in bets must be below
            // MoneyGames.Count, and slots with no bet stay false.
            bool[] isMouseRayTestEnable = new bool[this.Controller.MoneyGames.Count];
            for (int i = 0; i < tournaments.Length; i++ )
            {
                tournamentsData[i] = new TournamentData(tournaments[i]);
            }
            for (int i = 0; i < bets.Length; i++)
            {
                // A bet reads id:cost:count with an optional fourth prize field; for example
                // 2:500:12 gives id 2, cost 500, count 12, prize 0.
                string[] bet = bets[i].Split(':');
                int id = int.Parse(bet[0]);
                int cost = int.Parse(bet[1]);
                int count = int.Parse(bet[2]);
                int trnprize = 0;
                if (bet.Length > 3)
                {
                    trnprize = int.Parse(bet[3]);
                }
                // When a tournament has the same id, its bet, prize, size and count text replace
                // the plain bet values and the entry is marked as a tournament.
                var td = tournamentsData.FirstOrDefault(t => t.Id == id);
                if (td != null)
                {
                    this.Controller.MoneyGames.RefreshMoneyGame(id, td.TournamentBet, count, td.Prize, td.Size, td.CountMax, true);
                }
                else
                {
                    this.Controller.MoneyGames.RefreshMoneyGame(id, cost, count, trnprize, false);
                }
                isMouseRayTestEnable[id] = true;
            }
            ParentAdvanced.DoGlobalEvent(this, "on_set_money_games_enabled_only", isMouseRayTestEnable);
            // Games are put back in cost order after all entries have been updated.
            this.Controller.MoneyGames.OrderByCost();
        }

        /// <summary>
        /// Parses one tournament entry id:bet:prize:current:size; for example 2:100:1000:6:8 gives
        /// Id 2, bet 100, prize 1000, Size 8 and CountMax 6/8.
        /// </summary>
        private class TournamentData
        {
            public int Id;
            public int TournamentBet;
            public int Prize;
            public int Size;
            public string CountMax;

            public TournamentData(string data)
            {
                string[] splitted = data.Split(':');
                Id = int.Parse(splitted[0]);
                TournamentBet = int.Parse(splitted[1]);
                Prize = int.Parse(splitted[2]);
                // Size comes from the fifth field and the current count from the fourth, so both
                // reach CountMax in the order current/size.
                Size = int.Parse(splitted[4]);
                CountMax = int.Parse(splitted[3]) + "/" + Size;
            }
        }

        private void EnterMoneyGame(IMoneyGame mg)
        {
            // The cost is taken from the local balance as soon as the game is entered; for example
            // balance 300 with cost 500 opens fast buy with 500 instead.
            if (mg.Cost <= this.Controller.Balance)
            {
                this.Controller.Balance -= mg.Cost;
                this.Controller.IsMoneyGame = true;
                this.Controller.CurrentMoneyGame = mg;
                StaticHelpers.NetworkProtocol = "photon";
                // Plain games go straight to multiplayer start; tournaments open registration and
                // are passed the chosen game.
                if (!mg.IsTournament)
                {
                    ParentAdvanced.SetActiveLogic("mp_start", false);
                }
                else
                {
                    ParentAdvanced.SetActiveLogic("tournamentreg", mg);
                }
            }
            else
            {
                ParentAdvanced.SetActiveLogic("appfastbuy", (float) mg.Cost, "init");
            }
        }

        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
        }

        private void InitGames()
        {
            // Adds one model per MoneyGamesList entry, keyed by its index, then asks the UI to
            // reset the scroll.
            for (int i = 0; i < this.Controller.MoneyGamesList.Length; i++)
            {
                this.Controller.MoneyGames.Add(i, new MoneyGameModel(i, this.Controller.MoneyGamesList[i], -1, -1, 1, false, false, true));
            }
            ParentAdvanced.DoGlobalEvent(this, "on_set_scroll_default");
        }

        private void SetActiveGame(int level)
        {
            // A level above 0 means data is available, so the connecting message is hidden; level
            // 0 shows it.
            if (level > 0)
            {
                ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
            }
            else
            {
                ParentAdvanced.DoGlobalEvent(this, "on_message_show",
                    TextManager.GetString("CONNECTING. PLEASE WAIT."), true);
            }
            foreach (var game in this.Controller.MoneyGames.games)
            {
               ((MoneyGameModel)game.Value).ActiveGame = level >= game.Value.Level;
            }
        }

        private void SendRequest()
        {
            // Nothing is sent while offline; op 130 also waits until CanSend130 is set.
            if (StaticHelpers.NetworkIsConnected)
            {
                if (StaticHelpers.CanSend130)
                {
                    ParentAdvanced.DoGlobalEvent(this, "on_send_opcustom",
                        130);
                }
                ParentAdvanced.DoGlobalEvent(this, "on_get_adcolony_state");
            }
        }

        private void Exit()
        {
            ParentAdvanced.DoGlobalEvent(this, "on_hide_menu_complete");
        }

        private void ClearCollection()
        {
            this.Controller.MoneyGames.RemoveAll();
        }
    }
}
