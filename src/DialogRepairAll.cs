/*
 * Offers an instant repair of all base damage. The repair button sends a repair-all request and
 * closes the dialog, and the cost label is refreshed from the game manager on Open and every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;

public class DialogRepairAll: DialogBaseUI {
	[Header("Text")]
	public Text titleText;
	public Text displayText;
	public Text closeButtonNoText;	//! not all dialogs have this button
	public Text repairButtonText;
	public Text repairButtonCost;

	[Header("Buttons")]
	public Button closeButton;
	public Button closeButtonNo;
	public Button repairButton;

	void Awake() {
		gameObject.SetActive(false);
		Langify(titleText, "repairAllDamage");
		Langify(displayText, "baseDamagedByAttack");
		Langify(repairButtonText, "buttonInstantRepair");

		// The second close button is optional. When present, it gets a free-repairs label and
		// simply closes the dialog.
		if(closeButtonNo != null) {
			Langify(closeButtonNoText, "buttonFreeRepairs");
			UIManager.SetOnClick("RepairAllClose", closeButtonNo, cls2 => {
				Close();
			});
		}

		UIManager.SetOnClick("RepairAllClose", closeButton, cls => {
			Close();
		});

		UIManager.SetOnClick("InstantRepairButton", repairButton, (btn) => {
			ActionManager.DoRequestRepairAll();
			Close();
		});

		SetCloseDetector();
	}

	public override void Open() {
		// Update runs before base.Open so the cost is current on the first frame shown.
		Update();
		base.Open();
	}

	void Update() {
		repairButtonCost.text = "" + GameManager.GetRepairAllCost();
	}
}
