/*
 * Shared panel for a selected purchasable object. Open activates the panel and fills in the name,
 * portrait and health bar, skipping any that are not assigned. It then starts a timer that calls
 * OnTimerUpdate at the HUD interval. Close hides the panel, stops the timer and, by default,
 * clears the selection. Subclasses change the content by overriding the virtual getters and
 * SetBar.
 */
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

public class BottomBarBase : MonoBehaviour
{

	[Header("Generic Components")]
	public Text nameText;
	public Text barText;
	public Image barImage;
	public Image objectImage;

	protected bool _hasBar;

	private Timer _timer;

	#region Timer

	/// <summary>
	/// Returns early when a timer exists, so a repeated Open does not add a second timer. It also
	/// calls OnTimerUpdate once straight away instead of waiting a full interval.
	/// </summary>
	private void StartTimer()
	{
		if (_timer != null)
		{
			return;
		}
		
		_timer = new Timer(InterfaceController.HUD.updateInterval, -1, OnTimerUpdate, TimerType.FIXED);
		OnTimerUpdate();
	}
	
	private void StopTimer()
	{
		if (_timer == null)
		{
			return;
		}
		
		_timer.Remove();
		_timer = null;
	}
	
	protected virtual void OnTimerUpdate()
	{
		
	}

	#endregion Timer

	public virtual void Close(bool deselect = true)
	{
		gameObject.SetActive(false);
		StopTimer();

		if (deselect)
		{
			SelectionManager.ClearSelection(false);
		}
	}

	public virtual void Open(PurchasableObject target)
	{
		gameObject.SetActive(true);

		PurchasableGridObjectVO data = target.CorePurchase;
		
		if (nameText != null)
		{
			nameText.text = GetNameText(target);
		}

		if (objectImage != null)
		{
			Sprite sprite = GetSprite(data);
		 	objectImage.sprite = sprite;
		}

		if (barText != null)
		{
			// This block is entered only when barText is set, but it also uses barImage.
			barImage.fillMethod = Image.FillMethod.Horizontal;
			barImage.fillOrigin = (int)Image.OriginHorizontal.Left;
			
			SetBar(target);
		}

		StartTimer();
	}

	protected virtual string GetNameText(PurchasableObject target)
	{
		return target.GetCoreName(true);
	}

	protected virtual Sprite GetSprite(PurchasableGridObjectVO data)
	{
		return InterfaceController.GetBuildingImage(data.GetPortraitName());
	}

	protected virtual void SetBar(PurchasableObject target)
	{
		int max = target.GetMaxHealth();

		// A max health of zero hides the bar and skips SetBarScale, which divides by the max.
		if (max == 0)
		{
			_hasBar = false;

			barText.gameObject.SetActive(false);
			barImage.gameObject.SetActive(false);
		}
		else
		{
			_hasBar = true;
			barText.gameObject.SetActive(true);
			barImage.gameObject.SetActive(true);

			barText.text = L.S("uiUnitInfoHealth");
			SetBarScale(target);
		}
	}

	protected void SetBarScale(PurchasableObject target)
	{
		// For example, 30 health out of 120 gives a fill amount of 0.25.
		barImage.fillAmount = (float)target.GetHealth() / (float)target.GetMaxHealth();
	}
}
