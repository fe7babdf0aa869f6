/*
 * Shared base for the post-game states of online play. Most fields are static, so flags such as
 * oppIsHere, isAd and isMainMenu, and the queued rematch results, survive switches between
 * end-game states. End reacts to chat, connectivity, rematch, statistics, balance, opponent-left
 * and kick events, mostly by enabling or disabling buttons or by switching state. Btn handles the
 * in-game menu, and Exit leaves the room and returns to either the init or the tournament state.
 */
namespace ru.galnenex.narde
{
	using ru.galnenex.logic;
	using System;
	using System.Collections.Generic;
	using UnityEngine;

    public class EndGameBase : NardiUnityLogicAdvanced
	{
        protected INardiGame nardi = Nardi.Instance;
		
		#region ILogic
		
        /// <summary>
        /// Rematch invite and response results are collected here rather than handled at once.
        /// </summary>
        protected static Queue<object[]> endGameResQueue = new Queue<object[]>();
		protected static TimeSpan gameTime;
		protected static GameResult gameRes;
		protected readonly float showAdDelay = 3;
		
		#region event pattern
		
		protected bool isShared;
        protected static bool isMainMenu = false;
		protected static string[] rolls;
		protected bool canDC;
		protected bool isRematch;
		protected static bool oppIsHere;
		protected static bool canMenu;
		protected static bool isAd;
		protected bool afterAd;
		
