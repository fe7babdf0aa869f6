using System.ComponentModel;

/// <summary>
/// Reply to VK users.get.
/// </summary>
public class VKUserDataResponse
{
    public VKUserDataModel[] response { get; set; }
}

/// <summary>
/// The VK profile as the game reads and caches it. sex: 1 female, 2 male; bdate "d.MM.yyyy".
/// </summary>
public class VKUserDataModel
{
    public long id { get; set; }

    [DefaultValue("")]
    public string first_name { get; set; }

    [DefaultValue("")]
    public string last_name { get; set; }

    [DefaultValue("")]
    public string photo_200 { get; set; }

    [DefaultValue("")]
    public string interests { get; set; }

    public VKUserDataOccupationModel occupation { get; set; }

    public int sex { get; set; }

    [DefaultValue("")]
    public string bdate { get; set; }
}

public class VKUserDataOccupationModel
{
    [DefaultValue("")]
    public string name { get; set; }

    [DefaultValue("")]
    public string type { get; set; }
}

/// <summary>
/// Reply to VK friends.getAppUsers: the ids of the player's friends who also play.
/// </summary>
public class VKUsersInAppModel
{
    public int[] response { get; set; }
}

/// <summary>
/// Reply to VK friends.get and apps.getFriendsList.
/// </summary>
public class VKGetFriendsListModel
{
    public VKGetFriendsListResponseModel response { get; set; }
}

public class VKGetFriendsListResponseModel
{
    public int count { get; set; }

    public VKFriendsResponseUserModel[] items { get; set; }
}

/// <summary>
/// A VK friend; deactivated is set for a deleted or banned account.
/// </summary>
public class VKFriendsResponseUserModel
{
    public int id { get; set; }

    public string first_name { get; set; }

    public string last_name { get; set; }

    public string photo_50 { get; set; }

    public string deactivated { get; set; }

    /// <summary>
    /// The friend as the friends screen shows one: VK id, full name and picture.
    /// </summary>
    public FriendModel ToFriendModel()
    {
        return new FriendModel
        {
            id = id,
            username = first_name + " " + last_name,
            avatar = photo_50 ?? string.Empty
        };
    }
}
