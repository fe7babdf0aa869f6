using System.Collections.Generic;

/// <summary>
/// A computer player: it searches the moves of the dice in `moves` and leaves the best sequence
/// there as start and end points, and it answers the doubling cube.
/// </summary>
public interface IAI
{
    int[] moves { get; set; }

    int maxChain { get; set; }

    void Init();

    void BoardPrepass();

    bool GenerateMoves(int lvl, bool head, int takenFromHead, Dictionary<int, List<MovesTree>> ar, bool test = false);

    bool BoardPostpass(Dictionary<int, List<MovesTree>> ptr, int lvl = -1, bool test = false);

    int AILoop(int pl, int i);

    int ResponseToDouble(int doubleMulti, bool isBeaver = false);

    bool OfferDouble(int doubleMulti);
}
