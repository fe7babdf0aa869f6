/*
 * Shows the game rules as a UI panel whose body text comes from TextManager, and drives its show
 * and hide from named global events. The IsTournament flag splits instances by event: normal
 * panels answer on_show_help and on_set_help, and tournament panels answer
 * on_show_tournament_help. When the optional selector and help-text parts are present, Show brings
 * them in, on_close_menus hides only them, and HideMenuComplete hides the panel together with
 * both. A selector move reported as false hides the panel.
 */
using System;
using System.Collections.Generic;
using ru.galnenex.logic;
using UnityEngine;
using UnityEngine.UI;


public class Help : UIComponent {
    public Text help;
    public Text title;
    /// <summary>
    /// Decides which show events this instance reacts to; on_hide_help and on_hide_menu_complete
    /// act regardless of it.
    /// </summary>
    public bool IsTournament;
    /// <summary>
    /// Optional; when assigned, _Start hooks its OnMoved callback, and on_set_help passes it the
    /// event's string array.
    /// </summary>
    public UIRuleSelectorView Selector;
    public UITransitionComponent HelpText;

    /// <summary>
    /// Becomes true only in HideMenuComplete while the panel is shown, and Show resets it; the
    /// value is then handed to the selector's and help text's Hide.
    /// </summary>
    private bool complexHide = false;

    static Dictionary<string, int> adh;

    /// <summary>
    /// Hooks the selector callback before the base start runs, so it is in place once the component
    /// starts.
    /// </summary>
    public override void _Start()
    {
        if (Selector != null)
        {
            // The callback argument is unboxed as bool, so it must carry a boxed bool; false hides
            // this panel and true does nothing.
            Selector.OnMoved = (o) =>
            {
                if (!(bool) o)
                {
                    Hide();
                }
            };
        }
        base._Start();
    }

