using UnityEngine;
using Prime31;

using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;
using DBG=UnityEngine.DBG;

namespace com.raldaRex.dv8.game {

/// <summary>
/// Handles Facebook sign-in through the Prime31 plugin and passes the token to the game broker.
/// </summary>
public class FacebookService : BaseService {

  // login state
  private bool isLoggedIn;
  
  /// Default constructor
  public FacebookService() {
    // setup event handlers
    FacebookManager.sessionOpenedEvent += OnSessionOpened;
    // A failed login falls back to initialising the server with false.
    FacebookManager.loginFailedEvent += (error) => {
      DBG.Error("FacebookService::", "Unable to login to facebook (" + error.ToString() + ")!");
      isLoggedIn = false;
      GameManager.Server.Initialize(false);
      return;
    };
  }

  /// Is true if this service is running
  public override bool IsActive() { return true; }

  /// Must be called before connecting to the game broker
  public void Init() {
    // Session validity is read straight after init to detect an existing login.
    FacebookCombo.init();
    isLoggedIn = FacebookCombo.isSessionValid();
  }

  /// Starts the facebook login process, after which the game will transition to the main screen
  public void Login() {
    FacebookCombo.login();
  }

  /// Closes the user's facebook login, after which the game will restart and return to the login splash screen
  public void Logout() {
    FacebookCombo.logout();
    // The state is cleared before the connection is reset and the server is re-initialised with
    // true.
    isLoggedIn = false;
    GameManager.Server.ResetConnection();
    GameManager.Server.Initialize(true);
  }

  /// If the user is already logged in, retrieve the accesstoken value
  public string GetAccessToken() {
    return FacebookCombo.getAccessToken();
  }

  /// Is true if the user is already logged into facebook
  public bool IsLoggedIn() {
    return isLoggedIn;
  }

  /// Called when the user has already logged in to facebook and we can pull the token ID
  private void OnSessionOpened() {
    DBG.Warning("FacebookService::OnSessionOpened", "A new Facebook session was opened");

    isLoggedIn = true;

    // login to the game server via the facebook token
    BrokerConnector broker = GameManager.Controller.broker;
    // The broker switches the game login to the Facebook token.
    broker.DoFacebookLoginSwitch(GetAccessToken());
  }
}

} // namespace
