/*
 * Runs the multiplayer matchmaking screen: it connects to the lobby, asks for a game, joins the
 * room it gets back, waits for an opponent and for both players to mark ready, and then hands
 * control to the "mp_start_game" logic. Control comes in three ways: Btn for UI buttons, End for
 * named results of network and timer events (with an optional payload array in args[1]), and
 * OnUpdate for per-frame countdowns. These entry points read and change a shared set of boolean
 * flags and two countdown timers. The class reaches the rest of the game only through
 * DoGlobalEvent names and SetActiveLogic switches. Game-init results fill mpParams, and turn,
 * game-over and doubling results that arrive meanwhile are queued and passed along with it.
 */
namespace ru.galnenex.narde {

    using System.Collections; 
    using System.Collections.Generic;
    using System.Linq; 
    using UnityEngine;
    using ru.galnenex.logic; 
    using ru.galnenex.utils;
    using System;

    /// <summary>
    /// OnEnter resets the search state, so a re-entered instance starts a fresh search. allFriends
    /// is the exception and keeps its list across entries.
    /// </summary>
    public class MPSearch4Opp : NardiUnityLogicAdvanced, ILogic, IUnityLogic {
        #region VARIABLES
        /// <summary>
        /// Shared game singleton. Its RoomUUID shows whether a room exists, and its MultiplayerID
        /// picks which entry (0 or 1) of the server's comma lists belongs to the local player.
        /// </summary>
        private INardiGame nardi = Nardi.Instance;
        /// <summary>
        /// Search duration in milliseconds. It grows only while isSearchingOpp is set and is
        /// reported as a timing when the game starts.
        /// </summary>
        private float elapsedTimeInSearch;
        /// <summary>
        /// Seconds left before leaving a public search ends. prevleavingTimer holds the value from
        /// the last on-screen update, so the countdown message is redrawn once per whole second.
        /// </summary>
        private float leavingTimer;
        private float prevleavingTimer;
        /// <summary>
        /// Seconds left to get back into the game after a disconnect while ready. It starts at 40
        /// and, on reaching zero, the loss message is shown and the client exits.
        /// previsDcedExitTimer plays the same redraw role as prevleavingTimer.
        /// </summary>
        private float isDcedExitTimer;
        private float previsDcedExitTimer;
        /// <summary>
        /// True while a room is joined and no game has started. It gates search timing and the
        /// delayed-leave branch of the main menu button.
        /// </summary>
        private bool isSearchingOpp;
        /// <summary>
        /// Set when the connection drops while not leaving. It pauses the leave countdown and makes
        /// game initialization run without its two-second delay.
        /// </summary>
        private bool isDced;
        /// <summary>
        /// While true the main menu button is ignored. It is set for ten seconds after a disconnect
        /// while ready.
        /// </summary>
        private bool isDcedExit;
        /// <summary>
        /// Lets OnUpdate run the disconnect countdown. It is cleared when the connection or the
        /// room comes back.
        /// </summary>
        private bool isDcedExitCounting;
        /// <summary>
        /// End argument arrays for turn, game-over and doubling results that arrive before the
        /// handoff. They are passed to "mp_start_game" in arrival order.
        /// </summary>
        private Queue<object[]> storedCmdsForMp = new Queue<object[]>();
        /// <summary>
        /// Level and stat strings for the local player and the opponent. end_stat_set replaces both
        /// with five-entry arrays whose entry 0 is a level computed from experience.
        /// </summary>
        private string[] mystats = new string[4];
        private string[] oppstats = new string[4];
        /// <summary>
        /// Friends searched by end_entered_search. The list is built on the first entry and
        /// replaced each time the invite panel opens.
        /// </summary>
        private List<FriendModel> allFriends;
        private bool isPrivateGame;
        private bool isServer;
        private bool isInitedGame;
        /// <summary>
        /// Copy of the game-initialization parameters, kept for the handoff to "mp_start_game".
        /// </summary>
        private string[] mpParams;
        private bool isLeaving;
        /// <summary>
        /// True once an opponent has been found. While set, Escape no longer triggers the main menu
        /// button, and Rdy is not disabled when the room connects.
        /// </summary>
        private bool gotOpp;
        private bool join;
        /// <summary>
        /// Marks a failed or missing room. When a game server status then arrives, the client
        /// reconnects to the master server.
        /// </summary>
        private bool gameNotFound;
        /// <summary>
        /// Ready flags of both players, read from end_player_ready. meRdy decides whether a
        /// disconnect starts the in-game countdown.
        /// </summary>
        private bool meRdy;
        private bool opprdy;
        /// <summary>
        /// True while the invite panel is open, so the main menu button closes the panel instead of
        /// leaving.
        /// </summary>
        private bool inviteFriend;
        /// <summary>
        /// Set once a rematch is refused for lack of coins. It blocks invites and the lobby
        /// reconnect in end_main_connect.
        /// </summary>
        private bool notEnoughMoney;
        #endregion

