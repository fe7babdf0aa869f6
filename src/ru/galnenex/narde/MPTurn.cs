/*
 * Runs the active phase of an online turn. It turns board clicks into chip moves, spends the
 * rolled dice, supports undo, and ends the turn once no dice or legal moves remain. PositionClick
 * selects a chip, then moves it along the steps from SplitMove through MoveChip, which raises
 * moveCtr for each step. ChipMoved lowers moveCtr as moves complete and, only at zero, decides
 * through PlayerChipMoved whether the turn continues. Network events arrive through the shared
 * mpTurnQueue and are handled in EventEnd one per frame. Confirming that the end-of-turn command
 * was delivered hands control back to "mp_start_turn".
 */
using UnityEngine;
using System;
using System.Linq;
using ru.galnenex.utils;
using System.Collections.Generic;

namespace ru.galnenex.narde
{
    public class MPTurn : GamePlayBaseLogic
    {
        /// <summary>
        /// Chips that ActivatePlayer last marked as playable. PositionClick uses this list to limit
        /// the target points while two different dice remain.
        /// </summary>
        List<int> playersActiveChips = new List<int>();
        /// <summary>
        /// While true, clicks, the undo button and the higher-dice message are all suppressed.
        /// </summary>
        bool isdisconnected = false;
        /// <summary>
        /// Target points for the currently selected chip, as computed in PositionClick.
        /// </summary>
        int[] posMoves;
        public MPTurn() : base() { }
        public override void OnEnter(params object[] args)
        {
            // moveCtr is shared through the base class. Resetting it stops move counts from an
            // earlier turn from delaying ChipMoved.
            GamePlayBaseLogic.moveCtr = 0;
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "MenuOn");
            StartTurnChips();
        }

        /// <summary>
        /// On my turn, checks with a check-only activation (no UI, raw positions) whether any move
        /// exists. If one does, it activates again for real and offers undo; if not, it ends the
        /// turn at once. On the opponent's turn, EndTurn is called only while the end-turn command
        /// is not yet delivered.
        /// </summary>
        private void StartTurnChips()
        {
            if (nardi.IsMyTurn)
            {
                Debug.Log(U.ToString(nardi.Dices));
                Debug.Log(nardi.MoveRules.CheckPossibleMoves(ActivatePlayer(nardi.Player, true)));
                if (nardi.MoveRules.CheckPossibleMoves(ActivatePlayer(nardi.Player, true)))
                {
                    ActivatePlayer(nardi.Player, false);
                    Debug.Log("undoCntr: " + nardi.UndoCtr);
                    EnableUndoBtn();
                }
                else
                {
                    EndTurn(false);
                }
            }
            else if (!nardi.IsMyTurn && !endTurnCmdDelivered)
            {
                EndTurn(false);
            }
        }

