/*
 * A Unity component for a grid unit that decides whether the unit can attack, computes damage with
 * a distance-based hit chance, and plays the attack through projectiles, melee effects or misses.
 * OnUpdate runs each frame and drives pending withdrawals, debounced local-adjust requests, the
 * timed switch into terminator mode, and clearing of dead auto-lock targets. Selection, auto-lock
 * taps and stealth changes create or remove HUD objects such as the range indicator, lock marker,
 * line-of-sight line and stealth marker. ShootAt stores the outgoing attack in attackInfo, and the
 * animation and projectile callbacks (Fire, OnProjectileShot, OnProjectileFinish) later read it.
 * Awake must create routine before OnSetPlayerData calls SetTerminator, and OnCreated gives
 * attackInfo a value before the first shot.
 */
using com.raldaRex.dv8;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.net;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("RaldaRex/Grid Objects/Unit")]
public class UnitObject : TravellingObject
{
	/// <summary>
	/// GetMeleeEffect matches these entries by name against the first target's core type, ignoring
	/// case. When nothing matches, the instant-hit FX is used instead.
	/// </summary>
	[Header("Unit Settings")]
	public List<StringGameObject> meleeEffectTypes;

	// Weapon rotations. These are lookups for weapon rotations, using the parent animation as the key.
	public List<StringVector3> weaponRotations;

	/// <summary>
	/// Awake replaces any value assigned here with a new instance bound to this unit. That way it
	/// exists before OnSetPlayerData, SetTerminator or SetAutoLockTarget use it.
	/// </summary>
	public TerminatorRoutine routine;

    public GameObject projectileType;
    public GameObject reloadFX;
    public GameObject instantHitFX;
    public GameObject missFX;
    public GameObject muzzleFlash;
    public GameObject beginAttackFX;
    public AudioClip fireSound;
    /// <summary>
    /// DoProjectileEffects counts shots against this value and plays the fire sound only on the
    /// first shot of each burst. With 3, the sound plays on shots 1, 4, 7 and so on.
    /// </summary>
    public int burstLength;
    public float shotSpeed = 1.0f;
    /// <summary>
    /// Each axis of the aim point gets a random offset in the range -shotDeviance to +shotDeviance.
    /// </summary>
    public float shotDeviance;
    public float projectileHeight;
    public Transform muzzle;
    /// <summary>
    /// When set, the muzzle flash is parented to the muzzle so it follows the weapon after
    /// spawning.
    /// </summary>
    public bool muzzleLock;
    public GameObject weaponObject;
	/// <summary>
	/// This is the prefab. The spawned instance is kept in _stealthMarker so it is only created
	/// once and can be destroyed on removal or death.
	/// </summary>
	public GameObject stealthMarker;
	public UnitVO unitCoreData;

	/// <summary>
	/// Maps an animation name to the local Euler angles applied to weaponObject when that animation
	/// starts.
	/// </summary>
	protected Dictionary<string, Vector3> weaponDictionary;

	/// <summary>
	/// Zero means off. Any value above zero hides the sync bar and makes IsTerminatorMode true.
	/// HandleAutoTerminator sets 2, while CancelAutoTerminator and the default player-data path set
	/// 1.
	/// </summary>
	protected int terminatorMode = 0;

    protected GridObject autoLockTarget;
	protected Projectile projectile;
	/// <summary>
	/// Created empty in OnCreated and replaced by ShootAt with each new outgoing attack. Fire,
	/// DoProjectileEffects and the projectile callbacks read its first entry.
	/// </summary>
	protected GridObject.AttackData attackInfo;

	/// <summary>
	/// A value of 1 counts as "not set", so GetDamageScale falls back to PlayerUnit.damageScale.
	/// ShootAt puts it back to 1 at the start of each new attack.
	/// </summary>
	protected float damageScale = 1.0f;
    /// <summary>
    /// The end of the one-second window in which a second tap on the same lock target counts as a
    /// double tap.
    /// </summary>
    private float nextCanDoubleTapTime;
    /// <summary>
    /// -1 means full auto-lock (see IsFullAutoLock), and 1 is set for a single lock attempt.
    /// </summary>
    private int autoLockAttempts = 0;
    private UnitAttackLOS autoLockLOS;
    private GameObject _stealthMarker;
    private RenderRange renderRange;
    /// <summary>
    /// Touches on the unit are ignored until SetHasDeployed sets this.
    /// </summary>
    private bool hasDeployed;
    protected bool canNextShotMiss = true;
    private int burstCount = 0;
    protected bool isStealthed;
    protected bool isWithdrawing;

    /// <summary>
    /// Zero means the first recall check has not been scheduled yet.
    /// </summary>
    protected float nextCheckInactive;

	/// <summary>
	/// True only while ForceAnimChange sets ActionType, so that OnCanChangeAnimation accepts that
	/// change.
	/// </summary>
	private bool forceAllowAnimChange = false;
	/// <summary>
	/// Non-null while a remote stealthed unit is briefly shown after FlashStealthOff.
	/// </summary>
	private Timer stealthTimer;
	private Timer _rotateTimer;

	/// <summary>
	/// Zero means no local-adjust request is pending. Otherwise it is the Time.time at which
	/// HandleLocalAdjust sends one.
	/// </summary>
	protected float nextLocalAdjust;
	/// <summary>
	/// Zero means no countdown is running. Otherwise it is the Time.time after which
	/// HandleAutoTerminator switches the unit to terminator mode 2.
	/// </summary>
	protected float setToTerminatorIn;
	protected bool isReloading;
	protected bool doesIgnoreCover = false;

	/// <summary>
	/// HandleWithdraw calls this only once the unit has no outgoing or incoming attacks and is not
	/// moving.
	/// </summary>
	protected virtual void OnWithdraw()
	{
		Deselect();
		
		Teleport(TeleportType.Withdraw, true);
    }

	public override bool OnGetDoesObstruct(GridObject other)
	{
		// Units of the same alliance never block each other; everything else uses the base rule.
		if (other is UnitObject && other.IsSameAlliance(this))
			return false;

		return base.OnGetDoesObstruct(other);
	}

	public override float ModifyPantDuration(float duration) 
	{
		// The tutorial scaling comes from the routine's auto-move scalar and is checked before the
		// encounter scale, so a unit that is both gets only the tutorial factor.
		if (routine != null && IsTutorialObject())
			return duration * routine.GetAutoMoveScalar();
			
		if (IsEncounterUnit())
			return duration * GameSettings.Read.encounterPantScale;

		return duration; 
	}

	public override void TurnToFaceTarget(GridObject target, float time = 1.0f)
	{
        RotateToFace(target);
	}

