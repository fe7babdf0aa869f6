/*
 * Runs the multiplayer end-of-game screen and the network handshake that can lead into a rematch.
 * OnEnter, given a result and a play time, resets the per-game flags, logs an analytics event,
 * sets the result text through SetEndGameView and schedules the ad step. Network and timer events
 * arrive as string commands in End, either directly or drained one per frame from endGameResQueue
 * in OnUpdate. A rematch runs in order: rematch request or invite, opponent name and hashes, ready
 * flags, game initialization, a 2-second pause, board creation, and finally a switch to
 * "mp_start_game". InitButtons decides which buttons are enabled from the shared flags oppIsHere,
 * isRematch and isLeaving.
 */
using System;
using System.Collections.Generic;
using ru.galnenex.utils;
using UnityEngine;
using Object = System.Object;

namespace ru.galnenex.narde
{
    public class MPEndResult : EndGameBase
    {
        /// <summary>
        /// Set only by LeaveGame; once true, InitButtons calls Exit instead of enabling any
        /// buttons.
        /// </summary>
        private bool           isLeaving;
        private String[]       mpParams;
        /// <summary>
        /// True from a successful "end_game_initialization" until a rematch response or invite
        /// arrives; while it is true, "end_end_turn" commands are queued for the next game.
        /// </summary>
        private bool           isInitedGame;
        /// <summary>
        /// Raised by the Rematch button and cleared by any rematch response or invite;
        /// "end_late_rematch" closes the connection only if it is still set.
        /// </summary>
        private bool           requestRematch;

        /// <summary>
        /// Turn commands that arrive after initialization but before the game logic starts; the
        /// queue is passed to "mp_start_game" so those turns are not lost.
        /// </summary>
        private Queue<Object[]> storedCmdsForMp = new Queue<object[]>();

        public MPEndResult():base() {

        }
        /// <summary>
        /// Runs on every entry, but only a call with exactly two args (result, TimeSpan) starts a
        /// fresh end screen; any other arg count keeps the stored result and flags, refreshes the
        /// buttons and redraws the same result.
        /// </summary>
        public override void OnEnter(params System.Object[] args) {
            canDC = false;
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
            ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
            ParentAdvanced.DoGlobalEvent(this, "on_chat_hide");
            ParentAdvanced.DoGlobalEvent(this, "on_active_moves", new int[0]);
            ParentAdvanced.DoGlobalEvent(this, "on_pause_timer", true, nardi.IsMyTurn);
            if (args.Length == 2) {
                gameRes = args[0] as GameResult;
                gameTime = (TimeSpan)args[1];
                isShared = false;
                isRematch = false;
                oppIsHere = true;
                isAd = false;
                isLeaving = false;
                afterAd = false;
                requestRematch = false;
                isInitedGame = false;
                storedCmdsForMp = new Queue<object[]>();

                // Example: a loss with Score 2, MyWinAmount 50 and Cost 100 logs category "Sink",
                // action "Lose Gammon" (if ResultState prints as Lose) and value -50; any win logs
                // "Income" with MyWinAmount; a plain loss logs "Income" with 0.
                MainSettings.GA.LogEvent(
                    new EventHitBuilder()
                        .SetEventCategory(
                            !gameRes.Result && gameRes.Score > 1
                                ? "Sink"
                                : "Income")
                        .SetEventAction(
                            gameRes.ResultState.ToString()
                            + (gameRes.Score > 1
                                ? " Gammon"
                                : string.Empty))
                        .SetEventValue(
                            (long)(gameRes.Result
                                ? (int)gameRes.MyWinAmount
                                : gameRes.Score > 1
                                    ? (int)gameRes.MyWinAmount
                                      - this.Controller.CurrentMoneyGame.Cost
                                    : 0))
                        .SetEventLabel(
                            "Game"));
                // After showAdDelay the pause raises "end_late_show_ad", which either shows an
                // interstitial or goes straight to InitButtons.
                ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", showAdDelay, "end_late_show_ad");
            } else {
                InitButtons();
            }

            SetEndGameView(gameRes);
        }

        /// <summary>
        /// Takes at most one queued event per frame, so a burst of network results is spread over
        /// several frames in arrival order.
        /// </summary>
        public override void OnUpdate(params System.Object[] args) {
            if (endGameResQueue != null && endGameResQueue.Count > 0) {
                End(endGameResQueue.Dequeue());
            }
        }

