/*
 * Manages the shop's board items. Each CreateItem call instantiates the InAppBoard prefab under
 * container and keeps its InAppBoardView, so that SetChooseBoard and the enable/disable methods
 * can reach every board later. Show and Hide swap the scroll view and the active and disabled
 * header sprites. Item clicks go to the logic as end_on_item_click.
 */
using UnityEngine;
using System.Collections.Generic;
using ru.galnenex.narde;
using ru.galnenex.logic;

public class BoardsView : AssignerBase, IAssigner {
	public GameObject scrollView;
	public GameObject headerSpr;
	public GameObject headerDisabledSpr;

	public GameObject container;

	List<InAppBoardView> boards;

	//initter
	override public void _Start () {
		// The list must exist before CreateItem, SetChooseBoard or the button methods run, or they
		// hit a null list.
		boards = new List<InAppBoardView>();

		base._Start ();
	}

	//show boards screen
	public void Show() {
		scrollView.SetActive (true);

		headerSpr.SetActive (true);
		headerDisabledSpr.SetActive (false);
	}

	//hide boards screen
	public void Hide() {
		scrollView.SetActive (false);

		headerSpr.SetActive (false);
		headerDisabledSpr.SetActive (true);
	}

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {

		}
	}

	//create one board
	public void CreateItem(ItemModel im) {
		GameObject ITM = (GameObject)Instantiate (Resources.Load ("InAppBoard"));
		ITM.transform.SetParent (container.transform, false);

		boards.Add (ITM.GetComponent<InAppBoardView> ());

		ITM.GetComponent<InAppBoardView> ().SetData (im.ItemName, im.Cost.ToString (), im);
	}

	//click on one item
	public void OnClickBtn(ItemModel im) {
		Debug.Log (" on click btn");

		SendActiveLogic ("end_on_item_click", im);
	}

	//select needed board
	public void SetChooseBoard(string id) {
		foreach (InAppBoardView b in boards) {
			// Marks every board whose ItemId equals id and clears all others, so an unknown id
			// leaves no board marked.
			if (b.model.ItemId == id) {
				b.SetChoose (true);
			} else {
				b.SetChoose (false);
			}
		}
	}

	//вырубаем все кнопки в этом окне
	public void DisableButtons() {
		foreach (InAppBoardView b in boards) {
			b.BtnDisable ();
		}
	}

	//врубаем
	public void EnableButtons() {
		foreach (InAppBoardView b in boards) {
			b.BtnEnable ();
		}
	}

	public void Destroy() {

	}
}
