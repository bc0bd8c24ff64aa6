using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;

/// <summary>
/// Confirm, cancel and rotate buttons over the object being moved or placed. The rotate button
/// shows only with showAll (placing a new object); confirm is interactive only while the object
/// can stand where it is. The buttons' tokens are the ones the purchase scenario points at.
/// </summary>
public class MapMoveController : MapObjectUI {
	[Header("Buttons")]
	public Button confirmButton;
	public Button cancelButton;
	public Button rotateButton;

	public void Initialise(GridObject target, bool showAll) {
		Initialise(target);

		rotateButton.gameObject.SetActive(showAll);

		UIManager.SetOnClick("MoveModeOkay", confirmButton, (Button btn) => {
			if (SelectionManager.ConfirmMovement()) {
				GameManager.UI.HideMoveMode();
			}
		});

		UIManager.SetOnClick("MoveModeCancel", cancelButton, (Button btn) => {
			if (SelectionManager.CancelMovement()) {
				GameManager.UI.HideMoveMode();
			}
		});

		UIManager.SetOnClick("MoveModeRR", rotateButton, (Button btn) => {
			SelectionManager.RotateObject(1);
			UpdateState();
		});

		UpdateState();
	}

	public void UpdateState() {
		confirmButton.interactable = MapManager.CanMoveToPosition(_target, _target.GetPos());
	}
}
