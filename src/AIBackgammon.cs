/*
 * Chooses the computer's backgammon move and answers doubling-cube questions. BoardPrepass must
 * run first: it fixes the side to move, whether the roll is a double and whether the sides are in
 * contact, and it resets the best score. GenerateMoves applies each legal move through MoveRules,
 * recurses, records the moves in a MovesTree dictionary and scores each finished sequence with
 * BackgammonWeightFunc.PubEval. BoardPostpass then walks that tree and replaces moves with the
 * best sequence. AImovesBuf is the shared path stack for both walks.
 */
using System;
using System.Collections.Generic;

public class AIBackgammon: IAI {
    public Weights weights = new Weights();

    /// <summary>
    /// Path stack for the current branch. GenerateMoves and BoardPostpass push and pop in matching
    /// pairs, so after each call it is back to its earlier length.
    /// </summary>
    private List<int> AImovesBuf = new List<int>();
    /// <summary>
    /// For each rotated cell, the length of the unbroken enemy cells directly ahead of it plus
    /// those directly behind it. BoardPrepass stores the value only when it is at least 2.
    /// </summary>
    private int[] AIaddWeights = new int[24];
    private int[] AIinHome = new int[2];
    private int[] AIplFirst = new int[2];
    private int[] AIplLast = new int[2];

    private int curPlayer;
    private int throwMove;
    private int AIEnemyBottomPos;
    private int AIEnemyTopPos;
    public BGBoard board;
    private bool allowTwoHead;
    private bool isDouble;
    /// <summary>
    /// Selects PubEval's table: 0 while the sides are in contact, 1 once they are not.
    /// </summary>
    private bool isContact = true;
    /// <summary>
    /// Best leaf score seen by BoardPostpass. BoardPrepass resets it to -10000, so a leaf must
    /// score above that to be picked.
    /// </summary>
    private float AIBestScore;
    /// <summary>
    /// Latched contact flag for cube decisions. Once IsContact returns false it is not checked
    /// again until Init sets it back to true.
    /// </summary>
    private bool isDoubleContact;

    private INardiGame game;

    /// <summary>
    /// Minimum EvaluateDouble result, keyed by cube value, at which the AI offers or redoubles to
    /// that value. A key not in the table throws KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<int, int> doubleValues = new Dictionary<int, int>()
    {
        {2, 100},
        {4, 120},
        {8, 160},
        {16, 180},
        {32, 200},
        {64, 220}
    };

    /// <summary>
    /// Deepest recursion level GenerateMoves reached; BoardPostpass accepts only leaves at this
    /// level.
    /// </summary>
    public int maxChain { get; set; }

    /// <summary>
    /// Holds the dice values while GenerateMoves runs. BoardPostpass then overwrites it with the
    /// chosen path as from, to, from, to.
    /// </summary>
    public int[] moves { get; set; }

    public void Init() {
        game = Nardi.Instance;
        board = game.Board as BGBoard;

        isDoubleContact = true;
    }

    public bool CanPlace(ChipModel chip, int pos) {
        int plr = board.units[pos].Player;
        return plr == -1 || plr == chip.Player;
    }

    /// <summary>
    /// Contact holds while cell 26 has a chip or player 0's lowest board cell is below player 1's
    /// highest. For example, lowest 5 and highest 10 gives true, while 14 and 10 gives false. With
    /// no player 0 chips the lowest stays 0; with no player 1 chips the highest stays 23.
    /// </summary>
    bool IsContact() {
        int firstPlayerPos = 0;
        int secondPlayerPos = 23;
        var isFirstPos = false;

        if (board.units[26].Chips > 0) {

            return true;

        }
        for (int i = 0; i < board.units.Length - 1; i++) {
            if (i < 24) {
                if (board.units[i].Player == 1) {
                    secondPlayerPos = i;
                }
                else if (board.units[i].Player == 0 && !isFirstPos) {
                    firstPlayerPos = i;
                    isFirstPos = true;
                }
            }
        }

        return firstPlayerPos < secondPlayerPos;
    }

