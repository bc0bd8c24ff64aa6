/*
 * Implements the game's UI interface for this title by forwarding each BaseGameUI request to a
 * dialog, HUD, map-overlay, walkthrough or console component reached through InterfaceController's
 * static members. Gameplay code calls these overrides and never touches the components directly,
 * so the choice of which dialog opens for a request is made here. Several methods share global
 * state. PerformDisconnect freezes Time.timeScale, and the OK handlers of the disconnect and idle
 * popups set it back to 1 before reconnecting. The unit-unlock popup records what it has shown in
 * PlayerPrefs. The attack and defend buffer setters do nothing until InterfaceController reports
 * that it has initialized.
 */
using UnityEngine;
using System.Collections.Generic;


using com.raldaRex.dv8;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.net;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

/// <summary>
/// Each override is a thin adapter over InterfaceController and its static managers (MapManager,
/// GameManager, SelectionManager). Most of the logic here is in choosing which component to call,
/// converting arguments, and wiring callbacks on generic popups.
/// </summary>
public class ModernWarsUI : BaseGameUI {

	public ModernWarsUI()
	{

	}


	public override bool IsTransitioning ()
	{
		return InterfaceController.Transition.IsTransitioning(); 
	}

	public override void TransitionIn( ReturnVoid callback=null ) 
	{
		// The callback, null by default, is handed on unchanged, so completion handling belongs to
		// InterfaceController.Transition.
		InterfaceController.Transition.TransitionIn(callback);
	}

	public override void TransitionOut( ReturnVoid callback=null )
	{
		InterfaceController.Transition.TransitionOut(callback);
	}

	#region Active Dialog
	public override void HideAllUI()
	{
		// Hiding is done by deactivating the InterfaceController root GameObject, which hides
		// every child HUD and dialog under it together; ShowAllUI reverses it.
		InterfaceController.Instance.gameObject.SetActive(false);
	}	

	public override void ShowAllUI()
	{
		InterfaceController.Instance.gameObject.SetActive(true);
	}	

	public override bool IsHidingAllUI()
	{
		// activeSelf reads only this object's own flag, so the result matches what HideAllUI and
		// ShowAllUI last set, whatever the state of its parents.
		return !InterfaceController.Instance.gameObject.activeSelf;
	}

	public override void CloseAllDialogs ()
	{			
		// Close any small dialogs
		bool loading		= InterfaceController.Loading.IsOpen();
		// The loading dialog's open state and progress are read before the close pass, because
		// DialogBaseUI.CloseAll also closes the loading dialog and its progress would otherwise be
		// lost.
		float loadProgress	= InterfaceController.Loading.GetProgress();

		DialogBaseUI.CloseAll();
		DialogBaseUI.CloseAll();

		// Need to re-open the loading dialog since it's the base UI
		if (loading)
		{
			// The loading dialog is reopened only if it was open before, and the saved progress is
			// put back so the bar does not restart from its initial value.
			InterfaceController.Loading.Open();
			InterfaceController.Loading.SetProgress(loadProgress, false);
		}
	}
	#endregion

	#region Main Screen

	public override void CreateMainScreen()
	{
		// Already created in InterfaceController
	}

	public override bool IsMainScreenVisible()
	{
		return InterfaceController.HUD.IsVisible();
	}
		
	public override void HideMainScreen()
	{
		InterfaceController.HUD.Hide();
	}
		
	public override void ShowMainScreen()
	{
		InterfaceController.HUD.Show();
	}

	public override void RefreshMainScreen()
	{
		InterfaceController.HUD.UpdateMapState(true);
	}
		
	public override void ShowLoadingScreen(bool isVisible)
	{
		if (isVisible)
		{
			InterfaceController.Loading.Open();
		}
		else
		{
			// When the loading screen is being dismissed while it is open, the matching HUD is
			// shown first. Territory maps get the territory HUD through the private
			// ShowTerritoryHud overload, and other maps get the main HUD. If loading was not open,
			// only Close runs.
			if (IsLoadingScreen())
			{
				if (MapManager.IsTerritoryMap)
				{
					ShowTerritoryHud();
				}
				else
				{
					ShowMainScreen();
				}
			}	

			InterfaceController.Loading.Close();
		}
	}

	public override bool IsLoadingScreen()
	{
		return InterfaceController.Loading.IsOpen();
	}
		
	public override void SetLoadingText(string text, float progress=-1f)
	{
		// Only the progress reaches the loading dialog. The default of -1, or any value of 0 or
		// below, leaves the bar as it is, so calling SetLoadingText("x") alone changes nothing on
		// screen.
		if (progress>0f)
		{
			InterfaceController.Loading.SetProgress(progress, false);
		}
	}

	#endregion

	#region Avatar / Name

	public override void SetAvatarName(string name)
	{
		InterfaceController.AvatarSettings.SetAvatarName(name);
		// The HUD's name label is written directly, besides the avatar settings dialog, so both
		// show the new name without waiting for a refresh.
		InterfaceController.HUD.nameText.text = name;
	}

	public override void SetAvatar(AvatarObject avatar)
	{
		InterfaceController.AvatarSettings.SetAvatar(avatar);
	}

	public override void EquipAvatarItem (AvatarItemVO itemData) 
	{
		InterfaceController.AvatarSettings.EquipItem(itemData);
	}

	public override void SetLocalAlliance(AllianceDataVO allianceData)
	{
		InterfaceController.AvatarSettings.SetAlliance(allianceData);
	}

	#endregion

	#region BaseGameUI Implementation

	/// <summary>
	/// Call when buyin an avatar items
	/// </summary>
	/// <param name="coreData">Core data.</param>
	public override void OnBuyAvatarItem (AvatarItemVO coreData) {}

	public override void AddColors()
	{
		// Base colours are registered first, and then this entry is added with RGBA components 0,
		// 0.4, 0 and 1 under the key the settings check item reads.
		base.AddColors();

		// Used in settings check item
		SetColor("TitleBlue", 0f, 0.4f, 0f, 1f);
	}

	public override void Initialize() 
	{
	
	}

	#endregion

	#region Bottom Bar

	public override void ShowBottomBar(GridObject gridObject)
	{
		// need to wait until attack selected before we open this dialog
		SetAttackBufferOpen(false, false);

		// The respawn module is never shown in the bottom bar. Selecting it shows the avatar
		// instead, so the bar describes the player's avatar.
		if (gridObject == MapManager.GetRespawnModule())
		{			
			gridObject = MapManager.GetAvatar();
		}
		
		// Since human players do not buy or repair anything in the bottom, this dialog 
		// was changed to not extend PurchasableObject. However, for the sake of testing,
		// this check is left in, because if this type is ever used, then it needs
		// attendtion.
		//
		// Only applicable to singleplayer.
		//
		PurchasableObject po = gridObject as PurchasableObject;
		// The warning is only logged outside release mode. In release a non-PurchasableObject
		// passes silently.
		if (po == null && !GameSettings.Read.releaseMode)
		{
			Debug.LogWarning(string.Format("ModernWarsUI :: ShowBottomBar :: object not of type 'PurchasableObject', '{0}'", gridObject.GetType().ToString()));
		}
					
		// po is null whenever the cast failed, and BottomBar.Show receives it either way.
		InterfaceController.BottomBar.Show(po);
	}

