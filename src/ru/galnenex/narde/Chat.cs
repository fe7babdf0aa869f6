/*
 * Runs a chat overlay state on top of a multiplayer game that keeps running underneath. Entering
 * disables the main menu and chat buttons, enables only the close button and shows the chat.
 * Leaving hides the chat and enables those two buttons again. The close button, Escape and an
 * opponent connection error all close the chat through CallbackLogic, which returns to the state
 * held in callbackLogic. While the chat is open, End queues dice and chip-move events into shared
 * static queues and moves callbackLogic forward so that closing resumes at the game's current
 * phase.
 */
using System;
using UnityEngine;

namespace ru.galnenex.narde
{
	public class Chat : GamePlayBaseLogic
	{
		public Chat()
		{
		}

		public override void OnEnter(params object[] args)
		{
			// Main menu and chat are disabled before the chat is shown so neither can be opened on
			// top of it; OnExit enables exactly these two again.
			ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "MainMenu", "ChatBtn" });
			ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "CloseChat" });
			ParentAdvanced.DoGlobalEvent(this, "on_chat_show");
			base.OnEnter(args);
		}

		public override void OnExit(params object[] args)
		{
			ParentAdvanced.DoGlobalEvent(this, "on_chat_hide");
			ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "MainMenu", "ChatBtn" });
		}

		public override void Btn(params object[] args)
		{
			string button = (string)args[0];
			if (button != null)
			{
				// Only btn_CloseChat is handled here; every other button, and a null name, goes to
				// the base handler.
				if (button == "btn_CloseChat")
				{
					ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
					// Returns to the state held in callbackLogic, which End may have changed while
					// the chat was open.
					this.CallbackLogic();
					return;
				}
				base.Btn(args);
			}
			else
			{
				base.Btn(args);
			}
		}

		public override void End(params object[] args)
		{
			Debug.Log(string.Concat("[", DateTime.Now.TimeOfDay, "]CHAT------------------------ ", args[0]));
			object[] payload = args[1] as object[];
			string eventName = (string)args[0];
			if (eventName != null)
			{
				if (eventName == "end_game_background" || eventName == "end_internet_status_changed")
				{
					// payload[0] is the status flag: when it is false, control moves to "dc",
					// which receives callbackLogic as its return target. When it is true, nothing
					// happens.
					if (!(bool)payload[0])
					{
						ParentAdvanced.SetActiveLogic("dc", new object[] { this.callbackLogic });
					}
					return;
				}
				if (eventName == "end_opponent_connect_err")
				{
					base.End(args);
					// Base handling runs first, then the chat closes by the same path as the close
					// button.
					this.Btn(new object[] { "btn_CloseChat" });
					return;
				}
				if (eventName == "end_dice_rolled")
				{
					// The two checks do not chain. A roll seen during mp_turn means a new turn, so
					// the return target becomes mp_start_turn. mp_start_game becomes mp_turn only
					// when it is this player's turn.
					if (this.callbackLogic == "mp_turn")
					{
						this.callbackLogic = "mp_start_turn";
					}
					if (this.callbackLogic == "mp_start_game" && this.nardi.IsMyTurn)
					{
						this.callbackLogic = "mp_turn";
					}
					if (this.nardi.IsMyTurn)
					{
						// Own-turn dice results are queued in the shared startTurnQueue to be
						// replayed after the chat closes.
						GamePlayBaseLogic.startTurnQueue.Enqueue(args);
					}
					return;
				}
				else
				{
					if (eventName != "end_chip_moved")
					{
						base.End(args);
						return;
					}
					// Moves are intercepted only while the return target is mp_turn; otherwise the
					// base handler takes them.
					if (this.callbackLogic != "mp_turn")
					{
						base.End(args);
						return;
					}
					GamePlayBaseLogic.mpTurnQueue.Enqueue(args);
					// Each intercepted move uses one of the remaining moves. For example, with
					// moveCtr 2 the second move brings it to 0, and on our turn that triggers
					// PlayerChipMoved.
					GamePlayBaseLogic.moveCtr = GamePlayBaseLogic.moveCtr - 1;
					Debug.Log(string.Concat("isMyTurn: ", this.nardi.IsMyTurn, "  moveCtr: ", GamePlayBaseLogic.moveCtr));
					// payload[0] is the player index of the moved chip, used for both the
					// ownership check and the pip count.
					int player = (int)payload[0];
					if (this.nardi.IsMyTurn && GamePlayBaseLogic.moveCtr == 0)
					{
						this.PlayerChipMoved(player == this.nardi.Player);
					}
					// The pip count is refreshed for every intercepted move, whoever's turn it is.
					ParentAdvanced.DoGlobalEvent(this, "on_set_pl_pips", new object[] { player, this.nardi.MoveRules.GetPlayerPipsCount(player) });
					return;
				}
			}
			base.End(args);
		}

		/// <summary>
		/// Overridden with an empty body, so this state does nothing here.
		/// </summary>
		protected override void EventEnd(params object[] args)
		{
		}

		public override void OnUpdate(params object[] args)
		{
			// Escape closes the chat by the same route as the close button.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				this.Btn(new object[] { "btn_CloseChat" });
			}
			base.OnUpdate(args);
		}
	}
}