	/// <summary>
	/// The checks run in order: melee range, a reload or recharge on remote units, target stealth,
	/// moving targets, attack type, and finally idle state. A local unit that is reloading skips
	/// the idle check, so it can be given an attack while busy.
	/// </summary>
	protected override bool OnCanAttackTarget(GridObject target, bool ignoreRange)
	{
		// Range is enforced here only for melee units, and only when the caller does not ask to
		// ignore range.
		if (!ignoreRange && IsMelee() && Distance(target) > GetAttackRadius())
			return false;

        var hasWaitingIncomingAttack = isReloading || isRecharging;
        var isLocal = IsLocalPlayers();

        if (!isLocal && hasWaitingIncomingAttack)
            return false;

        var targetTO = target as TravellingObject;
        var targetUnitObject = target as UnitObject;

		if (targetUnitObject != null && targetUnitObject.GetStealthed())
			return false;

		// Don't let anybody attack a moving target. It breaks ai.
		if (!GameSettings.Read.canAttackMovingUnits && targetTO != null && targetTO.IsMoving())
			return false;

		if (!DoesAttackType(target))
			return false;

        // Local units in the middle of a reload or recharge return true here, before the idle
        // check below.
        if (isLocal && hasWaitingIncomingAttack)
            return true;

        return IsIdle();
	}

	public override void OnClearFinalMoveTarget()
	{
		// For locally owned units, reaching the end of a move lets the routine act at once.
		if (routine != null && IsLocalPlayers())
		{
			routine.PerformNow();
		}

		base.OnClearFinalMoveTarget();
	}

	public override bool OnShouldIgnoreTouch()
	{
		// An undeployed unit ignores all touches, whatever the base class would decide.
		if (!HasDeployed())
			return true;
		
		return base.OnShouldIgnoreTouch();
	}

	public override bool ShouldDoLineOfSight(GridObject target)
	{
		if (DoesIgnoreLineOfSight())
			return false;

		return base.ShouldDoLineOfSight(target);
	}

	public override bool ShouldDoCoverChecks(GridObject target)
	{
		// Cover is skipped if either the unit's core data or the player unit's ignoreCover flag
		// asks for it.
		if (DoesIgnoreCover())
			return false;

		if (PlayerUnit.ignoreCover)
			return false;

		return base.ShouldDoCoverChecks(target);
	}

	public override void OnCancelOrder()
	{
		// The lock and final move target are dropped before the base class cancels the order.
		ResetAutoLockTarget();
		ClearFinalMoveTarget();

		base.OnCancelOrder();
	}

	public override bool OnCanUpdateMoveQueue()
	{
		return base.OnCanUpdateMoveQueue();
	}

	/// <summary>
	/// The forced flag is checked first so that ForceAnimChange can bypass both the attacking guard
	/// and the dead guard below.
	/// </summary>
	protected override bool OnCanChangeAnimation(string animName)
	{
		if (forceAllowAnimChange)
			return true;

		// While any outgoing attack is pending, only the attack animation may be set.
		if (animName != GetAttackAnimation() && GetOutgoingAttackCount() > 0)
		{
			DBG.Warning("UnitObject::OnCanChangeAnimation", GetIdentityString() + " cannot change anim to " + animName + " whilst attacking!");
			return false;
		}

		// A dead unit may only switch to "Dead" or "Die". If its current animation is not a death
		// animation, the requested name is still applied through ForceAnimChange before false is
		// returned.
		if (animName != "Dead" && animName != "Die" && IsDead())
		{
			DBG.Warning("UnitObject::OnCanChangeAnimation", GetIdentityString() + " cannot change anim to " + animName + " whilst dead!");
			
			if (!IsDeathAnimation())
				ForceAnimChange(animName);

			return false;
		}
		
		return base.OnCanChangeAnimation(animName);
	}
	
	protected override void OnStartPlayAnimation(string animName)
	{
		// Rotate the weapon here
		if (weaponObject != null && weaponDictionary != null && weaponDictionary.ContainsKey(animName))
		{
			weaponObject.transform.localEulerAngles = weaponDictionary[animName];
		}

        // The begin-attack effect spawns when the attack animation starts, at the unit's current
        // position and rotation.
        if (animName == GetAttackAnimation() && beginAttackFX != null)
        {
            Instantiate(beginAttackFX, transform.position, transform.rotation);
        }
        
		base.OnStartPlayAnimation(animName);
	}
	protected override bool OnCanShowTooltip()
	{
		if (GetStealthed())
			return false;

		return base.OnCanShowTooltip();
	}

	public override bool ShouldShowLevelIcon()
	{
		return true;
	}

    /// <summary>
    /// A change in ammo, damage, healing or a manual AP change all schedule a debounced
    /// local-adjust request through DoLocalAdjust.
    /// </summary>
    protected virtual void OnChangeAmmo(int oldAmmo, int newAmmo)
	{
		DoLocalAdjust();
	}

	protected override void OnDamaged(int damage)
	{
		DoLocalAdjust();

		base.OnDamaged(damage);
	}

	protected override void OnHealed(int amount)
	{
		DoLocalAdjust();

		base.OnHealed(amount);
	}

	/// <summary>
	/// Only dead units are cleared from the map, and clearing teleports them out with
	/// TeleportType.Clear.
	/// </summary>
	public override bool OnShouldClear()
	{
		return IsDead();
	}

	public override void OnClearFromMap()
	{
		Teleport(TeleportType.Clear);
	}

    public override int GetMaxHealth()
    {
        return LevelData.maxHealth;
    }

    /// <summary>
    /// Costs are read from the core unit's own level data, not from the player's current level
    /// record.
    /// </summary>
    public override int GetCostCash()
    {
        return CoreUnit.LevelData.costCash;
    }
    public override int GetCostCoins()
    {
        return CoreUnit.LevelData.costCoins;
    }
    /// <summary>
    /// Example: TravellingObject target, attack vs unit 40, damage scale 1.5 gives floor(60) = 60.
    /// A category modifier of 1.25 gives ceil(75) = 75, and a distance modifier of 0.9 gives
    /// ceil(67.5) = 68. If the miss roll passes and the target's damageMod is 0.5, the result is
    /// 34. A miss returns 0 before damageMod is applied.
    /// </summary>
    public override int CalculateDamage(GridObject target, float distanceModifier)
	{
        var attackVsType = GetAttackVsBuilding();

        // Any TravellingObject target uses the vs-unit value; every other target uses the
        // vs-building value.
        if (target is TravellingObject)
            attackVsType = GetAttackVsUnit();

        attackVsType = Mathf.FloorToInt(attackVsType * GetDamageScale());
		attackVsType = Mathf.CeilToInt(attackVsType * CoreUnit.GetDamageModifier(target.CoreData));		// Bonus damage depending on unit categories
		attackVsType = Mathf.CeilToInt(attackVsType * distanceModifier);

		if (PlayerUnit.canMiss)
        {
            // Without a loaded LocalServer the miss roll always happens. With one, it happens only
            // when the server allows misses and this unit's next shot may miss.
            if (!LocalServer.IsLoaded() || (LocalServer.AllowMisses && CanNextShotMiss()))
            {
                int accuracy = GetAccuracy(target.GetPos());
                int randomInt = GameUtil.GetRandom(0, 99);

                // A miss happens when the random roll is greater than the accuracy. With accuracy
                // 80, a roll of 85 misses and a roll of 80 hits.
                if (accuracy < randomInt)
                {
                    return 0;
                }
            }
        }

        return Mathf.CeilToInt(attackVsType * target.PlayerData.damageMod);
	}

