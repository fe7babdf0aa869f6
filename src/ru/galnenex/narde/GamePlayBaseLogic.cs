/*
 * Drives the shared online-match screen: Btn turns presses into global events, End routes server
 * replies, and static fields hold turn state for every logic derived from it. A turn message
 * queued by End is parsed in OnUpdate once the dice stop. On our turn, its listed moves are
 * replayed through MoveChip, each raising moveCtr. Every finished animation returns via ChipMoved,
 * which starts the turn when moveCtr reaches zero. A game-over that arrives mid-replay waits in
 * endGameQueue until then. EndTurn serialises the moves stack and sends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ru.galnenex.narde;
using UnityEngine;

namespace ru.galnenex.narde
{
    public abstract class GamePlayBaseLogic : NardiUnityLogicAdvanced
    {
        protected INardiGame nardi = Nardi.Instance;
        /// <summary>
        /// Name of the logic CallbackLogic switches to, taken from the first OnEnter argument.
        /// </summary>
        protected string callbackLogic = string.Empty;
        protected static bool isMenuOpened = false;
        protected static bool rollSent = false;

        /// <summary>
        /// Filled by end_end_turn and drained one entry per frame by OnUpdate, which skips it while
        /// it is null.
        /// </summary>
        protected static Queue<string[]> newTurnQueue;
        protected static Queue<object[]> startGameQueue = new Queue<object[]>();
        protected static Queue<object[]> startTurnQueue = new Queue<object[]>();
        /// <summary>
        /// Receives the raw End arguments of status, disabled-click and late-hide events unhandled;
        /// NewTurnParse clears it at the start of every new turn.
        /// </summary>
        protected static Queue<object[]> mpTurnQueue = new Queue<object[]>();
        /// <summary>
        /// Holds game-over End arguments that arrived during our turn while moveCtr was above zero;
        /// ChipMoved applies one once the counter hits zero, and while it is non-empty RollDices
        /// announces nothing.
        /// </summary>
        protected static Queue<object[]> endGameQueue = new Queue<object[]>();
        /// <summary>
        /// Copy of the moves sent by the last EndTurn, kept in the same order as MovesStack.
        /// </summary>
        protected static Stack<Move> endTurnResendMovesStack = new Stack<Move>();
        /// <summary>
        /// Number of chip animations started by MoveChip and not yet reported back through
        /// ChipMoved.
        /// </summary>
        protected static int moveCtr;
        /// <summary>
        /// Together with endTurnCmdSent, decides in EndTurn whether a send is still needed; EndTurn
        /// marks it sent and not delivered.
        /// </summary>
        protected static bool endTurnCmdDelivered = false;
        protected static bool endTurnCmdSent = false;
        /// <summary>
        /// True while the opponent is reported disconnected; it keeps the chat and stats buttons
        /// disabled until HideWaitOpp clears it.
        /// </summary>
        protected static bool waitOpp = false;
        protected static bool isOppTurnAnimationGoing = false;
        /// <summary>
        /// Reset by StartTurn at each new turn.
        /// </summary>
        protected static bool haveOfferedDouble = false;


        /*****************************   EVENTS   *******************************/
        public override void OnEnter(params object[] args)
        {

            // A non-string first argument leaves callbackLogic null, because of the as cast.
            if (args.Length > 0)
                callbackLogic = args[0] as string;
        }

        public override void OnUpdate(params object[] args)
        {
            // At most one new-turn message is parsed per frame and none while the dice roll, so
            // queued turns wait until the current roll ends.
            if (newTurnQueue != null && newTurnQueue.Count > 0 && !Dice.Rolling)
                NewTurnParse(newTurnQueue.Dequeue());

            // Escape toggles the in-game menu through the same Btn path as the on-screen buttons.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (isMenuOpened)
                    Btn("btn_MenuOff");
                else
                    Btn("btn_MenuOn");
            }
        }

        public override void Btn(params object[] args)
        {
            Debug.Log("------======" + args[0] + "======------");

            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");

            switch ((string)args[0])
            {
                case "btn_MenuOn":
                    isMenuOpened = true;
                                        
                    // MainMenu is enabled whenever the menu opens, but chat and stats only when no
                    // opponent disconnect wait is pending.
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "MainMenu");                    
                    if (!waitOpp)
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "ChatBtn", "StatBtn");

                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_show");
                    break;

                case "btn_MenuOff":
                    isMenuOpened = false;                    
                    
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "MainMenu", "ChatBtn", "StatBtn");
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
                    break;

                case "btn_MainMenu":
                    // The tag "Exit" matches the btn_Exit+Btn and btn_Exit-Btn cases handled
                    // below; AddFr and IgnFr pair with their cases the same way.
                    ParentAdvanced.DoGlobalEvent(this, "on_message_show_react", TextManager.GetString("DO YOU REALLY WANT TO RESIGN?"), "Exit", TextManager.GetString("RESIGN"), TextManager.GetString("CANCEL"));
                    break;

                case "btn_StatBtn":
                    ParentAdvanced.SetActiveLogic("dicestat", ParentAdvanced.Name);
                    break;

                case "btn_ChatBtn":                    
                    ParentAdvanced.SetActiveLogic("chat", ParentAdvanced.Name);                    
                    break;

                case "btn_AddFriendBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_message_show_react", string.Format(TextManager.GetString("ADD {0} TO FRIENDLIST"), StaticHelpers.OpponentName), "AddFr", TextManager.GetString("ACCEPT"), TextManager.GetString("CANCEL"));
                    break;

                case "btn_IgnoreBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_message_show_react", string.Format(TextManager.GetString("ADD {0} TO BLACKLIST?"), StaticHelpers.OpponentName), "IgnFr", TextManager.GetString("ACCEPT"), TextManager.GetString("CANCEL"));
                    break;

                case "btn_AddFr+Btn":
                    // Both friend actions send custom op 135 with 0 or 1 as the second value and
                    // the opponent index shifted up by one.
                    ParentAdvanced.DoGlobalEvent(this, "on_send_opcustom", 135, 0, StaticHelpers.OpponentIndex + 1);
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    break;
                case "btn_IgnFr+Btn":
                    ParentAdvanced.DoGlobalEvent(this, "on_send_opcustom", 135, 1, StaticHelpers.OpponentIndex + 1);
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    break;
                case "btn_AddFr-Btn":
                case "btn_IgnFr-Btn":
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    break;

                case "btn_Exit+Btn":
                    // Leaving costs twice the stake times the doubling multiplier, e.g. Cost 50
                    // with DoubleMulti 2 gives -200; outside simple games the reported balance is
                    // the current one minus twice the stake.
                    float cost = -Controller.CurrentMoneyGame.Cost * 2 * nardi.DoubleMulti;
                    ParentAdvanced.SetActiveLogic("mp_end",
                        new GameResult(false, GameResultState.Leave, StaticHelpers.MyName, StaticHelpers.OpponentName, string.Empty, cost, 0, -1, (Controller.GameType != GameType.SimpleGame) ? Controller.Balance - Controller.CurrentMoneyGame.Cost * 2 : 0),
                        DateTime.UtcNow - StaticHelpers.OnlineStartTime);
                    break;
                case "btn_Exit-Btn":
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    break;

                case "btn_RollBtn":
                    // Any waiting-for-opponent message is cleared before the roll is announced.
                    HideWaitOpp();
                    ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");
                    RollDices();
                    break;
            }
        }


        protected abstract void EventEnd(params object[] args);

        public override void End(params object[] args)
        {
            // prms is null when args[1] is not an object array; cases such as end_late_reconnect
            // and end_opponent_rolled_dices never read it.
            object[] prms = args[1] as object[];

            switch ((string)args[0])
            {
                case "end_sync_timer":
                    // prms[0] is the success flag; str holds whose timer it is, the remaining time
                    // and, optionally, the overtime counter.
                    if ((bool)prms[0])
                    {
                        string[] str = prms[1] as string[];
                        Debug.LogError(ru.galnenex.utils.U.ToString(str));
                        bool isMy = bool.Parse(str[0]);
                        float time = float.Parse(str[1]);
                        if (str.Length > 2)
                        {
                            StaticHelpers.OvertimeGameCurrentTimer = int.Parse(str[2]);
                        }
                        ParentAdvanced.DoGlobalEvent(this, "on_update_timer", time, isMy);
                    }
                    break;

                case "end_end_turn":
                    // Turn messages are only queued here; OnUpdate parses them once the dice stop.
                    if ((bool)prms[0])
                        newTurnQueue.Enqueue(prms[1] as string[]);
                    break;

                case "end_get_count_players":
                    if ((bool)prms[0])
                    {
                        // Only the third '|' separated field, the balance, is used.
                        string[] p = ((string)prms[1]).Split('|');
                        Controller.Balance = int.Parse(p[2]);
                    }
                    break;

                case "end_chip_moved":
                    ChipMoved((int)prms[0], (bool)prms[1]);
                    break;

                case "end_end_status_turn":
                    // These are stored raw rather than handled here; the queue is cleared at each
                    // new turn.
                    mpTurnQueue.Enqueue(args);
                    break;

                case "end_disable_position_clicked":
                case "end_late_hide_message":
                    mpTurnQueue.Enqueue(args);
                    break;

                case "end_dice_rolled":
                    // Only the local player's roll moves on to the mp_turn logic.
                    if (nardi.IsMyTurn)
                        ParentAdvanced.SetActiveLogic("mp_turn");
                    break;

                case "end_submit_message":
                    ParentAdvanced.DoGlobalEvent(this, "on_send_chat_msg", "111", prms[0] as string);
                    break;

                case "end_chat_msg":
                    if ((bool)prms[0])
                    {
                        string[] msg = prms[1] as string[];
                        // msg[0] is the sender's multiplayer ID; comparing it with ours picks the
                        // displayed name and the flag passed with on_new_message.
                        bool isControlChat = int.Parse(msg[0]) == nardi.MultiplayerID;
                        string name = (isControlChat) ? StaticHelpers.MyName : StaticHelpers.OpponentName;
                        string messageString = string.Format("[{0}]: {1}", name, msg[1]);
                        ParentAdvanced.DoGlobalEvent(this, "on_new_message", messageString, isControlChat);
                        StaticHelpers.ChatHistory.Add(messageString);
                    }
                    break;

                case "end_game_over":
                    // OnUpdate runs first so a waiting turn message is parsed when the dice are
                    // idle; if that starts chip moves on our turn, moveCtr is above zero and the
                    // result is deferred to ChipMoved.
                    OnUpdate();
                    if (nardi.IsMyTurn && moveCtr > 0)
                    {

                        endGameQueue.Enqueue(args);
                    }
                    else
                    {
                        EndGame((bool)prms[0], prms[1] as string[]);
                    }
                    break;
                case "end_game_background":
                case "end_internet_status_changed":
                    // A false status from either event switches to the dc logic, passing this
                    // logic's name so it can come back.
                    if (!(bool)prms[0])
                        ParentAdvanced.SetActiveLogic("dc", ParentAdvanced.Name);
                    break;
                case "end_late_reconnect":
                    ParentAdvanced.SetActiveLogic("dc", ParentAdvanced.Name);
                    break;
                case "end_opponent_connect_err":
                    OpponentConnectionError((bool)prms[0], prms[1] as string[]);
                    break;
                case "end_room_reconnect":
                    if (!(bool)prms[0])
                    {
                        // A failed room reconnect ends the game as a timeout with empty names and
                        // zero amounts.
                        ParentAdvanced.SetActiveLogic("mp_end", new GameResult(false, GameResultState.TimeOut, string.Empty, string.Empty, string.Empty, 0, 0, -1, -1), DateTime.UtcNow - StaticHelpers.OnlineStartTime);
                    }
                    break;
                case "end_stat_set_game":
                    if ((bool)prms[0])
                    {
                        string[] p = (string[])prms[1];
                        Debug.LogError(p[0]);
                        // Each p[i] is a comma list indexed by MultiplayerID; entry 0 is XP
                        // converted to a level, e.g. "120,300" with MultiplayerID 1 gives our XP
                        // 300 and the opponent 120.
                        string[] mystat = new string[5];
                        string[] oppstat = new string[5];
                        mystat[0] = new MyXpController().XpToLvl(int.Parse(p[0].Split(',')[nardi.MultiplayerID])).ToString();
                        oppstat[0] = new MyXpController().XpToLvl(int.Parse(p[0].Split(',')[1 - nardi.MultiplayerID])).ToString();

                        for (int i = 1; i < mystat.Length; i++)
                        {
                            mystat[i] = p[i].Split(',')[nardi.MultiplayerID];
                            oppstat[i] = p[i].Split(',')[1 - nardi.MultiplayerID];
                        }

                        ParentAdvanced.DoGlobalEvent(this, "on_set_my_stat", mystat);
                        ParentAdvanced.DoGlobalEvent(this, "on_set_opp_stat", oppstat);
                    }
                    break;

                case "end_request_double":                    
                    try
                    {
                        HideWaitOpp();

                        // Fields are who must answer, the new multiplier, who offered, and
                        // balances as "a:b" indexed by player ID.
                        string[] double_prms = (string[])prms[1];
                        int playerWhoTook = int.Parse(double_prms[0]);
                        nardi.DoubleMulti = int.Parse(double_prms[1]);
                        int playerWhoOffered = int.Parse(double_prms[2]);
                        nardi.IsDoubleCubeMine = playerWhoOffered == nardi.MultiplayerID;

                        // The player named as taker opens mp_double_resp to answer; the other side
                        // only sees a message.
                        bool acceptOrReject = nardi.MultiplayerID == playerWhoTook;

                        string[] prmsBalance = double_prms[3].Split(':');
                        Controller.Balance = int.Parse(prmsBalance[nardi.MultiplayerID]);

                        ParentAdvanced.DoGlobalEvent(this, "on_set_mebalance", Controller.Balance);
                        ParentAdvanced.DoGlobalEvent(this, "on_set_oppbalance", int.Parse(prmsBalance[1 - nardi.MultiplayerID]));

                        // Moves are switched off and the selection cleared while the double is
                        // pending.
                        ActivateMoves(new int[0]);
                        nardi.UnselectChip();

                        if (acceptOrReject)
                        {
                            StartTimerTurn(playerWhoTook == nardi.MultiplayerID);
                            ParentAdvanced.SetActiveLogic("mp_double_resp", ParentAdvanced.Name);
                        }
                        else
                        {
                            // In this branch playerWhoTook differs from our ID, so the timer
                            // always starts as the opponent's.
                            StartTimerTurn(playerWhoTook == nardi.MultiplayerID && nardi.IsMyTurn);
                            ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("YOU HAVE OFFERED DOUBLE BET"));
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        // Any parse failure is logged and reported with command 34 and -42.
                        ParentAdvanced.DoGlobalEvent(this, "on_send_cmd", 34 + "|-42");
                    }
                    break;

                case "end_show_ingame_info":
                    if ((bool)prms[0])
                    {
                        nardi.UnselectChip();
                        ActivateMoves(new int[0]);
                    }
                    break;
                case "end_opponent_rolled_dices":
                    break;
                default:
                    // Events not handled here fall through to the subclass.
                    this.EventEnd(args);
                    break;
            }
        }

        protected void EndGame(bool ok, string[] prms)
        {
            if (ok)
            {
                // prms holds [0] the finisher, [2] the result kind, [3] and [4] points, [7]
                // balances, and [8] statuses and [9] XP, the last three as comma lists indexed by
                // MultiplayerID.
                int sender = int.Parse(prms[0]);
                bool isFinisher = nardi.MultiplayerID == sender;
                // scoreChange stays 1 for kinds 1 to 3, and state stays TimeOut for an unknown
                // kind.
                int scoreChange = 1;
                GameResultState state = GameResultState.TimeOut;

                StaticHelpers.EndGame = true;

                int gameStatus = int.Parse(prms[2]);
                switch (gameStatus)
                {
                    case 0:
                        state = (isFinisher) ? GameResultState.MeWin : GameResultState.MeLose;
                        scoreChange = (isFinisher) ? nardi.MoveRules.GetScoreWin(nardi.Player) : nardi.MoveRules.GetScoreLose(nardi.Player);
                        break;
                    case 1:
                        state = (isFinisher) ? GameResultState.MeMarsWin : GameResultState.MeMarsLoss;
                        break;
                    case 2:
                        state = (isFinisher) ? GameResultState.MeMacWin : GameResultState.MeMacLoss;
                        break;
                    case 3:
                        state = (isFinisher) ? GameResultState.MeWinLong : GameResultState.MeLoseLong;
                        break;
                }

                Controller.Experience += int.Parse(prms[4]);

                // The finisher reads prms[3] as its own points and the other player reads prms[4],
                // so the two sides see the pair swapped.
                float points = (isFinisher) ? float.Parse(prms[3]) : float.Parse(prms[4]);
                float oppPoints = (!isFinisher) ? float.Parse(prms[3]) : float.Parse(prms[4]);

                string[] chipInfo = prms[7].Split(',');
                // Balances arrive as floats and are truncated to int by the cast.
                Controller.Balance = (int)float.Parse(chipInfo[nardi.MultiplayerID]);
                int oppBalance = (int)float.Parse(chipInfo[1 - nardi.MultiplayerID]);
                
                string[] mplayerStatus = prms[8].Split(',');
                string[] mplayerXp = prms[9].Split(',');

                ParentAdvanced.SetActiveLogic(
                    "mp_end",
                    new GameResult(
                    isFinisher,
                    state,
                    StaticHelpers.MyName,
                    StaticHelpers.OpponentName,
                    string.Empty,
                    points, oppPoints,
                    scoreChange,
                    Controller.Balance,
                    oppBalance,
                    int.Parse(mplayerStatus[nardi.MultiplayerID]), int.Parse(mplayerXp[nardi.MultiplayerID]),
                    int.Parse(mplayerStatus[1 - nardi.MultiplayerID]), int.Parse(mplayerXp[1 - nardi.MultiplayerID])),
                    DateTime.UtcNow - StaticHelpers.OnlineStartTime);
            }
        }

        protected virtual void ChipMoved(int p, bool u = false)
        {
            // Runs once per finished chip animation and undoes MoveChip's increment.
            moveCtr--;

            Debug.Log("GPB isMyTurn: " + nardi.IsMyTurn + "  moveCtr: " + moveCtr);
            ParentAdvanced.DoGlobalEvent(this, "on_set_pl_pips", p, nardi.MoveRules.GetPlayerPipsCount(p));

            // At zero, every replayed animation is done: the turn starts, then at most one
            // deferred game-over is applied, reading the payload End stored in args[1].
            if (moveCtr == 0)
            {
                StartTurn();
                if (endGameQueue.Count > 0)
                {
                    object[] endGameArgs = endGameQueue.Dequeue()[1] as object[];
                    EndGame((bool)endGameArgs[0], endGameArgs[1] as string[]);
                }
            }
        }

        protected virtual void RollDices()
        {
            Debug.LogError(rollSent);
            // Nothing is announced while a game-over is pending or a roll was already sent;
            // NewTurnParse resets rollSent at the start of each of our turns.
            if (endGameQueue.Count == 0 && !rollSent)
                ParentAdvanced.DoGlobalEvent(this, "on_dice_rolled", Dice.D1, Dice.D2, nardi.Player);
        }

        protected void CallbackLogic()
        {
            ParentAdvanced.SetActiveLogic(callbackLogic);
        }

        /*****************************  PRIVATE METHODS  *******************************/
        protected virtual bool MoveChip(ChipModel chip, int pos, int num)
        {
            if (chip.Equals(null))
                return false;

            if (pos == chip.Pos)
                return false;

            bool hitted = false;

            // The rule check comes first; during our turn player 0 is then barred from positions
            // above 24.
            if (!nardi.MoveRules.CanPlace(chip, pos))
                return false;

            if (nardi.IsMyTurn && chip.Player == 0 && pos > 24)
                return false;

            // Only a chip with position 0 or more is taken from a source stack, and it must be
            // that stack's top chip.
            if (chip.Pos > -1)
            {
                Unit u = nardi.Board.units[chip.Pos];
                if (u.Count > 0 && !u.Peek().Equals(chip))
                    return false;

                u.Pop();
            }

            ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");

            // The event gets the target stack height before the push, which is the slot the chip
            // lands in; CPos is set to that same index below.
            ParentAdvanced.DoGlobalEvent(this, "on_mv_ch", chip, pos, nardi.Board.units[pos].Count, hitted);
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "Undo");

            nardi.Board.units[pos].Push(chip);
            chip.CPos = nardi.Board.units[pos].Count - 1;
            chip.Pos = pos;
            // Each successful move expects one ChipMoved callback to bring the counter back down.
            moveCtr++;

            return true;
        }

        private void NewTurnParse(string[] prms)
        {
            try
            {
                mpTurnQueue.Clear();

                // prms holds [0] the two dice digits, [1] the ID of the player to move, [2] moves
                // as four-digit pairs and, optionally, [3] overtime timers as "a:b"; the last
                // entry is echoed back on failure.
                int playerid = int.Parse(prms[1]);
                nardi.IsMyTurn = (nardi.MultiplayerID == playerid);
                isOppTurnAnimationGoing = nardi.IsMyTurn;

                StaticHelpers.Got33fromOpp = !nardi.IsMyTurn; 

                // e.g. "35" gives d1 3 and d2 5.
                int d1 = int.Parse(prms[0].Substring(0, 1));
                int d2 = int.Parse(prms[0].Substring(1, 1));
                Dice.SetStatOnline(d1, d2, nardi.IsMyTurn);

                StartTimerTurn(nardi.IsMyTurn);

                if (prms.Length > 3)
                {
                    string[] time = prms[3].Split(':');
                    StaticHelpers.OvertimeGameCurrentTimer = int.Parse(time[playerid]);
                }

                if (nardi.IsMyTurn)
                {
                    HideWaitOpp();
                    rollSent = false;
                    string posPairs = prms[2];
                    // Each move takes four characters, as Move.ToNetString writes them, e.g.
                    // "0612" is one move from 6 to 12; a tail of fewer than four characters is
                    // ignored.
                    int moveCount = posPairs.Length / 4;
                    
                    nardi.SetDices(d1, d2);
                    Dice.D1 = d1; Dice.D2 = d2;

                    moveCtr = 0; nardi.PlMoves.Clear();
                    for (int i = 0; i < moveCount; i++)
                    {
                        int mult = i * 4;                        
                        int oldp = int.Parse(posPairs.Substring(0 + mult, 2));
                        int newp = int.Parse(posPairs.Substring(2 + mult, 2));
                        nardi.PlMoves.Add(oldp);
                        nardi.PlMoves.Add(newp);

                        // Each move takes the top chip of its old point, and every successful
                        // MoveChip raises moveCtr.
                        MoveChip(nardi.Board.units[oldp].Peek(), newp, i);
                    }

                    // If no animation started, the turn starts now; otherwise the last ChipMoved
                    // starts it.
                    if (moveCtr == 0)
                    {
                        StartTurn();
                    }
                }
                else if (endGameQueue.Count == 0)
                {
                    // The opponent's roll is shown only when no game-over is pending.
                    ParentAdvanced.DoGlobalEvent(this, "on_dice_rolled", d1, d2, nardi.MoveRules.OppositePlayer(nardi.Player));
                }

                // The end flag is set when unit 25 - playerid or unit 24 + playerid holds 15
                // chips; with playerid 0 these are units 25 and 24.
                StaticHelpers.EndGame = nardi.Board.units[25 - playerid].Chips == 15 || nardi.Board.units[24 + playerid].Chips == 15;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Debug.Log(nardi.Board.ToDebugString());
                // The last parameter is sent back with command 33 unless it is already "-42", in
                // which case command 30 is sent instead.
                if (prms.Last() != "-42")
                    ParentAdvanced.DoGlobalEvent(this, "on_send_cmd", 33 + "|-42|" + prms.Last());
                else
                    ParentAdvanced.DoGlobalEvent(this, "on_send_cmd", 30 + "|-42");
            }
        }

        protected virtual void StartTurn()
        {
            // Pips are refreshed for player 1 only, then the chips restored and the double-offer
            // flag reset before mp_double_req takes over.
            ParentAdvanced.DoGlobalEvent(this, "on_set_pl_pips", 1, nardi.MoveRules.GetPlayerPipsCount(1));
            ParentAdvanced.DoGlobalEvent(this, "on_restore_chips", nardi.Chips);
            haveOfferedDouble = false;
            Debug.Log(ParentAdvanced.Name);
            ParentAdvanced.SetActiveLogic("mp_double_req", ParentAdvanced.Name);

            // The moves stack is emptied after the logic switch, so the new turn records its moves
            // from scratch.
            nardi.MovesStack.Clear();
        }

        protected void HideWaitOpp()
        {
            // Does nothing unless a wait is showing, so rolls and double replies can call it
            // without checking first.
            if (waitOpp)
            {
                waitOpp = false;
                ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "StatBtn", "ChatBtn");
            }
        }

        protected void OpponentConnectionError(bool status, string[] prms)
        {
            if (!status && !nardi.IsMyTurn)
            {
                // On the opponent's turn, a failure status starts the wait only when the two IDs
                // in prms differ; a success status, or our own turn, ends any wait.
                waitOpp = int.Parse(prms[0]) != int.Parse(prms[1]);

                if (waitOpp){
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "StatBtn", "ChatBtn");
                    ParentAdvanced.DoGlobalEvent(this, "on_chat_hide");
                }
            }
            else
            {
                HideWaitOpp();
            }
        }

        protected virtual void PlayerChipMoved(bool isMine)
        {
            Debug.Log("PlayerChipMoved moves: " + ru.galnenex.utils.U.ToString(nardi.Dices.ToArray()));            

            // The turn ends only once every die has been used.
            if (nardi.Dices.Count == 0)
            {
                EndTurn();
                nardi.FirstRoll = false;
            }
        }

        protected void EndTurn(bool isTimeOut = false)
        {
            // обнуляем кол-во удвоений
            // очищаем кубики
            // выключаем ходы
            // отправляем ход
            nardi.DoubleCntr = 0;
            nardi.TakenFromHead = 0;
            nardi.Dices.Clear();

            ActivateMoves(new int[0]);

            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "Undo");

            Debug.Log(string.Format("isTimeOut: {0}, nardi.IsMyTurn: {1}, endTurnCmdDelivered: {2}, endTurnCmdSent: {3}", isTimeOut, nardi.IsMyTurn, endTurnCmdDelivered, endTurnCmdSent));
         
            // A send happens on a normal end of our own turn, or whenever no command has been sent
            // or delivered; a timeout, or a call outside our turn, sends nothing once a command
            // was sent or delivered.
            if ((!isTimeOut && nardi.IsMyTurn) || (!endTurnCmdDelivered && !endTurnCmdSent))
            {
                nardi.IsMyTurn = false;
                endTurnResendMovesStack = new Stack<Move>(nardi.MovesStack.Reverse());
                // Reversing lists moves oldest first, e.g. moves 1 to 3 then 3 to 6 give
                // "13|01030306".
                List<Move> movesList = nardi.MovesStack.Reverse().ToList();

                string moves = string.Empty;

                for (int i = 0; i < movesList.Count; i++)
                {
                    moves += movesList[i].ToNetString();
                }
                
                ParentAdvanced.DoGlobalEvent(this, "on_end_turn", "13|" + moves);
                endTurnCmdSent = true;
                endTurnCmdDelivered = false;
				// After sending, the end flag is set if unit 24 + Player holds all 15 chips.
				StaticHelpers.EndGame = nardi.Board.units[24 + nardi.Player].Chips == 15;
            }
        }

        protected void StartTimerTurn(bool isMy)
        {
            // Only the first timer is shortened by the start delay, which is then zeroed, e.g. an
            // interval of 30 with a delay of 4 gives 26 once, then 30.
            ParentAdvanced.DoGlobalEvent(this, "on_start_timer", MPVariables.TimeoutTurnInterval - StaticHelpers.StartGameTimerDelay, isMy);
            StaticHelpers.StartGameTimerDelay = 0;
        }

        public override void OnExit(params object[] args)
        {
            // Leaving this logic sends an empty move list so no moves stay active.
            ActivateMoves(new int[0]);
        }

        protected virtual void ActivateMoves(params int[] moves)
        {
            // Callers pass an empty array to switch all moves off.
            ParentAdvanced.DoGlobalEvent(this, "on_active_moves", moves);
        }
    }
}
