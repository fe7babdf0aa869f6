/*
 * Acts as the game's central controller. Its constructor registers named logic objects, and Init
 * switches to "launch" after its startup work: it clears stale saved shop data, reloads the cached
 * profile for the stored sign-in type, and sets up the money game cities. Do and OnUpdate forward
 * to whichever logic is active. Most profile properties read and write StaticHelpers.User, and
 * several also persist to PlayerPrefs, with a fallback to the stored copy when the in-memory value
 * is empty. Many setters save PlayerPrefs at once and raise global events so listeners can
 * refresh. Statistics properties pass straight through to StatisticSP.
 */
namespace ru.galnenex.narde
{
	using ru.galnenex.logic;
	using Logics = ru.galnenex.narde;
	using System;
	using System.Collections.Generic;
    using UnityEngine;

    public class NardiController : LogicControllerAdvancedBase
	{
		public delegate void DChanged(params object[] args);
        public int b2lCntr;

        public int stars;
		
		public int DoubleMulti;
		
		public bool gpsAuth;
        // bank

		public MoneyGameCollection MoneyGames;
        public string nameGame = string.Empty;
        public string[] MoneyGamesList;
        public ItemCollection shop;
        public ReceiptCollection receipts;
        public string userName = string.Empty;

        /// <summary>
        /// Win thresholds for the rating prompt. CountWinsctr picks the current one, so
        /// CountWinsctr 0 means 25 wins and 2 means 500.
        /// </summary>
        private int[] countWinBe4Rate = new int[3] { 25, 100, 500 };
        ItemModel chooseBoard;

        public FriendsResponseModel Friends = new FriendsResponseModel();

        

        /// <summary>
        /// Init compares this with the stored "version" key. On a mismatch it deletes
        /// "save_shop_items" once and stores this value, so raising the number clears saved shop
        /// items on the next start.
        /// </summary>
        private readonly int PlayerPrefsVersion = 12;

        /// <summary>
        /// Each logic is stored under a string key. SetActiveLogic in Init uses the key "launch",
        /// so renaming a key means changing every caller that activates it by name.
        /// </summary>
        public NardiController(GameMainLogic initializer,string nameGame)
        {
            this.Initializer = initializer;
            this.nameGame = nameGame;
            receipts = new ReceiptCollection();
            this.Add("launch", new Logics.Launch());
            this.Add("init", new Logics.Init());
            this.Add("mainmenu", new Logics.MainMenu());
            this.Add("pvpmenu", new Logics.PVPMenu());
            this.Add("settings", new Logics.SettingsMenu());
            this.Add("recordsmenu", new Logics.AppLeaderboardInit());
            this.Add("help", new Logics.Help());
            this.Add("sync", new Logics.Sync());
            this.Add("start", new Logics.Start());
            this.Add("game", new Logics.Game());
            this.Add("mp_start", new Logics.MPSearch4Opp());
            this.Add("mp_start_game", new Logics.MPStartGame());
            this.Add("mp_start_turn", new Logics.MPStartTurn());
            this.Add("mp_double_req", new MPDoubleRequest());
            this.Add("mp_double_resp", new MPDoubleResponse());
            this.Add("custom_game", new Logics.CustomStartGame());
            this.Add("tournament", new Logics.TournamentLogic());
            this.Add("tournamentreg", new Logics.TournamentSignInLogic());
            this.Add("friends", new Logics.FriendLogic());
            this.Add("personal", new Logics.PersonalInfoLogic());
            this.Add("msg", new Logics.Messages());
            this.Add("mp_turn", new Logics.MPTurn());
            this.Add("dc", new Logics.DC());
            this.Add("mp_end", new Logics.MPEndResult());
            this.Add("mp_end_stat", new Logics.MPEndDiceStat());
            this.Add("mp_rematch", new Logics.MPRematch());
            this.Add("dicestat", new Logics.Statistic());
            this.Add("dicestatoverall", new Logics.DiceStatistic());
            this.Add("chat", new Logics.Chat());
            this.Add("appshopinit", new Logics.AppShopInit());
            this.Add("appshopready", new Logics.AppShopReady());
            this.Add("appshopglobalbuy", new Logics.AppShopGlobalBuy());
            this.Add("appshoplocalbuy", new Logics.AppShopLocalBuy());
            this.Add("appshopsendreceipt", new Logics.AppShopSendReceipt());
            this.Add("appshoptransactionrestore", new Logics.AppShopTransactionsRestore());
            this.Add("appshoprestorelocalbuy", new Logics.AppShopRestoreLocalBuy());
            this.Add("appshopmessage", new Logics.AppShopMessage());
            this.Add("appfastbuy", new Logics.AppShopFastBuy());
            this.Add("dailybonus", new Logics.DailyBonusLogic());
            this.Add("moneygames", new Logics.MoneyGameLogic());
            this.Add("moneygamesyncbalance", new Logics.MoneyShopSyncBalance());
            this.Add("registration", new Logics.AppRegistrationInit());
        }