	public override bool IsBottomBarOpen()
	{
		return InterfaceController.BottomBar.IsOpen();
	}

	public override void CloseBottomBar()
	{
		InterfaceController.BottomBar.Close(false);
	}

	public override void ShowBottomBarSelected ()
	{
		// The bottom bar follows the current selection: it shows the selected object or closes
		// when nothing is selected.
		GridObject go = SelectionManager.Selected;

		if (go != null)
		{
			ShowBottomBar(go);
		}
		else
		{
			CloseBottomBar();
		}
	}
	#endregion

	#region Defend / Deploy
	public override void DefendBufferFull( UnitVO unit )
	{
		InterfaceController.DefendBuffer.FlashPopText();
	}
	#endregion

	#region Attack Buffer

	public override void SelectAttackBufferPos( Vector2 position )
	{
		InterfaceController.AttackBuffer.SelectLocation(position);
	}
	
	public override bool IsAttackBufferOpen()
	{
		return InterfaceController.AttackBuffer.IsOpen();
	}
	
	public override void SetAttackBufferOpen(bool isOpen, bool forceClose = false)
	{
		// We don't want to open this until we are initialized
		if (!InterfaceController.HasInitialized())
		{
			return;
		}
		
		// Opening only happens when the buffer is set to display while empty or the game reports
		// transporter units. Otherwise an open request leaves the buffer as it is, without closing
		// it.
		if (isOpen)
		{
			if (InterfaceController.AttackBuffer.displayWhenEmpty
			    || GameManager.HasTransporterUnits())
			{
				InterfaceController.AttackBuffer.Open();
			}
		}
		else
		{
			// forceClose is passed straight to the buffer. ShowBottomBar closes with false, so
			// that close is never forced.
			InterfaceController.AttackBuffer.Close(forceClose);
		}
	}

	#endregion Attack Buffer

	#region Defend Buffer

	public override bool IsDefendBufferOpen ()
	{
		return InterfaceController.DefendBuffer.IsOpen();
	}

	public override void SetDefendBufferOpen(bool isOpen, SpawnPadObject spawnPad=null)
	{
		// We don't want to open this until we are initialized
		if (!InterfaceController.HasInitialized())
		{
			return;
		}

		// A spawn pad is required to open the defend buffer. Asking to open with a null pad closes
		// it instead.
		if (isOpen && spawnPad != null)
		{
			InterfaceController.DefendBuffer.Open(spawnPad);
		}
		else
		{
			InterfaceController.DefendBuffer.Close(false);
		}
	}

	#endregion Defend Buffer

	#region Ability Bar
	
	public override bool IsAbilityBarOpen()
	{
		return InterfaceController.HUD.abilityDisplay.IsActive;
	}
	
	public override void ShowAbilityBar(bool isShowing)
	{
		InterfaceController.HUD.abilityDisplay.SetActive(isShowing);
	}
	
	public override void AbilityBarUnlock(AbilityVO coreData, PlayerAbilityVO playerData)
	{
		InterfaceController.HUD.abilityDisplay.AddAbility(coreData, playerData);
	}
	
	public override void AbilityBarRemove(string coreId)
	{
		InterfaceController.HUD.abilityDisplay.RemoveAbility(coreId);
	}
	
	public override void AbilityBarDisable(AbilityVO vo)
	{
		// Only the ability's id reaches the display, so the ability is matched by id and not by
		// the VO instance.
		InterfaceController.HUD.abilityDisplay.DisableAbility(vo.id);
		
	}
	
	#endregion Ability Bar

	#region  Dialog

	public override void SetCurrentNews(List<NewsStoryVO> stories)
	{
		InterfaceController.News.SetNews(stories);
	}

	public override void ShowNewsDialog(bool show)
	{
		if (show)
		{
			InterfaceController.News.Open();
		}
		else
		{
			InterfaceController.News.Close();
		}
	}

	#endregion

	#region Info / About
	
	public override void OpenNameAvatarDialog ()
	{
		InterfaceController.NameAvatar.Open();
	}
	
	public override void ShowObjectInfo(GridObjectVO vo, GridObject gridObject=null)
	{
		// Dialog-opening methods here call CancelMovement first, so any object move or placement
		// in progress is cancelled before a dialog covers the map.
		SelectionManager.CancelMovement();

		// We treat units and structures as different dialogs
		if (vo is UnitVO)
		{
			InterfaceController.UnitInfo.SetUnitVO(vo as UnitVO);
			InterfaceController.UnitInfo.Open();
		}
		else if (vo is RepairableGridObjectVO)
		{
			// gridObject may be omitted or not be an UpgradableObject, and in both cases the
			// object info dialog receives null as its second argument.
			InterfaceController.ObjectInfo.SetObjectData(vo as RepairableGridObjectVO, gridObject as UpgradableObject);
			InterfaceController.ObjectInfo.Open();
		}
	}
	
	#endregion

	#region Shop 

	public override void OpenRepairAll()
	{
		InterfaceController.RepairAll.Open();
	}

	public override void OpenStoreShields()
	{
		SelectionManager.CancelMovement();

		InterfaceController.Store.Open(StoreCategoryType.SHIELDS);
	}

	public override void OpenStoreSupplies ()
	{
		SelectionManager.CancelMovement();

		InterfaceController.Store.Open(StoreCategoryType.RESOURCES);
	}
	
	public override void ShowAbilities()
	{
		SelectionManager.CancelMovement();

		InterfaceController.Abilities.Open();
	}

	public override void OpenStoreCash()
	{
		SelectionManager.CancelMovement();

		InterfaceController.Purchase.Open();
	}

	#endregion

	#region Upgrades / Improving

	public override void ShowUpgradeInfo (BuildingLevelVO vo, GridObject gridObject)
	{
		// Prevent friendlies from upgrading
		if (gridObject.IsLocalPlayers(false) == false)
		{
			return;
		}

		InterfaceController.UpgradeItem.Open(gridObject as UpgradableObject, vo);
	}

	public override void ShowAvatarSettings (bool isOpen)
	{
		SelectionManager.CancelMovement();

		if (isOpen)
		{
			// Settings and OpenAllianceChange share the AvatarSettings dialog. NONE opens it with
			// no category, while OpenAllianceChange opens it on ALLIANCES.
			InterfaceController.AvatarSettings.Open(StoreCategoryType.NONE);
		}
		else
		{
			InterfaceController.AvatarSettings.Close();
		}
	}

	public override void OpenAllianceChange ()
	{
		SelectionManager.CancelMovement();

		InterfaceController.AvatarSettings.Open(StoreCategoryType.ALLIANCES);
	}

	#endregion

	#region Building Slots

	public override void ShowBuildingSlots(bool isOpen)
	{
		SelectionManager.CancelMovement();

		if (isOpen)
		{
			InterfaceController.BuildSlots.Open();
		}
		else
		{
			InterfaceController.BuildSlots.Close();
		}
	}
	#endregion Building Slots

	#region Train

	public override void ShowTrainingDialog (bool isOpen)
	{
		SelectionManager.CancelMovement();

		if (isOpen)
		{
			InterfaceController.Training.Open();
		}
		else 
		{
			InterfaceController.Training.Close();
		}
	}

