using UnityEngine;

/// <summary>
/// Displays a player's name
/// </summary>
public class NameTextComponent : GameComponentBase, IGameComponent
{
    public TextMesh nameText;
    public int Side;

    // Use this for initialization
    void Start()
    {
        Hide();
    }
    void Update()
    {

    }
    /// <summary>
    /// Only non-zero sides show the opponent's name; args[0] must be a string.
    /// </summary>
    public void SetName(params object[] args)
    {
        if (Side != 0)
            nameText.text = (string)args[0];
    }
    /// <summary>
    /// Sets the name of the player.
    /// </summary>
    public void SetMyName(params object[] args)
    {
        if (Side == 0)
            nameText.text = (string)args[0];
    }
}
