// Stand-in for the VK Unity plug-in by playGenesis, com.playGenesis.VkUnityPlugin (not the SDK): there
// is no VK here. Login() signs in, on the next frame, as the user of the local profile file (the file
// that VK_PROFILE names, else stubs/VkProfile.json; see README), or fails when there is none; like the
// plug-in's token, the session is kept in PlayerPrefs. Call() answers on the next frame, in VK's JSON
// shapes, the methods the game calls (users.get, friends.getAppUsers, friends.get,
// apps.getFriendsList, apps.sendRequest, groups.join, wall.post) from that file, and error 5
// (authorization failed) without a session or a file. The VkApi object carries the
// GlobalErrorHandler that the callers look up; it only logs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
    public class VKToken
    {
        public string user_id = "";
        public string access_token = "";
    }

    public class VKError
    {
        public string error_code;
        public string error_msg;
    }

    public class VKRequest
    {
        public string url;
        public Action<VKRequest> CallBackFunction;
        public string response;
        public VKError error;
    }

    [RequireComponent(typeof(GlobalErrorHandler))]
    public class VkApi : MonoBehaviour
    {
        const string SessionKey = "vk_stand_in_user_id";
        static VkApi instance;
        static int lastId;

        /// <summary>The VkApi in the scene, or a new object holding one.</summary>
        public static VkApi VkApiInstance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<VkApi>() ?? new GameObject("VkApi").AddComponent<VkApi>();
                return instance;
            }
        }

        public static VKToken CurrentToken = new VKToken();

        public event Action LoggedIn;
        public event Action LoggedOut;
        public event EventHandler<VKError> AccessDenied { add { } remove { } }

        public bool IsUserLoggedIn { get { return !string.IsNullOrEmpty(CurrentToken.access_token); } }

        void Awake()
        {
            CurrentToken = Token(PlayerPrefs.GetString(SessionKey, ""));
        }

        public void Login()
        {
            StartCoroutine(NextFrame(() =>
            {
                JsonObject me = Profile();
                SetSession(me != null && me["id"] != null ? me["id"].ToString() : "");
                if (LoggedIn != null) LoggedIn();
            }));
        }

        public void Logout()
        {
            SetSession("");
            if (LoggedOut != null) LoggedOut();
        }

        public void Call(VKRequest request)
        {
            StartCoroutine(NextFrame(() =>
            {
                JsonObject me = IsUserLoggedIn ? Profile() : null;
                if (me == null)
                    request.error = new VKError { error_code = "5", error_msg = "User authorization failed: no access_token passed." };
                else
                    Answer(request, me);
                if (request.CallBackFunction != null) request.CallBackFunction(request);
            }));
        }

        static JsonObject Profile() { return ProfileFile.Read("VK_PROFILE", "VkProfile.json"); }

        static VKToken Token(string userId)
        {
            return new VKToken { user_id = userId, access_token = userId.Length > 0 ? "stand-in-token-" + userId : "" };
        }

        static void SetSession(string userId)
        {
            CurrentToken = Token(userId);
            PlayerPrefs.SetString(SessionKey, userId);
            PlayerPrefs.Save();
        }

        /// <summary>The reply to "method?name=value&amp;...": {"response": ...}, or the error.</summary>
        static void Answer(VKRequest request, JsonObject me)
        {
            string[] parts = request.url.Split(new[] { '?' }, 2);
            var args = new Dictionary<string, string>();
            foreach (string pair in (parts.Length > 1 ? parts[1] : "").Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) args[pair.Substring(0, eq)] = pair.Substring(eq + 1);
            }
            string[] fields = args.ContainsKey("fields") ? args["fields"].Split(',') : new string[0];
            // The profile's friends; "app": true marks those who play the game.
            var friends = (me["friends"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToArray();
            Func<JsonObject, bool> plays = f => f["app"] != null && (bool)f["app"];
            JsonNode response;
            switch (parts[0])
            {
                case "users.get": response = new JsonArray(User(me, fields)); break;
                case "friends.getAppUsers": response = new JsonArray(friends.Where(plays).Select(f => f["id"].DeepClone()).ToArray()); break;
                case "friends.get": response = List(friends, fields); break;
                case "apps.getFriendsList": response = List(friends.Where(f => !plays(f)), fields); break;
                case "apps.sendRequest": response = ++lastId; break;
                case "groups.join": response = 1; break;
                case "wall.post": response = new JsonObject { ["post_id"] = ++lastId }; break;
                default:
                    request.error = new VKError { error_code = "3", error_msg = "Unknown method passed." };
                    return;
            }
            request.response = new JsonObject { ["response"] = response }.ToJsonString();
        }

        /// <summary>A user object: id, names and deactivated, with the fields asked for.</summary>
        static JsonObject User(JsonObject user, string[] fields)
        {
            var o = new JsonObject();
            foreach (var p in user)
                if (new[] { "id", "first_name", "last_name", "deactivated" }.Contains(p.Key) || fields.Contains(p.Key))
                    o[p.Key] = p.Value == null ? null : p.Value.DeepClone();
            return o;
        }

        static JsonObject List(IEnumerable<JsonObject> users, string[] fields)
        {
            var items = new JsonArray(users.Select(u => (JsonNode)User(u, fields)).ToArray());
            return new JsonObject { ["count"] = items.Count, ["items"] = items };
        }

        static IEnumerator NextFrame(Action action)
        {
            yield return null;
            action();
        }
    }

    public class GlobalErrorHandler : MonoBehaviour
    {
        public VKErrorNotification Notification = new VKErrorNotification();
    }

    public class VKErrorNotification
    {
        public void Notify(VKRequest request)
        {
            Debug.Log("VK error " + request.error.error_code + ": " + request.error.error_msg + " (" + request.url + ")");
        }
    }
}
