/*
 * Holds one friend entry: online status, numeric id, username, avatar string and a loaded sprite.
 * Equality depends only on id.
 */
using System.ComponentModel;
using UnityEngine;

public class FriendModel
{
	public FriendModel()
	{
	}

	[DefaultValue(FriendOnlineStatus.Unknown)]
	public FriendOnlineStatus status
	{
		get;
		set;
	}

	[DefaultValue(-1)]
	public int id
	{
		get;
		set;
	}

	[DefaultValue("")]
	public string username
	{
		get;
		set;
	}

	[DefaultValue("")]
	public string avatar
	{
		get;
		set;
	}

	public Sprite avatar_sprite
	{
		get;
		set;
	}

	public override bool Equals(object obj)
	{
		FriendModel friendModel = obj as FriendModel;
		// An object of another type, or null, gives false. Two entries with the same id are equal
		// even if status or username differ.
		return friendModel != null && friendModel.id == this.id;
	}

	public override string ToString()
	{
		return string.Format("[FriendModel: status={0}, id={1}, username={2}, avatar={3}]", new object[]
		{
			this.status,
			this.id,
			this.username,
			this.avatar
		});
	}
}
