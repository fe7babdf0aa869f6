using ru.galnenex.logic;

/// <summary>
/// A scene component that the logics drive through its assigner: it is shown, hidden and told
/// what to do, and it reports back through OnResult.
/// </summary>
public interface IGameComponent
{
    event DLogicEvent OnResult;

    bool IsShow { get; set; }

    void Show(params object[] args);

    void Hide(params object[] args);

    void Do(params object[] args);
}
