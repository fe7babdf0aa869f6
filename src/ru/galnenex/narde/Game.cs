/*
 * Runs one backgammon-style game against the computer or in hotseat mode as a logic state. It
 * talks to the view only through named events sent with ParentAdvanced.DoGlobalEvent, and it takes
 * replies through Btn for button ids and End for "end_..." callbacks. Board, dice pool and cube
 * live in the shared Nardi.Instance, and this class keeps the turn flags around it. Setup runs
 * from OnEnter to the end_game_created branch (InitAI, save loading, first roll). After that, the
 * endOfTurn flag polled by OnUpdate switches the player and rolls, and end_dice_rolled leads to
 * Roll, where the AI plays through DoAI or the human clicks through PositionClick. Each MoveChip
 * raises moveCtr for its animation, each end_chip_moved lowers it, and the turn only advances when
 * it reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;
using ru.galnenex.logic;
using System.Linq;
using ru.galnenex.utils;
using Newtonsoft.Json;

namespace ru.galnenex.narde
{
	public class Game : NardiUnityLogicAdvanced, ILogic, IUnityLogic
	{
		protected bool interstitialPressed = false;
		protected bool failedReceiveInterstitial = false;
		protected bool interstitialShowing = false;
		/// <summary>
		/// Set from many places and consumed once per frame by OnUpdate, which hands the turn over;
		/// setting it twice before the next frame still gives one turn change.
		/// </summary>
		protected bool EndOfTurn;
		private bool isWin = false;
		protected IAI ai = null;
		/// <summary>
		/// One flag per player index for hotseat; SetEndTurn clears a player's flag after its first
		/// finished turn and drops nardi.FirstRoll once both are false.
		/// </summary>
		private bool[] hsFirstRoll;
		/// <summary>
		/// Filled by DoAI with the move tree the AI generates for the current dice.
		/// </summary>
		protected Dictionary<int, List<MovesTree>> movesTree;

		protected bool isPause = false;
		protected bool isDisp = false;
		protected bool isMenu = false;
		protected bool isLoaded = false;
		protected bool isMoving = false;
		protected bool callInterstitial = false;

		private bool menuPressed = false;

		/// <summary>
		/// Number of chip animations still running: MoveChip adds one per accepted move,
		/// end_chip_moved subtracts one, and the turn continues only when it falls to zero or
		/// below.
		/// </summary>
		private int moveCtr = 0;

		/// <summary>
		/// Target points for the currently selected chip, as computed in PositionClick.
		/// </summary>
		protected int[] posMoves;
		/// <summary>
		/// Read from the "side" preference on entry; a value other than 0 makes several events
		/// report the opposite player so the view's orientation matches.
		/// </summary>
		private int side;

		protected DoubleState doubleState = DoubleState.None;
		protected bool isBeaver = false;

		//************ End Game *************
		private bool endGame = false;
		/// <summary>
		/// Milliseconds of play, frozen while the app is in background.
		/// </summary>
		private float elapsedTimeInGame = 0;
		//************ End Game *************
		private bool isPauseGame = false;

		/// <summary>
		/// Positions from the last ActivatePlayer call, expanded by GenerateAllAvailableMoves when
		/// two or more dice remain; PositionClick passes it to GetAvailableMoves.
		/// </summary>
		List<int> playersActiveChips = new List<int> ();

		/// <summary>
		/// Shared game model; every method here reads and writes the same instance.
		/// </summary>
		INardiGame nardi = Nardi.Instance;

		public bool endOfTurn {
			get { return EndOfTurn; }
			set { EndOfTurn = value; }
		}

		/// <summary>
		/// Resets every per-game flag before the view is asked to build the board; args[0], when
		/// present, must be a bool and selects hotseat mode. The rest of setup runs in the
		/// end_game_created branch of End.
		/// </summary>
		public override void OnEnter (params System.Object[] args)
		{
			interstitialPressed = false;
			interstitialShowing = false;
			failedReceiveInterstitial = false;
			callInterstitial = false;

			endOfTurn = false;
			menuPressed = false;
			isPauseGame = false;

			//************ End Game *************
			elapsedTimeInGame = 0;
			//************ End Game *************

			isPause = false;
			isDisp = false;
			isMenu = false;
			isMoving = false;
			isLoaded = false;
			endGame = false;

			nardi.Init ();

			moveCtr = 0;
			// Both hotseat players start with their first turn still pending.
			hsFirstRoll = new bool[2] { true, true };

			doubleState = DoubleState.None;
			isBeaver = false;

			side = PlayerPrefs.GetInt ("side", 0);

			nardi.IsHotseat = (args.Length > 0) ? (bool)args [0] : false;
			if (PlayerPrefs.GetInt ("rnd", 0) != 1) {
				Dice.IsLocal = true;
			}
			ParentAdvanced.DoGlobalEvent (this, "on_hide_roll_btn");
			ParentAdvanced.DoGlobalEvent (this, "on_create_game", nardi.IsHotseat, string.Empty);
			Dice.IsLocal = true;
			ParentAdvanced.DoGlobalEvent (this, "on_offline_ui_mode", true);
			// The double belongs to games against the computer and online.
			if (nardi.IsHotseat) {
				ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[]{"DoubleBet"});
			}
			StaticHelpers.InGame = true;
		}

		/// <summary>
		/// Switches nardi.Player to the other side first, then rolls, passing Dice.Roll the side
		/// that just finished, and copies both values into nardi's dice. Called only from OnUpdate
		/// when a turn ends.
		/// </summary>
		private void DiceRoll(){
			nardi.Player = nardi.MoveRules.OppositePlayer (nardi.Player);
			Dice.Roll (nardi.IsHotseat, nardi.MoveRules.OppositePlayer (nardi.Player));
			nardi.SetDices (Dice.D1, Dice.D2);
		}

		/// <summary>
		/// Asks the view to show D1/D2 for the player to move; outside hotseat with side not 0 the
		/// opposite index is sent. Also clears any pending double exchange. The end_dice_rolled
		/// branch of End then calls Roll.
		/// </summary>
		private void VisualRollDice(){
			ParentAdvanced.DoGlobalEvent (this, "on_dice_rolled", Dice.D1, Dice.D2, (nardi.IsHotseat) ? nardi.Player : ((PlayerPrefs.GetInt ("side", 0) == 0) ? (nardi.Player) : nardi.MoveRules.OppositePlayer (nardi.Player)));
			doubleState = DoubleState.None;
		}

		/// <summary>
		/// Stores the side with the higher die in nardi.Player, and a tie leaves it unchanged. The
		/// DiceRoll after end_dice_first_rolled flips Player before the first real roll. Example:
		/// D1=5, D2=3 sets Computer, so the flip gives the first roll to Human. Outside hotseat
		/// with side not 0 the values reach the view swapped.
		/// </summary>
		private void DiceFirstRoll(){
			Dice.FirstRoll ();
			if (Dice.D1 > Dice.D2) {
				nardi.Player = nardi.Computer;
			} else if (Dice.D1 < Dice.D2) {
				nardi.Player = nardi.Human;
			}
			ParentAdvanced.DoGlobalEvent (this, "on_dice_first_rolled", (nardi.IsHotseat) ? Dice.D1 : ((PlayerPrefs.GetInt ("side", 0) == 0) ? (Dice.D1) : Dice.D2), (nardi.IsHotseat) ? Dice.D2 : ((PlayerPrefs.GetInt ("side", 0) == 0) ? (Dice.D2) : Dice.D1));
		}

		public override void Response (params System.Object[] args)
		{

		}

		/// <summary>
		/// Dispatches view button ids; args[0] must be the id string, and unknown ids are ignored.
		/// </summary>
		public override void Btn (params System.Object[] args)
		{
			ParentAdvanced.DoGlobalEvent (this, "on_btn_sound");
			switch ((string)args [0]) {
			case "btn_Rematch":
			case "btn_Restart":
				// Any selection and highlights are dropped before the confirmation prompt covers
				// the board.
				nardi.UnselectChip ();
				ActivateMoves (new int[0]);
				ParentAdvanced.DoGlobalEvent (this, "on_gameresult_hide");
				// Only asks for confirmation; the btn_Exit+Btn and btn_Exit-Btn cases below handle
				// the answer to this "Exit"-tagged prompt.
				ParentAdvanced.DoGlobalEvent (this, "on_message_show_react", TextManager.GetString ("DO YOU REALLY WANT TO RESTART?"), "Exit", TextManager.GetString ("RESTART"), TextManager.GetString ("CANCEL"));
					break;
			case "btn_Resume":
				isPause = false;
				isMenu = false;
				ParentAdvanced.DoGlobalEvent (this, "on_pause", isPause);
				if (!nardi.IsHotseat) {
					ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[]{ "StatBtn" });
				}
				ParentAdvanced.DoGlobalEvent (this, "on_message_menu_hide");
				break;
			case "btn_MenuOn":
			case "btn_MenuOff":
				// Both ids toggle the same flag, so either button opens a closed menu and closes
				// an open one.
				isMenu = !isMenu;
				if (isMenu) {
					ParentAdvanced.DoGlobalEvent (this, "on_message_menu_show");
				} else {
					ParentAdvanced.DoGlobalEvent (this, "on_message_menu_hide");
				}
				break;
			case "btn_MainMenu":
				ParentAdvanced.DoGlobalEvent (this, "on_gameresult_hide");
				Btn (new System.Object[]{"btn_CloseStat"});
				// Saves so an unfinished game can be loaded on return; SaveGame does nothing once
				// the game has ended.
				SaveGame ();
				// Makes the interstitial callbacks in End switch to the "init" logic instead of
				// offering a rematch.
				menuPressed = true;
				if (!endGame) {
					ShowInterstitial ();
				} else {
					StaticHelpers.CanSend130 = true;
					ParentAdvanced.SetActiveLogic ("init", isWin);
				}
				break;
			case "btn_Undo":
				UndoMove ();
				break;
			case "btn_StatBtn":
				// Opening the statistics panel drops any selection and pauses input; closing
				// reuses the btn_CloseStat branch.
				isDisp = !isDisp;
				if (isDisp) {
					ActivateMoves (new int[0]);
					nardi.UnselectChip ();
					isPause = true;
					ParentAdvanced.DoGlobalEvent (this, "on_disp_show_player", Dice.DispGame, Dice.NumOfRollsGame);
					ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[]{ "CloseStat", "StatBtn", "Player", "AI" });
					ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[]{ "Undo" });
				} else {
					Btn (new System.Object[]{"btn_CloseStat"});
				}
				ParentAdvanced.DoGlobalEvent (this, "on_pause", isPause);
				break;
			case "btn_CloseStat":
				ParentAdvanced.DoGlobalEvent (this, "on_disp_hide");
				EnableUndoBtn ();
				if (!nardi.IsHotseat) {
					ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[]{ "StatBtn" });
				}
				isPause = false;
				isDisp = false;
				ActivatePlayer (nardi.Player);
				break;
			case "btn_Player":
				ParentAdvanced.DoGlobalEvent (this, "on_disp_show_player", Dice.DispGame, Dice.NumOfRollsGame);
				break;
			case "btn_AI":
				ParentAdvanced.DoGlobalEvent (this, "on_disp_show_player", Dice.DispAIGame, Dice.NumOfRollsGame);
				break;
			// The human offers the cube to the AI. This happens only outside hotseat, on the
			// human's turn, while the human owns the cube and the stake is below 64. Ownership is
			// removed before OfferAIDouble gets the answer.
			case "btn_Double+Btn":
				ActivateMoves (new int[0]);
				nardi.UnselectChip ();
				isPause = true;
				ParentAdvanced.DoGlobalEvent (this, "on_message_menu_hide");
				ParentAdvanced.DoGlobalEvent (this, "on_message_hide");

				if (!nardi.IsHotseat && nardi.Player == nardi.Human) {
					if (nardi.IsDoubleCubeMine && nardi.DoubleMulti < 64) {
						nardi.IsDoubleCubeMine = false;
						ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");
						OfferAIDouble(false);
					}
				}
				break;
			// Declined offer prompt: input resumes and the already rolled dice are shown.
			case "btn_Double-Btn":
				ParentAdvanced.DoGlobalEvent (this, "on_message_hide");
				ActivatePlayer (nardi.Player);
				ParentAdvanced.DoGlobalEvent (this, "on_hide_roll_btn");
				isPause = false;
				VisualRollDice ();
				break;
			// Input is paused and the roll button hidden while the double confirmation is open.
			case "btn_DoubleBet":
				ActivateMoves (new int[0]);
				nardi.UnselectChip ();
				isPause = true;

				ParentAdvanced.DoGlobalEvent (this, "on_hide_roll_btn");
				ParentAdvanced.DoGlobalEvent (this, "on_message_show_react", TextManager.GetString ("DO TOU REALLY WANT TO OFFER DOUBLE?"), "Double", TextManager.GetString ("ACCEPT"), TextManager.GetString ("CANCEL"));
				break;
			case "btn_RollBtn":
				doubleState = DoubleState.None;
				ParentAdvanced.DoGlobalEvent (this, "on_hide_roll_btn");
				VisualRollDice ();
				break;
			// The human takes the AI's double and the stake doubles. Without a beaver, the
			// computer then plays its turn through DoAI and the cube passes to the human. After a
			// beaver, the dice are shown for the next move.
			case "btn_AcceptDouble":
				ParentAdvanced.DoGlobalEvent (this, "on_double_message_hide");
				ParentAdvanced.DoGlobalEvent (this, "on_message_hide");
				DoubleMulti ();
				if (!isBeaver) {
					DoAI (false);
					nardi.IsDoubleCubeMine = true;
				} else {
					VisualRollDice ();
				}
				break;
			// Refusing the AI's double ends the game as a computer win scored by rejection
			// (winType 1).
			case "btn_RejectDouble":
				ParentAdvanced.DoGlobalEvent (this, "on_double_message_hide");
				ParentAdvanced.DoGlobalEvent (this, "on_message_hide");
				EndGame (nardi.Computer, true);
				break;
			// The human accepts the AI's double and redoubles at once. This case applies the first
			// doubling, and OfferAIDouble doubles again on acceptance. Example: at stake 2 the AI
			// offered 4, this sets 4 and offers 8, and an accepting AI makes it 8. The press is
			// ignored when the doubled stake would reach 64.
			case "btn_DoubleDouble":
				if (nardi.DoubleMulti * 2 < 64) {
					ParentAdvanced.DoGlobalEvent (this, "on_double_message_hide");
					ParentAdvanced.DoGlobalEvent (this, "on_message_hide");
					nardi.IsDoubleCubeMine = true;
					nardi.DoubleMulti *= 2;
					OfferAIDouble (true);
				}
				break;
			// Confirmed restart: both save keys for this mode are wiped so the next start does not
			// load, then the "game" logic is activated again with the same hotseat flag.
			case "btn_Exit+Btn":
				nardi.MovesStack.Clear ();
				PlayerPrefs.SetString ("savegamevar_hs_" + nardi.IsHotseat.ToString ().ToLower (), string.Empty);
				PlayerPrefs.SetString ("savegameobj_hs_" + nardi.IsHotseat.ToString ().ToLower (), string.Empty);
				PlayerPrefs.Save ();
				ParentAdvanced.DoGlobalEvent (this, "on_gameresult_hide");
				ParentAdvanced.SetActiveLogic ("game", nardi.IsHotseat);
				break;
			// Cancelled restart: reopens what the dialog interrupted, chosen from doubleState;
			// with no double pending the current player's chips are activated again.
			case "btn_Exit-Btn":
				ParentAdvanced.DoGlobalEvent (this, "on_message_hide");
				ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[] {
					"AcceptDouble",
					"RejectDouble"
				});
				if (doubleState == DoubleState.ReqDouble) {
					ParentAdvanced.DoGlobalEvent (this, "on_show_roll_btn", (side == 0) ? nardi.Human : (nardi.MoveRules.OppositePlayer (nardi.Player)));
				} else if (doubleState == DoubleState.ResponseDouble) {
					ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[]{"DoubleDouble"});
					ParentAdvanced.DoGlobalEvent (this, "on_double_message_show", nardi.DoubleMulti * 2);
				} else if (doubleState == DoubleState.ResponseBeaver) {
					isBeaver = true;
					ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[]{"DoubleDouble"});
					ParentAdvanced.DoGlobalEvent (this, "on_double_message_show", nardi.DoubleMulti * 2);
					ParentAdvanced.DoGlobalEvent (this, "on_message_hide");
				} else {
					ActivatePlayer (nardi.Player);
				}
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Only requests that an ad be loaded, and only when ads are enabled; it is shown later
		/// through ShowInterstitial.
		/// </summary>
		protected void CallInterstitial(){
			if (Controller.AdsEnabled) {
					ParentAdvanced.DoGlobalEvent (this, "on_load_interstitial");	
				}
		}

		/// <summary>
		/// Logs the play time, truncated to a whole number of milliseconds, before asking for the
		/// ad; the outcome returns through the end_interstitial_* cases of End.
		/// </summary>
		protected void ShowInterstitial(){
			ParentAdvanced.DoGlobalEvent (this, "on_message_hide");
			ParentAdvanced.DoGlobalEvent (this, "on_message_menu_hide");

			MainSettings.GA.LogTiming ("gametime", (long)elapsedTimeInGame, "singleplayer", "singleplayer");

			ParentAdvanced.DoGlobalEvent (this, "on_show_interstitial");
		}

		/// <summary>
		/// Handles "end_..." callbacks: args[0] is the id and args[1] an object[] payload that only
		/// some cases read.
		/// </summary>
		public override void End (params System.Object[] args)
		{
			Debug.Log ("-------------------" + args [0].ToString ());
			object[] payload = args [1] as object[];
			switch ((string)args [0]) {
			case "end_game_created":
				ParentAdvanced.DoGlobalEvent (this, "on_reset_dices");
				ParentAdvanced.DoGlobalEvent (this, "on_message_menu_hide");
				if (!isLoaded) {
					ActivateMoves (new int[0]);
				}

				ParentAdvanced.DoGlobalEvent (this, "on_message_hide");
				ParentAdvanced.DoGlobalEvent (this, "on_message_menu_hide");


				ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[]{"Undo"});

				CallInterstitial ();


				int maxNameLength = 15;
				string uName = Controller.UserName;
				if (uName.Length == 0) {
					uName = "Player_" + UnityEngine.Random.Range (0, 99999).ToString ();
				}

				if (maxNameLength < uName.Length) {
					uName = uName.Substring (0, maxNameLength) + "...";
				}

				ParentAdvanced.DoGlobalEvent (this, "on_set_myname", string.Empty);
				ParentAdvanced.DoGlobalEvent (this, "on_set_name", string.Empty);

				ParentAdvanced.DoGlobalEvent (this, "on_set_bank", string.Empty, string.Empty);
				ParentAdvanced.DoGlobalEvent (this, "on_offline_ui_mode", true);
				ParentAdvanced.DoGlobalEvent (this, "on_double_reset_multi");

				// InitAI loads any saved game and sets isLoaded, which the check below depends on,
				// so this call must come first.
				InitAI (nardi.Chips);

				ParentAdvanced.DoGlobalEvent (this, "on_set_pips", nardi.MoveRules.GetPipsCount ());

				// A restored game continues with its saved dice instead of a new first roll.
				if (isLoaded) {
					return;
				}
				DiceFirstRoll ();
				break;
			case "end_game_background":
				// payload[0] is true while the app is in background; it stops the game timer in
				// OnUpdate.
				isPauseGame = (bool)payload [0];
				break;
			case "end_created_game":
				break;
			case "end_chip_restored":
				if (!nardi.IsHotseat) {
					ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[]{ "StatBtn" });
				}
				break;
			case "end_position_clicked":
				ParentAdvanced.DoGlobalEvent (this, "on_ui_message_hide", string.Empty);
				PositionClick ((int)payload [0]);
				break;
			// Explains why a greyed point was refused, only to the side allowed to click and only
			// while a chip is selected; end_late_hide_message hides the hint after 2 seconds.
			case "end_disable_position_clicked":
				if ((!nardi.IsHotseat && nardi.Player == nardi.Human) || nardi.IsHotseat) {
					if (nardi.MovingChip != null) {
						int clickPosition = (int)payload [0];
						if (nardi.MoveRules.MaxMoveDisallowed.Contains (clickPosition)) {
							ParentAdvanced.DoGlobalEvent (this, "on_ui_message_show", TextManager.GetString ("Higher dice must be played, or you can move two checkers instead of one."), string.Empty);
							ParentAdvanced.DoGlobalEvent (this, "on_wait_pause", 2.0f, "end_late_hide_message");
						}
					}
				}
				break;
			case "end_late_hide_message":
				ParentAdvanced.DoGlobalEvent (this, "on_ui_message_hide", string.Empty);
				break;
			case "end_dice_rolled":
				Roll ();
				break;
			case "end_dice_first_rolled":
				endOfTurn = true;
				if (!nardi.IsHotseat) {
					ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[]{ "StatBtn" });
				}
				break;
			case "end_app_save":
				SaveGame ();
				break;
			// The payload is {bool, string[]} and nothing happens when the bool is false. The
			// first string packs moves as four-digit groups, two digits for the source point and
			// two for the target. For example, "0511" moves the top chip of point 5 to point 11.
			// moveCtr restarts at 0 so each MoveChip is matched by one end_chip_moved. An empty
			// string means no move and ends the turn at once.
			case "end_end_turn":
				if ((bool)payload [0]) {
					string[] answ_str = (string[])payload [1];
					moveCtr = 0;
					if (answ_str [0].Length > 0) {
						int len = answ_str [0].Length / 4;
						for (int i = 0; i < len; i++) {
							int pos1 = i * 4;
							int pos2 = pos1 + 2;
							int chipPos = int.Parse (answ_str [0].Substring (0 + pos1, 2));
							int movingPos = int.Parse (answ_str [0].Substring (0 + pos2, 2));
							MoveChip (nardi.Board.units [chipPos].Peek (), movingPos, false, i);
						}
					} else {
						endOfTurn = true;
					}
				}
				break;
			// Fires once per finished animation. When the last one of a batch lands, the human (or
			// either side in hotseat) is checked for further moves, while the computer's turn
			// simply ends.
			case "end_chip_moved":
				isMoving = false;
				moveCtr--;
				Debug.LogError ("moveCtr: " + moveCtr);
				if (moveCtr <= 0) {
					if (!nardi.IsHotseat) {
						if (nardi.Player == nardi.Human) {
							PlayerChipMoved ();
						} else {
							endOfTurn = true;
						}
					} else {
						PlayerChipMoved ();
					}
				}
				// Pip count is refreshed after every animation, not only the last.
				ParentAdvanced.DoGlobalEvent (this, "on_set_pl_pips", nardi.Player, nardi.MoveRules.GetPlayerPipsCount (nardi.Player));
				break;
			case "end_late_show_ad":
				ShowInterstitial ();
				break;
			// After an ad, or when none loaded: without a menu press the save is cleared and a
			// rematch is offered; after btn_MainMenu the init logic takes over and receives
			// whether the player won.
			case "end_interstitial_not_loaded":
			case "end_interstitial_showed":
				if (!menuPressed) {
					PlayerPrefs.SetString ("savegamevar_hs_" + nardi.IsHotseat.ToString ().ToLower (), string.Empty);
					PlayerPrefs.SetString ("savegameobj_hs_" + nardi.IsHotseat.ToString ().ToLower (), string.Empty);
					PlayerPrefs.Save ();
					ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[]{ "Rematch", "MainMenu", "Restart" });
					ParentAdvanced.DoGlobalEvent (this, "on_gameresult_rematch_invite");
				} else {
					StaticHelpers.CanSend130 = true;
					ParentAdvanced.SetActiveLogic ("init", isWin);
				}
				break;
			case "end_interstitial_failed":
				failedReceiveInterstitial = true;
				break;
			// Wipes every stored preference, not only the save keys, then returns to init.
			case "end_late_test":
				PlayerPrefs.DeleteAll ();
				PlayerPrefs.Save ();
				Btn (new System.Object[]{"btn_Menu"});
				StaticHelpers.CanSend130 = true;
				ParentAdvanced.SetActiveLogic ("init");
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Per frame, endOfTurn is consumed once and highlights and the undo stack are cleared.
		/// Then the game ends if the slot 24+Player holds all 15 of the current player's chips;
		/// otherwise DiceRoll and VisualRollDice pass the turn.
		/// </summary>
		public override void OnUpdate (params System.Object[] args)
		{
			if (endOfTurn) {
				endOfTurn = false;
				ActivateMoves (new int[0]);
				nardi.MovesStack.Clear ();
				ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[]{ "Undo" });
				if (nardi.Board.units [24 + nardi.Player].Chips == 15) {
					EndGame (nardi.Player);
					return;
				} else {
					DiceRoll ();
					VisualRollDice ();
				}
				nardi.MovesStack.Clear ();
			}

			//************ End Game *************
			if (!isPauseGame) {
				// deltaTime is in seconds, so the timer counts milliseconds.
				elapsedTimeInGame += Time.deltaTime * 1000;
			}
			//************ End Game *************

			if (Input.GetKeyDown (KeyCode.Escape) && !interstitialShowing && !callInterstitial && !isDisp) {
				Btn (new object[]{ "btn_MenuOn" });
			}
			if (Input.GetKeyDown (KeyCode.Escape) && !interstitialShowing && !callInterstitial && isDisp) {
				Btn (new object[]{ "btn_CloseStat" });
			}
		}

		/// <summary>
		/// Doubles the stake and updates the cube view; the owner flag is inverted when side is not
		/// 0 so the cube follows the board orientation.
		/// </summary>
		private void DoubleMulti(){
			nardi.DoubleMulti *= 2;
			ParentAdvanced.DoGlobalEvent (this, "on_double_set_multi", nardi.DoubleMulti, (PlayerPrefs.GetInt ("side", 0) == 0) ? nardi.IsDoubleCubeMine : !nardi.IsDoubleCubeMine);
		}

		/// <summary>
		/// Asks the AI whether it takes a cube of DoubleMulti*2. Answer 1 accepts: the stake
		/// doubles and play resumes with the dice shown. Answer 2 is a beaver: the stake doubles
		/// without a cube update and the human must accept or reject, with redoubling disabled.
		/// Zero or below resigns. Example: stake 1, answer 2 gives stake 2 and a prompt showing 4.
		/// </summary>
		private void OfferAIDouble(bool isBeaver = false){
			int doubleResp = ai.ResponseToDouble (nardi.DoubleMulti * 2, isBeaver);
			if (doubleResp > 0) {
				if (doubleResp == 1) {
					DoubleMulti ();
					this.isBeaver = false;
					VisualRollDice ();
				} else if (doubleResp == 2) {
					nardi.DoubleMulti *= 2;
					doubleState = DoubleState.ResponseBeaver;
					this.isBeaver = true;
					ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[]{
						"AcceptDouble",
						"RejectDouble"
					});
					ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[]{"DoubleDouble"});
					ParentAdvanced.DoGlobalEvent (this, "on_double_message_show", nardi.DoubleMulti * 2);
					ParentAdvanced.DoGlobalEvent (this, "on_message_hide");
				}
			} else {
				// The AI declined, so the human wins with the rejected scoring.
				EndGame (nardi.Human, true);
			}
		}

		/// <summary>
		/// Marks the game over so SaveGame stops writing, clears this mode's save, updates
		/// statistics outside hotseat and shows the result. After a 1-second wait, end_late_show_ad
		/// shows an ad. A declined double scores winType 1; otherwise GetScoreWin decides, and 2
		/// counts as a gammon with a "GAMMON" suffix and a Mars or LoseMars increment.
		/// </summary>
		private void EndGame (int winPlayer, bool rejected = false)
		{

			endGame = true;
			Dice.ResetGameStat ();
			PlayerPrefs.SetString ("savegamevar_hs_" + nardi.IsHotseat.ToString ().ToLower (), string.Empty);
			PlayerPrefs.SetString ("savegameobj_hs_" + nardi.IsHotseat.ToString ().ToLower (), string.Empty);
			PlayerPrefs.Save ();

			ParentAdvanced.DoGlobalEvent (this, "on_btn_disable");

			int side = PlayerPrefs.GetInt ("side", 0);

			string winMes = string.Empty;
			string loseMes = string.Empty;
			if (nardi.IsHotseat) {
				winMes = TextManager.GetString ("White won!");
				loseMes = TextManager.GetString ("Black won!");
			}

			// The message and result follow winPlayer, which after a declined double need not be
			// the side to move. Outside hotseat both messages stay empty.
			string resultMessage = (winPlayer == nardi.Human) ? winMes : loseMes;
			int winType = (rejected) ? 1 : nardi.MoveRules.GetScoreWin (winPlayer);
			// The streak rises for every finished game and is reset below when the computer wins.
			if (!nardi.IsHotseat) {
				Controller.Games++;
				Controller.WinStreak++;
			}

			int playerOut = nardi.Player;

			bool isWin = winPlayer == nardi.Human;
			GameResultState resState;
			if (!rejected) {
				resState = (isWin) ? GameResultState.WinGame : GameResultState.LoseGame;
			} else {
				resState = (isWin) ? GameResultState.ResignCorrect : GameResultState.ResignIncorrect;
			}

			if (winType == 2) {
				resultMessage += TextManager.GetString ("GAMMON");
			}

			if (!nardi.IsHotseat && winPlayer == nardi.Human) {
				Controller.Wins++;
				this.isWin = true;
				if (winType == 2) {
					Controller.Mars++;
				}
			} else if (!nardi.IsHotseat && winPlayer == nardi.Computer) {
				Controller.WinStreak = 0;
				if (winType == 2) {
					Controller.LoseMars++;
				}
			} else if (nardi.IsHotseat) {
				// In hotseat, the init logic is always told the game was won.
				this.isWin = true;
			}

			GameResult result = new GameResult(isWin, resState, StaticHelpers.MyName, TextManager.GetString("Computer"), resultMessage, 0, 0, winType, -1, -1, 0, 0, 0, 0);

			if (Controller.IsInitedCloud) {
				ParentAdvanced.DoGlobalEvent (this, "on_afapi_request", "send_lb", new SetStatisticRequest(Controller.Wins, Controller.Mars, Controller.LoseMars, Controller.Games, Controller.WinStreak).ToDictionary(), "POST");
			}

			ParentAdvanced.DoGlobalEvent (this, "on_gameresult_show", result);
			ParentAdvanced.DoGlobalEvent (this, "on_wait_pause", 1.0f, "end_late_show_ad");
			ParentAdvanced.DoGlobalEvent (this, "on_btn_disable");
			// From here on, the Escape handling in OnUpdate is blocked.
			callInterstitial = true;
		}
		private void SaveGame(){
			if (endGame) {
				return;
			}
			Save (nardi, new int[]{Dice.D1, Dice.D2});
		}

		/// <summary>
		/// Serialized form of the first save key: the two dice and the pending double exchange; the
		/// board goes to the second key.
		/// </summary>
		private class sgm{
			public int[] Dices { get; set; }
			public List<byte[]> DicePool_0 { get; set; }
			public List<byte[]> DicePool_1 { get; set; }
			public DoubleState DoubleState { get; set; }
			public bool IsBeaver { get; set; }
		}

		/// <summary>
		/// Writes two keys per mode, suffixed "true" or "false" from IsHotseat. n must be a Nardi
		/// because it is cast for serialization. IgnoreAndPopulate leaves out members that hold
		/// their default values.
		/// </summary>
		private void Save(INardiGame n, int[] dices){
			PlayerPrefs.SetString ("savegamevar_hs_" + n.IsHotseat.ToString().ToLower(), JsonConvert.SerializeObject (new sgm{Dices=dices, DoubleState=doubleState, IsBeaver=isBeaver}));
			PlayerPrefs.SetString ("savegameobj_hs_" + n.IsHotseat.ToString().ToLower(), JsonConvert.SerializeObject ((Nardi)n, Formatting.None, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate }));
			PlayerPrefs.Save ();
		}

		/// <summary>
		/// Restores only when both keys are non-empty. RestoreDices runs after the board restore
		/// because it reads nardi.Player. Any exception is only logged, and isLoaded stays false
		/// unless every step ran.
		/// </summary>
		private void Load(bool hs){
			try {
				string PlayerSavedState_1 = PlayerPrefs.GetString ("savegamevar_hs_" + hs.ToString ().ToLower (), string.Empty);
				string PlayerSavedState_2 = PlayerPrefs.GetString ("savegameobj_hs_" + hs.ToString().ToLower(), string.Empty);
				if (PlayerSavedState_1.Length > 0 && PlayerSavedState_2.Length > 0) {
					sgm sgm_ = JsonConvert.DeserializeObject<sgm> (PlayerSavedState_1);
					Dice.D1 = sgm_.Dices [0];
					Dice.D2 = sgm_.Dices [1];
					doubleState = sgm_.DoubleState;
					isBeaver = sgm_.IsBeaver;
					JNardi js = JsonConvert.DeserializeObject<JNardi> (PlayerSavedState_2);
					((Nardi)nardi).RestoreFromJson (js);
					RestoreDices ();
					isLoaded = true;
				}
			} catch (System.Exception ex) {
				Debug.LogError (ex.Message);
			}
		}

		private void RestoreDices(){
			ParentAdvanced.DoGlobalEvent (this, "on_dice_restored", Dice.D1, Dice.D2, (nardi.IsHotseat) ? nardi.Player : ((PlayerPrefs.GetInt ("side", 0) == 0) ? (nardi.Player) : nardi.MoveRules.OppositePlayer (nardi.Player)));
			StaticHelpers.FDRolled = true;
		}

		/// <summary>
		/// Two-click move input. With no chip selected, a click picks the top chip of a non-empty
		/// point while dice remain and lists its targets. The selection is kept only when posMoves
		/// has more than one entry. With a chip selected, clicking its own point deselects, and any
		/// other point is taken as the target.
		/// </summary>
		protected virtual void PositionClick (int pos)
		{
			if (isMoving) {
				return;
			}
			if (nardi.MovingChip == null) {
				if (nardi.Board.units [pos].Count > 0 && nardi.Dices.Count > 0) {
					nardi.MovingChip = nardi.Board.units [pos].Peek ();
					// The restricted target list applies when two non-double dice remain and not
					// all 15 chips are home, using the combinations stored by ActivatePlayer.
					if (!nardi.IsDouble && nardi.Dices.Count > 1 && nardi.MoveRules.CountInHomeFull (nardi.Player) != 15) {
						posMoves = nardi.MoveRules.GetAvailableMoves (nardi.MovingChip, playersActiveChips);
					} else {
						posMoves = nardi.MoveRules.GetPossibleMovesForChip (nardi.MovingChip);
					}
					if (posMoves.Length > 1) {
						ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[]{ "Undo" });
						nardi.MovingChip.Select = true;
						ActivateMoves (posMoves);
					} else {
						nardi.MovingChip = null;
					}
				}
			} else {
				int movingPos = pos;
				int pos_ = nardi.MovingChip.Pos;
				if (movingPos == pos_) {
					nardi.UnselectChip ();
					ActivateMoves (new int[0]);
					if (nardi.Dices.Count > 0) {
						ActivatePlayer (nardi.Player);
					}
					EnableUndoBtn ();
					return;
				}

				// Slots 26 and 27 are mapped to -1 and 24 so that movingPos - pos_ yields a
				// distance from them.
				if (pos_ == 26) {
					pos_ = -1;
				}
				if (pos_ == 27) {
					pos_ = 24;
				}
				int moveCount = movingPos - pos_;
				// For player 1, distances are recomputed through ai.AILoop when bearing off to 25
				// with all 15 chips home, and for moves from points 12..23 to a target below 23.
				if (nardi.Player == 1) {
					if (nardi.MoveRules.CountInHomeFull (nardi.Player) == 15 && movingPos == 25) {
						moveCount = movingPos - ai.AILoop(1, pos_);
					} else if (movingPos < 23 && pos_ <= 23 && pos_ >= 12) {
						moveCount = ai.AILoop (nardi.Computer, movingPos) - ai.AILoop (nardi.Computer, pos_);
					}
				}

				// SplitMove returns the chain of points the chip passes; each neighbouring pair
				// becomes one MoveChip, so one click can start several animations.
				List<int> moves = nardi.MoveRules.SplitMove (nardi.MovingChip, movingPos, moveCount);
				for (int i = 0; i < moves.Count - 1; i++) {
					MoveChip (nardi.Board.units [moves [i]].Peek (), moves [i + 1]);
				}

				ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[]{ "Undo" });
				ActivateMoves (new int[0]);
				// Dice bookkeeping for a plain roll, with dice 3 and 5 as the example. A distance
				// of 8 uses both, and so does 6, which is above the larger die but below the sum.
				// A distance of 4 lies between the dice and spends the 5, 2 is below both and also
				// spends the 5, and 3 spends the 3.
				if (nardi.Dices.Count == 2 ||
					(nardi.Dices.Count == 1 && nardi.DoubleCntr == 0)) {
					// When the computer-side player bears off to 25, a distance one above a die or
					// above the sum is reduced by one first.
					if (nardi.Player == nardi.Computer && movingPos == 25) {
						if (moveCount == (Dice.D1 + Dice.D2 + 1) || moveCount == (Dice.D1 + 1) || moveCount == (Dice.D2 + 1)) {
							moveCount--;
						}
					}
					if (moveCount == (Dice.D1 + Dice.D2) ||
						(moveCount > nardi.Dices.Max () && moveCount < (Dice.D1 + Dice.D2))) {
						nardi.Dices.Clear ();
					} else {
						if (moveCount < nardi.Dices.Min () ||
							(moveCount > nardi.Dices.Min () && moveCount < nardi.Dices.Max ())) {
							moveCount = nardi.Dices.Max ();
						}
						nardi.Dices.Remove (moveCount);
					}
				} else if (nardi.Dices.Count == 1 && nardi.DoubleCntr > 0) {
					if (nardi.Player == 1) {
						if (moveCount % nardi.DoubleDice == 1 || (nardi.DoubleDice == 1 && movingPos == 25)) {
							moveCount--;
						}

					}
					nardi.DoubleCntr -= Mathf.CeilToInt (moveCount / (float)nardi.DoubleDice);
					if (nardi.FirstRoll && Dice.D1 == Dice.D2 && Dice.D1 == 6 && nardi.DoubleCntr == 2) {
						nardi.DoubleCntr = 0;
					}
					if (nardi.DoubleCntr == 0) {
						nardi.Dices.Remove (nardi.Dices [0]);
					}
				}
				// TakenFromHead counts moves starting from the point ai.AILoop(Player, 0) returns;
				// UndoMove lowers it again for moves from 0 or 12.
				if (movingPos - moveCount == ai.AILoop (nardi.Player, 0)) {
					nardi.TakenFromHead++;
				}
				// Further clicks are blocked until end_chip_moved clears this flag.
				isMoving = true;
				nardi.UnselectChip ();

			}
		}

		/// <summary>
		/// Runs after the last animation of a human or hotseat move. With dice left, the turn ends
		/// only if no active chip can move; otherwise statistics and undo are enabled again.
		/// </summary>
		protected virtual void PlayerChipMoved ()
		{
			bool isEnd = false;
			if (nardi.Dices.Count > 0) {
				int[] playerChips = ActivatePlayer (nardi.Player);
				isEnd = !nardi.MoveRules.CheckPossibleMoves (playerChips);
				if (isEnd) {
					SetEndTurn ();
				} else {
					if (!nardi.IsHotseat) {
						ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[]{ "StatBtn" });
					}
					EnableUndoBtn ();
				}
			} else {
				SetEndTurn ();
			}
		}

		/// <summary>
		/// Outside hotseat the first-roll phase ends after any turn; in hotseat only after both
		/// players finished one.
		/// </summary>
		private void SetEndTurn(){
			endOfTurn = true;
			if (!nardi.IsHotseat) {
				nardi.FirstRoll = false;
			} else if (nardi.FirstRoll) {
				hsFirstRoll [nardi.Player] = false;
				if (hsFirstRoll.All (f => !f)) {
					nardi.FirstRoll = false;
				}
			}
		}

		/// <summary>
		/// Creates a fresh AI, loads any save, and for a loaded game works out who acts next. A
		/// loaded game that is already won ends at once. When the computer is to move, or the human
		/// has no move, the AI first decides whether to offer a double. If it does, the human gets
		/// accept, reject and redouble buttons; otherwise the turn passes.
		/// </summary>
		protected virtual void InitAI (ChipModel[] chips)
		{
			ai = new AI ();

			Load (nardi.IsHotseat);

			if (isLoaded) {

				ParentAdvanced.DoGlobalEvent (this, "on_restore_chips", nardi.Chips);

				if (nardi.DoubleMulti > 1) {
					ParentAdvanced.DoGlobalEvent (this, "on_double_set_multi", nardi.DoubleMulti, (PlayerPrefs.GetInt ("side", 0) == 0) ? nardi.IsDoubleCubeMine : !nardi.IsDoubleCubeMine);
				}

				if (nardi.Board.units [24 + nardi.Player].Chips == 15) {
					EndGame (nardi.Player);
					return;
				}
			} else {
				ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[]{ "Undo" });
				Dice.ResetGameStat ();
			}

			ai.Init ();

			if (isLoaded) {
				// Undo comes back for a restored game only if it holds recorded moves and, outside
				// hotseat, player 0 is to move.
				if ((!nardi.IsHotseat && nardi.UndoCtr > 0 && nardi.Player == 0) || (nardi.IsHotseat && nardi.UndoCtr > 0)) {
					ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[]{ "Undo" });
				} else {
					ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[]{ "Undo" });
				}

				if (!nardi.IsHotseat) {
					if (nardi.Computer == nardi.Player || !nardi.MoveRules.CheckPossibleMoves (ActivatePlayer (nardi.Human, true))) {
						if (ai.OfferDouble (nardi.DoubleMulti * 2)) {
							doubleState = DoubleState.ResponseDouble;
							ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[]{
								"AcceptDouble",
								"RejectDouble"
							});
							ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[]{"DoubleDouble"});
							ParentAdvanced.DoGlobalEvent (this, "on_double_message_show", nardi.DoubleMulti * 2);
							ParentAdvanced.DoGlobalEvent (this, "on_message_hide");
						} else {
							endOfTurn = true;
						}
					} else {
						ai.maxChain = 1;
						if (doubleState != DoubleState.ReqDouble){
							ActivatePlayer (nardi.Player);
						}
					}
				} else if (nardi.MoveRules.CheckPossibleMoves (ActivatePlayer (nardi.Player, true))) {
					ai.maxChain = 1;
					ActivatePlayer (nardi.Player);
				} else {
					endOfTurn = true;
				}
			} else {
				ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[]{ "Undo" });
			}

		}

		/// <summary>
		/// Reverts the last recorded move for the player to move; it is refused when nothing is
		/// recorded, while paused, or on the computer's turn. The chip goes back without a new
		/// record. A move that IsItBlock flags also undoes the move before it, and a move with a
		/// HitMove returns that chip too.
		/// </summary>
		protected virtual void UndoMove ()
		{
			if (nardi.UndoCtr == 0) {
				return;
			}
			if (isPause) {
				return;
			}
			if (!nardi.IsHotseat && nardi.Player != nardi.Human) {
				return;
			}
			ActivateMoves (new int[0]);
			Move lastMove = nardi.MovesStack.Pop ();
			Debug.Log ("UndoMove: " + lastMove);
			bool blockMove = (nardi.MoveRules.IsItBlock (lastMove.NewPos, lastMove.OldPos, lastMove.Chip.Player) && nardi.MovesStack.Count > 0);

			MoveChip (lastMove.Chip, lastMove.OldPos, true);
			if (blockMove) {
				UndoMove ();
			}

			if (lastMove.HitMove != null) {
				MoveChip (lastMove.HitMove.Chip, lastMove.HitMove.OldPos, true, 0, true);
			}

			// Gives back the spent steps. During doubles, moves into slot 24+Player use ceil,
			// player 1 offsets by 13 there and by 24 when its move wraps; double 3s from 5 to 11
			// returns 2 steps. For plain rolls the missing die is added back, D1 first: with 2 and
			// 5 rolled and only 5 left, 2 returns.
			if (nardi.DoubleCntr > 0 && nardi.DoubleCntr < 4) {
				if (24 + nardi.Player == lastMove.NewPos) {
					if (nardi.Player == 0) {
						nardi.DoubleCntr += Mathf.CeilToInt ((lastMove.NewPos - lastMove.OldPos) / (float)nardi.DoubleDice);
					} else {
						nardi.DoubleCntr += Mathf.CeilToInt ((lastMove.NewPos - (lastMove.OldPos + 13)) / (float)nardi.DoubleDice);
					}
				} else if (nardi.Player == 1 && lastMove.OldPos > lastMove.NewPos) {
					nardi.DoubleCntr += (lastMove.NewPos - (lastMove.OldPos - 24)) / nardi.DoubleDice;
				} else {
					nardi.DoubleCntr += (lastMove.NewPos - lastMove.OldPos) / nardi.DoubleDice;
				}
			} else {
				if (!nardi.Dices.Contains (Dice.D1)) {
					nardi.Dices.Add (Dice.D1);
				} else if (!nardi.Dices.Contains (Dice.D2)) {
					nardi.Dices.Add (Dice.D2);
				}
			}


			Debug.Log ("Undo moves: " + U.ToString<int> (nardi.Dices));
			Debug.Log ("Undo moves double: " + nardi.DoubleCntr);

			nardi.UnselectChip ();
			if (nardi.TakenFromHead > 0) {
				// Only moves starting on point 0 or 12 lower the counter.
				if (lastMove.OldPos == 0 ||
					lastMove.OldPos == 12) {
					nardi.TakenFromHead--;
				}
			}
			ActivatePlayer (nardi.Player);

			// One undo per press: the button stays off until EnableUndoBtn runs again, for example
			// after the next move or after closing the statistics panel.
			ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[]{"Undo"});
		}

		/// <summary>
		/// Undo is offered only when moves are recorded and, outside hotseat, player 0 is to move.
		/// </summary>
		private void EnableUndoBtn(){
			if ((!nardi.IsHotseat && nardi.MovesStack.Count > 0 && nardi.Player == 0) || (nardi.IsHotseat && nardi.MovesStack.Count > 0)) {
				ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new string[]{ "Undo" });
			}
		}

		/// <summary>
		/// Runs the AI synchronously. It gets the remaining dice and builds the move tree between
		/// BoardPrepass and BoardPostpass, which leaves the chosen moves in ai.moves as alternating
		/// source and target points. Each is written as two digits, and the joined string goes
		/// straight into the end_end_turn branch of End.
		/// </summary>
		private void DoAI(bool test = false){
			ai.moves = nardi.Dices.ToArray ();
			movesTree = new Dictionary<int, List<MovesTree>> ();
			ai.maxChain = 0;
			ai.BoardPrepass ();
			ai.GenerateMoves (1, false, 0, movesTree, test);
			ai.moves = new int[0];
			ai.BoardPostpass (movesTree, -1, test);
			string[] answ = new string[ai.moves.Length];
			for (int i = 0; i < answ.Length; i++) {
				answ [i] = ai.moves [i].ToString ("D2");
			}
			string answ_str = string.Join (string.Empty, answ);
			End (new object[]{ "end_end_turn", new object[]{ true, answ_str.Split (new char[]{ '|' }) } });
		}

		/// <summary>
		/// Runs after the dice animation. Outside hotseat the computer plays at once, while the
		/// human either gets active chips or, with no legal move, the turn passes. In hotseat the
		/// current player is handled like the human.
		/// </summary>
		protected virtual void Roll ()
		{
			if (!nardi.IsHotseat) {
				if (nardi.Computer == nardi.Player) {
					DoAI ();
				} else if (!nardi.MoveRules.CheckPossibleMoves (ActivatePlayer (nardi.Human, true))) {
					endOfTurn = true;
				} else {
					ai.maxChain = 1;
					ActivatePlayer (nardi.Player);
				}
			} else if (nardi.MoveRules.CheckPossibleMoves (ActivatePlayer (nardi.Player, true))) {
				ai.maxChain = 1;
				ActivatePlayer (nardi.Player);
			} else {
				endOfTurn = true;
			}
		}

		/// <summary>
		/// Moves one chip and starts its animation. It returns false without touching moveCtr for a
		/// null chip, a move onto its own point, a target CanPlace rejects, player 0 moving past
		/// 24, or a chip not on top of its point. On success the move is recorded unless it is an
		/// undo.
		/// </summary>
		public virtual bool MoveChip (ChipModel chip, int pos, bool isUndo = false, int num = 0, bool isUndoHit = false)
		{
			if (chip == null) {
				return false;
			}

			if (pos == chip.Pos) {
				return false;
			}
			bool hitMove = false;
			if (!nardi.MoveRules.CanPlace (chip, pos)) {
				return false;
			}

			if (nardi.Player == 0 && pos > 24) {
				return false;
			}
			// Chips with Pos -1 are not taken off any point.
			if (chip.Pos > -1) {
				Unit oldPoint = nardi.Board.units [chip.Pos];
				if (oldPoint.Count > 0 && !(oldPoint.Peek ().Equals (chip))) {
					return false;
				}
				oldPoint.Pop ();
			}
			ParentAdvanced.DoGlobalEvent (this, "on_hide_roll_btn");
			Move hitMove_ = null;

			// The stack height before the push is sent, which becomes the chip's slot index on the
			// target point.
			ParentAdvanced.DoGlobalEvent (this, "on_mv_ch", chip, pos, nardi.Board.units [pos].Count, hitMove || isUndoHit);
			nardi.Board.units [pos].Push (chip);
			chip.CPos = nardi.Board.units [pos].Count - 1;
			Debug.LogError (new Move (chip, chip.Pos, pos, hitMove_));
			if (!isUndo) {
				// The record is made before chip.Pos changes, so the Move keeps the old position.
				nardi.MovesStack.Push (new Move (chip, chip.Pos, pos, hitMove_));
			}
			chip.Pos = pos;
			// Matched by one end_chip_moved when this chip's animation ends.
			moveCtr++;

			return true;

		}

		protected virtual void ActivateMoves (int[] moves)
		{
			ParentAdvanced.DoGlobalEvent (this, "on_active_moves", moves);
		}

		/// <summary>
		/// Returns the positions of pl's chips and always clears isPause. With check false, it also
		/// expands playersActiveChips to move combinations when two or more dice remain, and
		/// highlights the chips unless a react message is on screen. With check true it only
		/// computes.
		/// </summary>
		protected virtual int[] ActivatePlayer (int pl, bool check = false)
		{
			List<int> chips = new List<int> ();
			isPause = false;
			chips = nardi.MoveRules.GetPlayerChipsPositions (pl);
			playersActiveChips = chips;
			if (!check && nardi.Dices.Count > 1) {
				playersActiveChips = nardi.MoveRules.GenerateAllAvailableMoves (playersActiveChips);
			}
			List<int> activeChips = chips;
			if (!StaticHelpers.ReactMessageShow && !check) {
				ParentAdvanced.DoGlobalEvent (this, "on_active_player", activeChips.ToArray ());
			}
			return activeChips.ToArray ();
		}
	}
}