	public override void ShowMissionsDialog (bool isOpen)
	{
		SelectionManager.CancelMovement();

		if (isOpen)
		{
			InterfaceController.Missions.Open();
		}
		else 
		{
			InterfaceController.Missions.Close();
		}
	}

	#endregion

	#region Settings

	public override void ShowSettingsDialog (bool isOpen)
	{
		SelectionManager.CancelMovement();

		if (isOpen)
		{
			InterfaceController.Settings.Open();
		}
		else 
		{
			InterfaceController.Settings.Close();
		}
	}

	public override void ShowAttackLog (bool isOpen)
	{
		SelectionManager.CancelMovement();

		if (isOpen)
		{
			InterfaceController.AttackLog.Open();
		}
		else 
		{
			InterfaceController.AttackLog.Close();
		}
	}

	public override void ShowLeaderboard (bool isOpen)
	{
		SelectionManager.CancelMovement();
		
		if (isOpen)
		{
			InterfaceController.Leaderboard.Open();
		}
		else 
		{
			InterfaceController.Leaderboard.Close();
		}
	}

	public override void ShowBattleDialog (bool isOpen)
	{
		SelectionManager.CancelMovement();
		
		if (isOpen)
		{
			// The useThisDialog flag is read for both opening and closing. If it changes while a
			// dialog is open, the close call targets the other dialog and the open one stays on
			// screen.
			if (InterfaceController.BattleMenu.useThisDialog)
			{
				InterfaceController.BattleMenu.Open();
			}
			else
			{
				// not using the menu dialog
				InterfaceController.Battle.Open();
			}
		}
		else
		{
			if (InterfaceController.BattleMenu.useThisDialog)
			{
				InterfaceController.BattleMenu.Close();
			}
			else
			{
				// not using the menu dialog
				InterfaceController.Battle.Close();
			}
		}
	}

	#endregion Settings
	
	#region Battle
	
	public override bool IsAttackSummaryOpen () {
		// The summary is never reported as open. Victory and defeat are separate dialogs and
		// neither is queried here.
		return false; 
	}
	
	public override void ShowAttackSummary (bool hasAttacked, bool showMedals=true, bool showRepelled=false)
	{
		// The repelled dialog takes priority: with showRepelled set, no stars are counted and no
		// victory is recorded.
		if (showRepelled)
		{
			InterfaceController.AttackRepelled.Open();
		}
		else
		{
			int starsAwarded = MapManager.GetStarsAwarded();

			// AI Attacks starting stars are set to the attacker
			if (MapManager.IsLocalPlayersMap())
			{
				if (starsAwarded == 0)
				{
					starsAwarded = 3;
				}
				else
				{
					starsAwarded = 0;
				}
			}
			else if (LocalServer.IsLoaded() == false && starsAwarded >= 1)
			{
				// Counts how many times local player wins while in a faction's base
				GameManager.IncreaseVictoryCount();
			}
			
			// The result is a win when the stars reach the medal victory count. With a count of 2,
			// 1 star opens the defeat dialog and 2 or 3 stars open victory.
			bool won = starsAwarded >= GameManager.GetMedalVictoryCount();
			
			if (won)
			{
				InterfaceController.BattleVictory.Open(true, showMedals);
			}
			else 
			{
				InterfaceController.BattleDefeat.Open(false, showMedals);
			}
			
			DBG.Warning("DialogBattleSummary::Open", "Opening the BattleSummary. HasAttacked: " + hasAttacked);
		}
	}	
	
	#endregion
	
	#region Upgrades

	public override void ShowUnitUpgrades()
	{		
		SelectionManager.CancelMovement();

		InterfaceController.UpgradeUnit.Open();
	}
	
	#endregion

	#region Shop
	
	/// <summary>
	/// Shows the shop.
	/// </summary>
	public override void ShowShopScreen()
	{
		SelectionManager.CancelMovement();
		
		InterfaceController.Store.Open(StoreCategoryType.NONE);
	}
	
	public override void ShowBuyMore( string resource )
	{
		// Only the exact string "cash" opens the cash purchase dialog. Any other resource name
		// falls through to the supplies category of the store.
		if (resource == "cash")
		{
			InterfaceController.Purchase.Open();
		}
		else
		{
			OpenStoreSupplies();
		}
	}

	public override void ShowExtendTimeDialog(ReturnVoid onExtendTime, ReturnVoid onClose)
	{
		InterfaceController.ExtendTime.Open(onExtendTime, onClose);
	}
	
	public override bool ShowUnitUnlockedDialog(int level)
	{
		// The list can receive several units, but only its first entry is ever shown.
		List<UnitVO> vos = new List<UnitVO>();

		// Test mode ignores the level and always shows the configured test unit.
		if (InterfaceController.UnitUnlocked.testMode == true)
		{
			vos.Add(GameManager.GetUnitCoreData(InterfaceController.UnitUnlocked.testUnitId));
		}
		else if (level > 1)
		{
			foreach (UnitVO vo in GameManager.unitVOs.Values)
			{
				// Must be a real unit
				if (vo.sortOrder <= 0) continue;
	
				if (vo.GetLevelRequired () == level)
				{
					vos.Add (vo);
				}
			}
		}

		if (vos.Count > 0)
		{
			// The PlayerPrefs key is built per unit. For a unit with id "tank" the key would be
			// "unitUnlockedDialogtank".
			UnitVO vo = vos [0];
			string screenId = "unitUnlockedDialog" + vo.id;

			// Not yet seen, or does not matter
			if (GameManager.IsInWalkthrough() || InterfaceController.UnitUnlocked.testMode || PlayerPrefs.GetInt(screenId, 0) == 0)
			{
				// The flag is written before opening, so the unit counts as seen even if the
				// dialog is then closed at once.
				PlayerPrefs.SetInt(screenId, 1);
				
				InterfaceController.UnitUnlocked.Open(vo);

				// Something has opened indeed
				return true;
			}
		}

		// Nothing unlocked / already seen
		return false;
	}

	public override void ShowBundleDialog(CurrencyItemVO bundle)
	{
		InterfaceController.BundleOffer.Open(bundle);
	}

	public override void ShowReconnectDialog (bool show)
	{
		if (show)
		{
			InterfaceController.Reconnecting.Open();
		}
		else
		{
			InterfaceController.Reconnecting.Close();
		}
	}


	#endregion

	#region Alert Popups

	public override void PopupLeaveBattle( ReturnVoid callback=null )
	{
		// ConfirmAction is one shared dialog instance, so its text and button labels are set again
		// on every call to replace whatever the last caller left there.
		DialogConfirmation dialog = InterfaceController.ConfirmAction;

		dialog.SetText("dialogLeaveBattleText", "dialogConfirmAction");
		dialog.SetButtonText("buttonLeave", "buttonCancel");
		
		dialog.Open(callback);
	}

	public override void PopupLeaveClan( ReturnVoid callback=null )
	{
		DialogConfirmation dialog = InterfaceController.ConfirmAction;
		
		dialog.SetText("dialogLeaveClanText", "dialogConfirmAction");
		dialog.SetButtonText("buttonLeave", "buttonCancel");
		
		dialog.Open(callback);
	}

	public override bool PopupFinishBuild(ReturnVoid callback=null)
	{
		return DialogFinishBuild.Show(callback);
	}

