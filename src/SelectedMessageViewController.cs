/*
 * Displays one selected mail with sender, title, text and an optional banner. For friend requests
 * it also shows an avatar and confirm, reject and block buttons. Start wires the banner and the
 * three buttons to the OnBannerClicked and OnFriendReactButtonClicked events, each passing the
 * mail held in model. Show(mail) rebuilds the view only when a different mail arrives and fetches
 * a missing banner through downl. When a hide transition finishes, HandleOnMoved clears model and
 * the texts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using com.playGenesis.VkUnityPlugin;
using ru.galnenex.narde;

public class SelectedMessageViewController : UITransitionComponent {
	public Text FromText;
	public Text TitleText;
	public Text MessageText;
	public RawImage MessageBanner;
	public GameObject Body;
	public GameObject Avatar;
	public Image AvatarImage;

	public Button ConfirmFriendBtn;
	public Button RejectFriendBtn;
	public Button BlockFriendBtn;
	public GameObject Btns;

	public event NardiController.DChanged OnBannerClicked;
	public event NardiController.DChanged OnFriendReactButtonClicked;
	public Downloader downl;
	private MailModel model;

	// Use this for initialization
	void Start() {
		MessageBanner.GetComponent<Button>().onClick.AddListener(() => {
			if (OnBannerClicked != null)
				OnBannerClicked(model);
		});

		ConfirmFriendBtn.onClick.AddListener(() => {
			if (OnFriendReactButtonClicked != null)
				OnFriendReactButtonClicked(FriendInviteAction.Confirm, model);			
		});

		RejectFriendBtn.onClick.AddListener(() => {
			if(OnFriendReactButtonClicked != null)
				OnFriendReactButtonClicked(FriendInviteAction.Cancel, model); 			
		});

		BlockFriendBtn.onClick.AddListener(() => {
			if(OnFriendReactButtonClicked != null)
				OnFriendReactButtonClicked(FriendInviteAction.Block, model);			
		});

		Hide();
	}
		
	public void Show(string fromText, string title, string message, Texture image){
		Body.SetActive(true);
		FromText.text = fromText;
		TitleText.text = title;
		MessageText.text = message;
		if (image != null) {
			MessageBanner.texture = image;
			MessageBanner.gameObject.SetActive (true);
		} else {
			MessageBanner.gameObject.SetActive (false); 
		}

	}

	public void Show(MailModel mail){
		// Showing the same mail again skips the button reset and the download, so no second
		// request is made for its banner.
		if (model == null || !model.Equals (mail)) {
			model = mail;
			Debug.LogError (model.msg_id);
			if (model.msg_id == MsgId.Friend) {
				Btns.SetActive(true);
				ConfirmFriendBtn.interactable = true;
				RejectFriendBtn.interactable = true;
				BlockFriendBtn.interactable = true;
				Avatar.SetActive (true);
				AvatarImage.sprite = model.avatar_sprite;
			} else {
				Btns.SetActive(false);
				Avatar.SetActive (false);
			}

			// The downloaded texture is cached on the mail, so a mail that already holds its
			// banner texture skips the download. Until the texture arrives, the view shows the
			// mail without a banner.
			if (model.bannerTexture == null && !string.IsNullOrEmpty (model.banner)) {
				// The mail id travels in CustomData, so the callback can check that the result
				// still belongs to the shown mail.
				downl.download (new DownloadRequest (){ 
					url = model.banner,
					CustomData = new object[]{ model.id },
					onFinished = (dr) => { 
						// Drops the result on error, on an empty texture, or when the user has
						// moved to another mail or left the view (model cleared) meanwhile.
						if (string.IsNullOrEmpty (dr.DownloadResult.error) && null != dr.DownloadResult.texture && null != model && dr.CustomData [0].Equals (model.id)) {
							model.bannerTexture = dr.DownloadResult.texture;
							MessageBanner.texture = model.bannerTexture;
							MessageBanner.gameObject.SetActive (true);
						}
					}
				});
			}
		}
		Show (model.username, model.title, model.text, model.bannerTexture);
	}

	public override void Hide (bool instant = false) {
		Btns.SetActive (false);
		base.Hide (instant);
	}

	public void HideSelectedMessage () {
		Btns.SetActive (false);
		Body.SetActive(false);
		FromText.text = string.Empty;
		TitleText.text = string.Empty;
		MessageText.text = string.Empty;
		MessageBanner.gameObject.SetActive (false);
		Avatar.SetActive(false);
		AvatarImage.sprite = StaticHelpers.DefaultAvatar;
	}

	override protected void HandleOnMoved(object o)
	{
		if (hideStart) {
			base.HandleOnMoved(o);
			// Clearing model makes the next Show(mail) rebuild even for the same mail, and makes
			// the callback drop any banner download that finishes later.
			model = null;
			Show (string.Empty, string.Empty, string.Empty, null);
			Avatar.SetActive(false);
			Body.SetActive(false);
		}
	}
}
