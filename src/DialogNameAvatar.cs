/*
 * Dialog for entering the avatar name. Open pre-fills the field with the current name in upper
 * case, and submit sends the typed text to ActionManager and closes once it reaches minCharacters.
 * The field itself caps input at maxCharacters.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class DialogNameAvatar : DialogBaseUI {

	[Header("Settings")]
	public int minCharacters;
	public int maxCharacters;

	[Header("Components")]
	public Text titleText;
	public Text buttonText;
	public Button submitButton;

	public InputField inputText;

	// ------------------------------------------------------------------------
	void Awake() {
		gameObject.SetActive(false);

		inputText.characterLimit = maxCharacters;

		UIManager.SetOnClick("AvatarNameSubmitButton", submitButton, delegate(Button btn) {
			Submit();
		});
	}

	public override void Open() {
		string avatarName = GameManager.PlayerData.avatarName;
		inputText.text = String.IsNullOrEmpty(avatarName) ? String.Empty : avatarName.ToUpper();

		base.Open();
	}
	
	private void Submit() {
		string input = inputText.text;
		// Input that is too short is ignored and the dialog stays open.
		if (input == null || input.Length < minCharacters)
			return;

		ActionManager.DoRequestSetAvatarName(input);
		Close();
	}
}
