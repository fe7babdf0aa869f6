/*
 * Connects the game's logic layer to three sign-in sources: Facebook through FbApi, VK through
 * VkApi, and Unity's Social.localUser. Public entry points start a login or a request. Results
 * come back asynchronously, through FbApi's pipe-delimited state strings, VkApi's
 * LoggedIn/LoggedOut events, or per-request VKRequest callbacks. Each outcome is reported to
 * listeners as a named OnResult event. After a successful sign-in, the profile is serialized to
 * PlayerPrefs under a key for that network, and the avatar is turned into a sprite in
 * StaticHelpers. For VK, some error codes start a fresh Login, and onVkLoginAction holds either
 * the step to retry or the failure event to raise.
 */
using UnityEngine;
using System;
using System.IO;
using com.playGenesis.VkUnityPlugin;
using Newtonsoft.Json;
using UnityEngine.SocialPlatforms;
using System.Linq;
using Facebook.Unity;

using ru.galnenex.injection;
using ru.galnenex.logic;
using ru.galnenex.utils;

using Object = UnityEngine.Object;

public class SocialAuthController : GameComponentBase, IGameComponent {

	public VkApi                      vkapi;
	public FbApi                      fbapi;
	public Downloader                 downl;

	/// <summary>
	/// Holds the last groups.join query so the retry after a re-login can resend it unchanged. A
	/// second JoinVkGroup call before the first callback replaces it.
	/// </summary>
	private string                    urlSave = string.Empty;

	private bool                      vkAuthOk;
	private bool                      vkDataOk;

	/// <summary>
	/// The one pending follow-up for OnAuthStateChanged. Callback runs if the login succeeded;
	/// otherwise Args is raised through OnResult. Each new assignment replaces the previous one, so
	/// only the latest pending step survives.
	/// </summary>
	private OnVKLogin                 onVkLoginAction;

	/// <summary>
	/// Kept so HandleVkJoinGroup can report which group index was joined.
	/// </summary>
	private int                       grpJoinIndex;
	private vkState                   vks;

	/// <summary>
	/// Shared by the Facebook and VK avatar downloads. Callers tag the request with CustomData[0] =
	/// "avatar". On success, the whole texture becomes a sprite with a centred pivot and is saved
	/// under the name "myava".
	/// </summary>
	private Action<DownloadRequest>   OnDownloadFinished = (dr) => {
		if(string.IsNullOrEmpty(dr.DownloadResult.error) && dr.CustomData[0].Equals("avatar")) {
			Debug.Log("Entered Here");
			if(null != dr.DownloadResult.texture) {
				StaticHelpers.MyAvatar = Sprite.Create(dr.DownloadResult.texture, new Rect(0, 0, dr.DownloadResult.texture.width, dr.DownloadResult.texture.height), new Vector2(0.5f, 0.5f));
				StaticHelpers.SaveTextureToFile(dr.DownloadResult.texture, "myava");
			}
		}
	};

	/// <summary>
	/// Raised with Invoke and no null check, so at least one listener must be attached before any
	/// result arrives.
	/// </summary>
	public override event DLogicEvent OnResult;

	/// <summary>
	/// Subscribes to the VkApi singleton. LoggedIn is added before each Login() call instead, since
	/// the handler removes itself.
	/// </summary>
	private void Start() {
		vkapi = VkApi.VkApiInstance;
		vkapi.LoggedOut += OnLoggedOut;
		// A denied VK login is reported the same way as any other failed sign-in.
		vkapi.AccessDenied += (sender, e) => {
			OnResult.Invoke(this, new LogicEventArgs("EventAuthedFAILED"));
		};

		vkAuthOk = false;
		vkAuthOk = false;

		// Falls back to a scene object named "FbApi" when no instance was assigned in the
		// inspector.
		if(null == fbapi) {
			fbapi = GameObject.Find("FbApi").GetComponent<FbApi>();
		}
		fbapi.FbAuthStateChanged += HandleFbAuthStateChanged;

		if(null == downl) {
			downl = GetComponent<Downloader>();
		}
	}

