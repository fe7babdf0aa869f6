using System.ComponentModel;

namespace ru.galnenex.narde
{
    /// <summary>
    /// Reply to init: the player's profile on the server.
    /// </summary>
    public class InitResponse
    {
        [DefaultValue("")]
        public string status { get; set; }

        [DefaultValue("")]
        public string username { get; set; }

        [DefaultValue("")]
        public string avatar { get; set; }

        public int balance { get; set; }

        public int exp { get; set; }

        /// <summary>
        /// Unread mail.
        /// </summary>
        public int new_mail { get; set; }

        public bool ad_enable { get; set; }
    }
}
