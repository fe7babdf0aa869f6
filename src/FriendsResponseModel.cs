/// <summary>
/// Groups friends into online, offline and ignored arrays, each starting empty rather than null.
/// </summary>
public class FriendsResponseModel
{
	public FriendsResponseModel()
	{
		this.friends_online = new FriendModel[0];
		this.friends_offline = new FriendModel[0];
		this.ignore = new FriendModel[0];
	}

	public FriendModel[] friends_online
	{
		get;
		set;
	}

	public FriendModel[] friends_offline
	{
		get;
		set;
	}

	public FriendModel[] ignore
	{
		get;
		set;
	}
}