	public override void ConfirmSpendCash(int cash, ReturnVoid callback, string text=null)
	{
		// A null or empty text falls back to the default purchase-confirmation key.
		if (string.IsNullOrEmpty(text))
		{
			text = "uiPurchaseConfirmationInfo";
		}

		// The lambda invokes callback only when the purchase is confirmed. callback is called
		// without a null check, so it must not be null.
		InterfaceController.PurchaseConfirm.Open(text, cash, () => 
		{
			callback();
		});
	}
	#endregion

	#region Generic Popups
	public override void ShowMoreResource( string resource, int amount=-1, ReturnVoid onBuyResource=null, bool useNearest=false )
	{
		DialogMoreResource.Show(resource, amount, onBuyResource, useNearest);
	}

	public override void ShowGenericPopup( string title, string text, string uniqueId=null, bool mustDecide=false )
	{
		DialogGeneric.Show(title, text, uniqueId, mustDecide);
	}

	public override void ShowUserBanned() 
	{
		// this only when say at maintence
		DialogGeneric dialog = DialogGeneric.Show("@bannedTitle", "@bannedContent", "BANNED", true);
		dialog.SetOnOkay(delegate() {
			GameManager.Quit();
		});
		dialog.HideClose();
	}
		
	public override void PopupMinHQ(int minLevel)
	{
		// The localized text contains a "[level]" token that is replaced with the number. For a
		// minLevel of 4 it becomes "4".
		DialogGeneric.Show("@upgradeCommandCenter", L.S("needToUpgradeHQ").Replace("[level]", minLevel.ToString()));
	}

	public override void PopupTrainUnits(ReturnVoid callback=null)
	{
		DialogGeneric dialog = DialogGeneric.Show("@uiNoUnitsBattleTitle", "@uiNoUnitsBattleDesc", "NO_UNITS", true);
		dialog.SetOnOkay( delegate () {

			// The defense dependency is looked up when OK is pressed, not when the popup opens. If
			// it is an UpgradableObject that is upgrading, the building slots open; otherwise,
			// including when it is null or not upgradable, the training dialog opens.
			UpgradableObject pad = GameManager.GetDefenseDependency() as UpgradableObject;

			if (pad != null && pad.IsUpgrading())
			{
				// Because initially a player will set up unit based upon cost so it looks like we are storing up resource to get a unit
				ShowBuildingSlots(true);
			}
			else
			{
				ShowTrainingDialog(true);
			}

		});
	}

	public override void PopupQuit()
	{
		DialogGeneric dialog = DialogGeneric.Show("@commander", "@sureWantToLeave", "QUIT_GAME", true);
		dialog.SetOnOkay( delegate() {
			// Before quitting, any running singleplayer campaign clears its map. When no campaign
			// exists, the quit goes ahead directly.
			SingleplayerCampaign campaign = SingleplayerCampaign.Get();
			if (campaign != null)
			{
				campaign.ClearMap();			
			}
			
			Application.Quit();
		});
	}

	public override void ShowFacebookConfirm(ReturnVoid onOkay, ReturnVoid onClose)
	{
		// Both handlers are attached as given, so the caller decides what confirming or dismissing
		// does.
		DialogGeneric dialog = DialogGeneric.Show("Switch Accounts", "Are you sure you want to switch accounts? You will lose your current progress and switch to your Facebook account.", "FACEBOOK_CONFIRM", true);
		
		dialog.SetOnOkay(onOkay);
		dialog.SetOnClose(onClose);
	}

	public override void PopupUnitHere()
	{
		DialogGeneric.Show("@cannotRepairTitle", "@cannotRepairDesc");
	}

	public override void PopupBuyAlertMode()
	{
		DialogGeneric.Show("@underAttackTitle", "@underAttackDesc");
	}

	public override void PopupNoRoomForObject()
	{
		DialogGeneric.Show("@cannotPlaceTitle", "@cannotPlaceDesc");
	}

	public override void PopupBaseShielded()
	{
		DialogGeneric.Show("@baseShieldTitle", "@baseShieldDesc");
	}

	public override void PopupMaxExceeded()
	{
		DialogGeneric.Show("@tooMany", "@moreUpgradeHQ");
	}

	public override void PopupUserShielded()
	{
		DialogGeneric.Show("@yourShieldActive", "@noTeleportShieldUp");
	}

	public override void PopupAllyBase()
	{
		DialogGeneric.Show("@alliedBase", "@cannotAttackAllyBase");
	}

	public override void PopupVisiting()
	{
		DialogGeneric.Show("@visitingBase", "@cannotAttackVisiting");
	}

	public override void PopupPassiveAlert()
	{
		DialogGeneric dialog = DialogGeneric.Show("@stillWithUs", "@comeBackToFight", "PASSIVE_ALERT", true);

		// When Show returns no dialog, nothing else in this method runs, including the disconnect.
		if (dialog == null)
		{
			return;
		}

		dialog.HideClose();
		dialog.SetOnOkay(delegate() {
				
			// The OK handler restores Time.timeScale to 1, undoing the freeze that
			// PerformDisconnect applies, and then shows loading and reinitializes the server
			// connection.
			Time.timeScale = 1f;
			GameManager.UI.ShowLoadingScreen(true);
			GameManager.Server.Initialize(false);
		});

		// The disconnect runs right after the popup is set up, so the game is frozen while the
		// player is asked whether they are still there.
		PerformDisconnect("UI :: Client idle");
	}

	public override void PopupUpdate(bool forcedUpdate = false)
	{
		// An optional update uses one message key and a forced update uses another. Both open the
		// store page on OK.
		string message = "@optionalUpdate";

		if (forcedUpdate)
		{
			message = "@importantUpdate";
		}

		DialogGeneric dialog = DialogGeneric.Show("@gameUpdate", message, "UPDATE", true);

		// Only a forced update disconnects and hides the close button. An optional update can be
		// dismissed and play continues.
		if (forcedUpdate)
		{
			PerformDisconnect("UI :: Client update required");
		}

		dialog.SetOnOkay(delegate() {
			GameManager.OpenStorePage();
		});

		if (forcedUpdate)
		{
			dialog.HideClose();
		}
	}

	public override void PopupDisableShield( OnActionReturn callback=null )
	{
		DialogGeneric dialog = DialogGeneric.Show("@shieldActive", "@doWantDisableShield");

		// The OK label is replaced with the localized disable text. Pressing it sends the
		// disable-shield request and passes the caller's callback on with it.
		dialog.SetOkayText(L.S("buttonDisable"));
		dialog.SetOnOkay(delegate() {
			ActionManager.DoRequestDisableShield(callback);
		});
	}


	public override void PopupLowPing()
	{
		// No low-ping warning is raised while a scenario is active.
		if (ScenarioManager.IsActive()) return;
		
		DialogGeneric.Show("@lowConnectionSpeed", "@wifiBattleWarning", "LOW_PING");
	}

	public override void PopupShutdown( int seconds )
	{
		// Seconds are shown as whole minutes rounded up, replacing "%s". For example, 90 seconds
		// gives CeilToInt(1.5), which is 2.
		string message = L.S("systemShutdownIn").Replace("%s", Mathf.CeilToInt(seconds/60f)+"");
		DialogGeneric dialog = DialogGeneric.Show("@shutDown", message, "SYSTEM_SHUTDOWN", true);

		if (dialog != null)
		{
			// A Timer is created with seconds*60, a count of 1 and the FIXED type, and
			// PopupMaintenance is its handler. It is only scheduled when the shutdown popup was
			// actually shown.
			new Timer(seconds*60, 1, PopupMaintenance, TimerType.FIXED);
		}
	}

