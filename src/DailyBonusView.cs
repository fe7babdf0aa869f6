using UnityEngine;
using UnityEngine.UI;
using ru.galnenex.logic;
using ru.galnenex.narde;

/// <summary>
/// Daily bonus window: locks every item on hide and unlocks only the current day's item on show.
/// </summary>
public class DailyBonusView : GameComponentBase, IGameComponent {
	public GameObject[] items;//Нам нужен массив ссылок на определенные ггеймобджекты - пункты Дейли-бонуса

	Vector3 startPosition;

	public Button collectBtn;//ссылка на кнопку "Забрать"
	public Button okBtn;//ссылка на кнопку "Ок" на сообщении
	public Text headerText;//ссылка на текст шапки окна
	public Text otherText;//ссылка на текст "каждый день..."
	public Text collectText;//ссылка на текст кнопки collectBtn

	public GameObject ThisUIObject;

	//будет имплементировать интерфейс логик-бинда
	//сработает, когда нам нужно будет послать пинок в логику
	override public event DLogicEvent OnResult;

	// Use this for initialization
	void Start () {
		// Falls back to the first UIObject among the children when no reference is set in the
		// scene; throws if there is none.
		if (null == ThisUIObject) {//Это наш сайдкар. Теперь принципиально он будет всегда UIObject-ом...Сделал это для того, чтобы не нужно было менять на каждой сцене ссылку на сайдкар
			ThisUIObject = GetComponentInChildren<UIObject> ().gameObject;
		} else {

		}

		// Hide locks all items first, so only the item unlocked by Show appears open.
		Hide ();

		headerText.text = TextManager.GetString ("DAILY BONUS");
		otherText.text = TextManager.GetString ("Play every day to collect all bonuses!");
		collectText.text = TextManager.GetString ("Collect");
	}
	

	//показываем окно
	override public void Show(params object[] args){
		Debug.Log (" SHOW DAILY BONUS");

		ThisUIObject.SetActive (true);
		// args[0] wraps an array whose first item is the index of the item to unlock; it must be a
		// valid index in items.
		args = (object[])args [0];
		SetItemLocked ((int)args[0], false);//включаем 

		//set active collect btn
		collectBtn.interactable = true;
	}

	//прячем окно
	override public void Hide(params object[] args){
		ThisUIObject.SetActive (false);
		for (int i = 0; i < items.Length; ++i) {
			SetItemLocked (i, true);
		}
	}


	//метод-диспетчер
	public void OnBtnClick(string name){
		switch (name) {
		case "collectBtn":
			// The button stays disabled until the next Show, which prevents sending a second
			// collect.
			collectBtn.interactable = false;//после нажатия кпонки "Забрать" мы отключаем видимость кнопки
			OnResult (this, new LogicEventArgs ("EventOnCollectBtnClick"));
			break;
		case "DarkBg":
			Debug.Log ("close!");
			break;
		case "OkBtn":
			OnResult (this, new LogicEventArgs ("EventOnOkBtnClick"));
			break;
		}
	}


	void SetItemLocked(int ind, bool locked){
		//берем все графические элементы, находящиеся в иерархии ind-ого элемента
		foreach (Image i in items[ind].GetComponentsInChildren<Image>()) {
			//находим дочерний элемент - замочек
			if (i.name == "ShadowLocked") {
				//включаем/выключаем его в зависимости от нормального функционирования списка пунктов
				i.enabled = locked;
			}
		}
	}
}
