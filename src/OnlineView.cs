/*
 * Shows the online lobby: a scrolling list of money-game tables with a side bar and localized
 * buttons, driven by global logic events and reporting back through SendActiveLogic.
 * on_init_moneygames hands over a MoneyGameCollection, and each of its OnAdded events either
 * creates a list item or re-inits and re-attaches an existing one. Show does first-time setup
 * once; on later calls it either restores items parked by HideMenuComplete or plays the scroll
 * transition, whose callbacks move the left bar and then report the menu shown or finish with
 * Hide. Items are hidden by reparenting them out of Content, not destroyed, so both lists keep
 * every item created.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Resources;
using System.Linq;
using System;
using ru.galnenex.narde;
using ru.galnenex.logic;

public class OnlineView : AssignerBase, IAssigner
{
    public ScrollRect ScrollRect;
    public UIScrollTransitionComponent ScrollTransition;
    public GameObject Content;
    public Canvas Online;
    public GameObject BottomButtons;
    public GameObject OnlineElementPrefab;
    public GameObject Shadow;
    public GameObject LeftBar;
    public Text FreeCoinsBtnText;
    public Text BuyCoinsBtnText;
    public Text Title;
    public Text TapToPlayText;

    public Button SingleGameBtn;
    public Button FriendGameBtn;
    public Button GiftsBtn;
    public Text SingleGameBtnText;
    public Text FriendGameBtnText;

    public GameObject GetFreeCoinsBtn;
    public Button MainMenuBtn;
    public Image useMyBoardCheckedSpr;


    public Text ShopText;
    public Text LBText;
    public Text FriendsText;
    public Text MessagesText;
    public Text RulesText;
    public Text MainLobbyText;
    /// <summary>
    /// Targets the left bar moves to when the scroll transition asks to show or hide it.
    /// </summary>
    public Transform LeftBarOnPos, LeftBarOffPos;


    bool isInited = false;
    /// <summary>
    /// Every list item created, used to look items up by model and to filter them; canvCollection
    /// holds the same items for the scroll transition.
    /// </summary>
    private List<ItemMoneyGameView> collection = new List<ItemMoneyGameView>();
    private List<IScrollableElement> canvCollection = new List<IScrollableElement>();
    private MoneyGameCollection mgc;

    public FriendsViewController Invites;
    

    /// <summary>
    /// OnNeedHide sets this and OnNeedShow clears it; it tells the OnMoved callback whether the
    /// move that just ended was a hide.
    /// </summary>
    private bool isHiding;
    /// <summary>
    /// True after HideMenuComplete has parked the items, so the next Show restores them directly
    /// instead of running a transition.
    /// </summary>
    private bool complexHide;

    private TransformMovementPosition LeftBarTMP;

    #region Show
    /// <summary>
    /// Only Show sets this true, and it keeps a second Show from repeating the setup.
    /// </summary>
    public bool isShow { get; private set; }

    public void Show()
    {

        // When the lobby is already shown, only end_menu_created is sent.
        if (!isShow)
        {

            // Button listeners and transition callbacks are attached on the first Show only;
            // subscribing again would run each callback more than once. The first Show plays no
            // scroll transition.
            if (!isInited)
            {
                InitText();

                StaticHelpers.AddListenerToButton(SingleGameBtn, OnBtnClick);
                StaticHelpers.AddListenerToButton(FriendGameBtn, OnBtnClick);
                StaticHelpers.AddListenerToButton(GiftsBtn, OnBtnClick);

                LeftBarTMP = LeftBar.GetComponent<TransformMovementPosition>();

                // Runs when the scroll movement ends: after a show it reports the transition and
                // the menu as done, and after a hide it finishes with Hide.
                ScrollTransition.OnMoved += (args) =>
                {
                    if (!isHiding)
                    {
                        SendActiveLogic("end_transition_scroll", null);
                        SendActiveLogic("end_menu_shown", null);
                    }
                    else
                        Hide();
                };

                ScrollTransition.OnNeedHide += (args) =>
                {
                    LeftBarTMP.Move(LeftBarOffPos.position);
                    
                    isHiding = true;
                };

                ScrollTransition.OnNeedShow += (args) =>
                {
                    LeftBarTMP.Move(LeftBarOnPos.position);

                    isHiding = false;
                };

                isInited = true;
            }
            else
            {
                if (complexHide)
                {
                    complexHide = false;
                    // Undoes HideMenuComplete. Items parked under this transform with disabled
                    // canvases go back under Content and become visible again; the end events go
                    // once, as after the scroll transition.
                    for (int i = 0; i < canvCollection.Count; i++)
                    {
                        canvCollection[i].GameObject.transform.SetParent(Content.transform, false);
                        
                        canvCollection[i].Canvas.enabled = true;
                    }
                    SendActiveLogic("end_transition_scroll", null);
                    SendActiveLogic("end_menu_shown", null);
                }
                else
                    ScrollTransition.StartTransition(canvCollection, transform);
            }
          
            // Bottom buttons stay hidden while the lobby shows; Hide and HideMenuComplete turn
            // them back on.
            if (BottomButtons != null)
            {
                BottomButtons.SetActive(false);
            }
            
            Online.enabled = true;
            Shadow.SetActive(true);
            isShow = true;
        }

        // Sent on every call, including when the lobby was already shown.
        SendActiveLogic("end_menu_created", null);
    }
    #endregion


    /// <summary>
    /// Hides without touching the items or complexHide, so the items stay under Content.
    /// </summary>
    public void Hide()
    {
        if (BottomButtons != null)
        {
            BottomButtons.SetActive(true);
        }

        Online.enabled = false;
        Shadow.SetActive(false);
        isShow = false;
        SendActiveLogic("end_menu_hided", null);
    }

    /// <summary>
    /// Acts only while the lobby is shown. It hides without a transition, parks every item under
    /// this object with its canvas off, and sets complexHide so the next Show can undo it.
    /// </summary>
    public void HideMenuComplete()
    {
        if (isShow)
        {
            if (BottomButtons != null)
            {
                BottomButtons.SetActive(true);
            }

            Online.enabled = false;

            for (int i = 0; i < canvCollection.Count; i++)
            {
                canvCollection[i].GameObject.transform.SetParent(transform, false);
                canvCollection[i].Canvas.enabled = false;
            }
            

            Shadow.SetActive(false);
            isShow = false;
            complexHide = true;
        }
    }

    public void OnItemClickBtn(IMoneyGame im)
    {
        SendActiveLogic("end_on_item_click", im);
    }

    /// <summary>
    /// Adds the btn_ prefix when it is missing, for example Gifts becomes btn_Gifts, so plain names
    /// and full message names both work.
    /// </summary>
    public virtual void OnBtnClick(string name)
    {
        if (!name.StartsWith("btn_"))
            name = "btn_" + name;

        SendActiveLogic(name);
    }

    #region inits
    /// <summary>
    /// args[0] is a bool array indexed by each model's Id, so it must be longer than the largest
    /// Id. Only an item whose flag differs from its enabled state is touched: for example, Id 3
    /// with flag false moves out of Content and is hidden.
    /// </summary>
    void SetMoneyGamesOnly(params object[] args)
    {
        var newArgs = (bool[])args[0];

        bool show;
        for (int i = 0; i < collection.Count; i++)
        {
            show = newArgs[collection[i].model.Id];
            if (show != collection[i].enabled)
            {
                if (show)
                    collection[i].gameObject.transform.SetParent(Content.transform, false);
                else
                    collection[i].gameObject.transform.SetParent(transform, false);

                collection[i].gameObject.SetActive(show);
                // The component's enabled flag serves as the visibility record compared above.
                collection[i].enabled = show;
            }
        }
    }

    void InitGames(params object[] args)
    {
        // Only subscribes to later additions; games already in the collection are not turned into
        // items here.
        mgc = (MoneyGameCollection)args[0];

        mgc.OnAdded += HandleOnAdded;
    }

    /// <summary>
    /// Matches items by model Equals. A known game is re-initialized and moved back under Content,
    /// and a new game gets a fresh item.
    /// </summary>
    void HandleOnAdded(object[] args)
    {
        var model = (IMoneyGame)args[0];
        var find = collection.Where(v => v.model.Equals(model)).ToArray();

        if (find.Length > 0)
        {
            find[0].Init(model.Name, model.Cost, model.CountPlayers, model, false);
            find[0].gameObject.transform.SetParent(Content.transform, false);
        }

        else
            CreateItem((IMoneyGame)args[0]);
    }

    /// <summary>
    /// Registers the new item in both lists and in the transition's newElements, so the next
    /// transition includes it.
    /// </summary>
    void CreateItem(IMoneyGame im)
    {
        var obj = InitContentElement(OnlineElementPrefab, Content, im);
        collection.Add(obj);
        canvCollection.Add(obj);
        ScrollTransition.newElements.Add(obj);
        obj.gameObject.transform.SetParent(Content.transform, false);
    }

    private void InitText()
    {
        if (FreeCoinsBtnText != null)
        {
            FreeCoinsBtnText.text = TextManager.GetString("GET FREE COINS");
        }

        if (BuyCoinsBtnText != null)
        {
            BuyCoinsBtnText.text = TextManager.GetString("Buy Coins").ToUpper();
        }

        if (Title != null)
        {
            Title.text = TextManager.GetString("Online").ToUpper();
        }

        if (TapToPlayText != null)
        {
            TapToPlayText.text = TextManager.GetString("Tap On Table To Play").ToUpper();
        }

        // These labels have no null check, so each of them must be assigned.
        ShopText.text = TextManager.GetString("STORE");
        LBText.text = TextManager.GetString("TOP SCORES");
        FriendsText.text = TextManager.GetString("FRIENDS");
        MessagesText.text = TextManager.GetString("MESSAGES");
        RulesText.text = TextManager.GetString("RULES");

        MainLobbyText.text = TextManager.GetString("MENU");

        SingleGameBtnText.text = TextManager.GetString("PLAY OFFLINE");
        FriendGameBtnText.text = TextManager.GetString("PLAY VS FRIEND");
    }

    /// <summary>
    /// Clones the prefab under content and gives the clone the prefab's name, because Instantiate
    /// would otherwise append "(Clone)". It then sets the item's parent to this view and
    /// initializes the item from the model.
    /// </summary>
    private ItemMoneyGameView InitContentElement(GameObject proto, GameObject content, IMoneyGame im)
    {
        var obj = GameObject.Instantiate(proto);
        obj.name = proto.name;
        obj.transform.SetParent(content.transform, false);

        var imgv = obj.GetComponent<ItemMoneyGameView>();
        imgv.parent = this;
        imgv.Init(im.Name, im.Cost, im.CountPlayers, im, false);
        return imgv;
    }
    #endregion


    /// <summary>
    /// args[0] must be a bool that shows or hides the free-coins button.
    /// </summary>
    public void SetFreeCoinsBtnState(params object[] args)
    {
        if (GetFreeCoinsBtn != null)
        {
            GetFreeCoinsBtn.SetActive((bool)args[0]);
        }
    }

    /// <summary>
    /// The checkmark image is enabled exactly when args[0] is true.
    /// </summary>
    public void OnUseMyBoardChange(params object[] args)
    {
        if (useMyBoardCheckedSpr != null)
        {
            if ((bool)args[0] == true)
            {
                useMyBoardCheckedSpr.enabled = true;
            }
            else
            {
                useMyBoardCheckedSpr.enabled = false;
            }
        }
    }

    /// <summary>
    /// args[0] must be a bool that sets whether the main-menu button is interactive.
    /// </summary>
    public void EnableMM(params object[] args)
    {
        if (MainMenuBtn != null)
        {
            MainMenuBtn.interactable = (bool)args[0];
        }
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_init_moneygames":
                InitGames(args.Args);
                break;
            case "on_show_moneygames":
                Show();
                break;
            case "on_hide_menu_complete":
                HideMenuComplete();
                break;
            case "on_using_my_board_changed":
                OnUseMyBoardChange(args.Args);
                break;
            case "on_set_freecoins_btn_state":
                SetFreeCoinsBtnState(args.Args);
                break;
            case "on_btn_enable_mm":
                EnableMM(args.Args);
                break;
            case "on_populate_search_invite":
                // Invite lists and the invite panel are touched only while the lobby canvas is on;
                // hiding them works at any time.
                if (Invites != null && Online.enabled)
                    Invites.PopulateInvites((FriendModel[])args.Args, true, true);
                break;
            case "on_populate_invite":
                if (Invites != null && Online.enabled)
                    Invites.PopulateInvites((FriendModel[])args.Args, false, true);
                break;
            case "on_show_invite":
                if (Invites != null && Online.enabled)
                    Invites.Show(false);
                break;
            case "on_hide_invite":
                if (Invites != null)
                    Invites.Hide(false);
                break;
            case "on_hide_scroll":
                // The scroll-out and the scroll reset are ignored unless the lobby is shown.
                if (isShow)
                    ScrollTransition.StartTransitionShow(canvCollection, transform);
                break;
            case "on_set_scroll_default":
                if (isShow)
                    ScrollTransition.SetDefault();
                break;
            case "on_set_money_games_enabled_only":
                SetMoneyGamesOnly(args.Args);
                break;
        }
    }

}