	protected override bool OnShowSyncBar(string action)
	{
		if (terminatorMode > 0)	// Terminator mode, don't show a sync bar
			return false;

		return base.OnShowSyncBar(action);
	}

	public override bool OnPickableByAI(UnitObject unit)
	{
		if (GetStealthed())
			return false;

		return base.OnPickableByAI(unit);
	}

	protected override void OnMoveTileDifferent(Vector2 oldPos, Vector2 newPos, int oldRotation, int newRotation)
	{
		base.OnMoveTileDifferent(oldPos, newPos, oldRotation, newRotation);
    }

    protected override void OnMoveTile(Vector2 oldPos, Vector2 newPos, int oldRotation, int newRotation)
	{
		// If the selected unit is locked onto this unit, or is this unit with a lock, its
		// line-of-sight line is rebuilt for the new tile.
		var selUnit = SelectionManager.Selected as UnitObject;

		if (selUnit != null && selUnit.GetAutoLockTarget() == this)
        {
            selUnit.UpdateAutoLockLOS();
        }
        // Update our LOS
        else if (selUnit == this && selUnit.HasAutoLock())
        {
            selUnit.UpdateAutoLockLOS();
        }

		UpdateUnitVisibility();

		base.OnMoveTile(oldPos, newPos, oldRotation, newRotation);
	}

	protected override void OnChangeAP(int oldAP, int newAP, bool auto)
	{
		// AP changes marked as auto do not trigger a local-adjust request.
		if (!auto)
		{
			DoLocalAdjust();
		}

		base.OnChangeAP(oldAP, newAP, auto);
	}

	/// <summary>
	/// Example: max ammo 10 and current ammo 7 give a reload cost of 3.
	/// </summary>
	public virtual int GetCostReload()
	{
		return GetMaxAmmo() - GetAmmo();
	}

	public virtual int GetAttackAP()
	{
		return LevelData.attackAPCost;
	}

	protected override void OnAnimationComplete(string animName)
	{
		// Ending the reload animation clears isReloading, which lets IsAbleToTravel and
		// OnCanAttackTarget treat the unit normally again.
		if (animName == "Reload")
		{
			isReloading = false;
			ActionType = "Idle";
		}

		if (animName == GetAttackAnimation())
        {
            ForceAnimChange("Idle");
        }

		base.OnAnimationComplete(animName);
	}

    public override void OnClearOutgoingAttack(AttackInfo attackInfo)
    {
        // Once an attack clears, the selected unit's walk positions are shown again and its attack
        // animation is dropped to idle.
        if (SelectionManager.Selected == this)
        {
            MapManager.ShowWalkPositions(true);
        }

        if (ActionType == GetAttackAnimation())
        {
            ForceAnimChange("Idle");
        }

        base.OnClearOutgoingAttack(attackInfo);
    }

	public override bool IsAbleToTravel()
	{
		if (isReloading)
			return false;

		return base.IsAbleToTravel();
	}

    /// <summary>
    /// Withdrawal, local adjust and the auto-terminator timer still run for dead units. The
    /// auto-lock check and the health bar update run only while alive, and the health bar is hidden
    /// while stealthed.
    /// </summary>
    public override void OnUpdate()
	{
        if (gameObject == null)
            return;

        HandleWithdraw();
		HandleLocalAdjust();
		HandleAutoTerminator();

		if (IsDead())
		{
            base.OnUpdate();
            return;
		}

		HandleAutoLock();
		ShowHealthBar(!isStealthed);

		base.OnUpdate();
	}

	/// <summary>
	/// The withdrawal set by SetToWithdraw waits until there are no outgoing or incoming attacks
	/// and no movement. It then runs once and clears its flag.
	/// </summary>
	private void HandleWithdraw()
	{
		if (!isWithdrawing)
		{
			return;
		}

		if (GetOutgoingAttackCount() > 0)
        {
            return;
        }

        if (GetIncomingAttackCount() > 0)
        {
            return;
        }

        if (IsMoving())
		{
			return;
		}

		OnWithdraw();
		isWithdrawing = false;
	}

	private void HandleAutoLock()
	{
		var target = GetAutoLockTarget();

		if (target == null || !IsLocalPlayers())
			return;

		// When the locked target dies, the lock and its visuals are removed and the
		// auto-terminator countdown restarts.
		if (target.IsDead())
		{
			ResetAutoLockTarget();
			ResetAutoTerminatorTime();
		}
	}

	private void HandleLocalAdjust()
	{
		// Sends one request once the scheduled time is reached, then zeroes the time so nothing
		// repeats until DoLocalAdjust runs again.
		if (nextLocalAdjust != 0 && Time.time >= nextLocalAdjust)
		{
			ActionManager.DoRequestLocalAdjust(this);
			nextLocalAdjust = 0.0f;
		}
	}

	private void HandleAutoTerminator()
	{
        if (!IsLocalPlayers())
            return;

        // We don't want the unit going off and doing stuff if we have an action queued.	
        if (IsMoving() || IsDoingAction() || (path != null && path.Count > 0))
            return;

        if (setToTerminatorIn > 0 && Time.time >= setToTerminatorIn)
        {
            SetTerminator(2);
            setToTerminatorIn = 0.0f;
        }
    }
    
	private void DoLocalAdjust()
	{
		// Every call pushes the request 0.1 s later, so a burst of changes gives one request.
		// Calls at 1.00 and 1.05 send a single request at 1.15.
		nextLocalAdjust = Time.time + 0.1f;
	}

	public bool DoesIgnoreCover()
	{
		return CoreUnit.isIgnoreCover;
	}

	public bool DoesIgnoreLineOfSight()
	{
		return CoreUnit.isIgnoreLineOfSight;
	}

    public void SetNextDamageScale(float scale)
	{
		damageScale = scale;
	}

    public void SetNextShotCanMiss(bool canMiss)
    {
        canNextShotMiss = canMiss;
    }

	public void SetCanIgnoreCover(bool ignoreCover)
	{
		doesIgnoreCover = ignoreCover;
    }

    public float GetDamageScale()
	{
        // A scale of exactly 1 is treated as unset, so the player unit's scale is used instead.
        // Any other value set through SetNextDamageScale wins.
        if (damageScale == 1f)
            return PlayerUnit.damageScale;

		return damageScale;
	}

    public bool CanNextShotMiss()
    {
        return canNextShotMiss;
    }

    public bool IsRecon()
	{
		return CoreUnit.isRecon;
	}

	public bool CanWithdraw()
	{
		// Withdrawal needs the cooldown to be fully spent and a non-zero AP.
		if (GetWithdrawTimeLeft() != 0 || GetAP() == 0)
		{
			return false;
		}

		return true;
	}

	public void DoReloadFX()
	{
		// The reload state is set before the FX null check, so it applies even for units without
		// reload FX. OnAnimationComplete("Reload") clears it.
		ActionType = "Reload";
		isReloading = true;

		if (reloadFX == null)
			return;

		Instantiate(reloadFX, transform.position, Quaternion.identity);
	}