	public void ImportFBFriends(params object[] args) {
		fbapi.ImportFriends();
	}

	public void GetFBFriends(params object[] args) {
		fbapi.GetFriends();
	}

	public void AuthenticateFB(params object[] args) {
		// Both branches end in FbApi reporting back through HandleFbAuthStateChanged. The dialog
		// is needed only when the SDK has no session yet.
		if(!FB.IsLoggedIn) {
			fbapi.openDialogForlogin();
		}
		else {
			fbapi.loginOnFb();
		}
	}

	public void LogoutFB() {
		if(FB.IsLoggedIn) {
			FB.LogOut();
		}

		// Raised with true whether or not a session existed to log out of.
		OnResult.Invoke(this, new LogicEventArgs("EventLogoutOK", true));
	}

	private void HandleFbAuthStateChanged(object sender, string e) {

		// e has the form "kind|status[|payload]", for example "auth|ok" or
		// "get_user_data|ok|{...json...}". The "import" kind carries its payload at args[1]. Kinds
		// not listed below are ignored.
		string[] args = e.Split('|');

		switch(args[0]) {
		case "auth":
			if(args[1] == "ok") {
				Debug.LogError("FB AUTH OK");
				// EventAuthed is not raised here. It follows once the "get_user_data" state
				// arrives with the profile.
				fbapi.GetUserData();
				fbapi.DeepLink();
			} else {
				Debug.LogError("FB AUTH FAILED");
				OnResult.Invoke(this, new LogicEventArgs("EventAuthedFAILED"));
			}
			break;

		case "get_user_data":
			if(args[1] == "ok") {
				Debug.Log(U.ToString(args));

				// Populate fills members absent from the JSON with their default values, so the
				// nested picture path can be read below.
				FBDataModel modelUser = JsonConvert.DeserializeObject<FBDataModel>(args[2], new JsonSerializerSettings {
					DefaultValueHandling = DefaultValueHandling.Populate
				});

				// The re-serialized model is stored, not the raw payload, so it holds only the
				// model's members.
				PlayerPrefs.SetString("fb_user_info", JsonConvert.SerializeObject(modelUser));
				PlayerPrefs.Save();

				string id                   = "avatar";
				// An empty picture URL skips the download, and the current MyAvatar is left as it
				// was.
				if(!string.IsNullOrEmpty(modelUser.picture.data.url)) {
					downl.download(new DownloadRequest {
						url                 = modelUser.picture.data.url,
						CustomData          = new object[] {
							id
						},
						onFinished          = OnDownloadFinished
					});
				}
				// Raised right after the download is queued, so listeners can receive EventAuthed
				// before the avatar sprite exists.
				OnResult.Invoke(this, new LogicEventArgs("EventAuthed", args[2], AuthType.FB));
			} else {
				Debug.LogError("FB GET USER DATA FAILED");
				OnResult.Invoke(this, new LogicEventArgs("EventGetDataFAILED"));
			}
			break;

		case "share":
			if(args[1] == "ok") {
				MainSettings.GA.LogEvent(
					new EventHitBuilder()
					.SetEventCategory("Social")
					.SetEventAction("Share")
					.SetEventLabel("Facebook")
				);

				Debug.LogError("FB SHARE OK");
				OnResult.Invoke(this, new LogicEventArgs("EventSharedOK"));
			} else {
				Debug.LogError("FB SHARE FAILED");
				OnResult.Invoke(this, new LogicEventArgs("EventShareFAILED"));
			}
			break;

		case "import":
			FBDataModelFriends friendsModel = JsonConvert.DeserializeObject<FBDataModel>(args[1]).friends; 
			// Each friend id string is parsed with long.Parse, so "42" becomes 42L. A non-numeric
			// id throws instead of raising the event.
			OnResult.Invoke(this, new LogicEventArgs("EventImportFriends", true, friendsModel.data.Select(f => long.Parse(f.id)).ToArray()));
			break;

		case "logout":
			// Only the "ok" status is reported for logout and request; any other status raises no
			// event.
			if(args[1] == "ok") {
				OnResult.Invoke(this, new LogicEventArgs("EventLogoutOK"));
			}
			break;

		case "request":
			if(args[1] == "ok") {
				OnResult.Invoke(this, new LogicEventArgs("EventRequestOK"));
			}
			break;
		}
	}

