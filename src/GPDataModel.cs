using System.ComponentModel;

/// <summary>
/// The Google+ profile as the game reads it. birthday is "yyyy-MM-d".
/// </summary>
public class GPDataModel
{
    [DefaultValue("")]
    public string id { get; set; }

    [DefaultValue("")]
    public string displayName { get; set; }

    public GPDataModelName name { get; set; }

    public GPDataModelImage image { get; set; }

    public string occupation { get; set; }

    public GPDataModelOrganizations[] organizations { get; set; }

    [DefaultValue("")]
    public string gender { get; set; }

    [DefaultValue("")]
    public string birthday { get; set; }
}

public class GPDataModelName
{
    [DefaultValue("")]
    public string givenName { get; set; }

    [DefaultValue("")]
    public string familyName { get; set; }
}

public class GPDataModelImage
{
    [DefaultValue("")]
    public string url { get; set; }
}

/// <summary>
/// A school or workplace; primary marks the main one.
/// </summary>
public class GPDataModelOrganizations
{
    [DefaultValue("")]
    public string name { get; set; }

    [DefaultValue("")]
    public string type { get; set; }

    public bool primary { get; set; }
}