	public bool IsReloading()
	{
		return isReloading;
	}

	public bool CanReload()
	{
		return GetAmmo() < GetMaxAmmo();
	}

	public int GetWithdrawTimeLeft()
	{
		// A local unit on an alliance map outside alert mode has no withdrawal cooldown at all.
		if (IsLocalPlayers() && MapManager.IsAllianceMap() && GameManager.IsAlertMode() == false)
		{
			return 0;
		}
		
		var teleportTime = PlayerUnit.lastTeleportTime;
		var cooldown = CoreUnit.teleportCooldown;
		var telports = teleportTime + cooldown;
		// Example: last teleport 1000, cooldown 300, game time 1200 gives 100. At time 1400 the
		// value is clamped to 0.
		var sub = telports - GameManager.GetTime();

		return Math.Max(sub, 0);
    }

    public int GetPopulation()
    {
        return CoreUnit.population;
    }

	public int GetWithdrawCooldown()
	{
		return CoreUnit.teleportCooldown;
	}
    
	public void ResetAutoTerminatorTime()
	{
		float seconds = GameSettings.Read.terminatorConfig.autoInterval;

		// A zero or negative interval disables the auto-terminator and leaves any existing
		// countdown as it is.
		if (seconds <= 0f)
		{
			return;
		}

		setToTerminatorIn = Time.time + seconds;
	}

	public void CancelAutoTerminator()
	{
		// Only local units switch to mode 1, but the countdown is cleared for every unit.
		if (IsLocalPlayers())
			SetTerminator(1);

		setToTerminatorIn = 0.0f;
	}

	public string GetWithdrawTimeString()
	{
		var secondsLeft = GetWithdrawTimeLeft();

		if (secondsLeft <= 0)
			return "00m 00s";

		TimeSpan t = TimeSpan.FromSeconds(secondsLeft);
		
		// Example: 125 seconds gives "02m 05s". TimeSpan.Minutes excludes whole hours, so 3725
		// seconds also gives "02m 05s".
		return string.Format("{0:D2}m {1:D2}s", t.Minutes, t.Seconds);
	}
	
	public string GetAttackPreference()
	{
		return CoreUnit.aiAttackPreference;
	}

	public void ForceAnimChange(string newAnim)
	{
		forceAllowAnimChange = true;

		ActionType = newAnim;

		forceAllowAnimChange = false;
	}

	public bool IsModerator()
	{
		return CoreUnit.isModerator;
	}
	
	/* === vv Autolock Logic vv === */
	public bool IsFullAutoLock()
    {
		// SetAutoLockTarget sets -1 in the double-tap-attack and default modes, and 1 in the
		// double-tap-lock mode or on the second tap of a double-tap attack.
		return autoLockAttempts == -1;
    }
	
	/* === vv AI Logic vv === */
	public int GetAccuracy(Vector2 target)
	{
		// Accuracy falls linearly from 100 at distance 0 to the core accuracy at the attack
		// radius, with integer division. Core 70 and radius 6 give a step of 5, so distance 4
		// gives 80. Core 70 and radius 8 give a step of 3, so distance 8 gives 76. Further out it
		// keeps dropping and is clamped at 0.
		var accuracy = GetCoreAccuracy();
		var divideRatio = (100 - accuracy) / GetAttackRadius();
			accuracy = Math.Max(0, 100 - (divideRatio * Distance(target)));

		return GameUtil.FloorToInt(accuracy);
	}

	public bool IsAutoLockPending()
    {
        // True while the one-second double-tap window from the last lock is still open.
        return nextCanDoubleTapTime > Time.time;
    }

	public virtual int GetCoreAccuracy()
	{
		return LevelData.accuracy;
	}

	public virtual int GetAttackRadius()
	{
		return LevelData.attackRadius;
	}

	/// <summary>
	/// A repeat tap on the current lock target in a double-tap mode never re-locks. Inside the
	/// window, DoubleTapAttack sets one attempt and lets the routine attack now, while
	/// DoubleTapLock does nothing. Outside the window, the lock is removed. Example
	/// (DoubleTapAttack): a tap at 10.0 locks with a window until 11.0, a tap at 10.6 attacks, and
	/// a tap at 12.0 unlocks. In other cases the old lock is replaced and the routine runs at once.
	/// </summary>
	public void SetAutoLockTarget(GridObject target, bool basicMode = false)
	{
        var isDoubleTapLock = GameSettings.Read.unitAutoLock == AutoLockType.DoubleTapLock;
        var isDoubleTapAttack = GameSettings.Read.unitAutoLock == AutoLockType.DoubleTapAttack;

        // Check for an attempted auto lock on an existing auto lock target
        if (autoLockTarget == target && HasAutoLock())
		{
            if (isDoubleTapLock || isDoubleTapAttack)
            {
                // We're in the trigger zone, so we are executing an autolock
                if (Time.time <= nextCanDoubleTapTime)
                {
                    // Unit attack is triggered by 2 taps on the lock button
                    if (isDoubleTapAttack)
                    {
                        nextCanDoubleTapTime = 0.0f;

                        SetAutoLockAttempts(1);
                        routine.SetCanAutoAttackNow();
                    }
                }
                // We aren't in the trigger zone, reset everything to start the timer again.
                else
                {
                    ResetAutoLockTarget();
                }

                return;
            }
        }

        ClearFinalMoveTarget();
		ResetAutoLockTarget();
	    autoLockTarget = target;

        // Basic mode sets the target without a marker or line-of-sight line, and removes any
        // existing marker.
        if (!basicMode)
		{
			MapManager.CreateAutoLockMarker(this, autoLockTarget);
			CreateAutoLockLOS();
		}
		else
		{
			MapManager.RemoveAutoLockMarker(this, true);
		}

		if (isDoubleTapLock)
        {
            nextCanDoubleTapTime = Time.time + 1.0f;

            SetAutoLockAttempts(1);
        }
        else if (isDoubleTapAttack)
        {            
            nextCanDoubleTapTime = Time.time + 1.0f;

            SetAutoLockAttempts(-1);
        }
        else
        {
            SetAutoLockAttempts(-1);
        }

        routine.PerformNow();
    }

	public void ResetAutoLockTarget()
	{
		// Does nothing when there is no lock. The double-tap window and the attempt count are left
		// unchanged.
		if (HasAutoLock())
		{
			autoLockTarget = null;
			RemoveAutoLockLOS();
			MapManager.RemoveAutoLockMarker(this, false);
		}
	}

	public void SetAutoLockAttempts(int attempts)
	{
		autoLockAttempts = attempts;
	}

	public void RemoveAutoLockLOS()
	{
		if (autoLockLOS != null)
		{
			Destroy(autoLockLOS.gameObject);
			autoLockLOS = null;
		}
	}
	
	public void UpdateLockMarker()
	{
		// The marker is removed and then recreated for the current target, which keeps it in step
		// with selection.
		MapManager.RemoveAutoLockMarker(null, false);
		MapManager.CreateAutoLockMarker(this, autoLockTarget);
	}

	public void SetToWithdraw()
	{
		isWithdrawing = true;
	}

