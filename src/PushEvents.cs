/*
 * Handles push-notification registration and Google Play Games sign-in for a single object that
 * persists across scenes. Awake publishes the instance, Start subscribes handlers to the messaging
 * and games-service manager events, and OnDestroy removes the same handlers. Register sends a
 * changed app id through unregistration, and the unregistration callback then registers again. A
 * successful registration forwards the id to ActionManager and saves it. ConnectUser signs out any
 * connected player before it authenticates; a successful sign-in sets isPlayerConnected, and a
 * failed one raises GetPlayerAuthDataCompletedEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using com.raldaRex.dv8;
using com.raldaRex.dv8.net;
using com.raldaRex.dv8.game;
using Prime31;

public class PushEvents : MonoBehaviour
{
    /// <summary>
    /// Only AuthenticationSucceededEvent sets this and only DisconnectUser clears it, so it follows
    /// the last sign-in callback that was received.
    /// </summary>
    public static bool isPlayerConnected;
	public static PushEvents Instance = null;

	public delegate void GetPlayerAuthDataCompletedEventHandler(AuthResult result);
	public event GetPlayerAuthDataCompletedEventHandler GetPlayerAuthDataCompletedEvent;
    public static void Register()
    {
        string lastGcmId = PlayerPrefs.GetString("gcmId", string.Empty);

        // If "A" is stored and "B" is configured, this unregisters and
        // UnregistrationSucceededEvent registers "B". An empty stored id, as on first run, or a
        // matching id registers directly.
        if (lastGcmId != GameSettings.Read.gcmAppId && lastGcmId != string.Empty)
        {
            GoogleCloudMessaging.unRegister();
        }
        else
        {
            PlayerPrefs.SetString("gcmId", GameSettings.Read.gcmAppId);
            PlayerPrefs.Save();
            GoogleCloudMessaging.register(GameSettings.Read.gcmAppId);
            GoogleCloudMessaging.checkForNotifications();
        }
    }

    private static Dictionary<string, object> authData;
    public static void ConnectUser()
    {
        // Signing out first means isPlayerConnected stays false until the new authentication
        // succeeds.
        DisconnectUser();
        PlayGameServices.authenticate();
	}
    public static void DisconnectUser()
    {
        if (isPlayerConnected)
        {
            PlayGameServices.signOut();
            isPlayerConnected = false;
        }
    }
   
    void OnDestroy()
    {
        GoogleCloudMessagingManager.notificationReceivedEvent -= NotificationReceivedEvent;
        GoogleCloudMessagingManager.registrationSucceededEvent -= RegistrationSucceededEvent;
        GoogleCloudMessagingManager.unregistrationFailedEvent -= UnregistrationFailedEvent;
        GoogleCloudMessagingManager.registrationFailedEvent -= RegistrationFailedEvent;
        GoogleCloudMessagingManager.unregistrationSucceededEvent -= UnregistrationSucceededEvent;
        GPGManager.authenticationSucceededEvent -= AuthenticationSucceededEvent;
        GPGManager.authenticationFailedEvent -= AuthenticationFailedEvent;
    }
    private void NotificationReceivedEvent(Dictionary<string, object> dict)
    {


    }
    private static string registrationId;
    /// <summary>
    /// The id is kept statically, sent through ActionManager, and saved under "PushId".
    /// </summary>
    private void RegistrationSucceededEvent(string regId)
    {
        registrationId = regId;

        ActionManager.DoRequestUpdatePushData(regId);
        PlayerPrefs.SetString("PushId", regId);
        PlayerPrefs.Save();
    }
    private void UnregistrationFailedEvent(string error)
    {

    }
    private void RegistrationFailedEvent(string error)
    {

    }

    /// <summary>
    /// This completes Register's changed-id path. Saving the new id lets the next Register call
    /// take the direct branch.
    /// </summary>
    private void UnregistrationSucceededEvent()
    {
        PlayerPrefs.SetString("gcmId", GameSettings.Read.gcmAppId);
        PlayerPrefs.Save();
        GoogleCloudMessaging.register(GameSettings.Read.gcmAppId);
        GoogleCloudMessaging.checkForNotifications();
    }
    void AuthenticationSucceededEvent(string userId)
    {
        isPlayerConnected = true;
    }

    void AuthenticationFailedEvent(string error)
    {
        // Both branches dispatch the same not-logged-in Google result, so any error string reaches
        // listeners in the same way.
        if (error.IndexOf("SIGN_IN_REQUIRED") > -1)
        {
            DispatchGetPlayerAuthDataCompletedEvent(new AuthResult(AuthResult.STATUS_NOT_LOGGED_IN, AuthResult.AUTH_TYPE_GOOGLE));
        }
        else
        {         
             DispatchGetPlayerAuthDataCompletedEvent(new AuthResult(AuthResult.STATUS_NOT_LOGGED_IN, AuthResult.AUTH_TYPE_GOOGLE)); 
        }
    }

    private void DispatchGetPlayerAuthDataCompletedEvent(AuthResult result)
    {
        // With no subscriber the event is null, and the result is dropped.
        if (GetPlayerAuthDataCompletedEvent != null)
            GetPlayerAuthDataCompletedEvent(result);
    }
    void Start()
    {
        DBG.Log("PushEvents::Start: Client is UNITY_ANDROID");
        GoogleCloudMessagingManager.notificationReceivedEvent += NotificationReceivedEvent;
        GoogleCloudMessagingManager.registrationSucceededEvent += RegistrationSucceededEvent;
        GoogleCloudMessagingManager.unregistrationFailedEvent += UnregistrationFailedEvent;
        GoogleCloudMessagingManager.registrationFailedEvent += RegistrationFailedEvent;
        GoogleCloudMessagingManager.unregistrationSucceededEvent += UnregistrationSucceededEvent;
        GPGManager.authenticationSucceededEvent += AuthenticationSucceededEvent;
        GPGManager.authenticationFailedEvent += AuthenticationFailedEvent;

        PurchaseManager.Init();
    }
    static bool _pollIosToken;

    /// <summary>
    /// Each copy that wakes replaces Instance. DontDestroyOnLoad keeps this object, and the
    /// subscriptions made in Start, alive across scene loads.
    /// </summary>
    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
    }
}
