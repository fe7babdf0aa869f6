using UnityEngine;

namespace ru.galnenex.narde
{
    /// <summary>
    /// Signs the player up for the tournament of the table chosen in the lobby ("tournamentreg").
    /// The lobby has already taken the entry fee from the local balance; the server takes it with
    /// the registration (opcode 138 with the table's id). A refused registration, or a lost
    /// connection, gives the fee back and returns to the lobby.
    /// </summary>
    public class TournamentSignInLogic : NardiUnityLogicAdvanced
    {
        private IMoneyGame mg;

        public override void OnEnter(params object[] args)
        {
            mg = (IMoneyGame) args[0];
            StaticHelpers.TournamentGame = mg;
            ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("CONNECTING. PLEASE WAIT."), true);
            ParentAdvanced.DoGlobalEvent(this, "on_send_opcustom", 138, mg.Id);
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + (args[0] as string));
            object[] passedArgs = (args[1] as object[]);
            switch ((string) args[0])
            {
                case "end_tournament_join":
                    // Reply layout: [0] the bracket (TournamentModel JSON), [1] this player's room,
                    // empty until the tournament has all its players.
                    if ((bool) passedArgs[0])
                    {
                        ParentAdvanced.SetActiveLogic("tournament", mg, passedArgs[1]);
                    }
                    else
                    {
                        Refund();
                    }
                    break;
                case "end_internet_status_changed":
                    if (!(bool) passedArgs[0])
                    {
                        Refund();
                    }
                    break;
                default:
                    base.End(args);
                    break;
            }
        }

        private void Refund()
        {
            this.Controller.Balance += mg.Cost;
            ParentAdvanced.SetActiveLogic("init");
        }

        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
        }
    }
}