        public override void Btn(params object[] args) {
            switch ((String)args[0]) {
                case "btn_Rematch":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                    // Command "6" asks the opponent for a rematch; the reply comes back later as
                    // "end_rematch_response" or "end_rematch_invite".
                    ParentAdvanced.DoGlobalEvent(this,"on_send_cmd_event","6");
                    requestRematch = true;                                    
                    // If no rematch answer arrives within 5 seconds, "end_late_rematch" closes the
                    // connection. A response or invite clears requestRematch first, which cancels
                    // that.
                    ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 5f, "end_late_rematch");
                    // Main menu, rematch and chat stay locked while the request is pending.
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new String[] { "MainMenu", "Rematch", "ChatBtn" });
                    break;

                case "btn_RollStat":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                    ParentAdvanced.SetActiveLogic("mp_end_stat");
                    break;                
                case "btn_Rdy":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                    // Command "9" marks this player ready; only the Rdy button is disabled, so a
                    // second press is not possible.
                    ParentAdvanced.DoGlobalEvent(this, "on_send_cmd_event","9");
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new String[] { "Rdy" });

                    break;

                default:
                    base.Btn(args);
                    break;
            }
        }

        /// <summary>
        /// args[0] is the event name and args[1], when present, an Object[] whose first item is a
        /// success flag; cases not handled here go to the base class.
        /// </summary>
        public override void End(params System.Object[] args) {
            Debug.Log("-------------------------- " + args[0]);
            // The queued turn command still continues into the switch below and reaches base.End
            // through the default case.
            if (isInitedGame && "end_end_turn" == (String)args[0]) {
                storedCmdsForMp.Enqueue(args);
            }
            // With the as-cast, objs is null when args[1] is not an Object[]; every case that
            // reads objs[0] relies on it being one.
            Object[] objs = args[1] as Object[];
            switch ((String)args[0]) {
                case "end_interstitial_not_loaded":
                    InitButtons();
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new String[] { "MainMenu" });
                    break;
                case "end_interstitial_showed":
                    // afterAd makes later "end_room_reconnect" events re-run InitButtons, so the
                    // buttons follow the opponent's presence after the ad.
                    isAd = true;
                    afterAd = true;
                    InitButtons();
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new String[] { "MainMenu" });
                    break;
                case "end_late_show_ad":
                    if (this.Controller.AdsEnabled) {
                        ShowInterstitial();
                    } else {
                        InitButtons();
                    }
                    break;

                case "end_late_rematch":
                    if (requestRematch) {
                        ParentAdvanced.DoGlobalEvent(this, "CloseConnection");
                  }
                    break;
                case "end_rematch_response":
                    isInitedGame = false;
                    requestRematch = false;
                    // A true reply sets isRematch, which also keeps InitButtons from offering
                    // Rematch again; a false reply leaves the screen.
                    if ((bool)objs[0]) {
                        isRematch = true;
                        ParentAdvanced.DoGlobalEvent(this, "on_gameresult_rematch_wait");
                    }
                    else {
                        Exit();
                    }
                    break;

                case "end_rematch_invite":
                    isInitedGame = false;
                    requestRematch = false;
                    if ((bool)objs[0]) {
                        ParentAdvanced.DoGlobalEvent(this, "on_gameresult_rematch_invite");
                    } else {
                        Exit();
                    }
                    break;
                // A failed reconnect marks the opponent gone, leaving only the main menu; if the
                // ad has already run, InitButtons re-checks and hides Rematch because oppIsHere is
                // now false.
                case "end_room_reconnect":
                    if (!((bool)objs[0])) {
                        oppIsHere = false;
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new String[] { "MainMenu" });
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new String[] { "ChatBtn" });
                    }
                    if (afterAd) {
                        InitButtons();
                    }
                    break;
                case "end_room_connect":
                    if (!((bool)objs[0])) {
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new String[] { "MainMenu" });
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new String[] { "ChatBtn" });
                        // A lost room connection after an accepted rematch cannot continue, so the
                        // screen is left.
                        if (isRematch) {
                            Exit();
                        }
                    }
                    break;

                case "end_opponent_name_set":
                    // objs[1] holds the player id at index 0 and, when there are more than three
                    // entries, a comma-separated hash pair at index 3.
                    if ((bool)objs[0] && objs.Length > 1) {
                        String[] uidAndOppMD5 = (String[])objs[1];
                        int mpid = int.Parse(uidAndOppMD5[0]);
                        nardi.MultiplayerID = mpid;
                        StaticHelpers.MyHash = string.Empty;
                        StaticHelpers.OppHash = string.Empty;
                         
                        String[] temp = new String[2];
                        if (uidAndOppMD5.Length>3) {
                            temp = uidAndOppMD5[3].Split(',');
                            // The pair is ordered by player id: with mpid 1 and "a,b", MyHash is
                            // "b" and OppHash "a"; ids other than 0 or 1 would index outside the
                            // pair.
                            StaticHelpers.MyHash = temp[mpid];
                            StaticHelpers.OppHash = temp[1-mpid];

                            ParentAdvanced.DoGlobalEvent(this, "on_set_players_md5", StaticHelpers.MyHash, StaticHelpers.OppHash);
                        }
                        ParentAdvanced.DoGlobalEvent(this, "on_set_name", StaticHelpers.OpponentName);
                        
                        // The Ready button is unlocked only after the opponent's details are
                        // known.
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new String[] { "Rdy" });
                    }
                    break;
                case "end_status_ready":

                    if ((bool)objs[0]) {

                    }
                    else {
                        // A failed ready status ends the end screen through Exit.
                        Exit();
                    }
                    break;
                case "end_player_ready":
                    if ((bool)objs[0]) {
                        String[] rdyStr = (String[])objs[1];
                        int mpid = int.Parse(rdyStr[0]);
                        // rdyStr[1] is a string of digits indexed by player id; with mpid 1 and
                        // "01", rdy[0] (this player) is true and rdy[1] (opponent) is false.
                        bool[] rdy = new bool[2] {
                            int.Parse(rdyStr[1].Substring(mpid,1)) == 1,
                            int.Parse(rdyStr[1].Substring(1-mpid,1)) == 1
                        };
                        ParentAdvanced.DoGlobalEvent(this, "on_set_players_rdy", rdy[0], rdy[1]);
                    }
                    break;
                case "end_player_set_md5":
                    if ((bool)objs[0]) {
                        StaticHelpers.MyHash = string.Empty;
                        StaticHelpers.OppHash = string.Empty;
                        String[] mpidAndhash = (String[])objs[1];
                        int mpid = int.Parse(mpidAndhash[0]);
                        String[] temp = mpidAndhash[1].Split(',');

                        // Same ordering as in "end_opponent_name_set": the entry at mpid is this
                        // player's hash, the other one the opponent's.
                        StaticHelpers.MyHash = temp[mpid];
                        StaticHelpers.OppHash = temp[1 - mpid];
                        ParentAdvanced.DoGlobalEvent(this, "on_set_players_md5", StaticHelpers.MyHash, StaticHelpers.OppHash);
                    }
                    break;
                case "end_game_initialization":
                    if ((bool)objs[0]) {
                        String[] paramStr = (String[])objs[1];
                        // The game parameters are kept until "end_game_created", where they are
                        // passed to "mp_start_game".
                        mpParams = paramStr.Copy(0, paramStr.Length - 1);



                        isInitedGame = true;
                        if (this.Controller.GameType != GameType.SimpleGame) {
                            // At this step the bank label shows twice the money game cost;
                            // "end_game_created" later sets it to the cost itself.
                            ParentAdvanced.DoGlobalEvent(this, "on_set_bank", TextManager.GetString("Bank"), nardi.MoneyGame.Cost * 2);
                        } else {
                            ParentAdvanced.DoGlobalEvent(this, "on_set_bank", string.Empty, string.Empty);
                        }
                        // The 2-second pause before "end_late_gameinit" is what switches MPState
                        // to Playing and builds the board.
                        ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 2f, "end_late_gameinit");
                    } else {
                        Exit();
                    }
                    break;
                case "end_late_gameinit":
                    MainSettings.MPState = State.Playing;
                    ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
                    ParentAdvanced.DoGlobalEvent(this, "on_reset_s4op");
                    // The player's saved board (default "Moscow_b", lowercased) is used when
                    // UsingMyBoard is set; otherwise the board name is the money game name plus
                    // "_b".
                    ParentAdvanced.DoGlobalEvent(this, "on_create_game", true, Controller.UsingMyBoard ? PlayerPrefs.GetString("choosen_board", "Moscow_b").ToLower() : nardi.MoneyGame.Name + "_b");
                    break;
                case "end_game_created":
                    ParentAdvanced.DoGlobalEvent(this, "on_set_name", StaticHelpers.OpponentName);                    
                    ParentAdvanced.DoGlobalEvent(this, "on_set_myname", StaticHelpers.MyName);       
                    
                    if (this.Controller.GameType != GameType.SimpleGame) {
                        ParentAdvanced.DoGlobalEvent(this, "on_set_bank", TextManager.GetString("Bank"), nardi.MoneyGame.Cost);
                    } else {
                        ParentAdvanced.DoGlobalEvent(this, "on_set_bank", string.Empty, string.Empty);
                    }
                    ParentAdvanced.DoGlobalEvent(this, "on_offline_ui_mode", false);                    
                    // The interstitial is requested before the logic switch, and the turn commands
                    // queued since initialization go along with the parameters.
                    CallInterstitial();
                    ParentAdvanced.SetActiveLogic("mp_start_game", mpParams, storedCmdsForMp);                    
                    break;
                default:
                    base.End(args);
                    break;
            }
        }                                
        
        /// <summary>
        /// The room id is read before nardi.Init() and written back afterwards, so the room id
        /// after the reset is the one from before.
        /// </summary>
        private void PrepareRematch() {
            ParentAdvanced.DoGlobalEvent(this, "on_clear_roll_statistic");
            String t = nardi.RoomUUID;
            nardi.Init();
            nardi.RoomUUID = t;
            ParentAdvanced.DoGlobalEvent(this, "on_reset_s4op");
        }

        /// <summary>
        /// Each result state writes its own ResultString and may change canDC, oppIsHere or
        /// isLeaving; a state with no case here leaves them as they are. The roll statistics and
        /// the result panel are then shown for every state.
        /// </summary>
        void SetEndGameView(GameResult gr) {
            switch (gr.ResultState) {
                case GameResultState.Win:
                    Win(gr);
                    break;
                case GameResultState.WinByTimeOut:
                    WinByTimeout(gr);
                    break;
                case GameResultState.Lose:
                    Lose(gr);
                    break;
                case GameResultState.LoseByTimeOut:
                    LoseByTimeOut(gr);
                    break;
                case GameResultState.WinByLeave:
                    WinByLeave(gr);
                    break;
                case GameResultState.LoseByRejectDouble:
                    Lose(gr, true);
                    break;
                case GameResultState.WinByRejectDouble:
                    Win(gr, true);
                    break;
                case GameResultState.Leave:
                    LeaveGame(gr);
                    break;
                case GameResultState.TimeOut:
                    TimeOut(gr);
                    break;
            }
            GetExtraData(gr);
            ParentAdvanced.DoGlobalEvent(this, "on_gameresult_show", gr);
        }

        /// <summary>
        /// Score 2 shows the GAMMON text and Score 3 the BACKGAMMON text; any other score gives an
        /// empty string unless the loss came from a rejected double.
        /// </summary>
        void Lose(GameResult gr, Boolean rejectDouble = false) {
            canDC = true;
            String backgammon = string.Empty;
            if (!rejectDouble) {
                if (gr.Score == 2)
                    backgammon = TextManager.GetString("GAMMON") + "!";
                else if (gr.Score == 3)
                    backgammon = TextManager.GetString("BACKGAMMON") + "!";
            } else {
                backgammon = TextManager.GetString("DOUBLE REJECTED") + "!";
            }
            Debug.LogError("LOOOOOSER");

            String opponentname =string.Empty;
            gr.ResultString = backgammon + opponentname;            
        }

        /// <summary>
        /// The label texts match Lose; a Score of 1 without a rejected double leaves ResultString
        /// empty.
        /// </summary>
        void Win(GameResult gr, Boolean rejectDouble = false) {
            canDC = true;
            String backgammon = string.Empty;
            String opponentname =
                string.Empty;
            if (!rejectDouble) {
                if (gr.Score == 2)
                    opponentname = TextManager.GetString("GAMMON") + "!";
                else if (gr.Score == 3)
                    opponentname = TextManager.GetString("BACKGAMMON") + "!";
                
                
            } else {
                opponentname = TextManager.GetString("DOUBLE REJECTED") + "!";
            }
            Debug.LogError("WIN");
            gr.ResultString = opponentname + backgammon;
        }

        static Dictionary<string, int> mrToF;

        static Dictionary<string, int> frToM;


        /// <summary>
        /// Runs only when the result carries data; the comma-separated roll string is stored in the
        /// shared EndGameBase.rolls and sent to the statistics view with both names and hashes.
        /// </summary>
        void GetExtraData(GameResult gr) {
            if (gr.Data != null) {
                int myPlayerNumber = gr.Data.PlayerIdx;

                EndGameBase.rolls = gr.Data.Rolls.Split(',');

                ParentAdvanced.DoGlobalEvent(this, "on_populate_roll_statistic", GetRolls(EndGameBase.rolls), myPlayerNumber, StaticHelpers.MyName, StaticHelpers.OpponentName, StaticHelpers.MyHash, StaticHelpers.OppHash);
            }
        }

        /// <summary>
        /// Uses only the first two entries of data and, in each, only the part before the first
        /// ':'. Digits are read in pairs, so "3516:x" becomes ["3-5", "1-6"]; an odd number of
        /// digits would read past the end of the string.
        /// </summary>
        List<String[]> GetRolls(String[] data) {
            String[][] rolls = {
                data[0].Split(':'),
                data[1].Split(':')
            };
            List<String[]> lst = new List<string[]>();
            for (int i = 0; i < rolls.Length; i++) {
                string temp = rolls[i][0];
                List<string> l = new List<string>();
                for (int j = 0; j < temp.Length; j+=2) {
                    l.Add(temp[j].ToString() + "-" + temp[j + 1]);
                }
                lst.Add(l.ToArray());
            }
            return lst;
        }


        /// <summary>
        /// Every timeout state clears oppIsHere, so InitButtons will not offer Rematch afterwards.
        /// </summary>
        void LoseByTimeOut(GameResult gr) {
            oppIsHere = false;
            Debug.LogError("LoseByTimeOut");
            gr.ResultString = TextManager.GetString("TIMED OUT!");
        }

        void TimeOut(GameResult gr) {
            oppIsHere = false;
            Debug.LogError("TimeOut");
            gr.ResultString = "Reconnect attempt failed.\nYour opponent was awarded a win";
        }

        void WinByTimeout(GameResult gr) {
            Debug.LogError("WIN BY TIMEOUT");

            oppIsHere = false;
            gr.ResultString = TextManager.GetString("TIMED OUT!");
        }

        /// <summary>
        /// Sending "on_leave_room" with code "3" leaves the room, and isLeaving makes the next
        /// InitButtons call exit the screen.
        /// </summary>
        void LeaveGame(GameResult gr) {
            isLeaving = true;
            gr.ResultString = TextManager.GetString("RESIGNED");
            oppIsHere = false;
            ParentAdvanced.DoGlobalEvent(this, "on_leave_room","3");
        }

        void WinByLeave(GameResult gr) {
            Debug.LogError("WIN_BY_LEAVE");
            String backgammon = string.Empty;
            String opponentname =
                string.Empty;

            oppIsHere = false;
            opponentname = TextManager.GetString("OPPONENT RESIGNED");


            gr.ResultString = backgammon + opponentname;
        }

        /// <summary>
        /// Only loads the ad when ads are enabled.
        /// </summary>
        protected void CallInterstitial() {
            if (!this.Controller.AdsEnabled) return;
            ParentAdvanced.DoGlobalEvent(this, "on_load_interstitial");
        }

        /// <summary>
        /// Can be reached several times (ad skipped, ad shown, reconnect); each call enables the
        /// main menu again and decides once more whether Rematch may be shown.
        /// </summary>
        protected void InitButtons() {
            if (isLeaving) {
                Exit();
                return;
            }

            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new String[] { "MainMenu" });
            // Because && binds tighter than ||, this is true for a simple game, or for a money
            // game when the balance covers the cost; e.g. balance 80 against cost 100 hides
            // Rematch.
            if (this.Controller.GameType != GameType.SimpleGame && this.Controller.Balance >= this.Controller.CurrentMoneyGame.Cost || this.Controller.GameType == GameType.SimpleGame) { //If in simple game OR money amount is enough
                // Rematch also needs no rematch already under way, the opponent still present, a
                // live network, and a room id not starting with "trn".
                if (!isRematch && oppIsHere && StaticHelpers.NetworkIsConnected && !nardi.RoomUUID.StartsWith("trn")) {
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new String[] { "Rematch" });
                }
            }
        }

        /// <summary>
        /// Leaving this state only hides the result panel; the flags stay set until the next
        /// two-argument OnEnter.
        /// </summary>
        public override void OnExit(params System.Object[] args) {
            ParentAdvanced.DoGlobalEvent(this, "on_gameresult_hide");
        }
    }
}
