/*
 * Screen that lists money games and turns button clicks into logic events. Init binds it to a
 * MoneyGameCollection. After that, added games become ItemMoneyGameView items under content, and
 * removed ones are destroyed through their model's view. Balance, board choice and button states
 * are pushed in from outside, each wrapped as an object array inside the first argument.
 */
using UnityEngine;
using UnityEngine.UI;
using ru.galnenex.narde;
using ru.galnenex.logic;
using System;
using Object = UnityEngine.Object;

public class MoneyGamesView : GameComponentBase, IGameComponent
{
    public Image useMyBoardCheckedSpr;
    public Text balanceText;
    public Text buyCoinsText;
    public Text TitleText;
    public Text useMyBoardText;
    public GameObject content;

    Vector3 startPosition;

    public Text BackBtnText;

    public Button getFreeCoinsBtn;
    public Text GetFreeCoinsBtnText;

    public Button MainMenuBtn;

    private MoneyGameCollection collection;

    public GameObject ThisUIObject;

    /// <summary>
    /// Falls back to the child UIObject when no root is assigned, then hides it before writing the
    /// localized labels.
    /// </summary>
    private void Start()
    {
        if (null == ThisUIObject)
        {
            ThisUIObject = GetComponentInChildren<UIObject>().gameObject;
        }

        this.Hide(null);

        this.buyCoinsText.text = TextManager.GetString("Buy coins");
        this.TitleText.text = TextManager.GetString("Online Games");
        this.useMyBoardText.text = TextManager.GetString("Use my board");
        this.BackBtnText.text = TextManager.GetString("Back");

        this.GetFreeCoinsBtnText.text = TextManager.GetString("Get Free Coins");
    }

    /// <summary>
    /// The payload is nested: args[0] is itself an object array whose first element is the
    /// collection.
    /// </summary>
    public void Init(params object[] args)
    {
        args = args[0] as object[];
        this.collection = (MoneyGameCollection)args[0];

        this.collection.OnAdded += HandleOnAdded;
        this.collection.OnRemoved += HandleOnRemoved;
    }

    /// <summary>
    /// The removed game must be a MoneyGameModel whose view was set by ItemMoneyGameView.Init.
    /// </summary>
    private void HandleOnRemoved(params object[] args)
    {
        (args[0] as MoneyGameModel).view.Destroy();
    }

    private void HandleOnAdded(params object[] args)
    {
        CreateItem((IMoneyGame)args[0]);
    }

    public override void Show(params object[] args)
    {
        ThisUIObject.SetActive(true);
    }

    public override void Hide(params object[] args)
    {
        ThisUIObject.SetActive(false);
    }

    public void OnChangeBalance(params object[] args)
    {
        args = args[0] as object[];
        this.balanceText.text = string.Empty + (int)args[0];
    }

    public void OnUseMyBoardChange(params object[] args)
    {
        args = args[0] as object[];
        if ((bool)args[0])
        {
            this.useMyBoardCheckedSpr.enabled = true;
        }
        else
        {
            this.useMyBoardCheckedSpr.enabled = false;
        }
    }

    public override event DLogicEvent OnResult;

    /// <summary>
    /// Loads the ItemMoneyGame prefab from Resources. SetParent with false keeps the item's local
    /// layout under content. No tournament flag is passed, so items start blue until their model
    /// raises a tournament change.
    /// </summary>
    public void CreateItem(IMoneyGame im)
    {
        GameObject item = (GameObject)Instantiate(Resources.Load("ItemMoneyGame"));
        item.transform.SetParent(content.transform, false);
        item.GetComponent<ItemMoneyGameView>().Init(im.Name, im.Cost, im.CountPlayers, im);
    }

    /// <summary>
    /// Called by each item with its model, which becomes the event payload.
    /// </summary>
    public void OnItemClickBtn(IMoneyGame im)
    {
        OnResult.Invoke(this, new LogicEventArgs("EventOnItemClick", im));
    }

    public void EnableMM(params object[] args)
    {
        args = args[0] as object[];
        this.MainMenuBtn.interactable = (bool)args[0];
    }

    /// <summary>
    /// Button names not listed in the switch raise no event.
    /// </summary>
    public void OnClickBtn(string name)
    {
        switch (name)
        {
            case "shop":
                OnResult.Invoke(this, new LogicEventArgs("EventOnShopClickBtn", null));
                break;

            case "useboard":
                OnResult.Invoke(this, new LogicEventArgs("EventOnUseBoardClickBtn", null));
                break;

            case "mainmenu":
                OnResult.Invoke(this, new LogicEventArgs("EventOnMainMenuClickBtn", null));
                break;

            case "FREE":
                OnResult.Invoke(this, new LogicEventArgs("EventOnFreeCoinsBtnClick", null));
                break;
        }
    }

    public void SetFreeCoinsBtnState(params object[] args)
    {
        args = (object[])args[0];
        this.getFreeCoinsBtn.interactable = (bool)args[0];
    }
}