	public void ShareFB() {
		fbapi.Share();
	}

	public void GetFBAppFriendsList() {
		fbapi.AppInvite();
	}

	//-------------------------------------ВКОНТАКТЕ-------------------------------------------
	#region VK

	public void AuthenticateVK(params object[] args) {
		vks = vkState.auth;

		if(!vkapi.IsUserLoggedIn) {
			// Subscribed just before Login because OnAuthStateChanged removes itself after one
			// call. onVkLoginAction is assigned after Login() returns, so this relies on LoggedIn
			// firing later rather than inside Login.
			vkapi.LoggedIn += this.OnAuthStateChanged;
			vkapi.Login();

			vkAuthOk = false;

			onVkLoginAction = new OnVKLogin {
				Action = "AUTH",
				Callback = () => {
					// Successful auth chains on: VkGetUserData, then HandleVkResponseReceived,
					// then ImportVKFriends.
					vkAuthOk = true;
					VkGetUserData();
				},
				Args = new LogicEventArgs("EventAuthedFAILED")
			};
		} else {
			vkAuthOk = true;
			VkGetUserData();
		}
	}

	public void VKShare() {
		Debug.LogError("VKShare");
		vks = vkState.wallPost;
		string vkMsg = "Зарики кидаем - выигрыш получаем!";
		string vkLink = "https://vk.com/public100000001";

		// This request puts the user id, API version and access token directly in the query. A
		// retry after re-login calls VKShare again, so the URL is rebuilt with the new
		// CurrentToken.
		VKRequest request = new VKRequest {
			url = "wall.post?owner_id=" + VkApi.CurrentToken.user_id + "&message=" + vkMsg + "&attachments=photo-100000001_100000003," + vkLink + "&v=5.50&access_token=" + VkApi.CurrentToken.access_token,
			CallBackFunction = this.HandleVKShare
		};

		vkapi.Call(request);
	}

	/// <summary>
	/// Pairs the label used in log lines with the success continuation and the failure event for a
	/// pending VK login.
	/// </summary>
	private class OnVKLogin {
		public string Action;
		public Action Callback;
		public LogicEventArgs Args;
	}

	private enum vkState {
		auth,
		getData,
		wallPost
	}

	public void LogoutVK() {
		if(vkapi.IsUserLoggedIn) {
			vkapi.Logout();
		}
	}

	/// <summary>
	/// Unsubscribing first means each LoggedIn subscription handles exactly one login result. If
	/// onVkLoginAction is null, neither success nor failure is reported.
	/// </summary>
	private void OnAuthStateChanged() {
		vkapi.LoggedIn -= OnAuthStateChanged;

		if(vkapi.IsUserLoggedIn) {
			if(null != onVkLoginAction) {
				Debug.Log("VK " + onVkLoginAction.Action + " OK");
				onVkLoginAction.Callback();
			}
		}
		else {
			if(null != onVkLoginAction) {
				Debug.Log("VK " + onVkLoginAction.Action +" FAILED");
				OnResult.Invoke(this, onVkLoginAction.Args);
			}
		}
	}

	private void OnLoggedOut() {
		// The flag tells listeners whether the VK session really ended.
		if(!vkapi.IsUserLoggedIn) {
			OnResult.Invoke(this, new LogicEventArgs("EventLogoutOK", true));
		} else { 
			OnResult.Invoke(this, new LogicEventArgs("EventLogoutOK", false));
		}
	}

