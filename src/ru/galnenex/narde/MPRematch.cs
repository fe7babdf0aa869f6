/*
 * Runs the multiplayer waiting and rematch phase. It resets the shared game model and sends
 * connection, room and game-selection requests through ParentAdvanced.DoGlobalEvent. It then
 * handles the "end_*" replies passed to End, whose payload array starts with a success flag,
 * moving MainSettings.MPState from Connecting to Searching to Playing. Disconnect, opponent and
 * readiness flags, player stats and game parameters are collected across these events, and most
 * failures leave the room and switch back to "init". Once game initialization arrives and the
 * board is created, control passes to "mp_start_game" with the parameters and any game commands
 * queued meanwhile.
 */
using ru.galnenex.logic;
using ru.galnenex.utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ru.galnenex.narde
{
    public class MPRematch : NardiUnityLogicAdvanced
    {
        /// <summary>
        /// Shared game model; OnEnter resets it, and its room id and multiplayer id are read to
        /// build the room and stats requests below.
        /// </summary>
        private INardiGame nardi = Nardi.Instance;
        /// <summary>
        /// Set when connectivity drops and cleared by a successful main connection or by game
        /// initialization; while set, game initialization skips its 2-second pause.
        /// </summary>
        private bool isDced = false;
        private bool isPrivateGame;
        bool isInitedGame;
        /// <summary>
        /// Game initialization parameters, kept until the board is created and then handed to
        /// "mp_start_game".
        /// </summary>
        private string[] mpParams;
        /// <summary>
        /// Events received during this phase that the game logic takes over with "mp_start_game";
        /// replaced by an empty queue on every OnEnter.
        /// </summary>
        private Queue<object[]> storedCmdsForMp = new Queue<object[]>();
        /// <summary>
        /// When set, OnUpdate counts leavingTimer down in seconds and fires the late-exit event
        /// once it reaches zero.
        /// </summary>
        private bool isLeaving;
        private float leavingTimer;
        /// <summary>
        /// True once an opponent name has arrived; until then a room connection keeps the Ready
        /// button disabled.
        /// </summary>
        private bool gotOpp;
        /// <summary>
        /// True only when the latest readiness update showed both players ready; while true, an
        /// opponent leaving no longer sends this player back to "init".
        /// </summary>
        private bool ready;
        /// <summary>
        /// Four-slot defaults; the stats handler replaces both arrays with five-slot ones before
        /// filling them.
        /// </summary>
        private string[] mystats = new string[4];
        private string[] oppstats = new string[4];
        public override void OnEnter(params System.Object[] args)
        {
            // Init resets the game model, so the room id is read before it and written back after
            // it, keeping the earlier room available for reconnects.
            String roomUuid = nardi.RoomUUID;

            nardi.Init();

            nardi.RoomUUID = roomUuid;

            // Default model for simple games; every other game type takes the controller's current
            // money game instead.
            nardi.MoneyGame = new MoneyGameModel(-1, string.Empty, -1, -1, 1, false, false, true);

            if (Controller.GameType != GameType.SimpleGame)
            {
                nardi.MoneyGame = Controller.CurrentMoneyGame;
            }

            ready = false;

            isDced = false;

            isPrivateGame = StaticHelpers.IsPrivateGame;

            isInitedGame = false;

            isLeaving = false;

            gotOpp = false;

            // A fresh queue so events from an earlier visit to this state are not handed on again.
            this.storedCmdsForMp = new Queue<object[]>();

            // Ready stays disabled until a room connection finds an opponent.
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new String[] { "Rdy" });
            ParentAdvanced.DoGlobalEvent(this, "on_reset_s4op");
            ParentAdvanced.DoGlobalEvent(this, "on_set_name", StaticHelpers.OpponentName);
            ParentAdvanced.DoGlobalEvent(this, "on_set_myname", StaticHelpers.MyName);

            MainSettings.MPState = State.Connecting;
            ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Waiting for opponent"));

            ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");

            // Arguments passed into the state are treated as an event, args[0] the name and
            // args[1] the payload, and handled by End at once.
            if (args.Length > 0)
            {
                this.End(args);
            }
        }

        /// <summary>
        /// Dispatches on the button name in args[0]; every press plays the button sound first, and
        /// unknown names do nothing else.
        /// </summary>
        public override void Btn(params System.Object[] args)
        {
            Debug.Log("-------======= " + (String)args[0] + " =======--------");
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((String)args[0])
            {
                case "btn_MenuOn":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new String[] { "MainMenu" });
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new String[] { "ChatBtn", "StatBtn" });
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_show");
                    break;
                case "btn_MenuOff":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new String[] { "MainMenu", "ChatBtn", "StatBtn" });
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
                    break;
                case "btn_MainMenu":
                    // Leaves the room, then clears the room id so the next OnEnter does not carry
                    // it over into a rejoin.
                    Exit();
                    nardi.RoomUUID = String.Empty;
                    ParentAdvanced.SetActiveLogic("init");
                    break;
                case "btn_Rdy":
                    // Sends command "9" and disables Ready so it cannot be sent twice; the result
                    // comes back through "end_player_ready".
                    ParentAdvanced.DoGlobalEvent(this, "on_send_cmd_event", "9");
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new String[] { "Rdy" });
                    break;
            }
        }

        protected void CallInterstitial()
        {
            // Interstitials are requested only when ads are enabled in the controller.
            if (!Controller.AdsEnabled)
            {
                return;
            }
            ParentAdvanced.DoGlobalEvent(this, "on_load_interstitial");
        }

        /// <summary>
        /// Event dispatcher. args[1] must be an object[] or null. Handlers that read payload would
        /// throw on a null payload. Only "end_late_exit" is sent with null here, and its handler
        /// does not read the payload.
        /// </summary>
        public override void End(params System.Object[] args)
        {
            Debug.Log("-------------------------- " + args[0].ToString());
            // The as cast gives null for anything that is not an array; a string[] still matches
            // through array covariance, as with the mpParams passed by game initialization.
            object[] payload = args[1] as object[];
            // Since && binds tighter than ||, turn and game-over events are queued only after game
            // initialization, while both doubling events are queued in any state; queued events
            // also go on through the switch below.
            if (
                isInitedGame
                && (
                        "end_end_turn" == (String)args[0]
                        || "end_game_over" == (String)args[0]
                )
                || (
                        "end_request_double" == (String)args[0]
                        || "end_double_response" == (String)args[0]
                )
            )
            {
                this.storedCmdsForMp.Enqueue(args);
            }
            switch ((String)args[0])
            {
                case "end_get_count_players":
                    if ((bool)payload[0])
                    {
                        // payload[1] is a pipe-separated string whose third field is the balance:
                        // "a|b|150" sets the balance to 150.
                        Controller.Balance = int.Parse(((String)payload[1]).Split(new[] { '|' })[2]);
                    }
                    break;
                case "end_late_exit":
                    Exit();
                    ParentAdvanced.SetActiveLogic("init");
                    break;
                case "end_late_main_connect":
                    ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.GameServer, MainSettings.GAME);
                    break;
                case "end_main_connect":
                    if ((bool)payload[0])
                    {
                        isDced = false;
                        // After a successful main connection the room is re-entered with the kept
                        // room id, and the shown message depends on whether the state is still
                        // Connecting or already Searching.
                        ParentAdvanced.DoGlobalEvent(this, "on_room_reconnect", "4|" + nardi.RoomUUID);
                        if (MainSettings.MPState == State.Connecting)
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("CONNECTING. PLEASE WAIT."));
                        }
                        else if (MainSettings.MPState == State.Searching)
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_s4op_show", nardi.MoneyGame.Cost);
                        }
                    }
                    else
                    {
                        // On failure a later reconnect is scheduled with the configured timeout
                        // between attempts.
                        ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttempt);
                    }
                    break;
                case "end_chat_main_connect":
                    if ((bool)payload[0])
                    {
                    }
                    break;
                case "end_chat_room_connect":
                    if ((bool)payload[0])
                    {
                    }
                    break;
                case "end_server_connect":
                    if ((bool)payload[0])
                    {
                        // A kept room id rejoins that room unless the game is private; an empty id
                        // starts game selection, where money games append their cost, so a cost of
                        // 100 gives "1|05|05|2|100". A private game with a room id sends nothing
                        // here.
                        if (nardi.RoomUUID.Length > 0 && !isPrivateGame)
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_room_join", "242" + "|" + nardi.RoomUUID + "|" + nardi.MultiplayerID);
                        }
                        else if (nardi.RoomUUID.Length == 0)
                        {
                            if (Controller.GameType != GameType.SimpleGame)
                            {
                                ParentAdvanced.DoGlobalEvent(this, "on_game_select", "1|05|05|2|" + Controller.CurrentMoneyGame.Cost);
                            }
                            else
                            {
                                ParentAdvanced.DoGlobalEvent(this, "on_game_select", "1|05|01|2");
                            }
                        }
                    }
                    break;
                case "end_opponent_name_set":
                    if ((bool)payload[0])
                    {
                        // Only a payload carrying more than the success flag counts as an opponent
                        // having been found.
                        if (payload.Length > 1)
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_s4op_show", nardi.MoneyGame.Cost);
                            ParentAdvanced.DoGlobalEvent(this, "on_set_name", StaticHelpers.OpponentName);
                            gotOpp = true;
                        }
                    }
                    break;
                case "end_stat_set":
                    if ((bool)payload[0])
                    {
                        // Each row of playerstat is a comma-separated pair indexed by multiplayer
                        // id: with id 1 and row "120,340" this player gets 340 and the opponent
                        // 120. Row 0 is turned into a level, rows 1 to 4 are copied as text.
                        var playerstat = (String[])payload[1];

                        mystats = new string[5];
                        oppstats = new string[5];

                        mystats[0] = new MyXpController().XpToLvl(int.Parse(playerstat[0].Split(new char[] { ',' })[nardi.MultiplayerID])).ToString();
                        oppstats[0] = new MyXpController().XpToLvl(int.Parse(playerstat[0].Split(new char[] { ',' })[1 - nardi.MultiplayerID])).ToString();

                        for (int i = 1; i < mystats.Length; i++)
                        {
                            mystats[i] = playerstat[i].Split(new char[] { ',' })[nardi.MultiplayerID];
                            oppstats[i] = playerstat[i].Split(new char[] { ',' })[1 - nardi.MultiplayerID];
                        }
                    }
                    break;
                case "end_game_select":
                    if ((bool)payload[0])
                    {
                        String[] tempData = (String[])payload[1];
                        nardi.RoomUUID = tempData[0];
                        // The multiplayer id is reset to -1 before connecting, so the room request
                        // below always carries -1.
                        nardi.MultiplayerID = -1;

                        // A tempData[3] of "0" gives false, so isMpInited becomes true and prefix
                        // "222" is sent; any other number sends prefix "2".
                        Boolean isMpInited = !Convert.ToBoolean(Int32.Parse(tempData[3]));

                        if (!isMpInited)
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_room_connect", "2" + "|" + nardi.RoomUUID + "|" + nardi.MultiplayerID);
                        }
                        else
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_room_connect", "222" + "|" + nardi.RoomUUID + "|" + nardi.MultiplayerID);
                        }
                    }
                    else
                    {
                        // A failed selection leaves the room and returns to "init".
                        Exit();
                        ParentAdvanced.SetActiveLogic("init");
                    }
                    break;
                case "end_status_ready":
                    if ((bool)payload[0])
                    {
                    }
                    break;
                case "end_player_ready":
                    if ((bool)payload[0])
                    {
                        String[] tmp = (String[])payload[1];

                        // tmp[0] holds one digit per player, indexed by multiplayer id: with id 0
                        // and "10", this player is ready and the opponent is not.
                        Boolean isMyRdy = Int32.Parse(tmp[0].Substring(nardi.MultiplayerID, 1)) == 1;
                        Boolean isOppRdy = Int32.Parse(tmp[0].Substring(1 - nardi.MultiplayerID, 1)) == 1;
                        ParentAdvanced.DoGlobalEvent(this, "on_set_players_rdy", isMyRdy, isOppRdy);
                        ready = isMyRdy && isOppRdy;
                    }
                    break;
                case "end_opponent_left":
                    if ((bool)payload[0])
                    {
                        // An opponent who leaves before both were ready sends this player back to
                        // "init"; once both were ready the state stays.
                        if (!ready)
                        {
                            Exit();
                            ParentAdvanced.SetActiveLogic("init");
                        }
                    }
                    break;

                case "end_opponent_connect_err":
                    if (!(bool)payload[0])
                    {
                        String[] times = (String[])payload[1];
                        // A failed status whose two counters differ shows the slow-connection
                        // message, while equal counters show nothing; on success the search view
                        // returns. In every case both readiness marks are cleared afterwards.
                        if (Int32.Parse(times[0]) != Int32.Parse(times[1]))
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Your opponent's internet connection is running slowly or he was disconnected. Waiting for opponent ..."));
                        }
                    }
                    else
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                        ParentAdvanced.DoGlobalEvent(this, "on_s4op_show", nardi.MoneyGame.Cost);
                    }

                    ParentAdvanced.DoGlobalEvent(this, "on_set_players_rdy", false, false);

                    break;
                case "end_opponent_joined":
                    ParentAdvanced.DoGlobalEvent(this, "on_set_players_rdy", false, false);

                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    ParentAdvanced.DoGlobalEvent(this, "on_s4op_show", nardi.MoneyGame.Cost);
                    break;
                case "end_player_set_md5":
                    if ((bool)payload[0])
                    {
                        // Cleared first, so if parsing below throws, the old hashes are not left
                        // in place.
                        StaticHelpers.MyHash = string.Empty;
                        StaticHelpers.OppHash = string.Empty;

                        String[] tmp = (String[])payload[1];
                        // The player index comes from the payload, not from nardi.MultiplayerID:
                        // hashes "x,y" with index 1 give MyHash y and OppHash x.
                        Int32 multiplayerId = Int32.Parse(tmp[0]);
                        String[] hashes = tmp[1].Split(new[] { ',' });
                        StaticHelpers.MyHash = hashes[multiplayerId];
                        StaticHelpers.OppHash = hashes[1 - multiplayerId];

                        ParentAdvanced.DoGlobalEvent(this, "on_set_players_md5", StaticHelpers.MyHash, StaticHelpers.OppHash);
                    }
                    break;
                case "end_room_connect":
                    if ((bool)payload[0])
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new String[] { "Undo", "ChatBtn", "Restart" });
                        // The chat room name is taken from payload[1] when present, otherwise left
                        // empty.
                        if (payload.Length > 1)
                        {
                            StaticHelpers.GameChatRoom = payload[1] as String;
                        }
                        else
                        {
                            StaticHelpers.GameChatRoom = String.Empty;
                        }
                        // Public games show the search view and keep Ready disabled until an
                        // opponent name has arrived; private games show the waiting message
                        // instead.
                        if (!isPrivateGame)
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_s4op_show", nardi.MoneyGame.Cost);
                            if (!gotOpp)
                            {
                                ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new String[] { "Rdy" });
                            }
                        }
                        else
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Waiting for opponent"));
                        }

                        // Searching makes later connect and connectivity handlers show the search
                        // view rather than the connecting message.
                        MainSettings.MPState = State.Searching;
                    }
                    else
                    {
                        Exit();
                        ParentAdvanced.SetActiveLogic("init");
                    }
                    break;
                case "end_room_reconnect":
                    // A failed reconnect clears the room id, leaves the room and returns to
                    // "init", so the next entry starts a new game selection.
                    if (!(bool)payload[0])
                    {
                        nardi.RoomUUID = string.Empty;
                        Exit();
                        ParentAdvanced.SetActiveLogic("init");
                    }
                    break;
                case "end_game_initialization":
                    if ((bool)payload[0])
                    {
                        // From here on, turn and game-over events are queued for the game logic.
                        isInitedGame = true;
                        String[] arr = (String[])payload[1];
                        mpParams = U.Copy<String>(arr, 0, arr.Length);

                        if (Controller.GameType != GameType.SimpleGame)
                        {
                            // Money games show a bank of twice the cost, so a cost of 50 shows
                            // 100; simple games show an empty bank.
                            ParentAdvanced.DoGlobalEvent(this, "on_set_bank", TextManager.GetString("Bank"), nardi.MoneyGame.Cost * 2);
                        }
                        else
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_set_bank", string.Empty, string.Empty);
                        }

                        // After a disconnect the late step runs at once with mpParams; otherwise a
                        // 2-second pause is requested, naming "end_late_gameinit" as its follow-up
                        // event.
                        if (isDced)
                        {
                            isDced = false;
                            this.End("end_late_gameinit", mpParams);
                        }
                        else
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 2f, "end_late_gameinit");
                        }
                    }
                    else
                    {
                        Exit();
                        ParentAdvanced.SetActiveLogic("init");
                    }
                    break;
                case "end_late_gameinit":
                    CallInterstitial();
                    MainSettings.MPState = State.Playing;
                    // The board is the player's saved choice, lower-cased with "moscow_b" as
                    // default, when the controller says to use it; otherwise it is the money game
                    // name plus "_b".
                    ParentAdvanced.DoGlobalEvent(this, "on_create_game", true, Controller.UsingMyBoard ? PlayerPrefs.GetString("choosen_board", "Moscow_b").ToLower() : nardi.MoneyGame.Name + "_b");
                    break;
                case "end_game_created":
                    // The board now exists, so names, avatar, bank, stats and button states are
                    // pushed to it before control is handed on.
                    ParentAdvanced.DoGlobalEvent(this, "on_set_myname", StaticHelpers.MyName);
                    ParentAdvanced.DoGlobalEvent(this, "on_set_name", StaticHelpers.OpponentName);
                    ParentAdvanced.DoGlobalEvent(this, "on_set_avatar", StaticHelpers.OppAvatar);
                    if (Controller.GameType != GameType.SimpleGame)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_set_bank", TextManager.GetString("Bank"), nardi.MoneyGame.Cost * 2);
                    }
                    else
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_set_bank", string.Empty, string.Empty);
                    }

                    ParentAdvanced.DoGlobalEvent(this, "on_offline_ui_mode", false);
                    ParentAdvanced.DoGlobalEvent(this, "on_set_my_stat", mystats);
                    ParentAdvanced.DoGlobalEvent(this, "on_set_opp_stat", oppstats);

                    ParentAdvanced.DoGlobalEvent(this, "on_hide_menu_complete");

                    ParentAdvanced.DoGlobalEvent(this, "on_double_reset_multi");

                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new String[] { "Undo" });

                    // Hands control to the game logic with the initialization parameters and the
                    // queue of events held back in End.
                    ParentAdvanced.SetActiveLogic("mp_start_game", mpParams, this.storedCmdsForMp);

                    break;
                case "end_internet_status_changed":
                    if (!(bool)payload[0])
                    {
                        // Losing connectivity marks the session disconnected, records it for later
                        // logic, shows the connecting message and schedules a reconnect.
                        isDced = true;
                        StaticHelpers.WasDCAtStart = true;
                        ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("CONNECTING. PLEASE WAIT."));
                        ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttempt);
                    }
                    else
                    {
                        // On regaining connectivity, the message for the current state is shown
                        // again only when a disconnect was recorded.
                        if (isDced)
                        {
                            if (MainSettings.MPState == State.Connecting)
                            {
                                ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("CONNECTING. PLEASE WAIT."));
                            }
                            else if (MainSettings.MPState == State.Searching)
                            {
                                ParentAdvanced.DoGlobalEvent(this, "on_s4op_show", nardi.MoneyGame.Cost);
                            }
                        }
                    }
                    break;
                case "end_drop_resent_commands":
                    // Reconnects with the room id saved in player prefs under "uuid_game", "-1"
                    // when missing, rather than nardi.RoomUUID.
                    ParentAdvanced.DoGlobalEvent(this, "on_room_reconnect", "4|" + UnityEngine.PlayerPrefs.GetString("uuid_game", "-1"));
                    break;
                case "end_late_reconnect":
                    // Rejoins the room with the current ids and then retries the main connection.
                    ParentAdvanced.DoGlobalEvent(this, "on_room_join", "242" + "|" + nardi.RoomUUID + "|" + nardi.MultiplayerID);
                    ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.GameServer, MainSettings.GAME);
                    break;
                case "end_joined_room":
                    // The interstitial is requested before the success flag is checked, so it is
                    // attempted on both outcomes.
                    this.CallInterstitial();
                    if ((bool)payload[0])
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_s4op_show", nardi.MoneyGame.Cost);
                    }
                    break;
            }
        }

        public override void OnUpdate(params System.Object[] args)
        {
            if (isLeaving)
            {
                // Counts down by frame time, so the delay is measured in seconds.
                leavingTimer -= Time.deltaTime;
                if (leavingTimer <= 0)
                {
                    isLeaving = false;
                    End("end_late_exit", null);
                }
            }
        }

        private void Exit()
        {
            // Sends leave command "3"; callers that return to the menu switch to "init" after it.
            ParentAdvanced.DoGlobalEvent(this, "on_leave_room", "3");
        }

        public override void OnExit(params System.Object[] args)
        {
            // Hides the message and the search view when this state is left, whatever the reason.
            ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
            ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
        }
    }
}
