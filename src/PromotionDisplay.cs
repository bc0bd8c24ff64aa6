using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

/// <summary>
/// HUD panel for the player's current promotion: its value and, for a promotion that expires, the
/// time left, counted down while it is shown.
/// </summary>
public class PromotionDisplay : MonoBehaviour {
	[Header("References")]
	public GameObject container;
	public Text valueText;
	public Text timeText;

	private PlayerPromoVO _promo;

	public void Initialise() {
		if (container == null) {
			container = gameObject;
		}

		Hide();
	}

	/// <summary>
	/// A null promotion hides the panel.
	/// </summary>
	public void Show(PlayerPromoVO promo) {
		_promo = promo;

		if (promo == null) {
			Hide();
			return;
		}

		valueText.text = promo.promoValue.ToString();
		UpdateTime();

		container.SetActive(true);
	}

	public void Hide() {
		_promo = null;
		container.SetActive(false);
	}

	/// <summary>
	/// An expiry date of 0 never expires, so no time is shown for it.
	/// </summary>
	private void UpdateTime() {
		if (_promo.expiryDate == 0) {
			timeText.text = string.Empty;
		} else {
			int timeLeft = Mathf.Max(_promo.expiryDate - GameManager.GetTime(), 0);
			timeText.text = GameUtil.GetTimeLeftText(timeLeft, false);
		}
	}

	private void Update() {
		if (_promo != null) {
			UpdateTime();
		}
	}
}