	private void VkGetUserData() {
		vks = vkState.getData;
		vkDataOk = false;

		VKRequest request = new VKRequest {
			url = "users.get?user_id=" + VkApi.CurrentToken.user_id + "&fields=photo_200",
			CallBackFunction = this.HandleVkResponseReceived
		};

		vkapi.Call(request);
	}

	private void HandleVkResponseReceived(VKRequest result) {
		if(null != result.error) {
			Debug.LogError("VK >> GET USER DATA FAILED");

			// Error code 5 starts a new login, after which the data is requested again, instead of
			// reporting failure. GlobalErrorHandler is notified in both branches.
			if(result.error.error_code == "5") {
				this.vkapi.LoggedIn += this.OnAuthStateChanged;
				vkapi.Login();
				onVkLoginAction = new OnVKLogin {
					Action = "GET USER DATA",
					Callback = () => {
						VkGetUserData();
					},
					Args = new LogicEventArgs("EventAuthedFAILED")
				};
			} else {
				OnResult.Invoke(this, new LogicEventArgs("EventGetDataFAILED"));
			}

			FindObjectOfType<GlobalErrorHandler>().Notification.Notify(result);
			return;
		}

		Debug.LogError(result.response);
		// users.get returns an array wrapped in "response"; only the first entry, the current
		// user, is used.
		VKUserDataModel modelUser = JsonConvert.DeserializeObject<VKUserDataResponse>(result.response, new JsonSerializerSettings {
			DefaultValueHandling = DefaultValueHandling.Populate
		}).response[0];

		string dataStrResult      = JsonConvert.SerializeObject(modelUser);
		PlayerPrefs.SetString("vk_user_info", dataStrResult);
		PlayerPrefs.Save();

		string id                   = "avatar";
		if(!string.IsNullOrEmpty(modelUser.photo_200)) {
			downl.download(new DownloadRequest {
				url                 = modelUser.photo_200,
				CustomData          = new object[] {
					id
				},
				onFinished          = OnDownloadFinished
			});
		}

		// Unlike the Facebook path, the payload is the re-serialized model, the same string saved
		// to vk_user_info.
		OnResult.Invoke(this, new LogicEventArgs("EventAuthed", dataStrResult, AuthType.VK));

		// Friend import runs after every successful user-data load, including one retried after a
		// re-login.
		ImportVKFriends();
	}

	public void JoinVkGroup(params object[] args) {
		string requestValue       = string.Empty;
		// args[0] must be a boxed int; a long or a string fails this cast. Index 0 or 1 selects a
		// group id, and any other value leaves group_id empty in the query.
		grpJoinIndex              = (int) args[0];

		switch(grpJoinIndex) {
		case 0:
			requestValue          = "100000001";
			break;
		case 1:
			requestValue          = "100000002";
			break;
		}

		urlSave                   = "groups.join?group_id=" + requestValue + "&v=5.50";

		VKRequest request         = new VKRequest {
			url                   = urlSave,
			CallBackFunction      = this.HandleVkJoinGroup
		};

		vkapi.Call(request);
	}

	private void HandleVkJoinGroup(VKRequest result) {
		Debug.LogError("VK ERROR: " + result.error);
		if(null != result.error) {
			// For codes 5 and 15, a new login starts, and on success the saved urlSave is sent
			// again with this same handler. A failed login raises EventJoinVkGroup with false.
			if(result.error.error_code == "5" || result.error.error_code == "15") {
				vkapi.LoggedIn += OnAuthStateChanged;
				vkapi.Login();
				onVkLoginAction = new OnVKLogin {
					Action = "JOIN GROUP",
					Callback = () => {
						VKRequest request = new VKRequest {
							url = urlSave,
							CallBackFunction = this.HandleVkJoinGroup
						};

						vkapi.Call(request);
					},
					Args = new LogicEventArgs("EventJoinVkGroup", false)
				};
			} else {
				OnResult.Invoke(this, new LogicEventArgs("EventJoinVkGroup", false));
			}

			FindObjectOfType<GlobalErrorHandler>().Notification.Notify(result);
			return;
		}

		// Reports the index stored by the most recent JoinVkGroup call.
		OnResult.Invoke(this, new LogicEventArgs("EventJoinVkGroup", true, grpJoinIndex));

	}


