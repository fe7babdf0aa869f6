/*
 * Runs the leaderboard screen. It requests a score table for the selected tab, fills two record
 * collections that the UI receives, and resends on a timer until a usable reply arrives. The
 * States value doubles as the command name: its ToString goes out as each request's cmd and is
 * compared with each reply's cmd, which lets ExecuteResponse pass replies for other tabs to the
 * base. SendRequest clears the response flag and restarts the timer, OnUpdate counts the timer
 * down and resends, and ExecuteResponse sets gotResp once an OK reply has filled the collections.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

using ru.galnenex;
using ru.galnenex.uicontrol;
using System;

namespace ru.galnenex.narde
{
	public class AppLeaderboardInit : MenuLogicBase
	{
        /// <summary>
        /// Member names are sent as the request cmd and matched against reply command names, so
        /// renaming a member changes both.
        /// </summary>
        private enum States
        {
            weekly = 0,
            monthly,
            around,
            friends,
            tournament
        }

        private RecordCollection winners;
        private RecordCollection records;

        /// <summary>
        /// sentReq set with gotResp clear means a request is outstanding. ReqCtr counts the resends
        /// left and ReqTime the seconds until the next one.
        /// </summary>
        private bool sentReq = false;
        private bool gotResp = false;
        private int ReqCtr;
        private float ReqTime = 1;

        private States state = States.around;

		public AppLeaderboardInit ()
		{
		}

		public override void OnEnter (params System.Object[] args)
		{
			ParentAdvanced.DoGlobalEvent(this, "on_show_leaderboard");
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "WeekBtn", "MonthBtn"
                                                                                  , "GeneralBtn", "FriendsBtn"
                                                                                  , "TournamentBtn"});
            // There are five resends for the whole visit, because this counter is reset only here
            // and not on tab changes.
            ReqCtr = 5;
            gotResp = false;

            state = States.around;
            ParentAdvanced.DoGlobalEvent(this, "on_set_state", (int)state);
            // This request is sent before the collections below are created. On the first entry
            // SendRequest finds them null and skips clearing; on later entries it clears the
            // previous visit's collections just before they are replaced.
            SendRequest<GetAroundRequest>();


            winners = new RecordCollection();
            ParentAdvanced.DoGlobalEvent(this, "on_winners_init", winners);

            records = new RecordCollection();
            ParentAdvanced.DoGlobalEvent(this, "on_records_init", records);

            ParentAdvanced.DoGlobalEvent(this, "on_winners_show");
            ParentAdvanced.DoGlobalEvent(this, "on_records_show");
		}

        /// <summary>
        /// Does nothing when the user name is empty; sentReq then keeps its value, so on a first
        /// visit no retries start. T must derive from GetAroundRequest, so every tab's request sets
        /// the same Count and cmd fields.
        /// </summary>
        private void SendRequest<T>() where T : GetAroundRequest, new()
        {
            if (this.Controller.UserName.Length > 0)
            {
                if (winners != null)
                {
                    winners.Clear();
                }
                if (records != null)
                {
                    records.Clear();
                }

                sentReq = true;
                gotResp = false;
                // Each send restarts a 3-second wait before OnUpdate resends.
                ReqTime = 3;
                ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", new object[]{ "send_lb"
                                                                                        , (new T { Count = 10
                                                                                                 , cmd = state.ToString()
                                                                                                 }).ToDictionary()
                                                                                        , "POST"});
                ParentAdvanced.DoGlobalEvent(this, "on_show_lb_general");
            }
        }

		public override void OnUpdate (params System.Object[] args)
		{
            // While a request is outstanding and resends remain, the wait counts down by frame
            // time. At zero one resend is used and SendRequest restarts the wait, so with ReqCtr
            // at 5 there are up to six sends about 3 seconds apart.
            if (sentReq && ReqCtr > 0 && !gotResp)
            {
                ReqTime -= Time.deltaTime;
                if (ReqTime <= 0)
                {
                    ReqCtr--;
                    switch (state)
                    {
                        case States.weekly:
                            SendRequest<GetWeeklyRequest>();
                            break;
                        case States.monthly:
                            SendRequest<GetMonthlyRequest>();
                            break;
                        case States.around:
                            SendRequest<GetAroundRequest>();
                            break;
                        case States.friends:
                            SendRequest<GetFriendsRequest>();
                            break;
                        case States.tournament:
                            SendRequest<GetTournamentRequest>();
                            break;
                    }
                }
            }
            else if (ReqCtr == 0)
            {
                // Once resends run out, the request stops counting as outstanding.
                sentReq = false;
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape takes the default branch of Btn and so reaches the base handler, after
                // the button sound.
                this.Btn("btn_BackBtn");
            }
		}

        protected override void ExecuteResponse(string data, string cmd)
        {
            // Replies whose cmd differs from the current tab go to the base handler, so a late
            // reply for another tab never fills the current tables.
            if (cmd.Equals(state.ToString()))
            {
                switch (cmd)
                {
                    case "weekly":
                    case "monthly":
                    case "around":
                    case "friends":
                    case "tournament":
                        // Populate fills members missing from the JSON with their default values.
                        GetAroundModel model = JsonConvert.DeserializeObject<GetAroundModel>(data, new JsonSerializerSettings {
                            DefaultValueHandling = DefaultValueHandling.Populate
                        });

                        // A reply is used only while a request is outstanding. The first OK reply
                        // sets gotResp, so duplicates caused by resends are dropped.
                        if (model != null && model.status == "OK" && sentReq && !gotResp)
                        {
                            gotResp = true;
                            List<ScoreTableItem> other = new List<ScoreTableItem>();

                            for (int i = 0; i < model.top.Length; i++)
                            {
                                other.Add(model.top[i]);
                                // Each top entry becomes a winner record holding its rank minus
                                // one, its array position, its score truncated to int, and a flag
                                // set when it equals the reply's player.
                                winners.Add(new WinnerRecordModel(other[i].rank - 1, i, (int)other[i].score, other[i].username, other[i].avatar, other[i].Equals(model.player)));
                            }

                            other = new List<ScoreTableItem>();
                            for (int i = 0; i < model.scores.Length; i++)
                            {
                                other.Add(model.scores[i]);
                                // Entries that winners.Contains reports are left out of the
                                // general records, and the entries that remain keep the rank as
                                // sent.
                                if (!winners.Contains(other[i]))
                                {
                                    records.Add(new OtherRecordModel(other[i].rank, i, (int)other[i].score, other[i].username, other[i].avatar, other[i].Equals(model.player)));
                                }                         
                            }
                        } 
                        break;
                }
            }
            else
            {
                base.ExecuteResponse(data, cmd);
            }
        }

		public override void Btn (params System.Object[] args)
		{
			// The sound plays for every button, including those passed to the base.
			ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
			switch((string)args[0])
			{
                case "btn_WeekBtn":
                    // State is set before SendRequest because the request's cmd is read from it.
                    state = States.weekly;
                    SendRequest<GetWeeklyRequest>();
                    ParentAdvanced.DoGlobalEvent(this, "on_set_state", (int)state);
                    break;
                case "btn_MonthBtn":
                    state = States.monthly;
                    SendRequest<GetMonthlyRequest>();
                    ParentAdvanced.DoGlobalEvent(this, "on_set_state", (int)state);
                    break;
                case "btn_GeneralBtn":
                    state = States.around;
                    SendRequest<GetAroundRequest>();
                    ParentAdvanced.DoGlobalEvent(this, "on_set_state", (int)state);
                    break;
                case "btn_FriendsBtn":
                    state = States.friends;
                    SendRequest<GetFriendsRequest>();
                    ParentAdvanced.DoGlobalEvent(this, "on_set_state", (int)state);
                    break;
                case "btn_TournamentBtn":
                    state = States.tournament;
                    SendRequest<GetTournamentRequest>();
                    ParentAdvanced.DoGlobalEvent(this, "on_set_state", (int)state);
                    break;
				default:
					base.Btn (args);
					break;
			}
		}

		public override void End (params System.Object[] args)
		{
            Debug.Log("-------------------------- " + args[0].ToString());
			base.End (args);
		}

		/// <summary>
		/// This empty override means leaving the screen raises no events from here.
		/// </summary>
		public override void OnExit (params System.Object[] args)
		{
		}
	}
}