        public static string MailLocal = "en";
        public GameMainLogic Initializer { get; protected set; }
        /// <summary>
        /// Builds a new "init" request dictionary on every read, using the profile properties
        /// below, so a value that is empty in memory falls back to its PlayerPrefs copy. The auth
        /// type is sent as its integer value.
        /// </summary>
        public Dictionary<string, object> AuthToServer
        {
            get
            {
                return new Dictionary<string, object>()
                {
                    {"uid", AfApi.UUID},
                    {"username", UserName},
                    {"version", MainSettings.BundleVersion},
                    {"acc_type", (int)AuthType},
                    {"acc_id", UserId},
                    {"avatar", UserAvatarUrl},
                    {"platform", "and"},
                    {"onesignal", PlayerPrefs.GetString("onesignal_userid", string.Empty)},
                    {"cmd", "init"},
                };
            }
        }

        /// <summary>
        /// Resets each field through its property setter. UserName, UserId and AuthType therefore
        /// also overwrite their PlayerPrefs copies. The empty avatar URL takes the setter branch
        /// that raises "on_set_myavatar" with the default avatar.
        /// </summary>
        public void ClearUserData()
        {
            this.UserName = string.Empty;
            this.UserInterests = string.Empty;
            this.UserFirstName = string.Empty;
            this.UserLastName = string.Empty;
            this.UserAge = 0;
            this.UserBirthday = DateTime.MinValue;
            this.UserEMail = string.Empty;
            this.UserGender = UserData.GenderEnum.Unknown;
            this.UserOccupationName = string.Empty;
            this.UserOccupationType = string.Empty;
            this.AuthType = AuthType.Unknown;
            this.UserId = string.Empty;
            this.UserAvatarUrl = string.Empty;

            this.Friends = new FriendsResponseModel();
        }

        public bool ShouldPromptByWin
        {
            // True only when the stored win count equals the current threshold exactly and the
            // stored prompt flag is 1, which is also its default. Example: CountWinsctr 0 and
            // WinsBe4Rate 25 gives true, while 24 or 26 gives false.
            get { return WinsBe4Rate == countWinBe4Rate[CountWinsctr] && ShouldShowPrompt; }
        }
        bool ShouldShowPrompt
        {
            get { return PlayerPrefs.GetInt("ShouldShowPrompt", 1) == 1; }
            set
            {
                PlayerPrefs.SetInt("ShouldShowPrompt", (value ? 1 : 0));
                PlayerPrefs.Save();
            }
        }
        public int WinsBe4Rate
        {
            get
            {
                return PlayerPrefs.GetInt("WinsBe4Rate", 0);
            }
            set
            {
                // The check uses the stored value before the write, not the new one. With a
                // threshold of 25 and 25 stored, setting 26 is saved; a later write of 27 is
                // skipped because 26 > 25.
                if (WinsBe4Rate <= countWinBe4Rate[CountWinsctr])
                {
                    PlayerPrefs.SetInt("WinsBe4Rate", value);
                    PlayerPrefs.Save();
                }
            }
        }
        public int CountWinsctr
        {
            get { return PlayerPrefs.GetInt("CountWinsctr", 0); }
            private set
            {
                int val = value;
                // Clamps to the last index so countWinBe4Rate is never read past its end. Setting
                // 5 stores 2.
                if (val >= countWinBe4Rate.Length)
                { val = countWinBe4Rate.Length - 1; }
                PlayerPrefs.SetInt("CountWinsctr", val);
                PlayerPrefs.Save();
            }
        }
        
