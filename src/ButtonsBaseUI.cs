/*
 * Switches UI buttons between interactable and not by name when global logic events arrive, and
 * forwards button clicks as "btn_"-prefixed logic messages. _Start sorts the inspector-assigned
 * buttons into a dictionary keyed by name. EnableBtn looks a name up in that dictionary and, if
 * the name is absent, searches the scene for the first Button with that name and caches it through
 * AddButton. Every enable or disable path ends in EnableBtn, so names listed among the
 * non-blocking buttons are always skipped, but only once _Start has recorded them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ButtonsBaseUI : AssignerBase, IAssigner {

	public List<Button> buttons = new List<Button> ();
	public List<Button> NonBlockButtons = new List<Button>();
	/// <summary>
	/// Several buttons may share a name, so each name maps to all of them and one call toggles
	/// every one.
	/// </summary>
	protected Dictionary<string, List<Button>> buttonsDict = new Dictionary<string, List<Button>>();
	protected List<string> nonBlockingNames = new List<string>();

	override public void _Start()
	{
		foreach (Button nb in NonBlockButtons)
			nonBlockingNames.Add(nb.name);
		// The buttons assigned in the inspector are keyed by name too, so EnableBtn finds them
		// without a scene search.
		foreach (Button b in buttons)
		{
			if (!buttonsDict.ContainsKey(b.name))
				buttonsDict.Add(b.name, new List<Button>());
			buttonsDict[b.name].Add(b);
		}
	}

	/// <summary>
	/// Caches a button found by the scene search and also appends it to buttons, so later blanket
	/// Enable calls reach it.
	/// </summary>
	void AddButton(Button button)
	{
		if (!buttonsDict.ContainsKey(button.name))
		{
			buttonsDict.Add(button.name, new List<Button>() {button});
		}
		else
		{
			buttonsDict[button.name].Add(button);
		}
		buttons.Add (button);
	}

	public virtual void OnBtnClick (string name) {
		// For example, "play" is sent as "btn_play", while "btn_play" is sent unchanged.
		if (!name.StartsWith ("btn_")) {
			name = "btn_" + name;
		}
		SendActiveLogic (new object[] {name});
	}
		
	protected void Enable (bool enable) {
		// Every name in buttons is already in buttonsDict (_Start keys the inspector's), so
		// EnableBtn never adds to the list during this loop.
		foreach (Button button in buttons) {
			EnableBtn (enable, button.name);
		}
	}

	protected void Enable(bool enable, string[] names)
	{
		// The flag passed on is enable XOR (names is empty), so with any names given it equals
		// enable; with an empty array the loop below visits nothing.
		EnableButton (names.Length == 0 ^ enable, names);
	}

	protected void EnableOnly(bool enable, ru.galnenex.logic.LogicEventArgs args)
	{
		// Acts only when the event carries arguments, which are read as a string array of button
		// names.
		if (args.Args.Length > 0)
		{
			EnableSelect(enable, args.Args as string[]);
		}
	}

	public virtual void EnableBtn (bool enable, string name) {
		// Non-blocking buttons ignore both enabling and disabling.
		if (nonBlockingNames.IndexOf(name) > -1)
			return;
		if (buttonsDict.ContainsKey(name))
		{
			foreach (Button b in buttonsDict[name])
				b.interactable = enable;
		}
		else
		{
			// Fallback for unknown names: the first Button in the scene whose GameObject name
			// matches; FindObjectsOfType does not return inactive objects.
			Button b = (from n in FindObjectsOfType<Button>() where n.name == name select n).FirstOrDefault ();
			if (b != null)
			{
				AddButton(b);
				// AddButton has just created or extended the list for this name, so this lookup
				// cannot miss.
				foreach (Button item in buttonsDict[name])
					item.interactable = enable;
			}
		}
	}

	public virtual void EnableButton (bool enabled, string[] names) {
		foreach (string name in names) {
			EnableBtn (enabled, name);
		}
	}

	public virtual void EnableSelect (bool enabled, string[] names)  
	{
		foreach (string name in names)
		{
			EnableBtn (enabled, name);
		}
	}
		
	protected override void HandleOnGlobalEvent (object sender, ru.galnenex.logic.LogicEventArgs args) {
		// Event names not listed here are ignored.
		switch (args.EventName) {
		case "on_btn_enable":
			Enable (true);
			break;
		case "on_btn_disable":
			Enable (false);
			break;
		case "on_btn_enable_only":
			EnableOnly(true, args);
			break;
		case "on_btn_disable_only":
			EnableOnly(false, args);
			break;
		}
	}
}
