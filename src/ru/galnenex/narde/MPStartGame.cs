/*
 * Sets up the opening of an online match from the start parameters and from the commands stored
 * while the client was away, then hands play to the "mp_start_turn" logic. OnEnter parses the
 * parameter strings into the first-roll dice, the turn timeout and the overtime timer. It then
 * takes one of four paths: replay a game-over, replay an opponent turn finished during a
 * disconnect, resume a pending double request, or show the first roll. OnUpdate passes queued
 * start-game commands to End, one per frame. End puts the trimmed parameters or a stored opponent
 * turn into newTurnQueue before switching logic, and EventEnd ignores every event.
 */
using UnityEngine;
using System;
using System.Linq;
using ru.galnenex.utils;
using System.Collections;
using System.Collections.Generic;
using ru.galnenex.common;
using ru.galnenex.common.data;
using ru.galnenex.networking;
using ru.galnenex.common.other;
using ru.galnenex.common.Facebook;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using ru.galnenex.common.model;
using ru.galnenex.common.PurchaseFail;
using com.selretor.game.nardi.ui;

namespace ru.galnenex.narde
{
    public class MPStartGame : GamePlayBaseLogic
    {
        /// <summary>
        /// Start parameters without their first element. data[2] is blanked in OnEnter, and the
        /// array is queued as the first turn when this client starts.
        /// </summary>
        private string[] data;
        /// <summary>
        /// Commands received before this logic was entered. End searches it by reference to pull
        /// out a stored "end_end_turn".
        /// </summary>
        private Queue<object[]> storedCmdsForMp = new Queue<object[]>();

