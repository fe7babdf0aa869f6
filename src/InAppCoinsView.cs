/*
 * Shows one coin pack in the shop's scroll list. SetData fills the labels, picks a coin picture
 * from the reward, stores the item and sets the scroll-element properties. The button click passes
 * that stored item to the parent shop view. GameObject, Index and Canvas stay unset until SetData
 * runs.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ru.galnenex.narde;

public class InAppCoinsView: MonoBehaviour, IScrollableElement
{
	public UnityEngine.UI.Text paid;
	public UnityEngine.UI.Text profitAmount;
	public UnityEngine.UI.Text profitText;
	public UnityEngine.UI.Text SaveText;
	public UnityEngine.UI.Text header;
	
	public ItemModel model;
	public ShopCoinsView Parent;
	
	public Image ProfitImage;
	public Image CoinsImage;
	public Sprite[] CoinsImages;
	/// <summary>
	/// Maps a reward amount to an index in CoinsImages, so 70000 selects CoinsImages[2]. A reward
	/// that is not a key here makes SetData throw KeyNotFoundException.
	/// </summary>
	Dictionary<int, int> coinsToSprite = new Dictionary<int, int>
	{{10000,0}, {30000,1}, {70000,2}, {160000,3}, {450000,4}, {1000000,5}
	};
	public Button button;
	
	public Canvas Canv;
	
	
	/// <summary>
	/// Set only in SetData, to this component's own gameObject.
	/// </summary>
	public GameObject GameObject {get; private set;}
	//сортировка дочерних объектов в объекте прокрутки
	public int Index {get; private set;}
	
	public Canvas Canvas {get; private set;}
	
	public void SetData(string headerText, int reward, string paidText, ItemModel im, int index)
	{
		header.text = string.Empty;
		// Integer division truncates, so 30000 shows "30 K" and 1500 shows "1 K".
		profitAmount.text = (reward/1000)+" K";
		
		CoinsImage.sprite = CoinsImages[coinsToSprite[reward]];
		
		// The profit badge and the save label appear only for a positive SavePercent, so 0 hides
		// both.
		ProfitImage.enabled = im.SavePercent > 0;
		SaveText.text = im.SavePercent > 0 ? string.Format(TextManager.GetString("SAVE {0}%"), im.SavePercent) : string.Empty;
		
		this.profitText.text = TextManager.GetString("COINS");
		paid.text = TextManager.GetString("BUY")+" "+paidText;
		model = im;
		// The object is renamed to the amount label, for example "30 K".
		name = profitAmount.text;
		Index = index;
		GameObject = gameObject;
		Canvas = Canv;
	}
	
	public void OnClickBtn()
	{
		Debug.Log(" on click btn");
		// Relies on SetData having set model and on Parent being assigned.
		Parent.OnBtnClick(model);
		
	}
	
	public void BtnEnable()
	{
		button.interactable = true;
	}
	
	public void BtnDisable()
	{
		button.interactable = false;
	}
}
