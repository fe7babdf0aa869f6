/*
 * Describes one mail message: sender name and avatar, text, title, banner, an action with its data
 * string, and a self flag. All of these are marked with JsonProperty, while bannerTexture and
 * avatar_sprite carry no attribute and hold Unity assets.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using UnityEngine;

public class MailModel
{
	public MailModel()
	{
	}

	/// <summary>
	/// DefaultValue is metadata only, so a new instance still has id 0 and null strings until they
	/// are assigned.
	/// </summary>
	[DefaultValue(-1)]
	[JsonProperty]
	public int id
	{
		get;
		set;
	}

	[JsonProperty]
	[DefaultValue(MsgId.Unknown)]
	public MsgId msg_id
	{
		get;
		set;
	}

	[DefaultValue("")]
	[JsonProperty]
	public string username
	{
		get;
		set;
	}

	[DefaultValue("")]
	[JsonProperty]
	public string avatar
	{
		get;
		set;
	}

	[DefaultValue("")]
	[JsonProperty]
	public string text
	{
		get;
		set;
	}

	[DefaultValue("")]
	[JsonProperty]
	public string title
	{
		get;
		set;
	}

	[DefaultValue("")]
	[JsonProperty]
	public string banner
	{
		get;
		set;
	}

	[JsonProperty]
	[DefaultValue(MailActions.Unknown)]
	public MailActions action
	{
		get;
		set;
	}

	[DefaultValue("")]
	[JsonProperty]
	public string action_data
	{
		get;
		set;
	}

	[JsonProperty]
	[DefaultValue(false)]
	public bool self
	{
		get;
		set;
	}

	public Texture bannerTexture
	{
		get;
		set;
	}

	public Sprite avatar_sprite
	{
		get;
		set;
	}
}