	public override void PopupMaintenance()
	{
		DialogGeneric dialog = DialogGeneric.Show("@maintenance", "@systemUnderMaintenance", "MAINTENANCE", true);

		// As with the ban and memory popups, the close button is hidden and OK quits the game.
		dialog.SetOnOkay(delegate() {
			GameManager.Quit();
		});
		dialog.HideClose();
	}

	public override void PopupMinMemory()
	{
		DialogGeneric dialog = DialogGeneric.Show("@notEnoughMemory", "@deviceNotEnoughMemory", "MIN_MEMORY", true);
		
		dialog.SetOnOkay(delegate() {
			GameManager.Quit();
		});
		dialog.HideClose();


	}

	public override void PopupLoseUnitsWarning( ReturnVoid callback )
	{
		DialogGeneric dialog = DialogGeneric.Show("@uiCampaignDialog", "@uiUnitDeathWarningNoAvatar");
		dialog.HideClose();
		
		dialog.SetOnOkay(delegate() {
			callback();
		});

	}

	public override bool IsPopupActive( string id )
	{
		// Presence is decided by InterfaceController by popup id, the same uniqueId string passed
		// to DialogGeneric.Show, such as "DISCONNECTED".
		if (InterfaceController.Instance.IsShowingPopup(id))
			return true;
		
		return false;
	}

	public override void PopupDisconnect(string reason = null)
	{
		DialogGeneric dialog = DialogGeneric.Show("@disconnected", "@youDisconnected", "DISCONNECTED", true);

		if (dialog == null)
		{
			return;
		}

		dialog.HideClose();
		dialog.SetOnOkay(delegate() {
			
			Time.timeScale = 1f;
			// Other dialogs are closed before the loading screen is shown. CloseAllDialogs reopens
			// loading only if it was already open, and ShowLoadingScreen(true) then opens it in
			// either case.
			GameManager.UI.CloseAllDialogs();
			GameManager.UI.ShowLoadingScreen(true);
			GameManager.Server.Initialize(false);
		});

		// Moving the dialog to the last sibling changes its draw order among its siblings, so it
		// sits in front of them.
		dialog.transform.SetAsLastSibling();


		// The reason, null by default, goes to PerformDisconnect, which notifies the HUD,
		// disconnects the server and freezes time.
		PerformDisconnect(reason);
	}

	public override bool PopupLowPerformance( ReturnVoid callback )
	{
		// Not in the intro otherwise we don't see it
		if (GameManager.IsInIntro()) return false;

		DialogGeneric dialog = DialogGeneric.Show("@lowPerformanceTitle", "@lowPerformance", "LOW_PERFORMANCE", true);
		// A false return tells the caller nothing was shown, either because of the intro or
		// because Show returned no dialog. True means the popup is up and callback runs on OK.
		if (dialog == null) return false;

		dialog.SetOnOkay(callback);

		return true;
	}

	#endregion
	
	#region Main Screen Resource Updates

	public override void UpdateMainscreenResources()
	{
		InterfaceController.HUD.UpdateAllDisplays();
	}

	#endregion Main Screen Resource Updates

	#region In-Game Effects

	public override void MedalAwardedEffect(Vector3 worldPosition, int starType=0)
	{
		Sprite image = InterfaceController.GetMedalImage(starType);
		UnityEngine.UI.Image icon = null;

		// The star type is compared against the three types in setup data in order, and the first
		// match picks the HUD medal icon the effect flies to.
		if (starType == GameManager.SetupData.avatarKillStarType)
		{
			icon = InterfaceController.HUD.medalAvatarIcon;
		}
		else if (starType == GameManager.SetupData.hqKillStarType)
		{
			icon = InterfaceController.HUD.medalHeadquartersIcon;
		}
		else if (starType == GameManager.SetupData.damageKillStarType)
		{
			icon = InterfaceController.HUD.medalDamageIcon;
		}

		// An unmatched star type falls back to the generic resource tween, sent as one "medal".
		if (icon == null)
		{
			InterfaceController.HUD.TweenCollectResource(worldPosition, "medal", 1, 0);
		}
		else
		{
			InterfaceController.HUD.TweenIconCollect(worldPosition, icon, image);
		}
	}

	public override void ResourceCollectEffect(Vector3 position, string resource, int amount, int max=0)
	{
		InterfaceController.HUD.TweenCollectResource(position, resource, amount, max);
	}

	public override void ResourceUpdateEffect(string resource, int oldAmount, int newAmount)
	{
		// Resource names are matched exactly. "wood" drives the hardware counter and "veg" the
		// supplies counter, and any other name animates nothing.
		if (resource == "cash")
		{
			InterfaceController.HUD.TweenCashDisplay(oldAmount, newAmount);
		}
		else if (resource == "coins")
		{
			InterfaceController.HUD.TweenCoinDisplay(oldAmount, newAmount);
		}
		else if (resource == "wood")
		{
			InterfaceController.HUD.TweenHardwareDisplay(oldAmount, newAmount);
		}
		else if (resource == "veg")
		{
			InterfaceController.HUD.TweenSuppliesDisplay(oldAmount, newAmount);
		}
		else if (resource == "xp")
		{
			InterfaceController.HUD.TweenXpDisplay(oldAmount, newAmount);
		}
	}

	public override void SetScreenMessage(ScreenMessageType type, string text, int expireTime=0, bool showImmediately=false)
	{
		// CRATE and ENCOUNTER messages return without showing anything, CRATE_COLLECTABLE and
		// SHIELD use the single-message slot, and every other type is queued through AddMessage.
		switch (type)
		{
			// Display on HUD otherwise
		case ScreenMessageType.CRATE:
		case ScreenMessageType.ENCOUNTER:
			return;

		case ScreenMessageType.CRATE_COLLECTABLE:

			// The text argument is not used here. The crate message always shows the localized
			// crate-open string, and clicking it moves the camera to the last crate position.
			NotificationDisplayItem cnotif = InterfaceController.HUD.messageDisplay.SingleMessage(ScreenMessageType.CRATE_COLLECTABLE, L.S("uiMessageCrateOpen"), expireTime, true, false, true, true);
			cnotif.AddClickHandler(delegate() {
				GameManager.Camera.TweenTo(MapManager.LastCratePos);
				
			});

			break;

		case ScreenMessageType.SHIELD:

			NotificationDisplayItem snotification = InterfaceController.HUD.messageDisplay.SingleMessage(type, text, expireTime);
			// Whether the map has a shield is checked when the message is created. A shield added
			// later does not make an existing notification clickable.
			if (MapManager.HasShield())
			{
				snotification.AddClickHandler(delegate() {
					OpenStoreShields();
				});
			}

			break;

		// Generae notification to handle settings an icon properly
		default:

			// Handlers are attached after the message is added, so only ATTACK, UNIT_UPGRADE and
			// RESPAWN notifications respond to clicks.
			NotificationDisplayItem notif = InterfaceController.HUD.messageDisplay.AddMessage(type, text, expireTime, false, true, showImmediately);

			switch (type)
			{
			case ScreenMessageType.ATTACK:
				notif.AddClickHandler(delegate() {
					// The attack log button's visibility is checked at click time, so the click
					// does nothing while that button is hidden.
					if (InterfaceController.HUD.attackLogButton.IsVisible())
					{
						ShowAttackLog(true);
					}
				});
				break;

			case ScreenMessageType.UNIT_UPGRADE:
				notif.AddClickHandler(delegate() {
					ShowUnitUpgrades();
				});
				break;

			case ScreenMessageType.RESPAWN:
				notif.AddClickHandler(delegate() {

					// Camera tween to avatar if avatar exists
					AvatarObject avatar = MapManager.GetLocalAvatar();
					// The avatar is looked up at click time, so clicking after the avatar is gone
					// leaves the camera where it is.
					if (avatar != null)
					{
						GameManager.Camera.TweenTo(avatar.GetPos());
					}
				});
				break;
			}

			break;
		}
	}

