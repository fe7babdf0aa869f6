/*
 * Shows one board item. SetData fills its title, price and picture from an item model, then
 * follows that model's change events, so the price label becomes the localized "Take!" once the
 * board is purchased.
 */
using UnityEngine;
using UnityEngine.UI;
using ru.galnenex.narde;

public class InAppBoardView : MonoBehaviour {
	public Sprite[] boardsSpr;

	public Image boardImage;
	public Text paid;
	public Text header;

	public ShopBoardView Parent;
	public Image chooseSpr;

	public Button button;

	public ItemModel model;


	//initter
	public void SetData(string headerText, string paidText, ItemModel im) {
		header.text = TextManager.GetString (headerText);
		paid.text = paidText;

		for (int i = 0; i < boardsSpr.Length; ++i) {
			// The sprite is matched by the raw, unlocalized headerText. If no sprite has that
			// name, the image keeps its current sprite.
			if (boardsSpr[i].name == headerText) {
				boardImage.sprite = boardsSpr [i];
				break;
			}
		}

		model = im;

		im.OnModelChange += HandleOnModelChange;
		SetChoose (false);
		if (model.Purchased) {
			paid.text = TextManager.GetString ("Take!");
		}
	}

	//update on model changes
	void HandleOnModelChange(params object[] args) {
		switch ((string)args[0]) {
		case "purchased":
			if (model.Purchased) {
				if (paid != null) {
					paid.text = TextManager.GetString ("Take!");
				} else {
					Debug.LogError ("Exception!");
				}
			} else {
				// Returning to unpurchased restores the numeric cost as the label.
				paid.text = model.Cost.ToString ();
			}
			break;
		}
	}

	//click on parent's btn
	public void OnClickBtn() {
		Parent.OnBtnClick (model);
	}

	//do isChoose?
	public void SetChoose(bool isChoose) {
		if (chooseSpr != null) {
			chooseSpr.enabled = isChoose;
		}
	}

	public void BtnEnable() {
		button.interactable = true;
	}

	public void BtnDisable() {
		button.interactable = false;
	}
}
