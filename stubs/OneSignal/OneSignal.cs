// Stand-in for the OneSignal Unity SDK 2.x (not the SDK, and no OneSignal service behind it). The
// device's user id is made from the device id. After EndInit, while ServerUrl is set (the example
// sets it to the stand-in server's), a hidden object ("OneSignalMono") fetches once a second the
// pushes that the stand-in server queued for this user id (GET ServerUrl + id: a JSON array of
// {"body": text, "data": {key: text}}, see stubs/Server/NardiInvite.cs) and hands each to the
// HandleNotificationReceived handler in the frame, as the SDK does for a push that arrives while the
// app is in focus. No push token; the opened handler is never called (nothing is shown to tap).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public static class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    /// <summary>Where this device's pushes are fetched (the user id is appended); null: nothing is delivered.</summary>
    public static string ServerUrl;

    private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
    private static readonly ConcurrentQueue<OSNotification> inbox = new ConcurrentQueue<OSNotification>();
    private static readonly Stopwatch clock = Stopwatch.StartNew();
    private static NotificationReceived received;
    private static OSInFocusDisplayOption display;
    private static OneSignalMono mono;
    private static volatile bool fetching;
    private static long lastFetch = -1000;

    public static UnityBuilder StartInit(string appID) { return new UnityBuilder(); }

    public static void IdsAvailable(IdsAvailableCallback inIdsAvailableDelegate)
    {
        inIdsAvailableDelegate(UserId, null);
    }

    public static void RegisterForPushNotifications() { }

    /// <summary>A GUID made from the device id, so a device keeps its user id.</summary>
    private static string UserId
    {
        get { return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(UnityEngine.SystemInfo.deviceUniqueIdentifier))).ToString(); }
    }

    public class UnityBuilder
    {
        private NotificationReceived onReceived;
        private OSInFocusDisplayOption inFocus = OSInFocusDisplayOption.InAppAlert;

        public UnityBuilder HandleNotificationReceived(NotificationReceived inNotificationReceivedDelegate) { onReceived = inNotificationReceivedDelegate; return this; }
        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate) { return this; }
        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display) { inFocus = display; return this; }
        public UnityBuilder Settings(Dictionary<string, bool> settings) { return this; }

        public void EndInit()
        {
            received = onReceived;
            display = inFocus;
            if (mono == null)
                mono = new UnityEngine.GameObject("OneSignalMono").AddComponent<OneSignalMono>();
        }
    }

    /// <summary>Each frame: a fetch a second, and the pushes fetched so far to the handler.</summary>
    internal static void Service()
    {
        if (ServerUrl != null && !fetching && clock.ElapsedMilliseconds - lastFetch >= 1000)
        {
            lastFetch = clock.ElapsedMilliseconds;
            fetching = true;
            string url = ServerUrl + Uri.EscapeDataString(UserId);
            Task.Run(() => Fetch(url));
        }
        OSNotification n;
        while (inbox.TryDequeue(out n))
            if (received != null)
                received(n);
    }

    private static async Task Fetch(string url)
    {
        try
        {
            using (JsonDocument pushes = JsonDocument.Parse(await http.GetStringAsync(url)))
                foreach (JsonElement push in pushes.RootElement.EnumerateArray())
                {
                    var data = new Dictionary<string, object>();
                    foreach (JsonProperty p in push.GetProperty("data").EnumerateObject())
                        data[p.Name] = p.Value.GetString();
                    inbox.Enqueue(new OSNotification
                    {
                        displayType = (OSNotification.DisplayType)Enum.Parse(typeof(OSNotification.DisplayType), display.ToString()),
                        payload = new OSNotificationPayload { body = push.GetProperty("body").GetString(), additionalData = data }
                    });
                }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("OneSignal: " + e.Message);
        }
        finally
        {
            fetching = false;
        }
    }
}

/// <summary>On the hidden "OneSignalMono" object: delivers the fetched pushes, once a frame.</summary>
internal sealed class OneSignalMono : UnityEngine.MonoBehaviour
{
    void Update() { OneSignal.Service(); }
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
