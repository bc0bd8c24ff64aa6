/*
 * Drives the bottom bar for units and avatars. Open keeps two casts of the target, syncs the
 * sentry toggle, wires the withdraw, respawn and cancel-order buttons, and decides whether respawn
 * or cancel is shown. The bar image shows action points instead of health and is refreshed every
 * frame in Update, while the respawn cost is refreshed on the base timer.
 */
using System;
using com.raldaRex.dv8.game;
using UnityEngine;
using UnityEngine.UI;

public class BottomBarUnit : BottomBarBase
{
	[Header("Unit Components")]
	public Button cancelOrderButton;
	public Button deselectButton;
	public Button aiModeButton;
	public Button withdrawButton;
	public Button healButton;
	public Button respawnButton;
	
	[Header("Unit Components - Lang")]
	public Text cancelOrderText;
	public Text deselectText;
	public Text aiModeText;
	public Text withdrawText;
	public Text healText;
	public Text respawnText;
	
	[Header("Unit Components - Cost")]
	public Text healCost;
	public Text respawnCost;
	
	[Header("Unit Components - State")]
	public GameObject aiModeOnState;
	public GameObject aiModeOffState;
	
	private AvatarObject _avatar;
	private UnitObject _target;
	/// <summary>
	/// Created only when both state objects are assigned.
	/// </summary>
	private StateToggle _aiIconState;
	/// <summary>
	/// Set once in Open; it decides whether the timer refreshes the respawn button.
	/// </summary>
	private bool _respawnActive;

	void Awake()
	{
		gameObject.SetActive(false);
		
		barText.text = L.S("uiUnitInfoEnergy");
		
		UIManager.SetToken(barImage.gameObject, "BottomBarUnitAP");
		
		if(cancelOrderText != null)
		{
			cancelOrderText.text = L.S("uiBarCancelOrder");
		}
		
		if(deselectText != null)
		{
			deselectText.text = L.S("uiBarDeselect");
		}
		
		if(aiModeText != null)
		{
			aiModeText.text = L.S("uiBarAutoDefend");
		}
		
		if(aiModeOnState != null && aiModeOffState != null)
		{
			_aiIconState = aiModeButton.gameObject.AddComponent<StateToggle>();
			_aiIconState.onState = aiModeOnState;
			_aiIconState.offState = aiModeOffState;
		}
		
		if(withdrawText != null)
		{
			withdrawText.text = L.S("uiBarWithdraw");
		}
		
		if(healText != null)
		{
			healText.text = L.S("uiBarHeal");
		}
		
		if(respawnText != null)
		{
			respawnText.text = L.S("uiBarHeal");
		}

		if(deselectButton != null)
		{
			UIManager.SetOnClick("BottomBarDeselect", deselectButton, delegate(Button btn)
			{
				SelectionManager.ClearSelection();
			});
		}
	}
	
	public override void Open(PurchasableObject target)
	{
		_avatar = target as AvatarObject;
		_target = target as UnitObject;
		
		//Defense mode controls
		if(aiModeButton != null)
		{
			// The icon starts out matching the unit's current sentry mode.
			_aiIconState.Toggle(_target.IsSentryMode());
			
			UIManager.SetOnClick("BottomBarAutoDefend", aiModeButton, delegate(Button btn)
			{
				// The icon flips first. The mode is chosen from the state read before the request:
				// sentry on sends 3, sentry off sends 1.
				_aiIconState.Toggle(!_target.IsSentryMode());
				
				int mode = _target.IsSentryMode() ? 3 : 1;

				ActionManager.DoRequestSetUnitMode(_target, mode);
			});
		}

		if(withdrawButton != null)
		{
			UIManager.SetOnClick("BottomBarWithdraw", withdrawButton, delegate(Button btn)
			{
				// The bar closes, without deselecting, only when the withdraw request returns
				// true.
				if(ActionManager.DoRequestWithdrawUnit(_target))
				{
					Close(false);	
				}
			});
		}
		
		// Only a respawning avatar shows respawn, and cancel-order is hidden in that case, so the
		// two never appear together on open.
		_respawnActive = _avatar != null && _avatar.IsRespawning();

		// Avatar respawn version
		if(respawnButton != null)
		{
			respawnButton.interactable = !GameManager.IsAlertMode();
			respawnButton.gameObject.SetActive(_respawnActive);
			
			UIManager.SetOnClick("BottomBarRespawn", respawnButton, delegate(Button btn)
			{
				_avatar.RespawnNow();
				Close();
			});
		}

		if(cancelOrderButton != null)
		{
			cancelOrderButton.gameObject.SetActive(!_respawnActive);
			
			UIManager.SetOnClick("BottomBarCancelOrder", cancelOrderButton, delegate(Button btn)
			{
				_target.CancelOrder();
			});
		}
		
		base.Open(_target);
	}
	
	protected override string GetNameText(PurchasableObject target)
	{
		if(_avatar != null)
		{
			// Avatars show the player's name and player level instead of a unit level.
			int level = GameManager.GetPlayerLevel();
			
			return _avatar.GetPlayerName() + "\n(" + L.S("uiLevel") + " " + level + ")";
		}
		
		if(_target != null)
		{
			int level = _target.GetUpgradeLevel();
			
			return target.GetCoreName(true) + "\n(" + L.S("uiLevel") + " " + level + ")";
		}
		
		return target.GetCoreName(true);
	}
	
	
	// Avatars show their head instead of a portrait
	protected override Sprite GetSprite(com.raldaRex.dv8.vo.PurchasableGridObjectVO data)
	{
		if(_avatar != null)
		{
			// The head is chosen by the numeric id of data; Convert.ToInt32 throws on a
			// non-numeric string.
			return InterfaceController.GetAvatarHead(GameManager.GetAvatarHeadName(Convert.ToInt32(data.id)));
		}
		
		return InterfaceController.GetPortrait(data.GetPortraitName());
	}

	protected override void SetBar(PurchasableObject target)
	{
		//Override base because no health bar.
	}
	
	protected override void OnTimerUpdate()
	{
		if(_respawnActive)
		{
			UpdateRespawnButton();
		}
	}

	void Update()
	{
		//Action points
		UpdateActionPoints(_target);
	}

	private void UpdateActionPoints(UnitObject target)
	{
		// The fill is AP over the attack cost, plus partial recharge: 1 of 4 AP with the next
		// point half charged gives 0.25 + 0.5 × 0.25 = 0.375. At or above the cost, the bar is
		// full.
		float val = (float)target.GetAP() / (float)target.GetAttackAP();

		if(val < 1)
		{
			float per = 1f / (float)target.GetAttackAP();
			
			barImage.fillAmount = val + (target.NextRechargeProgress() * per);
		}
		else
		{
			barImage.fillAmount = 1f;
		}
	}
	
	private void UpdateRespawnButton()
	{
		respawnButton.interactable = !GameManager.IsAlertMode();
		
		// Once respawning ends, respawn hides and cancel-order returns. _respawnActive stays true,
		// so later ticks repeat this.
		if(_avatar.IsRespawning())
		{
			respawnCost.text = _avatar.RespawnCost().ToString();
		}
		else
		{
			respawnButton.gameObject.SetActive(false);
		
			if(cancelOrderButton != null)
			{
				cancelOrderButton.gameObject.SetActive(true);
			}
		}
	}
}
