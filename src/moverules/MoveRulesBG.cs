/*
 * Computes legal moves on a board of 24 points held in game.Board.units, where slot 24 + player is
 * that player's borne-off slot and 26 + player its bar; player 0 moves up the indices and player 1
 * down. GetPossibleMovesForChip walks one chip through the dice in both orders and records the
 * points reached in a PosMoves. GenerateAllAvailableMoves must run before GetAvailableMoves, since
 * it fills allMoves, which GetAvailableMoves reads to drop a first step after which the other die
 * cannot be played. Look-ahead runs on the real board through MoveChipCheck and UndoMoveCheck,
 * which share a static stack of applied moves, so each simulated move is undone before the board
 * is read again. Pip counts, bear-off checks and win or loss scores come from the same unit array.
 */
using moverules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace moverules
{
	public class MoveRulesBG : IMoveRules, INardiMoveRules
	{
        private INardiGame game;
        /// <summary>
        /// Landing points of first steps that the latest GetAvailableMoves call ruled out; cleared
        /// at the start of each call.
        /// </summary>
        private HashSet<int> maxMoveDisallowed = new HashSet<int>();
        /// <summary>
        /// Filled by GenerateAllAvailableMoves: one PosMoves per movable chip plus, for each die
        /// order that chip can start with, one per chip position after that first step.
        /// </summary>
        private List<PosMoves> allMoves = new List<PosMoves>();

		public MoveRulesBG(INardiGame game)
		{
            // Rejects a null game at once, so every other member can read game without checking
            // it.
            if (game == null)
			{
				throw new NullReferenceException();
			}
			this.game = game;
            checkMovesStack = new Stack<Move>();
        }

		/// <summary>
		/// Static, so all instances share one undo stack; each constructor call replaces it with an
		/// empty one.
		/// </summary>
		private static Stack<Move> checkMovesStack = new Stack<Move>();

        public HashSet<int> MaxMoveDisallowed
        {
            get
            {
                return maxMoveDisallowed;
            }
        }
        //Method, using chipPosition to calc variants of moves. Returns array, where arr[0] = {current position} (next methods(last 4) uses result){
        public int[] GetPossibleMovesForChip(ChipModel chip)
        {
            PosMoves pm = new PosMoves();
            // Discards the step details and returns only the reachable points.
            return GetPossibleMovesForChip(chip, ref pm);
        }
        public int GetPlayerPipsCount(int player)
        {
            Unit[] units = game.Board.units;
            int pips = 0;
            // A player 0 chip on point i is 24 - i pips from bearing off, and a player 1 chip is i
            // + 1 through OpponentLoop; for example, five player 0 chips on point 20 add 20.
            for (int i = 0; i < 24; i++)
            {
                if (units[i].Player == player)
                {
                    pips += (24 - OpponentLoop(player, i)) * units[i].Chips;
                }
            }
            // Each chip on the player's bar counts 26 pips.
            pips += units[26 + player].Chips * 26;
            return pips;
        }
        public int[] GetPipsCount()
        {
            int[] res = new int[2];
            res[0] = GetPlayerPipsCount(0);
            res[1] = GetPlayerPipsCount(1);
            return res;
        }
        public int[] GetPossibleMovesForChip(ChipModel chip, ref PosMoves usedMoves)
        {

            int currIndex = chip.Pos;
            // Bar slots map to a virtual point just before each player's first point, 26 to -1 and
            // 27 to 24, so adding or subtracting a die lands on the board.
            if (currIndex == 26) { currIndex = -1; }
            if (currIndex == 27) { currIndex = 24; }
            List<int> moves = new List<int>();
            List<int> pmoves = new List<int>();
            List<int> cmoves = new List<int>();
            // The first result entry is always the start slot, with bar chips keeping 26 or 27, so
            // a result of length one means the chip cannot move.
            if (currIndex == -1)
            {
                pmoves.Add(26);
            }
            else if (currIndex == 24)
            {
                pmoves.Add(27);
            }
            else { pmoves.Add(currIndex); }

            // cmoves holds the positions reached so far, and each step starts from the last of
            // them.
            cmoves.Add(currIndex);
            // Doubles give DoubleCntr equal steps; two dice are tried larger first here and
            // smaller first in the second pass; a single remaining die is used as is.
            if (game.IsDouble)
            {
                for (int i = 0; i < game.DoubleCntr; i++)
                {
                    moves.Add(game.DoubleDice);
                }
            }
            else if (game.Dices.Count == 2)
            {
                moves = new List<int>(new int[] { game.Dices.Max(), game.Dices.Min() });
            }
            else
            {
                moves = new List<int>(game.Dices);
            }


            bool canThrow = false;
            int index = 0;
            // First pass, larger die first: player 0 from point 0 with dice 5 and 2 reaches 5 and
            // then 7, stored in MaxMin[0] and MaxMin[1].
            for (int j = 0; j < moves.Count; j++)
            {

                int movPos = 0;
                if (game.Player == 0) { movPos = cmoves[j] + moves[j]; }
                else { movPos = cmoves[j] - moves[j]; }
                int throwPos = -1;
                // A step is off the board when player 0 passes 23 or player 1 goes below 0; it
                // counts only as bearing off, and only once all 15 chips are in home or already
                // off.
                bool offBoard = !(game.Player == 0 && movPos <= 23 || game.Player == 1 && (cmoves[j] > 0 && movPos > 0 || cmoves[j] < 23 && !(movPos < 0)));
                canThrow = false;
                if (offBoard)
                {
                    if (CountInHomeFull(game.Player) == 15)
                    {
                        canThrow = CanThrow(chip, cmoves[j], chip.Player, moves[j], out throwPos);
                    }
                }

                if (game.Player == 1)
                {
                    // Player 1 positions are wrapped modulo 24 unless the step bears off.
                    movPos = (canThrow) ? movPos : LoopBoard(movPos);
                }

                // A bear-off target from CanThrow, 24 + player, replaces the raw position.
                movPos = (throwPos > -1) ? throwPos : movPos;
                if (offBoard && !canThrow)
                    break;
                // A blocked step ends the walk, because every later step starts from this point.
                bool cm = CanMove(chip, movPos);
                if (cm)
                {
                    cmoves.Add(movPos);
                    pmoves.Add(movPos);
                    if (!game.IsDouble)
                    {
                        usedMoves.MaxMin[index] = movPos;
                        index++;
                    }
                }
                else break;
                // Bearing off ends the chip's walk.
                if (movPos == throwPos && canThrow)
                    break;
                // A chip entering from a bar that holds more than one chip takes only its first
                // step.
                if (chip.Pos == (26 + game.Player) && game.Board.units[chip.Pos].Chips > 1)
                    break;
            }
            index = 0;
            // Second pass, smaller die first, only for two different dice; in the example it
            // reaches 2 and then 7, stored in MinMax.
            if (game.IsDouble == false && moves.Count == 2)
            {
                moves = new List<int>(new int[] { game.Dices.Min(), game.Dices.Max() });
                for (int k = 0; k < moves.Count; k++)
                {
                    int movPos = 0;
                    // k * (cmoves.Count - 1) picks the start for k = 0 and, for k = 1, the last
                    // entry, which is the point the smaller die has just reached.
                    if (game.Player == 0) { movPos = cmoves[k * (cmoves.Count - 1)] + moves[k]; }
                    else { movPos = cmoves[k * (cmoves.Count - 1)] - moves[k]; }
                    int throwPos = -1;
                    bool offBoard = !(game.Player == 0 && movPos <= 23 || game.Player == 1 && (cmoves[k * (cmoves.Count - 1)] > 0 && movPos > 0 || cmoves[k * (cmoves.Count - 1)] < 23 && !(movPos < 0)));
                    canThrow = false;
                    if (offBoard)
                    {
                        if (CountInHomeFull(game.Player) == 15)
                        {
                            canThrow = CanThrow(chip, cmoves[k * (cmoves.Count - 1)], chip.Player, moves[k], out throwPos);
                        }
                    }

                    if (game.Player == 1)
                    {
                        movPos = (canThrow) ? movPos : LoopBoard(movPos);
                    }
                    movPos = (throwPos > -1) ? throwPos : movPos;
                    if (offBoard && !canThrow)
                        break;
                    bool cm = CanMove(chip, movPos);
                    if (cm)
                    {
                        cmoves.Add(movPos);
                        pmoves.Add(movPos);
                        usedMoves.MinMax[index] = movPos;
                        index++;

                    }
                    else break;
                    if (movPos == throwPos && canThrow)
                        break;
                    if (chip.Pos == (26 + game.Player) && game.Board.units[chip.Pos].Chips > 1)
                        break;
                }

            }

            // Distinct drops the shared end point, so in the example [0, 5, 7, 2, 7] becomes [0,
            // 5, 7, 2].
            return pmoves.Distinct().ToArray();
        }
        //Method returns list of chips positions ready to move
        public List<int> GetPlayerChipsPositions(int pl)
        {
            List<int> res = new List<int>();
            // While the current player has chips on its bar, only the bar slot pl + 26 is
            // returned, so no board chip can move before they enter; otherwise every point 0..23
            // owned by pl is returned.
            if (game.Board.units[26 + game.Player].Player == game.Player && game.Board.units[26 + game.Player].Chips > 0)
            {
                res.Add(pl + 26);
            }
            else
            {
                for (int i = 0; i < 24; i++)
                {
                    if (game.Board.units[i].Player == pl)
                    {
                        res.Add(i);
                    }
                }
            }
            return res;
        }
        //Method simulates a chip move, collects the moves available to the current player's chips afterwards and undoes the move
        private List<PosMoves> GetMovesAvailableAfterChipMoved(ChipModel chip, int newPos)
        {
            int oldPos = chip.Pos;
            // Point 12 * player, 0 or 12, is left out of the look-ahead when the simulated chip
            // came from it.
            bool chipFrom12 = (oldPos == 12 * game.Player);
            // The move is applied to the real board and taken back by UndoMoveCheck before
            // returning.
            MoveChipCheck(chip, newPos, false);
            List<PosMoves> MovesAvailableAfterChipMoved = new List<PosMoves>();
            List<int> poses = GetPlayerChipsPositions(game.Player);
            foreach (int pos in poses)
            {
                if (!chipFrom12 || pos != 12 * game.Player)
                {
                    PosMoves pm = new PosMoves();
                    // Peek takes the top chip of each point, the only one CanMove lets move.
                    ChipModel checkChip = game.Board.units[pos].Peek();
                    GetPossibleMovesForChip(checkChip, ref pm);
                    MovesAvailableAfterChipMoved.Add(pm);
                }
            }
            UndoMoveCheck();
            return MovesAvailableAfterChipMoved;
        }
        public List<int> GenerateAllAvailableMoves(List<int> playersChips)
        {
            var singleMoves = new List<int>();
            allMoves = new List<PosMoves>();
            foreach (var cCh in playersChips)
            {
                PosMoves pm = new PosMoves();
                ChipModel chip = game.Board.units[cCh].Peek();
                int[] availableMoves = GetPossibleMovesForChip(chip, ref pm);
                // Only the start slot came back, so the chip cannot move; its position is
                // collected and removed from the returned list.
                if (availableMoves.Length == 1)
                {
                    singleMoves.Add(availableMoves[0]);
                    continue;
                }
                allMoves.Add(pm);
                // For each order the chip can begin with, the first step is applied, every chip's
                // options afterwards are added to allMoves, and the step is undone.
                if (pm.CanMax)
                {
                    MoveChipCheck(chip, pm.MaxMin[0], false);
                    List<int> poses = GetPlayerChipsPositions(game.Player);
                    foreach (int pos in poses)
                    {
                        PosMoves pm1 = new PosMoves();
                        ChipModel checkChip = game.Board.units[pos].Peek();
                        GetPossibleMovesForChip(checkChip, ref pm1);
                        allMoves.Add(pm1);
                    }
                    UndoMoveCheck();
                }
                if (pm.CanMin)
                {
                    MoveChipCheck(chip, pm.MinMax[0], false);
                    List<int> poses = GetPlayerChipsPositions(game.Player);
                    foreach (int pos in poses)
                    {
                        PosMoves pm1 = new PosMoves();
                        ChipModel checkChip = game.Board.units[pos].Peek();
                        GetPossibleMovesForChip(checkChip, ref pm1);
                        allMoves.Add(pm1);
                    }
                    UndoMoveCheck();
                }
            }
            return playersChips.Except(singleMoves).ToList();
        }
        public int[] GetAvailableMoves(ChipModel chip, List<int> playersActiveChips)
        {
            var pm = new PosMoves();
            maxMoveDisallowed.Clear();
            int[] availableMoves = GetPossibleMovesForChip(chip, ref pm);          
            // These record whether any chip anywhere can start with the larger or the smaller die,
            // based on allMoves.
            bool canChipMax = allMoves.Any(kvp => kvp.CanMax);
            bool canChipMin = allMoves.Any(kvp => kvp.CanMin);
            bool canMin = false;
            bool canMax = false;
            // After this chip plays its smaller die first, canMax records whether any chip can
            // still begin with the larger die; it is only set when some chip could begin that way
            // at all.
            if (pm.CanMin)
            {
                var newMoves = GetMovesAvailableAfterChipMoved(chip, pm.MinMax[0]);

                var canCMax = newMoves.Any(kvp => kvp.CanMax);
                if (canChipMax)
                {
                    canMax = canCMax;
                }
            }
            if (pm.CanMax)
            {
                var newMoves = GetMovesAvailableAfterChipMoved(chip, pm.MaxMin[0]);

                var canCMin = newMoves.Any(kvp => kvp.CanMin);
                if (canChipMin)
                {
                    canMin = canCMin;
                }
            }
            List<int> result = new List<int>(availableMoves);
            // When some chip can start with the smaller die but this chip's larger step leaves no
            // chip able to do so, or this chip cannot take it, the MaxMin points are dropped and
            // MaxMin[0] is marked disallowed; the next block is the mirror case.
            if (canChipMin && !canMin)
            {
                result = result.Except(pm.MaxMin).ToList();
                maxMoveDisallowed.Add(pm.MaxMin[0]);
            }
            if (canChipMax && !canMax)
            {
                result = result.Except(pm.MinMax).ToList();
                maxMoveDisallowed.Add(pm.MinMax[0]);
            }
            // With a single active chip, its first step is put back: the larger-die step if
            // playable, else the smaller one.
            if (playersActiveChips.Count == 1 && pm.CanMax)
            {
                result.Add(pm.MaxMin[0]);
                maxMoveDisallowed.Remove(pm.MaxMin[0]);
            }
            else if (playersActiveChips.Count == 1 && pm.CanMin)
            {
                result.Add(pm.MinMax[0]);
                maxMoveDisallowed.Remove(pm.MinMax[0]);
            }
            return result.ToArray();
        }
        public bool CheckPossibleMoves(int[] units)
        {
            // The result becomes true once any listed point's top chip has a destination beyond
            // its own slot; moveExists never changes.
            bool moveExists = true;
            bool result = false;
            for (int i = 0; i < units.Length; i++)
            {
                ChipModel chip = game.Board.units[units[i]].Peek();
                if (GetPossibleMovesForChip(chip).Length > 1)
                {
                    result |= moveExists;
                }
            }
            return result;
        }
        /// <summary>
        /// 3 if the loser bore off none and still has a chip on its bar or in its start quarter, 2
        /// if it bore off none, otherwise 1.
        /// </summary>
        public int GetScoreWin(int pl)
        {
            int score = 0;
            // For pl 0 the loser is player 1, so the score is 3 when slot 25 is empty and player 1
            // still has chips on bar 27 or on points 18..23.
            if (game.Board.units[24 + OppositePlayer(pl)].Count == 0 && (game.Board.units[26 + OppositePlayer(pl)].Count > 0 || CountInStartLoc(OppositePlayer(pl)) > 0))
                score = 3;
            else if (game.Board.units[24 + OppositePlayer(pl)].Count == 0)
                score = 2;
            else
                score = 1;

            return score;
        }
        public List<int> SplitMove(ChipModel movChip, int newPos, int move)
        {

            // For two dice, or one die left with no double steps, a computer move ending at slot
            // 25 whose length is a die or the dice sum plus one is shortened by one.
            if (game.Dices.Count == 2 || (game.Dices.Count == 1 && game.DoubleCntr == 0))
            {
                if (game.Player == game.Computer && newPos == 25)
                {
                    if (move == (Dice.D1 + Dice.D2 + 1) || move == (Dice.D1 + 1) || move == (Dice.D2 + 1))
                    {
                        move = move - 1;
                    }
                }
            }
            else if (game.Player == game.Computer)
            {
                // For doubles the same one-point cut applies when the length is one more than a
                // multiple of DoubleDice, or when a double of 1 ends at 25.
                if (game.IsDouble && move % game.DoubleDice == 1 || game.DoubleDice == 1 && newPos == 25)
                {
                    move = move - 1;
                }
            }
            // The returned path starts at the chip's slot and ends at newPos, or at 25 when a
            // computer double bears off; stops in between are added only for moves longer than the
            // larger die.
            List<int> tempmoves = new List<int>();
            tempmoves.Add(movChip.Pos);
            List<int> canPlaceMoves = new List<int>();
            List<int> canHitMoves = new List<int>();
            bool throwChip = false;
            if (move > game.Dices.Max())
            {

                if (!game.IsDouble)
                {
                    // Non-double: the stop comes after the smaller or the larger die; a stop that
                    // hits is preferred, otherwise the first placeable one is used unless FastMove
                    // is on.
                    var addMove = PlayerOnePass(game.Player, tempmoves[0], game.Dices.Min());
                    var addMove1 = PlayerOnePass(game.Player, tempmoves[0], game.Dices.Max());
                    if (CanPlace(movChip, addMove))
                    {
                        canPlaceMoves.Add(addMove);
                    }
                    if (IsHitting(movChip, addMove))
                    {
                        canHitMoves.Add(addMove);
                    }
                    /////
                    if (CanPlace(movChip, addMove1))
                    {
                        canPlaceMoves.Add(addMove1);
                    }
                    if (IsHitting(movChip, addMove1))
                    {
                        canHitMoves.Add(addMove1);
                    }

                    if (canHitMoves.Count > 0)
                    {
                        tempmoves.Add(canHitMoves[0]);
                    }
                    else if (!StaticHelpers.FastMove)
                    {
                        tempmoves.Add(canPlaceMoves[0]);
                    }

                }
                else
                {
                    int canThrPos;
                    bool canThrowChip = this.CanThrow(movChip, movChip.Pos, game.Player, move, out canThrPos);
                    if (game.Player == game.Computer)
                    {
                        if (canThrowChip)
                        {
                            newPos = 12;
                            throwChip = true;
                        }
                    }
                    // Doubles step DoubleDice at a time; a step past newPos is clamped to it when
                    // bearing off, and reaching newPos or a negative point ends the loop. A
                    // non-computer chip at 0 with double 3 and move 9 gives [0, 3, 6, 9].
                    List<int> steps = new List<int>(tempmoves);
                    for (int i = 0; i < game.DoubleCntr; i++)
                    {
                        int movePoint = PlayerOnePass(game.Player, steps[i], game.DoubleDice);

                        movePoint = (canThrowChip && movePoint > newPos) ? newPos : movePoint;

                        if (movePoint < 0)
                            break;
                        if (movePoint != newPos)
                        {
                            steps.Add(movePoint);
                            if (!StaticHelpers.FastMove || IsHitting(movChip, movePoint))
                            {
                                tempmoves.Add(movePoint);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }

            }

            tempmoves.Add((throwChip) ? 25 : newPos);

            return tempmoves;
        }

        public int PlayerOnePass(int pl, int pos, int dice)
        {
            // Bar slots become the entry points -1 and 24 first; the computer's chips then move
            // down and the others move up, so slot 27 with a 3 gives 21 for the computer.
            if (pos == 26)
                pos = -1;
            else if (pos == 27)
                pos = 24;
            if (pl == game.Computer)
                return pos - dice;
            else
                return pos + dice;
        }
        public int GetScoreLose(int pl)
        {
            int score = 0;
            if (game.Board.units[24 + pl].Count == 0 && (game.Board.units[26 + pl].Count > 0 || CountInStartLoc(pl) > 0))
                score = 3;
            else if (game.Board.units[24 + pl].Count == 0)
                score = 2;
            else
                score = 1;

            return score;
        }
        private int CountInStartLoc(int pl)
        {
            // Player 0's first quarter is points 0..5 and player 1's is 18..23.
            int count = 0;
            int a, b;

            if (pl == 0)
            {
                a = 0; b = 5;
            }
            else
            {
                a = 18; b = 23;
            }

            for (int i = a; i <= b; i++)
            {
                Unit unit = game.Board.units[i];
                if (unit.Player == pl)
                    count += unit.Chips;
            }
            return count;
        }

        public bool IsItBlock(int oldPos, int newPos, int pl)
        {
            // Always false, whatever the positions.
            return false;
        }
        ///<param name = "chip">  chip </param>
        ///<param name = "pos"> position of dice chip</param>
        ///<param name = "pl"> player</param>
        ///<param name = "move">current move</param>
        public bool CanThrow(ChipModel chip, int pos, int pl, int move, out int throwMove)
        {
            throwMove = -1;
            // Bearing off needs all 15 chips in home or already off.
            if (CountInHomeFull(pl) < 15)
            {
                return false;
            }

            bool throwF = true;
            // Player 1 runs from 23 down to 0, so its points are counted from its own side.
            int p = pl == 0 ? pos : 23 - pos;
            // Checks up to five points behind the chip, stopping before relative point 0. Any own
            // chip there forbids an overshooting throw, except on the chip's own point when that
            // point holds only this chip.
            for (int i = 1; i <= 5; i++)
            {
                int back = pl == 0 ? p - i : 23 - (p - i);
                if ((p - i) > 0 && game.Board.units[back].Player == pl)
                {
                    if (back != chip.Pos || game.Board.units[chip.Pos].Count > 1)
                    {
                        throwF = false;
                        break;
                    }
                }
            }
            // Both sides aim at their own slot 24 + pl.
            throwMove = (p + move + pl);
            if (throwF && throwMove > (24 + pl))
                throwMove = (24 + pl);
            if (throwMove == (24 + pl))
                return true;
            return false;
        }
        /// <summary>
        /// //Method checks if chip can move(by returning Chip from pos,
        /// Pos can be put/hit pos)/
        /// </summary>
        private bool CanMove(ChipModel chip, int pos)
        {
            if (chip.Equals(null))
                return false;
            if (pos == chip.Pos)
                return false;
            if (!CanPlace(chip, pos) && !IsHitting(chip, pos))
                return false;
            // Player 0 may reach slot 24 but nothing above it.
            if (game.Player == 0 && pos > 24)
                return false;

            // Only the top chip of its current unit may move.
            if (chip.Pos > -1)
            {
                Unit oldLoc = game.Board.units[chip.Pos];
                if (oldLoc.Count > 0 && !oldLoc.Peek().Equals(chip))
                {
                    return false;
                }
            }

            return true;
        }
        public bool MoveChipCheck(ChipModel chip, int pos, bool isUndo = false)
        {
            if (!CanMove(chip, pos) && !isUndo)
            {
                return false;
            }

            bool isHit = IsHitting(chip, pos);
            //цепляем фишку с клетки и добавляем в конечную
            game.Board.units[chip.Pos].Pop();

            // A lone opposing chip on the target goes to its own bar at 26 + player; its Move
            // keeps its old point so UndoMoveCheck can return it.
            Move hitMove = null;
            if (isHit)
            {
                ChipModel hitChip = game.Board.units[pos].Pop();
                int bInd = 26 + hitChip.Player;
                game.Board.units[bInd].Push(hitChip);
                hitMove = new Move(hitChip, hitChip.Pos, bInd, null);
                hitChip.Pos = bInd;
            }

            game.Board.units[pos].Push(chip);

            // Undo steps are not recorded, and the record is made before chip.Pos changes so it
            // keeps the old position.
            if (!isUndo)
            {
                checkMovesStack.Push(new Move(chip, chip.Pos, pos, hitMove));
            }

            //ставим позицию фиче
            chip.Pos = pos;

            return true;
        }

        /// <summary>
        /// исторические данные из MoveChip...
        /// </summary>
        public void UndoMoveCheck()
        {
            // With nothing to undo, the board is left as is.
            if (checkMovesStack.Count == 0)
            {
                return;
            }

            Move move = checkMovesStack.Pop();
            // The mover goes back first. If the hit chip were restored while the mover still stood
            // alone on that point, the restore would count as a hit and send the mover to its bar.
            MoveChipCheck(move.Chip, move.OldPos, true);
            if (move.HitMove != null)
            {
                MoveChipCheck(move.HitMove.Chip, move.HitMove.OldPos, true);
            }
        }
        /// <summary>
        /// /Method checks if chip can be put of that pos
        /// </summary>
        /// <returns></returns>
        public bool CanPlace(ChipModel chip, int pos)
        {
            // Player -1 marks an empty unit.
            int occ = game.Board.units[pos].Player;
            return (occ == -1 || occ == chip.Player);
        }
        /// <summary>
        /// Method checks if it can Hit chip in pos
        /// </summary>
        public bool IsHitting(ChipModel chip, int pos)
        {
            int occ = game.Board.units[pos].Player;
            // Only a lone opposing chip can be hit; with two or more, neither CanPlace nor
            // IsHitting holds, so CanMove refuses the point.
            return (occ == OppositePlayer(chip.Player) && game.Board.units[pos].Chips == 1);
        }
        /// <summary>
        /// method counts player chips in player dom plus chips out of field

        /// </summary>
        public int CountInHomeFull(int pl)
        {
            // Home is points 18..23 for player 0 and 0..5 for player 1; adding chips already off
            // in slot 24 + pl means 15 signals every chip is home or off.
            int count = 0;
            int a, b;

            if (pl == 0)
            {
                a = 18; b = 23;
            }
            else
            {
                a = 0; b = 5;
            }

            for (int i = a; i <= b; i++)
            {
                Unit unit = game.Board.units[i];
                if (unit.Player == pl)
                    count += unit.Chips;
            }
            count += game.Board.units[24 + pl].Chips;
            return count;
        }
        /// <summary>
        /// method counts player chips in player dom not counting chips out of field
        /// </summary>
        public int CountInHome(int pl)
        {
            int count = 0;
            int a, b;

            if (pl == 0)
            {
                a = 18; b = 23;
            }
            else
            {
                a = 0; b = 5;
            }

            for (int i = a; i <= b; i++)
            {
                Unit unit = game.Board.units[i];
                if (unit.Player == pl)
                    count += unit.Chips;
            }
            return count;
        }
        /// <summary>
        /// Any value other than 0 maps to 0.
        /// </summary>
        public int OppositePlayer(int p)
        {
            int opp;
            if (p == 0)
            {
                opp = 1;
            }
            else
            {
                opp = 0;
            }
            return opp;
        }

        /// <summary>
        /// Method swaps moves items in moves list (used for bot move)
        /// </summary>
        public List<int> SwapMoves(List<int> moves)
        {
            // Needs at least two entries; only the first two are kept, swapped.
            return new List<int>() { moves[1], moves[0] };
        }

        public int OpponentLoop(int pl, int i)
        {
            // Bar slots 26 and 27 are exchanged; player 1 points are mirrored, so 3 becomes 20,
            // and player 0 points stay unchanged.
            if (i == 26)
            {
                return 27;
            }
            if (i == 27)
            {
                return 26;
            }
            if (pl == 1)
            {
                return 23 - i;
            }
            return i;
        }
        /// <summary>
        /// Loops 24 point board inot 1(for counting pips)
        /// </summary>
        public int LoopBoard(int num)
        {
            // The C# remainder keeps the sign: 25 gives 1, but -1 stays -1.
            return num % 24;
        }
        /// <summary>
        /// Method loops moev one player on board, making next player recalculate move in opponents way
        /// </summary>
        /// <param name="n">position of chip to be looped</param>
        /// <returns>Position of chip looped</returns>
        public int Loop(int n)
        {
            // Shifts a point by half the board: 5 gives 17 and 15 gives 3.
            if (n < 12)
            {
                return n + 12;
            }
            return n - 12;
        }
    }

}
