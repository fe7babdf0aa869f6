/*
 * Takes a multiplayer game started from a custom parameter set, such as a friend invite or a
 * tournament, from connection through opponent search and readiness to the hand-off to
 * mp_start_game. OnEnter parses the launch dictionary, resets every session flag and builds the
 * money game. If the network is already up, it feeds itself a successful end_main_connect;
 * otherwise it starts a connection. Server replies arrive in End as named events with a payload
 * array; End updates flags such as gotOpp, meRdy, opprdy, isDced and isInitedGame and forwards UI
 * events. OnUpdate runs a leave countdown and a disconnect countdown, and each one ends in
 * end_leaving or Exit. Turn and double commands that arrive early are queued in storedCmdsForMp
 * and passed to mp_start_game with the parsed game parameters.
 */
using ru.galnenex.logic;
using ru.galnenex.utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ru.galnenex.narde
{
	public class CustomStartGame : NardiUnityLogicAdvanced
	{
		/// <summary>
		/// Seconds left in the leave countdown; Btn sets it to 5 and OnUpdate counts it down.
		/// </summary>
		private float leavingTimer;

		/// <summary>
		/// Last value shown in the leave countdown, so the message is refreshed only when the
		/// whole-second part changes.
		/// </summary>
		private float prevleavingTimer;

		/// <summary>
		/// Seconds left to reconnect after a disconnect once ready. It starts at 60 and is set only
		/// while it is 0, so a later disconnect resumes the same countdown rather than restarting
		/// it.
		/// </summary>
		private float isDcedExitTimer;

		private float previsDcedExitTimer;

		/// <summary>
		/// True from OnEnter until the player leaves or end_late_gameinit hands off to the game.
		/// </summary>
		private bool isSearchingOpp;

		private bool isDced;

		private bool isDcedExit;

		private bool isDcedExitCounting;

		/// <summary>
		/// Set by a successful end_game_initialization. From then on, end_end_turn and
		/// end_game_over are stored for the next state, and end_leaving no longer exits.
		/// </summary>
		private bool isInitedGame;

		private INardiGame nardi = Nardi.Instance;

		/// <summary>
		/// Commands received before the hand-off, passed to mp_start_game in arrival order.
		/// </summary>
		private Queue<object[]> storedCmdsForMp = new Queue<object[]>();

		private string[] mpParams;

		private bool isLeaving;

		/// <summary>
		/// Set once a game has been created or opponent names have arrived. end_main_connect uses
		/// it to choose between rejoining the room and creating a new game.
		/// </summary>
		private bool gotOpp;

		private bool join;

		private bool gameNotFound;

		/// <summary>
		/// Parsed from the per-seat ready flags in end_player_ready.
		/// </summary>
		private bool meRdy;

		private bool opprdy;

		/// <summary>
		/// Starts with four entries; end_stat_set replaces both arrays with five-entry ones.
		/// </summary>
		private string[] mystats = new string[4];

		private string[] oppstats = new string[4];

		private CustomStartGame.CustomGameParams gameParams;

		public CustomStartGame()
		{
		}

		public override void Btn(params object[] args)
		{
			Debug.Log(string.Concat("[", DateTime.Now.TimeOfDay, "] -------======= ", args[0], "=======--------"));
			ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
			string button = (string)args[0];
			if (button != null)
			{
				if (button == "btn_Rdy")
				{
					// Ready sends command "9", disables the Rdy button and starts a 3-second pause
					// that later raises end_late_can_leave.
					ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", new object[] { 3f, "end_late_can_leave" });
					ParentAdvanced.DoGlobalEvent(this, "on_send_cmd_event", new object[] { "9" });
					ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Rdy" });
					ParentAdvanced.DoGlobalEvent(this, "on_block_search_back");
					return;
				}
				if (button == "btn_MainMenuBtn")
				{
					// While the disconnect countdown is active after readying, the main menu
					// button is ignored until the player reconnects or the timer runs out.
					if (this.isDcedExit)
					{
						return;
					}
					this.isLeaving = true;
					// When searching, ready and connected, the server is told with "5". The
					// 5-second countdown in OnUpdate then raises end_leaving. In every other case
					// the default avatar is restored and the state exits at once.
					if (this.isSearchingOpp && this.meRdy && !this.isDced)
					{
						ParentAdvanced.DoGlobalEvent(this, "on_send_cmd_event", new object[] { "5" });
						this.leavingTimer = 5f;
						this.prevleavingTimer = this.leavingTimer;
						ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
					}
					else
					{
						StaticHelpers.OppAvatar = StaticHelpers.DefaultAvatar;
						ParentAdvanced.DoGlobalEvent(this, "on_set_avatar", new object[] { StaticHelpers.OppAvatar });
						this.gameNotFound = false;
						this.Exit();
					}
					// Searching stops in both branches.
					this.isSearchingOpp = false;
					return;
				}
			}
		}

		/// <summary>
		/// Reads the keys h, p, r, a and md. A missing key throws KeyNotFoundException, too few ':'
		/// parts throw IndexOutOfRangeException, and a non-numeric field throws FormatException.
		/// This also writes the global MainSettings.GameServer and MainSettings.GAME.
		/// </summary>
		private CustomStartGame.CustomGameParams ParseGameParams(Dictionary<string, object> param)
		{
			CustomStartGame.CustomGameParams customGameParam = new CustomStartGame.CustomGameParams();
			string[] hostParts = param["h"].ToString().Split(new char[] { ':' });
			string[] gameParts = param["p"].ToString().Split(new char[] { ':' });
			customGameParam.RoomUUID = param["r"].ToString();
			// For example, "x:y:z" gives GameServer "x:y" and GAME "z".
			MainSettings.GameServer = string.Concat(hostParts[0], ":", hostParts[1]);
			MainSettings.GAME = hostParts[2];
			customGameParam.OpponentAvatarUrl = param["a"].ToString();
			// "p" holds five fields: max players, bet, players in room, opponent name, board
			// index. For example, "2:100:1:Name:3" gives Bet 100 and BoardIndex 3.
			customGameParam.MaxPlayer = int.Parse(gameParts[0]);
			customGameParam.Bet = int.Parse(gameParts[1]);
			customGameParam.BoardIndex = int.Parse(gameParts[4]);
			customGameParam.PlayersInRoom = int.Parse(gameParts[2]);
			customGameParam.OpponentName = gameParts[3];
			string modeKey = param["md"].ToString();
			// "invite" selects FriendGame and "trn" selects TournamentGame; any other mode leaves
			// GameType as it was.
			if (modeKey != null && modeKey == "invite")
			{
				this.Controller.GameType = GameType.FriendGame;
			}
			else if (modeKey == "trn")
			{
				this.Controller.GameType = GameType.TournamentGame;
			}
			return customGameParam;
		}

		protected void CallInterstitial()
		{
			// An interstitial is requested only when ads are enabled.
			if (!this.Controller.AdsEnabled)
			{
				return;
			}
			ParentAdvanced.DoGlobalEvent(this, "on_load_interstitial");
		}

		public override void End(params object[] args)
		{
			Debug.Log(string.Concat("-------------------------- ", args[0]));
			string eventName = (string)args[0];
			object[] payload = args[1] as object[];
			// Because && binds tighter than ||, end_end_turn and end_game_over are stored only
			// after initialisation, while end_request_double and end_double_response are stored at
			// any time.
			if (this.isInitedGame && ("end_end_turn" == eventName || "end_game_over" == eventName) || ("end_request_double" == eventName || "end_double_response" == eventName))
			{
				this.storedCmdsForMp.Enqueue(args);
			}
			if (eventName != null)
			{
				switch (eventName)
				{
					case "end_game_created":
					{
						ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
						ParentAdvanced.DoGlobalEvent(this, "on_set_myname", new object[] { StaticHelpers.MyName });
						ParentAdvanced.DoGlobalEvent(this, "on_set_name", new object[] { StaticHelpers.OpponentName });
						ParentAdvanced.DoGlobalEvent(this, "on_set_avatar", new object[] { StaticHelpers.OppAvatar });
						// The bank shows twice the stake, for example 200 for a cost of 100.
						ParentAdvanced.DoGlobalEvent(this, "on_set_bank", new object[] { TextManager.GetString("BANK"), this.Controller.CurrentMoneyGame.Cost * 2 });
						ParentAdvanced.DoGlobalEvent(this, "on_offline_ui_mode", new object[] { false });
						ParentAdvanced.DoGlobalEvent(this, "on_hide_menu_complete");
						ParentAdvanced.DoGlobalEvent(this, "on_double_reset_multi");
						ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Undo" });
						if (!string.IsNullOrEmpty(this.gameParams.OpponentName))
						{
							string name = this.gameParams.OpponentName;
							// Names longer than NameMaxLength are cut and given "..."; for
							// example, with a limit of 10, a 14-character name keeps its first 10
							// characters.
							if (StaticHelpers.NameMaxLength < name.Length)
							{
								name = string.Concat(name.Substring(0, StaticHelpers.NameMaxLength), "...");
							}
							StaticHelpers.OpponentName = name;
							ParentAdvanced.DoGlobalEvent(this, "on_set_name", new object[] { name });
						}
						// The avatar download is requested only for a non-empty URL.
						if (this.gameParams.OpponentAvatarUrl.Length > 0)
						{
							ParentAdvanced.DoGlobalEvent(this, "on_download_opp_avatar", new object[] { this.gameParams.OpponentAvatarUrl });
						}
						ParentAdvanced.DoGlobalEvent(this, "on_s4op_show", new object[] { this.nardi.MoneyGame.Cost });
						break;
					}
					case "end_main_connect":
					{
						Debug.LogFormat("Server: {0}, Status: {1}, GotOpp: {2}", new object[] { payload[1], payload[0], this.gotOpp });
						Debug.LogError(ServerConnection.GameServer);
						ParentAdvanced.DoGlobalEvent(this, "on_set_online");
						Debug.LogError((bool)payload[0] && !this.gotOpp);
						// payload[0] is the connection success flag and payload[1] is the server.
						// With a known opponent and no leave in progress, the client rejoins the
						// room with "4|" plus the room id. Without an opponent, it creates a game
						// named after the money game with "_b" appended.
						if ((bool)payload[0] && !this.isLeaving && this.gotOpp)
						{
							ParentAdvanced.DoGlobalEvent(this, "on_room_reconnect", new object[] { string.Concat("4|", this.nardi.RoomUUID) });
						}
						else if ((bool)payload[0] && !this.gotOpp)
						{
							this.gotOpp = true;
							string bG = this.nardi.MoneyGame.Name;
							bG = string.Concat(bG, "_b");
							ParentAdvanced.DoGlobalEvent(this, "on_create_game", new object[] { true, bG });
						}
						// This runs whether or not the connection succeeded. MultiplayerID is
						// still -1 from OnEnter until a seat is assigned, so the room join is
						// attempted only before that. Any game type other than friend or
						// tournament exits.
						if (this.nardi.MultiplayerID == -1)
						{
							GameType gameType = this.Controller.GameType;
							if (gameType == GameType.FriendGame)
							{
								ParentAdvanced.DoGlobalEvent(this, "on_custom_room_connect", new object[] { this.nardi.RoomUUID });
							}
							else if (gameType != GameType.TournamentGame)
							{
								this.Exit();
							}
							else
							{
								ParentAdvanced.DoGlobalEvent(this, "on_tournament_connect", new object[] { this.nardi.RoomUUID });
							}
						}
						break;
					}
					case "end_room_connect":
					{
						break;
					}
					case "end_room_reconnect":
					{
						// A failed rejoin clears the room id and returns to init.
						if (!(bool)payload[0])
						{
							this.nardi.RoomUUID = string.Empty;
							ParentAdvanced.SetActiveLogic("init", new object[0]);
						}
						break;
					}
					case "end_internet_status_changed":
					{
						Debug.Log(string.Format("Status: {0}, Server: {1}, gameNotFound: {2}, isLeaving: {3}, isDced: {4}", new object[] { payload[0], payload[1], this.gameNotFound, this.isLeaving, this.isDced }));
						// When the server matches and gameNotFound is set, the client reconnects
						// to the game server and skips the status handling below.
						if ((string)payload[1] == ServerConnection.GameServer.ToString() && this.gameNotFound)
						{
							ParentAdvanced.DoGlobalEvent(this, "on_main_connect", new object[] { MainSettings.GameServer, MainSettings.GAME });
						}
						else
						{
							if (!(bool)payload[0])
							{
								// Going offline while not leaving marks the disconnect. A player
								// who is already ready gets the 60-second countdown and a
								// 10-second pause; any other player sees a connecting message. In
								// both cases a delayed reconnect is scheduled.
								if (!this.isLeaving)
								{
									this.isDced = true;
									StaticHelpers.WasDCAtStart = true;
									if (this.meRdy)
									{
										ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", new object[] { 10f, "end_late_can_leave_dc" });
										this.isDcedExit = true;
										this.isDcedExitCounting = true;
										if (this.isDcedExitTimer == 0f)
										{
											this.isDcedExitTimer = 60f;
											this.previsDcedExitTimer = this.isDcedExitTimer;
										}
									}
									else
									{
										ParentAdvanced.DoGlobalEvent(this, "on_message_show", new object[] { TextManager.GetString("CONNECTING. PLEASE WAIT.") });
									}
									ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", new object[] { StaticHelpers.TimeoutBetweenConnectAttempt });
								}
								else
								{
									// Going offline during a leave gives up on this game and sends
									// the player to the lobby state.
									ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
									ParentAdvanced.DoGlobalEvent(this, "on_message_show", new object[] { TextManager.GetString("CONNECTING TO LOBBY") });
									ParentAdvanced.SetActiveLogic("moneygames", new object[0]);
								}
							}
							else
							{
								// Back online: the countdown stops but keeps its remaining time.
								// The message shown depends on the multiplayer state at that
								// moment.
								this.isDcedExitCounting = false;
								if (this.isDced)
								{
									State mPState = MainSettings.MPState;
									if (mPState == State.Connecting)
									{
										ParentAdvanced.DoGlobalEvent(this, "on_message_show", new object[] { TextManager.GetString("CONNECTING. PLEASE WAIT.") });
									}
									else if (mPState == State.Searching)
									{
										ParentAdvanced.DoGlobalEvent(this, "on_s4op_show", new object[] { this.nardi.MoneyGame.Cost });
									}
								}
							}
						}
						break;
					}
					case "end_drop_resent_commands":
					{
						// Rejoins using the room id saved under "uuid_game", or "-1" if none is
						// stored.
						ParentAdvanced.DoGlobalEvent(this, "on_room_reconnect", new object[] { string.Concat("4|", PlayerPrefs.GetString("uuid_game", "-1")) });
						break;
					}
					case "end_late_reconnect":
					{
						// The room rejoin is queued first, then the main server connection is
						// requested.
						ParentAdvanced.DoGlobalEvent(this, "on_room_join", new object[] { string.Concat("242|", this.nardi.RoomUUID, "|", this.nardi.MultiplayerID) });
						ParentAdvanced.DoGlobalEvent(this, "on_main_connect", new object[] { MainSettings.GameServer, MainSettings.GAME });
						break;
					}
					case "end_stat_set":
					{
						if ((bool)payload[0])
						{
							// Each row holds comma-separated values by seat: our value sits at
							// index MultiplayerID and the opponent's at 1 - MultiplayerID. For
							// example, a row "1200,300" with MultiplayerID 1 gives our 300 and the
							// opponent's 1200. Row 0 is converted to a level; rows 1 to 4 are
							// copied, so at least five rows are needed.
							string[] stats = (string[])payload[1];
							this.mystats = new string[5];
							this.oppstats = new string[5];
							this.mystats[0] = new MyXpController().XpToLvl(int.Parse(stats[0].Split(new char[] { ',' })[this.nardi.MultiplayerID])).ToString();
							this.oppstats[0] = new MyXpController().XpToLvl(int.Parse(stats[0].Split(new char[] { ',' })[1 - this.nardi.MultiplayerID])).ToString();
							for (int i = 1; i < this.mystats.Length; i++)
							{
								this.mystats[i] = stats[i].Split(new char[] { ',' })[this.nardi.MultiplayerID];
								this.oppstats[i] = stats[i].Split(new char[] { ',' })[1 - this.nardi.MultiplayerID];
							}
						}
						break;
					}
					case "end_opponent_name_set":
					{
						if ((bool)payload[0] && payload.Length > 1)
						{
							// prms[0] holds comma-separated names and prms[1] holds avatar URLs,
							// each by seat.
							string[] prms = (string[])payload[1];
							string[] names = prms[0].Split(new char[] { ',' });
							string[] urls = prms[1].Split(new char[] { ',' });
							ParentAdvanced.DoGlobalEvent(this, "on_s4op_show", new object[] { this.nardi.MoneyGame.Cost, true });
							ParentAdvanced.DoGlobalEvent(this, "on_hide_add_friend");
							StaticHelpers.OpponentIndex = 1 - this.nardi.MultiplayerID;
							StaticHelpers.OppAvatar = StaticHelpers.DefaultAvatar;
							// urls holds avatar URLs per seat; an empty entry keeps the
							// default avatar.
							if (urls.Length > 0 && urls[1 - this.nardi.MultiplayerID].Length > 0)
							{
								ParentAdvanced.DoGlobalEvent(this, "on_download_opp_avatar", new object[] { urls[1 - this.nardi.MultiplayerID] });
							}
							ParentAdvanced.DoGlobalEvent(this, "on_set_myname", new object[] { StaticHelpers.MyName });
							// Names are applied only when exactly two arrive. An empty local user
							// name is taken from our own seat's entry.
							if (names.Length == 2)
							{
								string oppName = names[StaticHelpers.OpponentIndex];
								if (StaticHelpers.NameMaxLength < oppName.Length)
								{
									oppName = string.Concat(oppName.Substring(0, StaticHelpers.NameMaxLength), "...");
								}
								StaticHelpers.OpponentName = oppName;
								ParentAdvanced.DoGlobalEvent(this, "on_set_name", new object[] { oppName });
								if (this.Controller.UserName.Length == 0)
								{
									this.Controller.UserName = names[this.nardi.MultiplayerID];
									StaticHelpers.MyName = this.Controller.UserName;
									if (StaticHelpers.NameMaxLength < StaticHelpers.MyName.Length)
									{
										StaticHelpers.MyName = string.Concat(StaticHelpers.MyName.Substring(0, StaticHelpers.NameMaxLength), "...");
									}
								}
							}
							this.gotOpp = true;
							ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
							ParentAdvanced.DoGlobalEvent(this, "on_set_players_rdy", new object[] { false, false });
							// Once the opponent is known, both ready marks are cleared and the Rdy
							// button is enabled.
							ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "Rdy" });
							ParentAdvanced.DoGlobalEvent(this, "on_opp_found_sound");
						}
						break;
					}
					case "end_player_ready":
					{
						if ((bool)payload[0])
						{
							string[] readyFlags = (string[])payload[1];
							// readyFlags[0] holds one digit per seat; for example, "10" with
							// MultiplayerID 0 gives meRdy true and opprdy false.
							this.meRdy = int.Parse(readyFlags[0].Substring(this.nardi.MultiplayerID, 1)) == 1;
							this.opprdy = int.Parse(readyFlags[0].Substring(1 - this.nardi.MultiplayerID, 1)) == 1;
							ParentAdvanced.DoGlobalEvent(this, "on_set_players_rdy", new object[] { this.meRdy, this.opprdy });
							if (this.meRdy && this.opprdy)
							{
								// Once both players are ready, the main menu button is disabled,
								// and OnUpdate stops treating Escape as a leave.
								ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_mm", new object[] { false });
							}
						}
						break;
					}
					case "end_game_initialization":
					{
						if ((bool)payload[0])
						{
							if (this.isLeaving)
							{
								ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
								ParentAdvanced.DoGlobalEvent(this, "on_s4op_show", new object[] { this.nardi.MoneyGame.Cost });
							}
							this.isInitedGame = true;
							string[] prms = (string[])payload[1];
							// A copy of the parameters is kept for the hand-off.
							this.mpParams = U.Copy<string>(prms, new int?(0), new int?(prms.Length));
							ParentAdvanced.DoGlobalEvent(this, "on_set_bank", new object[] { TextManager.GetString("Bank"), this.Controller.CurrentMoneyGame.Cost * 2 });
							// After a disconnect the hand-off runs at once through a direct End
							// call; otherwise it waits for a 2-second pause.
							if (this.isDced)
							{
								this.isDced = false;
								this.End(new object[] { "end_late_gameinit", this.mpParams });
							}
							else
							{
								ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", new object[] { 2f, "end_late_gameinit" });
							}
						}
						break;
					}
					case "end_late_gameinit":
					{
						// Requests the interstitial, sets the state to Playing and logs analytics,
						// then activates mp_start_game with the parameters and stored commands.
						this.CallInterstitial();
						MainSettings.MPState = State.Playing;
						this.isSearchingOpp = false;
						MainSettings.GA.LogEvent(new EventHitBuilder().SetEventCategory("Sink").SetEventAction("Enter Game").SetEventLabel("Friend Game").SetEventValue(this.Controller.CurrentMoneyGame.Cost));
						MainSettings.GA.LogScreen(string.Concat("multiplayer_", this.Controller.CurrentMoneyGame.Cost));
						ParentAdvanced.SetActiveLogic("mp_start_game", new object[] { this.mpParams, this.storedCmdsForMp });
						break;
					}
					case "end_leaving":
					{
						// A leave timeout exits only before initialisation; afterwards this event
						// does nothing.
						if (!this.isInitedGame)
						{
							this.gameNotFound = false;
							this.Exit();
						}
						break;
					}
					case "end_opponent_left":
					{
						if ((bool)payload[0])
						{
							this.Exit();
						}
						break;
					}
					case "end_kicked_from_room":
					{
						ParentAdvanced.SetActiveLogic("init", new object[0]);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Shared exit path: clears the room id, sends a room leave with "3" and returns to init.
		/// </summary>
		private void Exit()
		{
			this.nardi.RoomUUID = string.Empty;
			ParentAdvanced.DoGlobalEvent(this, "on_leave_room", new object[] { "3" });
			ParentAdvanced.SetActiveLogic("init", new object[0]);
		}

		public override void OnEnter(params object[] args)
		{
			StaticHelpers.InGame = true;
			this.nardi.Init();
			// args[0] must be a Dictionary<string, object>; anything else becomes null here and
			// ParseGameParams throws on the first key lookup.
			this.gameParams = this.ParseGameParams(args[0] as Dictionary<string, object>);
			// Every session flag and timer is reset, so nothing carries over from an earlier
			// entry.
			this.isSearchingOpp = true;
			this.isDced = false;
			this.isInitedGame = false;
			this.meRdy = false;
			this.opprdy = false;
			this.isDcedExit = false;
			this.isDcedExitCounting = false;
			this.leavingTimer = 0f;
			this.prevleavingTimer = 0f;
			this.isDcedExitTimer = 0f;
			this.previsDcedExitTimer = 0f;
			this.isLeaving = false;
			this.gotOpp = false;
			this.join = false;
			this.gameNotFound = false;
			this.mystats = new string[4];
			this.oppstats = new string[4];
			this.storedCmdsForMp = new Queue<object[]>();
			Debug.Log(this.Controller.UserName);
			StaticHelpers.MyName = this.Controller.UserName;
			if (StaticHelpers.NameMaxLength < StaticHelpers.MyName.Length)
			{
				StaticHelpers.MyName = string.Concat(StaticHelpers.MyName.Substring(0, StaticHelpers.NameMaxLength), "...");
			}
			ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_mm", new object[] { true });
			ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");
			ParentAdvanced.DoGlobalEvent(this, "on_close_menus");
			ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Rdy" });
			// -1 means no seat yet; end_main_connect relies on it to join the room.
			this.nardi.MultiplayerID = -1;
			// The board is taken from MoneyGamesList at the parsed board index, using the parsed
			// bet.
			this.Controller.CurrentMoneyGame = new MoneyGameModel(-1, this.Controller.MoneyGamesList[this.gameParams.BoardIndex], this.gameParams.Bet, -1, 1, false, false, true);
			this.nardi.RoomUUID = this.gameParams.RoomUUID;
			this.nardi.MoneyGame = this.Controller.CurrentMoneyGame;
			Debug.Log(this.Controller.CurrentMoneyGame);
			ParentAdvanced.DoGlobalEvent(this, "on_reset_s4op");
			ParentAdvanced.DoGlobalEvent(this, "on_set_myname", new object[] { StaticHelpers.MyName });
			Debug.LogError(string.Concat("StaticHelpers.NetworkIsConnected: ", StaticHelpers.NetworkIsConnected));
			// When already connected, any current room is left and a successful end_main_connect
			// for the current server is handled directly. When offline, a master connection starts
			// unless a connection is already in progress.
			if (StaticHelpers.NetworkIsConnected)
			{
				if (PhotonNetwork.inRoom)
				{
					ParentAdvanced.DoGlobalEvent(this, "on_leave_room", new object[] { "3" });
				}
				this.End(new object[] { "end_main_connect", new object[] { true, ServerConnection.GameServer.ToString() } });
			}
			else if (MainSettings.MPState != State.Connecting)
			{
				ParentAdvanced.DoGlobalEvent(this, "on_main_connect", new object[] { MainSettings.GameServer, MainSettings.MASTER });
			}
			Debug.LogError(string.Concat("StaticHelpers.NetworkIsConnected: ", StaticHelpers.NetworkIsConnected, "  MainSettings.MPState: ", MainSettings.MPState));
		}

		public override void OnExit(params object[] args)
		{
			ParentAdvanced.DoGlobalEvent(this, "on_hide_invite");
			ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
			ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
		}

		public override void OnUpdate(params object[] args)
		{
			// The leave countdown pauses while disconnected. The shown number is the whole part
			// plus 1, so 4.98 shows 5 and 3.99 shows 4.
			if (this.isLeaving && !this.isDced && this.leavingTimer > 0f)
			{
				this.leavingTimer = this.leavingTimer - Time.deltaTime;
				if ((int)this.leavingTimer != (int)this.prevleavingTimer)
				{
					this.prevleavingTimer = this.leavingTimer;
					ParentAdvanced.DoGlobalEvent(this, "on_message_show", new object[] { string.Concat(TextManager.GetString("CONNECTING TO LOBBY"), "\n", (int)this.leavingTimer + 1) });
				}
				if (this.leavingTimer <= 0f)
				{
					this.End(new object[] { "end_leaving", new object[0] });
				}
			}
			// The disconnect countdown runs only while offline after readying. At zero, the loss
			// message is shown and the state exits.
			if (this.isDcedExitCounting && this.isDcedExitTimer > 0f)
			{
				this.isDcedExitTimer = this.isDcedExitTimer - Time.deltaTime;
				if ((int)this.isDcedExitTimer != (int)this.previsDcedExitTimer)
				{
					this.previsDcedExitTimer = this.isDcedExitTimer;
					ParentAdvanced.DoGlobalEvent(this, "on_message_show", new object[] { string.Concat(TextManager.GetString("GAME IS IN PROGRESS, BUT YOU WERE DISCONNECTED. WE’LL KEEP TRYING TO BRING YOU BACK TO GAME FOR 60 SECONDS. AFTER THAT YOUR CURRENT GAME WILL BE LOST."), "\n", (int)this.isDcedExitTimer + 1) });
				}
				if (this.isDcedExitTimer <= 0f)
				{
					ParentAdvanced.DoGlobalEvent(this, "on_message_show", new object[] { TextManager.GetString("YOU LOST!") });
					this.Exit();
				}
			}
			// Escape works as the main menu button only until both players are ready.
			if (Input.GetKeyDown(KeyCode.Escape) && (!this.meRdy || !this.opprdy))
			{
				this.Btn(new object[] { "btn_MainMenuBtn" });
			}
		}

		/// <summary>
		/// Values read from the launch dictionary by ParseGameParams.
		/// </summary>
		private struct CustomGameParams
		{
			public string RoomUUID;

			public string OpponentAvatarUrl;

			public int MaxPlayer;

			public int Bet;

			public int BoardIndex;

			public int PlayersInRoom;

			public string OpponentName;
		}
	}
}