	public void CreateAutoLockLOS()
	{
		// No line is drawn without a target, when a line already exists, or when accuracy at the
		// target's tile is 0. When a line is drawn, it carries the blocker from GetBlocker and the
		// unit turns toward the target over 0.3.
		if (autoLockTarget == null)
			return;
		
		if (autoLockLOS != null)
		{
			return;
		}
			
		var lookTarget = autoLockTarget.GetWorldPos();

		if (GetAccuracy(autoLockTarget.GetPos()) == 0)
		{
			return;
		}
		
		var blocker = GetBlocker(autoLockTarget);
		
		var go = PrefabManager.LoadGameLogic("HUD/LoSLine");

		autoLockLOS = go.GetComponent<UnitAttackLOS>();
		autoLockLOS.Setup(this, autoLockTarget, blocker);

		RotateToFace(lookTarget, 0.3f);
    }
    
    public void FaceOutFromBorder()
    {
        var pos = GetPos();

        // The edges are tested in the order bottom, top, left. Any other position faces -90, so a
        // corner tile takes the first matching y edge.
        if (pos.y <= GameSettings.Read.borderSize)
        {
            RotateToFace(0f);
        }
        else if (pos.y >= GameSettings.Read.mapSizeY - GameSettings.Read.borderSize)
        {
            RotateToFace(180f);
        }
        else if (pos.x <= GameSettings.Read.borderSize)
        {
            RotateToFace(90f);
        }
        else
        {
            RotateToFace(-90f);
        }
    }

	public void SetHasDeployed()
	{
		hasDeployed = true;
	}

	public bool HasDeployed()
	{
		return hasDeployed;
	}

	public void UpdateAutoLockLOS()
	{
		// CreateAutoLockLOS returns early while a line exists, so the old line must be removed
		// first for the rebuild to happen.
		RemoveAutoLockLOS();
		CreateAutoLockLOS();
	}

	public GridObject GetAutoLockTarget()
	{
		return autoLockTarget;
	}

	public bool HasAutoLock()
	{
		return autoLockTarget != null;
	}
	/* === ^^ AI Logic ^^ === */
    /* === ^^ Autolock Logic ^^ === */

    /* === vv Unit vs Unit attack vv === */
    public bool DoesAttackUnits()
    {
		return GetAttackVsUnit() > 0;
    }

	public bool DoesAttackBuildings()
    {
		return GetAttackVsBuilding() > 0;
    }

	public int GetAttackVsBuilding()
	{
		return LevelData.attackVsBuilding;
	}

	public int GetAttackVsUnit()
	{
		return LevelData.attackVsUnit;
	}

	public bool DoesAttackType(GridObject gridObject)
	{
		return true;
	}
	/* === ^^ Unit vs Unit attack ^^ === */
	
	public void UpdateUnitVisibility()
	{
		// MapManager is told only when this is a local recon unit or a stealth-type unit; for
		// other units this does nothing.
		var isReconing = false;
		var isHidden = false;

		if (IsLocalPlayers() && IsRecon())
		{
			isReconing = true;
		}
		
		if (IsStealth())
		{
			isHidden = true;
		}

		if (isReconing || isHidden)
		{
			MapManager.UpdateUnitVisibility(this, isReconing, isHidden);
		}
	}

	public void FlashStealthOff()
	{
		// Only a remote unit that is currently stealthed is revealed. Repeated calls while
		// revealed delay the existing 4-second timer instead of stacking new ones.
		if (IsLocalPlayers() || isStealthed == false)
		{
			return;
		}
		
		if (stealthTimer != null)
		{
			stealthTimer.Delay(4.0f);
		}
		else
		{
			GameUtil.ShowChildren(gameObject, true);
			stealthTimer = new Timer(4.0f, 1, RevertStealth);
		}

	}

	private void RevertStealth()
	{
		// When the timer ends, visibility is restored to match isStealthed at that moment, and the
		// timer slot is freed.
		if (IsLocalPlayers())
			return;

		if (isStealthed)
		{
			GameUtil.ShowChildren(gameObject, false);	
		}
		else
		{
			GameUtil.ShowChildren(gameObject, true);	
		}

		stealthTimer = null;
	}

	public void SetStealthed(bool bStealthed)
	{
		// Setting the same state again returns early, so none of the side effects below repeat.
		if (isStealthed == bStealthed)
		{
			return;
		}

        isStealthed = bStealthed;
        
        if (!IsLocalPlayers())
		{
            GameUtil.ShowChildren(gameObject, !bStealthed);

			if (bStealthed == false)
			{
                string unitName = GetCoreName();
				string intro = L.S("unitSpotted");
				// The localized "unitSpotted" text has its "%s" replaced by the unit's core name.
				string text = intro.Replace("%s", unitName);

				AddFloatText(text, Color.green, 2.0f);
			}
        }

		GameManager.UpdateAlertMode();
		
		OnChangeStealth(bStealthed);
		
		// An explicit stealth change cancels any pending flash timer, so a later RevertStealth
		// cannot undo this visibility.
		if (stealthTimer != null)
		{
			stealthTimer.Remove();
			stealthTimer = null;
		}

		// Only do client stuff
		if (!IsLocalPlayers())
			return;

		// The stealth marker is created at most once per unit and only for local units;
		// unstealthing does not remove it here.
		if (isStealthed && _stealthMarker == null && stealthMarker != null)
		{
			_stealthMarker = MapManager.AddStealthMarker(this, stealthMarker);
		}
	}

	public bool GetStealthed()
	{
		return isStealthed;
	}

	public override void OnSelected()
	{
		// The range indicator comes from a pool. It is attached to FXPoint when one exists,
		// otherwise to the unit with a 0.25 upward offset.
		renderRange = PrefabManager.PoolGameLogic("HUD/RangeIndicator").GetComponent<RenderRange>();
		
		if (FXPoint != null)
			renderRange.SetParent(FXPoint);
		else
			renderRange.SetParent(transform, new Vector3(0, 0.25f, 0));

		renderRange.SetRange(GetAttackRadius());

        // Selecting a stealth-type unit outside alliance maps reveals the range of every passive
        // turret; OnDeselected hides them again.
        if (CoreUnit.isStealth && !MapManager.IsAllianceMap())
        {
	        var allGOs = MapManager.GetGridObjects();
            foreach (var gridObject in allGOs)
            {
                if (gridObject is TurretObject && (gridObject as TurretObject).IsPassive())
                    (gridObject as TurretObject).ShowRenderRange();
            }
        }

        if (HasAutoLock())
        {
            UpdateLockMarker();
            UpdateAutoLockLOS();
            // Auto attack / repeat type
            if (routine != null)
                routine.Perform();
        }

		GameManager.UI.ConsoleLog(ConsoleLogType.LOG, "<color=#FF0000>{===" + GetCoreName() + "===}</color>\n" +
			                                                     "<color=#00FF00>Health: " + GetHealth() + "</color>\n" +
			                                                     "<color=#00FF00>IsDead:</color> " + IsDead() + "\n" +
			                                                     "<color=#00FF00>Anim:</color> " + ActionType + "\n" +
			                                                     "<color=#00FF00>Waiting For:</color> " + actionName);

        // Selection stops the auto-terminator countdown and sets local units to mode 1 until
        // deselection restarts the countdown.
        CancelAutoTerminator();
		base.OnSelected();
	}