	public override void RemoveScreenMessage(ScreenMessageType type)
	{
		InterfaceController.HUD.messageDisplay.RemoveSingleMessage(type);
	}

	public override void SetScreenMessage(string text) 
	{
		InterfaceController.Instance.SetScreenMessage(text);
	}

	public override void ShowBattleMessage(string type)
	{
		InterfaceController.Instance.ShowBattleMessage(type);
	}

	public override void SetEncounterTimeToStart(int time)
	{
		InterfaceController.HUD.SetEncounterTime(time);
	}

	public override void SetCrateSpawnTime(int time)
	{
		InterfaceController.HUD.SetCrateTime(time);
	}

	public override void ShowScoutTimer(bool isOpen, float time=0)
	{
		if (isOpen)
		{
			// The float time is truncated, not rounded, so 12.9 becomes 12.
			int value = (int)time;
			
			InterfaceController.HUD.SetScoutTime(value);
		}
		else
		{
			InterfaceController.HUD.SetScoutTime(0);
		}
	}

	public override void HideBattleTimer(PlayerAttackInfoVO info=null)
	{
		// Setting the HUD battle time to 0 clears the timer.
		InterfaceController.HUD.SetBattleTime(0);
	}

	public override void ShowBattleTimer(PlayerAttackInfoVO info, int endTime, bool forceUpdate=false)
	{
		InterfaceController.HUD.SetBattleTime(endTime);
	}

	public override void BattleTimerAddTime (int amount, GridObject fromObject=null)
	{
		InterfaceController.HUD.AddToBattleTime(amount);

		if (fromObject != null)
		{
			// Bonus time that comes from an object also plays a collect tween of "battleTime" from
			// that object's effect position to the HUD.
			Vector3 pos = fromObject.GetPositionFX();
			InterfaceController.HUD.TweenCollectResource(pos, "battleTime", amount, 0);
		}
	}

	public override void UpdatePlayerOnline(string playerId, bool isOnline)
	{
		// Look for changes when local player isn't who we are attacking
		if (MapManager.IsLocalPlayersMap() == false && MapManager.GetMapPlayerId () == playerId)
		{
			InterfaceController.HUD.UpdateAttackInfoOnline (isOnline);
		}
	}

	// only for local areas
	public override void ShowMissionHint(Task task)
	{
		InterfaceController.HUD.ShowMissionComplete();
	}

	public override void UpdateTargetLists()
	{
		InterfaceController.HUD.UpdateAttackLogCount();
	}

	public override void UpdateLatency()
	{
		InterfaceController.HUD.UpdateConnection();
	}

	// Pulls all UI from the screen (e.g. Icons, Bars)
	public override void ClearMapUI()
	{
		InterfaceController.Map.RemoveAll();
	}

	public override void RemoveHealthBar(GridObject gridObject)
	{
		InterfaceController.Map.DestroyBar(gridObject, MapBarType.HEALTH);
	}

	public override void CreateHealthBar(GridObject gridObject)
	{
		InterfaceController.Map.CreateBar(gridObject, MapBarType.HEALTH);
	}

	public override void UpdateHealthBar(GridObject gridObject, float fraction)
	{
		//health - Called from Base Grid Object Script ONLY when something changes
		InterfaceController.Map.UpdateBarDisplay(gridObject, fraction, MapBarType.HEALTH);
	}

	public override void ShowHealthBar(GridObject gridObject, bool shouldShow, bool isForced)
	{
		// DB-5257 - We no longer want to hide on mouse off
		InterfaceController.Map.ShowBar(gridObject, MapBarType.HEALTH);
	}

	//health
	public override bool IsHealthBarValid(GridObject gridObject)
	{
		return InterfaceController.Map.HasBar(gridObject, MapBarType.HEALTH);
	}

	public override void ShowTimeProgress(GridObject gridObject, bool shouldShow)
	{
		if (shouldShow)
		{
			// Timer bars are shown, hidden, checked and removed with MapBarType.ANY, while
			// creation uses the specific type mapped from TimeProgressType.
			InterfaceController.Map.ShowBar(gridObject, MapBarType.ANY);
		}
		else 
		{
			InterfaceController.Map.HideBar(gridObject, MapBarType.ANY);
		}
	}

	public override bool IsTimeProgressValid(GridObject gridObject)
	{
		return InterfaceController.Map.HasBar(gridObject, MapBarType.ANY);
	}

	public override void CreateTimeProgress(GridObject gridObject, TimeProgressType type)
	{
		// The progress type is mapped to a bar type by the map component, and the same mapping is
		// used again when SetTimeProgressType changes it.
		MapBarType barType = InterfaceController.Map.GetBarType(type);

		InterfaceController.Map.CreateBar(gridObject, barType);
	}

	public override void RemoveTimeProgress(GridObject gridObject)
	{
		InterfaceController.Map.DestroyBar(gridObject, MapBarType.ANY);
	}

	public override void SetTimeProgressValues(GridObject gridObject, int duration, int timeLeft)
	{
		// This overload takes the duration and time left, while health bars use the overload that
		// takes a fraction.
		InterfaceController.Map.UpdateBarDisplay(gridObject, duration, timeLeft, MapBarType.ANY);
	}

	public override void SetTimeProgressType(GridObject gridObject, TimeProgressType type)
	{
		MapBarType barType = InterfaceController.Map.GetBarType(type);
		InterfaceController.Map.UpdateBarType(gridObject, barType);
	}

	// Occurs when most buildable objects are selected
	public override void ShowMoveMode(GridObject gridObject, bool isPlaceMode=false)
	{
		InterfaceController.Map.CreateMoveInterface(gridObject, isPlaceMode);
	}

	public override void HideMoveMode()
	{
		InterfaceController.Map.DestroyMoveInterface();
	}

	// Primarily responsible for the building feature
	public override void UpdateMoveMode()
	{
		InterfaceController.Map.UpdateMoveInterface();
	}

	public override void CreateCollectIcon(GridObject gridObject)
	{
		FactoryObject f = gridObject as FactoryObject;

		// f is null when the object is not a FactoryObject, and it is passed on as null.
		InterfaceController.Map.CreateFactoryNotification(f);
	}

	public override void RemoveCollectIcon(GridObject gridObject)
	{
		InterfaceController.Map.DestroyNotification(gridObject);
	} 

	public override bool HasCollectIcon(GridObject gridObbject)
	{ 
		return InterfaceController.Map.HasNotification(gridObbject);
	} 

