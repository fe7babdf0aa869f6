namespace ru.galnenex.logic
{
    /// <summary>
    /// A state of the game: entered and left by the controller, fed with the buttons, the ends of
    /// the views' work and the server's responses.
    /// </summary>
    public interface ILogic
    {
        void OnEnter(params object[] args);

        void OnExit(params object[] args);

        void Do(params object[] args);

        void Btn(params object[] args);

        void End(params object[] args);

        void Response(params object[] args);
    }

    /// <summary>
    /// A logic that is run every frame.
    /// </summary>
    public interface IUnityLogic
    {
        void OnUpdate(params object[] args);
    }
}