        public string UserName
        {
            // Prefers a non-empty in-memory name. Otherwise it returns the copy saved under
            // "player_name", which is empty if none was saved.
            get { return StaticHelpers.User != null && StaticHelpers.User.UserName != null && StaticHelpers.User.UserName.Length > 0 ? StaticHelpers.User.UserName : PlayerPrefs.GetString("player_name", string.Empty); }
            set
            {
                StaticHelpers.User.UserName = value;
                PlayerPrefs.SetString("player_name", value);
                PlayerPrefs.Save();
            }
        }

        public string UserFirstName
        {
            get { return StaticHelpers.User.FirstName; }
            set { StaticHelpers.User.FirstName = value; }
        }

        public string UserLastName
        {
            get { return StaticHelpers.User.LastName; }
            set { StaticHelpers.User.LastName = value; }
        }

        public string UserId
        {
            // Falls back to the saved "player_id" when the in-memory Id is empty.
            get { return StaticHelpers.User.Id.Length > 0 ? StaticHelpers.User.Id : PlayerPrefs.GetString("player_id", string.Empty); }
            set
            {
                StaticHelpers.User.Id = value;
                PlayerPrefs.SetString("player_id", value);
                PlayerPrefs.Save();
            }
        }
        public string UserEMail
        {
            get { return StaticHelpers.User.EMail; }
            set { StaticHelpers.User.EMail = value; }
        }

        public AuthType AuthType
        {
            get
            {
                // When the in-memory type is Unknown, the getter loads the type saved under
                // "authtype" and writes it back into StaticHelpers.User, so reading this property
                // can change user state.
                if (StaticHelpers.User.AuthType == AuthType.Unknown) StaticHelpers.User.AuthType =
                    (AuthType)PlayerPrefs.GetInt("authtype", 0);
                return StaticHelpers.User.AuthType;
            }
            set
            {
                StaticHelpers.User.AuthType = value;
                PlayerPrefs.SetInt("authtype", (int)value);
                PlayerPrefs.Save();
            }
        }

        public string UserAvatarUrl
        {
            get { return StaticHelpers.User.AvatarUrl; }
            set
            {
                // A non-empty URL that differs from the current one is stored and starts an avatar
                // download. An empty URL is stored and the default avatar is shown. A non-empty
                // URL equal to the current one does nothing. Length is read first, so null is not
                // accepted.
                if (value.Length > 0 && value != StaticHelpers.User.AvatarUrl)
                {
                    StaticHelpers.User.AvatarUrl = value;
                    DoGlobalEvent(this, "on_download_my_avatar", new object[] { value });
                }
                else if (value.Length == 0)
                {
                    StaticHelpers.User.AvatarUrl = value;
                    DoGlobalEvent(this, "on_set_myavatar", new object[] { StaticHelpers.DefaultAvatar });
                }
            }
        }

        public string UserAvatarImg
        {
            // Kept only in PlayerPrefs, unlike the avatar URL.
            get { return PlayerPrefs.GetString("useravatarimg", string.Empty); }
            set
            {
                PlayerPrefs.SetString("useravatarimg", value);
                PlayerPrefs.Save();
            }
        }

        public string UserInterests
        {
            get { return StaticHelpers.User.Interests; }
            set { StaticHelpers.User.Interests = value; }
        }

        public string UserOccupationType
        {
            get { return StaticHelpers.User.OccupationType; }
            set { StaticHelpers.User.OccupationType = value; }
        }

