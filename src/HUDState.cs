/*
 * Applies one HUD configuration to a shared MainHUD. Each HUDStateSetting field is paired with a
 * HUD element and decides whether that element is hidden, shown, made interactable or
 * non-interactable, or left as it is. Initialise must run first to store the HUD. SetActive(true)
 * applies every setting, refreshes the displays counted as active and subscribes the two scenario
 * event handlers; SetActive(false) only refreshes the shield time and unsubscribes them.
 * OnTimerUpdate is called from outside to refresh running timers, and the handlers redraw only
 * elements whose setting counts as active.
 */
using UnityEngine;
using System;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;
using UnityEngine.UI;

public class HUDState : CachedMB
{
	/// <summary>
	/// Optional sprite put on the HUD's state indicator whenever SetActive is called, whether
	/// activating or not.
	/// </summary>
	[Header("Map State")]
	public Sprite 		stateIndicator;

	[Header("Attack Info")]
	public HUDStateSetting attackInfo;
	public HUDStateSetting attackInfoInfamy;
	
	[Header("Player Info")]
	public HUDStateSetting connectionInfo;
	public HUDStateSetting playerInfo;
	public HUDStateSetting avatarButton;
	public HUDStateSetting population;
	public HUDStateSetting buildSlots;
	public HUDStateSetting buildSlotsButton;
	public HUDStateSetting shieldDisplay;
	public HUDStateSetting shieldButton;
	public HUDStateSetting crateDisplay;
	public HUDStateSetting encounterDisplay;

	[Header("Resource Displays")]
	public HUDStateSetting cashDisplay;
	public HUDStateSetting coinDisplay;
	public HUDStateSetting hardwareDisplay;
	public HUDStateSetting suppliesDisplay;
	public HUDStateSetting infamyDisplay;
	public HUDStateSetting cashButton;
	public HUDStateSetting resourceButton;



	[Header("Battle Display")]
	public HUDStateSetting scoutTime;
	public HUDStateSetting battleTime;
	public HUDStateSetting damageText;
	public HUDStateSetting medals;

	[Header("Buttons")]
	public HUDStateSetting storeButton;
	public HUDStateSetting battleButton;
	public HUDStateSetting territoryControlButton;
	public HUDStateSetting leaveBattleButton;
	public HUDStateSetting settingsButton;
	public HUDStateSetting attackLogButton; 
	public HUDStateSetting missionButton;
	public HUDStateSetting leaderboardButton;
	public HUDStateSetting trainingButton;
	public HUDStateSetting videoAdButton;
	public HUDStateSetting boostUnitsButton;
	public HUDStateSetting nextMapButton;

	/// <summary>
	/// Null until Initialise runs, and also null if the HUD passed there is not a MainHUD.
	/// </summary>
	MainHUD 	hud;

	/// <summary>
	/// Remembered from the last SetActive call so the event handlers can skip medal and loot
	/// updates on the local player's own map.
	/// </summary>
	bool isLocalPlayersMap;

	public void Initialise(BaseHUD h)
	{
		hud = h as MainHUD;
	}