        #region METHODS
        /// <summary>
        /// Resets the search flags, timers and buffers, picks the game model, and sets the local
        /// name. It then resets the search UI and, when online, schedules end_late_main_connect
        /// with no delay to start matchmaking.
        /// </summary>
        public override void OnEnter(params object[] args) {
            nardi.Init();
            // Simple games keep this model. Money games replace it with the money game chosen
            // before entering, whose Cost drives the bet and the bank shown.
            nardi.MoneyGame = new MoneyGameModel(-1, String.Empty, -1, -1, 1, false, false, true);
            if (Controller.GameType != GameType.SimpleGame) {
                nardi.MoneyGame = Controller.CurrentMoneyGame;
            }
            elapsedTimeInSearch = 0;
            isSearchingOpp = false;
            isDced = false;
            isPrivateGame = StaticHelpers.IsPrivateGame;
            isInitedGame = false;
            meRdy = false;
            opprdy = false;
            isDcedExit = false;
            isDcedExitCounting = false;
            leavingTimer = 0;
            prevleavingTimer = 0;
            isDcedExitTimer = 0;
            previsDcedExitTimer = 0;
            notEnoughMoney = false;
            inviteFriend = false;
            isLeaving = false;
            gotOpp = false;
            join = false;
            gameNotFound = false;
            mystats = new string[4];
            oppstats = new string[4];
            storedCmdsForMp = new Queue<object[]>();
            StaticHelpers.MyName = Controller.UserName;
            // Long names are cut and marked. With a NameMaxLength of 10, a 14-letter name keeps
            // its first 10 letters plus "...". The opponent and friend names below are cut the
            // same way.
            if (StaticHelpers.NameMaxLength < StaticHelpers.MyName.Length) {
                StaticHelpers.MyName = StaticHelpers.MyName.Substring(0, StaticHelpers.NameMaxLength) + "...";
            }
            DoGlobalEvent("on_btn_enable_mm", true);
            DoGlobalEvent("on_hide_roll_btn");
            DoGlobalEvent("on_btn_disable_only", "Rdy");
            // The slot indexing in End (MultiplayerID and 1 - MultiplayerID) needs this to hold 0
            // or 1 by the time names, stats or ready flags arrive.
            nardi.MultiplayerID = -1;
            DoGlobalEvent("on_reset_s4op");
            DoGlobalEvent("on_set_name", string.Empty);
            DoGlobalEvent("on_set_myname", StaticHelpers.MyName);

            // When offline nothing more happens here. Matchmaking can then start from
            // end_main_connect once a master server connection is reported.
            if (StaticHelpers.NetworkIsConnected) {
                MainSettings.MPState = State.Connecting;
                DoGlobalEvent("on_wait_pause", 0f, "end_late_main_connect");
            }

            // The friend list for search is built here on the first entry; the invite button
            // builds a fresh list every time and the search then filters that one.
            if (allFriends == null) {
                allFriends = Controller.Friends.friends_online.Concat(Controller.Friends.friends_offline).ToList();
            }
        }

        /// <summary>
        /// Handles a button press named in args[0]. Unlisted names only play the button sound.
        /// </summary>
        public override void Btn(params object[] args) {
            Debug.Log("[" + System.DateTime.Now.TimeOfDay.ToString() + "] -------======= " + (string)args[0] + "=======--------");
            DoGlobalEvent("on_btn_sound");
            switch ((string)args[0]) {
                case "btn_MainMenuBtn":
                    if (isDcedExit) {
                        break;
                    }
                    // isLeaving is set before a branch is chosen, so end_late_main_connect and a
                    // lost connection head back to the money games lobby instead of continuing the
                    // search. The invite branch clears it again.
                    isLeaving = true;
                    Debug.LogErrorFormat("Searching: {0}, meRdy: {1}, Dced: {2}, Private: {3}", isSearchingOpp, meRdy, isDced, isPrivateGame);
                    // A ready, connected player in a public search leaves by sending command "5"
                    // and waiting out a five-second countdown in OnUpdate, which then calls
                    // end_leaving. Otherwise an open invite panel is closed. Failing both, the
                    // player exits at once with the default opponent avatar.
                    if (isSearchingOpp && meRdy && !isDced && !isPrivateGame) {
                        DoGlobalEvent("on_send_cmd_event", "5");
                        leavingTimer = 5f;
                        prevleavingTimer = leavingTimer;
                        DoGlobalEvent("on_s4op_hide");
                    } else if (inviteFriend) {
                        DoGlobalEvent("on_hide_invite");
                        inviteFriend = false;
                        isLeaving = false;
                    } else {
                        StaticHelpers.OppAvatar = StaticHelpers.DefaultAvatar;
                        DoGlobalEvent("on_set_avatar", StaticHelpers.OppAvatar);
                        gameNotFound = false;
                        Exit();
                    }
                    // Runs after each branch, stopping search timing and the friend wait timer.
                    isSearchingOpp = false;
                    DoGlobalEvent("on_timer_stop_friend");
                    break;
                case "btn_Rdy":
                    // Marks the local player ready: it schedules end_late_can_leave after three
                    // seconds, sends command "9", disables Rdy and blocks the search screen's back
                    // control.
                    DoGlobalEvent("on_wait_pause", 3f, "end_late_can_leave");
                    DoGlobalEvent("on_send_cmd_event", "9");
                    DoGlobalEvent("on_btn_disable_only", "Rdy");
                    DoGlobalEvent("on_block_search_back");
                    break;
                case "btn_InviteFriendBtn":
                    // Friends are merged online first, then offline. Nothing opens when coins are
                    // short or the list is empty; otherwise this list also becomes the base for
                    // search filtering.
                    FriendModel[] friends = Controller.Friends.friends_online.Concat(Controller.Friends.friends_offline).ToArray();
                    if (notEnoughMoney || friends.Length == 0) {
                        return;
                    }
                    allFriends = friends.ToList();
                    DoGlobalEvent("on_show_invite");
                    DoGlobalEvent("on_populate_invite", friends);
                    inviteFriend = true;
                    break;
            }
        }

