using UnityEngine;

/// <summary>
/// The board screen, root of the "Game" prefab. NardiMain sets its mode before showing it; the
/// chips scale by ChipScaleDelta while flying.
/// </summary>
public class Game : MonoBehaviour
{
    /// <summary>
    /// Vertical distance per 0.001 of chip scale in flight (a guess; the inspector value is lost).
    /// </summary>
    public static float ChipScaleDelta = 0.05f;

    public NativeButtonsBase btnBase;
    public bool IsHotseat;
    public string customBoard;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
