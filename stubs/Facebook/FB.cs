// Stand-in for the Facebook SDK for Unity, Facebook.Unity (not the SDK): there is no Facebook here. It
// initializes at once. LogInWithReadPermissions logs in as the user of the local profile file (the
// file that FB_PROFILE names, else stubs/FacebookProfile.json; see README: a Graph API user object,
// friends as {"data":[{"id":..}]}), or is cancelled when there is none; like the SDK's token, the
// login is kept in PlayerPrefs. Graph API calls on /me answer the fields asked for from that file
// (friends, as Graph does, with an empty data when the file has none); app requests and app
// invites answer done. As the SDK's, after its dialog or request, the callbacks come on the next
// frame, never inside the call (Init's at once); without a login, or without the file, each call
// answers with an error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IAppInviteResult : IResult { }

    public static class FB
    {
        const string SessionKey = "fb_stand_in_user_id";
        static int lastId;
        static FacebookMono mono;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return PlayerPrefs.GetString(SessionKey, "").Length > 0; } }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Later(() =>
            {
                JsonObject me = Profile();
                string id = me != null && me["id"] != null ? me["id"].ToString() : "";
                PlayerPrefs.SetString(SessionKey, id);
                PlayerPrefs.Save();
                if (callback != null)
                    callback(id.Length > 0 ? new Result(null, "{\"user_id\":\"" + id + "\",\"access_token\":\"stand-in-token\"}") : new Result(null, "{\"cancelled\":true}"));
            });
        }

        public static void LogOut()
        {
            PlayerPrefs.DeleteKey(SessionKey);
            PlayerPrefs.Save();
        }

        /// <summary>"/me?fields=a,b.type(large),c.limit(100).fields(id)": the profile's a, b and c;
        /// friends, when the profile has none, {"data":[]}.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            if (callback != null)
                Later(() => callback(Graph(query)));
        }

        static Result Graph(string query)
        {
            JsonObject me = IsLoggedIn ? Profile() : null;
            string[] parts = query.Split(new[] { '?' }, 2);
            Result result;
            if (me == null)
                result = Failed("An active access token must be used to query information about the current user.");
            else if (parts[0].TrimEnd('/') != "/me")
                result = Failed("Unknown path components: " + parts[0]);
            else
            {
                string fields = parts.Length > 1 && parts[1].StartsWith("fields=") ? parts[1].Substring(7) : "id,name";
                var answer = new JsonObject();
                foreach (string field in fields.Split(',').Select(f => f.Split('.', '(')[0]).Distinct())
                    if (me[field] != null) answer[field] = me[field].DeepClone();
                    else if (field == "friends") answer[field] = new JsonObject { ["data"] = new JsonArray() };
                result = new Result(null, answer.ToJsonString());
            }
            return result;
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            if (callback != null)
                Later(() => callback(IsLoggedIn ? new Result(null, "{\"request\":\"" + ++lastId + "\",\"to\":[]}") : Failed("Not logged in")));
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                if (callback != null)
                    Later(() => callback(IsLoggedIn ? new Result(null, "{\"didComplete\":true}") : Failed("Not logged in")));
            }
        }

        static JsonObject Profile() { return ProfileFile.Read("FB_PROFILE", "FacebookProfile.json"); }

        /// <summary>Runs the answer on the next frame.</summary>
        static void Later(Action answer)
        {
            if (mono == null) mono = new GameObject("FacebookMono").AddComponent<FacebookMono>();
            mono.StartCoroutine(NextFrame(answer));
        }

        static IEnumerator NextFrame(Action action)
        {
            yield return null;
            action();
        }

        static Result Failed(string message)
        {
            return new Result(message, new JsonObject { ["error"] = new JsonObject { ["message"] = message, ["type"] = "OAuthException" } }.ToJsonString());
        }

        sealed class Result : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
        {
            public Result(string error, string raw) { Error = error; RawResult = raw; }
            public string Error { get; private set; }
            public string RawResult { get; private set; }
        }
    }

    internal sealed class FacebookMono : MonoBehaviour { }
}
