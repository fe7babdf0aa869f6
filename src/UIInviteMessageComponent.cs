/*
 * Shows an invitation popup that is driven by push notifications. _Start creates and initializes a
 * OneSignalClass and subscribes to its static onSetData event, and OnDestroy unsubscribes. A
 * notification whose additional data has an "md" key stores its mode and data. If isActive is
 * true, the popup text is set and the popup is shown; otherwise the invite is accepted at once.
 * Accept forwards the saved data as "ons_game_invite_accepted_not_loaded", and cancel sends
 * "end_invite_hide". The inviteActive flag gates both Show and Hide.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIInviteMessageComponent : UIComponent
{
    public Text InviteText;
    public Text AcceptBtnText;
    public Text CancelBtnText;

    public CanvasGroup ParentCanvas;
    public RawImage avatar;

    public com.playGenesis.VkUnityPlugin.Downloader downl;

    OneSignalClass osc;

    string mode = string.Empty;
    Dictionary<string, object> saveAdditionalData;
    bool inviteActive;

    /// <summary>
    /// param[0] must be a string tag and param[1] a OneSignalController or null. Only a download
    /// with no error and a tag starting with "notification_avatar" sets the image.
    /// </summary>
    System.Action<WWW, object[]> OnDownloadFinished = (WWW www, object[] param) =>
    {
        if (string.IsNullOrEmpty(www.error))
        {
            if (((string) param [0]).StartsWith("notification_avatar"))
            {
                Debug.Log("Entered Here Notification AVATAR");
                Debug.Log(((string) param [0]));
                Debug.Log(www.bytesDownloaded);
                
                if (param [1] != null)
                {
                    ((OneSignalController) param[1]).SetImage(www.texture);
                }
            }
        }
    }; 

    protected override void InitText()
    {
        AcceptBtnText.text = TextManager.GetString("ACCEPT");
        CancelBtnText.text = TextManager.GetString("CANCEL");
    }

    public override void _Start()
    {
        InitOneSignal();
        base._Start();
        // The popup is on screen only while an invitation waits.
        if (!inviteActive)
            base.Hide();
    }
        
    void InitOneSignal()
    {
        osc = new OneSignalClass();
        osc.Init();

        // The event is static, so this handler must be removed in OnDestroy. Otherwise the
        // destroyed component would keep receiving notifications.
        OneSignalClass.onSetData += HandleonSetData;
    }

    void OnDestroy()
    {
        OneSignalClass.onSetData -= HandleonSetData;
    }

    void HandleonSetData(string message, Dictionary<string, object> additionalData, bool isActive)
    {
        Debug.Log("[" + System.DateTime.Now.TimeOfDay + "]    *** *** *** " + message);
        // additionalData must be non-null, because both the loop and ContainsKey dereference it.
        foreach (KeyValuePair<string,object> item in additionalData)
        {
            Debug.Log(item.Key + " " + item.Value);
        }
            
        // Only notifications carrying "md" are treated as invites; all others are only logged.
        if (additionalData.ContainsKey("md"))
        {
            // The "md" value must be a string, or the cast throws.
            mode = (string)additionalData["md"];
            InviteMode(additionalData, isActive);
        } 
    }
        
    void InviteMode(Dictionary<string, object> additionalData, bool isActive)
    {
        // The data is kept so that the accept button can later forward the same data.
        saveAdditionalData = additionalData;
        inviteActive = true;

        Debug.LogError("isActive: " + isActive);
        if (isActive)
        {
            // "p" is required for both modes and is split on ':'. The invite text uses the fourth
            // field, so "p" needs at least four parts: "a:b:c:Name" yields "Name".
            var t = additionalData["p"].ToString().Split(':');
            // Any other mode leaves the previous text in place but still shows the popup.
            switch (mode)
            {
            case "invite":
                InviteText.text = string.Format(
                    TextManager.GetString("{0} challenged you to play Narde! Are you ready?"),
                    t[3]);
                break;
            case "trn":
                InviteText.text = string.Format(
                    TextManager.GetString("{0} challenged you to play Narde! Are you ready?"),
                    "TOURNAMENT");
                break;
            }
                
            // Show goes ahead only because inviteActive was set to true above.
            Show();

        }
        else
        {
            // When the notification is not active, the invite is accepted without a popup and the
            // flag is cleared.
            AcceptGameInvite(additionalData);
            inviteActive = false;
        }
    }

    public void SetImage(Texture image)
    {
        if (avatar != null)
        {
            avatar.enabled = true;
            avatar.texture = image;
        }
    }

    public override void OnBtnClick(string nameBtn)
    {
        switch (nameBtn)
        {
            case "accept" :
                {
                    Debug.Log("ACCEPT");
                    AcceptGameInvite(saveAdditionalData);
                }
                break;
            case "cancel" :
                {
                    Debug.Log("CANCEL");
                    SendActiveLogic("end_invite_hide", null);
                }
                break;
        }
        // Hide runs before inviteActive is cleared, because Hide does nothing once the flag is
        // false.
        Hide();
        inviteActive = false;
    }

    public override void Show()
    {
        if (inviteActive)
        {
            // Input to ParentCanvas is blocked while the popup is up; Hide restores it.
            ParentCanvas.interactable = false;
            SendActiveLogic("end_invite_show", null);
            base.Show();
        }
    }

    public override void Hide()
    {
        if (inviteActive)
        {
            ParentCanvas.interactable = true;
            base.Hide();
        }
    }

    protected override void HandleOnGlobalEvent(object sender, ru.galnenex.logic.LogicEventArgs args)
    {
        switch (args.EventName)
        {
            // Global show and hide requests still take effect only while an invite is pending.
            case "on_invite_show" :
                Show();
                break;
            case "on_invite_hide" :
                Hide();
                break;
        }
    }

    private void AcceptGameInvite(Dictionary<string, object> additionalData)
    {
        SendActiveLogic("ons_game_invite_accepted_not_loaded", additionalData);
    }
}
