/*
 * Drives a loading screen: a fill bar that only moves forward while loading reports percentages,
 * plus the game version, any stored user id and a random localized tip, all filled in once in
 * Awake. Open forces the bar back to empty before the base dialog opens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using _L = com.raldaRex.dv8.game.L;

public class DialogLoading : DialogBaseUI {

	[Header("References")]
	public Image barImage;
	public Text loadingText;
	public Text tipOfDayText;

	public Text buildText;
	public Text copyrightText;

	private float _defaultBarW;

	private float _currentProgress;
	private bool _transitioning;

	// ------------------------------------------------------------------------
	public override void Open() {
		SetProgress(0f, true);

		_transitioning = false;

		base.Open();
	}
	// ------------------------------------------------------------------------
	public float GetProgress() {
		return _currentProgress;
	}
	// ------------------------------------------------------------------------
	public void SetProgress(float progress, bool forceUpdate = false) {
		if (!forceUpdate && progress < _currentProgress)
			return;

		_currentProgress = progress;
		if (!_transitioning && progress == 100)
			_transitioning = true;

		barImage.fillAmount = progress / 100;
	}
	// ------------------------------------------------------------------------
	#region Unity
	void Awake() {
		loadingText.text = _L.S("loaderLoading");

		string versionText = GameSettings.Read.gameVersion;

		// The user id is appended only when one is stored, giving the version followed by the id
		// in parentheses.
		string userId = PlayerPrefs.GetString("UserId");
		if (!String.IsNullOrEmpty(userId))
			versionText += " (UserId: " + userId + ")";

		buildText.text = versionText;

		tipOfDayText.text = _L.S("loadingTip_" + GameUtil.GetRandom(1, GameSettings.Read.numLoaderTips));
	}
	#endregion
}
