/*
 * Runs while the online game's connection is being restored. On entry it freezes play, shows a
 * reconnect notice and schedules a first reconnect attempt. End then runs a retry loop: late
 * reconnect, then main-server connect, then room reconnect, and each failure schedules another
 * attempt. Game events that arrive in the meantime go into the inherited queues or are applied
 * directly. Once the room is regained, the saved callbackLogic state resumes through
 * CallbackLogic, and OnExit restores the buttons and overlays that OnEnter hid.
 */
namespace ru.galnenex.narde
{
	using ru.galnenex.logic;
	using System;
	using UnityEngine;
	
	public class DC : GamePlayBaseLogic
	{
		bool ignoreNotReconRoom;
		
		#region ILogic
		
		public override void OnEnter(params object[] args)
		{
			// An empty array clears the set of active moves shown on the board.
			ParentAdvanced.DoGlobalEvent(this, "on_active_moves", new int[0]);
			
			nardi.UnselectChip();
			ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
			ParentAdvanced.DoGlobalEvent(this, "on_invite_hide");
			ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "Undo", "ChatBtn", "StatBtn");
			
			ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("THERE WAS A PROBLEM WITH YOUR CONNECTION. TRYING TO RECONNECT."), true);
			// The first attempt is delayed by the shared timeout, and its completion comes back to
			// End as end_late_reconnect.
			ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttempt);
			
			base.OnEnter(args);
		}
		
		public override void OnUpdate(params object[] args)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (isMenuOpened)
					Btn("btn_MenuOff");
				else
					Btn("btn_MenuOn");
			}
		}

		public override void Btn(params object[] args)
		{
			ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
			switch ((string)args[0])
			{
				case "btn_MenuOn":
					isMenuOpened = true;
					
					ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "MainMenu");
					ParentAdvanced.DoGlobalEvent(this, "on_message_menu_show");
      		break;
				case "btn_MenuOff":
					isMenuOpened = false;
	      	ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
      		break;
				case "btn_MainMenu":
					// Leaving during the reconnect ends the match as a Leave with an empty result,
					// passing the time elapsed since OnlineStartTime.
					ParentAdvanced.SetActiveLogic("mp_end", new GameResult(false, GameResultState.Leave, String.Empty, String.Empty, String.Empty, 0, 0, -1, -1, -1, 0, 0, 0, 0), DateTime.UtcNow - StaticHelpers.OnlineStartTime);
	      	break;
				case "btn_RollBtn":
					ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "RollBtn");
					base.RollDices();
					break;
			}
		}
		
		public override void End(params object[] args)
		{
			Debug.Log("DC------------------------- " + args[0].ToString());
			Debug.Log("[" + DateTime.Now.TimeOfDay + "]CLB------------------------ " + callbackLogic);
			// args[0] names the finished event and args[1] holds its result array; most cases read
			// a success flag from result[0].
			object[] result = args[1] as object[];
			switch ((string)args[0])
			{
				case "end_late_reconnect":
					// The rejoin request carries the stored room id and this player's multiplayer
					// id, and then the game server connection is opened.
					ParentAdvanced.DoGlobalEvent(this, "on_room_join", "242|" + nardi.RoomUUID + "|" + nardi.MultiplayerID);
					ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.GameServer, MainSettings.GAME);
					break;
				case "end_main_connect":
					if ((bool)result[0])
					{
						ParentAdvanced.DoGlobalEvent(this, "on_room_reconnect", "4|" + nardi.RoomUUID);
					}
					else
					{
						// A failed server connect schedules another attempt after the same
						// timeout, so the loop repeats until a connect succeeds or this state is
						// left.
						ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttempt);
					}
					break;
				case "end_room_connect":
				case "end_room_reconnect":
					// The room is lost, so its id is cleared; a game still in mp_start_game
					// resumes there, and any other state goes to mp_end.
					if (!(bool)result[0])
					{
						nardi.RoomUUID = String.Empty;
						if (callbackLogic.Equals("mp_start_game"))
						{
							CallbackLogic();
						}
						else
						{
							ParentAdvanced.SetActiveLogic("mp_end");
						}
					}
					else
					{
						// Back in the room, undelivered messages are resent before the saved state
						// resumes.
						ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
						ParentAdvanced.DoGlobalEvent(this, "on_resend_undelievered");
						CallbackLogic();
					}
					break;
				case "end_game_over":
					EndGame((bool)result[0], (string[])result[1]);
					break;
				case "end_dice_rolled":
					// When the roll makes it the local player's turn, resuming lands in mp_turn.
					if (callbackLogic == "mp_start_game" && nardi.IsMyTurn)
					{
						callbackLogic = "mp_turn";
					}
					if (nardi.IsMyTurn)
					{
						callbackLogic = "mp_turn";
					}
					break;
				case "end_dice_first_rolled":
					startGameQueue.Enqueue(args);
					break;
				case "end_chip_moved":
					// During a turn, moves are queued for replay and counted down. When moveCtr
					// reaches zero on the local turn, an opponent's last move starts this player's
					// turn and the player's own last move completes it. Any end-game result held
					// in endGameQueue is applied after that.
					if (callbackLogic == "mp_turn")
					{
						mpTurnQueue.Enqueue(args);
						--moveCtr;
                        Debug.Log("DC isMyTurn: " + nardi.IsMyTurn + "  moveCtr: " + moveCtr);
						var player = (int)result[0];
						if (nardi.IsMyTurn && moveCtr == 0)
						{
                            if (player != nardi.Player)
                                StartTurn();
                            else
                                PlayerChipMoved(player == nardi.Player);

							if (endGameQueue.Count > 0)
							{
								var res = endGameQueue.Dequeue()[1] as object[];
								EndGame((bool)res[0], (string[])res[1]);
							}
						}
					}
					else
					{
						base.End(args);
					}
					break;
				case "end_end_turn":
					// Only successful turn ends are queued, and only their string payload is kept.
					if ((bool)result[0])
					{
						newTurnQueue.Enqueue((string[])result[1]);
					}
					break;
				case "end_end_status_turn":
		            mpTurnQueue.Enqueue(args);
					break;
				case "end_position_clicked":
				case "end_disable_position_clicked":
				case "end_late_hide_message":
					mpTurnQueue.Enqueue(args);
					break;
				case "end_internet_status_changed":
					if (!(bool)result[0])
					{
						ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttempt);
					}
					break;
				case "end_kicked_from_room":
					nardi.RoomUUID = String.Empty;
					ParentAdvanced.SetActiveLogic("mp_end", new GameResult(false, GameResultState.TimeOut, String.Empty, String.Empty, String.Empty, 0, 0, -1, -1, -1, 0, 0, 0, 0), DateTime.UtcNow - StaticHelpers.OnlineStartTime);
					break;
			}
		}
		
		public override void OnExit(params object[] args)
		{
			ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "ChatBtn", "StatBtn");
			// Undo comes back only if it is the player's turn and there is something to undo.
			if (nardi.IsMyTurn && nardi.UndoCtr > 0)
			{
				ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "Undo");
			}
			ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
			ParentAdvanced.DoGlobalEvent(this, "on_invite_show");
			base.OnExit(args);
		}
		
		#endregion

		protected override void EventEnd(params object[] args)
		{
		}
		
	}
}
