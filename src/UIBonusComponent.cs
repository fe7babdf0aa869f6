/// <summary>
/// Daily bonus popup of the lobby. ToShow is off while a screen that it must not cover (the
/// leaderboard) is open.
/// </summary>
public class UIBonusComponent : UIComponent
{
    public static bool ToShow = true;
}
