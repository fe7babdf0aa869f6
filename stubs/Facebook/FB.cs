// Stand-in for the Facebook SDK for Unity, Facebook.Unity (not the SDK): it initializes at once and is
// never logged in. Login, Graph API calls, app requests and app invites answer their callback at once
// with an error; there is no Facebook here.
using System;
using System.Collections.Generic;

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
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (callback != null) callback(new FailedResult());
        }

        public static void LogOut() { }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            if (callback != null) callback(new FailedResult());
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            if (callback != null) callback(new FailedResult());
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                if (callback != null) callback(new FailedResult());
            }
        }

        sealed class FailedResult : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
        {
            public string Error { get { return "Not logged in (Facebook stand-in)"; } }
            public string RawResult { get { return "{\"error\":{\"message\":\"Not logged in (Facebook stand-in)\"}}"; } }
        }
    }
}
