// Stand-in for the OneSignal Unity SDK 2.x (not the SDK): the init builder chain takes the handlers
// and settings and keeps nothing; no push, no user id and no notification is delivered yet.
using System.Collections.Generic;

public static class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public static UnityBuilder StartInit(string appID) { return new UnityBuilder(); }

    public static void IdsAvailable(IdsAvailableCallback inIdsAvailableDelegate) { }

    public static void RegisterForPushNotifications() { }

    public class UnityBuilder
    {
        public UnityBuilder HandleNotificationReceived(NotificationReceived inNotificationReceivedDelegate) { return this; }
        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate) { return this; }
        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display) { return this; }
        public UnityBuilder Settings(Dictionary<string, bool> settings) { return this; }
        public void EndInit() { }
    }
}

public class OSNotification
{
    public enum DisplayType { Notification, InAppAlert, None }

    public DisplayType displayType;
    public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotificationAction
{
    public string actionID;
}

public class OSNotificationOpenedResult
{
    public OSNotificationAction action;
    public OSNotification notification;
}
