using System.ComponentModel;

namespace ru.galnenex.narde
{
    /// <summary>
    /// The part every server reply has: the command it answers and "OK" or "ERR".
    /// </summary>
    public class CmdModel
    {
        [DefaultValue("")]
        public string cmd { get; set; }

        [DefaultValue("")]
        public string status { get; set; }
    }
}
