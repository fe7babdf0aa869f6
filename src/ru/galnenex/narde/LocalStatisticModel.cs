using System.ComponentModel;

namespace ru.galnenex.narde
{
    /// <summary>
    /// Reply to get_statistic: the offline statistics kept on the server.
    /// </summary>
    public class LocalStatisticModel
    {
        public LocalStatisticValues values { get; set; }
    }

    /// <summary>
    /// -1, the value of a field the server does not send, keeps the local value.
    /// </summary>
    public class LocalStatisticValues
    {
        [DefaultValue(-1)]
        public int game { get; set; }

        [DefaultValue(-1)]
        public int win { get; set; }

        [DefaultValue(-1)]
        public int mars { get; set; }

        [DefaultValue(-1)]
        public int lose_mars { get; set; }

        [DefaultValue(-1)]
        public int win_streak { get; set; }
    }
}