	public void SetActive (bool active, bool isLocalPlayersMap = false)
	{
		this.isLocalPlayersMap = isLocalPlayersMap;

		// Without a sprite the indicator keeps whatever the previous state set.
		if(stateIndicator != null)
			hud.stateIndicator.sprite = stateIndicator;

		if(active)
		{
			SetGameObjectState(hud.crateDisplay, crateDisplay);
			SetGameObjectState(hud.encounterDisplay, encounterDisplay);

			SetGameObjectState(hud.objectivesContainer, attackInfo);
			SetGameObjectState(hud.objectivesInfamyContainer, attackInfoInfamy);
			
			SetGameObjectState(hud.coinDisplay, coinDisplay);
			SetGameObjectState(hud.hardwareDisplay, hardwareDisplay);
			SetGameObjectState(hud.suppliesDisplay, suppliesDisplay);
			SetGameObjectState(hud.resourceButton, suppliesDisplay);
			SetGameObjectState(hud.infamyDisplay, infamyDisplay);
			SetGameObjectState(hud.cashDisplay, cashDisplay);
			SetGameObjectState(hud.cashButton, cashButton);
			SetGameObjectState(hud.connectionInfo, connectionInfo);
			SetGameObjectState(hud.playerInfoContainer, playerInfo);
			SetGameObjectState(hud.avatarButton, avatarButton);
			SetGameObjectState(hud.populationContainer, population);
			SetGameObjectState(hud.buildContainer, buildSlots);
			SetGameObjectState(hud.buildButton, buildSlotsButton);
			SetGameObjectState(hud.shieldDisplay.container, shieldDisplay);
			SetGameObjectState(hud.shieldButton, shieldButton);

			SetGameObjectState(hud.storeButton, storeButton);
			SetGameObjectState(hud.battleButton, battleButton);
			SetGameObjectState(hud.territoryControlButton, territoryControlButton);
			SetGameObjectState(hud.leaveBattleButton, leaveBattleButton);
			SetGameObjectState(hud.settingsButton, settingsButton);
			SetGameObjectState(hud.attackLogButton, attackLogButton);
			SetGameObjectState(hud.missionButton, missionButton);
			SetGameObjectState(hud.leaderboardButton, leaderboardButton);
			SetGameObjectState(hud.trainingButton, trainingButton);
			SetGameObjectState(hud.boostUnitsButton, boostUnitsButton);
			SetGameObjectState(hud.nextMapButton, nextMapButton);

			SetGameObjectState(hud.battleTimer, battleTime);
			SetGameObjectState(hud.scoutDisplay, scoutTime);

			// Medals show only when their setting counts as active and either a scenario runs with
			// the medal system on, or no scenario runs and the map is not the local player's; e.g.
			// attacking another player's map outside a scenario shows them.
			bool showMedals = false;
			if(IsActive(medals))
			{
				if(ScenarioManager.IsActive())
				{
					showMedals = GameManager.IsMedalSystemActive();
				}
				else if(!isLocalPlayersMap)
				{
					showMedals = true;
				}
			}

			if(showMedals)
			{
				hud.medalContainer.SetActive(true);
				SetGameObjectState(hud.battleMedalAvatar, medals);
				SetGameObjectState(hud.battleMedalHq, medals);
				SetGameObjectState(hud.battleMedalDamage, medals);
			}
			else
			{
				hud.medalContainer.SetActive(false);
			}

			// Inside a scenario the damage bar follows the medal decision instead of the
			// damageText setting.
			if(ScenarioManager.IsActive())
			{
				hud.damageDisplay.SetActive(showMedals);
			}
			else
			{
				SetGameObjectState(hud.damageDisplay, damageText);
			}

			if (IsActive(playerInfo))
			{
				UpdateAvatarImage();
				UpdateAllianceDisplay();

				string avatarName = MapManager.GetThisAvatarName();
				hud.nameText.text = string.IsNullOrEmpty(avatarName) ? L.S("commanderName") : avatarName;
			}

			if(IsActive(population))
				hud.UpdatePopulationDisplay();

			if(IsActive(crateDisplay))
				hud.UpdateCrateTime();

			if(IsActive(encounterDisplay))
				hud.UpdateEncounterTime();

			if(IsActive(buildSlots))
				hud.UpdateBuildSlots();

			if(IsActive(shieldDisplay))
				hud.UpdateShieldTime();

			if(IsActive(nextMapButton))
				SetNextMapCost();

			if(IsActive(boostUnitsButton))
				SetBoostUnitCost();

			// Skipped while the map's blockTimeUp flag is set; OnTimerUpdate does not check that
			// flag.
			if(IsActive(battleTime) && !MapManager.ThisMap.blockTimeUp)
				hud.UpdateBattleTime();

			if(IsActive(shieldDisplay))
				hud.UpdateShieldTime();

			// Starts the damage bar at 0 of 100; OnBattleEvent raises it as damage changes.
			if(IsActive(damageText))
				UpdateDamageText(0);

			if(showMedals)
				UpdateMedalDisplay();
		}
		else
		{
			// When the state is left, only the shield timer is written, once, from MapManager's
			// value.
			if(IsActive(shieldDisplay))
			{
				hud.SetShieldTime(MapManager.GetShieldTime());
			}
		}

		// Subscribe and unsubscribe use the same conditions, so they stay paired as long as the
		// settings are not changed in between; calling SetActive(true) twice in a row adds each
		// handler twice.
		if(active)
		{
			if(IsActive(playerInfo) || IsActive(buildSlots))
				EventManager.event_ScenarioEvent += OnPlayerUpdateEvent; 

			if(IsActive(battleTime) || IsActive(boostUnitsButton) || IsActive(attackInfo))
			{
				EventManager.event_ScenarioEvent += OnBattleEvent;
			}
		}
		else
		{

			if(IsActive(playerInfo) || IsActive(buildSlots))
				EventManager.event_ScenarioEvent -= OnPlayerUpdateEvent; 
			
			if(IsActive(battleTime) || IsActive(boostUnitsButton) || IsActive(attackInfo))
			{
				EventManager.event_ScenarioEvent -= OnBattleEvent;
			}
		}
	}

