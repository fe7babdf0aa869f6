/*
 * Runs the main lobby menu: on first show it localizes the labels and instantiates four game-mode
 * tiles under Content, and on later shows it reuses those tiles. Hiding moves the tiles back under
 * this object, deactivates them, disables the lobby canvas and hides notifications. Tile clicks
 * become btn_-prefixed commands sent to the logic layer, and a set of global events decides when
 * the lobby shows or hides.
 */
using System;
using ru.galnenex.logic;
using UnityEngine;
using UnityEngine.UI;

public class MainLobbyView : AssignerBase, IAssigner
{
    public Text TitleText,
        SinglePlayerText,
        OnlineText,
        TournamentGameText,
        FriendGameText;

    public GameObject SinglePlayerPrefab, OnlinePrefab, TournamentPrefab, FriendGamePrefab;
    public GameObject Notifications;
    public ScrollRect ScrollRect;
    public GameObject Content;
    public Canvas MainLobby;

    private GameObject singlePlayerObj, onlineObj, tournamentObj, friendGameObj;

    public Text ShopText, LBText, FriendsText, SettingsText, RulesText, MainLobbyText;
    /// <summary>
    /// False until the first Show; it gates the one-time text setup and tile instantiation.
    /// </summary>
    private bool isInited;

    public void Show()
    {
        if (!isInited)
        {
            InitText();
            InitContent();
            isInited = true;
        }
        else
        {
            // SetParent appends each tile as the last child of Content, so re-adding them in this
            // order keeps the InitContent order: single player, online, friend game, tournament.
            if (singlePlayerObj != null)
            {
                singlePlayerObj.SetActive(true);
                singlePlayerObj.transform.SetParent(Content.transform, false);
            }

            if (onlineObj != null)
            {
                onlineObj.SetActive(true);
                onlineObj.transform.SetParent(Content.transform, false);
            }

            if (friendGameObj != null)
            {
                friendGameObj.SetActive(true);
                friendGameObj.transform.SetParent(Content.transform, false);
            }

            if (tournamentObj != null)
            {
                tournamentObj.SetActive(true);
                tournamentObj.transform.SetParent(Content.transform, false);
            }
        }
        Notifications.SetActive(true);
        MainLobby.enabled = true;

        // The logic side is told the menu is built, then horizontal scrolling is locked and the
        // position reset to the left edge.
        SendActiveLogic("end_menu_created", null);
        ScrollRect.horizontal = false;
        ScrollRect.horizontalNormalizedPosition = 0;
    }

    public void Hide()
    {
        MainLobby.enabled = false;

        if (singlePlayerObj != null)
        {

            // Parking the tile under this object takes it out of the scroll content while keeping
            // it for reuse by Show.
            singlePlayerObj.transform.SetParent(transform, false);
            singlePlayerObj.SetActive(false);
        }

        if (onlineObj != null)
        {

            onlineObj.transform.SetParent(transform, false);
            onlineObj.SetActive(false);
        }

        if (friendGameObj != null)
        {

            friendGameObj.transform.SetParent(transform, false);
            friendGameObj.SetActive(false);
        }

        if (tournamentObj != null)
        {

            tournamentObj.transform.SetParent(transform, false);
            tournamentObj.SetActive(false);
        }
        Notifications.SetActive(false);
    }

    /// <summary>
    /// Adds the btn_ prefix only when it is missing; e.g. "online" is sent as "btn_online", while
    /// "btn_shop" is sent unchanged.
    /// </summary>
    public void OnBtnClick(string nameBtn)
    {
        if (!nameBtn.StartsWith("btn_"))
        {
            nameBtn = "btn_" + nameBtn;
        }
        SendActiveLogic(nameBtn);
    }

    private void InitText()
    {
        ShopText.text = TextManager.GetString("Shop").ToUpper();
        LBText.text = TextManager.GetString("Top Scores").ToUpper();
        FriendsText.text = TextManager.GetString("Friends").ToUpper();
        SettingsText.text = TextManager.GetString("Settings").ToUpper();
        RulesText.text = TextManager.GetString("Rules").ToUpper();
        MainLobbyText.text = TextManager.GetString("Menu").ToUpper();
    }

    private void HideNotifications()
    {
        Notifications.SetActive(false);
    }

    private void InitContent()
    {
        singlePlayerObj = InitContentElement(SinglePlayerPrefab, Content);
        onlineObj = InitContentElement(OnlinePrefab, Content);
        friendGameObj = InitContentElement(FriendGamePrefab, Content);
        tournamentObj = InitContentElement(TournamentPrefab, Content);
    }

    /// <summary>
    /// The copy keeps the prefab's name without Unity's "(Clone)" suffix, and its Button is wired
    /// to OnBtnClick, so the prefab must carry a Button component.
    /// </summary>
    private GameObject InitContentElement(GameObject proto, GameObject content)
    {
        var go = Instantiate(proto);
        go.name = proto.name;
        go.transform.SetParent(content.transform, false);
        StaticHelpers.AddListenerToButton(go.GetComponent<Button>(), OnBtnClick);
        return go;
    }

    /// <summary>
    /// Events not listed here are ignored; unlike the other views, this handler does not fall back
    /// to the base handler.
    /// </summary>
    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_show_msg":
            case "on_pers_info_show":
            case "on_show_friends":
            case "on_close_menus":
            case "on_show_moneygames":
                Hide();
                break;

            case "on_show_leaderboard":
                Hide();
                HideNotifications();
                break;
            case "on_show_mainlobby":
                Show();
                break;
        }
    }
}