		public override void End(params object[] args)
		{
			object[] result = args[1] as object[];
			switch ((string)args[0])
			{
				case "end_chat_msg":
					if ((bool)result[0])
					{
						var msg = result[1] as string[];
						// msg[0] and msg[1] are compared as integers, and equal values mark the
						// local player's own message, e.g. 1 and 1.
						var isMyMsg = int.Parse(msg[0]) == int.Parse(msg[1]);
						var nick = isMyMsg ? StaticHelpers.MyName : StaticHelpers.OpponentName;
						var res = String.Format("[{0}]: {1}", nick, msg[2]);
						ParentAdvanced.DoGlobalEvent(this, "on_new_message", res, isMyMsg);
						StaticHelpers.ChatHistory.Add(res);
					}
					break;
				case "end_internet_status_changed":
					Debug.LogErrorFormat("isMainMenu: {0}, isAd: {1}, oppIsHere: {2}, isRematch: {3}", isMainMenu, isAd, oppIsHere, isRematch);
                    // While an ad is showing, a lost connection only clears isAd and reconnects to
                    // the game server. Otherwise, if the opponent is still present, control passes
                    // to the dc state with the parent's Name. In either case, isRematch sets
                    // WasDCAtStart.
                    if (isAd)
                    {
                        if (!(bool)result[0])
                        {
                            isAd = false;
                            ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.GameServer, MainSettings.GAME);
                        }
                    }
                    else
					if (!isAd && oppIsHere)
					{
						ParentAdvanced.SetActiveLogic("dc", ParentAdvanced.Name);
					}
					if (isRematch)
					{
						StaticHelpers.WasDCAtStart = true;
					}
					break;
				case "end_main_connect":
					if ((bool)result[0])
					{
						ParentAdvanced.DoGlobalEvent(this, "on_room_reconnect", "4|" + nardi.RoomUUID);
					}
					else
					{
						ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttempt);
					}
					break;
				case "end_rematch_response":
				case "end_rematch_invite":
					// A failed rematch exchange means the opponent is gone, so chat is disabled;
					// the result is queued either way.
					if (!(bool)result[0])
					{
						oppIsHere = false;
						ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "ChatBtn");
					}
					endGameResQueue.Enqueue(args);
					break;
				case "end_stat_set":
					if ((bool)result[0])
					{
						ParentAdvanced.SetActiveLogic("mp_rematch", args);
					}
					break;
				case "end_stat_set_game":
					if ((bool)result[0])
					{
						var res = (string[])result[1];
						var myStat = new string[5];
						var oppStat = new string[5];
						// res[0] holds comma-separated XP values indexed by multiplayer id, and 1
						// - MultiplayerID picks the other player, so ids are 0 or 1. For example,
						// 1200,800 with id 1 gives own XP 800 and opponent XP 1200, each converted
						// to a level; entries 1 to 4 are copied as strings.
						myStat[0] = new MyXpController().XpToLvl(int.Parse(res[0].Split(',')[nardi.MultiplayerID])).ToString();
						oppStat[0] = new MyXpController().XpToLvl(int.Parse(res[0].Split(',')[1 - nardi.MultiplayerID])).ToString();
						for (int i = 1; i < myStat.Length; i++)
						{
							myStat[i] = res[i].Split(',')[nardi.MultiplayerID];
							oppStat[i] = res[i].Split(',')[1 - nardi.MultiplayerID];
						}
						ParentAdvanced.DoGlobalEvent(this, "on_set_my_stat", myStat);
						ParentAdvanced.DoGlobalEvent(this, "on_set_opp_stat", oppStat);
					}
					break;
				case "end_get_count_players":
					if ((bool)result[0])
					{
						var balance = (string)result[1];
						// The balance is the third |-separated field, e.g. x|y|250 gives 250.
						Controller.Balance = int.Parse(balance.Split('|')[2]);
						if (gameRes != null) gameRes.MyBalance = Controller.Balance;
                        // A rematch needs simple-game mode or, in money games, a balance that
                        // covers the game's cost. It also needs no rematch in progress, the
                        // opponent present, a live connection and afterAd set.
                        if ((Controller.GameType != GameType.SimpleGame &&
                            Controller.Balance >= Controller.CurrentMoneyGame.Cost) ||
                            (Controller.GameType == GameType.SimpleGame))
						{
							if (!isRematch && oppIsHere && StaticHelpers.NetworkIsConnected && afterAd) ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "Rematch");
						}
					}
					break;
				case "end_opponent_left":
					if ((bool)result[0])
					{
						oppIsHere = false;
						ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "Rematch");
						if (afterAd) ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "MainMenu");
					}
					break;
				case "end_kicked_from_room":
					// After a kick the room is forgotten, reconnect attempts stop, and the master
					// server is connected instead of the game server.
					nardi.RoomUUID = String.Empty;
					ParentAdvanced.DoGlobalEvent(this, "on_stop_reconnect");
					ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.MasterServer, MainSettings.MASTER);
					break;
			}
		}
		
		public override void Btn(params object[] args)
		{
			ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
			switch ((string)args[0])
			{
				case "btn_MainMenu":
					isMainMenu = true;
					Exit();
					break;
					// Chat is added to the menu only while the opponent is still in the room.
					case "btn_MenuOn":
	    		ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "MenuOff", "StatBtn");
        		if (oppIsHere)
				{
		        	ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "ChatBtn");
				}
	      		ParentAdvanced.DoGlobalEvent(this, "on_message_menu_show");
	      		break;
	        	case "btn_MenuOff":
	      		ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "MenuOff", "ChatBtn", "StatBtn");
        		ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "MenuOn");
	      		ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
	      		break;
			}
		}

		#endregion
		
		/// <summary>
		/// Disables every button and hides the message and menu overlays before requesting the
		/// interstitial.
		/// </summary>
		protected void ShowInterstitial()
		{
			ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
			ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
			ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
			ParentAdvanced.DoGlobalEvent(this, "on_show_interstitial");
		}
		
		protected void Exit()
		{
			// The tournament prefix must be read before RoomUUID is cleared on the next line. It
			// then decides between init and the tournament state with
			// StaticHelpers.TournamentGame.
			var isTournamentRoom = nardi.RoomUUID.StartsWith("trn");
			nardi.RoomUUID = String.Empty;
			MainSettings.GA.LogTiming("gametime", (long)gameTime.TotalMilliseconds, "multiplayer", "multiplayer");
			ParentAdvanced.DoGlobalEvent(this, "on_leave_room", "3");
			ParentAdvanced.DoGlobalEvent(this, "on_clear_roll_statistic");
			ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
			StaticHelpers.CanSend130 = true;
			if (!isTournamentRoom)
			{
				ParentAdvanced.SetActiveLogic("init");
			}
			else
			{
				ParentAdvanced.SetActiveLogic("tournament", StaticHelpers.TournamentGame);
			}
		}
		
		#endregion
		
	}
}
