/*
 * Highlights at most one footer tab by key and dims the others. _Start builds the map from key to
 * selector and clears every highlight. on_select_btn highlights the tab named by its first
 * argument, while on_pers_info_show clears them all.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FooterButtonController : UIComponent {

	public FooterSelector ShopSelector;
	public FooterSelector LBSelector;
	public FooterSelector FriendsSelector;
	public FooterSelector MessagesSelector;
	public FooterSelector RulesSelector;
	public FooterSelector MenuSelector;

	Dictionary<string, FooterSelector> selectors;

	public override void _Start ()
	{
		// These keys are the names on_select_btn must send; any other name, including an empty
		// one, leaves every tab dimmed.
		selectors = new Dictionary<string, FooterSelector>()
		{
			{"shop", ShopSelector},
			{"lb", LBSelector},
			{"friends", FriendsSelector},
			{"messages", MessagesSelector},
			{"rules", RulesSelector},
			{"menu", MenuSelector}
		};
		SelectButton(string.Empty);
	}

	protected override void HandleOnGlobalEvent(object sender, ru.galnenex.logic.LogicEventArgs args)
	{
		switch (args.EventName)
		{
		case "on_select_btn":
			if (args.Args.Length > 0)
			{
				// A first argument that is not a string becomes null, and Equals(null) is false
				// for every key, so all tabs are dimmed.
				SelectButton(args.Args[0] as string);
			}
			else
			{
				SelectButton(string.Empty);
			}
			break;
		case "on_pers_info_show":
			SelectButton(string.Empty);
			break;
		}
	}

	private void SelectButton(string name)
	{
		foreach (var selector in selectors)
		{
			if (selector.Key.Equals(name))
			{
				selector.Value.Show();
			}
			else
			{
				selector.Value.Hide();
			}
		}
	}
}
