using UnityEngine;
using UnityEngine.UI;
using ru.galnenex.narde;
using ru.galnenex.logic;

/// <summary>
/// Shop screen: shows or hides its canvas, fills the coin, board and booster lists, and sends
/// button clicks to the logic through OnResult.
/// </summary>
public class AppShopController : GameComponentBase, IGameComponent {
	Vector3 startPosition;

	public Button[] buttons;
	public Button freeCoinsBtn;
	public Text balanceText;
	public Text[] textsInComponent;
	public Canvas ShopCanvas;

	bool isTextInited = false;

	override public event DLogicEvent OnResult;

	// Use this for initialization
	void Start () {
		startPosition = transform.parent.position;

		SetTextInComponent ();
	}

	//hide canvas with shop
	override public void Hide (params object[] args) {
		Debug.Log (this + ": HIDE");

		ShopCanvas.enabled = false;
	}

	//show canvas with shop
	override public void Show (params object[] args) {
		Debug.Log (this + ": SHOW");

		// Texts are set on the first Show as well as in Start, since Show may come before Start
		// runs.
		if (!isTextInited) {
			SetTextInComponent ();
			isTextInited = true;
		}
		ShopCanvas.enabled = true;

		// Throws if nothing has subscribed to OnResult, as do the click handlers below.
		OnResult (this, new LogicEventArgs ("end_shop_inited"));
	}

	public void OnChangeBalance (params object[] args) {
		// The args arrive wrapped: args[0] is itself an object array whose first item is the
		// payload; other handlers unwrap the same way.
		args = args [0] as object[];
		balanceText.text = "" + (int)args [0];
	}

	//create items in component after logic components have filled shopcollection
	public void ShopFilled(params object[] args) {
		args = (object[])args[0];
		// Coin items receive their index in the whole collection, so indexes may skip numbers when
		// other item types come between.
		for (int i = 0; i < ((ItemCollection)args[0]).Count; ++i) {
			switch (((ItemCollection)args[0])[i].PurchaseType) {
			case ItemModel.PurchaseTypes.coins:
				GetComponent<CoinsView> ().CreateItem (((ItemCollection)args[0])[i], i);
				break;
			case ItemModel.PurchaseTypes.board:
				GetComponent<BoardsView> ().CreateItem (((ItemCollection)args[0])[i]);
				break;
			case ItemModel.PurchaseTypes.booster:
				GetComponent<BoostersView> ().CreateItem (((ItemCollection)args[0])[i]);
				break;
			}
		}

		// The coins tab is always the one open after the lists are filled.
		ShowCategory ("coins");//в первый раз показываем категорию монет
	}

	//show category. args is id of category
	public void ShowCategory(string category) {
		switch (category) {
		case "coins":
			GetComponent<CoinsView> ().Show ();
			// BoostersView.Hide needs the target category to choose which inactive header to show.
			GetComponent<BoostersView> ().Hide ("coins");
			GetComponent<BoardsView> ().Hide ();
			break;
		case "boosters":
			GetComponent<BoostersView> ().Show ();
			GetComponent<BoardsView> ().Hide ();
			GetComponent<CoinsView> ().Hide ();
			break;
		case "boards":
			GetComponent<BoardsView> ().Show ();
			GetComponent<CoinsView> ().Hide ();
			GetComponent<BoostersView> ().Hide ("boards");
			break;
		}
	}

	//after buying item we enable all buttons in shop
	public void BuyItem(params object[] args) {
		// Only the main menu button is turned back on here; EnableButtons turns on the rest.
		foreach (Button b in buttons) {
			if (b.name == "MainMenuBtn") {
				b.interactable = true;
			}
		}
	}

	//restore btn clicked
	public void RestoreBtnClick() {
		OnResult.Invoke (this, new LogicEventArgs ("EventRestoreBtnClick"));
	}

	//return to main menu
	public void MenuBtnClick() {
		OnResult.Invoke (this, new LogicEventArgs ("EventMenuBtnClick"));
	}

	//free coins
	public void GetFreeCoinsBtnClick() {
		OnResult.Invoke (this, new LogicEventArgs ("EventGetFreeCoinsBtnClick"));
	}

	//select new board
	public void SetChooseBoard(params object[] args) {
		args = (object[])args[0];
		GetComponent<BoardsView> ().SetChooseBoard ((string)args[0]);
	}

	//deactivate all buttons
	public void DisableButtons(params object[] args) {
		//buy item. Реализуем ожидание отдельно. Мы 100% точно знаем, что при покупке будет ответ, будем тупо ждать ответ
		foreach (Button b in buttons) {
			b.interactable = false;
		}

		GetComponent<CoinsView> ().DisableButtons ();
		GetComponent<BoardsView> ().DisableButtons ();
	}

	//activate all buttons
	public void EnableButtons(params object[] args) {
		//buy item. Реализуем ожидание отдельно. Мы 100% точно знаем, что при покупке будет ответ, будем тупо ждать ответ
		foreach (Button b in buttons) {
			b.interactable = true;
		}

		GetComponent<CoinsView> ().EnableButtons ();
		GetComponent<BoardsView> ().EnableButtons ();
	}

	public void CloseShop(params object[] args) {
	}

	//if user get at least one free try, show "free coins" button active. otherwise - unactive
	public void SetFreeCoinsBtnState(params object[] args) {
		args = (object[])args[0];
		freeCoinsBtn.interactable = (bool)args [0];
	}

	//set localization by keys
	void SetTextInComponent() {
		//0
		textsInComponent [0].text = TextManager.GetString ("SHOP");
		textsInComponent [1].text = TextManager.GetString ("AFTER PURCHASING ANY AMMOUNT OF COINS, ADS WILL BE REMOVED FOREVER");
		textsInComponent [2].text = TextManager.GetString ("RESTORE PURCHASES");

		//3
		textsInComponent [3].text = TextManager.GetString ("BACK");
		textsInComponent [4].text = TextManager.GetString ("GET FREE COINS");
		textsInComponent [5].text = TextManager.GetString ("Boards");
		textsInComponent [6].text = TextManager.GetString ("Boards");
		textsInComponent [7].text = TextManager.GetString ("Coins");

		//8
		textsInComponent [8].text = TextManager.GetString ("Coins");
		textsInComponent [9].text = TextManager.GetString ("Boosters");
		textsInComponent [10].text = TextManager.GetString ("Boosters");
		textsInComponent [11].text = TextManager.GetString ("Boosters");
		textsInComponent [12].text = TextManager.GetString ("OK");
	}
}