        public MPStartGame() : base() { }
        public override void OnEnter(params object[] args)
        {
            StaticHelpers.InGame = true;

            // Re-entering with no arguments while turns are waiting jumps straight to the turn
            // logic. The no-argument call skips the parsing block but still reaches the start-time
            // reset at the end.
            if (args.Length == 0 && newTurnQueue != null && newTurnQueue.Count > 0)
            {
                ParentAdvanced.SetActiveLogic("mp_start_turn");
            }

            // If args[1] is not a Queue<object[]>, the "as" cast leaves the field null.
            if (args.Length > 1)
                storedCmdsForMp = args[1] as Queue<object[]>;

            if (args.Length > 0)
            {
                // Runs before parsing, so the queues read below and in End are fresh and empty.
                InitGame();

                string[] dataTemp = (string[])args[0];
                Debug.LogError("PRMS: " + U.ToString(dataTemp));
                // Drops dataTemp[0]. data[i] therefore equals dataTemp[i + 1], and blanking
                // data[2] clears the copy of dataTemp[3], the timeout field.
                data = new string[dataTemp.Length - 1];
                Array.Copy(dataTemp, 1, data, 0, dataTemp.Length - 1);
                data[2] = string.Empty;
                Debug.LogError("Data: " + U.ToString(data));
                int D4;
                int D3 = 0;
                // dataTemp[2] holds the id of the player who moves first; it is compared with
                // nardi.MultiplayerID below.
                int startingPlayerId = int.Parse(dataTemp[2]);
                try
                {
                    // Any failure here, whether a bad number or a missing element, falls back to
                    // 40 in the catch.
                    MPVariables.TimeoutTurnInterval = float.Parse(dataTemp[3]);
                }
                catch (Exception)
                {
                    MPVariables.TimeoutTurnInterval = 40;
                }
                try
                {
                    // Same fallback pattern as the timeout: a missing or unparsable dataTemp[4]
                    // gives 60.
                    StaticHelpers.OvertimeGameTimer = float.Parse(dataTemp[4]);
                }
                catch (Exception)
                {
                    StaticHelpers.OvertimeGameTimer = 60;
                }

                StaticHelpers.OvertimeGameCurrentTimer = StaticHelpers.OvertimeGameTimer;
                nardi.IsMyTurn = nardi.MultiplayerID == startingPlayerId;
                Debug.Log(nardi.IsMyTurn);
                // dataTemp[0] and dataTemp[1] must each start with two single-digit characters,
                // because every character is parsed on its own.
                int[] pls1 = new int[] { int.Parse(dataTemp[0][0].ToString()), int.Parse(dataTemp[0][1].ToString()) };
                int[] pls2 = new int[] { int.Parse(dataTemp[1][0].ToString()), int.Parse(dataTemp[1][1].ToString()) };

                // Orders the first-roll values by who starts. With dataTemp[0] = "35" and
                // dataTemp[1] = "62": on my turn D4 = 5, D3 = 3, D1 = 6, D2 = 2; otherwise D4 = 3,
                // D3 = 5, D1 = 2, D2 = 6.
                if (nardi.IsMyTurn)
                {
                    D4 = pls1.Max();
                    D3 = pls1.Min();
                    Dice.D1 = pls2.Max();
                    Dice.D2 = pls2.Min();
                }
                else
                {
                    D4 = pls1.Min();
                    D3 = pls1.Max();
                    Dice.D1 = pls2.Min();
                    Dice.D2 = pls2.Max();
                }

                Debug.LogError("StaticHelpers.WasDCAtStart: " + StaticHelpers.WasDCAtStart);
                Debug.LogError("nardi.IsMyTurn: " + nardi.IsMyTurn);
                Debug.LogError($"storedCmdsForMp.Count: {storedCmdsForMp.Count}");
                if (storedCmdsForMp.Count > 0)
                {
                    Debug.LogError("storedCmdsForMp.Peek: " + (string)storedCmdsForMp.Peek()[0]);
                }
                ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "ChatBtn", "StatBtn" });
                // A stored game-over takes priority over every other path. Each matching command
                // is passed to the base End; nothing is dequeued.
                if (storedCmdsForMp.Count > 0 && storedCmdsForMp.Any(o => o[0].Equals("end_game_over")))
                {
                    Debug.Log("1");
                    foreach (object[] item in storedCmdsForMp)
                    {
                        if (item[0].Equals("end_game_over"))
                            base.End(item);
                    }
                }
                else if (StaticHelpers.WasDCAtStart && !nardi.IsMyTurn && storedCmdsForMp.Count > 0 && storedCmdsForMp.Any(o => o[0].Equals("end_end_turn")))
                {
                    Debug.Log("2");
                    // With a null second argument, End sees extra as null; the
                    // "end_dice_first_rolled" case never reads it.
                    End("end_dice_first_rolled", null);
                    StaticHelpers.FDRolled = true;
                }
                else if (storedCmdsForMp.Count > 0 && ((string)storedCmdsForMp.Peek()[0] == "end_request_double" || (string)storedCmdsForMp.Peek()[0] == "end_double_response"))
                {
                    Debug.Log("3");
                    // The double command is dequeued, so it is consumed rather than replayed
                    // again.
                    base.End(storedCmdsForMp.Dequeue());
                }
                else
                {
                    Debug.Log("4");
                    // Default path: show the first roll using the ordered D4 and D3 values.
                    ParentAdvanced.DoGlobalEvent(this, "on_dice_first_rolled", D4, D3);
                }

            }
            StaticHelpers.OnlineStartTime = DateTime.UtcNow;
            // Both lines run on every entry, including the no-argument re-entry, so the disconnect
            // flag only affects one start.
            StaticHelpers.WasDCAtStart = false;
        }

        /// <summary>
        /// Replaces all shared turn queues, so commands left over from a previous match are
        /// dropped. It also resets the dice statistics and the per-match flags, and hides leftover
        /// panels.
        /// </summary>
        private void InitGame()
        {
            newTurnQueue = new Queue<string[]>();
            startGameQueue = new Queue<object[]>();
            startTurnQueue = new Queue<object[]>();
            mpTurnQueue = new Queue<object[]>();
            endGameQueue = new Queue<object[]>();
            Dice.IsLocal = true;

            ParentAdvanced.DoGlobalEvent(this, "on_set_pips", nardi.MoveRules.GetPipsCount());
            Dice.ResetMPDicesStat();
            StaticHelpers.Got33fromOpp = false;
            StaticHelpers.Last13Delivered = string.Empty;
            ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
            ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
        }

        /// <summary>
        /// Opening the menu leaves only the main-lobby button enabled; every other button name goes
        /// to the base handler.
        /// </summary>
        public override void Btn(params object[] args)
        {
            switch ((string)args[0])
            {
                case "btn_MenuOn":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                    isMenuOpened = true;
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "btn_MainLobbyBtn");

                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_show");
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }
        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Btn("btn_CloseChat");
            } 
            // Handles at most one queued start-game command per frame, in arrival order.
            if (startGameQueue != null && startGameQueue.Count > 0)
            {
                End(startGameQueue.Dequeue());
            }
        }
        /// <summary>
        /// Empty override, so general events reaching this state have no effect.
        /// </summary>
        protected override void EventEnd(params object[] args)
        {
        }
        public override void End(params object[] args)
        {
            Debug.Log("[" + DateTime.Now.TimeOfDay + "]SG------------------------ " + args[0].ToString());
            // Every caller must pass at least two arguments. args[1] is read even in cases that
            // never use extra.
            object[] extra = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_dice_first_rolled":
                    // Records the first-roll values that OnEnter ordered by who starts.
                    Dice.SetStatOnline(Dice.D1, Dice.D2, nardi.IsMyTurn);
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "ChatBtn");
                    if (!nardi.IsMyTurn)
                    {
                        // A turn the opponent finished while this client was offline is replayed
                        // from the stored commands, wherever it is queued, instead of starting the
                        // opponent's timer.
                        object[] storedTurn = storedCmdsForMp.FirstOrDefault(o => o[0].Equals("end_end_turn"));
                        if (storedTurn != null)
                        {
                            // Rebuilds the queue without that one command, keeping the others in
                            // their original order.
                            storedCmdsForMp = new Queue<object[]>(storedCmdsForMp.Where(o => o != storedTurn));
                            // The turn data is the string array at position 1 of the stored
                            // command's own argument array.
                            newTurnQueue.Enqueue((storedTurn[1] as object[])[1] as string[]);
                            ParentAdvanced.SetActiveLogic("mp_start_turn");
                        }
                        else
                        {
                            // The opponent's timer starts two seconds below the configured
                            // timeout; for example, 40 gives 38.
                            ParentAdvanced.DoGlobalEvent(this, "on_start_timer", MPVariables.TimeoutTurnInterval - 2, nardi.IsMyTurn);
                            ParentAdvanced.DoGlobalEvent(this, "on_dice_rolled", Dice.D1, Dice.D2, nardi.MoveRules.OppositePlayer(nardi.Player));
                        }
                    }
                    else
                    {
                        // When this client starts, the trimmed parameters become the first queued
                        // turn, and the game timer waits 2 seconds.
                        StaticHelpers.StartGameTimerDelay = 2f;
                        newTurnQueue.Enqueue(data);
                        ParentAdvanced.SetActiveLogic("mp_start_turn");
                    }

                    break;
                case "end_end_turn":
                    // extra[1] must be the string array describing the turn.
                    newTurnQueue.Enqueue((string[])extra[1]);
                    ParentAdvanced.SetActiveLogic("mp_start_turn");
                    break;
                case "end_opponent_connect_err":
                    // extra[0] is a flag and extra[1] a string array, both handed on unchanged.
                    OpponentConnectionError((bool)extra[0], (string[])extra[1]);
                    break;
                default:
                    base.End(args);
                    break;
            }
        }

    }
}
