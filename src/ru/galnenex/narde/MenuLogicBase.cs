namespace ru.galnenex.narde
{
    /// <summary>
    /// The base of the lobby's screens: the footer and back buttons, which close the open menus,
    /// mark the footer's item and go to that item's logic, and the counters of the screens'
    /// retries. menu is the footer item of the lobby itself.
    /// </summary>
    public class MenuLogicBase : NardiUnityLogicAdvanced
    {
        protected string menu = "menu";
        protected int unbindRetry = 3;
        protected int recnctCtr = 0;

        public override void Btn(params object[] args)
        {
            switch ((string)args[0])
            {
                case "btn_MainLobbyBtn":
                case "btn_BackBtn":
                    Open("init", menu);
                    break;
                case "btn_ShopBtn":
                    Open("appshopinit", "shop");
                    break;
                case "btn_RecordsBtn":
                case "btn_LeaderboardBtn":
                    Open("recordsmenu", "lb");
                    break;
                case "btn_FriendsBtn":
                    Open("friends", "friends");
                    break;
                case "btn_MessagesBtn":
                    Open("msg", "messages");
                    break;
                case "btn_RulesBtn":
                    Open("help", "rules");
                    break;
                case "btn_SettingsBtn":
                    Open("settings", string.Empty);
                    break;
                case "btn_ProfileBtn":
                    Open("personal", string.Empty);
                    break;
                case "btn_GiftsBtn":
                case "btn_ClaimBonusBtn":
                    Open("dailybonus", null);
                    break;
                case "btn_PvPBtn":
                    Open("pvpmenu", null);
                    break;
            }
        }

        /// <summary>
        /// An invitation accepted on the popup of a push: the friend's room is joined.
        /// </summary>
        public override void End(params object[] args)
        {
            switch ((string)args[0])
            {
                case "ons_game_invite_accepted_not_loaded":
                    ParentAdvanced.SetActiveLogic("custom_game", args[1]);
                    break;
            }
        }

        /// <summary>
        /// Goes to the logic; a footer item (none: null) is marked. The lobby tells by currentMenu
        /// that it is entered from another screen.
        /// </summary>
        private void Open(string logic, string footer)
        {
            currentMenu = logic;
            ParentAdvanced.DoGlobalEvent(this, "on_close_menus");
            if (footer != null)
                ParentAdvanced.DoGlobalEvent(this, "on_select_btn", footer);
            ParentAdvanced.SetActiveLogic(logic);
        }
    }
}
