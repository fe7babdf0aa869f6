namespace ru.galnenex.logic
{
    /// <summary>
    /// An event of the logic framework: a global event of the logics, or a component's result.
    /// </summary>
    public delegate void DLogicEvent(object sender, LogicEventArgs args);
}
