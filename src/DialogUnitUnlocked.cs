/*
 * Shows a dialog describing a newly unlocked unit. Awake builds a lookup from the inspector-set
 * image entries keyed by unit id, localizes the fixed labels and wires the close button.
 * Open(UnitVO) then fills the images and localized description texts for that unit and shows the
 * dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;

public class DialogUnitUnlocked : DialogBaseUI
{
	[Header("Test")]
	public bool testMode = false;
	public string testUnitId;

	[Header("Generic")]
	public Text titleText;
	public Button closeButton;

	[Header("Images")]
	public Image titleImage;
	public Image mainImage;
	public List<UnitImageKV> unitImages;

	[Header("Details")]
	public Text strengthTitle;
	public Text strengthDescription;
	public Text weaknessTitle;
	public Text weaknessDescription;
	public Text bestUseTitle;
	public Text bestUseDescription;

	// Private
	private Dictionary<string, UnitImageKV> _imageLookup;

	[Serializable]
	public class UnitImageKV {
		public string name;
		public string unitId;
		public Sprite titleImage;
		public Sprite portraitOverride;
	}

	// Core
	private void Awake() {
		gameObject.SetActive(false);
		// A later entry with the same unitId overwrites an earlier one, and a null unitId throws
		// here because Dictionary rejects null keys.
		_imageLookup = new Dictionary<string, UnitImageKV>();
		foreach (var data in unitImages) {
			_imageLookup[data.unitId] = data;
		}
		Langify(titleText, "uiUnitUnlocked");
		Langify(strengthTitle, "STRENGTHS");
		Langify(weaknessTitle, "WEAKNESSES");
		Langify(bestUseTitle, "BEST USE");
		if (closeButton != null) {
			UIManager.SetOnClick("CloseUnitUnlocked", closeButton, delegate(Button button) {
				Close();
			});
		}
	}

	// Public
	public void Open(UnitVO vo) {
		// Units with no image entry return early, so the dialog is never shown for them.
		if (!_imageLookup.ContainsKey(vo.id)) {
			return;
		}
		var data = _imageLookup[vo.id];
		titleImage.sprite = data.titleImage;
		// A configured override portrait wins; otherwise the large portrait is fetched by the name
		// the unit reports.
		Sprite portrait = (data.portraitOverride == null) ? InterfaceController.GetPortrait(vo.GetLargePortrait()) : data.portraitOverride;
		mainImage.sprite = portrait;
		
		// Description keys are built by appending the unit id, so an id "abc" reads the key
		// "uiUnitUnlockedStrengths_abc".
		Langify(strengthDescription, "uiUnitUnlockedStrengths_" + vo.id);
		Langify(weaknessDescription, "uiUnitUnlockedWeaknesses_" + vo.id);
		Langify(bestUseDescription, "uiUnitUnlockedBestUse_" + vo.id);
		Open();
	}
}