        public string UserOccupationName
        {
            get { return StaticHelpers.User.OccupationName; }
            set { StaticHelpers.User.OccupationName = value; }
        }

        public DateTime UserBirthday
        {
            get { return StaticHelpers.User.Birthdate; }
            set { StaticHelpers.User.Birthdate = value; }
        }

        public UserData.GenderEnum UserGender
        {
            get { return StaticHelpers.User.Gender; }
            set { StaticHelpers.User.Gender = value; }
        }

        public int UserAge
        {
            get { return StaticHelpers.User.Age; }
            set { StaticHelpers.User.Age = value; }
        }

        public int ServerLastUpdate
        {
            get { return PlayerPrefs.GetInt("serverlastupdate", 0); }
            set
            {
                PlayerPrefs.SetInt("serverlastupdate", value);
                PlayerPrefs.Save();
            }
        }

        public string ScoreId
        {
            get { return PlayerPrefs.GetString("scoreid", string.Empty); }
            set
            {
                PlayerPrefs.SetString("scoreid", value);
                PlayerPrefs.Save();
            }
        }

        public bool AdsEnabled
        {
            // Stored inverted under "ads_disable": 0 means ads are on. The setter writes 1 when
            // given false.
            get { return PlayerPrefs.GetInt("ads_disable", 0) == 0; }
            set
            {
                PlayerPrefs.SetInt("ads_disable", Convert.ToInt32(!value));
                PlayerPrefs.Save();
            }
        }

        public int PvpScore
        {
            get { return PlayerPrefs.GetInt("pvpscore", 0); }
            set
            {
                // Negative scores are stored as 0.
                if (value < 0) value = 0;
                PlayerPrefs.SetInt("pvpscore", value);
                PlayerPrefs.Save();
            }
        }

        public int LoseMars
        {
            // Statistic properties from here to the end of the stats block hold no state of their
            // own; they read and write StatisticSP.
            get { return StatisticSP.LoseMars; }
            set { StatisticSP.LoseMars = value; }
        }

        public int LoseKoks
        {
            get { return StatisticSP.LoseKoks; }
            set { StatisticSP.LoseKoks = value; }
        }

        //SingleGamePart
        public int Games
        {
            get { return StatisticSP.Games; }
            set { StatisticSP.Games = value; }
        }

        public int WinStreak
        {
            get { return StatisticSP.WinStreak; }
            set { StatisticSP.WinStreak = value; }
        }

        public int Wins
        {
            get { return StatisticSP.Wins; }
            set { StatisticSP.Wins = value; }
        }

        public int Mars
        {
            get { return StatisticSP.Mars; }
            set { StatisticSP.Mars = value; }
        }

        public int Koks
        {
            get { return StatisticSP.Koks; }
            set { StatisticSP.Koks = value; }
        }
        //End Stats

        public bool IsFirstInit
        {
            get
            {
                // Reading this consumes the flag. The first read ever returns true and stores 0,
                // and every later read returns false. The change is not saved here; it is written
                // with the next PlayerPrefs.Save.
                bool isFirstInit = PlayerPrefs.GetInt("isFirstInit", 1) == 1;
                PlayerPrefs.SetInt("isFirstInit", 0);
                return isFirstInit;
            }
        }

		//BankPart
		public IMoneyGame CurrentMoneyGame { get; set; }
		
        public bool IsMoneyGame { get; set; }
        public GameType GameType { get; set; }
        
       
        public bool IsInitedCloud { get; set; }

        public int Lose
        {
            // Derived, not stored. It is negative if Wins ever exceeds Games.
            get { return Games - Wins; }
        }

        public float WLRatio
        {
            get
            {
                // For example, 6 wins and 4 losses give 1.5. No wins and no losses give 0. Any
                // other case returns 1, including wins with no losses or a negative Lose.
                if (Lose > 0) return Wins / (float)Lose;
                if (Lose == 0 && Wins == 0) return 0f;
                return 1;
            }
        }

