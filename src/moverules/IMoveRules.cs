using System.Collections.Generic;

namespace moverules
{
    /// <summary>
    /// What a game of either kind asks of its rules: the moves of a chip, placing and taking back
    /// a move, pips, bearing off and the score of a won game.
    /// </summary>
    public interface IMoveRules
    {
        int[] GetPossibleMovesForChip(ChipModel chip);

        int[] GetPossibleMovesForChip(ChipModel chip, ref PosMoves usedMoves);

        List<int> GetPlayerChipsPositions(int pl);

        bool CheckPossibleMoves(int[] units);

        int GetPlayerPipsCount(int player);

        int[] GetPipsCount();

        int GetScoreWin(int pl);

        int GetScoreLose(int pl);

        List<int> SplitMove(ChipModel movChip, int newPos, int move);

        bool CanPlace(ChipModel chip, int pos);

        bool IsHitting(ChipModel chip, int pos);

        bool CanThrow(ChipModel chip, int pos, int pl, int move, out int throwMove);

        bool MoveChipCheck(ChipModel chip, int pos, bool isUndo = false);

        void UndoMoveCheck();

        int CountInHome(int pl);

        int CountInHomeFull(int pl);

        int OppositePlayer(int p);

        int OpponentLoop(int pl, int i);

        List<int> SwapMoves(List<int> moves);

        int LoopBoard(int num);

        int Loop(int n);
    }

    /// <summary>
    /// The rules of playing both dice and of the six-point block.
    /// </summary>
    public interface INardiMoveRules : IMoveRules
    {
        HashSet<int> MaxMoveDisallowed { get; }

        List<int> GenerateAllAvailableMoves(List<int> playersChips);

        int[] GetAvailableMoves(ChipModel chip, List<int> playersActiveChips);

        bool IsItBlock(int oldPos, int newPos, int pl);
    }
}
