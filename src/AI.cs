using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Класс AI для нард (LongGammon).
/// </summary>
public class AI : IAI {
    /// <summary>
    /// Index of the side being searched; BoardPrepass sets it to the computer before every search.
    /// </summary>
    private int curPlayer;
    private int throwMove;
    private int AIEnemyBottomPos;
    private int AIEnemyTopPos;
    public Board board;
    private bool gameStart;
    private bool hasInHome;
    private bool allowTwoHead;
    private bool isDouble;
    private float AIBestScore;
    private int humHead;
    private INardiGame nardi;

    /// <summary>
    /// Выбранния игроком стратегия. Массив констант Weights.
    /// </summary>
    public Weights weights = new Weights();

    /// <summary>
    /// Буфер, в котором хранятся ходы. Существует в единичном экземпляре,
    /// чтобы не создавать новые объекты на каждый рассчёт.
    /// </summary>
    private List<int> AImovesBuf = new List<int>();

    /// <summary>
    /// Длина цепочки ячеек противника, примыкающих к каждой ячейке доски.
    /// </summary>
    private int[] AIaddWeights = new int[24];

    /// <summary>
    /// Буфер, показывающие сколько фишек находится в "доме".
    /// </summary>
    private int[] AIinHome = new int[2];

    /// <summary>
    /// Буфер, хранящий первые и последние ячейки, занятые каждым игроком.
    /// </summary>
    private int[] AIplFirst = new int[2], AIplLast = new int[2];

    /// <summary>
    /// Перевес в гонке (в процентах), с которого AI предлагает удвоение до каждой ставки; чем
    /// выше ставка, тем больше нужен перевес.
    /// </summary>
    private readonly Dictionary<int, int> doubleValues = new Dictionary<int, int>() {
        {2, 8},
        {4, 10},
        {8, 13},
        {16, 14},
        {32, 16},
        {64, 18}
    };

    /// <summary>
    /// Индекс "головы" искусственного интелекта.
    /// </summary>
    private int aiHead = 12;

    /// <summary>
    /// Буфер, хранит в себе максимальную длину "цепочки ходов".
    /// </summary>
    public int maxChain { get; set; }

    /// <summary>
    /// Значения выпавших костей; после расчёта - лучшая найденная последовательность ходов.
    /// </summary>
    public int[] moves { get; set; }

    /// <summary>
    /// Чужая фишка или нет.
    /// </summary>
    /// <param name="chip">Фишка, которую нужно проверить.</param>
    /// <param name="pos">Позиция на доске.</param>
    /// <returns>Можно ли на данную ячейку поставить чип.</returns>
    public bool CanPlace(ChipModel chip, int pos) {
        // Player -1 marks an empty cell, so a cell is free if it is empty or already holds this
        // chip's owner.
        int plr = board.units[pos].Player;
        return plr == -1 || plr == chip.Player;
    }

    /// <summary>
    /// Проверка необходимости "зацикливания" или "возвращения" указателя взятого со смещением в самое начало или конец массива доски.
    /// </summary>
    /// <param name="num">Указатель на ячейку непосредственно в массиве ячеек доски.</param>
    /// <returns>Преобразованный указатель, который не выходит за пределы массива ячеек доски.</returns>
    public int Loop(int num) {
        // Wraps a forward offset back onto the 24 board cells: 13 + 15 = 28 gives 4. Negative
        // input is not wrapped.
        return num % 24;
    }

    /// <summary>
    /// Хелпер-метод для преобразования индекса в массиве так, чтобы получить доступ к нужному индексу в виде обращения на противоположную сторону игрового поля.
    /// </summary>
    /// <param name="pl">Номер игрока.</param>
    /// <param name="i">Указатель на ячейку.</param>
    /// <returns>Смещённый указатель.</returns>
    public int AILoop(int pl, int i) {
        // Turns a cell index into the computer's own view of the board by rotating half a board,
        // so its head at 12 maps to 0 and the home at 6..11 maps to 18..23. Other players' indices
        // pass through unchanged.
        if (pl == nardi.Computer) {
            if (i < 12) {
                return i + 12;
            } else {
                return i - 12;
            }
        }

        return i;
    }

