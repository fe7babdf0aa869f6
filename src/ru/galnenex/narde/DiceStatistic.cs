/*
 * Shows the dice roll statistics panel, opening on the player's roll distribution. The Player and
 * AI buttons switch which distribution is shown, and CloseStat or Escape hides the panel and
 * returns to the init state.
 */
namespace ru.galnenex.narde
{
	using ru.galnenex.logic;
	using UnityEngine;
	
	public class DiceStatistic : NardiUnityLogicAdvanced
	{
		#region ILogic
		
		public override void OnEnter(params object[] args)
		{
			ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "CloseStat");
			ParentAdvanced.DoGlobalEvent(this, "on_disp_show_player", Dice.Disp, Dice.NumOfRolls);
		}
		
		public override void Btn(params object[] args)
		{
			ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
			switch ((string)args[0])
			{
				case "btn_CloseStat":
					ParentAdvanced.DoGlobalEvent(this, "on_disp_hide");
					ParentAdvanced.SetActiveLogic("init");
					break;
				case "btn_Player":
					ParentAdvanced.DoGlobalEvent(this, "on_disp_show_player", Dice.Disp, Dice.NumOfRolls);
					break;
				case "btn_AI":
					// The AI distribution is shown with the same NumOfRolls count as the player's.
					ParentAdvanced.DoGlobalEvent(this, "on_disp_show_player", Dice.DispAI, Dice.NumOfRolls);
					break;
			}
		}
		
		public override void OnUpdate(params object[] args)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Btn("btn_CloseStat");
			}
		}
		
		#endregion
		
	}
}
