using UnityEngine;

/// <summary>
/// A panel of the horizontal scroll between the menu and its lists: the object that is moved
/// under the scroll content, the canvas that shows it, and its place in the order.
/// </summary>
public interface IScrollableElement
{
    GameObject GameObject { get; }
    Canvas Canvas { get; }
    int Index { get; }
}
