/*
 * Fills one mail preview row from a MailModel: the title and sender for every mail, plus a remove
 * button and an avatar fetched asynchronously through the Downloader for friend invitations.
 */
using ru.galnenex.narde;
using UnityEngine;
using UnityEngine.UI;
using com.playGenesis.VkUnityPlugin;
public class MailItemScript : UIComponent
{
    public Text TitleText;
    public Text FromText;
    public MessagesPreviewController parent;
    public GameObject Avatar;
    public Image AvatarImage;
    public Downloader downl;
    public Button RemoveBtn;

    public MailModel Model;
    public event NardiController.DChanged OnRemoved;

    public void InitItem(MailModel mail)
    {
        TitleText.text = mail.title;
        FromText.text = mail.username;
        switch (mail.msg_id)
        {
            case MsgId.Friend:
                Avatar.SetActive(true);
                RemoveBtn.gameObject.SetActive(true);
                // The handler reads Model at click time, so it sees the mail assigned at the end
                // of InitItem; it raises OnRemoved with a cancel action and that mail.
                RemoveBtn.onClick.AddListener(() =>
                {
                    if(OnRemoved != null)
                        OnRemoved(FriendInviteAction.Cancel, Model);
                });

                if (!string.IsNullOrEmpty(mail.avatar))
                    downl.download(new DownloadRequest
                    {
                        url = mail.avatar,
                        onFinished = (dr) =>
                        {
                            // Only a download with empty error text and a texture becomes a
                            // sprite, pivoted at its centre and stored on the model as well as
                            // shown; a failed download leaves the avatar image as it was.
                            if (string.IsNullOrEmpty(dr.DownloadResult.error) && null != dr.DownloadResult.texture)
                            {
                                Model.avatar_sprite = Sprite.Create(dr.DownloadResult.texture,
                                    new Rect(0, 0, dr.DownloadResult.texture.width, dr.DownloadResult.texture.height),
                                    new Vector2(0.5f, 0.5f));
                                AvatarImage.sprite = Model.avatar_sprite;
                            }
                        }
                    });
                break;
            default:
                Avatar.SetActive(false);
                RemoveBtn.gameObject.SetActive(false);
                break;
        }
        Model = mail;
    }
}
