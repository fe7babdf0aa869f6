using UnityEngine;
using ru.galnenex.narde;
using ru.galnenex.logic;

/// <summary>
/// Booster tab; it has three headers because its inactive header depends on which other tab is
/// opened.
/// </summary>
public class BoostersView : AssignerBase, IAssigner {
	public GameObject scrollView;
	public GameObject headerActiveSpr;
	public GameObject headerDisabledCoinsSpr;
	public GameObject headerDisabledBoardsSpr;


	public GameObject container;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//open window with boosters
	public void Show() {
		scrollView.SetActive (true);

		headerActiveSpr.SetActive (true);
		headerDisabledCoinsSpr.SetActive (false);
		headerDisabledBoardsSpr.SetActive (false);
	}

	//hide boosters window and set active other category according to newCategory
	public void Hide(string newCategory) {
		scrollView.SetActive (false);

		headerActiveSpr.SetActive (false);
		// Any category other than "coins" or "boards" leaves both inactive headers as they were.
		switch (newCategory) {
		case "coins":
			headerDisabledCoinsSpr.SetActive (true);
			headerDisabledBoardsSpr.SetActive (false);
			break;
		case "boards":
			headerDisabledBoardsSpr.SetActive (true);
			headerDisabledCoinsSpr.SetActive (false);
			break;
		}
	}

	//create one boosters
	public void CreateItem(ItemModel im) {
		// Booster items use the "InAppCoins" prefab and get no data and no list entry, so the
		// button toggles never reach them.
		GameObject ITM = (GameObject)Instantiate (Resources.Load ("InAppCoins"));
		ITM.transform.SetParent (container.transform, false);
	}
}