    /// <summary>
    /// The title is null-checked but the help Text is not, so help must be assigned before the text
    /// is set.
    /// </summary>
    protected override void InitText()
    {
        if (title != null)
            title.text = TextManager.GetString("RULES");
        if (IsTournament)
        {
            // The rules text itself is the lookup key, and whatever TextManager.GetString returns
            // for it becomes the panel body; ## appears inside the key as written.
            help.text = TextManager.GetString("Setup:##Each player starts with fifteen checkers on the rightmost point of the far side of the board, at diagonally opposite corners from each other. They both move in the same direction, counterclockwise, around the board.##Object:##The object of the game is to move all your checkers around the board and bear them off. White bears off at the lower-right; Red bears off at the upper-left. To start: Both players roll one die and the higher number goes first. That player rolls the dice again to begin his turn. After the first game, the winner of the previous game goes first.##Movement:##The roll of the dice indicates how many points, or pips, the player is to move his checkers. The following rules apply: A checker may be moved only to an open point,one that is not occupied by any opposing checkers.The numbers on the two dice constitute separate moves. For example, if you roll 5 and 3, you may move one checker five spaces to an open point and another checker three spaces to an open point, or you may move the one checker a total of eight spaces to an open point, but only if the intermediate point (either three or five spaces from the starting point) is also open. Doubles are played twice. For example, a roll of 6-6 means you have four sixes to use. You must use both numbers of a roll if possible, or all four numbers in the case of doubles. If you can play one number but not both, you must play the higher one.Moving off the \"head\": The starting point for either player is called that player's \"head\". You may move only one checker off of your head each turn. The one exception is the first roll of the game in which you may move two checkers off your head. Two off the head is forced when a player rolls 3-3, 4-4, or 6-6 for his first roll. No hitting: A major difference between Narde and other forms of backgammon is that there is no hitting in this game. One checker by itself controls a point, and an opposing checker may not land or touch down there. Limitation on primes: You may not build a prime (six consecutive blocks) in front of all of the opponent's checkers; at least one opposing checker must be in front of your prime.##Bearing off:##Once you have moved all fifteen of your checkers into their finishing table, you may begin bearing off. You bear off a checker by rolling a number that corresponds to the point on which it resides, then removing the checker from the board. If there is no checker on the point indicated by the roll, you must make a legal move using a checker on a higher-numbered point. If there are no checkers on higher-numbered points, you must remove a checker from the highest point that has a checker.##Scoring:##The first player to bear off all his checkers wins the game and scores one point. If the winner bears off all his checkers before the loser has borne off any, he gets two points.");
        }
        else
        {
            help.text =
                TextManager.GetString("Setup:##Each player starts with fifteen checkers on the rightmost point of the far side of the board, at diagonally opposite corners from each other. They both move in the same direction, counterclockwise, around the board.##Object:##The object of the game is to move all your checkers around the board and bear them off. White bears off at the lower-right; Red bears off at the upper-left. To start: Both players roll one die and the higher number goes first. That player rolls the dice again to begin his turn. After the first game, the winner of the previous game goes first.##Movement:##The roll of the dice indicates how many points, or pips, the player is to move his checkers. The following rules apply: A checker may be moved only to an open point,one that is not occupied by any opposing checkers.The numbers on the two dice constitute separate moves. For example, if you roll 5 and 3, you may move one checker five spaces to an open point and another checker three spaces to an open point, or you may move the one checker a total of eight spaces to an open point, but only if the intermediate point (either three or five spaces from the starting point) is also open. Doubles are played twice. For example, a roll of 6-6 means you have four sixes to use. You must use both numbers of a roll if possible, or all four numbers in the case of doubles. If you can play one number but not both, you must play the higher one.Moving off the \"head\": The starting point for either player is called that player's \"head\". You may move only one checker off of your head each turn. The one exception is the first roll of the game in which you may move two checkers off your head. Two off the head is forced when a player rolls 3-3, 4-4, or 6-6 for his first roll. No hitting: A major difference between Narde and other forms of backgammon is that there is no hitting in this game. One checker by itself controls a point, and an opposing checker may not land or touch down there. Limitation on primes: You may not build a prime (six consecutive blocks) in front of all of the opponent's checkers; at least one opposing checker must be in front of your prime.##Bearing off:##Once you have moved all fifteen of your checkers into their finishing table, you may begin bearing off. You bear off a checker by rolling a number that corresponds to the point on which it resides, then removing the checker from the board. If there is no checker on the point indicated by the roll, you must make a legal move using a checker on a higher-numbered point. If there are no checkers on higher-numbered points, you must remove a checker from the highest point that has a checker.##Scoring:##The first player to bear off all his checkers wins the game and scores one point. If the winner bears off all his checkers before the loser has borne off any, he gets two points.");
        }
    }

    /// <summary>
    /// complexHide is cleared before base.Show so a panel reopened after HideMenuComplete starts
    /// from the plain state.
    /// </summary>
    public override void Show()
    {
        complexHide = false;
        base.Show();
        // The selector and help text are shown only when both are assigned; if only one is set,
        // neither is shown here.
        if (Selector != null && HelpText != null)
        {
            Selector.Show(false);
            HelpText.Show(false);
        }
    }

    /// <summary>
    /// Does nothing if the panel is not currently shown, so a repeated on_hide_menu_complete has no
    /// further effect.
    /// </summary>
    public void HideMenuComplete()
    {
        if (isShow)
        {
            base.Hide();
            // The flag is set before the two Hide calls because its value, true, is what they
            // receive.
            complexHide = true;
            if (Selector != null)
                Selector.Hide(complexHide);
            if (HelpText != null)
                HelpText.Hide(complexHide);
        }
    }

    /// <summary>
    /// Events not listed fall through to the base handler, so a case added here overrides the base
    /// handling for that name.
    /// </summary>
    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_hide_menu_complete":
                HideMenuComplete();
                break;
            case "on_show_help":
                if (!IsTournament)
                    Show();
                break;
            case "on_set_help":
                // Args is cast with as, so a payload that is not a string array reaches Init as
                // null.
                if (!IsTournament)
                    Selector.Init(args.Args as string[]);
                break;
            case "on_show_tournament_help":
                if (IsTournament)
                    Show();
                break;
            // Hides the selector and help text with false but leaves the panel itself and
            // complexHide as they are.
            case "on_close_menus":
                if (Selector != null)
                    Selector.Hide(false);
                if (HelpText != null)
                    HelpText.Hide(false);
                break;
            case "on_hide_help":
                Hide();
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }
}
