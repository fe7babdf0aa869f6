using UnityEngine;
using UnityEngine.UI;
using ru.galnenex.logic;
using ru.galnenex.narde;

/// <summary>
/// Message box for the daily bonus; it shows on one global event and hides on several others.
/// </summary>
public class DailyBonusMessageView : AssignerBase, IAssigner {
	public Text messageText;
	public Text HeaderText;
	public GameObject go;



	override public void _Start () {
		HideMessage ();

		base._Start ();
	}

	//реакция на глобальные эвенты
	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "on_db_message_show"://вызовется, когда нам нужно будет показать сообщение
			// Args[0] becomes the header and Args[1] the body text.
			ShowMessage((string)args.Args[0], (string)args.Args[1]);//можно понимать буквально "ПОКАЖИ СООБЩЕНИЕ НА МЕНЯ"
			break;
		case "on_db_message_hide":
		case "on_shop_message_hide":
		// Showing a shop message also hides this box, so the two never stay open together.
		case "on_shop_message_show"://вызовется, когда произойдет нажатие кнопки Ok в окне показа сообщения (для того, чтобы скрыть его). Можно понимать как "СКРОЙ ИЗ МЕНЯ СООБЩЕНИЕ"
			HideMessage ();
			break;
		}
	}

	//реакция на нажатие кнопики
	public void ClickOkBtn() {
		SendActiveLogic ("end_click_ok");//посылаем пинок в бизнес-логику
	}


	//показываем сообщение
	void ShowMessage(string mes, string val) {
		go.SetActive (true);

		HeaderText.text = mes;
		messageText.text = val;
	}


	//прячем сообщение
	void HideMessage() {
		go.SetActive (false);
	}
}
