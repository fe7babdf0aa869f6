/// <summary>
/// Marks a component that joins a part of the scene to the logics.
/// </summary>
public interface IAssigner
{
}
