// Stand-in for the VK Unity plug-in by playGenesis, com.playGenesis.VkUnityPlugin (not the SDK): there
// is no VK here, so nobody is ever logged in. Login() raises LoggedIn on the next frame with
// IsUserLoggedIn still false, and Call() answers on the next frame with VK's error 5 (authorization
// failed). The VkApi object carries the GlobalErrorHandler that the callers look up; it only logs.
using System;
using System.Collections;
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
        static VkApi instance;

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

        public void Login()
        {
            StartCoroutine(NextFrame(() => { if (LoggedIn != null) LoggedIn(); }));
        }

        public void Logout()
        {
            CurrentToken = new VKToken();
            if (LoggedOut != null) LoggedOut();
        }

        public void Call(VKRequest request)
        {
            request.error = new VKError { error_code = "5", error_msg = "User authorization failed: no access_token passed." };
            StartCoroutine(NextFrame(() => { if (request.CallBackFunction != null) request.CallBackFunction(request); }));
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