	private void HandleVKShare(VKRequest result) {
		if(null != result.error) {
			// Same re-login pattern as group joining, but the retry re-enters VKShare instead of
			// resending a stored URL.
			if(result.error.error_code == "5" || result.error.error_code == "15") {
				vkapi.LoggedIn += OnAuthStateChanged;
				vkapi.Login();
				onVkLoginAction = new OnVKLogin {
					Action = "SHARE",
					Callback = () => {
						VKShare();
					},
					Args = new LogicEventArgs("EventVKShare", false)
				};
			} else {
				OnResult.Invoke(this, new LogicEventArgs("EventVKShare", false));
			}

			FindObjectOfType<GlobalErrorHandler>().Notification.Notify(result);
			return;
		}

		OnResult.Invoke(this, new LogicEventArgs("EventVKShare", true));
	}

	public void ImportVKFriends() {
		VKRequest request = new VKRequest {
			url = "friends.getAppUsers?user_id=" + VkApi.CurrentToken.user_id + "&fields=photo_200",
			CallBackFunction = this.HandleVkImportFriends
		};

		vkapi.Call(request);
	}

	public void GetVKFriends() {
		VKRequest request = new VKRequest {
			url = "friends.get?user_id=" + VkApi.CurrentToken.user_id + "&order=hints&fields=photo_50",
			CallBackFunction = this.HandleVkGetFriends
		};

		Debug.LogError(request.url);
		vkapi.Call(request);
	}

	public void GetVKAppFriendsList() {
		VKRequest request = new VKRequest {
			url = "apps.getFriendsList?user_id=" + VkApi.CurrentToken.user_id + "&extended=1&count=5000&fields=photo_50",
			CallBackFunction = this.HandleVkAppGetFriendsList
		};

		vkapi.Call(request);
	}

	public void InviteVKFriend(params object[] args) {
		VKRequest request = new VKRequest {
			url = "apps.sendRequest?user_id=" + args[0].ToString() + "&text=Зарики кидаем - выигрыш получаем!&type=invite",
			CallBackFunction = this.HandleVkInviteFriend
		};

		vkapi.Call(request);
	}

	private void HandleVkImportFriends(VKRequest result) {
		if(null != result.error) {
			Debug.Log("+++ HandleVkImportFriends " + result.error.error_code);
			// Here the error handler is notified before branching, while the other retrying
			// handlers notify after.
			FindObjectOfType<GlobalErrorHandler>().Notification.Notify(result);
			if(result.error.error_code == "5" || result.error.error_code == "15") {
				vkapi.LoggedIn      += this.OnAuthStateChanged;
				vkapi.Login();
				onVkLoginAction      = new OnVKLogin {
					Action          = "IMPORT FRIENDS",
					Callback        = () => {
						ImportVKFriends();
					},
					Args            = new LogicEventArgs("EventImportFriends", false)
				};
			} else {
				OnResult.Invoke(this, new LogicEventArgs("EventImportFriends", false));
			}
			
			return;
		}

		Debug.LogError(result.response);
		VKUsersInAppModel modelUsers    = JsonConvert.DeserializeObject<VKUsersInAppModel>(result.response);
		
		// VK returns plain int ids. They are widened to long[] so EventImportFriends has the same
		// payload shape as the Facebook import, for example [7, 9] becomes {7L, 9L}.
		long[] usersId                  = Array.ConvertAll<int, long>(modelUsers.response, f => Convert.ToInt64(f));
		
		OnResult.Invoke(this, new LogicEventArgs("EventImportFriends", true, usersId));
	}