        /// <summary>
        /// Asks for an interstitial ad to load, and only when ads are enabled. It is called when
        /// the game starts and when a room join result arrives.
        /// </summary>
        protected void CallInterstitial() {
            if (!Controller.AdsEnabled) {
                return;
            }
            DoGlobalEvent("on_load_interstitial");
        }

        /// <summary>
        /// Dispatches the result named in args[0]. args[1], when it is an object array, is the
        /// payload. For many network results, payload[0] is a success flag and payload[1] is a
        /// string array of parameters.
        /// </summary>
        public override void End(params object[] args) {
            Debug.Log("-------------------------- " + args[0]);
            object[] payload = args[1] as object[];
            // Turn and game-over results are buffered only after game initialization. Doubling
            // requests and responses are buffered either way, because && binds tighter than ||.
            if (isInitedGame && ("end_end_turn" == (string)args[0] || "end_game_over" == (string)args[0]) || ("end_request_double" == (string)args[0] || "end_double_response" == (string)args[0])) {
                storedCmdsForMp.Enqueue(args);
            }
            switch ((string)args[0]) {
                // Leaves through Exit. end_leaving does the same only when no game has been
                // initialized, so a countdown that ends after initialization leaves the game
                // running.
                case "end_late_exit": {
                        Exit();
                        break;
                    }
                case "end_leaving": {
                        if (!isInitedGame) {
                            gameNotFound = false;
                            Exit();
                        }
                        break;
                    }
                // With no room yet, this asks for a game, or goes back to the money games lobby
                // when leaving. For money games the request string includes the cost and game
                // type. Unless leaving, it then redraws the search screen for the current
                // connection state.
                case "end_late_main_connect": {
                        isDced = false;
                        Debug.LogError("nardi.RoomUUID: " + nardi.RoomUUID);
                        Debug.LogError("isPrivateGame: " + isPrivateGame);
                        if (nardi.RoomUUID.Length == 0) {
                            if (!isLeaving) {
                                if (Controller.GameType != GameType.SimpleGame) {
                                    DoGlobalEvent("on_game_select", "1|05|05|2|" + Controller.CurrentMoneyGame.Cost + "|" + (int)Controller.GameType);
                                } else {
                                    DoGlobalEvent("on_game_select", "1|05|01|2");
                                }
                            } else {
                                DoGlobalEvent("on_s4op_hide");
                                DoGlobalEvent("on_message_show", TextManager.GetString("CONNECTING TO LOBBY"));
                                SetActiveLogic("moneygames");
                            }
                        }
                        Debug.LogError(MainSettings.MPState);
                        if (!isLeaving) {
                            switch (MainSettings.MPState) {
                                case State.Connecting:
                                    DoGlobalEvent("on_message_show", TextManager.GetString("CONNECTING. PLEASE WAIT."));
                                    DoGlobalEvent("on_s4op_show", nardi.MoneyGame.Cost, isPrivateGame);
                                    DoGlobalEvent("on_btn_disable_only", "Rdy");
                                    break;
                                case State.Searching:
                                    DoGlobalEvent("on_s4op_show", nardi.MoneyGame.Cost, isPrivateGame);
                                    DoGlobalEvent("on_btn_disable_only", "Rdy");
                                    break;
                            }
                        }
                        break;
                    }
                // Only a master server connection restarts matchmaking, and not after coins ran
                // short for a rematch.
                case "end_main_connect": {
                        DoGlobalEvent("on_set_online");
                        DoGlobalEvent("on_message_hide");
                        Debug.Log(U.ToString(payload));
                        if ((string)payload[1] == ServerConnection.MasterServer.ToString() && !notEnoughMoney) {
                            MainSettings.MPState = State.Connecting;
                            DoGlobalEvent("on_wait_pause", 0f, "end_late_main_connect");
                        }
                        break;
                    }
                case "end_opponent_name_set": {
                        // Names and avatar URLs come as comma lists indexed by slot. With
                        // MultiplayerID 0, the opponent is slot 1, so OpponentIndex becomes 1.
                        if ((bool)payload[0] && payload.Length > 1) {
                            string[] prms = payload[1] as string[];
                            string[] result = prms[0].Split(',');
                            string[] urls = prms[1].Split(',');
                            StaticHelpers.OpponentIndex = 1 - nardi.MultiplayerID;
                            StaticHelpers.OppAvatar = StaticHelpers.DefaultAvatar;
                            // The download is requested only for a non-empty URL in the opponent's
                            // slot; otherwise the default avatar set above stays.
                            if (urls.Length > 0 && urls[StaticHelpers.OpponentIndex].Length > 0) {
                                DoGlobalEvent("on_download_opp_avatar", urls[StaticHelpers.OpponentIndex]);
                            }
                            // Names are applied only when exactly two entries arrive. A local user
                            // with no name takes the one the server holds for its own slot.
                            if (result.Length == 2) {
                                string oplogin = result[StaticHelpers.OpponentIndex];
                                if (StaticHelpers.NameMaxLength < oplogin.Length) {
                                    oplogin = oplogin.Substring(0, StaticHelpers.NameMaxLength) + "...";
                                }
                                StaticHelpers.OpponentName = oplogin;
                                DoGlobalEvent("on_set_name", oplogin);
                                if (Controller.UserName.Length == 0) {
                                    Controller.UserName = result[nardi.MultiplayerID];
                                    StaticHelpers.MyName = Controller.UserName;
                                    if (StaticHelpers.NameMaxLength < StaticHelpers.MyName.Length) {
                                        StaticHelpers.MyName = StaticHelpers.MyName.Substring(0, StaticHelpers.NameMaxLength) + "...";
                                    }
                                }
                                DoGlobalEvent("on_set_myname", StaticHelpers.MyName);
                            }
                            // Finding an opponent enables Rdy, plays the found sound and stops the
                            // friend wait timer, even when the names were not applied.
                            gotOpp = true;
                            DoGlobalEvent("on_btn_enable_only", "Rdy");
                            DoGlobalEvent("on_opp_found_sound");
                            DoGlobalEvent("on_timer_stop_friend");
                        }
                        break;
                    }
                // Stats come as comma pairs, one row per stat. Row 0 holds experience, which is
                // converted to a level; rows 1 to 4 hold raw values. For a row "7,12" with
                // MultiplayerID 1, the local value is "12" and the opponent's is "7".
                case "end_stat_set": {
                        if ((bool)payload[0]) {
                            string[] prms = payload[1] as string[];
                            mystats = new string[5];
                            oppstats = new string[5];
                            mystats[0] = (new MyXpController()).XpToLvl(int.Parse(prms[0].Split(',')[nardi.MultiplayerID])).ToString();
                            oppstats[0] = (new MyXpController()).XpToLvl(int.Parse(prms[0].Split(',')[1 - nardi.MultiplayerID])).ToString();
                            for (int i = 1; i < mystats.Length; i++) {
                                mystats[i] = prms[i].Split(',')[nardi.MultiplayerID];
                                oppstats[i] = prms[i].Split(',')[1 - nardi.MultiplayerID];
                            }
                        }
                        break;
                    }
                // A successful game request gives the room UUID in prms[0] and a join flag in
                // prms[3]. That flag is parsed as an integer, where any non-zero value means true,
                // and the room connect string's prefix differs by it. A failed request exits.
                case "end_game_select": {
                        if ((bool)payload[0]) {
                            string[] prms = payload[1] as string[];
                            Debug.LogError(U.ToString(prms));
                            nardi.RoomUUID = prms[0];
                            nardi.MultiplayerID = -1;
                            join = System.Convert.ToBoolean(int.Parse(prms[3]));
                            Debug.LogError("JOIN: " + join);
                            if (!join) {
                                DoGlobalEvent("on_room_connect", "2|" + nardi.RoomUUID + "|" + nardi.MultiplayerID);
                            } else {
                                DoGlobalEvent("on_room_connect", "222|" + nardi.RoomUUID + "|" + nardi.MultiplayerID);
                            }
                        } else {
                            Exit();
                        }
                        break;
                    }
                // A failed ready status marks the game as not found and exits.
                case "end_status_ready": {
                        if (!(bool)payload[0]) {
                            gameNotFound = true;
                            Exit();
                        }
                        break;
                    }
                // When prms[0] equals prms[1], the opponent's name and avatar are read from
                // prms[3] and prms[4]. The disconnect countdown is also reset to zero, so a later
                // drop starts it again from 40. Otherwise the screen returns to searching with
                // both ready flags cleared.
                case "end_opponent_joined": {
                        if ((bool)payload[0]) {
                            var prms = payload[1] as string[];
                            if (int.Parse(prms[0]) == int.Parse(prms[1])) {
                                string[] result = prms[3].Split(',');
                                string[] urls = prms[4].Split(',');
                                StaticHelpers.OppAvatar = StaticHelpers.DefaultAvatar;
                                if (urls.Length > 0 && urls[1 - nardi.MultiplayerID].Length > 0) {
                                    DoGlobalEvent("on_download_opp_avatar", urls[1 - nardi.MultiplayerID]);
                                }
                                if (result.Length == 2) {
                                    string oplogin = result[1 - nardi.MultiplayerID];
                                    if (StaticHelpers.NameMaxLength < oplogin.Length) {
                                        oplogin = oplogin.Substring(0, StaticHelpers.NameMaxLength) + "...";
                                    }
                                    StaticHelpers.OpponentName = oplogin;
                                    DoGlobalEvent("on_set_name", oplogin);
                                    if (Controller.UserName.Length == 0) {
                                        Controller.UserName = result[nardi.MultiplayerID];
                                        StaticHelpers.MyName = Controller.UserName;
                                        if (StaticHelpers.NameMaxLength < StaticHelpers.MyName.Length) {
                                            StaticHelpers.MyName = StaticHelpers.MyName.Substring(0, StaticHelpers.NameMaxLength) + "...";
                                        }
                                    }
                                    DoGlobalEvent("on_set_myname", StaticHelpers.MyName);
                                }
                                isDcedExitTimer = 0;
                            } else {
                                gotOpp = false;
                                isSearchingOpp = true;
                                meRdy = false;
                                opprdy = false;
                                DoGlobalEvent("on_reset_ids");
                                DoGlobalEvent("on_btn_enable_mm", true);
                                DoGlobalEvent("on_reset_s4op");
                                DoGlobalEvent("on_set_name", string.Empty);
                                DoGlobalEvent("on_set_myname", StaticHelpers.MyName);
                                DoGlobalEvent("on_s4op_show", nardi.MoneyGame.Cost, isPrivateGame);
                                DoGlobalEvent("on_btn_disable_only", "Rdy");
                            }
                            // Both ready marks are cleared on screen in either branch.
                            DoGlobalEvent("on_set_players_rdy", false, false);
                        }
                        break;
                    }
                // When prms[0] differs from prms[1], the search resets as in end_opponent_joined,
                // and a private game reopens the invite panel so another friend can be asked.
                case "end_opponent_left": {
                        if ((bool)payload[0]) {
                            string[] prms = payload[1] as string[];
                            if (int.Parse(prms[0]) != int.Parse(prms[1])) {
                                gotOpp = false;
                                isSearchingOpp = true;
                                meRdy = false;
                                opprdy = false;
                                DoGlobalEvent("on_reset_ids");
                                DoGlobalEvent("on_btn_enable_mm", true);
                                DoGlobalEvent("on_reset_s4op");
                                DoGlobalEvent("on_set_name", string.Empty);
                                DoGlobalEvent("on_set_myname", StaticHelpers.MyName);
                                DoGlobalEvent("on_btn_disable_only", "Rdy");
                                DoGlobalEvent("on_s4op_show", nardi.MoneyGame.Cost, isPrivateGame);

                                if (isPrivateGame) {
                                    Btn("btn_InviteFriendBtn");
                                }
                            }
                        }
                        break;
                    }
                // Being removed from the room sends control straight to the "init" logic.
                case "end_kicked_from_room": {
                        SetActiveLogic("init");
                        break;
                    }
                // When a friend does not answer in time, the search screen is reset and the invite
                // panel reopens through the same path as its button.
                case "end_timeout_wait_friend_game": {
                        DoGlobalEvent("on_reset_s4op");
                        DoGlobalEvent("on_set_name", string.Empty);
                        DoGlobalEvent("on_set_myname", StaticHelpers.MyName);
                        DoGlobalEvent("on_s4op_show", nardi.MoneyGame.Cost, isPrivateGame);
                        Btn("btn_InviteFriendBtn");
                        break;
                    }
                // Ready flags come as a string of digits indexed by slot. "10" with MultiplayerID
                // 0 gives meRdy true and opprdy false. Once both players are ready, the main menu
                // button is disabled.
                case "end_player_ready": {
                        if ((bool)payload[0]) {
                            var prms = payload[1] as string[];
                            meRdy = int.Parse(prms[0].Substring(nardi.MultiplayerID, 1)) == 1;
                            opprdy = int.Parse(prms[0].Substring(1 - nardi.MultiplayerID, 1)) == 1;
                            DoGlobalEvent("on_set_players_rdy", meRdy, opprdy);
                            if (meRdy && opprdy)
                                DoGlobalEvent("on_btn_enable_mm", false);
                        }
                        break;
                    }
                // A successful room connection starts the search. A private game enables Rdy at
                // once, while a public one keeps it disabled until an opponent is found. A failed
                // connection exits.
                case "end_room_connect": {
                        if ((bool)payload[0]) {
                            DoGlobalEvent("on_btn_disable_only", "Undo", "ChatBtn", "Restart");
                            isSearchingOpp = true;
                            isDcedExit = false;
                            DoGlobalEvent("on_set_players_rdy", meRdy, false);

                            if (!isPrivateGame) {
                                DoGlobalEvent("on_s4op_show", nardi.MoneyGame.Cost, isPrivateGame);
                                if (!gotOpp) {
                                    DoGlobalEvent("on_btn_disable_only", "Rdy");
                                }
                            } else {
                                DoGlobalEvent("on_btn_enable_only", "Rdy");
                                DoGlobalEvent("on_s4op_show", nardi.MoneyGame.Cost, isPrivateGame);
                            }
                            MainSettings.MPState = State.Searching;
                        } else {
                            Exit();
                        }
                        break;
                    }
                // The invite panel closes whatever the answer. An accepted invite starts the
                // friend wait timer with prms[0], shows the bet from prms[1], and switches the
                // current money game to the one whose Cost equals that bet.
                case "end_friend_game_invite_response": {
                        inviteFriend = false;
                        DoGlobalEvent("on_hide_invite");
                        if ((bool)payload[0]) {
                            string[] prms = payload[1] as string[];
                            if (!gotOpp) {
                                DoGlobalEvent("on_btn_disable_only", "Rdy");
                            }
                            DoGlobalEvent("on_set_players_rdy", false, false);
                            DoGlobalEvent("on_timer_add_friend", int.Parse(prms[0]));
                            DoGlobalEvent("on_set_bet", prms[1]);
                            // SingleOrDefault throws when more than one money game has this cost,
                            // so each cost is expected to belong to one game.
                            Controller.CurrentMoneyGame = Controller.MoneyGames.games.SingleOrDefault(m => m.Value.Cost == int.Parse(prms[1])).Value;
                            nardi.MoneyGame = Controller.CurrentMoneyGame;
                        } else {
                            string[] prms = payload[1] as string[];
                            // A refusal with code "2" is reported as the friend lacking coins;
                            // other refusals show nothing here.
                            if (prms[0] == "2") {
                                DoGlobalEvent("on_message_show", TextManager.GetString("Your friend doesn’t have enough coins to accept your invitation").ToUpper());
                            }
                        }

                        break;
                    }
                // A failed room reconnect clears the room and leaves it. gameNotFound then sends
                // the next game server status on to the master server. A successful reconnect
                // stops the disconnect countdown.
                case "end_room_reconnect": {
                        if (!(bool)payload[0]) {
                            gameNotFound = true;
                            nardi.RoomUUID = String.Empty;
                            DoGlobalEvent("on_leave_room", "3");
                            DoGlobalEvent("on_reset_s4op");
                        } else {
                            isDcedExitCounting = false;
                        }
                        break;
                    }
                // On success, the parameters are copied into mpParams. For money games the bank
                // shows twice the cost, so a cost of 50 gives 100. After a drop the game starts at
                // once; otherwise end_late_gameinit follows after two seconds.
                case "end_game_initialization": {
                        if ((bool)payload[0]) {
                            if (isLeaving) {
                                DoGlobalEvent("on_message_hide");
                                DoGlobalEvent("on_s4op_show", nardi.MoneyGame.Cost, isPrivateGame);
                            }

                            // From here on, turn and game-over results are buffered for the
                            // handoff.
                            isInitedGame = true;
                            string[] prms = payload[1] as string[];
                            mpParams = U.Copy<string>(prms, 0, prms.Length);

                            if (Controller.GameType != GameType.SimpleGame) {
                                DoGlobalEvent("on_set_bank", TextManager.GetString("Bank"), nardi.MoneyGame.Cost * 2);
                            } else {
                                DoGlobalEvent("on_set_bank", string.Empty, string.Empty);
                            }

                            if (isDced) {
                                isDced = false;
                                End("end_late_gameinit", mpParams);
                            } else {
                                DoGlobalEvent("on_wait_pause", 2f, "end_late_gameinit");
                            }
                        } else {
                            Exit();
                        }
                        break;
                    }
                // Marks the state as playing, stops search timing, and logs the search time in
                // milliseconds along with the bet. It then creates the board. A player using their
                // own board gets its saved name in lower case, or "moscow_b" when none is saved;
                // others get the money game's name plus "_b".
                case "end_late_gameinit": {
                        CallInterstitial();
                        MainSettings.MPState = State.Playing;
                        isSearchingOpp = false;

                        MainSettings.GA.LogTiming("searchtime", (long)elapsedTimeInSearch, "multiplayer", "multiplayer");
                        MainSettings.GA.LogEvent(new EventHitBuilder().SetEventCategory("Sink").SetEventAction("Enter Game").SetEventLabel("Game").SetEventValue(Controller.CurrentMoneyGame.Cost));
                        MainSettings.GA.LogScreen("multiplayer_" + Controller.CurrentMoneyGame.Cost);

                        DoGlobalEvent("on_create_game", true, Controller.UsingMyBoard ? PlayerPrefs.GetString("choosen_board", "Moscow_b").ToLower() : nardi.MoneyGame.Name + "_b");
                        break;
                    }
                // Ten seconds after a disconnect while ready, the main menu button works again.
                case "end_late_can_leave_dc": {
                        isDcedExit = false;
                        break;
                    }
                // Once the board exists, names, avatar, bank and stats are pushed to the game UI.
                // Control then passes to "mp_start_game" with mpParams and the buffered commands.
                case "end_game_created": {
                        DoGlobalEvent("on_message_menu_hide");
                        DoGlobalEvent("on_set_myname", StaticHelpers.MyName);
                        DoGlobalEvent("on_set_name", StaticHelpers.OpponentName);
                        DoGlobalEvent("on_set_avatar", StaticHelpers.OppAvatar);
                        if (Controller.GameType != GameType.SimpleGame) {
                            DoGlobalEvent("on_set_bank", TextManager.GetString("Bank"), nardi.MoneyGame.Cost * 2);
                        } else {
                            DoGlobalEvent("on_set_bank", string.Empty, string.Empty);
                        }
                        DoGlobalEvent("on_offline_ui_mode", false);
                        DoGlobalEvent("on_set_my_stat", mystats);
                        DoGlobalEvent("on_set_opp_stat", oppstats);
                        DoGlobalEvent("on_hide_menu_complete");
                        DoGlobalEvent("on_double_reset_multi");
                        DoGlobalEvent("on_btn_disable_only", "Undo");
                        SetActiveLogic("mp_start_game", mpParams, storedCmdsForMp);
                        break;
                    }
                // payload[0] is the connection state and payload[1] the server name. A game server
                // report after a lost room reconnects to the master server. Otherwise a drop while
                // not leaving starts reconnect attempts, plus a countdown for a ready player, and
                // a drop while leaving returns to the lobby. A restored connection stops the
                // countdown and redraws the search screen.
                case "end_internet_status_changed": {
                        Debug.Log(string.Format("Status: {0}, Server: {1}, gameNotFound: {2}, isLeaving: {3}, isDced: {4}", payload[0], payload[1], gameNotFound, isLeaving, isDced));
                        if ((string)payload[1] == ServerConnection.GameServer.ToString() && gameNotFound) {
                            DoGlobalEvent("on_main_connect", MainSettings.MasterServer, MainSettings.MASTER);
                        } else {
                            string server = (string)payload[1];
                            if (!(bool)payload[0]) {
                                if (!isLeaving) {
                                    isDced = true;
                                    StaticHelpers.WasDCAtStart = true;
                                    if (meRdy) {
                                        DoGlobalEvent("on_wait_pause", 10f, "end_late_can_leave_dc");
                                        isDcedExit = true;
                                        isDcedExitCounting = true;
                                        // The countdown starts at 40 only from zero, so a second
                                        // drop continues from the time left. end_opponent_joined
                                        // puts it back to zero.
                                        if (isDcedExitTimer == 0) {
                                            isDcedExitTimer = 40;
                                            previsDcedExitTimer = isDcedExitTimer;
                                        }
                                    } else {
                                        DoGlobalEvent("on_message_show", TextManager.GetString("CONNECTING. PLEASE WAIT."));
                                    }
                                    DoGlobalEvent("on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttempt);
                                } else {
                                    DoGlobalEvent("on_s4op_hide");
                                    DoGlobalEvent("on_message_show", TextManager.GetString("CONNECTING TO LOBBY"));
                                    SetActiveLogic("moneygames");
                                }
                            } else {
                                isDcedExitCounting = false;
                                if (isDced) {
                                    switch (MainSettings.MPState) {
                                        case State.Connecting:
                                            DoGlobalEvent("on_message_show", TextManager.GetString("CONNECTING. PLEASE WAIT."));
                                            DoGlobalEvent("on_s4op_show", nardi.MoneyGame.Cost, isPrivateGame);
                                            break;
                                        case State.Searching:
                                            DoGlobalEvent("on_s4op_show", nardi.MoneyGame.Cost, isPrivateGame);
                                            break;
                                    }
                                }
                            }
                        }
                        break;
                    }
                // Rejoins the room whose UUID is saved in PlayerPrefs under "uuid_game", or "-1"
                // when none is saved.
                case "end_drop_resent_commands": {
                        DoGlobalEvent("on_room_reconnect", "4|" + PlayerPrefs.GetString("uuid_game", "-1"));
                        break;
                    }

                // With a known room, the reconnect attempt rejoins it and connects to the game
                // server; without one it exits.
                case "end_late_reconnect": {
                        if (nardi.RoomUUID.Length > 0) {
                            DoGlobalEvent("on_room_join", "242|" + nardi.RoomUUID + "|" + nardi.MultiplayerID);
                            DoGlobalEvent("on_main_connect", MainSettings.GameServer, MainSettings.GAME);
                        } else {
                            Exit();
                        }
                        break;
                    }
                // A successful join resumes searching. A failed one switches to the
                // "bt_multiplayer" logic, passing isServer as false.
                case "end_joined_room": {
                        CallInterstitial();
                        if ((bool)payload[0]) {
                            isSearchingOpp = true;
                            DoGlobalEvent("on_s4op_show", nardi.MoneyGame.Cost, isPrivateGame);
                        } else {
                            isServer = false;
                            SetActiveLogic("bt_multiplayer", isServer);
                        }
                        break;
                    }
                // Filters allFriends through ExtClass.Contains with a current-culture,
                // case-ignoring comparison against the typed text. Empty text shows the invite
                // panel again.
                case "end_entered_search": {
                        string searchName = payload[0] as string;
                        if (!string.IsNullOrEmpty(searchName)) {
                            var newFriends = allFriends.Where(vk => ExtClass.Contains(vk.username, searchName, System.StringComparison.CurrentCultureIgnoreCase)).ToArray();
                            Debug.LogError(U.ToString(newFriends.ToArray()));
                            DoGlobalEvent("on_populate_search_invite", newFriends);
                        } else {
                            DoGlobalEvent("on_show_invite");
                        }
                        break;
                    }
                // Sends the PRESENT custom operation with the chosen friend's id and 1, and closes
                // the invite and add-friend panels. It then shows that friend's cut name and
                // avatar as the opponent. Nothing happens when coins are short.
                case "end_invite_friend": {
                        if (notEnoughMoney) {
                            return;
                        }
                        FriendViewItem friend = (FriendViewItem)payload[0];
                        DoGlobalEvent("on_send_opcustom", (int)OpCodeCustom.PRESENT, friend.Model.id, 1);
                        inviteFriend = false;
                        DoGlobalEvent("on_hide_invite");
                        DoGlobalEvent("on_hide_add_friend");
                        string newName = StaticHelpers.NameMaxLength < friend.Model.username.Length ? friend.Model.username.Substring(0, StaticHelpers.NameMaxLength) + "..." : friend.Model.username;
                        DoGlobalEvent("on_set_name", newName);
                        StaticHelpers.OppAvatar = friend.Avatar.sprite;
                        DoGlobalEvent("on_set_avatar", StaticHelpers.OppAvatar);
                        break;
                    }
                case "end_rematch_response": {
                        if (!(bool)payload[0]) {
                            DoGlobalEvent("on_hide_invite");
                            DoGlobalEvent("on_message_show", TextManager.GetString("Not enough coins").ToUpper());
                            DoGlobalEvent("on_wait_pause", 3f, "end_late_no_money");
                            // notEnoughMoney blocks invites and the lobby reconnect. After 3
                            // seconds the room is cleared and control returns to "init".
                            notEnoughMoney = true;
                        }
                        break;
                    }
                case "end_late_no_money": {
                        nardi.RoomUUID = String.Empty;
                        SetActiveLogic("init");
                        break;
                    }

            }
        }

        /// <summary>
        /// Each frame it adds search time, runs the leave and disconnect countdowns, and maps
        /// Escape to the main menu button until an opponent is found.
        /// </summary>
        public override void OnUpdate(params object[] args) {
            if (isSearchingOpp) {
                elapsedTimeInSearch += Time.deltaTime * 1000;
            }

            if (isLeaving && !isDced && leavingTimer > 0) {
                leavingTimer -= Time.deltaTime;
                // The message is redrawn only when the whole-second part changes, and it shows
                // that part plus one: at 4.7 seconds it reads 5, at 0.3 it reads 1.
                if ((int)leavingTimer != (int)prevleavingTimer) {
                    prevleavingTimer = leavingTimer;
                    DoGlobalEvent("on_message_show", TextManager.GetString("CONNECTING TO LOBBY") + "\n" + ((int)leavingTimer + 1));
                }
                // Leaving ends through end_leaving, which exits only when no game has been
                // initialized.
                if (leavingTimer <= 0) {
                    End("end_leaving", new object[0]);
                }
            }

            // Runs only after a drop while ready. On reaching zero, the loss message is shown and
            // the client exits.
            if (isDcedExitCounting && isDcedExitTimer > 0) {
                isDcedExitTimer -= Time.deltaTime;
                if ((int)isDcedExitTimer != (int)previsDcedExitTimer) {
                    previsDcedExitTimer = isDcedExitTimer;
                    DoGlobalEvent("on_message_show", TextManager.GetString("GAME IS IN PROGRESS, BUT YOU WERE DISCONNECTED. WE’LL KEEP TRYING TO BRING YOU BACK TO GAME FOR 60 SECONDS. AFTER THAT YOUR CURRENT GAME WILL BE LOST.") + "\n" + ((int)isDcedExitTimer + 1));
                }
                if (isDcedExitTimer <= 0) {
                    DoGlobalEvent("on_message_show", TextManager.GetString("YOU LOST!"));
                    Exit();
                }
            }

            if (Input.GetKeyDown(KeyCode.Escape) && !gotOpp) {
                Btn("btn_MainMenuBtn");
            }
        }

        /// <summary>
        /// Clears the room first. When online, it leaves the room, hides the search screen and
        /// shows the lobby connecting message; when offline, it goes straight to the money games
        /// lobby.
        /// </summary>
        private void Exit() {
            nardi.RoomUUID = string.Empty;
            if (StaticHelpers.NetworkIsConnected) {
                DoGlobalEvent("on_leave_room", "3");
                DoGlobalEvent("on_s4op_hide");
                DoGlobalEvent("on_message_show", TextManager.GetString("CONNECTING TO LOBBY"));
            } else {
                SetActiveLogic("moneygames");
            }
        }

        /// <summary>
        /// Hides the message, search and invite panels so none of them stay on screen under the
        /// next logic.
        /// </summary>
        public override void OnExit(params object[] args) {
            DoGlobalEvent("on_message_hide");
            DoGlobalEvent("on_s4op_hide");
            DoGlobalEvent("on_hide_invite");
        }

        #endregion
    }

}
