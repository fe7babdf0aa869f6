using System.ComponentModel;

/// <summary>
/// The Game Center player: id and name only.
/// </summary>
public class GCDataModel
{
    [DefaultValue("")]
    public string id { get; set; }

    [DefaultValue("")]
    public string name { get; set; }
}
