/*
 * Receives push-notification data through OneSignalClass's static onSetData event and routes
 * invite notifications to the game's logic. _Start creates and initializes the client and
 * subscribes, and OnDestroy unsubscribes. An invite arriving with isActive true is forwarded as
 * "end_game_invite_custom"; otherwise it is accepted at once. Either way its data is kept, so a
 * later "accept" click can forward it as accepted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.playGenesis.VkUnityPlugin;

public class OneSignalController : AssignerBase
{
    public Canvas mainCanvas;
    public Text usernameText;
    public Text settingsText;
    public RawImage avatar;
    public Downloader downl;

    private OneSignalClass osc;
    private Dictionary<string, object> saveAdditionalData;

    public override void _Start()
    {
        Hide();
        InitOneSignal();
    }

    private void InitOneSignal()
    {
        osc = new OneSignalClass();
        osc.Init();

        // The subscription is on a static event, so it is removed again when this instance is
        // destroyed.
        OneSignalClass.onSetData += HandleonSetData;
    }

    private void OnDestroy()
    {
        OneSignalClass.onSetData -= HandleonSetData;
    }

    private void HandleonSetData(string message, Dictionary<string, object> additionalData, bool isActive)
    {
        Debug.Log("*** *** *** " + message);
        foreach (KeyValuePair<string, object> entry in additionalData)
        {
            Debug.Log(entry.Key + " " + entry.Value);
        }

        // Only an "md" value of "invite" is acted on; that value must be a string or the cast
        // throws.
        if (additionalData.ContainsKey("md"))
        {
            switch ((string)additionalData["md"])
            {
                case "invite":
                    InviteMode(additionalData, isActive);
                    break;
            }
        }
    }

    private void InviteMode(Dictionary<string, object> additionalData, bool isActive)
    {
        saveAdditionalData = additionalData;

        string url = "notification_avatar";

        Debug.LogError("isActive: " + isActive);
        if(isActive)
        {
            SendActiveLogic("end_game_invite_custom", additionalData);
        }
        else
        {
            AcceptGameInvite(additionalData);
        }
    }

    /// <summary>
    /// A field initializer cannot reference this, so the controller to update arrives in param[1]
    /// beside the tag in param[0]. The texture is applied only when the download has no error and
    /// the tag starts with notification_avatar.
    /// </summary>
    private System.Action<WWW, object[]> OnDownloadFinished = (WWW www, object[] param) =>
    {
        if (string.IsNullOrEmpty(www.error))
        {
            if ((param[0] as string).StartsWith(@"notification_avatar"))
            {
                Debug.Log("Entered Here Notification AVATAR");
                Debug.Log(param[0] as string);
                Debug.Log(www.bytesDownloaded);
                if(param[1] != null)
                    (param[1] as OneSignalController).SetImage(www.texture);
            }
        }
    };

    public void SetImage(Texture image)
    {
        if(avatar != null)
        {
            avatar.enabled = true;
            avatar.texture = image;
        }
    }

    private void Show()
    {
    }

    private void Hide()
    {
    }

    /// <summary>
    /// Names other than "accept" and "cancel" are ignored; accept reuses the data stored by the
    /// most recent invite.
    /// </summary>
    public void OnClickButton(string nameBtn)
    {
        switch(nameBtn)
        {
            case "accept":
                Debug.Log("ACCEPT");
                Hide();
                AcceptGameInvite(saveAdditionalData);
                break;
            case "cancel":
                Debug.Log("CANCEL");
                Hide();
                break;
        }
    }

    private void AcceptGameInvite(Dictionary<string, object> additionalData)
    {
        SendActiveLogic("ons_game_invite_accepted_not_loaded", additionalData);
    }

    /// <summary>
    /// Requires mainCanvas to be assigned.
    /// </summary>
    public void HideCanvas()
    {
        mainCanvas.enabled = false;
    }
}