    public int TwoSideLoop(int num) {
        return 0;
    }

    public int Loop(int num) {
        return num % 24;
    }

    /// <summary>
    /// Rotates indices by half a board for the computer only, so 3 becomes 15 and 15 becomes 3; the
    /// human's indices pass through unchanged.
    /// </summary>
    public int AILoop(int pl, int i) {
        if (pl == game.Computer) {
            if (i < 12) {
                return i + 12;
            } else {
                return i - 12;
            }
        }

        return i;
    }

    /// <summary>
    /// Returns 2 to take and redouble, 1 to take, 0 to drop. In contact it redoubles when the
    /// evaluation beats the threshold for twice the offered cube (an offer of 2 needs more than
    /// 120); otherwise it takes at -60 or better. Once contact is over it never redoubles and takes
    /// at -40 or better.
    /// </summary>
    public int ResponseToDouble(int doubleMulti, bool isBeaver = false) {
        if (isDoubleContact) {
            isDoubleContact = IsContact();
        }
        game.IsDoubleCubeMine = isBeaver;

        int wEval = this.EvaluateDouble(board);
        if (isDoubleContact) {

            // Answers 2 for a redouble when the lead beats the threshold for twice the offered
            // stake; beavers are never redoubled, and the cube stops at 64.
            if (!isBeaver && doubleMulti < 64 && wEval > doubleValues[doubleMulti * 2]) {
                return 2;
            } else {
                return wEval >= -60 ? 1 : 0; // take : drop
            }
        } else {
            return wEval >= -40 ? 1 : 0; // take : drop
        }
    }

