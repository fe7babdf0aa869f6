/*
 * Bridges the OneSignal push SDK to the game. Init configures the client, and a received or an
 * opened notification is forwarded to the static onSetData event with the payload body, its
 * additional data and isActive set to true. IdsAvailable stores the OneSignal user id in
 * PlayerPrefs under "onesignal_userid". An instance must be constructed before any notification
 * arrives, because the handlers raise onSetData without a null check.
 */
using UnityEngine;
using System.Collections.Generic;

public class OneSignalClass
{
    public static event EventHandler onSetData;

    public OneSignalClass()
    {
        // Adds a no-op handler so onSetData is never null when the static handlers invoke it. Each
        // new instance adds one more empty handler.
        onSetData += delegate(string message, Dictionary<string, object> additionalData, bool isActive)
        {
        };
    }

    public void Init()
    {
        // Call StartInit as soon as possible after app loads to setup the OneSignal client.
        // Replace 'YOUR_ONESIGNAL_APP_ID' with your OneSignal App ID.
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
            .HandleNotificationOpened(HandleNotificationOpened)
            .HandleNotificationReceived (HandleNotificationReceived)
            .InFocusDisplaying (OneSignal.OSInFocusDisplayOption.None)
            .Settings(new Dictionary<string, bool>() { { "kOSSettingsAutoPrompt", false } })
            .EndInit();

        OneSignal.IdsAvailable(IdsAvailable);

        OneSignal.RegisterForPushNotifications();
    }

    static void HandleNotificationReceived(OSNotification notification)
    {
        Debug.Log("Invate from " + notification.payload.body + " " + true);
        Debug.Log("Display Type: " + notification.displayType);
        // The received and opened paths both pass true for isActive, so subscribers treat either
        // case the same way.
        onSetData(notification.payload.body, notification.payload.additionalData, true);
    }

    void IdsAvailable(string userID, string pushToken)
    {
        Debug.Log("UserID:" + userID);
        Debug.Log("pushToken:" + pushToken);
        PlayerPrefs.SetString("onesignal_userid", userID);
        // PlayerPrefs.Save writes the id to disk now, rather than waiting for the application to
        // quit.
        PlayerPrefs.Save();
    }

    static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        var notification = result.notification;

        Debug.Log("Invate from " + notification.payload.body + " " + true);
        Debug.Log("Display Type: " + notification.displayType);
        Debug.Log ("Action: " + result.action.actionID);

        onSetData(notification.payload.body, notification.payload.additionalData, true);

    }

    /// <summary>
    /// This is the signature shared by onSetData and every subscriber: body text, additional data
    /// and the active flag.
    /// </summary>
    public delegate void EventHandler(string message, Dictionary<string, object> additionalData, bool isActive);
}