        /// <summary>
        /// The undo button needs at least one undoable move, my turn, and a live connection.
        /// </summary>
        private void EnableUndoBtn()
        {
            if (nardi.UndoCtr > 0 && nardi.IsMyTurn && !isdisconnected)
            {
                ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "Undo");
            }
        }

        public override void Btn(params object[] args)
        {
            switch ((string)args[0])
            {
                // UndoMove itself refuses when nothing can be undone or the player index is not 0.
                case "btn_Undo":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                    UndoMove();
                    break;
                case "btn_AddFr+Btn":
                    // Sends custom operation 135 with 0 for the "+" add button; the ignore button
                    // sends 1. Both re-highlight the player's chips afterwards.
                    ParentAdvanced.DoGlobalEvent(this, "on_send_opcustom", 135, 0, StaticHelpers.OpponentIndex + 1);
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    ActivatePlayer(nardi.Player, false);
                    break;
                case "btn_IgnFr+Btn":
                    ParentAdvanced.DoGlobalEvent(this, "on_send_opcustom", 135, 1, StaticHelpers.OpponentIndex + 1);
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    ActivatePlayer(nardi.Player, false);
                    break;
                case "btn_AddFr-Btn":
                case "btn_IgnFr-Btn":
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    ActivatePlayer(nardi.Player, false);
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }
        public override void End(params object[] args)
        {
            Debug.Log("[" + DateTime.Now.TimeOfDay + "]TURN------------------------ " + args[0].ToString());
            object[] extra = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_show_ingame_info":
                    // When extra[0] is false, the chips are re-activated only after a 0.1-second
                    // pause and the "end_late_activate" callback.
                    if (!(bool)extra[0])
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 0.1f, "end_late_activate");
                    }
                    else
                    {
                        base.End(args);
                    }
                    break;
                case "end_late_activate":
                    ActivatePlayer(nardi.Player, false);
                    ParentAdvanced.DoGlobalEvent(this, "on_info_panel_hide");
                    break;
                default:
                    base.End(args);
                    break;
            }
        }
        protected override void EventEnd(params object[] args)
        {
            Debug.Log("[" + DateTime.Now.TimeOfDay + "]TURN EE------------------------ " + args[0].ToString());
            object[] extra = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_end_status_turn":
                    // A positive status counts only while an end-turn command is outstanding.
                    // Marking it delivered, emptying both move stacks and switching logic
                    // completes the turn.
                    if ((bool)extra[0] && endTurnCmdSent && !endTurnCmdDelivered)
                    {
                        endTurnCmdSent = false;
                        endTurnCmdDelivered = true;
                        nardi.MovesStack.Clear();
                        endTurnResendMovesStack.Clear();
                        ParentAdvanced.SetActiveLogic("mp_start_turn");
                    }
                    else
                    {
                        // Otherwise extra[1] is an index. A value of 0 or more asks for the
                        // commands to be resent from that point, and -1 does nothing.
                        int idx = (int)extra[1];
                        if (idx > -1)
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_resend_commands", idx);
                        }
                    }
                    break;
                case "end_position_clicked":
                    if (nardi.IsMyTurn)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                        PositionClick((int)extra[0]);
                    }
                    break;
                case "end_disable_position_clicked":
                    if (nardi.IsMyTurn)
                    {
                        if (nardi.MovingChip != null)
                        {
                            int pos = (int)extra[0];
                            // The hint appears only when the clicked point is blocked by the
                            // higher-dice rule, and it is hidden 3 seconds later by
                            // "end_late_hide_message".
                            if (nardi.MoveRules.MaxMoveDisallowed.Contains(pos) && !isdisconnected)
                            {
                                ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Higher dice must be played, or you can move two checkers instead of one."));
                                ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 3f, "end_late_hide_message");
                            }
                        }
                    }
                    break;
                case "end_late_hide_message":
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    break;
                case "end_invite_show":
                    // An empty array clears the highlighted targets while the invite is shown;
                    // hiding the invite rebuilds the turn state through StartTurnChips.
                    ActivateMoves(new int[0]);
                    break;
                case "end_invite_hide":
                    StartTurnChips();
                    break;
            }
        }

        /// <summary>
        /// Runs as each chip move completes. moveCtr is clamped at zero, so the turn logic runs
        /// only after the last pending move. For example, a three-step split move raises it to 3,
        /// and only the third call reaches 0. The pip count for player p is refreshed on every
        /// call.
        /// </summary>
        protected override void ChipMoved(int p, bool u)
        {
            moveCtr--;
            Debug.Log("MT isMyTurn: " + nardi.IsMyTurn + "  moveCtr: " + moveCtr);
            if (moveCtr < 0)
            {
                moveCtr = 0;
            }
            if (nardi.IsMyTurn && moveCtr == 0)
            {
                // On my turn, a finished move of the other player's chip that is not an undo
                // starts the turn. Any other finished move goes to PlayerChipMoved.
                if (p != nardi.Player && !u)
                {
                    StartTurn();
                }
                else
                {
                    PlayerChipMoved(p == nardi.Player);
                }

                // A game end queued while moves were animating is applied once they finish, one
                // entry per completed batch.
                if (endGameQueue.Count > 0)
                {
                    object[] extra = endGameQueue.Dequeue()[1] as object[];
                    EndGame((bool)extra[0], (string[])extra[1]);
                }
            }
            ParentAdvanced.DoGlobalEvent(this, "on_set_pl_pips", p, nardi.MoveRules.GetPlayerPipsCount(p));
        }
        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Btn("btn_Menu");
            }
            // Network events for this phase are handled at most one per frame, before the base
            // update.
            if (mpTurnQueue != null && mpTurnQueue.Count > 0)
            {
                EventEnd(mpTurnQueue.Dequeue());
            }
            base.OnUpdate();
        }
        public override void OnExit(params object[] args)
        {
            // Drops any half-made selection before leaving the turn.
            nardi.UnselectChip();
            base.OnExit(args);
        }
        private void PositionClick(int pos)
        {
            if (!nardi.IsMyTurn)
                return;

            if (isdisconnected)
                return;

            if (nardi.MovingChip == null)
            {
                // A selection needs a chip on the point and at least one die left. The top chip of
                // the stack is taken, and an opponent's chip is released immediately.
                if (nardi.Board.units[pos].Count > 0 && nardi.Dices.Count > 0)
                {
                    nardi.MovingChip = nardi.Board.units[pos].Peek();
                    if (nardi.MovingChip.Player != nardi.Player)
                    {
                        nardi.MovingChip = null;
                        return;
                    }
                    // The filtered search over playersActiveChips is used only for a non-double
                    // with both dice unused while fewer than 15 chips are home. Otherwise the
                    // chip's own possible moves are used.
                    if (!nardi.IsDouble && nardi.Dices.Count > 1 && nardi.MoveRules.CountInHomeFull(nardi.Player) != 15)
                    {
                        posMoves = nardi.MoveRules.GetAvailableMoves(nardi.MovingChip, playersActiveChips);
                    }
                    else
                    {
                        posMoves = nardi.MoveRules.GetPossibleMovesForChip(nardi.MovingChip);
                    }

                    // Only a result with more than one entry keeps the chip selected and
                    // highlights the targets; otherwise the selection is dropped.
                    if (posMoves.Length > 1)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "Undo");
                        nardi.MovingChip.Select = true;
                        ActivateMoves(posMoves);
                    }
                    else
                        nardi.MovingChip = null;
                }
            }
            else
            {
                int newPos = pos;
                int oldPos = nardi.MovingChip.Pos;
                // Clicking the same point cancels the selection instead of moving.
                if (newPos == oldPos)
                {
                    nardi.UnselectChip();
                    ActivateMoves();
                    if (nardi.Dices.Count > 0)
                    {
                        ActivatePlayer(nardi.Player, false);
                    }
                    EnableUndoBtn();
                    return;
                }
                // Two special positions are remapped before measuring distance: fieldsCount + 2
                // becomes -1 and fieldsCount + 3 becomes fieldsCount.
                if (oldPos == NardBoardModel.fieldsCount + 2)
                    oldPos = -1;
                if (oldPos == NardBoardModel.fieldsCount + 3)
                    oldPos = NardBoardModel.fieldsCount;

                // Player 1's distance is measured in OpponentLoop coordinates when bearing off to
                // 25 with all 15 chips home, or when the move runs from the upper half (up to 23)
                // to a point below 23.
                int dice = newPos - oldPos;
                if (nardi.Player == 1)
                {
                    if (nardi.MoveRules.CountInHomeFull(nardi.Player) == 15 && newPos == 25)
                    {
                        dice = newPos - nardi.MoveRules.OpponentLoop(1, oldPos);
                    }
                    else if (newPos < 23 && oldPos <= 23 && oldPos >= NardBoardModel.fieldsCount / 2)
                        dice = nardi.MoveRules.OpponentLoop(1, newPos) - nardi.MoveRules.OpponentLoop(1, oldPos);
                }
                // SplitMove returns the path as a list of points, and each consecutive pair
                // becomes one MoveChip call. For example, [3, 7, 11] moves the top chip 3→7, then
                // 7→11.
                List<int> posList = nardi.MoveRules.SplitMove(nardi.MovingChip, newPos, dice);
                for (int i = 0; i < posList.Count - 1; i++)
                    MoveChip(nardi.Board.units[posList[i]].Peek(), posList[i + 1]);

                ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "Undo");
                ActivateMoves();
                // Non-double spending. For player 1 bearing off to 25, a distance one above a die
                // or above the sum is lowered by one; for example, D1 = 4, D2 = 2, distance 5
                // becomes 4.
                if ((nardi.Dices.Count == 2) || (nardi.Dices.Count == 1 && nardi.DoubleCntr == 0))
                {
                    if (nardi.Player == 1 && newPos == 25)
                    {
                        if (dice == Dice.D1 + Dice.D2 + 1 || dice == Dice.D1 + 1 || dice == Dice.D2 + 1)
                        {
                            dice--;
                        }
                    }
                    // Using the sum, or a distance between the larger remaining die and the sum,
                    // spends both dice. Otherwise a distance below the smaller die or between the
                    // two dice spends the larger die; for example, with dice {5, 2}, a distance of
                    // 3 removes 5.
                    if (dice == Dice.D1 + Dice.D2 ||
                        (dice > nardi.Dices.Max() && dice < Dice.D1 + Dice.D2))
                    {
                        nardi.Dices.Clear();
                    }
                    else
                    {
                        if (dice < nardi.Dices.Min() || (dice > nardi.Dices.Min() && dice < nardi.Dices.Max()))
                        {
                            dice = nardi.Dices.Max();
                        }
                        nardi.Dices.Remove(dice);
                    }
                }
                else if (nardi.Dices.Count == 1 && nardi.DoubleCntr > 0)
                {
                    if (nardi.Player == 1 && dice % nardi.Dices[0] == 1)
                    {
                        dice--;
                    }
                    // Double spending counts steps as ceil(distance / die). For example, with a
                    // die of 3, a distance of 6 uses 2 of DoubleCntr.
                    nardi.DoubleCntr -= Mathf.CeilToInt((float)dice / nardi.Dices[0]);

                    // On the first roll, a double six stops once two steps remain, so the
                    // remaining dice are cleared.
                    if (nardi.FirstRoll && nardi.IsDouble && Dice.D1 == 6 && nardi.DoubleCntr == 2)
                    {
                        nardi.DoubleCntr = 0;
                    }
                    if (nardi.DoubleCntr == 0)
                        nardi.Dices.Clear();
                }
                // The start point is rebuilt as newPos - dice, using the possibly adjusted dice
                // value. Leaving the point that OpponentLoop maps from 0 counts as a take from the
                // head.
                if (newPos - dice == nardi.MoveRules.OpponentLoop(nardi.Player, 0))
                {
                    nardi.TakenFromHead++;
                }
                nardi.UnselectChip();
            }
        }
        /// <summary>
        /// isMine is only logged. With dice left, the turn continues unless ActivatePlayer's chips
        /// have no legal move. No dice left, or no move possible, ends the turn and clears
        /// FirstRoll.
        /// </summary>
        protected override void PlayerChipMoved(bool isMine)
        {
            Debug.Log("isMine: " + isMine);
            bool isEnd = false;
            Debug.Log("PlayerChipMoved moves: " + U.ToString(nardi.Dices.ToArray()));
            if (nardi.Dices.Count > 0)
            {
                int[] chips = ActivatePlayer(nardi.Player, false);
                Debug.Log("ActivatePlayer: " + U.ToString(chips));
                isEnd = !nardi.MoveRules.CheckPossibleMoves(chips);
                Debug.Log("isEnd: " + isEnd);
                if (isEnd)
                {
                    EndTurn(false);
                    nardi.FirstRoll = false;
                }
                else
                    EnableUndoBtn();
            }
            else
            {
                EndTurn(false);
                nardi.FirstRoll = false;
            }
        }
        /// <summary>
        /// Moves one chip to pos and raises moveCtr, which ChipMoved lowers again once the move
        /// completes. A move is refused when the target equals the current point, CanPlace rejects
        /// it, player 0 targets above 24, or the chip is not on top of its stack.
        /// </summary>
        public virtual bool MoveChip(ChipModel chip, int pos, bool isUndo = false, bool isUndoHit = false)
        {
            if (chip.Equals(null))
                return false;
            if (pos == chip.Pos)
                return false;
            bool isHit = false;
            if (!nardi.MoveRules.CanPlace(chip, pos))
                return false;
            if (nardi.Player == 0 && pos > 24)
                return false;
            // A chip at -1 is not in any board stack, so there is nothing to pop.
            if (chip.Pos > -1)
            {
                Unit unit = nardi.Board.units[chip.Pos];
                if (unit.Count > 0 && !unit.Peek().Equals(chip))
                    return false;
                unit.Pop();
            }
            ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");
            Move hitMove = null;
            // The target's count is read before the push, so it is the stack index the chip will
            // occupy, the same value stored in CPos.
            ParentAdvanced.DoGlobalEvent(this, "on_mv_ch", chip, pos, nardi.Board.units[pos].Count, isHit || isUndoHit);
            nardi.Board.units[pos].Push(chip);
            chip.CPos = nardi.Board.units[pos].Count - 1;
            if (!isUndo)
            {
                // The Move is recorded before chip.Pos is overwritten, so it keeps the true old
                // point. Undo moves are not recorded again.
                nardi.MovesStack.Push(new Move(chip, chip.Pos, pos, hitMove));
            }
            chip.Pos = pos;
            moveCtr++;
            Debug.Log("Turn MoveChip: " + moveCtr);
            return true;
        }

        protected virtual void UndoMove()
        {
            if (nardi.UndoCtr == 0)
                return;
            if (nardi.Player != 0)
                return;
            ActivateMoves();
            Move move = nardi.MovesStack.Pop();
            Debug.Log("UndoMove: " + move);
            // If the undone move is part of a block and earlier moves remain, the previous move is
            // undone too, recursively and before this move's dice are restored.
            bool isBlock = nardi.MoveRules.IsItBlock(move.NewPos, move.OldPos, move.Chip.Player) && nardi.MovesStack.Count > 0;
            MoveChip(move.Chip, move.OldPos, true);
            if (isBlock)
                UndoMove();
            if (move.HitMove != null)
                MoveChip(move.HitMove.Chip, move.HitMove.OldPos, true, true);

            // While a double is partly used (1 to 3 left), steps are given back as distance / D1.
            // The distance is rounded up for the bear-off point 24 + player and rounded down
            // otherwise; for example, D1 = 4 and 0→8 gives back 2. Otherwise D1 is restored if
            // missing, else D2.
            if (nardi.DoubleCntr > 0 && nardi.DoubleCntr < 4)
            {
                if (24 + nardi.Player == move.NewPos)
                {
                    nardi.DoubleCntr += Mathf.CeilToInt((float)(move.NewPos - move.OldPos) / Dice.D1);
                }
                else
                {
                    nardi.DoubleCntr += (move.NewPos - move.OldPos) / Dice.D1;
                }
            }
            else
            {
                if (!nardi.Dices.Contains(Dice.D1))
                    nardi.Dices.Add(Dice.D1);
                else if (!nardi.Dices.Contains(Dice.D2))
                    nardi.Dices.Add(Dice.D2);
            }
            Debug.Log("Undo moves: " + U.ToString(nardi.Dices));
            Debug.Log("Undo moves double: " + nardi.DoubleCntr);
            nardi.UnselectChip();
            // A take from the head is returned only when the undone move started at 0 or 12.
            if (nardi.TakenFromHead > 0)
            {
                if (move.OldPos == 0 || move.OldPos == 12)
                    nardi.TakenFromHead--;
            }
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "Undo");
        }
        /// <summary>
        /// Returns every chip position of player pl, whether or not it can move. When not checking
        /// and two or more dice remain, playersActiveChips is narrowed by
        /// GenerateAllAvailableMoves; otherwise it is all positions. The chips are highlighted only
        /// when not checking and no info panel or reaction message is open, while the message is
        /// hidden on every call.
        /// </summary>
        protected virtual int[] ActivatePlayer(int pl, bool check = false)
        {
            List<int> positions = new List<int>();
            positions = nardi.MoveRules.GetPlayerChipsPositions(pl);
            if (!check && nardi.Dices.Count > 1)
            {
                playersActiveChips = nardi.MoveRules.GenerateAllAvailableMoves(positions);
            }
            else
            {
                playersActiveChips = positions;
            }
            if (!StaticHelpers.InfoMyPanelShown && !StaticHelpers.InfoOppPanelShown && !StaticHelpers.ReactMessageShow && !check)
            {
                ParentAdvanced.DoGlobalEvent(this, "on_active_player", positions.ToArray());
            }
            ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
            return positions.ToArray();
        }
    }
}