    public bool OfferDouble(int doubleMulti) {
        if (isDoubleContact) {
            isDoubleContact = IsContact();
        }

        // Offers only when the cube is usable, the cube is below 64 and contact remains. The
        // evaluation must reach the threshold for doubleMulti: 110 reaches the 100 needed for 2
        // but not the 120 for 4.
        if (!game.IsDoubleCubeMine || (game.IsDoubleCubeMine && game.DoubleMulti == 1)) {
            if (doubleMulti < 64 && isDoubleContact) {
                int wEval = this.EvaluateDouble(board);
                if (wEval >= doubleValues[doubleMulti]) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Проверка выгоды удвоения ставки.
    /// </summary>
    /// <param name="board">Board for work.</param>
    /// <returns>Выгода удвоения.</returns>
    int EvaluateDouble(Board board) {
        // Fixed to players 0 and 1 whichever side is the computer. The sum is the pips of 0 minus
        // the pips of 1, plus the closed cells of 1 minus those of 0, plus 20 per closed cell of 1
        // for each chip on 26, minus 20 per closed cell of 0 for each chip on 27. Example: pips
        // 150 and 130, closed 2 and 4, one chip on 26 gives 20 + 2 + 80 = 102.
        int leadPipCount =  game.MoveRules.GetPlayerPipsCount(0) - game.MoveRules.GetPlayerPipsCount(1);
        int myClosedUnits = this.UnitsClosedInHome(0);
        int enemyClosedUnits = this.UnitsClosedInHome(1);
        int leadClosedUnits = enemyClosedUnits - myClosedUnits;
        int homeLead = board.units[26].Chips* ( enemyClosedUnits * 20) - board.units[27].Chips * (myClosedUnits * 20);
        return leadPipCount + leadClosedUnits + homeLead;
    }

    private bool SixInRow() {
        return true;
    }

    public bool CanThrow(int pos, int pl, int move, out int throwMove) {
        bool can;

        return this.CanThrow(pos, pl, move, out throwMove, out can);
    }

    /// <summary>
    /// Проверка "выбрасывания" фишки с доски.
    /// </summary>
    /// <param name="pos">Позиция фишки.</param>
    /// <param name="pl">Игрок.</param>
    /// <param name="move">Значение кости.</param>
    /// <param name="throwMove">Конечный индекс хода.</param>
    /// <param name="can">Результат проверки.</param>
    /// <returns>Можно ли выбрасывать данную ячейку.</returns>
    public bool CanThrow(int pos, int pl, int move, out int throwMove, out bool can) {
        bool newCan = true; // Да или нет выбрасывать данную ячейку.
        // Player 0 bears off upward. An overshoot counts only if cells pos-1 to pos-5 (never cell
        // 0) hold none of its chips. Example: pos 22 with die 5 gives 27; this clamps to 24 and
        // returns true if cells 17 to 21 are clear, and otherwise stays 27 and returns false.
        if (pl == 0) {
            for (int i = 1; i <= 5; i++) {
                // Если позади есть фишка игрока, то выбрасывание с перебором невозможно.
                if (pos - i > 0 && board.units[pos - i].Player == pl) {
                    newCan = false;
                    break;
                }
            }

            throwMove = pos + move;
            if (newCan && throwMove > 24 + pl) throwMove = 24 + pl; // Обрезаем конечный индекс до ячейки выброса.

            can = throwMove == 24 + pl;

            return throwMove == 24 + pl;
        } else {
            // Player 1 bears off downward, exactly when pos - move is -1 (pos 2, die 3). An
            // overshoot maps to 25 only if cells pos+1 to pos+5 hold none of its chips, so pos 2
            // with die 5 gives -3, which becomes 25 or returns false. A result of 0 or more is an
            // ordinary move and returns false.
            for (int i = 1; i <= 5; i++) {
                // Если позади есть фишка игрока, то выбрасывание с перебором невозможно.
                if (pos + i > 0 && board.units[pos + i].Player == pl) {
                    newCan = false;

                    break;
                }
            }

            throwMove = pos - move;
            if (newCan && throwMove < -1) throwMove = 25; // Перебор ведёт в ячейку выброса.

            can = throwMove == -1 || throwMove == 25;
            if (can) {
                throwMove = 25;

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Возвращает кол-во чипов игрока, которые находятся в "доме".
    /// </summary>
    /// <param name="pl">Выбранный игрок.</param>
    /// <returns>Чипы, которые находятся в "доме" выбранного игрока.</returns>
    public int CountInHome(int pl) {
        // The human's home is 18 to 23 and the computer's is 0 to 5. Chips on cell 24 + pl are
        // added, so 15 means every chip is home or off; GenerateMoves tests this before trying
        // CanThrow.
        int sum = 0;
        int start, end;
        if (pl == game.Human) {
            start = 18;
            end = 23;
        } else {
            start = 0;
            end = 5;
        }

        Unit aa;
        for (int i = start; i <= end; i++) {
            aa = board.units[i];
            if (aa.Player == pl) {
                sum += aa.Chips;
            }
        }

        sum += board.units[24 + pl].Chips;
        return sum;
    }

    /// <summary>
    /// Возвращает кол-во ячеек "дома", занятых игроком.
    /// </summary>
    /// <param name="pl">Выбранный игрок.</param>
    /// <returns>Ячейки "дома", занятые выбранным игроком.</returns>
    public int UnitsClosedInHome(int pl) {
        // Counts one per owned home cell, however many chips it holds.
        int sum = 0;
        int start, end;
        if (pl == game.Human) {
            start = 18;
            end = 23;
        } else {
            start = 0;
            end = 5;
        }

        Unit aa;
        for (int i = start; i <= end; i++) {
            aa = board.units[i];
            if (aa.Player == pl) {
                sum += 1;
            }
        }

        return sum;
    }

    // generates all possible moves from this position to Tree recursively, ar is for alredy completed moves
    public bool GenerateMoves(int lvl, bool head, int takenFromHead, Dictionary<int, List<MovesTree>> ar, bool test = false)
    {
        // Depth-first search. Each nonzero die is tried from every source cell, scanning 27 down
        // to 0 and skipping 24 and 25. An accepted move stays applied on the board during the
        // recursion. A child call that finds no move marks its parent entry as a leaf, which is
        // scored on the board with the whole branch applied.
        bool noMoves = true; // Не найдено ни одного хода.
        if (lvl > maxChain)
        {
            maxChain = lvl; // Запоминаем максимальную глубину цепочки ходов.
        }

        if (lvl > 4) return true; // Не более четырёх ходов за бросок.

        Unit bb;
        ChipModel ch;
        int Player;
        float weight;
        bool isHead;
        for (int i = 0; i < moves.Length; i++)
        {
            int curMove = moves[i];
            if (curMove > 0)
            {
                for (int j = 27; j >= 0; j--)
                {
                    bb = board.units[j];
                    if (j != 24 && j != 25 && bb.Chips > 0)
                    {
                        ch = bb.Peek();
                        Player = ch.Player;
                        int thrPos = -1;

                        isHead = false;

                        bool canThrow = false;
                        // Since && binds tighter than ||, this reads as two alternatives: an own
                        // chip with the computer's move staying at cell 0 or above, or all 15
                        // chips home or off with CanThrow true. CanThrow runs only if the first
                        // alternative is false, so thrPos stays -1 for ordinary moves.
                        bool hasControl = Player == curPlayer
                            && ((!head || !isHead || (allowTwoHead && takenFromHead < 2))
                            && ((Player == game.Computer && (j > 0 && j - curMove > 0 || j < 23 && j - curMove >= 0))) || CountInHome(curPlayer) == 15 && this.CanThrow(j, Player, curMove, out thrPos, out canThrow));
                        if (hasControl)
                        {
                            int targetIndex = (thrPos > -1) ? thrPos : Loop(j - curMove);

                            // While cell 27 holds chips only they may move, and die d lands on 24
                            // - d, so a 3 lands on 21. Any other source is rejected after its
                            // check is taken back.
                            bool isBoardEntering = board.units[27].Chips > 0;
                            if (isBoardEntering && j == 27)
                            {
                                targetIndex = 24 - curMove;
                            }

                            bool moveAble = game.MoveRules.MoveChipCheck(ch, targetIndex, false);
                            if (isBoardEntering && j != 27)
                            {
                                moveAble = false;
                                game.MoveRules.UndoMoveCheck();
                            }

                            if (moveAble)
                            {
                                if (!ar.ContainsKey(j)) ar.Add(j, new List<MovesTree>());
                                int last = ar[j].Count;
                                ar[j].Add(new MovesTree(new Dictionary<int, List<MovesTree>>(), curMove, targetIndex, 0));
                                AImovesBuf.Add(j);
                                AImovesBuf.Add(targetIndex);
                                noMoves = false;

                                // On a non-double each die is used once, so it is zeroed for the
                                // subtree and restored afterwards. On a double it stays set, and
                                // the lvl > 4 limit stops after four moves.
                                if (!isDouble)
                                {
                                    moves[i] = 0;
                                }

                                if (GenerateMoves(lvl + 1, false, 0, ar[j][last].Tree, test))
                                {
                                    if (SixInRow())
                                    {
                                        weight = BackgammonWeightFunc.PubEval(isContact ? 0 : 1, board.ToGNUFormat());

                                        ar[j][last].Score = weight;
                                    }
                                    else
                                    {
                                        ar[j].RemoveAt(last);
                                    }
                                }

                                AImovesBuf.RemoveAt(AImovesBuf.Count - 1);
                                AImovesBuf.RemoveAt(AImovesBuf.Count - 1);
                                if (!isDouble) moves[i] = curMove;

                                // Undoes the applied move so the next candidate starts from the
                                // same board.
                                game.MoveRules.UndoMoveCheck();
                            }
                        }
                    }
                }
            }
        }
        return noMoves;
    }

    /// <summary>
    /// Обходит дерево ходов и выбирает последовательность с наилучшей оценкой.
    /// </summary>
    /// <param name="ptr">Дерево ходов.</param>
    /// <param name="lvl">Текущий уровень рекурсии.</param>
    /// <param name="test">Тестовый режим.</param>
    /// <returns>true, если дерево пусто.</returns>
    public bool BoardPostpass(Dictionary<int, List<MovesTree>> ptr, int lvl = -1, bool test = false)
    {
        if (test)
        {
            UnityEngine.Debug.LogError("#PTR " + ptr.Count);
            UnityEngine.Debug.LogError("#AIMOVESBUF " + AImovesBuf.Count);
        }
        // The root level defaults to 2, and each nested dictionary is one level deeper. The path
        // pushes the source, then the target, for each step.
        if (lvl == -1) lvl = 2;
        bool empty = true;
        foreach (KeyValuePair<int, List<MovesTree>> pair in ptr)
        {
            empty = false;
            int i = pair.Key;
            AImovesBuf.Add(i);
            foreach (MovesTree ps in ptr[i])
            {
                AImovesBuf.Add(ps.CurPos);
                if (BoardPostpass(ps.Tree, lvl + 1, test))
                {
                    // Выбор наилучшего решения.
                    if (ps.Score > AIBestScore && lvl == maxChain)
                    {
                        // Strictly greater, so on equal scores the first leaf reached wins. The
                        // copy replaces the dice values in moves, so GenerateMoves must be done
                        // first.
                        AIBestScore = ps.Score;
                        moves = AImovesBuf.ToArray();
                    }
                }

                AImovesBuf.RemoveAt(AImovesBuf.Count - 1);
            }

            AImovesBuf.RemoveAt(AImovesBuf.Count - 1);
        }
        return empty;
    }

    public void BoardPrepass() {
        curPlayer = game.Computer;
        isContact = IsContact();

        if (Dice.D1 == Dice.D2) isDouble = true;
        else isDouble = false;

        AIEnemyBottomPos = 0;
        AIEnemyTopPos = 25;
        int sum = 0; // Длина цепочки ячеек противника.
        int enemy = curPlayer == 0 ? 1 : 0; // Противник.
        Unit bb = board.units[AILoop(enemy, 0)];

        AIplLast[game.Human] = 0;
        AIplLast[game.Computer] = 0;
        AIplFirst[game.Human] = 25;
        AIplFirst[game.Computer] = 25;
        AIinHome[game.Human] = 0;
        AIinHome[game.Computer] = 0;

        AIBestScore = -10000;

        for (int i = 0; i <= 23; i++)
        {
            Unit aa = board.units[i];
            int P = AILoop(curPlayer, i);
            bb = board.units[P];
            AIaddWeights[i] = 0;

            // Counts enemy runs next to each non-enemy rotated cell. For example, enemy on 5 to 7
            // and on 3 gives 3 + 1 = 4 for cell 4.
            if (bb.Player != enemy)
            {
                sum = 0;
                if (i < 23) {
                    for (int j = i + 1; j <= 23; j++) {
                        if (board.units[AILoop(curPlayer, j)].Player == enemy) {
                            sum += 1;
                        } else break;
                    }
                }

                if (i > 0) {
                    for (int j = i - 1; j >= 0; j--) {
                        if (board.units[AILoop(curPlayer, j)].Player == enemy) {
                            sum += 1;
                        } else break;
                    }
                }
                if (sum > 1) {
                    AIaddWeights[i] = sum;
                }
            }

            if (aa.Chips > 0) {
                AIplLast[aa.Player] = Math.Max(AILoop(aa.Player, i), AIplLast[aa.Player]);
                AIplFirst[aa.Player] = Math.Min(AILoop(aa.Player, i), AIplFirst[aa.Player]);
            }

            // Lowest enemy rotated cell in the upper half and highest in the lower half; they stay
            // 25 and 0 when there is none.
            if (bb.Player == enemy) {
                if (i > 11 && AIEnemyTopPos > i) {
                    AIEnemyTopPos = i;
                }

                if (i < 12 && AIEnemyBottomPos < i) {
                    AIEnemyBottomPos = i;
                }
            }

            if (AILoop(game.Human, i) > 17 && aa.Player == game.Human) {
                AIinHome[game.Human] += aa.Chips;
            }

            if (AILoop(game.Computer, i) > 17 && aa.Player == game.Computer) {
                AIinHome[game.Computer] += aa.Chips;
            }
        }

        AIinHome[game.Human] += board.units[24].Chips;
        AIinHome[game.Computer] += board.units[25].Chips;
    }
}