	public override void ShowCollectIcon(GridObject gridObject, bool shouldShow)
	{
		if (shouldShow)
		{
			InterfaceController.Map.ShowNotification(gridObject);
		}
		else
		{
			InterfaceController.Map.HideNotification(gridObject);
		}
	}

	// Active dialog
	public override bool IsToolTipValid(GridObject gridObject) 
	{
		// Tooltips and collect icons share the object's map notification. This check,
		// HasCollectIcon, RemoveToolTip and RemoveCollectIcon all act on that same notification.
		return InterfaceController.Map.HasNotification(gridObject);
	}

	public override void ShowToolTip(GridObject gridObject)
	{
		// The checks run in order and the first match wins. An object the game treats as the
		// "unit" dependency gets the training notification before its own type is tested.
		if (GameManager.IsObjectDependency( "unit", gridObject))
		{
			InterfaceController.Map.CreateTrainNotification(gridObject);
		}
		else if (gridObject is AvatarObject)
		{
			InterfaceController.Map.CreateAvatarNotification( gridObject as AvatarObject);
		}
		else if (gridObject is SiloObject)
		{
			InterfaceController.Map.CreateSiloNotification( gridObject as SiloObject);
		}
		else if (gridObject is CrateObject)
		{
			InterfaceController.Map.CreateCrateNotification( gridObject as CrateObject);
		}
		else if (gridObject is UnitObject)
		{
			InterfaceController.Map.CreateUnitNotification(gridObject as UnitObject);
		}
		else if (!GameSettings.Read.releaseMode)
		{
			// Outside release mode an unsupported object only logs its core type, and no tooltip
			// is created.
			string type = gridObject.GetCoreType();
			
			Debug.LogWarning("ModernWarsUI :: ShowToolTip :: object type not supported: " + type);
		}
	}
	
	public override void RemoveToolTip(GridObject gridObject)
	{
		InterfaceController.Map.DestroyNotification(gridObject);
	}

	public override void SetToolTipFade(GridObject gridObject, float duration)
	{
		// Notification handles it's own fade
	}

	public override bool HasRepairIcon(GridObject gridObject)
	{
		return InterfaceController.Map.HasRepairIcon(gridObject);
	}
	
	public override void ShowRepairIcon(GridObject gridObject)
	{
		InterfaceController.Map.CreateRepairIcon(gridObject);
	}

	public override void HideRepairIcon(GridObject gridObject)
	{
		InterfaceController.Map.DestroyRepairIcon(gridObject);
	}

	public override void ShowDeployIcon(GridObject gridObject)
	{
		InterfaceController.Map.CreateDeployIcon(gridObject);
	}

	public override GameObject ShowMapIndicator(Vector3 position, string name)
	{
		return InterfaceController.Walkthrough.CreateMapIndicator(position, name);
	}

	public override void AddFloatingText(Vector3 position, string text, Color colour)
	{
		MapFloatingText txt = InterfaceController.Map.AddFloatingText(text, colour);

		if (txt != null)
		{
			txt.SetWorldPosition(position);
		}
	}

	public override void AddFloatingText(Vector3 position, string resource, int amount)
	{
		MapFloatingText txt = InterfaceController.Map.AddFloatingText(resource, amount);
		
		if (txt != null)
		{
			txt.SetWorldPosition(position);
		}
	}

	public override void CreateLevelIcon(GridObject gridObject)
	{
		// Only objects whose core type is "unit" get a level icon. The icon sprite is chosen from
		// the unit's upgrade level.
		if (gridObject.GetCoreType() == "unit")
		{
			UnitObject unit = gridObject as UnitObject;

			Sprite image = InterfaceController.GetObjectLevelIcon("unit", unit.GetUpgradeLevel());
			InterfaceController.Map.CreateUnitLevelIcon( gridObject, image);
		}
	}

	public override void RemoveLevelIcon(GridObject gridObject)
	{
		InterfaceController.Map.DestroyUnitLevelIcon(gridObject);
	}

	public override List<string> GetMainScreenTokens()
	{
		return InterfaceController.HUD.TokenList;
	}

	public override bool IsAdvisorActive()
	{
		return InterfaceController.Walkthrough.IsAdvisorShowing;
	}

	public override void ShowAdvisor(UIManager.AdvisorSide side, string text, string sprite=null, bool isAlternate = false)
	{
		if (isAlternate)
		{
			InterfaceController.Walkthrough.ShowAdvisor(text, sprite);
		}
		else
		{
			InterfaceController.Walkthrough.ShowAdvisor(side, text, sprite);
		}
	}

	public override void RemoveAdvisor()
	{
		InterfaceController.Walkthrough.RemoveAdvisor();
	}

	public override void SetAdvisorCallback(ReturnVoid callback)
	{
		InterfaceController.Walkthrough.SetAdvisorCloseCallback(callback);
	}

	public override GameObject AddUIPointer(string uiToken, Vector2 offset, string image = null, float rotation = 0)
	{
		// The pointer target is found by its UI token. An unknown token yields null and no pointer
		// is created.
		GameObject go = UIManager.GetByUnityToken(uiToken);

		if (go != null)
		{
			RectTransform rtfm = go.GetComponent<RectTransform>();

			Pointer pointer = InterfaceController.Walkthrough.AddUIPointer(rtfm, offset, image, rotation);

			return pointer.gameObject;
		}
		
		return null;
	}

	public override GameObject AddObjectPointer(GridObject target, float yValue, string image = null, float rotation = 0)
	{
		Pointer pointer = InterfaceController.Walkthrough.AddObjectPointer(target, yValue, image, rotation);

		return pointer.gameObject;
	}

	public override GameObject AddWorldPointer(Vector3 position, string image = null, float rotation = 0)
	{
		Pointer pointer = InterfaceController.Walkthrough.AddWorldPointer(position, image, rotation);

		return pointer.gameObject;
	}

	public override void RemovePointer(GameObject pointer)
	{
		Pointer p = pointer.GetComponent<Pointer>();

		// A GameObject without a Pointer component is destroyed directly. A real pointer is
		// removed through the walkthrough so its own tracking is updated.
		if (p == null)
		{
			GameObject.Destroy(pointer);
		}
		else
		{
			InterfaceController.Walkthrough.RemovePointer(p);
		}
	}

	public override void RemoveAllPointers()
	{
		InterfaceController.Walkthrough.RemoveAllPointers();
	}

	public override void TogglePointerVisibility(bool isVisible)
	{		
		InterfaceController.Walkthrough.TogglePointerVisibility(isVisible);
	}

	public override bool IsConsoleShowing()
	{
		return InterfaceController.Console.IsOpen();
	}

	public override void ShowConsoleWindow(bool show)
	{
		if (show)
		{
			InterfaceController.Console.Open();
		}
		else
		{
			InterfaceController.Console.Close();
		}
	}

	public override void ClearConsole()
	{
		InterfaceController.Console.Clear();
	}

	public override void ConsoleLog(ConsoleLogType type, string text) 
	{
		ConsoleWindow cw = InterfaceController.Console;

		// FATAL is written as an error and TRACE as info, so the console has four output levels
		// for six log types. A type not listed here is dropped.
		switch (type)
		{
		case ConsoleLogType.FATAL:
			cw.Error(text);
			break;
			
		case ConsoleLogType.ERROR:
			cw.Error(text);
			break;
			
		case ConsoleLogType.WARNING:
			cw.Warning(text);
			break;
			
		case ConsoleLogType.LOG:
			cw.Log(text);
			break;
			
		case ConsoleLogType.INFO:
			cw.Info(text);
			break;
			
		case ConsoleLogType.TRACE:
			cw.Info(text);
			break;
		}
	}
	
