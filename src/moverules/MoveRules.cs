/*
 * Decides legal moves for a two-player, 24-point race game with 15 chips per side. Player 0 starts
 * on point 0, runs up to 23 and has its home on 18-23. Player 1 starts on point 12, wraps from 23
 * to 0 and has its home on 6-11. Slots 24 and 25 hold the chips each player has borne off.
 * GetPossibleMovesForChip walks the dice for one chip, GenerateAllAvailableMoves fills allMoves
 * for every chip, and GetAvailableMoves reads allMoves to drop targets that would waste a die.
 * Several methods try moves on the shared game.Board through MoveChipCheck and then move the chip
 * back, so those calls must run in pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace moverules
{
    public class MoveRules : IMoveRules, INardiMoveRules 
    {
        /// <summary>
        /// Every query reads game.Board, and MoveChipCheck writes it, so the simulations in this
        /// class briefly change the same board that the game uses.
        /// </summary>
        INardiGame game;

        //hashset used to store the blocking chips
        HashSet<int> maxMoveDisallowed = new HashSet<int>();

        //used to count the possible moves
        List<PosMoves> allMoves = new List<PosMoves>();

        public MoveRules(INardiGame game)
        {
            // A null game is rejected here, so no other member checks game for null.
            if (game == null)
            {
                throw new NullReferenceException();
            }

            this.game = game;
        }

        //hashset containing all the blocking chips - Max gets banned if at home
        public HashSet<int> MaxMoveDisallowed
        {
            // Returns the live set, not a copy; each GetAvailableMoves call clears it and refills
            // it.
            get
            {
                return maxMoveDisallowed;
            }
        }

        /// <summary>
        /// Same search as the ref overload, but the max-first and min-first records in the PosMoves
        /// are thrown away.
        /// </summary>
        public int[] GetPossibleMovesForChip(ChipModel chip)
        {
            PosMoves posesPossibleMoves = new PosMoves();
            return GetPossibleMovesForChip(chip, ref posesPossibleMoves);
        }

        /// <summary>
        /// Sums the distance each chip still has to run, measured in the player's own numbering
        /// from OpponentLoop.
        /// </summary>
        public int GetPlayerPipsCount(int player)
        {
            Unit[] units = game.Board.units;
            int pips = 0;

            for (int i = 0; i < 24; i++)
            {
                if (units[i].Player == player)
                {
                    // Example: a player 1 chip on its start point 12 maps to 0 and counts 24 pips;
                    // a player 0 chip on 23 counts 1.
                    pips += (24 - OpponentLoop(player, i)) * units[i].Chips;
                }
            }

            return pips;
        }

        public int[] GetPipsCount()
        {
            // Index 0 holds player 0's count and index 1 holds player 1's.
            return new int[] { GetPlayerPipsCount(0), GetPlayerPipsCount(1) };
        }

        /// <summary>
        /// Returns every point this chip can reach, with its own position at index 0, so a result
        /// of length 1 means it cannot move. For two unequal dice it plays big-then-small into
        /// usedMoves.MaxMin and small-then-big into usedMoves.MinMax. The chip never actually
        /// moves, and the board is left unchanged.
        /// </summary>
        public int[] GetPossibleMovesForChip(ChipModel chip, ref PosMoves usedMoves)
        {
            int oldPos = chip.Pos;
            List<int> moves = new List<int>();
            List<int> allPossibleMoves = new List<int>();
            List<int> posesForTest = new List<int>();
            allPossibleMoves.Add(oldPos);
            posesForTest.Add(oldPos);

            // A double gives DoubleCntr equal steps. Two dice go largest first. With one die left,
            // only that die is used.
            if (game.IsDouble)
            {
                for (int i = 0; i < game.DoubleCntr; i++)
                {
						moves.Add(game.DoubleDice);
                }
            }
            else
            {
                if (game.Dices.Count == 2)
                {
                    moves = new List<int>(new int[] { game.Dices.Max(), game.Dices.Min() });
                }
                else
                {
                    moves = new List<int>(game.Dices);
                }
            }
            bool throwChip = false;
            int usedMovesCount = 0;

            // Each step starts where the previous one ended, so step i uses the die sum up to i.
            // The walk stops at the first step that cannot be made.
            for (int i = 0; i < moves.Count; i++)
            {
                // posesForTest[i] is the end of step i-1, because a point is appended only when a
                // step succeeds; otherwise the loop breaks.
                int newPos = posesForTest[i] + moves[i];
                int throwMove = -1;
                // offBoard marks a step that would leave the track: past 23 for player 0, or for
                // player 1 a step that reaches or passes 12 from below, or any step starting at 12
                // or higher. Such a step only counts if CanThrow allows bearing off.
                bool offBoard = !(game.Player == 0 && newPos <= 23 || 
				                game.Player == 1 && ((posesForTest[i] < 12 && newPos < 12) || 
				                                     (posesForTest[i] > 11)));
                throwChip = false;
                
                if (offBoard)
                {
                    //Is it possible to move the chip home ?
                    throwChip = CanThrow(chip, posesForTest[i], chip.Player, moves[i], out throwMove);
                }
                // Player 1 wraps from 23 to 0 with the modulo, unless the chip is being borne off.
                if (game.Player == 1)
                {
                    newPos = throwChip ? newPos : LoopBoard(newPos);
                }
                // A bear-off replaces the target with the off slot, 24 or 25.
                newPos = throwMove > -1 ? throwMove : newPos;

                // A step off the track that bearing off does not allow ends the sequence; later
                // dice cannot be tried from here.
                if (offBoard && !throwChip)
                {
                    break;
                }

                // CanMove compares against chip.Pos, which is still the starting point, because
                // the chip is not moved between steps.
                bool isMade = CanMove(chip, newPos);

                if (isMade)
                {
                    // The point is kept as the start of the next step even when IsItBlock rejects
                    // it as a target, so the chip may pass through a blocking point.
                    posesForTest.Add(newPos);
                    if (!IsItBlock(oldPos, newPos, game.Player))
                    {
                        allPossibleMoves.Add(newPos);

                        // Doubles leave MaxMin unrecorded, since every order of equal dice is the
                        // same.
                        if (!game.IsDouble)
                        {
                            usedMoves.MaxMin[usedMovesCount] = newPos;
                            usedMovesCount++;
                        }
                    }
                }
                else
                {
                    break;
                }
                // After a bear-off the chip is off the board, so no further die can apply to it.
                if (newPos == throwMove && throwChip)
                {
                    break;
                }
            }
            usedMovesCount = 0;

            // Second pass with the small die first, for two unequal dice. Its targets are added to
            // the same result list.
            if (!game.IsDouble && moves.Count == 2)
            {
                moves = new List<int>(new int[] { game.Dices.Min(), game.Dices.Max() });

                for (int i = 0; i < moves.Count; i++)
                {
                    // i*(Count-1) picks index 0 (the start) for the first step and the last
                    // appended point for the second. Example: player 0 on 0 with dice 5 and 3: the
                    // first pass gives 5 and 8, so posesForTest is [0,5,8]. This pass adds 3, then
                    // steps from posesForTest[3]=3 to 8.
                    int newPos = posesForTest[i * (posesForTest.Count - 1)] + moves[i];
                    int throwMove = -1;
                    bool offBoard = !(game.Player == 0 && newPos <= 23 || 
								game.Player == 1 && ((posesForTest[i * (posesForTest.Count - 1)] < 12 && newPos < 12) || 
								                     (posesForTest[i * (posesForTest.Count - 1)] > 11)));
                    throwChip = false;

                    if (offBoard)
                    {
                        throwChip = CanThrow(chip, posesForTest[i * (posesForTest.Count - 1)], chip.Player, moves[i], out throwMove);
                    }
                    if (game.Player == 1)
                    {
                        newPos = throwChip ? newPos : LoopBoard(newPos);
                    }
                    newPos = throwMove > -1 ? throwMove : newPos;

                    if (offBoard && !throwChip)
                    {
                        break;
                    }

                    bool isMade = CanMove(chip, newPos);

                    if (isMade)
                    {
                        posesForTest.Add(newPos);

                        if (!IsItBlock(oldPos, newPos, game.Player))
                        {
                            allPossibleMoves.Add(newPos);
                            usedMoves.MinMax[usedMovesCount] = newPos;
                            usedMovesCount++;
                        }
                    }
                    else
                    {
                        break;
                    }
                    if (newPos == throwMove && throwChip)
                    {
                        break;
                    }
                }
            }
            // Distinct merges targets that both orders reach; in the example above the result is
            // [0,5,8,3].
            return allPossibleMoves.Distinct().ToArray();
        }

        /// <summary>
        /// Returns the points holding this player's chips. The start point (0 or 12) is listed only
        /// if no chip has left it yet this turn, or on a first roll of double 3, 4 or 6 while fewer
        /// than two chips have left it.
        /// </summary>
        public List<int> GetPlayerChipsPositions(int pl)
        {
            List<int> usedPoses = new List<int>();
            bool isDoubleAndFirst = game.IsDouble && 
				         ((game.DoubleDice == 3 || game.DoubleDice == 4 || game.DoubleDice == 6) &&
				         game.TakenFromHead < 2);

            if (game.Board.units[pl * 12].Player == pl && game.Board.units[pl * 12].Count > 0)
            {
                if (game.TakenFromHead == 0 || (isDoubleAndFirst && game.FirstRoll))
                {
                    usedPoses.Add(pl * 12);
                }
            }
            // Every other point owned by pl is listed, whatever its count.
            for (int i = 0; i < 24; i++)
            {
                if (i != pl * 12 && game.Board.units[i].Player == pl)
                {
                    usedPoses.Add(i);
                }
            }
            return usedPoses;
        }
        
        /// <summary>
        /// Moves chip to newPos on the real board, collects the PosMoves of every movable chip,
        /// then moves it back. Callers see the board as it was before the call.
        /// </summary>
        List<PosMoves> GetMovesAvailableAfterChipMoved(ChipModel chip, int newPos)
        {
            int oldPos = chip.Pos;
            bool atHead = oldPos == 12 * game.Player;
            MoveChipCheck(chip, newPos);
            List<PosMoves> newPoses = new List<PosMoves>();

            List<int> poses = GetPlayerChipsPositions(game.Player);

            for (int i = 0; i < poses.Count; i++)
            {
                // If the moved chip came from the start point, that point is skipped, because a
                // second chip may not leave it in the same check.
                if (poses[i] != 12 * game.Player || atHead == false)
                {
                    PosMoves moves = new PosMoves();
                    ChipModel movableChip = game.Board.units[poses[i]].Peek();
                    GetPossibleMovesForChip(movableChip, ref moves);
                    newPoses.Add(moves);
                }
            }

            // This restore must pair with the move at the top, or later queries would see the chip
            // left on newPos.
            MoveChipCheck(chip, oldPos);

            return newPoses;
        }

        /// <summary>
        /// Rebuilds allMoves for the current roll. For each chip it records its own PosMoves. For
        /// each ordering it can start, it also records every chip's PosMoves after that first step.
        /// GetAvailableMoves relies on this list, so it must run first for the same roll and board.
        /// </summary>
        public List<int> GenerateAllAvailableMoves(List<int> playersChips)
        {
            allMoves = new List<PosMoves>();
            List<int> fullyBlocked = new List<int>();
            foreach (int p in playersChips)
            {
                PosMoves moves = new PosMoves();
                ChipModel movableChip = game.Board.units[p].Peek();
                int[] poses = GetPossibleMovesForChip(movableChip, ref moves);

                //if chip is blocked, skip it and continue with the rest of the chips
                if (poses.Length == 1)
                {
                    // poses[0] is the chip's own position, so the blocked list uses the same point
                    // values as playersChips.
                    fullyBlocked.Add(poses [0]);
                    continue;
                }

                allMoves.Add(moves);

                // The first step is tried on the board and then undone, so each follow-up PosMoves
                // reflects the position after that die.
                if (moves.CanMax)
                {
                    int p1 = movableChip.Pos;

                    MoveChipCheck(movableChip, moves.MaxMin[0]);
                    List<int> l2 = GetPlayerChipsPositions(game.Player);
                    foreach (int p2 in l2)
                    {
                        PosMoves moves2 = new PosMoves();
                        ChipModel movableChip2 = game.Board.units[p2].Peek();
                        GetPossibleMovesForChip(movableChip2, ref moves2);
                        allMoves.Add(moves2);
                    }
                    MoveChipCheck(movableChip, p1);
                }

                if (moves.CanMin)
                {
                    int p1 = movableChip.Pos;
                    MoveChipCheck(movableChip, moves.MinMax[0]);
                    List<int> l2 = GetPlayerChipsPositions(game.Player);
                    foreach (int p2 in l2)
                    {
                        PosMoves moves2 = new PosMoves();
                        ChipModel movableChip2 = game.Board.units[p2].Peek();
                        GetPossibleMovesForChip(movableChip2, ref moves2);
                        allMoves.Add(moves2);
                    }
                    MoveChipCheck(movableChip, p1);
                }
            }
            // Returns the input points minus those whose chips have no move at all.
            return playersChips.Except(fullyBlocked).ToList();
        }

        /// <summary>
        /// Filters one chip's targets so the player cannot play one die when doing so would make
        /// the other die unplayable when some other line uses both. The removed first-step targets
        /// go into maxMoveDisallowed. Needs allMoves from GenerateAllAvailableMoves for this roll.
        /// </summary>
        public int[] GetAvailableMoves(ChipModel chip, List<int> playersActiveChips)
        {
            PosMoves moves = new PosMoves();
            maxMoveDisallowed.Clear();

            int[] poses = GetPossibleMovesForChip(chip, ref moves);

            // These flags ask whether any chip, on any simulated line, can start with the big die
            // or with the small die.
            bool canChipMax = allMoves.Any((PosMoves kvp) => kvp.CanMax);
            bool canChipMin = allMoves.Any((PosMoves kvp) => kvp.CanMin);

            bool canMin = false;
            bool canMax = false;

            //if chip can move Min, check if there are possible moves after that
            //if yes, Max should not be disallowed
            if (moves.CanMin)
            {
                // Plays this chip's small-die step, then asks whether any chip can still play the
                // big die afterwards.
                var newMoves = GetMovesAvailableAfterChipMoved(chip, moves.MinMax[0]);

                bool canCMax = newMoves.Any((PosMoves kvp) => kvp.CanMax);

                if (canChipMax)
                {
                    canMax = canCMax;
                }
            }

            //if chip can move Max, check if there are possible moves after that
            //if yes, Min should not be disallowed
            if (moves.CanMax)
            {
                // Mirror check: after this chip's big-die step, can any chip still play the small
                // die?
                var newMoves = GetMovesAvailableAfterChipMoved(chip, moves.MaxMin[0]);

                bool canCMin = newMoves.Any((PosMoves kvp) => kvp.CanMin);

                if (canChipMin)
                {
                    canMin = canCMin;
                }
            }

            List<int> finalMoves = new List<int>(poses);

            // The small die is playable somewhere, but not after this chip's big step, so its
            // whole big-first sequence (MaxMin) is removed.
            if (canChipMin && !canMin)
            {
                finalMoves = finalMoves.Except(moves.MaxMin).ToList();
                maxMoveDisallowed.Add(moves.MaxMin[0]);
            }

            // Likewise, the small-first sequence (MinMax) goes when the big die could be played
            // somewhere but not after this chip's small step.
            if (canChipMax && !canMax)
            {
                finalMoves = finalMoves.Except(moves.MinMax).ToList();
                maxMoveDisallowed.Add(moves.MinMax[0]);
            }

            // With only one movable chip there is no other chip to use the second die, so its
            // first big-die target (or, failing that, small-die target) is given back.
            if (playersActiveChips.Count == 1 && moves.CanMax)
            {
                finalMoves.Add(moves.MaxMin[0]);
                maxMoveDisallowed.Remove(moves.MaxMin[0]);
            }
            else if (playersActiveChips.Count == 1 && moves.CanMin)
            {
                finalMoves.Add(moves.MinMax[0]);
                maxMoveDisallowed.Remove(moves.MinMax[0]);
            }

            return finalMoves.ToArray();
        }

        /// <summary>
        /// True when at least one chip on the listed points has a target other than its own point.
        /// </summary>
        public bool CheckPossibleMoves(int[] units)
        {
            bool moveExists = true;
            bool movePossible = false;

            for (int i = 0; i < units.Length; i++)
            {
                ChipModel chip = game.Board.units[units[i]].Peek();

                if (GetPossibleMovesForChip(chip).Length > 1)
                {
                    movePossible |= moveExists;
                }
            }
            return movePossible;
        }
        
        /// <summary>
        /// Scores 2 when the opponent has borne off no chips (slot 24 + opponent empty), else 1.
        /// </summary>
        public int GetScoreWin(int pl)
        {
            int score = 0;
            if (game.Board.units[24 + OppositePlayer(pl)].Count == 0)
            {
                score = 2;
            }
            else
            {
                score = 1;
            }
            return score;
        }

        /// <summary>
        /// Returns the path for a move: the chip's start, any intermediate landing points, then the
        /// final point, with 25 standing for a computer chip borne off. When StaticHelpers.FastMove
        /// is set, no intermediate points are added.
        /// </summary>
        public List<int> SplitMove(ChipModel movChip, int newPos, int move)
        {
            if (game.Dices.Count == 2 || (game.Dices.Count == 1 && game.DoubleCntr == 0))
            {
                if (game.Player == game.Computer && newPos == 25)
                {
                    // For the computer bearing off, a move equal to one die plus 1 or both dice
                    // plus 1 is reduced by one.
                    if (move == Dice.D1 + Dice.D2 + 1 || move == Dice.D1 + 1 || move == Dice.D2 + 1)
                    {
                        move--;
                    }
                }
            }
            else
            {
                if (game.Player == game.Computer)
                {
                    // The second test covers double 1, where move % 1 can never equal 1.
                    if (game.IsDouble && move % game.DoubleDice == 1 || (game.DoubleDice == 1 && newPos == 25))
                    {
                        move--;
                    }
                }
            }
            List<int> c = new List<int>(new int[] { movChip.Pos });
            bool throwChip = false;

            // A move longer than the largest die covers more than one die, so a stop between them
            // is inserted.
            if (move > game.Dices.Max())
            {
                if (!game.IsDouble)
                {
                    // Stops after the small die if that point can hold the chip; otherwise it
                    // stops after the big die.
                    if (CanPlace(movChip, PlayerOneZeroPass(game.Player, c[0] + game.Dices.Min())))
                    {
						if(!StaticHelpers.FastMove)
						{
							c.Add(PlayerOneZeroPass(game.Player, c[0] + game.Dices.Min()));
						}
                    }
					else if(!StaticHelpers.FastMove)
					{
						c.Add(PlayerOneZeroPass(game.Player, c[0] + game.Dices.Max()));
					}
                }
                else
                {
                    int throwMove;
                    bool canThrow = CanThrow(movChip, movChip.Pos, game.Player, move, out throwMove);

                    if (game.Player == game.Computer && canThrow)
                    {
                        // A computer bear-off caps the intermediate points at 12 and ends the path
                        // at 25.
                        newPos = 12;
                        throwChip = true;
                    }

                    // Adds one point per die of the double until the target is reached; the target
                    // itself is added after the loop.
                    for (int i = 0; i < game.DoubleCntr; i++)
                    {
                        int p = PlayerOneZeroPass(game.Player, c[i] + game.DoubleDice);
                        // When bearing off, a step past the target is pulled back to the target,
                        // which ends the loop.
                        p = canThrow && p > newPos ? newPos : p;
                        if (p != newPos && !StaticHelpers.FastMove)
                        {
                            c.Add(p);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            c.Add(throwChip ? 25 : newPos);

            return c;
        }

        /// <summary>
        /// For the computer, points past 23 wrap back by 24 until all 15 chips are home. Example:
        /// 27 becomes 3, but it stays 27 once bearing off is allowed.
        /// </summary>
        public int PlayerOneZeroPass(int pl, int pos)
        {
            return pl == game.Computer && pos > 23 && CountInHomeFull(pl) < 15 ? pos - 24 : pos;
        }

        /// <summary>
        /// Scores 2 when pl has borne off no chips (slot 24 + pl empty), else 1.
        /// </summary>
        public int GetScoreLose(int pl)
        {
            int score = 0;
            if (game.Board.units[24 + pl].Count == 0)
            {
                score = 2;
            }
            else
            {
                score = 1;
            }

            return score;
        }

        /// <summary>
        /// True when landing on newPos would complete a run of six or more pl points with the
        /// opponent's leading chip behind it. GetPossibleMovesForChip then drops the target.
        /// Expects at least one opponent chip on points 0-23, since Max of an empty set throws.
        /// </summary>
        public bool IsItBlock(int oldPos, int newPos, int pl)
        {
            if (newPos > 23)
            {
                return false;
            }

            // A run shorter than six cannot block.
            if (CountLineLen(oldPos, newPos, pl) < 6)
            {
                return false;
            }

            // A point pl already holds adds no new point to a run, so it is never treated as
            // closing a block.
            if (game.Board.units[newPos].Player == pl)
            {
                return false;
            }

            int opposition = 12 * OppositePlayer(pl);
            HashSet<int> s = new HashSet<int>();

            // Skips the two off slots at the end and stores opponent chips in the opponent's own
            // numbering, so s.Max() is its most advanced chip.
            for (int i = 0; i < game.Board.units.Length - 2; i++)
            {
                if (game.Board.units[i].Player == OppositePlayer(pl))
                {
                    s.Add(OpponentLoop(game.Board.units[i].Player, i));
                }
            }
            int newPosLooped = newPos;

            // If newPos and that chip are in the same half, both are compared as board points.
            // Example: pl 0 to 8 with the opponent's leader on point 5 (its 17): 5 < 12 and 8 <
            // 12, so 8 > 5 gives a block.
            if (((newPos > 12) && OpponentLoop(OppositePlayer(pl), s.Max()) > 12) || (newPos < 12 && OpponentLoop(OppositePlayer(pl), s.Max()) < 12))
            {
                opposition = OpponentLoop(OppositePlayer(pl), s.Max());
            }
            else
            {
                opposition = s.Max();

                if (pl == 0)
                {
                    newPosLooped = Loop(newPosLooped);
                }
            }
            return newPosLooped > opposition;
        }
        
        /// <summary>
        /// Counts the run of pl points through newPos: up to five owned points behind it, up to
        /// five ahead, plus newPos itself. oldPos ends a side when its single chip is the one
        /// leaving. Example: player 0 holds 3,4,5,7,8 but not 2 or 9, and moves a chip to 6 from
        /// elsewhere: 3 + 2 + 1 = 6.
        /// </summary>
        private int CountLineLen(int oldPos, int newPos, int pl)
        {
            int len1 = 0;
            int len2 = 0;

            if (pl == 0)
            {
                for (int i = 1; i < 6; i++)
                {
                    if (newPos - i == oldPos && game.Board.units[oldPos].Chips == 1)
                    {
                        break;
                    }

                    // For player 0, the backward count from the lower half wraps from 0 to 23, and
                    // from the upper half it stops at 12.
                    if (((newPos >= 12 && newPos - i >= 12 && game.Board.units[newPos - i].Player == pl) ||
                        (newPos < 12 && newPos - i >= 0 && game.Board.units[newPos - i].Player == pl)) ||
                        (newPos < 12 && newPos - i < 0 && game.Board.units[24 - (i - newPos)].Player == pl))
                    {
                        len2++;
                    }
                    else
                    {
                        break;
                    }
                }

                for (int i = 1; i < 6; i++)
                {
                    if (newPos + i == oldPos && game.Board.units[oldPos].Chips == 1)
                    {
                        break;
                    }

                    // The forward count from the upper half wraps from 23 to 0, and from the lower
                    // half it stops before 12.
                    if ((newPos >= 0 && newPos + i < 12 && game.Board.units[newPos + i].Player == pl) ||
                        (newPos >= 12 && newPos + i <= 23 && game.Board.units[newPos + i].Player == pl) ||
                        (newPos >= 12 && newPos + i > 23 && game.Board.units[newPos + i - 24].Player == pl))
                    {
                        len1++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else if (pl == 1)
            {
                // Player 1 runs are counted on plain indices 0-23, with no wrap.
                for (int i = 1; i < 6; i++)
                {
                    if (newPos - i == oldPos && game.Board.units[oldPos].Chips == 1)
                    {
                        break;
                    }

                    if (newPos - i >= 0 && game.Board.units[newPos - i].Player == pl)
                    {
                        len2++;
                    }
                    else
                    {
                        break;
                    }
                }

                for (int i = 1; i < 6; i++)
                {
                    if (newPos + i == oldPos && game.Board.units[oldPos].Chips == 1)
                    {
                        break;
                    }

                    if (newPos + i <= 23 && game.Board.units[newPos + i].Player == pl)
                    {
                        len1++;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return len2 + len1 + 1;
        }

        /// <summary>
        /// Bearing off is allowed only when the move lands exactly on the off slot 24 + pl. A
        /// larger move also counts if pl has no chip on the five points below pos, not counting
        /// this chip's own point when it is alone there.
        /// </summary>
        public bool CanThrow(ChipModel chip, int pos, int pl, int move, out int throwMove)
        {
            throwMove = -1;

            // All 15 chips must be in the home quarter or already off; until then throwMove stays
            // -1.
            if (CountInHomeFull(pl) < 15)
            {
                return false;
            }
            bool enableThrow = true;

            for (int i = 1; i <= 5; i++)
            {
                if (pos - i > 0)
                {
                    if (game.Board.units[pos - i].Player == pl)
                    {
                        if (pos - i != chip.Pos || game.Board.units[chip.Pos].Count > 1)
                        {
                            enableThrow = false;
                        }
						if(!enableThrow){ break;}
                    }
                }
            }
            // Player 1 gets 13 extra so that its point 11 plus 1 lands on 25. Example: player 0 on
            // 21 with a 5 gives 26, and with no own chips on 16-20 it is clamped to 24, so the
            // method returns true.
            throwMove = pos + pl * 12 + move + pl;

            if (enableThrow && throwMove > 24 + pl)
            {
                throwMove = 24 + pl;
            }
            if (throwMove == 24 + pl)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A chip can move to pos if pos is another point, is empty or its own colour, and the chip
        /// is the top of its current stack. Player 0 may not go past 24.
        /// </summary>
        private bool CanMove(ChipModel chip, int pos)
        {
            if (chip.Equals(null))
            {
                return false;
            }

            if (pos == chip.Pos)
            {
                return false;
            }

            if (!CanPlace(chip, pos))
            {
                return false;
            }

            if (game.Player == 0 && pos > 24)
            {
                return false;
            }

            if (chip.Pos > -1)
            {
                Unit oldLoc = game.Board.units[chip.Pos];

                // Only the top chip of a point may move; chips below it are reported as unable to
                // move.
                if (oldLoc.Count > 0 && !oldLoc.Peek().Equals(chip))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Moves the chip on the real board by popping its current point and pushing onto pos. Any
        /// trial move must be undone by a second call back to the old point.
        /// </summary>
        public bool MoveChipCheck(ChipModel chip, int pos, bool isUndo = false)
        {
            if (!CanMove(chip, pos))
            {
                return false;
            }
            game.Board.units[chip.Pos].Pop();
            game.Board.units[pos].Push(chip);
            chip.Pos = pos;
            return true;
        }

        public void UndoMoveCheck() { }

        /// <summary>
        /// A point can take the chip when its owner is -1 (empty) or the chip's own player.
        /// </summary>
        public bool CanPlace(ChipModel chip, int pos)
        {
            int occ = game.Board.units[pos].Player;
            return occ == -1 || occ == chip.Player;
        }

        /// <summary>
        /// Counts pl chips on the first six points of its route: 0-5 for player 0, 12-17 for player
        /// 1.
        /// </summary>
        private int CountInStartLoc(int pl)
        {
            int cnt = 0;
            int pos1;
            int pos2;

            if (pl == 0)
            {
                pos1 = 0;
                pos2 = 5;
            }
            else
            {
                pos1 = 12;
                pos2 = 17;
            }
            for (int i = pos1; i <= pos2; i++)
            {
                Unit pd = game.Board.units[i];

                if (pd.Player == pl)
                {
                    cnt += pd.Chips;
                }
            }
            return cnt;
        }

        /// <summary>
        /// Counts chips in the home quarter plus those borne off; 15 means bearing off may start.
        /// </summary>
        public int CountInHomeFull(int pl)
        {
            int cnt = 0;
            int pos1;
            int pos2;

            if (pl == 0)
            {
                pos1 = 18;
                pos2 = 23;
            }
            else
            {
                pos1 = 6;
                pos2 = 11;
            }
            for (int i = pos1; i <= pos2; i++)
            {
                Unit pd = game.Board.units[i];

                if (pd.Player == pl)
                {
                    cnt += pd.Chips;
                }
            }
            cnt += game.Board.units[24 + pl].Chips;

            return cnt;
        }

        /// <summary>
        /// Same as CountInHomeFull without the borne-off slot.
        /// </summary>
        public int CountInHome(int pl)
        {
            int cnt = 0;
            int pos1;
            int pos2;

            if (pl == 0)
            {
                pos1 = 18;
                pos2 = 23;
            }
            else
            {
                pos1 = 6;
                pos2 = 11;
            }
            for (int i = pos1; i <= pos2; i++)
            {
                Unit pd = game.Board.units[i];

                if (pd.Player == pl)
                {
                    cnt += pd.Chips;
                }
            }

            return cnt;
        }

        public int OppositePlayer(int p)
        {
            return p == 0 ? 1 : 0;
        }

        /// <summary>
        /// Returns the first two entries reversed; the list must hold at least two.
        /// </summary>
        public List<int> SwapMoves(List<int> moves)
        {
            return new List<int>() { moves[1], moves[0] };
        }

        public int SwapPlayer(int player)
        {
            return player == 0 ? 1 : 0;
        }
        
        /// <summary>
        /// Changes a point to player 1's own numbering and leaves player 0's as it is. Loop undoes
        /// itself, so applying this twice returns the board point.
        /// </summary>
        public int OpponentLoop(int pl, int i)
        {
            return pl == 1 ? Loop(i) : i;
        }

        /// <summary>
        /// Wraps positions past 23 onto the board, e.g. 26 becomes 2.
        /// </summary>
        public int LoopBoard(int num)
        {
            return num % 24;
        }

        /// <summary>
        /// Shifts by half the board, e.g. 3 becomes 15 and 15 becomes 3.
        /// </summary>
        public int Loop(int n)
        {
            return n < 12 ? n + 12 : n - 12;
        }

        public bool IsHitting(ChipModel chip, int pos)
        {
            return false;
        }
    }
}
