/*
 * Shows one row of a friends list, with the friend's name, avatar and online status, and sends
 * invite or remove requests. InitFriend refreshes the row only when the model or its displayed
 * fields change. When the model has no cached sprite, it downloads the avatar and stores the
 * sprite on the model for reuse. Show keeps the button's current interactable state unless a new
 * state is passed in.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendViewItem : UIComponent {

	public Text Name;
	public Image Avatar;
	public Image StatusImage;
	public Text StatusText;
	public Text BtnText;

	public Sprite OnlineSprite;
	public Sprite InGameSprite;

	public com.playGenesis.VkUnityPlugin.Downloader downl;
	public FriendModel Model { get; private set; }
	public Button Button;

	public override void _Start ()
	{
		base._Start ();
		Show ();
	}

	public override void OnBtnClick(string name)
	{
		// The button is disabled on every click, even for unknown names; only Show(true) turns it
		// back on.
		Button.interactable = false;
		switch (name)
		{
			case "invite":
				SendActiveLogic("end_invite_friend", new object[] { this });
				break;
			case "remove":
				SendActiveLogic("end_remove_friend", new object[] { this });
				break;
		}
	}

	public void InitFriend(FriendModel model)
	{
		// Re-init with an equal model (same id) of the same status and name is skipped, keeping the
		// current sprite.
		if (!model.Equals(Model) || model.status != Model.status || model.username != Model.username)
		{
			Name.text = model.username;
			if (model.avatar_sprite != null)
			{
				Avatar.sprite = model.avatar_sprite;
			}
			else if (!string.IsNullOrEmpty(model.avatar))
			{
				downl.download(new com.playGenesis.VkUnityPlugin.DownloadRequest () {
					url = model.avatar, CustomData = new object[] { model }, onFinished = (dr) => {
						// The image is applied only if the row still shows the same friend when
						// the download finishes; a row that was re-initialized in the meantime
						// ignores the older image.
						if (string.IsNullOrEmpty (dr.DownloadResult.error) && null != dr.DownloadResult.texture 
							&& Model.Equals(dr.CustomData[0] as FriendModel))
						{
							// The sprite covers the whole texture and has a centered pivot.
							model.avatar_sprite = Sprite.Create (dr.DownloadResult.texture, new Rect (0, 0, dr.DownloadResult.texture.width, dr.DownloadResult.texture.height), new Vector2 (0.5f, 0.5f));
							Avatar.sprite = model.avatar_sprite;
						}
					}
				});
			}
			// Rows without status widgets skip this block; the Unknown status hides the icon and
			// clears the text.
			if (StatusImage != null)
			{
				switch (model.status)
				{
					case FriendOnlineStatus.Ingame:
						StatusImage.enabled = true;
						StatusImage.sprite = InGameSprite;
						StatusText.text = TextManager.GetString("In Game");
						StatusText.color = new Color32(255,246, 0, 255);
						break;
					case FriendOnlineStatus.Lobby:
						StatusImage.enabled = true;
						StatusImage.sprite = OnlineSprite;
						StatusText.text = TextManager.GetString("Online");
						StatusText.color = new Color32(0, 219, 0, 255);
						break;
					case FriendOnlineStatus.Unknown:
						StatusImage.enabled = false;
						StatusText.text = string.Empty;
						break;
				}
			}
			if (BtnText != null)
			{
				BtnText.text = TextManager.GetString("INVITE");
			}
			// Set last, so the comparison at the top of the method ran against the previous model.
			Model = model;
			// Renames the GameObject to "item_" plus the username.
			name = "item_" + model.username;
		}
	}
	
	public void Show(bool initBtn)
	{
		Button.interactable = initBtn;
		base.Show ();
	}

	public override void Show ()
	{
		// Passes the current flag back in, so a plain Show leaves the button's state unchanged.
		Show (Button.interactable);
	}

	void OnDestroy()
	{
		Model = null;
	}
}
