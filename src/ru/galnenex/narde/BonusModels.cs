using System.ComponentModel;

namespace ru.galnenex.narde
{
    /// <summary>
    /// Reply to get_bonus_info: whether today's bonus can be taken, and the progress through the
    /// days. bonus_timer is the seconds until the next bonus.
    /// </summary>
    public class BonusInfo
    {
        [DefaultValue("")]
        public string status { get; set; }

        public bool daily_bonus { get; set; }

        public int daily_reward { get; set; }

        public int daily_bonus_level { get; set; }

        public int bonus_timer { get; set; }
    }

    /// <summary>
    /// Reply to get_bonus: the balance with the bonus added, and the next day's bonus.
    /// </summary>
    public class DailyBonusCollected
    {
        [DefaultValue("")]
        public string status { get; set; }

        public int balance { get; set; }

        public int daily_bonus_level { get; set; }

        public int daily_next_reward { get; set; }

        public int bonus_timer { get; set; }
    }
}