	public override void ConsoleAddLog (string text, Color colour)
	{
		InterfaceController.Console.Add(text, colour);
	}

	public override void UpdateTerritoryControlAvailability()
	{
		InterfaceController.HUD.UpdateTerritoryControlButton();

		// When territory control becomes unavailable, the control and territory info dialogs are
		// closed after the HUD button is updated.
		if (!GameManager.TerritoryControl.IsAvaialble)
		{
			ShowTerritoryControl(false);
			InterfaceController.TerritoryInfo.Close();
		}
	}

	public override bool IsTerritorySummaryOpen()
	{
		return InterfaceController.TerritorySummary.IsOpen();
	}

	public override void ShowTerritorySummary(TerritoryBattleVO vo)
	{
		// Repeated calls while the summary is open are ignored, so the open summary keeps its
		// original data.
		if (IsTerritorySummaryOpen())
			return;

		InterfaceController.TerritorySummary.Open(vo);
	}

	public override void HideTerritorySummary()
	{
		InterfaceController.TerritorySummary.Close();
	}

	public override void ShowTerritoryControl(bool show)
	{
		if (show)
		{
			InterfaceController.TerritoryControl.Open();
		}
		else
		{
			InterfaceController.TerritoryControl.Close();
		}
	}

	public override void UpdateTerritoryList(TerritoryControlVO vo)
	{
		InterfaceController.TerritoryControl.UpdateMap(vo);
	}

	public override void ShowTerritoryHud(TerritoryDataVO vo)
	{
		// The main HUD is hidden before the territory HUD is shown, and HideTerritoryHud does the
		// reverse, so only one of the two is visible.
		HideMainScreen();
		InterfaceController.TerritoryHUD.Show(vo);
	}
	
	private void ShowTerritoryHud()
	{
		// This overload uses the territory that territory control currently reports.
		// ShowLoadingScreen uses it when loading finishes on a territory map.
		TerritoryDataVO vo = GameManager.TerritoryControl.GetTerritory();

		ShowTerritoryHud(vo);
	}

	/// <summary>
	/// Hides the territory hud and shows the main screen.
	/// </summary>
	public override void HideTerritoryHud()
	{
		ShowMainScreen();
		InterfaceController.TerritoryHUD.Hide();
	}

	public override void SetTerritoryBattleTime(int expiryTime)
	{
		InterfaceController.TerritoryHUD.SetBattleTime(expiryTime);
	}

	public override void SetTerritoryAlliance(int allianceId)
	{
		AllianceInfo vo = InterfaceController.GetAllainceData(allianceId);
		InterfaceController.TerritoryHUD.SetAlliance(vo);
	}

	public override void SetTerritoryScore(int score)
	{
		InterfaceController.TerritoryHUD.SetScore(score);
	}

	public override void OnTerritoryControlStart()
	{
		InterfaceController.TerritoryHUD.StartScoreUpdate();
	}

	public override void OnTerritoryControlStop()
	{		
		InterfaceController.TerritoryHUD.StopScoreUpdate();
	}

	#endregion

	#region Clan 

	public override bool IsClanDialogShowing()
	{
		return InterfaceController.JoinClan.IsOpen();
	}

	public override void OpenClanDialog()
	{
		InterfaceController.JoinClan.Open();
	}

	public override void CloseClanDialog()
	{
		InterfaceController.JoinClan.Close();
	}

	public override bool IsClanInfoShowing()
	{
		return InterfaceController.ClanInfo.IsOpen();
	}

	public override void OpenClanInfoDialog(ClanVO vo=null)
	{
		InterfaceController.ClanInfo.Open(vo);
	}

	public override void CloseClanInfoDialog()
	{
		InterfaceController.ClanInfo.Close();
	}

	public override bool IsClanLeaderboardShowing()
	{
		// Clan leaderboard calls use the same Leaderboard dialog as ShowLeaderboard, so opening or
		// closing through either path affects the other.
		return InterfaceController.Leaderboard.IsOpen();
	}

	public override void OpenClanLeaderboardDialog()
	{
		InterfaceController.Leaderboard.Open();
	}

	public override void CloseClanLeaderboardDialog()
	{
		InterfaceController.Leaderboard.Close();
	}

	public override void OpenClanRequestDialog()
	{
	}

	#endregion Clan

	#region Video Ad

	public override void UpdateAdvertButton()
	{
		// The checks run in order: no video available, then an active scenario, then the setup
		// flag, and the first failing check hides the button.
		if (!SupersonicAdController.IsVideoAvailable)
		{
			ShowVideoAdButton(false);
			return;
		}

		if (ScenarioManager.IsActive())
		{
			// don't show when non-singleplayer mode
			ShowVideoAdButton(false);
			return;
		}
		
		if (GameManager.SetupData.useSupersonicAds)
		{		
			// Once the credit period has passed, the button is shown again. For example, a start
			// of 1000 and a period of 3600 give 4600, so at time 5000 the button shows.
			if (GameManager.PlayerData.adCreditPeriodStart + GameManager.SetupData.adRewardPeriod < GameManager.GetTime())
			{
				// Don't yet exist on the server
				ShowVideoAdButton(true);
			}
			else if (GameManager.PlayerData.adCreditPeriodCount < GameManager.SetupData.adRewardPeriodCount)
			{
				ShowVideoAdButton(true);
			}
			else
			{
				ShowVideoAdButton(false);
			}
		}
		else
		{
			ShowVideoAdButton(false);
		}
	}

	public override void ShowVideoAdButton(bool showing)
	{
		InterfaceController.HUD.AdButtonVisible(showing);
		// The HUD button and the post-ad dialog's watch option are toggled together, so both
		// always show the same state.
		InterfaceController.PostVideoAd.ToggleWatchAd(showing);
	}

	public override void ShowPreVideoAdDialog(bool show)
	{
		if (show)
		{	
			InterfaceController.PreVideoAd.Open();
		}
		else
		{
			InterfaceController.PreVideoAd.Close();
		}

	}

	public override void ShowPostVideoAdDialog(int reward)
	{
		int rIndex = 0;

		int[] rewards = GameManager.SetupData.adRewards;

		// The dialog receives the position of the reward in the setup list. With rewards {5, 10,
		// 20} and a reward of 10 the index is 1, and an amount not in the list gives 0.
		for (int i=0;i<rewards.Length;++i)
		{
			if (reward == rewards[i])
			{
				rIndex = i;
				break;
			}
		}

		InterfaceController.PostVideoAd.Open(rIndex, reward);
	}

	#endregion

	#region Private Functions

	private void PerformDisconnect(string message)
	{		
		// The HUD is notified first and the server is disconnected with the message.
		InterfaceController.HUD.OnDisconnect ();

		GameManager.Server.Disconnect(message);

		// Time.timeScale is set to 0 last, freezing time-scaled game updates until one of the
		// popup OK handlers restores it to 1.
		Time.timeScale = 0f;
	}

	#endregion
}
