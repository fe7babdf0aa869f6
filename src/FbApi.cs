using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System;
using System.Collections.Generic;

/// <summary>
/// Every status goes through FbAuthStateChanged, which throws if no listener has subscribed.
/// </summary>
public class FbApi : MonoBehaviour
{
	// Create handler for add and remove event
	public delegate void FbAuthEventHandler(object sender, string e);

	// Define event
	public event FbAuthEventHandler FbAuthStateChanged;

	// user want to login facebook?
	bool userLogin = false;

	void Awake()
	{
		// Awake may run again after the SDK is already up (another instance or scene), so only the
		// first one initializes; later ones just log an activation.
		if (!FB.IsInitialized)
		{
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity);
		}
		else
		{
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	// Open a Facebook menu for login
	public void openDialogForlogin()
	{
		// set user login
		userLogin = true;

		//  Check if initialized
		if (!FB.IsInitialized)
		{
			// Login is deferred: InitCallback sees userLogin set and asks for permissions once the
			// SDK is ready.
			FB.Init(InitCallback, OnHideUnity);
		}
		else
		{
			List<string> permissions = new List<string>();
			permissions.Add("public_profile");
			permissions.Add("email");
			permissions.Add("user_friends");

			FB.LogInWithReadPermissions(permissions, LoginCallback);
		}
	}
		
	// Check user logged in Facebook
	public void loginOnFb()
	{
		if (FB.IsLoggedIn)
		{
			Debug.Log("IS LOGGED IN");
			// Listeners read the text before the '|' as the operation and the rest as its outcome
			// or payload.
			FbAuthStateChanged(this, "auth|ok");
		}
	}

	void Feed() {}

	// Share urls
	public void Share()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(SetShare, OnHideUnity);
		}
		else
		{
			Feed();
		}
	}
		
	// Init callback
	void InitCallback ()
	{
		if (FB.IsInitialized)
		{
			// Signal an app activation App Event
			FB.ActivateApp();
			// Continue with Facebook SDK

			if(userLogin)
			{
				List<string> permissions = new List<string>();
				permissions.Add("public_profile");
				permissions.Add("email");
				permissions.Add("user_friends");

				FB.LogInWithReadPermissions(permissions, LoginCallback);
			}
		}
		else
		{
			Debug.LogError("Failed to Initialize the Facebook SDK");
		}
	}
	
	void SetShare ()
	{
		if (FB.IsLoggedIn)
		{
			Feed();
		}
	}

	void OnHideUnity (bool isGameShown)
	{
		Debug.Log ("ON HIDE UNITY");
	}

	// user logged in fb?
	void LoginCallback(ILoginResult result)
	{
		// Cleared before anything else so a later InitCallback does not start a second login
		// prompt.
		userLogin = false;
		Debug.Log("LOGIN CALLBACK");
		if (FB.IsLoggedIn)
		{
			Debug.Log("Loggin OK");
			FbAuthStateChanged(this, "auth|ok");
		}
		else
		{
			Debug.Log("Loggin FAIL");
			FbAuthStateChanged(this, "auth|fail");
		}
	}

	// Deep Link request
	public void DeepLink()
	{
	}

	// graph api..........
	public void GetUserData()
	{
		FB.API("/me?fields=id,first_name,last_name,picture,birthday,email,gender,relationship_status,work,education", HttpMethod.GET, GetUserDataCallback);
	}

	private void GetUserDataCallback(IGraphResult result)
	{
		string text = string.Empty;

		if(result.Error != null)
		{
			Debug.LogError(result.Error);
			text = "get_user_data|error";
			FbAuthStateChanged(this, text);
		}
		else
		{
			// The raw JSON is appended after a third field, so a listener must split only on the
			// first two '|' characters.
			text = "get_user_data|ok|" + result.RawResult;
			FbAuthStateChanged(this, text);
		}
	}

	// IMPORT FRIENDS
	public void ImportFriends()
	{
		Debug.LogError("ImportFriends: " + FB.IsLoggedIn);

		if (!FB.IsInitialized)
		{
			// Initialize the Facebook SDK
			FB.Init(ImportRequest, OnHideUnity);
		}
		else
		{
			ImportRequest();
		}
	}

	private void ImportRequest()
	{
		Debug.LogError("ImportRequest: " + FB.IsLoggedIn);
		if(FB.IsLoggedIn)
		{
			// Asks for at most 100 friends; only friends who also use the app are returned, each
			// with just an id.
			FB.API("/me?fields=id,first_name,picture.type(large),friends.limit(100).fields(id)", HttpMethod.GET, APICallback);
		}
	}

	private void APICallback(IGraphResult result)
	{
		Debug.Log("APICallback " + result.Error);
		Debug.Log("result ->> " + result.RawResult);

		// Sent even when result.Error is set, so listeners receive the raw text with no separate
		// error status.
		FbAuthStateChanged(this, "import|" + result.RawResult);
	}

	// GET FRIENDS
	public void GetFriends()
	{
		if (!FB.IsInitialized)
		{
			// Initialize the Facebook SDK
			FB.Init(GetFriendsRequest, OnHideUnity);
		}
		else
		{
			// Continue with Facebook SDK
			GetFriendsRequest();
		}
	}

	private void GetFriendsRequest()
	{
		if(FB.IsLoggedIn)
		{
			// Nothing is sent when not logged in, and no status is raised for that case.
			FB.AppRequest(
				message: "Hi!",
				data: "123",
				title: "Title",
				callback:appRequestCallback
			);
		}
	}

	void appRequestCallback(IAppRequestResult result)
	{	
		Debug.Log(" ^^^ ");	
		Debug.Log("appRequestCallback " + result.Error);
		Debug.Log("result ->> " + result.RawResult);

		// Always reports ok, including when the dialog was cancelled or failed.
		FbAuthStateChanged(this, "request|ok");
	}

	public void AppInvite()
	{
		Debug.Log("App invite " + FB.IsLoggedIn);

		if(FB.IsLoggedIn)
		{
			FB.Mobile.AppInvite(
				new Uri("https://fb.me/YOUR_APP_LINK_ID"),
				new Uri("https://images.example/app-invite.jpg"),
				delegate(IAppInviteResult result)
				{
					Debug.Log(result.RawResult);
				}
			);
		}
		else
		{
			// When not logged in, this only starts a login; the invite is not retried after
			// LoginCallback.
			List<string> permissions = new List<string>();
			permissions.Add("public_profile");
			permissions.Add("email");
			permissions.Add("user_friends");

			FB.LogInWithReadPermissions(permissions, LoginCallback);
		}
	}
}