	/// <summary>
	/// HIDDEN hides the timer, NONE leaves it untouched and every other setting makes it visible.
	/// </summary>
	private void SetGameObjectState (TimerDisplay display, HUDStateSetting state)
	{
		if(display == null)
			return;

		if(state == HUDStateSetting.HIDDEN)
			display.Visible = false;
		else if(state != HUDStateSetting.NONE)
			display.Visible = true;
	}

	/// <summary>
	/// ENABLED and DISABLED set interactable and then show the object. DISABLED_IF_SHOWN always
	/// clears interactable but never activates a hidden object. HIDDEN leaves interactable as it is
	/// and hides the object.
	/// </summary>
	private void SetGameObjectState (Selectable s, HUDStateSetting state)
	{
		if(s == null)
			return;

		if(state == HUDStateSetting.ENABLED)
			s.interactable = true;
		else if(state == HUDStateSetting.DISABLED)
			s.interactable = false;
		else if(state == HUDStateSetting.DISABLED_IF_SHOWN)
		{
			s.interactable = false;

			if(!s.gameObject.activeSelf)
				return;
		}

		SetGameObjectState(s.gameObject, state);
	}

	private void SetGameObjectState (MonoBehaviour b, HUDStateSetting state)
	{
		if(b == null)
			return;

		SetGameObjectState(b.gameObject, state);
	}

	/// <summary>
	/// Same rule as for timers: HIDDEN deactivates, NONE changes nothing, any other value
	/// activates.
	/// </summary>
	private void SetGameObjectState (GameObject go, HUDStateSetting state)
	{
		if(go == null)
			return;
		
		if(state == HUDStateSetting.HIDDEN)
			go.SetActive(false);
		else if(state != HUDStateSetting.NONE)
			go.SetActive(true);
	}

	/// <summary>
	/// Only ENABLED and DISABLED count as active, so elements set to HIDDEN, NONE,
	/// DISABLED_IF_SHOWN or any other value get no refreshes or event updates.
	/// </summary>
	public bool IsActive(HUDStateSetting state)
	{
		if(state == HUDStateSetting.ENABLED)
			return true;

		if(state == HUDStateSetting.DISABLED)
			return true;

		return false;
	}

	/// <summary>
	/// Refreshes each timer whose setting counts as active, plus the boost cooldown and the
	/// training bar; it keeps no timing of its own.
	/// </summary>
	public void OnTimerUpdate()
	{
		if(IsActive(crateDisplay))
			hud.UpdateCrateTime();

		if(IsActive(encounterDisplay))
			hud.UpdateEncounterTime();

		if(IsActive(scoutTime))
			hud.UpdateScoutTime();

		if(IsActive(battleTime))
			hud.UpdateBattleTime();

		if(IsActive(shieldDisplay))
			hud.UpdateShieldTime();

		if(IsActive(boostUnitsButton))
			UpdateBoostButton();

		if(IsActive(trainingButton))
			hud.UpdateTrainingBar();
	}

	/// <summary>
	/// value is a percentage out of 100.
	/// </summary>
	private void UpdateDamageText (int value)
	{
		hud.damageDisplay.SetBar(value, 100, true);
	}

	private void UpdateAvatarImage ()
	{
		AvatarObject avatar = MapManager.GetAvatar();
		
		if(avatar == null)
			return;

		// The avatar id is converted to an int to pick the head name, which then selects the head
		// sprite.
		string 	headName 	= avatar.GetHeadName (Convert.ToInt32(avatar.PlayerAvatar.avatarId));
		Sprite 	sprite 		= InterfaceController.GetAvatarHead(headName);
		
		hud.avatarImage.sprite = sprite;
	}

	private void UpdateAllianceDisplay ()
	{
		Sprite sprite = InterfaceController.GetSmallAllianceImage(MapManager.GetThisAllianceId());
		
		hud.allianceImage.sprite = sprite;
	}

	private void UpdateMedalDisplay ()
	{
		// Each of the three medals is toggled by whether the star type configured for it in
		// SetupData has been awarded on this map.
		bool isAwarded = MapManager.GetStarAwarded(GameManager.SetupData.avatarKillStarType);

		hud.battleMedalAvatar.Toggle(isAwarded);

		isAwarded = MapManager.GetStarAwarded(GameManager.SetupData.hqKillStarType);

		hud.battleMedalHq.Toggle(isAwarded);

		isAwarded = MapManager.GetStarAwarded(GameManager.SetupData.damageKillStarType);

		hud.battleMedalDamage.Toggle(isAwarded);
	}

