/*
 * Drives the multiplayer turn step where the cube holder may either roll or offer a doubled stake.
 * OnEnter shows that choice, or rolls at once. Btn handles the roll, the confirmation dialog and
 * the confirmed offer. The confirmed offer sends command 14 and sets the shared static
 * haveOfferedDouble flag. End applies the server's end_double_response to the multiplier, cube
 * owner, bank and both balances, rolls if it is this player's turn, and then returns to the
 * callback logic.
 */
using System;
using UnityEngine;
using ru.galnenex.logic;
using ru.galnenex.uicontrol;
using ru.galnenex.narde;

public class MPDoubleRequest : GamePlayBaseLogic
{
	public MPDoubleRequest()
	{
	}

	public override void OnEnter(params object[] args)
    {
		base.OnEnter(args);
		// The holder of the cube chooses between the roll and a double; a player who has just
		// offered a redouble waits for the server's end_double_response; anyone else rolls right
		// away, and RollDices then hands control back to the callback logic.
		if (nardi.IsDoubleCubeMine && nardi.DoubleMulti < 64)
			ParentAdvanced.DoGlobalEvent(this, "on_show_roll_btn", nardi.Player);
		else if (!haveOfferedDouble)
			RollDices();
	}

	public override void Btn(params object[] args)
	{
		switch((string)args[0])
		{
			// Rolling from either button first dismisses the pending double prompt and the roll
			// button. RollDices then leaves this state through CallbackLogic.
			case "btn_Double-Btn":
			case "btn_RollBtn":
				ParentAdvanced.DoGlobalEvent(this,"on_btn_sound");
				ParentAdvanced.DoGlobalEvent(this,"on_request_double_message_hide");
				ParentAdvanced.DoGlobalEvent(this,"on_hide_roll_btn");
				RollDices();
				break;
			// This first step of offering a double only asks for confirmation and sends nothing
			// yet. The "Double" tag in the message event identifies which reaction the answer
			// belongs to.
			case "btn_DoubleBet":
				ParentAdvanced.DoGlobalEvent(this,"on_btn_sound");
				ActivateMoves();
                nardi.UnselectChip();
				ParentAdvanced.DoGlobalEvent(this,"on_hide_roll_btn");
				ParentAdvanced.DoGlobalEvent(this, "on_message_show_react", TextManager.GetString("DO TOU REALLY WANT TO OFFER DOUBLE?"), "Double", TextManager.GetString("ACCEPT"), TextManager.GetString("CANCEL"));
				break;
			// The confirmed offer goes out only in a networked game, on the local human's turn,
			// while holding the cube below the 64 cap. Otherwise the click just closes the
			// dialogs.
			case"btn_Double+Btn":
				ParentAdvanced.DoGlobalEvent(this,"on_btn_sound");
				ActivateMoves();
                nardi.UnselectChip();
				ParentAdvanced.DoGlobalEvent(this,"on_message_menu_hide");
                ParentAdvanced.DoGlobalEvent(this, "on_request_double_message_hide");
                if (!nardi.IsHotseat && nardi.Player == nardi.Human && nardi.IsDoubleCubeMine && nardi.DoubleMulti < 64)
				{
					ParentAdvanced.DoGlobalEvent(this,"on_hide_roll_btn");
					// The flag is static, so MPDoubleResponse and a later OnEnter see it too.
					// While it is set, OnEnter does not roll automatically.
					GamePlayBaseLogic.haveOfferedDouble = true;
					ParentAdvanced.DoGlobalEvent(this,"on_message_show",TextManager.GetString("YOU HAVE OFFERED DOUBLE BET"));
					ParentAdvanced.DoGlobalEvent(this,"on_offer_double", "14");
				}
				break;
			// Menu and friend buttons overlay the table. Before the base handling, the screen is
			// restored to the roll choice, or to the pending-offer notice if a double is awaiting
			// an answer.
			case "btn_Exit-Btn":
			case "btn_AddFr+Btn":
			case "btn_IgnFr+Btn":
			case "btn_AddFr-Btn":
			case "btn_IgnFr-Btn":
				if (!haveOfferedDouble)
				{
					ParentAdvanced.DoGlobalEvent(this,"on_message_hide");
					ParentAdvanced.DoGlobalEvent(this,"on_show_roll_btn", nardi.Player);
				}
				else
					ParentAdvanced.DoGlobalEvent(this,"on_message_show",TextManager.GetString("YOU HAVE OFFERED DOUBLE BET"));
				base.Btn (args);
				break;
			default:
				base.Btn(args);
				break;
		}
	}

	/// <summary>
	/// Rolls through the base logic and then hands control straight back to the callback logic, so
	/// every roll made here also ends this state.
	/// </summary>
	protected override void RollDices()
	{
		base.RollDices();
		CallbackLogic();
	}

	/// <summary>
	/// This empty override keeps the base EventEnd from acting in this state.
	/// </summary>
	protected override void EventEnd (params object[] args)
	{
	}

	public override void End (params object[] args)
	{
		Debug.Log("[" + DateTime.Now.TimeOfDay + "]DReq------------------------ " + args[0].ToString());
		// args[1] carries an object array. payload[0] is the success flag and payload[1] holds the
		// split reply fields laid out below.
		object[] payload = args[1] as object[];
		switch((string)args[0])
		{
			case "end_double_response":
				// A failed response is ignored and the state keeps waiting.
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
					// The server names the cube holder by multiplayer ID, so the cube is ours only
					// when that ID matches our own.
					nardi.IsDoubleCubeMine = who == nardi.MultiplayerID;
					ParentAdvanced.DoGlobalEvent(this,"on_double_set_multi", nardi.DoubleMulti, nardi.IsDoubleCubeMine);
					if (this.Controller.GameType != GameType.SimpleGame)
						ParentAdvanced.DoGlobalEvent(this, "on_set_bank", TextManager.GetString("Bank"), int.Parse(inp[4]));
					// Balances arrive indexed by multiplayer ID 0 or 1. With inp[3] = "500:300"
					// and MultiplayerID 1, the own balance is 300 and the opponent's is 500.
					string[] balances = inp[3].Split(new char[]{':'});
					this.Controller.Balance = int.Parse(balances[nardi.MultiplayerID]);
					ParentAdvanced.DoGlobalEvent(this,"on_set_mebalance", this.Controller.Balance);
					ParentAdvanced.DoGlobalEvent(this,"on_set_oppbalance", int.Parse(balances[1 - nardi.MultiplayerID]));
					ParentAdvanced.DoGlobalEvent(this,"on_double_message_hide");
					ParentAdvanced.DoGlobalEvent (this,"on_message_hide");
					StartTimerTurn(nardi.IsMyTurn);
					
					if(nardi.IsMyTurn)
					{
						// This calls the base roll directly because the override would also run
						// CallbackLogic, which the following line already calls once for both
						// branches.
						base.RollDices();
					}
						CallbackLogic();
					}
					catch (Exception)
					{
						// Any parse or indexing failure while reading the reply sends command 35
						// with -42 instead of updating the game.
						ParentAdvanced.DoGlobalEvent(this, "on_send_cmd", 35 + "|-42");
					}
				}

				break;
			default:
				base.End(args);
				break;
		}
	}

	public override void OnExit (params object[] args)
	{
		ParentAdvanced.DoGlobalEvent(this,"on_request_double_message_hide");
		ParentAdvanced.DoGlobalEvent(this,"on_hide_roll_btn");
		ParentAdvanced.DoGlobalEvent(this,"on_double_message_hide");
		base.OnExit(args);
	}
}
