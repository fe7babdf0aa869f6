/*
 * Runs the personal info panel: a social panel with login, logout, community and share buttons,
 * and a stats/history switch between an OfflineStatisticsView and an OnlineHistoryView. Show and
 * Hide come from the base UIComponent, and the panel's OnMoved callback calls Hide when a move
 * reports false. HideMenuComplete passes true to the sub-views' Hide calls and on_close_menus
 * passes false; unhandled events fall through to the base handler.
 */
using UnityEngine;
using UnityEngine.UI;
using ru.galnenex.narde;
using ru.galnenex.logic;

public class PersonalInfoView : UIComponent
{
    public Button VKLoginBtn;
    public Button VKLogoutBtn;
    public Button VKCommunityBtn;

    public Button FBLoginBtn;
    public Button FBLogoutBtn;


    public Button GameCommunityBtn;
    public Button ShareBtn;
    public Text VKLoginBtnText;
    public Text VKLogoutBtnText;
    public Text VKCommunityBtnText;

    public Text FBLoginBtnText;
    public Text FBLogoutBtnText;

    public Text GameCommunityBtnText;
    public Text ShareBtnText;

    public Text StatsText, HistoryText;
    public Text StatsBtnText, HistoryBtnText;

    public Canvas TopStats, TopHist;
    public UITransitionComponent SocialPanel;

    public OfflineStatisticsView OfflineStat;
    public OnlineHistoryView OnlineStat;
    bool complexHide = false;

    public override void _Start()
    {
        // Assignment replaces any earlier OnMoved callback. When a move ends with false, the whole
        // component hides.
        SocialPanel.OnMoved = (o) => { if(!(bool)o) Hide(); };

        base._Start();
    }

    /// <summary>
    /// Swaps the views, then always calls OnBtnClick("OkBtn").
    /// </summary>
    public void ShowStats(bool instant = true)
    {
        OnlineStat.Hide(instant);
        OfflineStat.Show(instant);

        OnBtnClick("OkBtn");
    }

    public void ShowHist(bool instant = true)
    {
        OfflineStat.Hide(instant);
        OnlineStat.Show(instant);

        OnBtnClick("OkBtn");
    }


    /// <summary>
    /// Each show resets complexHide and opens on the stats view.
    /// </summary>
    public override void Show()
    {
        complexHide = false;
        ShowStats(false);
        SocialPanel.Show(false);
        base.Show();
    }

    /// <summary>
    /// Acts only while shown: it calls base.Hide directly, then hides the panel and both views,
    /// passing true.
    /// </summary>
    public void HideMenuComplete()
    {
        if(isShow)
        {
            base.Hide();
            complexHide = true;

            SocialPanel.Hide(complexHide);
            OnlineStat.Hide(complexHide);
            OfflineStat.Hide(complexHide);
        }
            
    }

    /// <summary>
    /// Besides setting the labels, wires every entry of the base buttons list to OnBtnClick, then
    /// starts on stats.
    /// </summary>
    protected override void InitText()
    {
        VKLoginBtnText.text = TextManager.GetString("VK LOGIN");
        VKLogoutBtnText.text = TextManager.GetString("VK LOGOUT");
        GameCommunityBtnText.text = TextManager.GetString("JOIN BACKGAMMON");
        VKCommunityBtnText.text = TextManager.GetString("JOIN VK GAMES");
        ShareBtnText.text = TextManager.GetString("SHARE");
        StatsText.text = TextManager.GetString("STATS");
        HistoryText.text = TextManager.GetString("HISTORY");
        StatsBtnText.text = TextManager.GetString("STATS");
        HistoryBtnText.text = TextManager.GetString("HISTORY");

        FBLoginBtnText.text = TextManager.GetString("FACEBOOK LOGIN");
        FBLogoutBtnText.text = TextManager.GetString("FACEBOOK LOGOUT");

        foreach (var btn in buttons) {
            StaticHelpers.AddListenerToButton(btn, OnBtnClick);
        }

        ShowStats(false);
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_hide_menu_complete":
                HideMenuComplete();
                break;
            case "on_pers_info_show":
                Show();
                break;
            case "on_pers_info_hide":
                Hide();
                break;
            case "on_set_stat":
                OfflineStat.SetStat(args.Args);
                break;
            case "on_set_hist":
                OnlineStat.Populate((HistoryModel[])args.Args);
                break;
            case "on_close_menus":
                SocialPanel.Hide(false);
                OnlineStat.Hide(false);
                OfflineStat.Hide(false);
                break;
            default:
                base.HandleOnGlobalEvent(sender, args);
                break;
        }
    }

    /// <summary>
    /// Toggles the button's GameObject, so a disabled button disappears; unknown names are ignored.
    /// </summary>
    public override void EnableBtn(bool enable, string name)
    {
        if (buttonsDict.ContainsKey(name))
            buttonsDict[name].gameObject.SetActive(enable);
    }
}
