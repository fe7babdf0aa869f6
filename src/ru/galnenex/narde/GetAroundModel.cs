using System.ComponentModel;

namespace ru.galnenex.narde
{
    /// <summary>
    /// Reply to a leaderboard tab (weekly, monthly, around, friends, tournament): the leaders, the
    /// rows around the player, and the player's own row.
    /// </summary>
    public class GetAroundModel
    {
        [DefaultValue("")]
        public string status { get; set; }

        public ScoreTableItem[] top { get; set; }

        public ScoreTableItem[] scores { get; set; }

        public ScoreTableItem player { get; set; }
    }
}
