using System.ComponentModel;

namespace ru.galnenex.narde
{
    /// <summary>
    /// Reply to invite: how many of the sent social ids became new friends.
    /// </summary>
    public class ImportFriendsResponse
    {
        [DefaultValue("")]
        public string status { get; set; }

        public int count { get; set; }
    }
}