        public int Balance
        {
            get { return PlayerPrefs.GetInt("game_balance", 0); }
            set
            {
                PlayerPrefs.SetInt("game_balance", value);
                PlayerPrefs.Save();
                // The event is raised after the save, so a listener that reads Balance gets the
                // new value.
                DoGlobalEvent(this, "on_balance_changed", new object[] { value });
            }
        }

        public bool UsingMyBoard
        {
            get { return PlayerPrefs.GetInt("using_my_board", 0) == 1; }
            set
            {
                PlayerPrefs.SetInt("using_my_board", Convert.ToInt32(value));
                PlayerPrefs.Save();

                DoGlobalEvent(this, "on_using_my_board_changed", new object[] { value });
            }
        }

        public ItemModel ChooseBoard
        {
            // The backing field is only in memory and stays null until this setter runs.
            get { return chooseBoard; }
            set
            {
                chooseBoard = value;
                // The setter persists the item id and the item name with "_b" appended under two
                // keys, then announces the id. A null value is not accepted because its members
                // are read.
                PlayerPrefs.SetString("choose_game_board", value.ItemId);
                PlayerPrefs.SetString("choosen_board", value.ItemName + "_b");
                PlayerPrefs.Save();

                DoGlobalEvent(this, "on_game_board_changed", new object[] { value.ItemId });
            }
        }

        public int Experience
        {
            get { return PlayerPrefs.GetInt("myxp", 0); }
            set
            {
                // Negative experience is stored as 0. RefreshXP in the logic layer reads this
                // value to compute the level.
                if (value < 0) value = 0;
                PlayerPrefs.SetInt("myxp", value);
                PlayerPrefs.Save();
            }
        }

        public override void Do(params object[] args)
        {
            // Logs the active logic's type name, then passes all arguments to it unchanged. With
            // no active logic the call does nothing.
            if (Active != null) Debug.Log(Active.GetType().Name);
            if (Active != null) Active.Do(args);
        }

        public override void OnUpdate(params object[] args)
        {
            // The check is on Active, but the call goes to UnityActive.
            if (Active != null) UnityActive.OnUpdate(args);
        }

        public override void Init()
        {
            MainSettings.InGame = false;
            MainSettings.AdjustCamera();
            // -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen from dimming while the
            // game runs.
            Screen.sleepTimeout = -1;
            if (PlayerPrefs.GetInt("version", 0) != PlayerPrefsVersion)
            {
                PlayerPrefs.DeleteKey("save_shop_items");
                PlayerPrefs.SetInt("version", PlayerPrefsVersion);
                PlayerPrefs.Save();
            }
            // Reading AuthType here may load the saved type first. The four known providers each
            // pass their own cached user-info string from PlayerPrefs. Any other type, including
            // Unknown, loads no profile.
            switch (AuthType)
            {
                case AuthType.VK:
                    StaticHelpers.GetUserData(this, AuthType, PlayerPrefs.GetString("vk_user_info", string.Empty));
                    break;
                case AuthType.FB:
                    StaticHelpers.GetUserData(this, AuthType, PlayerPrefs.GetString("fb_user_info", string.Empty));
                    break;
                case AuthType.GPGS:
                    StaticHelpers.GetUserData(this, AuthType, PlayerPrefs.GetString("gp_user_info", string.Empty));
                    break;
                case AuthType.GC:
                    StaticHelpers.GetUserData(this, AuthType, PlayerPrefs.GetString("gc_user_info", string.Empty));
                    break;
            }
            // The setter already clamps negatives. This line rewrites an older stored negative
            // score as 0.
            if (PvpScore < 0) PvpScore = 0;

	        // Money Game
            GameType = GameType.SimpleGame;
	        MoneyGamesList = new string[]
	        {"Moscow","Mexico","London","Istanbul","Amsterdam","Beijing","Paris","Washington","Sydney","Havana","Munich","Tokyo"};

	        // This runs last, so the prefs migration, the profile load and GameType are all set
	        // before the launch logic takes over.
	        SetActiveLogic("launch");
        }
    }
}
