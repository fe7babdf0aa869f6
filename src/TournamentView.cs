using System.Linq;
using ru.galnenex.logic;
using UnityEngine.UI;

/// <summary>
/// The tournament screen (on_show_tournament: the TournamentModel, or null when the player is in
/// none, and whether the player's game may be joined): the tournament's number, its players as
/// "joined/size", and the games of the bracket, one a line as "name - name" (and, once played, a line
/// "WINNER: name"). PlayBtn joins the player's game. It closes when a game or another screen opens.
/// </summary>
public class TournamentView : UIComponent
{
    public Text Title;
    public Text Players;
    public Text Games;

    private void SetBracket(TournamentModel model)
    {
        Title.text = TextManager.GetString("TOURNAMENT") + (model != null ? " #" + model.tounament_id : string.Empty);
        if (model == null)
        {
            Players.text = string.Empty;
            Games.text = TextManager.GetString("CHOOSE A TOURNAMENT TABLE IN THE LOBBY");
            return;
        }
        Players.text = TextManager.GetString("PLAYERS") + ": " + model.usernames.Length + "/" + model.player_count;
        if (model.games == null || model.games.Length == 0)
        {
            Games.text = TextManager.GetString("WAITING FOR PLAYERS");
            return;
        }
        Games.text = string.Join("\n", model.games.Select(g => string.Join(" - ", g.players.Select(p => model.usernames[p]).ToArray())
            + (g.winner > -1 ? "\n" + TextManager.GetString("WINNER") + ": " + model.usernames[g.winner] : string.Empty)).ToArray());
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_show_tournament":
                Show();
                SetBracket(args.Args[0] as TournamentModel);
                EnableBtn((bool)args.Args[1], "PlayBtn");
                break;
            case "on_hide_tournament":
            case "on_create_game":
            case "on_show_moneygames":
            case "on_show_mainlobby":
            case "on_close_menus":
                Hide();
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }
}