	public override void OnDeselected()
	{
        if (CoreUnit.isStealth && !MapManager.IsAllianceMap())
        {
            var allGOs = MapManager.GetGridObjects();
            foreach (var gridObject in allGOs)
            {
                if (gridObject is TurretObject && (gridObject as TurretObject).IsPassive())
                    (gridObject as TurretObject).HideRenderRange();
            }
        }

        if (renderRange != null)
        {
			// The indicator is handed back through PrefabManager rather than destroyed directly,
			// matching the pooled load in OnSelected.
			PrefabManager.Destroy("GameLogic", renderRange.gameObject);
			renderRange = null;
        }
        
        // The lock visuals are removed, but autoLockTarget is kept, so OnSelected can rebuild them
        // later.
        MapManager.RemoveAutoLockMarker(this, true);
        RemoveAutoLockLOS();
        ResetAutoTerminatorTime();

        base.OnDeselected();
	}

    public bool IsSentryMode()
    {
        return PlayerUnit.mode != SentryMode.NONE;
    }

    public bool IsTerminatorMode()
    {
        return terminatorMode > 0;
    }

	public int GetTerminatorMode()
	{
		return terminatorMode;
	}

    public void SetTerminator(int mode)
    {
        terminatorMode = mode;
        // Each mode change asks the routine to schedule its next run.
        routine.SetNextTime();
    }

    public void SetSentryMode(bool isSentryMode)
    {
        // True maps to BACKDOOR and false to NONE; IsSentryMode then reads any non-NONE value as
        // sentry mode.
        PlayerUnit.mode = isSentryMode ? SentryMode.BACKDOOR : SentryMode.NONE;
    }

    public string GetAmmoType()
    {
        return CoreUnit.ammoResource;
    }

    public int GetMaxAmmo()
    {
        return LevelData.ammoQuantity;
    }

    public int GetAttackAmmo()
    {
        return LevelData.attackAmmoCost;
    }

    public void RefillAmmo()
    {
        PlayerUnit.ammo = GetMaxAmmo();
    }

    public bool UsesAmmo()
    {
        return !string.IsNullOrEmpty(CoreUnit.ammoResource);
    }

    public bool HasAttackAmmo()
    {
		// Checks the shared resource pool named by the ammo type, not the unit's own
		// PlayerUnit.ammo.
		return ResourceManager.GetResource(GetAmmoType()) >= GetAttackAmmo();
    }

    /// <summary>
    /// This returns the current ammo, PlayerUnit.ammo, so GetCostReload is the max ammo
    /// minus the current ammo.
    /// </summary>
    public int GetAmmo()
    {
		return PlayerUnit.ammo;
    }

    public bool IsMelee()
    {
        return CoreUnit.isMelee;
    }

    public int GetTrainCost()
    {
        return CoreUnit.LevelData.trainNowCost;
    }

    public bool IsStealth()
    {
        return CoreUnit.isStealth;
    }

    /// <summary>
    /// Ammo is clamped to the range 0 to max. Example: max 10, ammo 8, add 5 gives 10, and
    /// OnChangeAmmo(8, 10) fires while the floating text shows the requested 5. Adding 5 at full
    /// ammo shows the text but skips OnChangeAmmo.
    /// </summary>
    public void AddAmmo(int amount, bool bNoText = false)
    {
        var oldAmmo = PlayerUnit.ammo;

        PlayerUnit.ammo = Mathf.Clamp(PlayerUnit.ammo + amount, 0, GetMaxAmmo());

        if (!bNoText && amount > 0 && IsLocalPlayers())
        {
            GameManager.UI.AddFloatingText(GetPositionFX(), "meat", amount);
        }

        if (oldAmmo != PlayerUnit.ammo)
        {
            OnChangeAmmo(oldAmmo, PlayerUnit.ammo);
        }
    }

	protected override void OnRemoved(bool bClearingMap)
	{
		// Visibility is not refreshed when the whole map is being cleared or when the unit has no
		// player data.
		if (PlayerData != null && !bClearingMap)
		{
			UpdateUnitVisibility();
		}

		if (_stealthMarker != null)
		{
			Destroy(_stealthMarker);
		}

		MapManager.RemoveAutoLockMarker(this, true);
		RemoveAutoLockLOS();
        ClearRotateTimer();

		base.OnRemoved(bClearingMap);
	}

	protected override void OnKilled()
	{
		// Local-player units that are not IsLocalUnit adjust population. On the player's own map
		// the loss counts as a lost defense; elsewhere the population is reduced directly.
		if (IsLocalPlayers() && !IsLocalUnit())
		{
			if (MapManager.IsLocalPlayersMap())
				GameManager.Population.AddLostDefense(GetPopulation());
			else
				GameManager.Population.AddAmount(-GetPopulation());

			TakeShopCount();
		}

		if (IsOnHomeMap() && IsLocalPlayers())
		{
			MapManager.AddSessionUnit(this);
		}

		UpdateUnitVisibility();

		if (_stealthMarker != null)
		{
			Destroy(_stealthMarker);
		}

		MapManager.RemoveAutoLockMarker(this, true);
		RemoveAutoLockLOS();

		base.OnKilled();
	}

    private void ClearRotateTimer()
    {
        if (_rotateTimer != null)
        {
            _rotateTimer.Remove();
            _rotateTimer = null;
        }
    }

	/// <summary>
	/// The first call creates a forever, every-frame timer that calls this same method. Later calls
	/// turn toward the first target of the first outgoing attack. The timer is removed when the
	/// unit is invalid, has no outgoing attacks, or that target is null.
	/// </summary>
	private void DoRotateUpdate()
	{
		if (!IsValid())
		{
			ClearRotateTimer();
			return;
		}

		if (_rotateTimer == null)
		{
			_rotateTimer = new Timer(0 /* every frame */, 0 /* Forever */, DoRotateUpdate, TimerType.SMOOTH);
		}
		else
		{
			if (GetOutgoingAttackCount() == 0)
			{
				_rotateTimer.Remove();
				_rotateTimer = null;
				return;
			}

			var firstOut = attacksOutgoing[0];
			
			var atkInfo = firstOut.GetFirst();
			
			if (atkInfo.target != null)
				TurnToFaceTarget(atkInfo.target);
			else
			{
				_rotateTimer.Remove();
				_rotateTimer = null;
			}
		}
	}

