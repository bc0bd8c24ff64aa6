/*
 * A hidden dialog whose title and body are localised once, on Awake, to show a reconnecting
 * message.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;

public class DialogReconnecting: DialogBaseUI {
	[Header("Components")]
	public Text titleText;
	public Text contentText;

	private void Awake() {
		gameObject.SetActive(false);
		Langify(titleText, "reconnectingTitle");
		Langify(contentText, "reconnectingDesc");
	}
}
