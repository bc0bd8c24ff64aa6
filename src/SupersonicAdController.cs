using UnityEngine;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;


/// <summary>
/// Controller for showing supersonic video rewards.
/// 
/// We skip the offer wall (a list of video assets that give rewards) since we only need rewards when watching
/// a video.  See: http://developers.supersonic.com/en/sdk-documentation/rewarded_video/integrate-unity-sdk/#step-7
/// </summary>
public class SupersonicAdController : CachedMB
{
	private static SupersonicAdController _instance;
	
	/// <summary>
	/// Flag for when the service is initalised.
	/// </summary>
	private bool _isVideoIntialised;
	
	/// <summary>
	/// Flag for when a video can be shown.
	/// </summary>
	private bool _isVideoAvailable;
	
	/// <summary>
	/// Flag for when the SDK has been started and the handlers subscribed.
	/// </summary>
	private bool _isStarted;
	
	#region public static methods
	
	/// <summary>
	/// Creates a object instance. This is done automatically from the game scene.
	/// </summary>
	public static void Create()
	{
		// Only the first call builds the object, and later calls keep the existing instance.
		// SupersonicEvents goes on the same GameObject so SDK callbacks have a receiver.
		if (_instance == null)
		{
			GameObject go = new GameObject("Supersonic Ads");
			_instance = go.AddComponent<SupersonicAdController>();
			go.AddComponent<SupersonicEvents>();
		}
	}
	
	/// <summary>
	/// Initialises the Supersonic SDK.
	/// 
	/// Call after the SupersonicAdController object is instantiated (from Create())
	/// </summary>
	public static void Initialise()
	{
		// Create() must have run first, because _instance is used here without a null check.
		_instance.InitialiseInternal();

	}
	#endregion

	#region private methods

	private void Start ()
	{
		// The Start method is called after the GameScene has loaded from which we instatiate this object.
		InitialiseInternal();
	}

	private void InitialiseInternal()
	{
		if (_isStarted)
		{
			return;
		}
		_isStarted = true;
		Supersonic.Agent.start();
		Supersonic.Agent.shouldTrackNetworkState(true); 
		// The button stays hidden until the SDK reports that a video is available.
		GameManager.UI.ShowVideoAdButton(false);

		// Rewarded video needs the player id, so its init waits for the REFRESH_DATA scenario
		// event.
		EventManager.event_ScenarioEvent += OnGotUserId;
		
		SupersonicEvents.onRewardedVideoAdRewardedEvent += OnRewardEarned;
	}

	private void OnGotUserId(string id, object data)
	{
		if (id == EventManager.REFRESH_DATA)
		{
			// Unsubscribing on the first REFRESH_DATA means later refreshes do not init again
			// through this handler.
			EventManager.event_ScenarioEvent -= OnGotUserId;
			
			if (GameManager.SetupData.useSupersonicAds)
			{
				Supersonic.Agent.initRewardedVideo(GameSettings.Read.ssaAppId, GameManager.PlayerData.id);
			}
		}
	}
	
	/// <summary>
	/// The SDK is told when the app is paused and resumed.
	/// </summary>
	private void OnApplicationPause(bool isPaused) 
	{
	    if( isPaused ) 
		{
	        Supersonic.Agent.onPause();
		} 
		else 
		{
	        Supersonic.Agent.onResume();
		}
	}
	#endregion
	
	#region Event Handlers / Listeners

	private void OnEnable()
	{
		SupersonicEvents.onRewardedVideoInitSuccessEvent += OnVideoInitSuccess;
		SupersonicEvents.onRewardedVideoInitFailEvent += OnVideoInitFailed;
		SupersonicEvents.onVideoAvailabilityChangedEvent += OnVideoAvailabilityChanged;
	}

	private void OnDisable()
	{
		// Remove the event handlers
		SupersonicEvents.onRewardedVideoInitSuccessEvent -= OnVideoInitSuccess;
		SupersonicEvents.onRewardedVideoInitFailEvent -= OnVideoInitFailed;
		SupersonicEvents.onVideoAvailabilityChangedEvent -= OnVideoAvailabilityChanged;
	}
	
	/// <summary>
	/// Fired when the request to initalise rewarded video was completed successfully.
	/// </summary>
	private void OnVideoInitSuccess()
	{
		_isVideoIntialised = true;		
		GameManager.UI.ConsoleLog (ConsoleLogType.ERROR, "Video Ads :: Initialised");
	}
	
	/// <summary>
	/// Fired when the request to initalise rewarded video was completed un-successfully.
	/// </summary>
	/// <param name="error">Description of the failure.</param>
	private void OnVideoInitFailed(SupersonicError error)
	{
		_isVideoIntialised = false;				
		Debug.LogError("SupersonicAdController :: Failed to initialise Rewarded Video component :: reason: " + error.getDescription());
		GameManager.UI.ConsoleLog (ConsoleLogType.ERROR, "Video Ads :: Couldn't initialise");
	}

	private void OnVideoAvailabilityChanged(bool isAvailable)
	{
		_isVideoAvailable = isAvailable;
		GameManager.UI.ConsoleLog (ConsoleLogType.ERROR, "Video Ads :: Video available? " + isAvailable);

		// An available video refreshes the advert button, and an unavailable one hides it.
		if (isAvailable)
		{
			GameManager.UI.UpdateAdvertButton();
		}
		else
		{
			GameManager.UI.ShowVideoAdButton(false);
		}

	}
	
	/// <summary>
	/// Fired after a previously played video finished playing and a reward was earned.
	/// </summary>
	private void OnRewardEarned(SupersonicPlacement placement)
	{
		// A reward that arrives before init succeeded is logged and not granted.
		if (!_isVideoIntialised)
		{
			Debug.Log ("SupersonicAdController :: OnRewardEarned :: Service not initalised?!");
			return;
		}
		
		GameManager.UI.ShowPreVideoAdDialog(false);
		ActionManager.DoRequestVideoWatched();
		GameManager.UI.UpdateAdvertButton();
	}

	#endregion

	#region Getters and Setters
	
	/// <summary>
	/// Flag to indicate if a video is ready to show.
	/// </summary>
	/// <value>
	/// <c>true</c>, if video available; <c>false</c>, otherwise.
	/// </value>
	public static bool IsVideoAvailable
	{
		get
		{
			// This is false rather than throwing when Create() has not run.
			return _instance != null && _instance._isVideoAvailable;
		}
	}

	/// <summary>
	/// Shows the a video, and a reward will be given after the user views it fully.
	/// </summary>
	public static void ShowVideo()
	{
		// Nothing is shown unless the SDK last reported that a video is available.
		if (_instance == null || !_instance._isVideoAvailable)
		{
			Debug.Log ("SupersonicAdController :: ShowVideo :: something went wrong!");
			return;
		}
		
		Supersonic.Agent.showRewardedVideo();
	}
	#endregion
}
