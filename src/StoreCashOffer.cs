using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

/// <summary>
/// Cash pack row with a promotion on it; a promotion that expires shows its time left, which the
/// dialog updates.
/// </summary>
public class StoreCashOffer : StoreCashItem {
	[Header("Offer")]
	public Text offerText;
	public Text timeText;

	[HideInInspector]
	public bool requiresTimerUpdate;

	private PlayerPromoVO _promo;

	/// <summary>
	/// An expiry date of 0 never expires.
	/// </summary>
	public void Populate(CurrencyItemVO currency, PlayerPromoVO promo) {
		_promo = promo;

		offerText.text = promo.promoValue.ToString();
		requiresTimerUpdate = promo.expiryDate > 0;

		if (!requiresTimerUpdate) {
			timeText.text = string.Empty;
		}
	}

	public void UpdateState() {
		int timeLeft = Mathf.Max(_promo.expiryDate - GameManager.GetTime(), 0);
		timeText.text = GameUtil.GetTimeLeftText(timeLeft, false);
	}
}
