using System;
using ru.galnenex.logic;
using UnityEngine.UI;

/// <summary>
/// Daily bonus popup of the lobby: the bonus that can be claimed now (ClaimBonusBtn), or the next
/// one and the time until it. ToShow is off while a screen that it must not cover (the
/// leaderboard) is open.
/// </summary>
public class UIBonusComponent : UIComponent
{
    public static bool ToShow = true;

    public Text BonusText;

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_bonus_show_claim":
                BonusText.text = TextManager.GetString("DAILY BONUS") + ": " + args.Args[0] + " " + TextManager.GetString("coins");
                EnableBtn(true, "ClaimBonusBtn");
                if (ToShow)
                    Show();
                break;
            case "on_bonus_show_progress":
                BonusText.text = TextManager.GetString("NEXT BONUS") + ": " + args.Args[1] + " " + TextManager.GetString("coins") + " "
                    + TextManager.GetString("in") + " " + TimeSpan.FromSeconds((int)args.Args[2]).ToString();
                EnableBtn(false, "ClaimBonusBtn");
                if (ToShow)
                    Show();
                break;
            case "on_hide_menu_complete":
            case "on_show_leaderboard":
                Hide();
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }
}