    /// <summary>
    /// Инициализация AI.
    /// </summary>
    public void Init() {
        // Инициализируем минимальные и необходимые часть игры, для AI так же.
        nardi = Nardi.Instance;

        // Инициализиурем доску.
        board = nardi.Board;

        // Heads sit at the two ends of opposite halves, so the computer at 1 starts from 12 and
        // the human at 0 starts from 0.
        aiHead = nardi.Computer == 1 ? 12 : 0;
        humHead = nardi.Human == 0 ? 0 : 12;
    }


    /// <summary>
    /// Заглушка: всегда возвращает false.
    /// </summary>
    public bool IsHitting(ChipModel chip, int pos) {
        return false;
    }

    /// <summary>
    /// Ответ на удвоение по гонке: 2 - принять и передвоить, 1 - принять, 0 - отказаться.
    /// </summary>
    public int ResponseToDouble(int doubleMulti, bool isBeaver = false) {
        int wEval = EvaluateDouble();
        // Answers 2 for a redouble when the lead beats the threshold for twice the offered stake;
        // beavers are never redoubled, and the cube stops at 64.
        if (!isBeaver && doubleMulti < 64 && wEval > doubleValues[doubleMulti * 2]) {
            return 2;
        }

        // A race lost by more than 12% is dropped.
        return wEval >= -12 ? 1 : 0; // take : drop
    }

