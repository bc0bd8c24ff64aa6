using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BrokerConnector : CachedMB
{
    ///<summary> Login failure reason sent by the server for banned users. </summary>
    public const string USER_BANNED = "userbanned";

    ///<summary> Connector to the game server. </summary>
    public SFS2XConnector server;

    ///<summary> Storage for last known Facebook login token. </summary>
    public string strLastTokenFB;

    ///<summary> Storage for last known login attempt which worked. </summary>
    public string strLastLogin;

    ///<summary> Storage for last known password attempt which worked. </summary>
    public string strLastPass;

    ///<summary> Storage for last known auth type which should be attempted. </summary>
    public string strCurrentAuthType;

    /// <summary> Timeout timer which prevents input from freezing on long api responses. </summary>
    Timer timeout;

    /// <summary>
    /// Asks the broker which game host to use with no current host and no player; an empty host or
    /// player leaves its parameter out of the query string.
    /// </summary>
    public void SendGetServerInfoRequest()
    {
        SendGetServerInfoRequest(string.Empty, string.Empty);
    }

    public void SendGetServerInfoRequest(string currentHost)
    {
        SendGetServerInfoRequest(currentHost, string.Empty);
    }

    public void SendGetServerInfoRequest(string currentHost, string playerId)
    {
        SimpleProfile.Push("Brkr.SendGetServerInfoRequest");

        #region Send Request

        // Send request to server
        string url = GameSettings.Broker.GetServerUrl();
        string qs = string.Empty;

        // Current host
        if (currentHost != string.Empty)
        {
            // Every parameter is added with a leading '&', so the query starts "?&host=..."; the
            // broker has to accept an empty first pair.
            qs += "&host=" + currentHost;
        }

        // Player ID
        if (playerId != string.Empty)
        {
            qs += "&player=" + playerId;
        }

        // Add query string if exists
        if (qs != string.Empty)
        {
            url += "?" + qs;
        }

        // Send
        WWW www = new WWW(url);

        // Stopping by name before starting means only the newest server-info request is watched;
        // an older one still in flight is never handled.
        StopCoroutine("WaitForServerInfoRequest");
        StartCoroutine("WaitForServerInfoRequest", www);

        #endregion
    }

    /// <summary>
    /// Runs as a coroutine so the frame is not blocked while the request is pending; the profile
    /// section opened by SendGetServerInfoRequest is closed here whether the request succeeds or
    /// fails.
    /// </summary>
    IEnumerator WaitForServerInfoRequest(WWW www)
    {
        yield return www;

        SimpleProfile.Pop();

        // check for errors
        if (www.error == null)
        {
            ServerInfoRequestSucceeded(www);
        }
        else
        {
            ServerInfoRequestFailed();
        }
    }

    private void ServerInfoRequestFailed()
    {
        GameManager.UI.PopupDisconnect("Broker :: Failed to get host info");
    }

    private void ServerInfoRequestSucceeded(WWW www)
    {
        // Deserialize returns null for text that is not JSON, and the cast yields null for a JSON
        // value that is not an object; both cases fall through to the failure popup below.
        var j = Json.Deserialize(www.text) as Dictionary<string, object>;

        // Host not found - a user entry is waiting for playerId?
        if (j == null || !j.ContainsKey("host"))
        {
            ServerInfoRequestFailed();
            return;
        }

        // Host info found!
        string host = j["host"].ToString();

        // Same server, no reconnect necessary...
        if (string.IsNullOrEmpty(host) || server.IsConnectedTo(host))
        {
            // An empty host, or one we are already connected to, reuses the live connection and
            // only continues the pending room join.
            server.ContinueJoinRoomRequest();
        }
        else
        {
            // "zone" and "port" are read without a key check, so a response that names a new host
            // must include both or this throws.
            server.SetGameZone(j["zone"].ToString());
            server.Connect(host, Convert.ToInt32(j["port"]));
        }
    }

    /// <summary>
    /// Builds device credentials from PlayerPrefs, generating a GUID for a missing or empty login
    /// or pass, or for both when newId is set. A Facebook token is used when logged in, unless
    /// skipFacebook is set.
    /// </summary>
    public void SendLoginRequest(bool newId = false, bool skipFacebook = false)
    {
        DBG.Error("BrokerConnector::SendLoginRequest", "Send Login Request, SkipFacebook: " + skipFacebook);

        // Walkthrough user/pass
        if (GameSettings.Read.walkthroughDebug)
        {
            // The walkthrough account is built only from the walkthrough id, so every walkthrough
            // session with the same id shares one login.
            SendLoginRequest("walkthrough." + GameSettings.Read.walkthroughId, "walkthrough.pass." + GameSettings.Read.walkthroughId);
            return;
        }

        // Pull user/pass
        string strLogin = PlayerPrefs.GetString("UserLogin", string.Empty);
        string strPass = PlayerPrefs.GetString("UserPass", string.Empty);

        // Generate new user/pass
        if (newId || !PlayerPrefs.HasKey("UserLogin") || string.IsNullOrEmpty(strLogin))
        {
            strLogin = System.Guid.NewGuid().ToString();
        }

        if (newId || !PlayerPrefs.HasKey("UserPass") || string.IsNullOrEmpty(strPass))
        {
            strPass = System.Guid.NewGuid().ToString();
        }

        // don't allow empty user/pass
        if (string.IsNullOrEmpty(strLogin) || string.IsNullOrEmpty(strPass))
        {
            // GUIDs are never empty, so this only guards against the earlier branches changing.
            DBG.Error("BrokerConnector::SendLoginRequest", "Attempt to login with empty user or empty pass!");
            return;
        }

        // Check for Facebook... if not done through first request...
        if (!skipFacebook && GameManager.Facebook.IsLoggedIn())
        {
            DBG.Warning("BrokerConnector::SendLoginRequest", "Logging in with Facebook credentials this session...");
            SendLoginRequest(strLogin, strPass, GameManager.Facebook.GetAccessToken());
            return;
        }

        SendLoginRequest(strLogin, strPass);
    }

    /// <summary>
    /// Stores the credentials before sending, so the "hw" branch below reads the fields that were
    /// just set. If no reply handler clears it, a 10 second timer sends the parameterless request
    /// again, which rereads PlayerPrefs.
    /// </summary>
    public void SendLoginRequest(string login, string pass, string tokenFB = null)
    {
        DBG.Error("BrokerConnector::SendLoginRequest", "Send Login Request, Login: " + login + " TokenFB: " + (tokenFB == null ? "NULL" : "SET"));

        // Keep login info for later
        UpdateLoginCredentials(login, pass, tokenFB);

        #region Send Request

        // Send request to server
        Dictionary<string, object> json = new Dictionary<string, object>();
        Dictionary<string, string> post = new Dictionary<string, string>();

        // set action type
        json["version"] = GameSettings.Read.versionCode.ToString();
        json["action"] = "auth";

        // Facebook or Hardware
        if (!string.IsNullOrEmpty(tokenFB))
        {
            json["fbAccessToken"] = tokenFB;
            json["type"] = "fb";
        }
        else
        {
            json["type"] = "hw";
            json["login"] = strLastLogin;
            json["pass"] = strLastPass;
        }

        // turn json into string
        post["json"] = Json.Serialize(json);

        // Send POST request to server
        string url = GameSettings.Broker.GetAuthUrl();

        POST(url, post, "WaitForLoginRequest");

        // Set a timeout
        ClearTimeoutTimer();
        // Timer(10, 1, ...) is taken here as one firing after 10 seconds; replacing the old timer
        // first keeps at most one retry pending.
        timeout = new Timer(10, 1, delegate { SendLoginRequest(); });

        #endregion
    }

    /// <summary>
    /// Same as above, but uses last login/pass!
    /// </summary>
    public void DoFacebookLoginSwitch(string tokenFB)
    {
        #region Send Request

        // Send request to server
        Dictionary<string, object> json = new Dictionary<string, object>();
        Dictionary<string, string> post = new Dictionary<string, string>();

        // set action type
        json["action"] = "changeauth";
        json["type"] = "fb";

        // Facebook
        json["fbAccessToken"] = tokenFB;
        // Sends the current device login and pass with the token so the broker can link the
        // Facebook account to this device account.
        json["login"] = strLastLogin;
        json["pass"] = strLastPass;

        // turn json into string
        post["json"] = Json.Serialize(json);

        // Send POST request to server
        string url = GameSettings.Broker.GetAuthUrl();

        // This request sets no timeout, yet its handlers still clear the timer, which also cancels
        // a pending login retry.
        POST(url, post, "WaitForFacebookSwitch");

        #endregion
    }

    /// <summary>
    /// Updates current session's login credentials.  Do this after every new login request!
    /// </summary>
    /// <param name="login">Your login, as you.  It's tricky </param>
    /// <param name="pass">The pass. It's tricky.</param>
    /// <param name="tokenFB">Facebook token.  If this is set, then that's all that matters.</param>
    public void UpdateLoginCredentials(string login, string pass, string tokenFB = null)
    {
        // A null tokenFB clears the stored token, so SaveNewAuthType sends no token after a
        // device-only login.
        strLastTokenFB = tokenFB;
        strLastLogin = login;
        strLastPass = pass;

        // Walkthrough logins stay in memory only, so they never replace the player's saved device
        // credentials.
        if (!GameSettings.Read.walkthroughDebug)
        {
            PlayerPrefs.SetString("UserLogin", login);
            PlayerPrefs.SetString("UserPass", pass);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// "success", "accessToken" and "userId" are read without key checks; a success response
    /// missing one of them throws.
    /// </summary>
    private void OnFacebookLoginSwitchSuccess(WWW www)
    {
        var j = Json.Deserialize(www.text) as Dictionary<string, object>;

        ClearTimeoutTimer();

        #region Null Response

        if (j == null)
        {
            DBG.Error("BrokerConnector::OnFacebookLoginSwitchSuccess", "No JSON data, or data is corrupted..");
            OnFacebookLoginSwitchFailed(www);
            return;
        }

        #endregion

        #region Response was success ... time to log in

        // Login success, on to the game!
        if (j["success"].ToString() == "true")
        {
            // Retrieve and update creds
            string accessToken = j["accessToken"].ToString();
            string newUserId = j["userId"].ToString();

            // Same user ID, just continue with login...
            if (newUserId == GameManager.UserId)
            {
                DBG.Warning("BrokerConnector::OnFacebookLoginSwitchSuccess", "Facebook credential switch successful, sending login request...");

                GameManager.Controller.LoadWithCredentials(newUserId, accessToken, true);
                return;
            }

            // Prompt user to switch onto a new user ID...			
            DBG.Warning("BrokerConnector::OnFacebookLoginSwitchSuccess", "Facebook credential switch successful, new credentials given...");

            GameManager.UI.ShowFacebookConfirm(

                // If Yes
                delegate
                {
                    // Either answer ends in a full reconnect. Yes adopts the Facebook account's
                    // user id first; No logs out of Facebook so the reconnect uses device
                    // credentials.
                    GameManager.Controller.UpdateUserId(newUserId);
                    GameManager.Server.ResetConnection();
                    GameManager.Server.Initialize(false);
                },

                // If No
                delegate
                {
                    GameManager.Facebook.Logout();
                    GameManager.Server.ResetConnection();
                    GameManager.Server.Initialize(false);
                }

            );
        }

        #endregion

        #region Response was failure

        else
        {
            OnFacebookLoginSwitchFailed(www);
        }

        #endregion
    }

    private void OnFacebookLoginSwitchFailed(WWW www)
    {
        GameManager.UI.PopupDisconnect("Broker :: Failed Facebook login");

        ClearTimeoutTimer();
    }

    /// <summary>
    /// Safe to call when no timer is set. Every reply handler calls it so a late retry cannot fire
    /// after a response.
    /// </summary>
    public void ClearTimeoutTimer()
    {
        if (timeout != null)
        {
            timeout.Remove();
            timeout = null;
        }
    }

    public void SaveNewAuthType(string type)
    {
        // Send request to server
        Dictionary<string, object> json = new Dictionary<string, object>();
        Dictionary<string, string> post = new Dictionary<string, string>();

        // set action type
        json["action"] = "changeauth";
        json["type"] = type;

        // Add Facebook AccessToken?
        if (!string.IsNullOrEmpty(strLastTokenFB))
        {
            // The token goes under "accessToken" here, while the login and switch requests use
            // "fbAccessToken".
            json["accessToken"] = strLastTokenFB;
        }

        // Add APW Credentials
        json["login"] = strLastLogin;
        json["pass"] = strLastPass;

        // turn json into string
        post["json"] = Json.Serialize(json);

        // Send POST request to server
        string url = GameSettings.Broker.GetAuthUrl();
        // Sent without a wait method, so the reply is never read.
        POST(url, post);
    }

    private void LoginRequestFailed()
    {
        GameManager.UI.PopupDisconnect("Broker :: Failed login to server");

        ClearTimeoutTimer();
    }

    private void LoginRequestSucceeded(WWW www)
    {
        var j = Json.Deserialize(www.text) as Dictionary<string, object>;

        ClearTimeoutTimer();

        #region Null Response

        if (j == null)
        {
            DBG.Error("BrokerConnector::LoginRequestSucceeded", "No JSON data, or data is corrupted..");
            LoginRequestFailed();
            return;
        }

        #endregion

        #region Response was success

        // "success" must be present on every response; only the string "true" counts as success.
        if (j["success"].ToString() == "true")
        {
            // Load up and connect....
            GameManager.Controller.LoadWithCredentials(j["userId"].ToString(), j["accessToken"].ToString(), false);
        }

        #endregion

        #region Response was failure

        else if (j.ContainsKey("reason"))
        {
            string reason = j["reason"].ToString();

            if (reason == USER_BANNED)
            {
                GameManager.UI.ShowUserBanned();
                return;
            }

            else if (reason == "maintenancemode")
            {
                GameManager.UI.PopupMaintenance();
                return;
            }

            else if (reason == "userexists")
            {
                // Retry with newly generated credentials
                SendLoginRequest(true);
                return;
            }

            else if (reason == "invalidlogin" && GameManager.Facebook.IsLoggedIn())
            {
                // Logs out of Facebook so the next attempt falls back to device credentials.
                // LoginRequestFailed below shows a second disconnect popup.
                GameManager.Facebook.Logout();
                GameManager.UI.PopupDisconnect("Broker :: Facebook login invalid");
            }

            // Every other reason, including an unrecognised one, ends as a generic login failure.
            LoginRequestFailed();
        }

        else
        {
            LoginRequestFailed();
        }

        #endregion
    }

    /// <summary>
    /// Outside release mode the message is also echoed in cyan to the in-game console and the Unity
    /// log; the POST is sent in every build.
    /// </summary>
    public void LogToServer(string message, string type = "log")
    {
        if (!GameSettings.Read.releaseMode)
        {
            string m = "<color=cyan>Server log :: " + message + "</color>";

            GameManager.UI.ConsoleLog(ConsoleLogType.LOG, m);
            Debug.Log(m);
        }

        string url = GameSettings.Broker.url + "/logger/";

        // Send request to server
        Dictionary<string, string> post = new Dictionary<string, string>();

        post["user"] = GameManager.UserId;
        post["type"] = type;
        post["msg"] = message;

        POST(url, post);
    }

    /// <summary>
    /// Sends the post request without waiting...
    /// </summary>
    WWW POST(string url, Dictionary<string, string> post)
    {
        return POST(url, post, string.Empty);
    }

    /// <summary>
    /// Calls a post request, and sets a coroutine to watch
    /// </summary>
    WWW POST(string url, Dictionary<string, string> post, string waitMethod)
    {
        // Every value is sent as a form field; the JSON requests put their whole payload under the
        // single "json" field.
        WWWForm _Form = new WWWForm();

        // SET FORM DATA
        foreach (KeyValuePair<string, string> post_arg in post)
        {
            _Form.AddField(post_arg.Key, post_arg.Value);
        }

        // SEND WWW REQUEST
        WWW www = new WWW(url, _Form);

        // An empty wait method means fire-and-forget. Otherwise an earlier coroutine with the same
        // name is stopped, so only the latest reply for that handler is processed.
        if (waitMethod != string.Empty)
        {
            StopCoroutine(waitMethod);
            StartCoroutine(waitMethod, www);
        }

        return www;
    }

    IEnumerator WaitForFacebookSwitch(WWW www)
    {
        yield return www;

        // check for errors
        if (www.error == null)
        {
            OnFacebookLoginSwitchSuccess(www);
        }
        else
        {
            OnFacebookLoginSwitchFailed(www);
        }
    }


    IEnumerator WaitForLoginRequest(WWW www)
    {
        yield return www;

        // check for errors
        if (www.error == null)
        {
            LoginRequestSucceeded(www);
        }
        else
        {
            LoginRequestFailed();
        }
    }

}
