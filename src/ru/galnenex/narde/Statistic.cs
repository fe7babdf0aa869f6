/*
 * Dice-statistics screen state for a multiplayer narde game. On entry it shows the player's dice
 * statistics and enables only its five buttons; on exit it hides the display and disables them.
 * While open, End keeps tracking game events (dice rolls, chip moves, connection changes) so the
 * match state stays current, and Btn, Escape or a new turn leave the screen through CallbackLogic.
 */
using System;
using System.Collections.Generic;
using ru.galnenex.logic;
using UnityEngine;

namespace ru.galnenex.narde
{
    public class Statistic : GamePlayBaseLogic
    {
        static Dictionary<string, int> deny;
        static Dictionary<string, int> on;

        public Statistic () : base ()
        {
        }

        public override void OnEnter (params object[] args)
        {
            // The player's statistics are shown first; the Player and AI buttons switch between
            // the two data sets.
            ParentAdvanced.DoGlobalEvent (this, "on_disp_show_player", new object[] {
                Dice.DispMPU,
                Dice.NumOfRollsMP
            });
            ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[] {
                "CloseStat",
                "Player",
                "AI",
                "Numbers",
                "Percent"
            });
            
            // Runs after the display and buttons are set up.
            base.OnEnter (args);
        }

        public override void OnExit (params object[] args)
        {
            ParentAdvanced.DoGlobalEvent (this, "on_disp_hide");
            ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[] {
                "CloseStat",
                "Player",
                "AI",
                "Numbers",
                "Percent"
            });
        }

        protected override void EventEnd (params object[] args)
        {
        }

        public override void End (params object[] args)
        {
            // args[0] must be present; args[1] is read as object[] and is null if it is not one.
            Debug.Log ("[" + DateTime.Now.TimeOfDay.ToString () + "]-------------------------- " + args [0].ToString ());
            object[] data = args [1] as object[];
            switch (args[0] as string) {
            case "end_game_background":
            case "end_internet_status_changed":
                // data[0] must be a bool. When it is false, control moves to "dc", which is passed
                // callbackLogic as the logic to return to.
                if (!(bool)data [0]) {
                    ParentAdvanced.SetActiveLogic ("dc", new object[] {
                        callbackLogic
                    });
                } 
                break;

            case "end_opponent_connect_err":
                // The error is handled by the base first; then the screen closes.
                base.End (args);
                Btn (new object[] {"btn_CloseStat" });
                break;

            case "end_dice_rolled":
                // These checks run in order. "mp_turn" becomes "mp_start_turn", which the next
                // check does not match. "mp_start_game" becomes "mp_turn" only on the local
                // player's turn.
                if (callbackLogic == "mp_turn") {
                    callbackLogic = "mp_start_turn";
                }

                if (callbackLogic == "mp_start_game" && nardi.IsMyTurn) {
                    callbackLogic = "mp_turn";
                }

                if (nardi.IsMyTurn) {
                    startTurnQueue.Enqueue (args);
                }

                break;

            case "end_chip_moved":
                // Moves are tracked here only during "mp_turn"; otherwise the base handles the
                // event.
                if (callbackLogic == "mp_turn") {
                    mpTurnQueue.Enqueue (args);
                    --moveCtr;

                    Debug.Log ("isMyTurn: " + nardi.IsMyTurn + "  moveCtr: " + moveCtr);

                    int playerId = (int)data [0];

                    // Example: with moveCtr at 2, the second move brings it to 0 and reports the
                    // move. The argument says whether the mover was nardi.Player.
                    if (nardi.IsMyTurn && moveCtr == 0) {
                        PlayerChipMoved (playerId == nardi.Player);
                    }

                    // Pip counts are refreshed after every tracked move, on either player's turn.
                    ParentAdvanced.DoGlobalEvent (this, "on_set_pl_pips", new object[] {playerId, 
                        nardi.MoveRules.GetPlayerPipsCount (playerId)
                    });
                } else {
                    base.End (args);
                }

                break;
                
            default:
                base.End (args);
                break;
            }
        }
        
        protected override void StartTurn() {
            // A new turn closes the statistics screen before the base starts the turn.
            Btn(new object[] { "btn_CloseStat" });
            
            base.StartTurn ();
        }


        public override void Btn (params object[] args)
        {
            switch (args[0] as string) {
            case "btn_CloseStat":
                ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                // Returns to the logic saved in callbackLogic.
                CallbackLogic();
                break;
            case "btn_Player":
                ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                ParentAdvanced.DoGlobalEvent(this, "on_disp_show_player", new object[] {Dice.DispMPU, Dice.NumOfRollsMP});
                break;
            case "btn_AI":
                ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                ParentAdvanced.DoGlobalEvent(this, "on_disp_show_player", new object[] {Dice.DispMPOpp, Dice.NumOfRollsMP});
                break;
            case "btn_Numbers":
                break;                
            case "btn_Percent":
                break;
            case "btn_ChatBtn":
                ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                // Opens chat and passes callbackLogic so chat can return to the same logic.
                ParentAdvanced.SetActiveLogic("chat", new object[] {callbackLogic});
                break;
            case "btn_StatBtn":
                // Pressing the statistics button again closes the screen.
                Btn(new object [] {"btn_CloseStat" }); // pop
                break;
            default:
                base.Btn (args);
                break;
            }
            
        }

        public override void OnUpdate (params object[] args)
        {
            // Escape acts like the close button.
            if (Input.GetKeyDown(KeyCode.Escape)) {
                Btn(new object [] {"btn_CloseStat" });
            }
            base.OnUpdate ();
        }

    }
}