	/// <summary>
	/// Ammo is spent from the shared resource for local players even when the shot counts as a
	/// repeat. A new attack needs no outgoing attack, an initial target, and a current animation
	/// other than the attack one. Only then is attackInfo stored, the unit turned, and the
	/// animation started. Every target then receives its attack info straight away, together with
	/// that flag.
	/// </summary>
	public void ShootAt(AttackInfo initialTarget, List<AttackInfo> targets)
	{
		if (IsLocalPlayers())
		{
			ResourceManager.AddResource(GetAmmoType(), -GetAttackAmmo());
		}

		var attackAnim = GetAttackAnimation();
		var isNotRepeatAttack = (GetOutgoingAttackCount() == 0 && initialTarget != null && ActionType != attackAnim);	// repeat attacker

		// start attack animation
		if (isNotRepeatAttack)
		{
			attackInfo = AddOutgoingAttack(initialTarget, targets);
			RotateToFace(initialTarget.position, 0.3f);

			ClearRotateTimer();
			DoRotateUpdate();

			ActionType = attackAnim;

			SetNextShotCanMiss(true);
			SetNextDamageScale(1.0f);
			SetNextShotCanMiss(true);

            FlashStealthOff();
        }
		else
		{
			DBG.Error("Unitobject::ShootAt", GetIdentityString() + " is already attacking (" + ActionType + "), completing new attack instantly.");
		}

		// complete all attacks straight away
		foreach (var atkInfo in targets)
		{
			atkInfo.target.TakeAttackInfo(atkInfo, isNotRepeatAttack);
		}
	}

	public void TestFire(Transform obj)
	{
	}
	
	/// <summary>
	/// Depth-first search that only returns leaf transforms named exactly "muzzle". A "muzzle"
	/// transform that has children is never returned itself; only its descendants are searched.
	/// </summary>
	public Transform FindMuzzle(Transform starting)
	{
		if (starting.childCount > 0)
		{
			foreach (Transform child in starting)
			{
				Transform ret = FindMuzzle(child);	
				if (ret != null)
				{
					return ret;
				}
			}
			return null;
		}
		else if (starting.gameObject.name == "muzzle")
		{
			return starting;
		}
		
		return null;
	}

    /// <summary>
    /// The first call stores a check time 5 s ahead. After that, each call once that time has
    /// passed checks the recall timer and reschedules 5 s later. Example: last teleport 100 and
    /// recall time 60 request a recall once game time passes 160. A recall time of 0 skips the
    /// check without rescheduling.
    /// </summary>
    protected void DoCheckRecallInactive()
    {
        // Ignore if dead or we haven't made it to our first check yet.
        if (IsDead() || Time.time < nextCheckInactive)
            return;

        // First run through, set our check further in the future.
        if (nextCheckInactive == 0.0f)
        {
            nextCheckInactive = Time.time + 5.0f;
            return;
        }

        var cooldown = CoreUnit.recallTime;

        // Only check if the cooldown is not zero.
        if (cooldown == 0)
            return;

        var recallTime = PlayerUnit.lastTeleportTime + cooldown;

        // If our recall time is in the past, we have been here long enough, so perform recall.
        if (recallTime < GameManager.GetTime())
        {
            ActionManager.DoRequestRecallInactiveUnit(this);
        }

        // Set our next check in the future for 5 seconds
        nextCheckInactive = Time.time + 5.0f;
    }

    #region Callbacks    

    public virtual GameObject GetProjectileType()
    {
        return this.projectileType;
    }

    public virtual GameObject GetInstantHitFX()
    {
        return this.instantHitFX;
    }

    public virtual GameObject GetMissFX()
    {
        return this.missFX;
    }

    public virtual GameObject GetMuzzleFlash()
    {
        return this.muzzleFlash;
    }

    public virtual AudioClip GetFireSound()
    {
        return this.fireSound;
    }

    /// <summary>
    /// Every attack-state check in this class compares against this name, so an override changes
    /// which animation counts as attacking.
    /// </summary>
    public virtual string GetAttackAnimation()
    {
        return "Attack";
    }

    public virtual Transform GetMuzzle()
    {
        return this.muzzle;
    }

    protected virtual void OnChangeStealth(bool isStealthed)
    {
        // Sends a detect request that is true when the unit becomes visible, and raises the
        // OnUnitSpotted scenario event only in that case.
        ActionManager.DoRequestDetectUnit(this, !isStealthed);

        if (!isStealthed) // If we were spotted
        {
            ScenarioManager.LogicEvent("OnUnitSpotted", GetUniqueId(), true);
        }
    }

    public virtual int GetBlastRadius()
    {
        return LevelData.blastRadius;
    }

    #endregion
    #region Launcher

    public override int GetActionPointTime()
    {
        return LevelData.actionPointTime;
    }

    public override int GetMaxAP()
    {
        return LevelData.maxActionPoints;
    }

    public override int GetSupplyResourceQuantity()
    {
        return LevelData.supplyResourceQuantity;
    }

    protected override void OnCreated()
    {
        if (muzzle == null)
        {
            // When no muzzle is assigned, the hierarchy is searched for a leaf named "muzzle". If
            // none is found, an error is logged and later firing skips its effects.
            muzzle = FindMuzzle(transform);
        }

        if (muzzle == null)
        {
            DBG.Error("UnitObject::OnCreated", "" + gameObject.name + " has no 'muzzle' transform. Muzzle object must have the name 'muzzle'");
        }

        // Gives the fire callbacks an attack record before ShootAt has ever run.
        attackInfo = new GridObject.AttackData();

        base.OnCreated();
    }

    #endregion

    public int GetUpgradeLevel()
    {
        // Units without player data report level 1.
        if (PlayerUnit != null)
        {
            return PlayerUnit.level;
        }

        return 1;
    }
    public PlayerUnitVO PlayerUnit
    {
        get { return PlayerData as PlayerUnitVO; }
    }

    /// <summary>
    /// Uses the player unit's level record when it exists and can be found. Otherwise it falls back
    /// to the core data, so every LevelData stat has a base value.
    /// </summary>
    public UnitVO LevelData
    {
        get
        {
            if (PlayerUnit != null)
            {
                UnitLevelVO unitLevelVO = GameManager.GetUnitLevelVO(PlayerUnit.unitLevelId);

                if (unitLevelVO != null)
                {
                    return unitLevelVO;
                }
            }

            return CoreUnit;
        }
    }

    public UnitVO CoreUnit
    {
        get { return CoreData as UnitVO; }
    }

    #region JellyBean Compatability
    #region Animation Callbacks

    /// <summary>
    /// Animation event: plays the shot effects, then, for projectile units, makes sure the hit
    /// callback fires once per attack by checking and setting the first entry's hitFlag.
    /// </summary>
    public void Fire()
    {
        DoProjectileEffects();

		var prefab = GetProjectileType();
        if (!prefab)
		{
            return;
        }
		
        if (attackInfo.GetFirst().hitFlag == false)
        {
            projectile.UseCallback(true);
            attackInfo.GetFirst().hitFlag = true;
        }
    }

