/*
 * Keeps the player header up to date: matching global events set the name, balance, level text and
 * avatar from their first argument. The header is shown at start and on the lobby-type show
 * events, and hidden when a game is created or the leaderboard opens.
 */
using UnityEngine;
using UnityEngine.UI;
using ru.galnenex.narde;
using ru.galnenex.logic;

public class PersonalInfoController : UIComponent
{
    public Text Name;
    public Text Balance;
    public Text Lvl;
    public Image xpBarSpr;
    public Image Avatar;

    public override void _Start()
    {
        base._Start(); 
        Show();
    }

    #region custom logic
    void OnChangeBalance(params object[] args)
    {
        // Uses ToString on args[0], so a number or a string both display.
        Balance.text = args[0].ToString();
    }

    void SetMyName(params object[] args)
    {
        Name.text = args[0].ToString();
    }

    void SetMyAvatar(params object[] args)
    {
        // The "as" cast gives null for a value that is not a Sprite, which clears the image
        // instead of throwing.
        Avatar.sprite = args[0] as Sprite;
    }

    void ShowXp(params object[] args)
    {
        // Only the level text is set here, from args[0].
        Lvl.text = args[0].ToString();
    }
    #endregion

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_balance_changed":
                OnChangeBalance(args.Args);
                break;
            case "on_refresh_xp":
                ShowXp(args.Args);
                break;
            case "on_set_myname":
                SetMyName(args.Args);
                break;
            case "on_set_myavatar":
                SetMyAvatar(args.Args);
                break;
            case "on_create_game":
            case "on_show_leaderboard":
                Hide();
                break;
            case "on_show_moneygames":
            case "on_show_mainlobby":
            case "on_show_friends":
            case "on_show_msg":
            case "on_show_help":
            case "on_create_shop":
            case "on_hide_leaderboard":
                Show();
                break;
        }
    }

}
