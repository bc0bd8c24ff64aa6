/*
 * Boots the game and then runs its per-frame loop. Start runs as a coroutine: it shows the loading
 * screen, creates and cross-links the SFS2XConnector and BrokerConnector, registers this object
 * with ActionManager and GameManager, applies settings and finally starts the server connection,
 * yielding frames in between so the loading screen can draw. Update and FixedUpdate route back
 * input, run GameManager.Update and advance the Timer groups unless pauseTimers is set. Unity log
 * messages are kept in a ten-entry history that SendBugReport mails with a screenshot, and the
 * credential methods store the user id and choose how to reconnect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Mail;
using System.Net;
using System.IO;
using System.Security;
using com.raldaRex.dv8;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;

public class GameController : CachedMB {
		
	public GameObject mapParent;
	public BrokerConnector broker;
	public SFS2XConnector server;	
	public StartGUI startGUI;
	private static bool didInitialLoader = false;
	
	/// <summary>
	/// When true, both Update and FixedUpdate skip every Timer.UpdateAll call, freezing all four
	/// timer types.
	/// </summary>
	public bool pauseTimers = false;
	
	private Timer timeout;
	/// <summary>
	/// Holds the most recent Unity log entries, oldest first; HandleLog caps it at ten and
	/// SendScreenshot copies the messages into the report body.
	/// </summary>
	private List<LogInfo> logHistory;
	
	/// <summary>
	/// Reset to the current real time in Start after GameManager is initialised, and again by each
	/// PrintLoadTime call.
	/// </summary>
	private static float lastProfileTime = 0;
	/// <summary>
	/// Reports the seconds elapsed since lastProfileTime and then restarts the count, so repeated
	/// calls log intervals; set at 3.2 and called at 8.0, it logs 4.8.
	/// </summary>
	public static void PrintLoadTime()
	{
		DBG.Warning("Info::TotalLoadTime", "Total load time for this build: " + (Time.realtimeSinceStartup - lastProfileTime));
		lastProfileTime = Time.realtimeSinceStartup;
	}
	
	public void Awake() {
		DBG.Enabled = GameSettings.Read.enableLogging;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Application.runInBackground = true;
		// Opens a profile section that Start closes with Pop, so the measured span runs from Awake
		// to the first frame of Start.
		SimpleProfile.Push("GameController.Awake", true);
	}
	
	float nextGarbageCollect = 0;
	
	public IEnumerator Start() {
		SimpleProfile.Pop();
		logHistory = new List<LogInfo>();
		// Subscribed before the rest of Start so log output from the remaining setup is captured.
		Application.logMessageReceived += HandleLog;
		
		GameManager.UI.ShowLoadingScreen(true);
		GameManager.UI.SetLoadingText(LangManager.GetString("gameConnecting"), 2f);
		// Waiting one frame lets the loading screen render before heavier setup begins.
		yield return new WaitForEndOfFrame();
		
		server = gameObject.AddComponent<SFS2XConnector>();
		broker = gameObject.AddComponent<BrokerConnector>();
		// Each connector needs a reference to the other, so both links are set before either is
		// used.
		broker.server = server;
		server.broker = broker;
		
		ActionManager.SetGameController(this);
		GameManager.SetGameController(this);
		
		yield return new WaitForEndOfFrame();
		
		Application.targetFrameRate = GameSettings.Read.androidFrameRate;
		QualitySettings.vSyncCount = (int) GameSettings.Read.androidVSyncCount;		
		RenderSettings.fog = false;
		Time.fixedDeltaTime = GameSettings.Read.fixedDeltaTime;
		
		PrefabManager.NewPool("GameLogic");
		
		if (GameSettings.Read.releaseMode) {
			GameObject fpsDisplay = GameObject.Find("FPSDisplay");
			if (fpsDisplay != null) {
				
				Destroy(fpsDisplay);
			}
			GameObject pingDisplay = GameObject.Find("PingDisplay");
			if (pingDisplay != null) {
				Destroy(pingDisplay);
			}
		}
		
		GameManager.Initialise();
		
		// make sure we never turn off our screen
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		lastProfileTime = Time.realtimeSinceStartup;	

		yield return new WaitForEndOfFrame();

		// init the purchasing system
		PurchaseManager.Init();
		
		// Runs last, after settings, GameManager and purchasing are set up, because the connection
		// starts here.
		server.Initialize();
		GameSettings.Read.resolutionDownScaling.SetResolution(GameManager.Camera.camera);
	}
	
	public void SendBugReport(string text) {
		StartCoroutine(SendScreenshot(text));
	}
	
	void Update() {
		// On Android the back button arrives as Escape; a registered GameManager.BackHandler takes
		// priority over the default quit popup.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (GameManager.BackHandler != null) {
				GameManager.BackHandler();
			} else {
				GameManager.UI.PopupQuit();
			}
		}

		if (Input.GetKeyDown(KeyCode.Keypad1)) {
			GameManager.UI.PopupDisconnect();
		}
	
		float gcRate = GameSettings.Read.garbageCollectEvery;
		if (gcRate > 0 && Time.realtimeSinceStartup >= nextGarbageCollect) {
			nextGarbageCollect = Time.realtimeSinceStartup + gcRate;
		}
		
		GameManager.Update();
		
		// SMOOTH, SYNCED and TIMESCALE_INDEPENDENT timers advance once per rendered frame here,
		// while FIXED timers advance in FixedUpdate.
		if (!this.pauseTimers) {
			Timer.UpdateAll(TimerType.SMOOTH);
			Timer.UpdateAll(TimerType.SYNCED);
			Timer.UpdateAll(TimerType.TIMESCALE_INDEPENDENT);
		}
	}
	
	
	public void FixedUpdate() {
		if (this.pauseTimers) return;
		Timer.UpdateAll(TimerType.FIXED);
	}

	void HandleLog(string logString, string stackTrace, LogType type) {
		LogInfo li = new LogInfo();
		li.logString = logString;
		li.stackTrace = stackTrace;
		li.logType = type;
		logHistory.Add(li);
		// Listeners receive every entry, including ones later trimmed from the history.
		EventManager.OnScenarioEvent(EventManager.LOG, li);
		// Trimming after the add keeps at most ten entries: the eleventh entry pushes the count to
		// 11 and the oldest is dropped.
		if (logHistory.Count > 10) {
			logHistory.RemoveAt(0);
		}
	}
	
	private IEnumerator SendScreenshot(string text) {
		// ReadPixels must run after rendering has finished, otherwise the frame buffer may hold an
		// incomplete image.
		yield return new WaitForEndOfFrame();
		
		int width = Screen.width;
		int height = Screen.height;
		// Captures the whole screen at its current size, with no alpha and no mipmaps.
		Texture2D tex = new Texture2D (width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		
		// Encode texture into PNG
		byte[] bytes = tex.EncodeToPNG();
		// The PNG goes to the parent of persistentDataPath, and the attachment below reads it back
		// from that same path.
		File.WriteAllBytes(Application.persistentDataPath+"/../bug_screenshot.png", bytes);
		
		// destroy it
		DestroyObject(tex);
		
		// send email
		MailMessage mail = new MailMessage();
		string bugTitle = string.IsNullOrEmpty(text) ? "<No Description>" : text;
		// The title and each log line pass through SecurityElement.Escape so markup characters in
		// them cannot break the HTML body.
		string postBody = "<b>"+SecurityElement.Escape(bugTitle)+"</b><br><br>";
		
		foreach (LogInfo log in logHistory) {
			postBody += SecurityElement.Escape(log.logString)+"<br>";
		}
		
		mail.From = new MailAddress("");
		mail.To.Add("");
		mail.Subject = "Bug Report: "+ bugTitle;
		mail.Body = postBody;
		mail.IsBodyHtml = true;
		mail.Attachments.Add(new Attachment(Application.persistentDataPath+"/../bug_screenshot.png", "image/png"));
		
		SmtpClient smtp = new SmtpClient("in-v3.mailjet.com");
		smtp.Host = "in-v3.mailjet.com";
		smtp.EnableSsl = true;
		NetworkCredential NetworkCred = new NetworkCredential("YOUR_SMTP_USER", "YOUR_SMTP_PASSWORD");
		smtp.Credentials = NetworkCred;
		smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
		// SmtpClient.Send is synchronous, so this frame blocks until the message is handed to the
		// server or an exception is thrown.
		smtp.Send(mail);
	}
	
	/// <summary>
	/// Toggles the push connection: when not connected it connects, and when connected it
	/// disconnects only in release mode, otherwise doing nothing.
	/// </summary>
	public void ConnectUser() {
		if (PushEvents.isPlayerConnected) {
			if (GameSettings.Read.releaseMode) {
				PushEvents.DisconnectUser();
			}
		} else {
			PushEvents.ConnectUser();
		}
	}
	
	/// <summary>
	/// Expects data[0] to be the WWW request and data[1] the target texture, which must be a
	/// Texture2D for the image to load into it.
	/// </summary>
	private IEnumerator LoadIntoTexture(List<object> data) {
		Texture texture = data[1] as Texture;
		WWW www = data[0] as WWW;
		yield return www;
		www.LoadImageIntoTexture(texture as Texture2D);
	}
	
	public void LoadFromURL(string url, Texture texture) {
		WWW www = new WWW(url);
		List<object> data = new List<object>();
		data.Add(www);
		data.Add(texture);
		// The string overload of StartCoroutine takes a single argument, so the request and the
		// texture travel together in one list.
		StartCoroutine("LoadIntoTexture", data);
	}
	
	/// <summary>
	/// In walkthrough debug mode the id is used for this session only and is not written to
	/// PlayerPrefs.
	/// </summary>
	public void UpdateUserId(string userId) {
		if (!GameSettings.Read.walkthroughDebug) {
			PlayerPrefs.SetString("UserId", userId);
			PlayerPrefs.Save();
		}
		GameManager.UserId = userId;
	}
	
	/// <summary>
	/// Stores the user id and token, then either restarts the current server connection or asks the
	/// broker for server info to begin a new one.
	/// </summary>
	public void LoadWithCredentials(string userId, string accessToken, bool reloadCurrentConnection = false) {
		if (!GameSettings.Read.walkthroughDebug) {
			PlayerPrefs.SetString("UserId", userId);
		}
		
		// Saved whether or not walkthrough debug mode is on, so other pending PlayerPrefs changes
		// are flushed as well.
		PlayerPrefs.Save();
		
		GameManager.UserId = userId;
		GameManager.AccessToken = accessToken;
		if (reloadCurrentConnection) {
			GameManager.Server.ResetConnection();
			GameManager.Server.Initialize();
		} else {
			broker.SendGetServerInfoRequest();
		}
	}
	
	public void Quit() {
		startGUI.ShowQuit();
	}
	
	public class LogInfo {
		public string logString;
		public string stackTrace;
		public LogType logType;
	}
}
