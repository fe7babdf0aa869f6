/*
 * Manages the shop's coin packs. CreateItem instantiates the InAppCoins prefab under container,
 * records its InAppCoinsView for later enabling and disabling, and fills it from the item model.
 * Show and Hide toggle the scroll view and header sprites, and item clicks go to the logic as
 * end_on_item_click.
 */
using UnityEngine;
using System.Collections.Generic;
using ru.galnenex.narde;
using ru.galnenex.logic;

public class CoinsView : AssignerBase, IAssigner {
	public GameObject scrollView;
	public GameObject headerSpr;
	public GameObject headerDisabledSpr;

	public GameObject container;

	List<InAppCoinsView> coins;

	//initter
	override public void _Start () {
		coins = new List<InAppCoinsView>();

		base._Start ();
	}

	//show window with coins
	public void Show() {
		scrollView.SetActive (true);

		headerSpr.SetActive (true);
		headerDisabledSpr.SetActive (false);
	}

	//hide window with coins
	public void Hide() {
		scrollView.SetActive (false);

		headerSpr.SetActive (false);
		headerDisabledSpr.SetActive (true);
	}

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		}
	}

	//create one coins
	public void CreateItem(ItemModel im, int index) {
		GameObject ITM = (GameObject)Instantiate (Resources.Load ("InAppCoins"));
		ITM.transform.SetParent (container.transform, false);

		coins.Add (ITM.GetComponent<InAppCoinsView> ());

		// The price label is Cost with a dollar sign appended, so a Cost of 5 shows as 5$. Index
		// is passed on unchanged.
		ITM.GetComponent<InAppCoinsView> ().SetData (im.ItemName, im.Reward, im.Cost + "$", im, index);//Cost - цена в долларах.
	}

	//click on item
	public void OnClickBtn(ItemModel im) {
		SendActiveLogic ("end_on_item_click", im);
	}

	//block all buttons
	public void DisableButtons() {
		foreach (InAppCoinsView c in coins) {
			c.BtnDisable ();
		}
	}

	//unblock all buttons
	public void EnableButtons() {
		foreach (InAppCoinsView c in coins) {
			c.BtnEnable ();
		}
	}
}