	private void UpdateBoostButton ()
	{
		int boostAllCooldown = GameManager.GetBoostAllCooldown();
		
		// A cooldown below 1 means boosting is available: the button is interactable and shows its
		// cost; otherwise the cost is hidden and the fill image shows progress.
		bool showBoostValue = boostAllCooldown < 1;
		
		hud.boostUnitsButton.interactable 				= showBoostValue;

		hud.boostUnitsResourceIcon.gameObject.SetActive(showBoostValue);

		hud.boostUnitsResourceText.gameObject.SetActive(showBoostValue);

		hud.boostUnitsButtonFillImage.gameObject.SetActive(!showBoostValue);

		if(!showBoostValue)
		{
			int max = GameManager.SetupData.boostAllCooldown;
			
			// Fraction of the cooldown already elapsed; e.g. max 60 with 15 left gives (60 - 15) /
			// 60 = 0.75.
			float amount = ((float)max - (float)boostAllCooldown) / (float)max;
			
			hud.boostUnitsButtonFillImage.fillAmount 	= amount;
			
		}
	}

	private void SetBoostUnitCost ()
	{
		LevelCostVO	cost	= GameManager.GetResupplyData();
		
		Sprite		icon	= InterfaceController.GetResourceSmall(cost.resource);
		
		hud.boostUnitsResourceIcon.sprite = icon;

		int			amount	= GameManager.GetBoostAllCost();

		hud.boostUnitsResourceText.text = amount.ToString();

		// The cost turns red when it exceeds the player's stock of that resource; e.g. cost 50
		// with 40 held is red, with 50 held white.
		hud.boostUnitsResourceText.color = amount <= ResourceManager.GetResource(cost.resource) ? Color.white : Color.red;
	}

	private void SetNextMapCost ()
	{
		// Nothing is drawn when the HUD has no next-map button.
		if(hud.nextMapButton == null)
			return;

		LevelCostVO		cost	= GameManager.GetBattleCost();
		
		Sprite			icon	= InterfaceController.GetResourceSmall(cost.resource);
		
		hud.nextMapResourceIcon.sprite = icon;
		
		// Unlike the boost cost, the amount comes straight from the cost data.
		int				amount	= cost.amount;
		
		hud.nextMapResourceText.text = amount.ToString();
		
		hud.nextMapResourceText.color = amount <= ResourceManager.GetResource(cost.resource) ? Color.white : Color.red;
	}

	private void OnPlayerUpdateEvent (string id, object data = null)
	{
		if(id == EventManager.BUILDING_COUNT_UPDATED || id == EventManager.BUILD_SLOTS_UPDATED)
		{
			if(IsActive(buildSlots))
				hud.UpdateBuildSlots();
		}
		else if(id == EventManager.PLAYER_CHANGE_ALLIANCE)
		{
			if(IsActive(playerInfo))
				UpdateAllianceDisplay();
		}
		else if(id == "IdentityChanged")
		{
			if(IsActive(playerInfo))
				UpdateAvatarImage();
		} 
	}

	private void OnBattleEvent (string id, object data = null)
	{
		// Medal updates are ignored on the local player's own map.
		if(id == EventManager.STAR_AWARDED || id == EventManager.SET_STARS_AWARDED)
		{
			if(!isLocalPlayersMap)
			{
				if(IsActive(medals))
					UpdateMedalDisplay();
			}
		}
		else if(id == EventManager.BASE_DAMAGE_CHANGED)
		{
			if(IsActive(damageText))
			{
				// data must be a boxed float here or the unboxing cast throws; a damage fraction
				// of 0.375 becomes 37 on the bar.
				float damageValue = (float)data;
				
				UpdateDamageText(Mathf.FloorToInt(damageValue * 100));
			}
		} 
		else if(id == EventManager.BOOST_ALL_UNITS || id == EventManager.BATTLE_START || id == EventManager.BATTLE_CONTINUE)
		{
			if(IsActive(boostUnitsButton))
			{
				SetBoostUnitCost();
				UpdateBoostButton();
			}
		}
		else if(id == "AvailableResourcesUpdated")
		{
			// Loot amounts only update when attacking a map that is not the local player's; the
			// payload is passed on in its string form.
			if(!isLocalPlayersMap)
			{
				if(IsActive(attackInfo))
				{
					//	Update Loot Amount
					
					string lootData = data.ToString();
					
					hud.UpdateAttackLoot(lootData);
				}
			}
		}
	}
}
