using System.ComponentModel;

/// <summary>
/// The Facebook profile (/me) as the game reads and caches it.
/// </summary>
public class FBDataModel
{
    [DefaultValue("")]
    public string id { get; set; }

    [DefaultValue("")]
    public string first_name { get; set; }

    [DefaultValue("")]
    public string last_name { get; set; }

    [DefaultValue("")]
    public string email { get; set; }

    [DefaultValue("")]
    public string gender { get; set; }

    public FBDataModelPicture picture { get; set; }

    public FBDataModelFriends friends { get; set; }
}

public class FBDataModelPicture
{
    public FBDataModelPictureData data { get; set; }
}

public class FBDataModelPictureData
{
    [DefaultValue("")]
    public string url { get; set; }
}

/// <summary>
/// The player's friends who also play.
/// </summary>
public class FBDataModelFriends
{
    public FBDataModelFriend[] data { get; set; }
}

public class FBDataModelFriend
{
    [DefaultValue("")]
    public string id { get; set; }
}
