using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ru.galnenex.narde
{
    /// <summary>
    /// The tournament screen ("tournament"): the bracket of the tournament the player is in, and its rooms.
    /// args: the tournament's table, and the server's reply to the registration ([0] the bracket as
    /// TournamentModel JSON, [1] this player's room, empty until the tournament has its players). The
    /// bracket is kept, so coming back from a game (EndGameBase) or from the lobby's tile (MainMenu)
    /// shows the last one. Play joins the player's room as a tournament invite ("md" = "trn") would.
    /// </summary>
    public class TournamentLogic : MenuLogicBase
    {
        private IMoneyGame mg;
        private TournamentModel model;
        private string room = string.Empty;
        // The room already joined: its game has been played, or is being played.
        private string playedRoom = string.Empty;

        public override void OnEnter(params object[] args)
        {
            if (args.Length > 0 && args[0] is IMoneyGame)
            {
                mg = (IMoneyGame) args[0];
            }
            // Back from a game the board is replaced by the lobby's menu first, and the buttons that the
            // game's end turned off are turned on.
            ParentAdvanced.DoGlobalEvent(this, "on_create_main_menu");
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "TournamentHelpBtn", "MainLobbyBtn" });
            if (args.Length > 1)
            {
                Refresh((string[]) args[1]);
            }
            Show();
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string) args[0])
            {
                case "btn_PlayBtn":
                    if (CanPlay())
                    {
                        playedRoom = room;
                        ParentAdvanced.SetActiveLogic("custom_game", InviteParams());
                    }
                    break;
                case "btn_TournamentHelpBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_show_tournament_help");
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + (args[0] as string));
            object[] passedArgs = (args[1] as object[]);
            switch ((string) args[0])
            {
                case "end_tournament_join":
                    // The server tells every player of the tournament when another one registers.
                    if ((bool) passedArgs[0])
                    {
                        Refresh((string[]) passedArgs[1]);
                        Show();
                    }
                    break;
                default:
                    base.End(args);
                    break;
            }
        }

        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_hide_tournament");
        }

        private void Refresh(string[] reply)
        {
            model = JsonConvert.DeserializeObject<TournamentModel>(reply[0]);
            room = reply.Length > 1 ? reply[1] : string.Empty;
        }

        private bool CanPlay()
        {
            return model != null && room.Length > 0 && room != playedRoom;
        }

        private void Show()
        {
            ParentAdvanced.DoGlobalEvent(this, "on_show_tournament", model, CanPlay());
        }

        /// <summary>
        /// The data of a tournament invite for "custom_game": "h" host:port:game, "p"
        /// maxPlayers:bet:playersInRoom:opponentName:boardIndex (the tournament's rooms have no
        /// stake), "r" the room, "a" the opponent's avatar.
        /// </summary>
        private Dictionary<string, object> InviteParams()
        {
            // The room is "trn<tournament>_<game>"; the opponent is the other player of that game.
            TournamentGameModel game = model.games[int.Parse(room.Substring(room.LastIndexOf('_') + 1))];
            int opp = model.usernames[game.players[0]] == Controller.UserName ? game.players[1] : game.players[0];
            return new Dictionary<string, object>
            {
                { "md", "trn" },
                { "h", MainSettings.MasterServer + ":" + MainSettings.GAME },
                { "p", "2:0:2:" + model.usernames[opp] + ":" + (mg != null ? mg.Id : 0) },
                { "r", room },
                { "a", model.avatars != null ? model.avatars[opp] : string.Empty }
            };
        }
    }
}
