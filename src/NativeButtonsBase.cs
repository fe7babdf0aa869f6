using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the sprite buttons of the current screen, on the "Buttons" object. The screens
/// replace or extend the list and call Start again.
/// </summary>
public class NativeButtonsBase : MonoBehaviour
{
    public List<Native2dSimpleButton> buttons = new List<Native2dSimpleButton>();

    /// <summary>
    /// Drops the buttons destroyed with an earlier screen.
    /// </summary>
    public void Start()
    {
        buttons.RemoveAll(b => b == null);
    }
}