    /// <summary>
    /// Предлагает удвоение, когда AI ведёт в гонке не меньше, чем нужно для этой ставки.
    /// </summary>
    public bool OfferDouble(int doubleMulti) {
        // The computer may double when it does not own the cube or the cube is still at 1.
        if (!nardi.IsDoubleCubeMine || nardi.DoubleMulti == 1) {
            if (doubleMulti <= 64 && EvaluateDouble() >= doubleValues[doubleMulti]) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Перевес AI в гонке, в процентах от счёта очков ведущего. В нардах нет бара и боя, так что
    /// позицию решает счёт очков.
    /// </summary>
    /// <returns>Выгода удвоения.</returns>
    private int EvaluateDouble() {
        int humPips = nardi.MoveRules.GetPlayerPipsCount(nardi.Human);
        int aiPips = nardi.MoveRules.GetPlayerPipsCount(nardi.Computer);
        return (humPips - aiPips) * 100 / Mathf.Min(humPips, aiPips);
    }

    /// <summary>
    /// Проверяет, что игрок не построил блок из шести ячеек подряд впереди всех фишек противника.
    /// </summary>
    /// <returns>false, если такой блок построен.</returns>
    private bool SixInRow() {
        // Walks from the opponent's last chip toward the end of the board in the opponent's frame
        // and stops on the sixth adjacent cell held by the current player.
        int a = curPlayer == 0 ? 1 : 0; // Противник.
        if (AIplLast[a] > 17) return true; // Последняя фишка противника уже в его доме.
        int chain = 1; // Счётчик занятых подряд ячеек.
        Unit bb; // Переменная для обработки чисто Unit'а (ячейки доски).
        // prev starts at 0, so a cell of player 0 at the start of the walk already counts as a
        // continuation.
        int prev = 0;
        for (int i = AIplLast[a]; i <= 23; i++) {
            bb = board.units[AILoop(a, i)]; // Вычисляем индекс для захвата Unit'а (ячейки доски).
            if (bb.Player == curPlayer) {
                // Прибавляем к цепи если предыдущая ячейка была нашей.
                if (bb.Player == prev) {
                    chain++;
                    // Six in a row ahead of every enemy chip is a forbidden block in long nardi,
                    // so the caller drops that move sequence.
                    if (chain == 6) return false;
                }
            } else chain = 1;

            prev = bb.Player;
        }

        return true;
    }

    /// <summary>
    /// Проверка "выбрасывания" фишки с доски.
    /// </summary>
    /// <param name="pos">Позиция фишки.</param>
    /// <param name="pl">Игрок.</param>
    /// <param name="move">Значение кости.</param>
    /// <param name="throwMove">Конечный индекс хода.</param>
    /// <returns>Можно ли выбрасывать данную ячейку.</returns>
    public bool CanThrow(int pos, int pl, int move, out int throwMove) {
        bool can = true; // Да или нет выбрасывать данную ячейку.
        // Overshooting a bear-off is only allowed when no own chip stands on the five cells behind
        // pos.
        for (int i = 1; i <= 5; i++) {
            // Если позади есть фишка игрока, то выбрасывание с перебором невозможно.
            if (pos - i > 0 && board.units[pos - i].Player == pl) {
                can = false;
                break;
            }
        }

        // Maps pos into the board-end frame of player pl so reaching 24 + pl means leaving the
        // board; player 1 gets a half-board shift plus one.
        throwMove = pos + pl * 12 + move + pl;
        // Clamps an overshoot to the bear-off cell only when no own chip stands behind; otherwise
        // the overshoot makes the result false.
        if (can && throwMove > 24 + pl) throwMove = 24 + pl; // Обрезаем конечный индекс до ячейки выброса.
        return throwMove == 24 + pl;
    }

    /// <summary>
    /// Оценивает текущее состояние доски по весам стратегии с добавлением случайной составляющей.
    /// </summary>
    /// <returns>Оценка позиции.</returns>
    private float AIWeightFunc() {
        float score = 0;
        int prevPl = 0, lastPl = -1;
        float holes = 0, pairs = 0;
        int firstPl = -1;
        int nextPl;
        float basePoint;
        int enemyTopPos = 0;
        bool newSix = false, noWin = false;

        int enemy = curPlayer == 0 ? 1 : 0; // Противник.
        // In the current player's frame index 0 is its own head.
        Unit bb = board.units[AILoop(curPlayer, 0)];
        if (bb.Chips > 1) {
            // Штраф за фишки, оставшиеся на голове.
            score += weights.Head_mul * bb.Chips * bb.Chips * -1 - weights.Head * bb.Chips;
        }
        // Head size picks which danger weight is used later: more than 7 chips counts as the early
        // game.
        int headChips = bb.Chips;
        int sumHomeChips = 0;
        int AIEnemyTop = AIplFirst[enemy];

        float[] fa = weights.Field_start, fb = weights.Field_middle;

        for (int i = 0; i <= 23; i++) {
            // The pair chain is measured separately in each half of the board.
            if (i == 12) prevPl = 0;

            int P = AILoop(curPlayer, i);
            // O is the same cell seen from the opponent's side, used to compare with the
            // opponent's first occupied cell.
            int O = AILoop(enemy, P);
            bb = board.units[P];

            if (bb.Player == curPlayer) {
                // Штраф за ячейки противника между нашими фишками.
                score += weights.Holes * holes * (holes + 2);
                holes = 0;

                lastPl = i;
                if (firstPl == -1) firstPl = i;
                basePoint = weights.Fill + (bb.Chips * weights.Tower);

                if (i > 11) {
                    // Фишки на стороне противника.
                    if (gameStart) {
                        score += weights.Onenemybase * bb.Chips;
                    } else {
                        score += weights.Onenemybase_e * bb.Chips;
                    }
                }

                if (i < 18) {
                    if (i == firstPl && bb.Chips < 3)
                    {
                        // A thin front cell of fewer than 3 chips is worth a tenth of normal.
                        basePoint = basePoint / 10;
                    }

                    if (!gameStart)
                    {
                        basePoint = basePoint / 2;
                    }

                    // Ячейка впереди первой фишки противника ценится выше.
                    if (O > AIEnemyTop) {
                        score += basePoint;
                    } else {
                        score += basePoint / 100;
                    }

                    // Chips further along score more, linearly in the index.
                    score += weights.NearHome * bb.Chips * i;
                } else {
                    // Фишка уже в доме.
                    if (O > AIEnemyTop) {
                        if (gameStart) {
                            score += basePoint;
                        } else {
                            score += basePoint / 10;
                        }
                    }

                    // Counts the current player's chips in cells 18..23.
                    sumHomeChips += bb.Chips; // Запоминаем сколько наших чипов в доме.
                }

                // Вес ячейки поля.
                if (gameStart) {
                    score += fa[i];
                } else {
                    score += fb[i];
                }

                // Риск для ячейки, примыкающей к цепочке ячеек противника.
                if (AIaddWeights[i] > 0 && i != AIplFirst[curPlayer] && (O > AIEnemyTop || AIaddWeights[i] > 4)
                    && (i != 11 || (i == 11 && board.units[AILoop(curPlayer, 10)].Player == enemy))) {
                    // Risk grows with the square of the adjacent enemy chain: a chain of 3 weighs
                    // 9 times the danger factor.
                    score += AIaddWeights[i] * AIaddWeights[i] * ((headChips > 7) ? weights.Danger_start : weights.Danger_end);

                    // Если длина цепи уже больше 3-х.
                    if (AIaddWeights[i] > 3) {
                        basePoint = 0;
                        // Counts enemy cells among the next four, stopping at the board end.
                        for (int j = i + 1; j <= i + 4; j++) {
                            if (j > 23) break;

                            if (board.units[AILoop(curPlayer, j)].Player == enemy) {
                                basePoint += 1;
                            }
                        }

                        // Все четыре следующие ячейки заняты противником.
                        if (basePoint == 4) {
                            // All four ahead being enemy cells adds a further term and halves the
                            // home bonus below.
                            score += Mathf.Sqrt(bb.Chips * 2 + AIaddWeights[i]) * weights.Danger_add;
                            newSix = true;
                        }
                    }
                }
            } else if (bb.Player == enemy) {
                enemyTopPos = i;
                // Ячейка противника между нашими фишками.
                if (firstPl != -1 && O > AIEnemyTop) {
                    holes++;
                }
            }

            if (bb.Player == curPlayer && O > AIEnemyTop) {
                // Считаем длину цепочки наших ячеек.
                pairs++;
            } else {
                basePoint = pairs;
                // Early on any chain longer than one is scored; later only chains of more than
                // five.
                if ((pairs > 1 && gameStart) || pairs > 5 && !gameStart) {
                    if (pairs >= 6) {
                        // A chain of six or more caps its base at just over 10 and sets noWin,
                        // which adds 10000 to the score.
                        pairs = 10 + (pairs - 5) / 100;
                        noWin = true;
                    } else if (i > 11 && i < 19) {
                        pairs -= 2;
                    }

                    // Chain value shrinks as more own chips reach home: 20 home chips would zero
                    // the factor. Distance from the last enemy cell, minus the chain length, is
                    // subtracted.
                    score += pairs * pairs * weights.Pair * (20 - sumHomeChips) * 0.05f + (i + 1) * 0.002f - ((i + 1 - enemyTopPos - basePoint) * weights.ChainDist);
                }
                pairs = 0;
            }

            prevPl = bb.Player;
        }

        // Цепочка, доходящая до конца доски.
        basePoint = pairs;
        if (pairs > 1) {
            nextPl = 24;
            if (pairs >= 6) {
                pairs = 10 + (pairs - 5) / 100;
                noWin = true;
            } else if (nextPl > 11 && nextPl < 19) {
                pairs -= 2;
            }

            score += pairs * pairs * weights.Pair * (20 - sumHomeChips) * 0.05f + (nextPl + 1) * 0.002f - ((nextPl + 1 - enemyTopPos - basePoint) * weights.ChainDist);
        }

        // Scores the moves of the candidate sequence, stored in AImovesBuf as pairs of start and
        // end cells.
        for (int i = 0; i < AImovesBuf.Count; i += 2) {
            nextPl = AImovesBuf[i + 1];
            int P = AILoop(curPlayer, AImovesBuf[i]);
            int O = AILoop(curPlayer, nextPl);

            if (noWin && P < 12) {
                score += (O - P) * 0.4f;
            }

            if (P > 17 && !gameStart) {
                if (AILoop(enemy, nextPl) <= AIEnemyTop || board.units[nextPl].Chips != 1 || noWin) {
                    score += ((O - P) * weights.MovInHome);
                }
            }

            if (gameStart && P > 11) {
                bool noOwnBehind = true;
                // Early on, a move into the far half with no own chip on the four cells behind its
                // target costs 1.5.
                for (int k = O - 4; k <= O - 1; k++) {
                    if (board.units[AILoop(curPlayer, k - 1)].Player == curPlayer) {
                        noOwnBehind = false;
                        break;
                    }
                }

                if (noOwnBehind) {
                    score -= 1.5f;
                }
            }

            if (!gameStart && nextPl < 24) {
                if (board.units[AImovesBuf[i]].Chips > 0 || AILoop(enemy, AImovesBuf[i]) <= AIEnemyTop) {
                    if (O < 18) {
                        prevPl = 0;
                        basePoint = 0;
                        // Counts adjacent pairs of enemy cells jumped over on the way, squared and
                        // weighted by Pass.
                        for (int k = P; k <= O; k++) {
                            nextPl = board.units[AILoop(curPlayer, k - 1)].Player;
                            if (nextPl == enemy && prevPl == nextPl) {
                                basePoint++;
                            }

                            prevPl = nextPl;
                        }

                        score += basePoint * basePoint * weights.Pass;
                    }
                }
            }
        }

        // The spread of own chips is only measured up to cell 17, the last cell before home.
        if (lastPl > 17) lastPl = 17;
        if (!hasInHome && sumHomeChips < 15 && firstPl != -1 && lastPl != -1) {
            score += (lastPl - firstPl) * weights.Length;
        }

        float homeChips = sumHomeChips;
        if (newSix) {
            // With a block threat the home bonus counts at most 11 chips and then is halved: 14
            // chips give 5.5.
            if (homeChips > 11) homeChips = 11;
            homeChips = homeChips / 2;
        }

        if (hasInHome) {
            if (gameStart) {
                score += homeChips * weights.Home;
            } else {
                score += homeChips * weights.Home_middle;
            }
        } else score += homeChips * weights.Home_end;

        // Unit 24 + player holds that player's borne-off chips.
        score += board.units[24 + curPlayer].Chips * weights.Throw;
        if (noWin) score += 10000;
        // Random jitter of up to weights.Rand, so equal positions are not always chosen the same
        // way.
        if (weights.Rand > 0) score += Random.value * weights.Rand;
        return score;
    }

    /// <summary>
    /// Возвращает кол-во чипов игрока, которые находятся в "доме".
    /// </summary>
    /// <param name="pl">Выбранный игрок.</param>
    /// <returns>Чипы, которые находятся в "доме" выбранного игрока.</returns>
    public int CountInHome(int pl) {
        int sum = 0;
        int start, end;
        // Human home is 18..23 and the computer home is 6..11 in board coordinates; borne-off
        // chips are added as well.
        if (pl == nardi.Human) {
            start = 18;
            end = 23;
        } else {
            start = 6;
            end = 11;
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
    /// Рекурсивно производит перебор комбинаций с выбранным броском костей для выбора "лучшей".
    /// </summary>
    /// <param name="lvl">Текущий уровень рекурсии.</param>
    /// <param name="head">Брались ли уже фишки с головы в этой цепочке ходов.</param>
    /// <param name="takenFromHead">Сколько фишек уже взято с головы.</param>
    /// <param name="ar">Дерево ходов.</param>
    /// <param name="test">Тестовый режим.</param>
    /// <returns>true, если ходов больше нет.</returns>
    public bool GenerateMoves(int lvl, bool head, int takenFromHead,
        Dictionary<int, List<MovesTree>> ar, bool test = false) {
        bool noMoves = true; // Не найдено ни одного хода.
        if (test) {
            Debug.Log("Lvl " + lvl);
        }
        // maxChain records the deepest level reached; BoardPostpass takes only sequences ending at
        // that depth, so every die that can be played is used.
        if (lvl > maxChain) {
            maxChain = lvl; // Запоминаем максимальную глубину цепочки ходов.
        }

        // Level starts at 1 by the depth check, so more than four moves are never searched, the
        // limit for a double.
        if (lvl > 4) return true; // Не более четырёх ходов за бросок.

        Unit bb;
        ChipModel ch;
        int Player;
        float weight;
        bool isHead;
        for (int i = 0; i < moves.Length; i++) {
            int curMove = moves[i];
            if (curMove > 0) {
                // Перебираем все ячейки доски.
                for (int j = 0; j <= 23; j++) {
                    bb = board.units[j];
                    if (test && j == 14 && lvl == 2) {
                        Debug.Log("bb.Chips " + bb.Chips);
                    }
                    if (bb.Chips > 0) {
                        ch = bb.Peek();
                        Player = ch.Player;
                        int thrPos = -1;

                        isHead = (Player == nardi.Human && j == humHead) || (Player == nardi.Computer && j == aiHead);

                        // The head rule lets at most one chip leave the head per sequence, or two
                        // when allowTwoHead is set. The computer may not pass cell 11 from its
                        // lower half, the human may not pass 23, and moves past the end are only
                        // allowed as a bear-off with all 15 chips at home.
                        if (Player == curPlayer
                            && ((
                                       !head || !isHead || (allowTwoHead && takenFromHead < 2)
                                   ) && ((
                                                 Player == nardi.Computer && ((j < 12 && j + curMove < 12) ||
                                                                              j > 11)
                                             ) || (Player == nardi.Human && j + curMove <= 23)) ||
                                (CountInHome(curPlayer) == 15 && CanThrow(j, Player, curMove, out thrPos))
                               )) {
                            // MoveChipCheck appears to apply the move on the board; the call at
                            // the end of this branch moves the chip back from that same target, so
                            // the board is unchanged after each branch.
                            bool moveAble = nardi.MoveRules.MoveChipCheck(ch, thrPos > -1 ? thrPos : Loop(j + curMove), false);
                            if (moveAble) {
                                if (!ar.ContainsKey(j)) ar.Add(j, new List<MovesTree>());
                                int last = ar[j].Count;
                                int target = thrPos > -1 ? thrPos : Loop(j + curMove);
                                ar[j].Add(new MovesTree(new Dictionary<int, List<MovesTree>>(), curMove, target, 0));
                                AImovesBuf.Add(j);
                                AImovesBuf.Add(target);
                                noMoves = false;

                                // A spent die is zeroed so deeper levels cannot reuse it; on a
                                // double all four moves share the same value, which stays set.
                                if (!isDouble) moves[i] = 0;
                                bool newHead = head || isHead;
                                int tmpFromHead = isHead ? takenFromHead + 1 : takenFromHead;
                                // Scores only leaves, where no further move exists, and drops
                                // sequences that build a forbidden six-block.
                                if (GenerateMoves(lvl + 1, newHead, tmpFromHead, ar[j][last].Tree, test)) {
                                    if (SixInRow()) {
                                        weight = AIWeightFunc();

                                        ar[j][last].Score = weight;
                                    } else {
                                        ar[j].RemoveAt(last);
                                    }
                                }

                                // Pops the pair pushed above so the buffer again mirrors the
                                // current path.
                                AImovesBuf.RemoveAt(AImovesBuf.Count - 1);
                                AImovesBuf.RemoveAt(AImovesBuf.Count - 1);
                                if (!isDouble) moves[i] = curMove;

                                nardi.MoveRules.MoveChipCheck(ch, j, false);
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
    public bool BoardPostpass(Dictionary<int, List<MovesTree>> ptr, int lvl = -1, bool test = false) {
        if (test) {
            Debug.LogError("#PTR " + ptr.Count);
            Debug.LogError("#AIMOVESBUF " + AImovesBuf.Count);
        }
        // Top level counts as 2 so its numbering matches GenerateMoves depth, where the first move
        // is made at level 1 and its leaf is at 2.
        if (lvl == -1) lvl = 2;
        bool empty = true;
        foreach (KeyValuePair<int, List<MovesTree>> pair in ptr) {
            empty = false;
            int i = pair.Key;
            AImovesBuf.Add(i);
            foreach (MovesTree ps in ptr[i]) {
                AImovesBuf.Add(ps.CurPos);
                if (BoardPostpass(ps.Tree, lvl + 1, test)) {
                    // Выбор наилучшего выбора.
                    if (ps.Score > AIBestScore && lvl == maxChain) {
                        AIBestScore = ps.Score;
                        // moves is overwritten with start and end pairs of the best path, so it no
                        // longer holds dice values.
                        moves = AImovesBuf.ToArray();
                    }
                }

                AImovesBuf.RemoveAt(AImovesBuf.Count - 1);
            }

            AImovesBuf.RemoveAt(AImovesBuf.Count - 1);
        }

        return empty;
    }

    /// <summary>
    /// Подготавливает данные о доске перед расчётом хода AI.
    /// </summary>
    public void BoardPrepass() {
        curPlayer = nardi.Computer;
        if (Dice.D1 == Dice.D2) isDouble = true;
        else isDouble = false;

        // Дубли 3, 4 и 6 при полной голове позволяют взять с головы две фишки.
        if (board.units[curPlayer * 12].Chips == 15 && Dice.D1 == Dice.D2) {
            if (Dice.D1 == 3 || Dice.D1 == 4 || Dice.D1 == 6) {
                allowTwoHead = true;
            } else {
                allowTwoHead = false;
            }
        } else {
            allowTwoHead = false;
        }

        AIEnemyBottomPos = 0;
        AIEnemyTopPos = 25;

        int sum = 0; // Длина цепочки ячеек противника.
        int enemy = curPlayer == 0 ? 1 : 0; // Противник.
        Unit bb = board.units[AILoop(enemy, 0)];

        // Если на голове противника больше 2 фишек - игра ещё в начале.
        gameStart = bb.Chips > 2 && bb.Player == enemy;
        bb = board.units[AILoop(curPlayer, 0)];
        if (bb.Player != curPlayer) gameStart = false;

        hasInHome = false;

        // Начальные значения первых и последних занятых ячеек.
        AIplLast[nardi.Human] = 0;
        AIplLast[nardi.Computer] = 0;
        AIplFirst[nardi.Human] = 25;
        AIplFirst[nardi.Computer] = 25;
        AIinHome[nardi.Human] = 0;
        AIinHome[nardi.Computer] = 0;

        // Start below any real score so the first full sequence is always taken.
        AIBestScore = -10000;

        for (int i = 0; i <= 23; i++) {
            Unit aa = board.units[i];
            int P = AILoop(curPlayer, i);
            bb = board.units[P];
            AIaddWeights[i] = 0;

            // Считаем длину цепочки ячеек противника впереди и позади данной ячейки.
            if (bb.Player != enemy) {
                sum = 0;
                if (i < 23) {
                    for (int j = i + 1; j <= 23; j++) {
                        if (board.units[AILoop(curPlayer, j)].Player == enemy) {
                            sum++;
                        } else break;
                    }
                }

                if (i > 0) {
                    for (int j = i - 1; j >= 0; j--) {
                        if (board.units[AILoop(curPlayer, j)].Player == enemy) {
                            sum++;
                        } else break;
                    }
                }

                if (sum > 1) {
                    AIaddWeights[i] = sum;
                }
            }

            if (aa.Chips > 0) {
                // First and last cells are kept in each player's own frame.
                AIplLast[aa.Player] = Mathf.Max(AILoop(aa.Player, i), AIplLast[aa.Player]);
                AIplFirst[aa.Player] = Mathf.Min(AILoop(aa.Player, i), AIplFirst[aa.Player]);
            }

            if (bb.Player == enemy) {
                if (i > 11 && AIEnemyTopPos > i) {
                    AIEnemyTopPos = i;
                }

                if (i < 12 && AIEnemyBottomPos < i) {
                    AIEnemyBottomPos = i;
                }
            } else if (bb.Player == curPlayer && i < 6) {
                // Есть наши фишки в первой четверти доски.
                hasInHome = true;
            }

            // Проверяем кол-во чипов находящихся в "доме".
            if (AILoop(nardi.Human, i) > 17 && aa.Player == nardi.Human) {
                AIinHome[nardi.Human] += aa.Chips;
            }

            if (AILoop(nardi.Computer, i) > 17 && aa.Player == nardi.Computer) {
                AIinHome[nardi.Computer] += aa.Chips;
            }
        }

        // Borne-off chips count as being at home.
        AIinHome[nardi.Human] += board.units[24].Chips;
        AIinHome[nardi.Computer] += board.units[25].Chips;
    }
}
