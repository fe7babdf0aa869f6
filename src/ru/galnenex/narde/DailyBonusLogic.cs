/*
 * The daily bonus screen starts by resetting its flag and requesting the bonus info. The info
 * reply raises the bonus view on the first OK reply of each entry. A Collect press sends get_bonus
 * as a global request, and its reply opens a message in either case. OK on that message re-enters
 * Btn as the lobby button, and OnExit tears down whatever was shown.
 */
namespace ru.galnenex.narde
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// The daily bonus screen ("dailybonus"): asks the server where the seven-day track stands
    /// (get_bonus_info) and shows it; Collect takes the day's bonus (get_bonus), and the message
    /// tells what came of it; its OK goes back to the lobby.
    /// </summary>
    public class DailyBonusLogic : MenuLogicBase
    {
        /// <summary>
        /// True once the bonus view has been raised for this entry; it stops later info replies
        /// from raising it again and tells OnExit whether there is a view to hide.
        /// </summary>
        private bool shown;

        public override void OnEnter(params object[] args)
        {
            shown = false;
            GetBonusInfo();
        }

        protected override void ExecuteBonusInfo(string data)
        {
            base.ExecuteBonusInfo(data);
            // Populate turns a missing status into "", so a reply without status simply fails the
            // OK test below.
            BonusInfo d = JsonConvert.DeserializeObject<BonusInfo>(data,
                new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate });
            if (d != null && d.status == "OK" && !shown)
            {
                shown = true;
                ParentAdvanced.DoGlobalEvent(this, "on_show_dailybonus", d.daily_bonus_level);
            }
        }

        protected override void ExecuteBonus(string data)
        {
            base.ExecuteBonus(data);
            DailyBonusCollected d = JsonConvert.DeserializeObject<DailyBonusCollected>(data,
                new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate });
            if (d != null && d.status == "OK")
            {
                ParentAdvanced.DoGlobalEvent(this, "on_db_message_show", TextManager.GetString("DAILY BONUS"),
                    TextManager.GetString("Your balance") + ": " + d.balance);
            }
            else
            {
                // Any other outcome takes this branch: a null result, ERR or an empty status.
                ParentAdvanced.DoGlobalEvent(this, "on_db_message_show", TextManager.GetString("DAILY BONUS"),
                    TextManager.GetString("Come back tomorrow for the next bonus"));
            }
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_collectBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_init", new Dictionary<string, object>()
                    {
                        {"cmd", "get_bonus"},
                        {"uid", AfApi.UUID}
                    }, "POST");
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }

        public override void End(params object[] args)
        {
            switch ((string)args[0])
            {
                case "end_click_ok":
                    // Going through Btn plays the button sound and falls to the base's lobby case,
                    // which returns to "init".
                    Btn("btn_MainLobbyBtn");
                    break;
            }
        }

        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_db_message_hide");
            if (shown)
                ParentAdvanced.DoGlobalEvent(this, "on_hide_dailybonus");
        }
    }
}