    /// <summary>
    /// With a projectile prefab, a projectile is spawned and aimed at the first position with
    /// random deviance. Without a prefab, a hit (damage above 0) clears the outgoing attack,
    /// applies each target's queued attack and spawns the melee effect. A miss spawns the miss FX
    /// and does the same clearing when targets exist. The muzzle flash and burst counting follow in
    /// every case.
    /// </summary>
    public void DoProjectileEffects(bool noCallbackApplied = false)
    {
        var muzzleTransform = GetMuzzle();

        if (!muzzleTransform)
        {
            GameManager.UI.ConsoleLog(ConsoleLogType.ERROR, "No muzzle found for this unit, cannot fire!");
            return;
        }

        var prefab = GetProjectileType();
        var firstInfo = attackInfo.GetFirst();

        if (prefab)
        {
            var go = Instantiate(prefab, muzzleTransform.position, muzzleTransform.rotation) as GameObject;

            projectile = go.GetComponent<Projectile>();
            projectile.transform.LookAt(firstInfo.position, Vector3.up);

            // SetHit is set only when the first entry carries damage, so a zero-damage shot still
            // flies but is not flagged as a hit.
            if (firstInfo.damage > 0)
                projectile.SetHit(true);

            projectile.UseInfo(attackInfo);

            var deviance = new Vector3(UnityEngine.Random.Range(-shotDeviance, shotDeviance),
                                       UnityEngine.Random.Range(-shotDeviance, shotDeviance),
                                       UnityEngine.Random.Range(-shotDeviance, shotDeviance));

            projectile.Tween(muzzleTransform.gameObject, firstInfo.position + deviance, projectileHeight, 0f, shotSpeed);
            projectile.SetAccuracyOffset(deviance);

            // Unless the caller suppresses it, a roll of at least 0.7 marks the callback at spawn
            // time. Otherwise Fire or OnProjectileFinish marks it later.
            if (!noCallbackApplied && GameUtil.GetRandom(0.0f, 1.0f) >= 0.7f && !firstInfo.hitFlag)
            {
                projectile.UseCallback(true);
                firstInfo.hitFlag = true;
            }
        }
        else if (firstInfo.damage > 0)
        {
            var meleeEffect = GetMeleeEffect();

            attackInfo.GetAttacker().ClearOutgoingAttack(attackInfo);

            foreach (var targetInfo in attackInfo.targets)
            {
                targetInfo.target.DoQueuedIncomingAttack(targetInfo);
            }

            if (meleeEffect != null)
            {
                SetEffectParameters(Instantiate(meleeEffect, firstInfo.position, transform.rotation) as GameObject);
            }
        }
        else
        {
            var miss = GetMissFX();

            if (miss)
            {
                Instantiate(miss, firstInfo.position, transform.rotation);
            }

            if (attackInfo.targets != null)
            {
                attackInfo.GetAttacker().ClearOutgoingAttack(attackInfo);

                foreach (var targetInfo in attackInfo.targets)
                {
                    targetInfo.target.DoQueuedIncomingAttack(targetInfo);
                }
            }
        }

        var flash = GetMuzzleFlash();

        if (flash)
        {
            var flashObject = Instantiate(flash, muzzleTransform.position, muzzleTransform.rotation) as GameObject;

            if (muzzleLock)
                flashObject.transform.parent = muzzleTransform;
        }

        burstCount++;

        if (burstCount == 1)
        {
            var sound = GetFireSound();

            if (sound != null)
                AudioManager.Play(sound, transform.position, SoundType.Effects);
        }

        // Example with burstLength 3: the count goes 1, 2, 3 and then resets to 0, so the next
        // shot plays the sound again.
        if (burstCount >= burstLength)
        {
            burstCount = 0;
        }
    }

    private void SetEffectParameters(GameObject go)
    {
        // Effects without EffectParameters are left as spawned. Otherwise they get the attacker's
        // world position, the hit position and the first attack entry.
        var parameters = go.GetComponent<EffectParameters>();

        if (parameters != null)
        {
            var firstInfo = attackInfo.GetFirst();

            parameters.origin = firstInfo.attacker.GetWorldPos();
            parameters.position = firstInfo.position;
            parameters.data = firstInfo;
        }
    }

    private GameObject GetMeleeEffect()
    {
        var firstTarget = attackInfo.GetFirstTarget();

        // With no first target, the instant-hit FX is used without checking the type list.
        if (firstTarget == null)
            return GetInstantHitFX();

        var coreType = firstTarget.GetCoreType().ToLower();

        if (meleeEffectTypes != null)
        {
            foreach (var effectType in meleeEffectTypes)
            {
                if (effectType.name.ToLower() == coreType)
                    return effectType.gameObject;
            }
        }

        return GetInstantHitFX();
    }

    #endregion
    #region Projectile Callbacks

    public void OnProjectileShot()
    {
        // Show muzzleflash
        DoProjectileEffects(true);
    }

	public void OnProjectileFinish()
	{
		// Effects run with callbacks suppressed. For projectile units, the hit callback is then
		// forced if it has not fired for this attack yet.
		DoProjectileEffects(true);
		
		var prefab = GetProjectileType();
		if (!prefab)
		{
			return;
		}

		if (attackInfo != null && attackInfo.GetFirst().hitFlag == false)
		{
            projectile.UseCallback(true);
            attackInfo.GetFirst().hitFlag = true;
		}
    }

    #endregion
    #endregion

    /// <summary>
    /// The existing dictionary is reused and cleared before refilling. A later entry with the same
    /// name overwrites an earlier one, and a null list just empties the dictionary.
    /// </summary>
    public void UpdateWeaponDictionary(List<StringVector3> weaponRotations)
	{
		// Engines that aren't anim based need to be have their rotation decided manually
		if (weaponRotations != null)
		{
			if (weaponDictionary == null)
			{
				weaponDictionary = new Dictionary<string, Vector3>();
			}
			else
			{
				weaponDictionary.Clear();
			}
			
			foreach (StringVector3 item in weaponRotations)
			{
				weaponDictionary[item.name] = item.vector;
			}
		}
		else if (weaponDictionary != null)
		{
			weaponDictionary.Clear();
		}
	}

	protected override void Awake()
	{
		UpdateWeaponDictionary(weaponRotations);

		// The routine is created before base.Awake, and so before any player data can call
		// SetTerminator.
		routine = new TerminatorRoutine();
		routine.Initialize(this);

		base.Awake();
	}
	#region MonoBehaviour

	protected override void OnInitialise()
	{
		base.OnInitialise();

		var rot = PlayerUnit.angle;

		// A stored angle of -1 leaves the unit's facing unchanged.
		if (rot != -1)
			RotateToFace(rot);
	}

	protected override void OnSetPlayerData()
	{
		base.OnSetPlayerData();

		if (IsUnderOurControl())
		{
			// Encounter units switch to mode 2 after a random delay of 0 to 5 seconds, tutorial
			// units take their stored mode, and all other controlled units use mode 1. The
			// routine's speed scalars are then copied from the player unit.
			if (IsEncounterUnit())
			{
				var timerForAutoTerm = new Timer(GameUtil.GetRandom(0.0f, 5.0f), 1, delegate {
					SetTerminator(2);
				});
			}
			else if (IsTutorialObject())
			{
				SetTerminator(PlayerUnit.terminatorMode);
			}
			else
			{
				SetTerminator(1);
			}

			routine.SetAutoMoveScalar(PlayerUnit.autoMoveScalar);
			routine.SetAttackSpeedScalar(PlayerUnit.attackSpeedScalar);
		}
	}

	#endregion
}
