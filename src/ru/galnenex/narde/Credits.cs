/*
 * Shows the credits screen and waits for the player to leave it. OnEnter asks for the credits to
 * be created, and the back button or Escape returns to the "init" state. End receives the
 * creation-finished event but takes no action on it.
 */
using UnityEngine;

namespace ru.galnenex.narde
{
	public class Credits : NardiUnityLogicAdvanced
	{
		public Credits()
		{
		}

		public override void OnEnter(params object[] args)
		{
			ParentAdvanced.DoGlobalEvent(this, "on_create_credits");
		}

		public override void Btn(params object[] args)
		{
			// The click sound plays for every button, before the name is checked.
			ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
			Debug.Log(args[0]);
			string str = (string)args[0];
			if (str != null)
			{
				if (str == "btn_BackBtn")
				{
					ParentAdvanced.SetActiveLogic("init", new object[0]);
				}
			}
		}

		public override void End(params object[] args)
		{
			string str = (string)args[0];
			if (str != null && str == "end_created_credits")
			{
			}
		}

		public override void OnUpdate(params object[] args)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				ParentAdvanced.SetActiveLogic("init", new object[0]);
			}
		}
	}
}
