/*
 * Handles the player who must answer an offered double. OnEnter shows the offer dialog and enables
 * redouble only when it is affordable. Btn sends the answer as 15|accept|redouble and then does
 * one of three things: it waits after an accept, returns to the callback logic after a reject, or
 * hands over to the mp_double_req state after a redouble, which shares the static
 * haveOfferedDouble flag. End reads the server's end_double_response the same way the request side
 * does, then returns control to the callback logic.
 */
using System;
using UnityEngine;
using ru.galnenex.logic;
using ru.galnenex.uicontrol;
using ru.galnenex.narde;

public class MPDoubleResponse : GamePlayBaseLogic
{
	public MPDoubleResponse()
	{
	}

	public override void OnEnter (params object[] args)
	{
		ParentAdvanced.DoGlobalEvent(this,"on_btn_enable_only", "AcceptDouble", "RejectDouble");
		// Redouble is enabled only below the 64 cap, while it is not our turn, and when the
		// balance covers the stake at the current multiplier. For example, with a cost of 100 and
		// DoubleMulti 4, the balance must be at least 400.
		if(nardi.DoubleMulti < 64 && !nardi.IsMyTurn && this.Controller.Balance >= nardi.MoneyGame.Cost * nardi.DoubleMulti)
		{
			ParentAdvanced.DoGlobalEvent(this,"on_btn_enable_only", "DoubleDouble");
		}
		else
			ParentAdvanced.DoGlobalEvent(this,"on_btn_disable_only", "DoubleDouble");
		// Earlier double and general messages are hidden first so the offer dialog shows alone.
		ParentAdvanced.DoGlobalEvent(this,"on_double_message_hide");
		ParentAdvanced.DoGlobalEvent (this,"on_message_hide");
		ParentAdvanced.DoGlobalEvent(this,"on_double_message_show", nardi.DoubleMulti);
		base.OnEnter(args);
	}
	
	public override void Btn(params object[] args)
	{
		switch((string)args[0])
		{
			// Accepting does not leave this state. The resulting end_double_response, handled in
			// End, updates the cube and moves on.
			case "btn_AcceptDouble":
				ParentAdvanced.DoGlobalEvent(this,"on_btn_sound");
				ParentAdvanced.DoGlobalEvent(this,"on_double_message_hide");
				ParentAdvanced.DoGlobalEvent (this,"on_message_hide");
				ParentAdvanced.DoGlobalEvent(this,"on_response_double", "15|1|0");
				GamePlayBaseLogic.haveOfferedDouble = false;
				break;
			case "btn_RejectDouble":
				ParentAdvanced.DoGlobalEvent(this,"on_btn_sound");
				ParentAdvanced.DoGlobalEvent(this,"on_double_message_hide");
				ParentAdvanced.DoGlobalEvent (this,"on_message_hide");
				ParentAdvanced.DoGlobalEvent(this,"on_response_double", "15|0|0");
				// A rejection waits for no reply data, so control returns to the callback logic at
				// once.
				CallbackLogic();
				break;
			case "btn_DoubleDouble":
				ParentAdvanced.DoGlobalEvent(this,"on_btn_sound");
				ParentAdvanced.DoGlobalEvent(this,"on_double_message_hide");
				ParentAdvanced.DoGlobalEvent (this,"on_message_hide");
				ParentAdvanced.DoGlobalEvent(this,"on_response_double", "15|1|1");
				// The flag is set before the switch so the request state's OnEnter does not roll
				// while the redouble awaits an answer. The same callback logic is passed on, so
				// control returns where it would have from here.
				GamePlayBaseLogic.haveOfferedDouble = true;
                ParentAdvanced.SetActiveLogic("mp_double_req", callbackLogic);
				break;
			// Menu and friend buttons can cover the dialog, so the double offer is shown again
			// before the base handling.
			case "btn_Exit-Btn":
			case "btn_AddFr+Btn":
			case "btn_IgnFr+Btn":
			case "btn_AddFr-Btn":
			case "btn_IgnFr-Btn":
				ParentAdvanced.DoGlobalEvent(this,"on_message_hide");
				ParentAdvanced.DoGlobalEvent(this,"on_double_message_show", nardi.DoubleMulti);
				base.Btn (args);
				break;
			default:
				base.Btn(args);
				break;
		}
	}

	public override void End (params object[] args)
	{
		Debug.Log("[" + DateTime.Now.TimeOfDay + "]DResp------------------------ " + args[0].ToString());
		object[] payload = args[1] as object[];
		switch((string)args[0])
		{
			case "end_double_response":
				// Uses the same reply layout and balance indexing as the request state, and a
				// failed response is likewise ignored.
				if((bool)payload[0])
				{
					try
					{
					this.HideWaitOpp();
					string[] inp = (string[])payload[1];
					//14|DoubleMulti|IsDoubleCubeMine|Balance1:Balance2|Bank
					Debug.Log(ru.galnenex.utils.U.ToString(inp));
					int state = int.Parse(inp[0]);
					nardi.DoubleMulti = int.Parse(inp[1]);
					int who = int.Parse(inp[2]);
					nardi.IsDoubleCubeMine = who == nardi.MultiplayerID;
					ParentAdvanced.DoGlobalEvent(this,"on_double_set_multi", nardi.DoubleMulti, nardi.IsDoubleCubeMine);
					if (this.Controller.GameType != GameType.SimpleGame)
						ParentAdvanced.DoGlobalEvent(this, "on_set_bank", TextManager.GetString("Bank"), int.Parse(inp[4]));
					string[] balances = inp[3].Split(new char[]{':'});
					this.Controller.Balance = int.Parse(balances[nardi.MultiplayerID]);
					ParentAdvanced.DoGlobalEvent(this,"on_set_mebalance", this.Controller.Balance);
					ParentAdvanced.DoGlobalEvent(this,"on_set_oppbalance", int.Parse(balances[1 - nardi.MultiplayerID]));
					ParentAdvanced.DoGlobalEvent(this,"on_double_message_hide");
					ParentAdvanced.DoGlobalEvent (this,"on_message_hide");
					StartTimerTurn(nardi.IsMyTurn);
					
					if(nardi.IsMyTurn)
					{
						// This class does not override RollDices, so the base roll runs here, and
						// CallbackLogic follows in both branches.
						RollDices();
					}
						CallbackLogic();
					}
					catch (Exception)
					{
						// Any failure while reading the reply is reported with command 35 and -42.
						ParentAdvanced.DoGlobalEvent(this, "on_send_cmd", 35 + "|-42");
					}
				}
			break;
			default:
				base.End(args);
				break;
		}
	}

	/// <summary>
	/// This empty override keeps the base EventEnd from acting in this state.
	/// </summary>
	protected override void EventEnd (params object[] args)
	{
	}

	public override void OnExit (params object[] args)
	{
		ParentAdvanced.DoGlobalEvent(this,"on_request_double_message_hide");
		ParentAdvanced.DoGlobalEvent(this,"on_hide_roll_btn");
		ParentAdvanced.DoGlobalEvent(this,"on_double_message_hide");
		base.OnExit(args);
	}
}
