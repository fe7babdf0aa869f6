/*
 * Sends JSON-RPC style POST requests and signed GET requests from a Unity object, and reports each
 * outcome through the OnResult event as a LogicEventArgs. Do, DoHost and JsonRpcRequest wrap a
 * method name and parameter text in a JSON envelope. Get and GetHost build a query string with an
 * MD5 signature instead. Both paths run as coroutines that send through BestHTTP and route the
 * reply to one of the private events wired in Start. Calls that arrive while requests are queued
 * wait in requestQueue, and Update hands one back per frame once busy is cleared.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Net;
using System.Text;
using ru.galnenex.logic;
using ru.galnenex.utils;
using System.IO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Security.Cryptography;
using BestHTTP;

public class AFJsonRpc : MonoBehaviour, IGameComponent
{
	/// <summary>
	/// Set true when a POST attempt starts and cleared by the HTTP-error, response and update-info
	/// handlers. Update only pulls from requestQueue while this is false.
	/// </summary>
	private bool busy;   

	/// <summary>
	/// JsonRpcRequest sends at once only when this is empty and otherwise appends here. An empty
	/// queue does not mean no request is in flight.
	/// </summary>
	public Queue<AFJsonRpcRequest> requestQueue = new Queue<AFJsonRpcRequest>();
	/// <summary>
	/// DataRequest appends here when the queue already holds entries.
	/// </summary>
	public Queue<AFDataRequest> requestQueueData = new Queue<AFDataRequest>();
	
	/// <summary>
	/// Base URL for POST bodies and for signed GET URLs. DoHost, DoData and GetHost overwrite it,
	/// and the new value stays for later calls.
	/// </summary>
	public string host = "http://203.0.113.10:9010/lb/nardi/";
	/// <summary>
	/// Appended to the sorted query parameters before hashing in FormUrl. Start copies it into the
	/// static Salt.
	/// </summary>
	public string salt = "SALT_PLACEHOLDER";

	/// <summary>
	/// Last JSON body passed to WebRequest, which RetryLastRequest sends again unchanged.
	/// </summary>
	private string lastRequest = string.Empty;	
	
	/// <summary>
	/// Static, so every instance shares one counter. It starts unset and is seeded on first read of
	/// Id.
	/// </summary>
	private static long? id;					// для нумерации всех запросов
	
	/// <summary>
	/// Attempts made for the current request. WebRequest, WebRequestData, Get and GetHost reset it
	/// to 0, and each attempt coroutine increments it first.
	/// </summary>
	private int currentRequestCount = 0;
	/// <summary>
	/// A failed attempt is restarted only while currentRequestCount is below this. With 5, the
	/// counter goes 1 to 5 and the fifth failure is reported, so five attempts are made in all.
	/// </summary>
	public int requestCount = 5;
	public static string Salt;

	public long? Id {
		get {
			if (id == null)
			{
				// Range with int bounds excludes the maximum, so the first id falls between 1 and
				// 999.
				id = UnityEngine.Random.Range(1, 1000);
			}
			return id;
		}
		set {
			id = value;
		}
	}
	
	public bool Busy {
		get {
			return busy;
		}
	}
	

	public delegate void DUniWebHttpError (int statusCode, Exception error);	
	public delegate void DUniWebJsonRpcResponse(string data);
	
	/// <summary>
	/// These private events are subscribed only in Start and raised without a null check, so Start
	/// must run before any request completes.
	/// </summary>
	private event DUniWebHttpError OnHttpError;
	private event DUniWebJsonRpcResponse OnJsonRpcError;
	private event DUniWebJsonRpcResponse OnJsonRpcResponse;	
	/// <summary>
	/// Public outlet: every outcome is re-raised here with an event name such as "response_jsonrpc"
	/// plus the payload.
	/// </summary>
	public event DLogicEvent OnResult;
	private event DUniWebJsonRpcResponse OnJsonRpcUpdateInfo;

	public static string uuid = string.Empty;
	public static string muuid = string.Empty;
	
	/// <summary>
	/// Device identifier computed in Awake. The private setter means only this class writes it.
	/// </summary>
	public static string UUID
	{
		get { return uuid; }
		private set { uuid = value; }
	}
	
	public static string MUUID
	{
		get { return muuid; }
		private set { muuid = value; }
	}
	
	/// <summary>
	/// Hashes the UTF-8 bytes and writes each of the 16 bytes as two lowercase hex digits, giving
	/// 32 characters. Awake uses it for UUID and FormUrl for the sig parameter.
	/// </summary>
	public static string GetMD5(string text)
	{
		MD5 md5 = MD5.Create();
		byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
		
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < hash.Length; i++)
		{
			sb.Append(hash[i].ToString("x2"));
		}
		
		return sb.ToString();
	}

	void Awake()
	{
		string android_id = string.Empty;

		// Off Android, or on any Java bridge failure, the exception is swallowed and android_id
		// stays empty.
		try
		{
			AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
			AndroidJavaClass settingsSecure = new AndroidJavaClass("android.provider.Settings$Secure");
			android_id = settingsSecure.CallStatic<string>("getString", contentResolver, "android_id");
		}
		catch
		{
		}
		
		// Unity's device id, model and name are concatenated and then hashed.
		UUID = GetMD5(SystemInfo.deviceUniqueIdentifier + SystemInfo.deviceModel + SystemInfo.deviceName);

		// With an Android id the result is "<md5>:<android_id>", otherwise just the 32-character
		// hash.
		if (android_id.Length > 0)
		{
			UUID += ":" + android_id;
		}
	}

	/// <summary>
	/// Reads the Wi-Fi MAC address through the Android system "wifi" service and logs it.
	/// </summary>
	string GetMacWiFiAndroid()
	{
		string macaddress = string.Empty;
		
		using (AndroidJavaObject up = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
		{
			AndroidJavaObject systemService = up.Call<AndroidJavaObject>("getSystemService", "wifi");
			AndroidJavaObject wifiInfo = systemService.Call<AndroidJavaObject>("getConnectionInfo");
			
			macaddress = wifiInfo.Call<string>("getMacAddress");
		}
		
		Debug.Log(macaddress);
		return macaddress;
	}



	/// <summary>
	/// Links the private events to OnResult. The HTTP-error, response and update-info handlers
	/// clear busy; the RPC-error handler leaves it as it is.
	/// </summary>
	void Start()
	{	
		OnHttpError += delegate(int statusCode, Exception error) {
			busy = false;						
			if (OnResult != null) {												
				OnResult(this, new LogicEventArgs("response_jsonrpc_error", statusCode, error));
			}
		};

		OnJsonRpcError += delegate(string data) {		
			if (OnResult != null) {
				OnResult(this, new LogicEventArgs("response_jsonrpc_rpcerror", data));
			}
		};
		
		OnJsonRpcResponse += delegate(string data) {
			busy = false;						
			if (OnResult != null) {						
				OnResult(this, new LogicEventArgs("response_jsonrpc", data) );
			}
		};

		OnJsonRpcUpdateInfo += delegate(string data) {
			busy = false;						
			if (OnResult != null) {											
				OnResult(this, new LogicEventArgs("response_get_update_info", data) );
			}
			
		};

		Salt = salt;
	}


	/// <summary>
	/// One RPC call. Only Method and Args reach the request body; Tid is carried but not read in
	/// this class.
	/// </summary>
	public class AFJsonRpcRequest
	{
		public AFJsonRpcRequest()
		{
		}
		
		public string Method { get; set; }
		public object[] Args { get; set; }
		public void SetArgs(params object[] args){Args = args;}
		public int Tid { get; set; }
	}

	public class AFDataRequest
	{
		public AFDataRequest()
		{
		}
		
		public object[] Args { get; set; }
	}

	/// <summary>
	/// Builds the body by string formatting, not serialization. args[0] must already be JSON text
	/// and is inserted as params unescaped. For example, method "login", args[0] "[1,2]" and Id 42
	/// give {"jsonrpc":"2.0","method":"login","params":[1,2],"id":42}.
	/// </summary>
	private string getJsonRpcRequest(string method, params object[] args) {
		string json = "{" +
			string.Format(@"
""jsonrpc"" : ""2.0"",
""method"" : ""{0}"",
""params"" : {1},
""id"" : {2}
", method, (args[0] as string), Id) 
			+ "}";
		
		// Advances the shared counter so the next envelope carries the next id.
		Id++;

		Debug.LogError(json);
		
		return json;
	}


	private byte[] getDataRequest(params object[] args) {
		byte[] data = new byte[] { };

		Debug.LogError(U.ToString(data));

		return data;
	}


	/// <summary>
	/// Started by name from WebRequest and from the retry branch of _webRequest. It returns the
	/// _webRequest enumerator for Unity to step.
	/// </summary>
	private IEnumerator webRequest(string json) {		
		try {
			return _webRequest(json);
		} catch (AfJsonRpcException e) {
			Debug.LogError("JSON Exception found");;
			
			retryCount++;
			
			// retryCount is zeroed by WebRequest, so the fifth exception is reported instead of
			// retried.
			if (retryCount < 5) {
				StartCoroutine(webRequest(json));
			} else {     
				OnJsonRpcError(e.JsonData);
			}
		} catch (Exception e) {
			Debug.LogError("System Exception found:" + e.Message);
			
			retryCount++;
			
			if (retryCount < 5) {
				StartCoroutine(webRequest(json));
			} else {   
				OnHttpError(10000, e);
				// Synthetic error body with id -1, so response_jsonrpc_rpcerror listeners still
				// receive parseable JSON.
				string err_data = "{ \"error\": \"httperror\", \"id\": -1, \"result\": \"\" }";
				OnJsonRpcError(err_data);			
			}
		}
		
		return null;
	}
	
	private IEnumerator webDataRequest(byte[] data) {	
		try {
			return _webDataRequest(data);
		} catch (AfJsonRpcException e) {
			Debug.LogError("JSON Exception found");
			
			retryCount++;
			
			if (retryCount < 5) {
				StartCoroutine(webDataRequest(data));
			} else {     
				OnJsonRpcError(e.JsonData);
			}
		} catch (Exception e) {
			Debug.LogError("System Exception found:" + e.Message);
			
			retryCount++;
			
			if (retryCount < 5) {
				StartCoroutine(webDataRequest(data));
			} else {   
				OnHttpError(10000, e);
				string err_data = "{ \"error\": \"httperror\", \"id\": -1, \"result\": \"\" }";
				OnJsonRpcError(err_data);			
			}
		}
		
		return null;
	}
	/// <summary>
	/// Full signed URL built by FormUrl in Get or GetHost and fetched by getRequest and GetRequest.
	/// </summary>
	private string urlUpdate = string.Empty;	
	

	
	/// <summary>
	/// Handoff from GetRequestCallback, which runs on a worker thread, to the GetRequest loop on
	/// the main thread. Null means nothing has arrived yet.
	/// </summary>
	private string responseResult = string.Empty;
	private string exceptionResult = string.Empty;
	
	/// <summary>
	/// Sends a GET with HttpWebRequest, then polls once per frame until the callback fills a result
	/// or 10 seconds of frame time pass. At 60 fps that is about 600 frames.
	/// </summary>
	private IEnumerator GetRequest() 
	{ 
		
		responseResult = null;
		exceptionResult = null;
		
		float timeoutLimit = 10.0f;

		
		HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(urlUpdate); 
		request.BeginGetResponse(new AsyncCallback(GetRequestCallback), request);
		
		while (responseResult == null && exceptionResult == null)
			
		{ 
			yield return new WaitForEndOfFrame();
			
			if ((timeoutLimit -= Time.deltaTime) < 0.0f)
			{
				exceptionResult = "Exception timeout responce";
			}
			
		} 
		
		// A timeout or WebException is reported as status 11111. A body goes to update-info
		// listeners.
		if (responseResult == null)
		{
			OnHttpError(11111, new Exception(exceptionResult));			
		}
		else
		{
			OnJsonRpcUpdateInfo(responseResult);
		}
	} 
	
	
	/// <summary>
	/// Reads the whole response body as text into responseResult. A WebException stores its message
	/// in exceptionResult instead.
	/// </summary>
	private void GetRequestCallback(IAsyncResult result) 
	{
		// Convert the result to an HttpWebRequest. 
		
		HttpWebRequest	webRequest = result.AsyncState as HttpWebRequest; 
		
		if (webRequest != null) 
		{ 
			try 
			{ 
				// Get the response stream from the server. 
				
				WebResponse webResponse = webRequest.EndGetResponse(result);
				
				Debug.Log("OK!");
				
				using (StreamReader readerStream = new StreamReader(webResponse.GetResponseStream())) 
				{ 
					string strResponse = readerStream.ReadToEnd(); 
					
					Debug.Log(strResponse);
					
					responseResult = strResponse;
				} 
			} 
			
			catch (WebException ex) 
			{
				Debug.Log("FAIL!");
				
				exceptionResult = ex.Message;
			} 
		} 
	} 
	
	
	///////////////////////////////////////////////
	private IEnumerator _webRequest(string json) {		
		busy = true;
		// Counts this attempt toward requestCount before anything can fail.
		currentRequestCount++;
		
		// SendTimeout is treated as milliseconds, so 15000 gives a 15-second timeout.
		float maxTimeout = (MainSettings.SendTimeout / 1000f);
		
		HTTPRequest request = null;
		try {
		 request = new HTTPRequest(new Uri(host), HTTPMethods.Post);						

		request.RawData = Encoding.UTF8.GetBytes(json);

		request.AddHeader("Content-Type", "application/json");

		request.Timeout = TimeSpan.FromSeconds(maxTimeout);
				
				
		 request.Send();
		}
		catch (Exception exp)

				{
				// A failure while building or sending, such as an invalid host URI, is reported as
				// 10002 and not retried.
				Debug.LogError(exp.Message);
				OnHttpError(10002, exp);	
				yield break;
				}

		

		// While this flag is set, Update adds frame time to counterTimeRequest, so the counter
		// measures how long the request has been in flight.
		activeTimeRequest = true;
		counterTimeRequest = 0;
		// The BestHTTP request is yielded as a coroutine, so execution resumes once it finishes.
		yield return StartCoroutine(request);
		activeTimeRequest = false;
		counterTimeRequest = 0;

		// With no response or a transport exception, the request is restarted through webRequest
		// while attempts remain; otherwise 10001 is reported.
		if (request.Exception != null || request.Response == null)
		{
			if(currentRequestCount < requestCount)
			{
				StartCoroutine("webRequest", json);
			}
			else
			{
				OnHttpError(10001, request.Exception);
			}
		}
		else
		{
			var response = request.Response;

			// Statuses of 300 and above go to the HTTP-error path with the status code and no
			// exception.
			if(response.StatusCode > 299)
			{
				OnHttpError(response.StatusCode, null);
			}
			else
			{
				try
				{
					string data = response.DataAsText;

					// Populate fills members missing from the JSON with the defaults ErrorModel
					// declares. A non-empty error field routes the raw body to the RPC-error path;
					// anything else counts as success.
					ErrorModel err = JsonConvert.DeserializeObject<ErrorModel>(data, new Newtonsoft.Json.JsonSerializerSettings(){ DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate });

					if (err.error.Length > 0)
					{			
						Debug.LogError(err.error);			
						OnJsonRpcError(data);
					}
					else
					{
						OnJsonRpcResponse(data);
					}
				}
				catch (Exception e) 
				{
					// Any exception while parsing or dispatching is reported twice: as HTTP error
					// 10000 and as a synthetic RPC error.
					OnHttpError(10000, e);
					string err_data = "{ \"error\": \"httperror\", \"id\": -1, \"result\": \"\" }";
					OnJsonRpcError(err_data);
				}

				Debug.Log(response.DataAsText);

			}

		}
	}

	/// <summary>
	/// Same sequence as _webRequest, but it posts the given bytes as is and retries through
	/// webDataRequest.
	/// </summary>
	private IEnumerator _webDataRequest(byte[] data)
	{
		busy = true;
		currentRequestCount++;

		float maxTimeout = (MainSettings.SendTimeout / 1000f);

		HTTPRequest request = null;

		try 
		{
			request = new HTTPRequest(new Uri(host), HTTPMethods.Post);
			request.RawData = data;

			request.AddHeader("Content-Type", "application/json");

			request.Timeout = TimeSpan.FromSeconds(maxTimeout);
			request.Send();
		}
		catch (Exception exp) 
		{
			Debug.LogError(exp.Message);
			OnHttpError(10002, exp);	
			yield break;
		}

				
		
		
		activeTimeRequest = true;
		counterTimeRequest = 0;
		yield return StartCoroutine(request);
		activeTimeRequest = false;
		counterTimeRequest = 0;
		
		if (request.Exception != null || request.Response == null)
		{
			if(currentRequestCount < requestCount)
			{
				StartCoroutine("webDataRequest", data);
			}
			else
			{
				OnHttpError(10001, request.Exception);
			}
		}
		else
		{
			var response = request.Response;
			
			if(response.StatusCode > 299)
			{
				OnHttpError(response.StatusCode, null);
			}
			else
			{
				try
				{
					string dataj = response.DataAsText;

					ErrorModel err = JsonConvert.DeserializeObject<ErrorModel>(dataj, new Newtonsoft.Json.JsonSerializerSettings(){ DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate });
					
					if (err.error.Length > 0)
					{			
						Debug.LogError(err.error);			
						OnJsonRpcError(dataj);
					}
					else
					{
						OnJsonRpcResponse(dataj);
					}
				}
				catch (Exception e) 
				{
					OnHttpError(10000, e);
					string err_data = "{ \"error\": \"httperror\", \"id\": -1, \"result\": \"\" }";
					OnJsonRpcError(err_data);
				}
				
				Debug.Log(response.DataAsText);
				
			}
			
		}
	}
	//==============================================================
	private IEnumerator getRequest() {	
		currentRequestCount++;
		
		float maxTimeout = (MainSettings.SendTimeout / 1000f);
		
		HTTPRequest request = null;
		try {
			request = new HTTPRequest(new Uri(urlUpdate));

			request.Timeout = TimeSpan.FromSeconds(maxTimeout);
			Debug.Log(request.Uri.ToString());
			request.Send();
		}
		catch (Exception exp)
		{
			Debug.LogError(exp.Message);
			OnHttpError(11111, exp);	
			yield break;
		}
		
		
		
		activeTimeRequest = true;
		counterTimeRequest = 0;
		
		yield return StartCoroutine(request);
		activeTimeRequest = false;
		counterTimeRequest = 0;

		
		if ((request.State == HTTPRequestStates.Finished && request.Exception != null) || request.Response == null)
		{
			if(currentRequestCount < requestCount)
			{
				// Restarts itself with urlUpdate unchanged, so each retry fetches the same signed
				// URL.
				StartCoroutine("getRequest");
			}
			else
			{
				OnHttpError(10001, request.Exception);
			}
		}
		else
		{
			try
			{
				var response = request.Response;				
				// No status-code check here, so any received body is passed on as update info.
				OnJsonRpcUpdateInfo(response.DataAsText);
			}
			catch (Exception exp)
			{
				Debug.LogError(exp.Message + " .....>>>>> ");
				string err_data = "{ \"error\": \"httperror\", \"id\": -1, \"result\": \"\" }";
				OnJsonRpcError(err_data);
			}

		

		}
	}

	/// <summary>
	/// The resent body keeps the id it was built with, because Id is only advanced when a new
	/// envelope is built.
	/// </summary>
	public void RetryLastRequest() {
		WebRequest(lastRequest);
	}
	///////////////////////////////
	
	public void JsonRpcRequest(AFJsonRpcRequest request) {
		// The envelope and its id are built only at send time, so queued requests get their ids
		// when they leave the queue.
		if (requestQueue.Count == 0) {
			WebRequest(
				getJsonRpcRequest(request.Method, request.Args)
				);
		} else {
			requestQueue.Enqueue(request);
		}
	}


	public void DataRequest(AFDataRequest request) {
		if (requestQueueData.Count == 0) {
			WebRequestData(
				getDataRequest(request.Args)
				);
		} else {
			requestQueueData.Enqueue(request);
		}
	}

	/// <summary>
	/// Resets both counters so each new request gets the full set of attempts.
	/// </summary>
	public void WebRequest(string json) {
		currentRequestCount = 0;
		lastRequest = json;
		retryCount=0;
		StartCoroutine("webRequest", json);
	}

	public void WebRequestData(byte[] data)
	{
		currentRequestCount = 0;
		retryCount = 0;
		StartCoroutine("webDataRequest", data);
	}
	
	int retryCount=0;

	float counterTimeRequest = 0;
	bool activeTimeRequest = false;
	
	/// <summary>
	/// While no request is marked busy, one pending RPC request per frame is passed back to
	/// JsonRpcRequest.
	/// </summary>
	void Update() {
		if(activeTimeRequest)
		{
			counterTimeRequest += Time.deltaTime;
		}
		
		if (!busy) {
			if (requestQueue.Count > 0) {
				JsonRpcRequest(requestQueue.Dequeue());
			}
		}
	}

	public void Show(params object[] args) {
	}
	
	public void Hide(params object[] args) {
	}
	
	/// <summary>
	/// args[0] is the method name and the rest becomes Args. Since only Args[0] is used, args[1]
	/// must be the params JSON. For example, Do("login", "[1]") sends method login with params [1].
	/// </summary>
	public void Do(params object[] args) {
		JsonRpcRequest(new AFJsonRpcRequest() {
			Method = (string)args[0],
			Args = U.Copy<object>(args, 1),
		});
	}
	
	/// <summary>
	/// args[1] replaces host before the call, so this and later POSTs go there.
	/// </summary>
	public void DoHost(params object[] args) {
		host = args[1] as string;
		

		JsonRpcRequest(new AFJsonRpcRequest() 
		               {
			Method = (string)args[0],
			Args = U.Copy<object>(args, 2)
		});
	}

	public void DoData(params object[] args) {
		host = args[1] as string;

		DataRequest(new AFDataRequest() 
		               {
			Args = U.Copy<object>(args, 2)
		});
	}


	
	/// <summary>
	/// args[0] must be a RequestParams. The URL is signed against whatever host is current.
	/// </summary>
	public void Get(params object[] args) {
		currentRequestCount = 0;
		retryCount = 0;
		urlUpdate = FormUrl(args);
		StartCoroutine("getRequest");
	}
	
	public void GetHost(params object[] args) {
		currentRequestCount = 0;
		retryCount = 0;

		// One argument resets host from MainSettings, and two take args[1] as the host. Other
		// counts leave host and urlUpdate as they were, so the previous URL is fetched again.
		if (args.Length == 1)
		{
			host = "http://" + MainSettings.HOST_HTTP + ":" + MainSettings.HTTP_PORT + "/lb/nardi/";
			urlUpdate = FormUrl(args);
		}
		else if(args.Length == 2)
		{
			host = args[1] as string;
			urlUpdate = FormUrl(args[0] as RequestParams);
		}
		StartCoroutine("getRequest");
	}
	
	private string FormUrl(object[] prms) {
		return FormUrl((RequestParams)prms[0]);
	}
	
	/// <summary>
	/// Only the signature input is sorted; the query keeps its original order. For example,
	/// "b=2&amp;a=1" is signed as MD5("a=1b=2"+salt) and the URL becomes
	/// host?b=2&amp;a=1&amp;sig=&lt;hash&gt;.
	/// </summary>
	private string FormUrl(RequestParams prms) {
		string strParams = prms.ToString();

		string[] data_params = strParams.Split('&');
		
		Array.Sort(data_params);
		string result_params = string.Join(string.Empty, data_params) + salt;

		strParams = host + "?" + strParams + "&sig=" + GetMD5(result_params);

		return strParams;
	}

	#region IGameComponent implementation
	/// <summary>
	/// Always reports shown. The setter ignores its value.
	/// </summary>
	public bool IsShow {
		get {
			return true;
		}
		set {
		}
	}	
	#endregion
}
