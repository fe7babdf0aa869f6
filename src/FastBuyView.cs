using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ru.galnenex.logic;
using ru.galnenex.narde;

/// <summary>
/// Quick coin purchase dialog: shows the offered amount and price and sends the chosen action to
/// the logic.
/// </summary>
public class FastBuyView : GameComponentBase, IGameComponent {
	public Text profit;
	public Text headerText;

	public Button buyBtn;
	public Button getFreeCoinsBtn;
	public Text buyText;
	public Text getFreeCoinsText;
	public Button backBtn;

	public Image CoinsImage;
	public Sprite[] CoinsImages;

	Vector3 startPosition;

	public GameObject ThisUIObject;

	bool inited = false;
	/// <summary>
	/// Maps an offered coin amount to an index in CoinsImages; other amounts throw in Show.
	/// </summary>
	private Dictionary<int, int> coinsToSprite = new Dictionary<int, int>{{10000, 0}, {30000, 1}, {70000, 2}, {160000, 3}, {450000, 4}, {1000000, 5}};

	override public event DLogicEvent OnResult;

	// Use this for initialization
	void Start () {
		if (null == ThisUIObject) {//Это наш сайдкар. Теперь принципиально он будет всегда UIObject-ом...
			ThisUIObject = GetComponentInChildren<UIObject> ().gameObject;
		} else {

		}

		Hide ();
	}
	

	override public void Show(params object[] args) {
		if (!inited) {
			headerText.text = TextManager.GetString ("TOP UP ACCOUNT");
			getFreeCoinsText.text = TextManager.GetString ("Free coins").ToUpper ();
			inited = true;
		}
		ThisUIObject.SetActive (true);
		BtnEnable();

		// The payload's second item is the coin amount as a string and the third the price text.
		args = (object[])args[0];//во втором аргументе - количество монет, которое нужно прибавить, в третьем аргументе - цена товара
		profit.text = (string)args[1] + " " + TextManager.GetString ("coins").ToUpper ();
		// The amount string must parse and be a key of coinsToSprite, e.g. "30000" chooses
		// CoinsImages[1].
		CoinsImage.sprite = CoinsImages [coinsToSprite [int.Parse((string)args [1])]];
		buyText.text = TextManager.GetString ("Buy") + " " + (string)args [2];//$0.99
	}


	override public void Hide(params object[] args) {
		ThisUIObject.SetActive (false);
	}

	//метод-диспетчер
	public void OnClickBtn(string name) {
		switch (name) {
		case "BUY":
			// Buttons are disabled before the event so a second tap cannot send a second request
			// while the logic answers.
			BtnDisable();
			OnResult (this, new LogicEventArgs ("EventOnBuyBtnClick"));
			break;
		case "FREE":
			BtnDisable();
			OnResult (this, new LogicEventArgs ("EventOnFreeCoinsBtnClick"));
			break;
		case "BACK":
			BtnDisable();
			OnResult (this, new LogicEventArgs ("EventOnBackBtnClick"));//нажата кнопка, которая должна вернуть в предыдущую сцену - игра с ботом или с противником
			break;
		}
	}

	//включаем кнопки
	public void BtnEnable() {
		// The free coins button's visibility is set only by SetFreeCoinsBtnState.
		buyBtn.interactable = true;
		getFreeCoinsBtn.interactable = true;
		backBtn.interactable = true;
	}

	//выклюачем
	public void BtnDisable() {
		buyBtn.interactable = false;
		getFreeCoinsBtn.interactable = false;
		backBtn.interactable = false;
	}

	//was free coins or not. if not - we have unable free coins btn and vice versa
	public void SetFreeCoinsBtnState(params object[] args) {
		args = (object[])args[0];
		getFreeCoinsBtn.gameObject.SetActive ((bool)args [0]);
	}
}
