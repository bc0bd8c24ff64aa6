/*
 * Represents the player's avatar unit on the grid. It builds the avatar's body and head from
 * prefabs named in avatar info, applies equipped items to the player avatar stats, and runs a
 * death-and-respawn cycle. OnKilled stamps lastDeathTime. DoAvatarDeath, reached from
 * InvokeOnKilled and OnFinishSink, partly heals the avatar and moves it to the map's respawn
 * module. While lastDeathTime is nonzero on the local player's home map, the avatar counts as
 * respawning: it reads as dead, is limited in animations and hands selection to the spawn pad,
 * until AvatarRespawnThink calls DoAvatarRespawn to clear the stamp.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.net;
using com.raldaRex.dv8.util;

[AddComponentMenu("RaldaRex/Grid Objects/Avatar")]
public class AvatarObject : UnitObject {
	/// <summary>
	/// Optional state selector for the aura effect; SetAuraState and HideAura do nothing when it is
	/// unset.
	/// </summary>
	[Header("Avatar Settings")]
	public StateSelector auraState;
	
	/// <summary>
	/// Updated by SetAvatarId only after a body is in place; SetPrevHead and SetNextHead step from
	/// it.
	/// </summary>
	private int currentAvatarId = 0;
	private GameObject avatarHead = null;
	private GameObject avatarBody = null;
	private GameObject avatarArmour = null;
	/// <summary>
	/// Taken from the body's AvatarBody component in SetAvatarId and assigned only when one is
	/// found. Without it, weapon and armor changes only record the item, and GetCurrentWeapon
	/// returns null.
	/// </summary>
	private AvatarBody bodyComponent;

	/// <summary>
	/// Created lazily by LoadEquipment or EquipItem; HasEquipped treats null as nothing equipped.
	/// </summary>
	private List<AvatarItemVO> equippedItems;
	private AvatarItemVO equippedWeapon;
	private AvatarItemVO equippedArmor;

	/// <summary>
	/// Kept apart from the renderers so SetAvatarId can reapply it to a newly created body.
	/// </summary>
	private bool isBodyVisible = true;

	public PlayerAvatarVO PlayerAvatar {	get { return PlayerData as PlayerAvatarVO; } }
	public AvatarVO CoreAvatar {			get { return CoreData as AvatarVO; } }


	public AvatarItemVO GetWeaponItem() { return equippedWeapon; }
	public AvatarItemVO GetArmorItem() { return equippedArmor; }

	/// <summary>
	/// Respawns only when a respawn module exists and either noAction is set or ActionManager
	/// accepts the request, so noAction skips the request entirely. Clearing lastDeathTime ends the
	/// respawning state before body, health and indicator are restored.
	/// </summary>
	public void DoAvatarRespawn(bool paidCash = false, bool noAction = false) {
		var spawnPad = MapManager.GetRespawnModule();
		if(spawnPad != null && (noAction || ActionManager.DoRequestRespawnAvatar(this, paidCash))) {
			spawnPad.HideTimeProgress();
			spawnPad.RemoveTimeProgress();
			if(paidCash) { Select(); }
		        
			PlayerAvatar.lastDeathTime = 0;
		        
			SendToAvatarModule();
			SetBodyVisible(true);
			RestoreHealth(true);
			CreateUnitIndicator();

		    ShowTooltip();
		    ActionType = "Idle";
		}
	}

	public bool IsBodyVisible() {
		return isBodyVisible;
	}
	
	/// <summary>
	/// Toggles every Renderer under the body, inactive children included, instead of deactivating
	/// the body object. The flag is stored even when no body exists yet.
	/// </summary>
	public void SetBodyVisible(bool isVisible) {
	    isBodyVisible = isVisible;
		if(avatarBody == null) { return; }
        var renderers = avatarBody.GetComponentsInChildren<Renderer>(true);
        foreach(var renderer2 in renderers) {
            renderer2.enabled = isVisible;
        }
	}


	/// <summary>
	/// Acts only for the local player's initialised avatar while it is respawning. progress is the
	/// time left, clamped at zero: death at 1000 with respawnTime 60 gives 1060 - time, so 15 at
	/// time 1045. The pad bar is refreshed each tick but hidden in alert mode, and the automatic
	/// respawn also waits for alert mode to end.
	/// </summary>
	void AvatarRespawnThink() {
		if(!initialised || PlayerAvatar == null || !IsLocalPlayers()) { return; }
		if(PlayerAvatar.lastDeathTime == 0 || !IsRespawning()) { return; }
		int time = GameManager.GetTime();
		int progress = Math.Max(PlayerAvatar.lastDeathTime + CoreAvatar.respawnTime - time, 0);
		var spawnPad = MapManager.GetRespawnModule();
	    bool inAlertMode = GameManager.IsAlertMode();
        if(spawnPad != null) {
			spawnPad.CreateTimeProgress(TimeProgressType.AVATAR);
			spawnPad.SetTimeProgress(CoreAvatar.respawnTime, progress);
            if(inAlertMode) {
                spawnPad.HideTimeProgress();
            } else {
                spawnPad.ShowTimeProgress();
            }
		}
		if(progress <= 0 && !inAlertMode) {
			DoAvatarRespawn();
		}
	}

	/// <summary>
	/// Returns id unless it is the default -1, in which case the player avatar's avatarId is
	/// converted with Convert.ToInt32.
	/// </summary>
	public int ClientAvatarId(int id = -1) {
		int avatarId = id == -1 ? Convert.ToInt32(PlayerAvatar.avatarId) : id;
		return avatarId;
	}

	public int GetCurrentAvatarId() { return currentAvatarId; }

    // 1 = 100%
    public float GetCollectBonus() {
        // A zero multiplier or missing player data means no bonus; otherwise the stored value is a
        // percentage, so 150 becomes 1.5.
        if(PlayerAvatar == null || PlayerAvatar.factoryCollectionMultiplier == 0) { return 1; }
        return PlayerAvatar.factoryCollectionMultiplier / 100f;
    }

	/// <summary>
	/// Resolves the id the same way as ClientAvatarId.
	/// </summary>
	public int ServerAvatarId(int id = -1) {
		int avatarId = id == -1 ? Convert.ToInt32(PlayerAvatar.avatarId) : id;
		return avatarId;
	}

	/// <summary>
	/// Decided purely by the prefab name, so both checks return false for any other prefab.
	/// </summary>
	public bool IsFemale() {
		return prefab.name == "Female1";
	}

	public bool IsMale() {
		return prefab.name == "Male1";
	}

	/// <summary>
	/// Leaves the position unchanged when the map has no respawn module.
	/// </summary>
	public void SendToAvatarModule() {
		var respawnModule = MapManager.GetRespawnModule();
		if(respawnModule != null) {
			SetMapPosition(respawnModule.GetPos());
		}
	}

	/// <summary>
	/// Off the home map, or when LocalServer is loaded, the aura is only hidden and nothing else
	/// changes. Otherwise, when a respawn module exists, health is set to the configured proportion
	/// of max, rounded up (0.5 of 75 gives 38), and the avatar moves to the module with the
	/// Recovery aura.
	/// </summary>
	public void DoAvatarDeath() {
		DBG.Warning("Event::OnObjectTeleported", "An Avatar has successfully escaped death.");
		var respawnModule = MapManager.GetRespawnModule();

		if(!IsOnHomeMap() || LocalServer.IsLoaded()) {
			HideAura();
			return;
		}
		
		if(respawnModule != null) {
			
			float hpScale = GameManager.SetupData.avatarRespawnHealthProportion;
			SetHealth(Mathf.CeilToInt(GetMaxHealth() * hpScale));

			SendToAvatarModule();
			SetAuraState("Recovery");

			//Reset avatar transform
			if(IsLocalPlayers()) {
				transform.localScale = normalScale;
				SetBodyVisible(true);
				
				//Only play this animation if we are current map owner
				ForceAnimChange("Healing");
			} else {
				// Avatars of other players do not keep showing the recovery aura.
				HideAura();
			}
		}		
	}

	/// <summary>
	/// An avatar that isn't the local player's, or one on a map the local player doesn't own, loses
	/// its aura before normal attack handling.
	/// </summary>
	public override void OnTakeAttackInfo(AttackInfo attackInfo) {
		if(!IsLocalPlayers() || !MapManager.IsLocalPlayersMap()) {
			HideAura();
		}
		base.OnTakeAttackInfo(attackInfo);
	}

	protected override void OnAnimationComplete(string animName) {
		base.OnAnimationComplete(animName);
	}

	/// <summary>
	/// Sinking completion goes into the same death handling as InvokeOnKilled and does not call the
	/// base.
	/// </summary>
	protected override void OnFinishSink() {
		DoAvatarDeath();
	}

	/// <summary>
	/// The base pant duration is multiplied by the avatarPantScale game setting.
	/// </summary>
	public override float ModifyPantDuration(float duration) {
		return base.ModifyPantDuration(duration) * GameSettings.Read.avatarPantScale;
	}

	public override bool ShouldShowLevelIcon() {
		return false;
	}

	/// <summary>
	/// This and the following effect getters use the body component's current weapon, and fall back
	/// to the unit default when there is no current weapon.
	/// </summary>
	public override GameObject GetProjectileType() {
		var weapon = GetCurrentWeapon();
		return weapon != null ? weapon.projectileType : base.GetProjectileType();
	}

	public override GameObject GetInstantHitFX() {
		var weapon = GetCurrentWeapon();
		return weapon != null ? weapon.instantHitFX : base.GetInstantHitFX();
	}

	public override GameObject GetMissFX() {
		var weapon = GetCurrentWeapon();
		return weapon != null ? weapon.missFX : base.GetMissFX();
	}

	public override GameObject GetMuzzleFlash() {
		var weapon = GetCurrentWeapon();
		return weapon != null ? weapon.muzzleFlash : base.GetMuzzleFlash();
	}

	public override AudioClip GetFireSound() {
		var weapon = GetCurrentWeapon();
		return weapon != null ? weapon.fireSound : base.GetFireSound();
	}

	public override string GetAttackAnimation() {
		var weapon = GetCurrentWeapon();
		return weapon != null ? weapon.attackAnimation : base.GetAttackAnimation();
	}

	public override Transform GetMuzzle() {
		return muzzle;
	}

	/// <summary>
	/// Death handling runs before the base kill notification.
	/// </summary>
	public override void InvokeOnKilled() {
		DoAvatarDeath();
		base.InvokeOnKilled();
	}

	/// <summary>
	/// Only the avatar that MapManager reports triggers slow motion.
	/// </summary>
	public override bool DoesCauseSlowmo() {
		return MapManager.GetAvatar() == this;
	}

	public override bool ShouldSkipSlowmoEffect() {
		return true;
	}

	/// <summary>
	/// Reports that the avatar should not be cleared, and the clear hook below does nothing.
	/// </summary>
	public override bool OnShouldClear() {
		return false;
	}

	public override void OnClearFromMap() {
	}

	/// <summary>
	/// Combat stats come straight from the player avatar data, which EquipItem adjusts.
	/// </summary>
	public override int GetCoreAccuracy() {
		return PlayerAvatar.accuracy;
	}

	public override int GetAttackRadius() {
		return PlayerAvatar.attackRadius;
	}

	public override int GetAttackAP() {
		return PlayerAvatar.attackAPCost;
	}

	/// <summary>
	/// A hidden body, a death animation or the respawning state all count as dead. isAttackTest is
	/// ignored, and the base check always receives false.
	/// </summary>
	public override bool IsDead(bool isAttackTest = false) {
		if(!IsBodyVisible() || IsDeathAnimation()) {
			return true;
		}

		if(IsRespawning()) {
			return true;
		}

		return base.IsDead(false);
	}

	/// <summary>
	/// Applies only to the local player's avatar on the home map; a positive lastDeathTime marks
	/// the state, and DoAvatarRespawn resets it to zero.
	/// </summary>
	public bool IsRespawning() {
		if(!IsOnHomeMap() || !IsLocalPlayers()) { return false; }
		if(PlayerAvatar != null && PlayerAvatar.lastDeathTime > 0) {
			return true;
		}
		return false;
	}

	public override GridObject GetSelectObject() {
		//If in respawn state, return the respawn module as selectable object
		if(IsOnHomeMap() && IsRespawning()) {
			var spawnPad = MapManager.GetRespawnModule();
			if(spawnPad != null) {
				return spawnPad;
			}
		}

		return base.GetSelectObject();
	}

	/// <summary>
	/// The sound depends on whether the lost avatar belongs to the local alliance.
	/// </summary>
	public override void OnStartSlowmo() {
		if(IsInLocalAlliance()) {
			AudioManager.PlayUI("AvatarLost");
		} else {
			AudioManager.PlayUI("AvatarKill");
		}

		base.OnStartSlowmo();
	}

	/// <summary>
	/// Builds body and head from the player avatar id and copies the player's name before base
	/// initialisation. Then it picks the starting action: a dead local avatar heals, and a dead
	/// remote one is hidden.
	/// </summary>
	protected override void OnInitialise() {
		SetAvatarId(ClientAvatarId());

		var playerData = PlayerManager.FindPlayer(GetPlayerId());
		if(playerData != null) {
			PlayerAvatar.name = playerData.name;
		}
		
		base.OnInitialise();
		
		if(IsDead(false)) {
			if(IsLocalPlayers()) {
				ActionType = "Healing";
			} else {
				ActionType = "Dead";
				SetBodyVisible(false);
			}
		}
		else if(IsRespawning()) {
			ActionType = "Healing";
		} else {
			ActionType = "Idle";
		}
	}

	/// <summary>
	/// Attacks are refused only when the avatar is respawning and the session flag Died is also
	/// set.
	/// </summary>
	protected override bool OnCanBeAttacked(GridObject attacker) {
		if(IsRespawning() && SessionData.GetBool("Died")) {
			//Called if current avatar is in respawn and remote players try attack it
			return false;
		}
		
		return base.OnCanBeAttacked(attacker);
	}

	/// <summary>
	/// Runs whenever player data is set. The aura and position follow the respawn state, and the
	/// local player's avatar registers itself with MapManager.
	/// </summary>
	protected override void OnSetPlayerData() {
		base.OnSetPlayerData();

		if(IsRespawning()) {
			SetAuraState("Recovery");
			DestroyIndicator();
			SendToAvatarModule();
		} else {
			SetAuraState("Healthy");
		}

		// Items are loaded after the aura and position are set. Each call rebuilds equippedItems
		// from the stored item list.
		LoadEquipment();

		if(IsLocalPlayers()) {
			MapManager.SetLocalAvatar(this);
		}
	}

	/// <summary>
	/// While respawning, only Healing and death animations may start.
	/// </summary>
	protected override bool OnCanChangeAnimation(string animName) {
		if(IsRespawning() && animName != "Healing" && !IsDeathAnimation(animName, true)) {
			DBG.Warning("UnitObject::OnCanChangeAnimation", "Cannot change animation whilst respawning!");
			return false;
		}

		return base.OnCanChangeAnimation(animName);
	}

	/// <summary>
	/// Stamping lastDeathTime starts the countdown that AvatarRespawnThink reads.
	/// </summary>
	protected override void OnKilled() {
		SetLastDeathTime();
		HideTooltip();
		DestroyIndicator();
		base.OnKilled();
	}

	/// <summary>
	/// Zero in player data means unset, so the base value is used; GetMaxHealth follows the same
	/// rule.
	/// </summary>
	public override int GetMaxAP() {
		if(PlayerAvatar.actionPointMax == 0) {
			return base.GetMaxAP();
		}
		return PlayerAvatar.actionPointMax;
	}

	public override int GetMaxHealth() {
		if(PlayerAvatar.healthMax == 0) {
			return base.GetMaxHealth();
		}
		return PlayerAvatar.healthMax;
	}

	protected override void OnRevive() {
		SetAuraState("Healthy");
		base.OnRevive();
	}

	/// <summary>
	/// Clears MapManager's local avatar only if it points at this object.
	/// </summary>
	protected override void OnRemoved(bool bClearingMap) {
		if(MapManager.GetLocalAvatar() == this) {
			MapManager.SetLocalAvatar(null);
		}

		base.OnRemoved(bClearingMap);
	}
	
	public override void OnUpdate() {
		AvatarRespawnThink();
		base.OnUpdate();
	}

	/// <summary>
	/// Only a positive blast radius overrides the base value.
	/// </summary>
	public override int GetBlastRadius() {
		if(PlayerAvatar.blastRadius > 0) {
			return PlayerAvatar.blastRadius;
		}

		return base.GetBlastRadius();
	}

	public AvatarWeapon GetCurrentWeapon() {
		if(bodyComponent != null) {
			return bodyComponent.GetCurrentWeapon();
		}
		return null;
	}

	/// <summary>
	/// Each entry is expected as type:id, for example weapon:12. Entries with fewer than two parts
	/// are skipped, and parts past the second are ignored. The id is matched against
	/// RefreshData.avatarItems to get its avatarItemId, and entries with no match or no core data
	/// are dropped. Unlike EquipItem, this leaves the player stats unchanged, and a later armor or
	/// weapon entry replaces an earlier one as the equipped piece.
	/// </summary>
	private void LoadEquipment() {
		string[] equippedIds = PlayerAvatar.avatarItems;
		if(equippedIds == null) {
			return;
		}

		if(equippedItems == null) {
            equippedItems = new List<AvatarItemVO>();
		}
		equippedItems.Clear();

		foreach(string stringPair in equippedIds) {
			string[] pairsplit = stringPair.Split(':');
			if(pairsplit.Length < 2) {
				continue;
			}

			string aType = pairsplit[0];
			string equipTId = null;
			//Resolve equip type ID to GUID
			foreach(var vo in GameManager.RefreshData.avatarItems) {
				if(vo.id == pairsplit[1]) {
					equipTId = vo.avatarItemId;					
			        break;
				}
			}
			if(equipTId == null) { continue; }

			var eData = GameManager.GetAvatarItemCoreData(aType, equipTId);
			if(eData != null) {
                DBG.Log("AvatarObject::OnSetPlayerData", "Avatar has " + stringPair + " equipped.");

				if(eData.equipType == "armor") {
					SetEquippedArmor(eData);
				} else if(eData.equipType == "weapon") {
					SetEquippedWeapon(eData);
				}

				equippedItems.Add(eData);
			}
		}
	}

	/// <summary>
	/// Records the item even without a body component; the visual load happens only when one
	/// exists.
	/// </summary>
	public void SetEquippedWeapon(AvatarItemVO item) {
		equippedWeapon = item;

		if(bodyComponent != null) {
			bodyComponent.LoadWeapon(item);
		}
	}

	public void SetEquippedArmor(AvatarItemVO item) {
		equippedArmor = item;

		if(bodyComponent != null) {
			bodyComponent.LoadArmor(item);
		}
	}

	/// <summary>
	/// Matches on both equip type and id, not on reference.
	/// </summary>
	public bool HasEquipped(AvatarItemVO vo) {
		if(equippedItems != null) {
			foreach(AvatarItemVO item in equippedItems) {
				if(item.equipType == vo.equipType && item.id == vo.id) {
					return true;
				}
			}
		}
		return false;
	}

	public void SetLastDeathTime() {
		PlayerAvatar.lastDeathTime = GameManager.GetTime();
	}

	public GameObject GetHead() {
		return avatarHead;
	}

	public GameObject GetBody() {
		return avatarBody;
	}

	public void SetPrevHead() {
		SetAvatarId(GameManager.PrevAvatarId(currentAvatarId));
	}

	public void SetNextHead() {
		SetAvatarId(GameManager.NextAvatarId(currentAvatarId));
	}

	public string GetHeadName(int avatarId) {
		Dictionary<string, string>  data = GameManager.GetAvatarInfo(avatarId);
		if(data != null) {
			return data["Head"];
		}
		return null;
	}

	/// <summary>
	/// Replaces the equipped item of the same equip type. The old item's bonuses are subtracted
	/// from the player avatar data and the new item's are added: swapping armor with +20 health for
	/// armor with +50 moves healthMax from 100 to 130. Current health is capped right after
	/// healthMax changes.
	/// </summary>
	public void EquipItem(AvatarItemVO newItem) {
		if(equippedItems == null) {
			equippedItems = new List<AvatarItemVO>();
		}

		AvatarItemVO currentItem = null;
		//Find any already equipped item of same equip type and remove it from the equipped list
		foreach(var item in equippedItems) {
			if(item.equipType == newItem.equipType) {
				equippedItems.Remove(item);
				currentItem = item;
				break;
			}			
		}

		DBG.Warning("AvatarObject::EquipItem", "Avatar is now equipping the item (" + newItem.id + ")");

		//Remove old item stats and add new item stats to player
		if(currentItem != null) {
			PlayerAvatar.healthMax -= currentItem.maxHealth;
			PlayerAvatar.attackVsBuilding -= currentItem.attackVsBuilding;
			PlayerAvatar.attackVsUnit -= currentItem.attackVsUnit;
			PlayerAvatar.attackAPCost -= currentItem.attackAPCost;
			PlayerAvatar.attackAmmoCost -= currentItem.attackAmmoCost;
			PlayerAvatar.attackRadius -= currentItem.attackRadius;
			PlayerAvatar.accuracy -= currentItem.accuracy;
			PlayerAvatar.ammoQuantity -= currentItem.ammoQuantity;
			PlayerAvatar.actionPointMax -= currentItem.maxActionPoints;
			PlayerAvatar.actionPointTime -= currentItem.actionPointTime;
			PlayerAvatar.blastRadius -= currentItem.blastRadius;
		}

		PlayerAvatar.healthMax += newItem.maxHealth;
		if(GetHealth() > PlayerAvatar.healthMax) {
			SetHealth(PlayerAvatar.healthMax);
		}
		PlayerAvatar.attackVsBuilding += newItem.attackVsBuilding;
		PlayerAvatar.attackVsUnit += newItem.attackVsUnit;
		PlayerAvatar.attackAPCost += newItem.attackAPCost;
		PlayerAvatar.attackAmmoCost += newItem.attackAmmoCost;
		PlayerAvatar.attackRadius += newItem.attackRadius;
		PlayerAvatar.accuracy += newItem.accuracy;
		PlayerAvatar.ammoQuantity += newItem.ammoQuantity;
		PlayerAvatar.actionPointMax += newItem.maxActionPoints;
		PlayerAvatar.actionPointTime += newItem.actionPointTime;
		PlayerAvatar.blastRadius += newItem.blastRadius;

		//Now set the item equipped for the relevant gear type
		if(newItem.equipType == "armor") {
			SetEquippedArmor(newItem);
		} else if(newItem.equipType == "weapon") {
			SetEquippedWeapon(newItem);
		}

		//Add it into the equipped list
		equippedItems.Add(newItem);

		//Refresh health bar
		UpdateHealthBar();
	}

	/// <summary>
	/// Looks up the Body and Head names for the id and returns false with no changes if there is no
	/// info. The body is rebuilt only when its name differs from the current one. It is parented at
	/// this transform's position and rotation, and its Animation becomes the anim object. The head
	/// is always recreated, so a head change keeps the existing body.
	/// </summary>
	public bool SetAvatarId(int avatarId) {
		Dictionary<String, String>  data = GameManager.GetAvatarInfo(avatarId);
		if(data == null) { return false; }

		//Set avatar body
		string bodyName = data["Body"];
		string headName = data["Head"];

		if(avatarBody == null || avatarBody.name != bodyName) {
			if(avatarBody != null) {			
				Destroy(avatarBody);
			}

			avatarBody = Instantiate(PrefabManager.LoadAvatarBody(bodyName));
			if(avatarBody == null) {
				DBG.Error("AvatarObject::SetAvatarId", "Avatar is missing the required body prefab '" + bodyName + "'");
				return false;
			}
			// The instance takes bodyName so that the name comparison above recognises the same
			// body next time.
			avatarBody.name = bodyName;

		    if(transform == null) {
		        DBG.Error("AvatarObject::SetAvatarId", "The transform component for AvatarObject is null");
		        return false;
		    }

			avatarBody.SetActive(true);
			avatarBody.transform.position = transform.position;
			avatarBody.transform.rotation = transform.rotation;
			avatarBody.transform.parent = transform;			
			
			//If an anim object is setup, use the one from the avatar.
			SetAnimObject(avatarBody.GetComponent<Animation>());
			if(animObject != null) {
				animObject.enabled = true;
			}
		}

		//Destroy previous head and load new head
		if(avatarHead != null) {
			Destroy(avatarHead);
		}

		currentAvatarId = avatarId;
		avatarHead = Instantiate(PrefabManager.LoadAvatarHead(headName));
		avatarHead.SetActive(true);

		AvatarBody bodyComp = avatarBody.GetComponent<AvatarBody>();
		if(bodyComp != null) {
			bodyComp.Setup(this, avatarHead);
			bodyComponent = bodyComp;
		}
		
		RecolourHeadObject();
		SetBodyVisible(isBodyVisible);

		UpdateUnitLayers();

		return true;
	}

	public void RespawnNow() {
		DoAvatarRespawn(true);
	}

	/// <summary>
	/// Free when not dead; otherwise GameUtil.ScaleCost scales the configured respawn cost from the
	/// death time and respawn duration.
	/// </summary>
	public int RespawnCost() {
		if (PlayerAvatar.lastDeathTime == 0) { return 0; }
		return GameUtil.ScaleCost(GameManager.SetupData.avatarRespawnCost, PlayerAvatar.lastDeathTime, CoreAvatar.respawnTime);
	}

	public void SetAuraState(string state) {
		if(auraState != null) {
			auraState.SelectState(state);
		}
	}

	public void HideAura() {
		if(auraState != null) {
			auraState.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Copies the head material's _HairColor onto the first recolor object that has a Renderer,
	/// then stops. The head's MeshRenderer may sit on the head itself or on a child. Because
	/// sharedMaterial is written, every renderer sharing that material changes too.
	/// </summary>
	public void RecolourHeadObject() {
		if(recolorObjects == null) { return; }
		var headColour = avatarHead.GetComponent<MeshRenderer>();
		if(headColour == null) {
			//It's possible that the mesh is regged as a child of avatarHead
			headColour = avatarHead.GetComponentInChildren<MeshRenderer>();
		}
		if(headColour == null) {
			return;
		}
		
		foreach(GameObject targetObj in recolorObjects) {
			var targetRenderer = targetObj.GetComponent<Renderer>();
			if(targetRenderer != null) {
				targetRenderer.sharedMaterial.SetColor("_HairColor", headColour.sharedMaterial.GetColor("_HairColor"));
				return;
			}
		}
	}

	public bool SetHeadVariant(int avatarId) {
		return false;
	}

	public bool SetArmourVariant(int avatarId) {
		return false;
	}
}