	private void HandleVkAppGetFriendsList(VKRequest result) {
		if(null != result.error) {
			FindObjectOfType<GlobalErrorHandler>().Notification.Notify(result);
			OnResult.Invoke(this, new LogicEventArgs("EventGetVkAppFriendsList", false));
			return;
		}

		Debug.LogError(result.response);
		VKGetFriendsListResponseModel friendsListResponse = JsonConvert.DeserializeObject<VKGetFriendsListModel>(result.response).response;
		// Entries whose deactivated field is non-empty are dropped before the list is reported.
		VKFriendsResponseUserModel[] data                 = friendsListResponse.items.Where(f => string.IsNullOrEmpty(f.deactivated)).ToArray(); 

		OnResult.Invoke(this, new LogicEventArgs("EventGetVkAppFriendsList", true, data));
	}

	private void HandleVkGetFriends(VKRequest result) {
		if(null != result.error) {
			FindObjectOfType<GlobalErrorHandler>().Notification.Notify(result);
			// The failure event is raised below even when a re-login starts. Listeners first see
			// false, then either a fresh result from the retried GetVKFriends or, if login fails,
			// a second false from OnAuthStateChanged.
			if(result.error.error_code == "5" || result.error.error_code == "15") {
				vkapi.LoggedIn += OnAuthStateChanged;
				vkapi.Login();
				onVkLoginAction = new OnVKLogin {
					Action = "GET FRIENDS",
					Callback = () => {
						GetVKFriends();
					},
					Args = new LogicEventArgs("EventGetVkFriends", false)
				};
			}
			OnResult.Invoke(this, new LogicEventArgs("EventGetVkFriends", false));

			return;
		}

		Debug.LogError(result.response);
		VKGetFriendsListResponseModel friendsListResponse = JsonConvert.DeserializeObject<VKGetFriendsListModel>(result.response).response;
		Debug.Log("Vk Friends count: " + friendsListResponse.items.Length);
		OnResult.Invoke(this, new LogicEventArgs("EventGetVkFriends", true, friendsListResponse.items));
	}

	/// <summary>
	/// Errors are only logged and passed to GlobalErrorHandler, and success is only logged. This
	/// handler raises no OnResult event in either case.
	/// </summary>
	private void HandleVkInviteFriend(VKRequest result) {
		if(null != result.error) {
			Debug.Log("HandleVkInviteFriend ERROR");
			Debug.LogError(result.error.error_code);
			Debug.LogError(result.error.error_msg);
			FindObjectOfType<GlobalErrorHandler>().Notification.Notify(result);
			return;
		}

		Debug.LogError(result.response);
	}

	#endregion

	//-------------------------------------ГУГЛ-------------------------------------------

	public void AuthenticateGPlus(params object[] args) {
		InitSocial();
	}

	//-------------------------------------ИОС-------------------------------------------

	public void AuthenticateGameCenter(params object[] args) {
		InitGC();
	}

	//-------------------------------------------------Соц логин-------------------------------------

	private void InitSocial() {

	}

	private void InitGC() {
		// The callback receives whether authentication succeeded. Only then are the id and user
		// name read from Social.localUser.
		Social.localUser.Authenticate(successAuthenticate => {
			Debug.Log("GC successAuthenticate: " + successAuthenticate);

			if(successAuthenticate) {
				GCDataModel data       = new GCDataModel { id = Social.localUser.id, name = Social.localUser.userName};
				string result         = JsonConvert.SerializeObject(data);

				PlayerPrefs.SetString("gc_user_info", result);
				PlayerPrefs.Save();

				// The image may be null, in which case the avatar is neither replaced nor saved,
				// but EventAuthed is still raised.
				Texture2D avatar        = Social.localUser.image;
				if(null != avatar) {
					StaticHelpers.MyAvatar  = Sprite.Create(avatar, new Rect(0, 0, avatar.width, avatar.height), new Vector2(0.5f, 0.5f));
					StaticHelpers.SaveTextureToFile(avatar, "myava");
				}
				OnResult.Invoke(this, new LogicEventArgs("EventAuthed", result, AuthType.GC));
			} else {
				OnResult.Invoke(this, new LogicEventArgs("EventAuthedFAILED"));
			}
		});
	}
}
