/*
 * Holds one lobby table's data and tells its view when a shown value changes. Each property setter
 * stores the new value in its backing field and passes it, boxed, to the matching event through
 * Raise, while the constructor fills the fields directly, so building a table raises nothing. Id
 * and Name are fixed after construction; Level, TournamentSize and Collection are plain properties
 * that raise no event.
 */
using ru.galnenex.narde;

/// <summary>
/// A lobby table. Setting a shown value raises its event, with the new value, for the table's
/// view; each set raises it, changed or not.
/// </summary>
public class MoneyGameModel : IMoneyGame
{
    public event NardiController.DChanged OnActiveChange;
    public event NardiController.DChanged OnCountPlayerChange;
    public event NardiController.DChanged OnCountMaxChange;
    public event NardiController.DChanged OnCostChange;
    public event NardiController.DChanged OnTournamentChanged;
    public event NardiController.DChanged OnPrizeChanged;
    public event NardiController.DChanged OnSiblingIndexChanged;
    public event NardiController.DChanged OnEnableStateChanged;

    public ItemMoneyGameView view;

    /// <summary>
    /// Writing this public field directly changes ActiveGame without raising OnActiveChange.
    /// </summary>
    public bool activeGame;

    private int index;
    private int cost;
    private int countPlayers;
    /// <summary>
    /// countOfMaxPlayers and prize are not constructor arguments, so a new table starts with an
    /// empty seat text and a prize of 0.
    /// </summary>
    private string countOfMaxPlayers = string.Empty;
    private bool isTournament;
    private int prize;
    private bool enabled;

    public MoneyGameModel(int id, string name, int cost, int countPlayers, int level, bool isTournament, bool activeGame, bool enabled)
    {
        Id = id;
        Name = name;
        // The lobby place starts as the id, so tables are ordered by id until Index is set.
        index = id;
        this.cost = cost;
        this.countPlayers = countPlayers;
        Level = level;
        this.isTournament = isTournament;
        this.activeGame = activeGame;
        this.enabled = enabled;
    }

    public int Id { get; private set; }

    public string Name { get; private set; }

    public int Level { get; set; }

    public int TournamentSize { get; set; }

    public MoneyGameCollection Collection { get; set; }

    public int Index
    {
        get { return index; }
        set
        {
            index = value;
            Raise(OnSiblingIndexChanged, value);
        }
    }

    public int Cost
    {
        get { return cost; }
        set
        {
            cost = value;
            Raise(OnCostChange, value);
        }
    }

    public int CountPlayers
    {
        get { return countPlayers; }
        set
        {
            countPlayers = value;
            Raise(OnCountPlayerChange, value);
        }
    }

    public string CountOfMaxPlayers
    {
        get { return countOfMaxPlayers; }
        set
        {
            countOfMaxPlayers = value;
            Raise(OnCountMaxChange, value);
        }
    }

    public bool IsTournament
    {
        get { return isTournament; }
        set
        {
            isTournament = value;
            Raise(OnTournamentChanged, value);
        }
    }

    public int Prize
    {
        get { return prize; }
        set
        {
            prize = value;
            Raise(OnPrizeChanged, value);
        }
    }

    /// <summary>
    /// ActiveGame is get-only in IMoneyGame, so this setter is reachable only through a
    /// MoneyGameModel reference.
    /// </summary>
    public bool ActiveGame
    {
        get { return activeGame; }
        set
        {
            activeGame = value;
            Raise(OnActiveChange, value);
        }
    }

    public bool Enabled
    {
        get { return enabled; }
        set
        {
            enabled = value;
            Raise(OnEnableStateChanged, value);
        }
    }

    /// <summary>
    /// A handler is null when no view has subscribed, and the check keeps a set from throwing then.
    /// </summary>
    private void Raise(NardiController.DChanged handler, object value)
    {
        if (handler != null)
        {
            handler(value);
        }
    }
}
