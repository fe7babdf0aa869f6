using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On the "PrivateMesItem" chat bubble: turns it to the other side for the opponent's messages.
/// </summary>
public class UIChatOppositeComponent : MonoBehaviour
{
    /// <summary>
    /// Flips the bubble horizontally and its texts back, so they still read left to right.
    /// </summary>
    public void MirrorComponent()
    {
        transform.localScale = Mirrored(transform.localScale);
        foreach (Text t in GetComponentsInChildren<Text>())
        {
            if (t.transform != transform)
                t.transform.localScale = Mirrored(t.transform.localScale);
        }
    }

    private static Vector3 Mirrored(Vector3 scale)
    {
        return new Vector3(-scale.x, scale.y, scale.z);
    }
}
