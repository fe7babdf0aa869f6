using System.ComponentModel;

namespace ru.galnenex.narde
{
    /// <summary>
    /// Reply to get_history: the player's last online games.
    /// </summary>
    public class HistoryResponse
    {
        [DefaultValue("")]
        public string cmd { get; set; }

        [DefaultValue("")]
        public string status { get; set; }

        public HistoryModel[] history { get; set; }
    }
}
