using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.vo;

/// <summary>
/// A unit the player can train: portrait, name and coin cost, with an overlay and its reason while
/// the unit is locked.
/// </summary>
public class TrainItemBuy : MonoBehaviour {
	[Header("Buttons")]
	public Button buyButton;
	public Button infoButton;

	[Header("Details")]
	public Image unitImage;
	public Text nameText;
	public Text costText;

	[Header("Locked")]
	public GameObject lockedContainer;
	public Text lockedText;

	[HideInInspector]
	public UnitVO vo;
	[HideInInspector]
	public int minLevel;

	public void SetData(UnitVO vo, int cost) {
		this.vo = vo;
		minLevel = vo.minLevel;

		nameText.text = vo.GetName();
		costText.text = cost.ToString();
		unitImage.sprite = InterfaceController.GetPortrait(vo.GetPortraitName());
	}

	/// <summary>
	/// A locked unit cannot be bought; the reason is shown on the overlay.
	/// </summary>
	public void SetLocked(bool locked, string reason = null) {
		buyButton.interactable = !locked;
		lockedContainer.SetActive(locked);

		if (locked) {
			lockedText.text = reason;
		}
	}
}
