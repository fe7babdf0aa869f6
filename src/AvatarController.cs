/*
 * Loads player avatars on request and shows them. A global event carries a URL, and each download
 * is tagged as mine or the opponent's. The shared callback turns the texture into a sprite in
 * StaticHelpers and sets a static flag. Update polls these flags: it shows my sprite on MyAvatar
 * and sends the opponent's as an on_set_avatar event.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using com.playGenesis.VkUnityPlugin;

public class AvatarController : AssignerBase, IAssigner
{
    /// <summary>
    /// Static, so shared by all instances. The download callback sets it, and the first Update that
    /// sees it clears it.
    /// </summary>
    private static bool myDone = false;
    private static bool oppDone = false;

    public Sprite DefaultAvatar;

    public Image MyAvatar;

    public Downloader downl;

    public override void _Start()
    {
        if (null == downl)
        {
            downl = GameObject.Find("SocialAuth").GetComponent<Downloader>();
        }

        // Until a download finishes, all three avatars are the default sprite.
        StaticHelpers.OppAvatar = DefaultAvatar;

        StaticHelpers.DefaultAvatar = DefaultAvatar;

        StaticHelpers.MyAvatar = DefaultAvatar;

        base._Start();
    }

    private void Update()
    {
        if (myDone)
        {
            myDone = false;
            MyAvatar.sprite = StaticHelpers.MyAvatar;
        }
        if (oppDone)
        {
            oppDone = false;
            DoGlobalEvent(this, new ru.galnenex.logic.LogicEventArgs("on_set_avatar", new object[] { StaticHelpers.OppAvatar }));
        }
    }

    protected override void HandleOnGlobalEvent(object sender, ru.galnenex.logic.LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_download_opp_avatar":
                DownloadAvatar(args.Args[0]);
                break;
            case "on_download_my_avatar":
                DownloadMyAvatar(args.Args[0]);
                break;
            default:
                break;
        }
    }

    private Action<DownloadRequest> OnDownloadFinished = (DownloadRequest dr) =>
    {
        // Drops results that have an error, a tag other than avatar, or no texture. The sprite
        // covers the whole texture with a centred pivot, and only my avatar is also saved to file
        // as myava.
        if (string.IsNullOrEmpty(dr.DownloadResult.error) && dr.CustomData[0].Equals("avatar") && null != dr.DownloadResult.texture)
        {
            if (dr.CustomData[1].Equals("my"))
            {
                StaticHelpers.MyAvatar = Sprite.Create(dr.DownloadResult.texture, new Rect(0, 0, dr.DownloadResult.texture.width, dr.DownloadResult.texture.height), new Vector2(.5f, .5f));
                StaticHelpers.SaveTextureToFile(dr.DownloadResult.texture, "myava");
                myDone = true;
            }
            else if (dr.CustomData[1].Equals("opp"))
            {
                StaticHelpers.OppAvatar = Sprite.Create(dr.DownloadResult.texture, new Rect(0, 0, dr.DownloadResult.texture.width, dr.DownloadResult.texture.height), new Vector2(.5f, .5f));
                oppDone = true;
            }
        }
    };

    private void DownloadAvatar(params object[] args)
    {
        // A non-string or empty URL starts no download.
        string url = args[0] as string;
        if (!string.IsNullOrEmpty(url))
        {
            downl.download(new DownloadRequest
            {
                url = url,
                CustomData = new object[] { "avatar", "opp" },
                onFinished = OnDownloadFinished
            });
        }
    }

    private void DownloadMyAvatar(params object[] args)
    {
        string url = args[0] as string;
        if (!string.IsNullOrEmpty(url))
        {
            downl.download(new DownloadRequest
            {
                url = url,
                CustomData = new object[] { "avatar", "my" },
                onFinished = OnDownloadFinished
            });
        }
    }
}
