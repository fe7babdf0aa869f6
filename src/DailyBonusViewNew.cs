/*
 * Shows a seven-day daily bonus list in a scrolling canvas and hides the main lobby menu while it
 * is open. The rows are built from a prefab on the first Show and reused afterwards. Show marks
 * the days before the current index as collected, marks the current day and scrolls it into view.
 * Hide resets every row and shows the lobby again. Global show and hide events drive both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusViewNew : AssignerBase, IAssigner
{
	public Button collectBtn;
	public Text collectText;
	public MainLobbyView Menu;
	public GameObject DailyBonusElementPrefab;
	public Canvas DailyBonus;
	public GameObject Content;
	public ScrollRect ScrollRect;

	private List<DailyBonusElementView> items = new List<DailyBonusElementView>();
	/// <summary>
	/// rewards must hold at least this many entries, because InitContent reads rewards[i] for each
	/// day.
	/// </summary>
	private readonly int days = 7;
	private readonly int[] rewards = {25, 50, 75, 100, 150, 200, 250};
	private bool isInited;

	public void Show(params object[] args)
	{
		Menu.Hide();
		if (!isInited)
		{
			InitText();
			InitContent();
			isInited = true;
		}
        // args[0] is the zero-based index of the current day; items[i] below needs it to be under
        // items.Count, which is 7.
        int i = (int)args[0];
		collectBtn.interactable = true;
		for (int j = 0; j < items.Count; j++) {
			// Rows are moved back under Content here because Hide parks them under this object.
			items[j].transform.SetParent(Content.transform, false);
			items[j].gameObject.SetActive (true);
			// Example: with i = 3, days 0 to 2 get their mark and the collected image, and day 3
			// gets only its mark.
			if (j < i) {
				items [j].Marked.SetActive (true);
				items [j].Collected.enabled = true;
			}
		}
		items [i].Marked.SetActive (true);
		SnapTo (items[i].GetComponent<RectTransform>());
		// Hide switches this back to Elastic.
		ScrollRect.movementType = ScrollRect.MovementType.Unrestricted;
		DailyBonus.enabled = true;
	}

	public void Hide()
	{
		ScrollRect.movementType = ScrollRect.MovementType.Elastic;
		DailyBonus.enabled = false;
		for (int i = 0; i < items.Count; i++) {
			items[i].gameObject.SetActive (false);
			items [i].transform.SetParent (transform, false);
			items [i].Marked.SetActive (false);
			items [i].Collected.enabled = false;
		}
		Menu.Show();
	}

	protected override void HandleOnGlobalEvent (object sender, ru.galnenex.logic.LogicEventArgs args)
	{
		switch (args.EventName)
		{
		case "on_show_dailybonus":
			Show(args.Args);
			break;
		case "on_hide_dailybonus":
			Hide();
			break;
		}
	}

	private void InitText()
	{
		collectText.text = TextManager.GetString("Collect");
	}

	private void InitContent()
	{
		for (int i = 0; i < days; i++)
		{
			items.Add (InitContentElement(DailyBonusElementPrefab, Content));
			items[i].Init(i, rewards[i]);
		}
		ScrollRect.horizontal = false;
	}

	private void SnapTo(RectTransform target)
	{
		// Layout is rebuilt first so the positions read below include the rows that were just
		// activated and reparented.
		Canvas.ForceUpdateCanvases();
		RectTransform rectTransform = Content.GetComponent<RectTransform>();

		// Sets Content's anchored position to the difference between Content's position and the
		// target row's position, both taken in the scroll view's local space, which shifts the
		// list so the target row comes into view.
		rectTransform.anchoredPosition = 
			(Vector2)ScrollRect.transform.InverseTransformPoint(rectTransform.position) -
			(Vector2)ScrollRect.transform.InverseTransformPoint(target.position);
	}

	private DailyBonusElementView InitContentElement(GameObject proto, GameObject content)
	{
		GameObject element = Instantiate(proto);
		// Drops the "(Clone)" suffix that Instantiate adds to the name.
		element.name = proto.name;
		// Passing false keeps the prefab's local layout values instead of its world position.
		element.transform.SetParent(content.transform, false);
		DailyBonusElementView view = element.GetComponent<DailyBonusElementView>();
		view.Marked.SetActive (false);
		view.Collected.enabled = false;
		return view;
	}
}
