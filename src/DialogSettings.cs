/*
 * Ties toggle buttons to named settings in the settings manager: audio, graphics, tile selection,
 * camera sensitivity, notifications, and Facebook and Google login. Labels and most click handlers
 * are set up once, on the first initialise event after Awake, so that event must fire before the
 * dialog is used. Each click writes its setting and saves at once. Setting-changed events redraw
 * the graphics toggle and keep the all-notifications toggle consistent with the three individual
 * ones. Notification settings are gathered into a map on the first Open, and that map is sent to
 * the server on every Close.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

public class DialogSettings: DialogBaseUI {
	[Header("Sensitivity Settings")]
	public float lowSensitivtyValue;
	public float mediumSensitivtyValue;
	public float highSensitivtyValue;

	[Header("Headings")]
	public Text titleText;
	public Text audioHeadingText;

	[Header("Music")]
	public Text musicText;
	public ButtonToggle musicToggle;

	[Header("Sound Effects")]
	public Text sfxText;
	public ButtonToggle sfxToggle;

	[Header("Graphics")]
	public Text graphicsText;
	public ButtonToggle graphicsToggle;

	[Header("Sensitivity")]
	public Text sensivityHeadingText;

	[Space(5)]
	public Text lowToggleText;
	public ButtonToggle lowToggle;
	[Space(5)]
	public Text mediumToggleText;
	public ButtonToggle mediumToggle;
	[Space(5)]
	public Text highToggleText;
	public ButtonToggle highToggle;

	[Header("Notification")]
	public Text notificationHeadingText;

	[Space(5)]
	public Text notificationToggleText;
	public ButtonToggle notificationToggle;

	[Space(5)]
	public Text buildNotifyToggleText;
	public ButtonToggle buildNotifyToggle;

	[Space(5)]
	public Text trainNotifyToggleText;
	public ButtonToggle trainNotifyToggle;

	[Space(5)]
	public Text attackNotifyToggleText;
	public ButtonToggle attackNotifyToggle;
	/// <summary>
	/// These strings are the keys of the notification map sent to the server.
	/// SetNotificationDelegate pairs each one with a local notification setting.
	/// </summary>
	public class ServerSettingsEnum {
		public static string ALL = "all";				//Notify for all events
		public static string BATTLE = "battle";			//Notify when attacked
		public static string TRAIN_QUEUE = "trainQueue";		//Notify when training queue complete
		public static string CONSTRUCTION = "construction";		//Notify when construction build times complete
	}

	[Header("Selection")]
	public Text selectTileText;
	public ButtonToggle selectTileToggle;

	[Header("Facebook Login")]
	public Text facebookHeadingText;
	public ButtonToggle facebookToggle;
	public Text facebookConnectedText;
	public Text facebookDisconnectedText;

	[Header("Google Login")]
	public Text googleHeadingText;
	public ButtonToggle googleToggle;
	public Text googleConnectedText;
	public Text googleDisconnectedText;

	/// <summary>
	/// Filled on the first Open. It maps each server key to the same BoolSetting object that its
	/// toggle writes, so the values read at Close reflect the latest clicks.
	/// </summary>
	private Dictionary<string, BoolSetting> _serverSettings;

	void Awake() {
		gameObject.SetActive(false);
		SetCloseDetector();

		// Both handlers remain subscribed while the dialog is hidden, so setting changes are
		// tracked even when it is closed.
		EventManager.event_Initialise += OnInitialise;
		EventManager.event_SettingChanged += OnSettingChanged;
	}

	private void OnInitialise() {
		// The handler removes itself first, so labels and click handlers are set up only once even
		// if initialise fires again.
		EventManager.event_Initialise -= OnInitialise;
		Langify(titleText, "uiSettingsDialog");					//Title

		Langify(audioHeadingText, "uiAudio");					//Audio
		Langify(sensivityHeadingText, "uiSensitivity");				//Sensitivity
		Langify(facebookHeadingText, "uiFacebookLogin");			//Facebook Login
		Langify(googleHeadingText, "uiGoogleLogin");					//Google Login

		Langify(sfxText, "uiSFX");								//SFX
		Langify(musicText, "uiMusic");							//Music
		Langify(graphicsText, "uiQuality");						//Graphics
		Langify(selectTileText, "uiSelectByTile");				//Select By Tile
		Langify(facebookConnectedText, "uiConnected");				//Connected
		Langify(facebookDisconnectedText, "uiDisconnected");		//Disconnected
		Langify(googleConnectedText, "uiConnected");				// Connected
		Langify(googleDisconnectedText, "uiDisconnected");			// Disconnected

		Langify(lowToggleText, "uiSettingLow");				//Low
		Langify(mediumToggleText, "uiSettingMedium");			//Medium
		Langify(highToggleText, "uiSettingHigh");				//High

		Langify(notificationToggleText, "uiAllNoticiations");	//Notifications
		Langify(attackNotifyToggleText, "uiAttackNotifications");	//Attack Notifications
		Langify(buildNotifyToggleText, "uiBuildNotifications");	//Build Notifications
		Langify(trainNotifyToggleText, "uiTrainNotifications");	//Train Notifications

		Button closeButton = GameUtil.FindComponent<Button>(transform, "bg/closeButton");
		if(closeButton != null) {
			UIManager.SetOnClick(closeButton, (Button closeBtn) => {
				Close();
			});
		}

		// Effects and Music are float settings used as on and off switches, where any nonzero
		// value counts as on.
		SetToggleDelegate(sfxToggle, SettingsManager.GetSetting<FloatSetting>("Effects"));
		SetToggleDelegate(musicToggle, SettingsManager.GetSetting<FloatSetting>("Music"));
		SetToggleDelegate(graphicsToggle, SettingsManager.GetSetting<BoolSetting>("highSpec"));
		SetToggleDelegate(selectTileToggle, SettingsManager.GetSetting<BoolSetting>("SelectByTile"));

		string lang_on = L.S("uiOn");
		string lang_off = L.S("uiOff");

		sfxToggle.AssignText(lang_on, lang_off);
		musicToggle.AssignText(lang_on, lang_off);
		graphicsToggle.AssignText(lang_on, lang_off);
		notificationToggle.AssignText(lang_on, lang_off);
		attackNotifyToggle.AssignText(lang_on, lang_off);
		buildNotifyToggle.AssignText(lang_on, lang_off);
		trainNotifyToggle.AssignText(lang_on, lang_off);

		// The tile-selection toggle may be absent. SetToggleDelegate already returns early for a
		// null button, and this check guards the label call.
		if(selectTileToggle != null) selectTileToggle.AssignText(lang_on, lang_off);
		SetupSensitivityButtons();
		SetupFacebookButton();
		SetupGoogleGamesButton();
	}

	// Event fires whenever a setting is changed, for graphics / notifications
	private void OnSettingChanged(string setting) {

		// Only highSpec and the four notification keys are handled; any other setting name is
		// ignored here.
		if(setting == "highSpec") {
			bool value = SettingsManager.GetBool(setting);
			graphicsToggle.Toggle(value);

		} else if(setting == "allNotifcations") {
			// All four notification keys go to UpdateNotificationSetting, which treats the all key
			// differently from the individual ones.
			UpdateNotificationSetting(setting);

		} else if(setting == "attackNotifcations") {
			UpdateNotificationSetting(setting);

		} else if(setting == "buildingNotifications") {
			UpdateNotificationSetting(setting);

		} else if(setting == "trainingNotifcations") {
			UpdateNotificationSetting(setting);
		}
	}

	// Setting toggles
	private void SetToggleDelegate(ButtonToggle button, FloatSetting setting) {
		if(button == null) return;

		//Attach delegates to buttons
		UIManager.SetOnClick(button.onState, (obj) => {
			// Either half of the toggle flips the setting. A click writes 1 when the current value
			// is 0 and writes 0 otherwise, so a volume of 0.7 becomes 0 and 0 becomes 1.
			ToggleSetting(button, setting, setting.GetFloat() == 0f, true);
		});
		UIManager.SetOnClick(button.offState, (obj) => {
			ToggleSetting(button, setting, setting.GetFloat() == 0f, true);
		});
		// The initial display shows on for any nonzero value and leaves the stored value untouched
		// because save is false.
		ToggleSetting(button, setting, !(setting.GetFloat() == 0f));
	}

	private void SetToggleDelegate(ButtonToggle button, BoolSetting setting) {
		if(button == null) return;

		//Attach delegates to buttons
		UIManager.SetOnClick(button.onState, (obj) => {
			ToggleSetting(button, setting, !setting.GetBool(), true);
		});
		UIManager.SetOnClick(button.offState, (obj) => {
			ToggleSetting(button, setting, !setting.GetBool(), true);
		});
		ToggleSetting(button, setting, setting.GetBool());
	}

	/// <summary>
	/// Without save, only the button is redrawn. Clicks pass save so the value is written and
	/// persisted immediately.
	/// </summary>
	private void ToggleSetting(ButtonToggle button, FloatSetting setting, bool active, bool save = false) {
		button.Toggle(active);
		if(save) {
			setting.SetValue(active ? 1f : 0f);
			SettingsManager.Save();
		}
	}

	private void ToggleSetting(ButtonToggle button, BoolSetting setting, bool value, bool save = false) {
		button.Toggle(value);
		if(save) {
			setting.SetValue(value);
			SettingsManager.Save();
		}
	}

	// Sensivity toggles

	private void SetupSensitivityButtons() {
		FloatSetting setting = SettingsManager.GetSetting<FloatSetting>("Sensitivity");
		// Handlers go on the off-state buttons only, so a level is chosen by clicking one that is
		// not currently lit.
		SetSensivityDelegate(lowToggle.offState, setting, lowSensitivtyValue);
		SetSensivityDelegate(mediumToggle.offState, setting, mediumSensitivtyValue);
		SetSensivityDelegate(highToggle.offState, setting, highSensitivtyValue);

		// The stored value lights its button without being written back.
		ToggleSensitivity(setting, setting.GetFloat());
	}

	private void SetSensivityDelegate(Button offState, FloatSetting setting, float value) {
		UIManager.SetOnClick(offState, (obj) => {
			ToggleSensitivity(setting, value, true);
		});
	}

	private void ToggleSensitivity(FloatSetting setting, float value, bool save = false) {
		// With low 0.5 and high 2, a value of 0.3 lights low, 1 lights medium and 2.5 lights high.
		// Exactly one of the three buttons is always lit.
		if(value <= lowSensitivtyValue) {
			lowToggle.Toggle(true);
			mediumToggle.Toggle(false);
			highToggle.Toggle(false);

		} else if(value >= highSensitivtyValue) {
			lowToggle.Toggle(false);
			mediumToggle.Toggle(false);
			highToggle.Toggle(true);

		} else {
			lowToggle.Toggle(false);
			mediumToggle.Toggle(true);
			highToggle.Toggle(false);
		}

		if(save) {
			setting.SetValue(value);
			SettingsManager.Save();
		}
	}

	// Facebook toggle

	private void SetupFacebookButton() {
		// This call only shows the current login status. Passing false means nothing logs in or
		// out.
		ToggleFacebookState(facebookToggle, false);
		UIManager.SetOnClick(facebookToggle.onState, (Button onBtn) => {
			ToggleFacebookState(facebookToggle, true);
		});
		UIManager.SetOnClick(facebookToggle.offState, (Button offBtn) => {
			ToggleFacebookState(facebookToggle, true);
		});

		// Login and logout events redraw the toggle whether or not the dialog is open.
		EventManager.event_ScenarioEvent += (string id, object data) => {
			if(id == EventManager.FACEBOOK_LOGIN || id == EventManager.FACEBOOK_LOGOUT) {
				ToggleFacebookState(facebookToggle, false);
			}
		};
	}

	private void ToggleFacebookState(ButtonToggle button, bool clicked = false) {
		// The toggle shows the status read before acting. A click logs out when logged in and logs
		// in otherwise, then closes the dialog, and the redraw for the new status comes from the
		// login or logout event handler.
		bool value = GameManager.Facebook.IsLoggedIn();
		button.Toggle(value);
		if(clicked) {
			if(value) {
				GameManager.Facebook.Logout();
			} else {
				GameManager.Facebook.Login();
			}
			Close();
		}
	}

	// Google games toggle

	private void SetupGoogleGamesButton() {
		// Google login follows the same pattern as Facebook: initial display, click to flip, and a
		// redraw on login or logout events.
		ToggleGoogleGamesState(googleToggle);
		UIManager.SetOnClick(googleToggle.onState, (Button onBtn) => {
			ToggleGoogleGamesState(googleToggle, true);
		});
		UIManager.SetOnClick(googleToggle.offState, (Button offBtn) => {
			ToggleGoogleGamesState(googleToggle, true);
		});

		EventManager.event_ScenarioEvent += (string id, object data) => {
			if(id == EventManager.GOOGLE_LOGIN || id == EventManager.GOOGLE_LOGOUT) {
				ToggleGoogleGamesState(googleToggle);
			}
		};
	}

	private void ToggleGoogleGamesState(ButtonToggle button, bool clicked = false) {
		// A click logs out of Google when logged in and logs in otherwise, then closes the dialog.
		bool value = GameManager.Google.IsLoggedIn();
		button.Toggle(value);
		if(clicked) {
			if(value) {
				GameManager.Google.Logout();
			} else {
				GameManager.Google.Login();
			}
			Close();
		}
	}

	// All the settings that are stored online

	private void IntialiseNotificationToggles() {
		// The null check makes this run once. Notification toggles therefore get their click
		// handlers and initial state only when the dialog is first opened.
		if(_serverSettings == null) {
			// Ignores any local setting that doesn't exist on the server
			_serverSettings = new Dictionary<string, BoolSetting>();

			SetNotificationDelegate(notificationToggle, "allNotifcations", ServerSettingsEnum.ALL);
			SetNotificationDelegate(attackNotifyToggle, "attackNotifcations", ServerSettingsEnum.BATTLE);
			SetNotificationDelegate(buildNotifyToggle, "buildingNotifications", ServerSettingsEnum.CONSTRUCTION);
			SetNotificationDelegate(trainNotifyToggle, "trainingNotifcations", ServerSettingsEnum.TRAIN_QUEUE);
		}
	}

	private void SetNotificationDelegate(ButtonToggle toggle, string name, string serverName) {
		BoolSetting setting = SettingsManager.GetSetting<BoolSetting>(name);
		// The same setting object is stored for the server and bound to the toggle, so toggle
		// clicks change what Close later sends.
		_serverSettings[serverName] = setting;
		SetToggleDelegate(toggle, setting);
	}

	private void UpdateNotificationSetting(string setting) {
		// Two cases change other toggles. Turning all off switches the three individual ones off
		// and saves. Turning any individual one on switches all on and saves. Turning all on or an
		// individual one off changes nothing else.
		bool value = SettingsManager.GetBool(setting);
		if(setting == "allNotifcations") {
			if(!value) {
				// When "All" notifications are off, turn the rest off
				attackNotifyToggle.Toggle(false);
				buildNotifyToggle.Toggle(false);
				trainNotifyToggle.Toggle(false);
				SettingsManager.SetBool("attackNotifcations", false);
				SettingsManager.SetBool("buildingNotifications", false);
				SettingsManager.SetBool("trainingNotifcations", false);
				SettingsManager.Save();
			}

		} else if(value) {
			// When turning on individual notifications, turn on the "All" notifications
			notificationToggle.Toggle(true);
			SettingsManager.SetBool("allNotifcations", true);
			SettingsManager.Save();
		}
	}

	public override void Open() {
		IntialiseNotificationToggles();
		base.Open();
	}

	public override void Close() {
		// The map is sent on every Close, whether or not any notification changed.
		ActionManager.DoRequestUpdateNotificationSettings(_serverSettings);		// Notifications saved on server
		base.Close();
	}
}
