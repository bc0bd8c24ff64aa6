/*
 * Drives a Unity grid turret that picks a target, aims and fires. On each update it chooses a
 * target: the manual target while it stays valid, otherwise the nearest eligible travelling unit.
 * When the contributor cooldown has passed it requests a real attack; otherwise it plays a
 * zero-damage shot. ShootAt registers the outgoing attack and starts DoRotateUpdate, which turns
 * yaw and pitch until the aim is within 5 degrees and then calls DoProjectileEffects to spawn
 * projectiles with recoil or resolve an instant hit. Between attacks TurretThink swings the yaw
 * idly, and every rotation tween shares the single rotateTweener slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.obj;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.net;

[AddComponentMenu("RaldaRex/Grid Objects/Turret")]
public class TurretObject : ContributorObject
{
	/// <summary>
	/// Passed as the speed argument to each projectile's Tween.
	/// </summary>
	public float shotSpeed = 1.0f;

    /// <summary>
    /// Matched case-insensitively against the first target's core type in GetInstantEffect, with
    /// instantHitFX as the fallback.
    /// </summary>
    public List<StringGameObject> instantEffectTypes;
    public GameObject instantHitFX;
	/// <summary>
	/// Indexed by upgrade level minus one, and used instead of projectileType when the array is at
	/// least as long as the level.
	/// </summary>
	public GameObject[]	projectileTypes;
	public GameObject	projectileType;
	public GameObject	pitchControl;
    /// <summary>
    /// When set, the target pitch x is mirrored as 360 - x before clamping.
    /// </summary>
    public bool invertPitch;
	public MinMax		pitchMinMax;
	public GameObject	yawControl;
	public GameObject	missFX;
	public GameObject	muzzleFlash;
	public AudioClip	startSound;
	public AudioClip	fireSound;
	/// <summary>
	/// Inactive muzzles are skipped when firing, and each muzzle's parent transform is what
	/// recoils.
	/// </summary>
	public Transform[]	muzzleList;
	public bool			randomProjectile;
	public bool			doesNotRotate;
	/// <summary>
	/// Passed as the height argument to each projectile's Tween.
	/// </summary>
	public float		projectileHeight = 0;
	public bool			muzzleLock = false;
	/// <summary>
	/// Duration in seconds of the pitch tween started in HandleYawTweenComplete.
	/// </summary>
	public float		turnSpeed;
	/// <summary>
	/// Each axis of a shot's offset is drawn from the range -shotDeviance to +shotDeviance.
	/// </summary>
	public float		shotDeviance;
	/// <summary>
	/// Serves as both the recoil duration and the recoil distance. For example, 0.2 moves the guide
	/// back 0.3 along local z over 0.2 s, then returns it over 0.4 s.
	/// </summary>
	public float		recoilAmount;

	/// <summary>
	/// The fire sound plays only when burstCount reaches 1, and the counter resets once it reaches
	/// burstLength. With 3 the sound plays on calls 1, 4 and 7; with 0 or 1 it plays on every call.
	/// </summary>
	public int			burstLength;

	/// <summary>
	/// Stagger between muzzles, used as both the Tween shot index and the recoil delay. With 0.1
	/// and three muzzles the delays are 0, 0.1 and 0.2.
	/// </summary>
	public float		shotDelay;
	/// <summary>
	/// Bounds, in seconds, of the random wait between target checks in MissClosestTarget; a
	/// maxShootRate of 0 turns off the fake shots.
	/// </summary>
	public float		minShootRate = 1f;
	public float		maxShootRate = 3f;

	/// <summary>
	/// One-shot trigger: OnUpdate plays the animation once and resets the flag.
	/// </summary>
	public bool			testAnim = false;

	protected UnitAttackLOS			autoLockLOS = null;
	/// <summary>
	/// Rest local positions of each muzzle's parent, captured in OnCreated at the same indices as
	/// muzzleList; recoil returns the guide to them.
	/// </summary>
	protected Vector3[]				muzzlePositions = null;
	protected Projectile			projectile = null;
	/// <summary>
	/// The current outgoing attack, created empty in OnCreated and replaced when ShootAt registers
	/// a first attack.
	/// </summary>
	protected GridObject.AttackData	attackInfo = null;
	/// <summary>
	/// Shared by the idle spin and the pitch tween; each new tween destroys the previous one first,
	/// so only one runs at a time.
	/// </summary>
	protected SimpleTween			rotateTweener = null;

	protected GameObject			targetMarker = null;
	protected GridObject			manualTarget = null;	

	private float					nextRandomSpin = 0f;
	/// <summary>
	/// Target yaw of the last idle spin, which HandleRandomSpinComplete scales down for the
	/// follow-up swing.
	/// </summary>
	private float					randomRotation = 0f;
	private int						burstCount = 0;
	/// <summary>
	/// Set once a target is chosen for a real attack and cleared in ShootAt; while set,
	/// MissClosestTarget does nothing.
	/// </summary>
	private bool					_awaitingServerResponse = false;
    private float                   nextCanMissTarget = 0f;

	public void RemoveAutoLockLOS()
	{
		if (autoLockLOS != null)
		{
			GameObject.Destroy(autoLockLOS.gameObject);			
			autoLockLOS = null;
		}
	}

	/// <summary>
	/// Walks the objects between the turret and the manual target, skipping both ends and dead
	/// objects, and passes the first one that obstructs this turret to the LOS line (null when none
	/// does).
	/// </summary>
	public void CreateAutoLockLOS()
	{
		if (manualTarget == null)
		{
			return;
		}

		List<GridObject> objects = MapManager.GetObjectsBetween(this, manualTarget);
		GridObject firstObstruction = null;
		foreach (GridObject go in objects)
		{
			if ((go == this) || (go == manualTarget) || go.IsDead())
			{
				continue;
			}

			if (go.DoesObstruct(this))
			{
				firstObstruction = go;
				break;
			}
		}

		// The line prefab is loaded only once and then reused, so repeated updates only call Setup
		// again.
		if (autoLockLOS == null)
		{
			GameObject main = PrefabManager.LoadGameLogic("HUD/LoSLine");
			autoLockLOS = main.GetComponent<UnitAttackLOS>();
		}
	    autoLockLOS.Setup(this, manualTarget, firstObstruction);            
	}

	public void RemoveLockMarker()
	{
		if (targetMarker != null)
		{
			GameObject.Destroy(targetMarker);
			targetMarker = null;
		}
	}

	public void UpdateLockMarker()
	{
		CreateLockMarker();
	}

	/// <summary>
	/// Reuses an existing marker, parents it to the target so it follows the target, and sets it
	/// 0.05 above the target's FX position.
	/// </summary>
	public void CreateLockMarker()
	{
		if (manualTarget == null)
		{
			return;
		}

		Vector3 position = manualTarget.GetPositionFX();
		if (targetMarker == null)
		{
			targetMarker = PrefabManager.LoadGameLogic("Markers/Confirm");
		}

		targetMarker.transform.parent = manualTarget.transform;
		targetMarker.transform.position = position + new Vector3(0, 0.05f, 0);
	}

	public void UpdateAutoLockLOS()
	{
		CreateAutoLockLOS();
	}

	public GridObject GetManualTarget()
	{
		return manualTarget;
	}

	public bool HasManualTarget()
	{
		return manualTarget != null;
	}

    /// <summary>
    /// Returns the distance to a target, or 0 when the target is not eligible. A target must be a
    /// living TravellingObject that is also a non-stealthed UnitObject, attackable, visible and
    /// inside the attack radius. A withinRange of -1 adds no extra limit; for example, a distance
    /// of 4 with withinRange 3 returns 0.
    /// </summary>
    private float GetValidTargetDistance(GridObject target, float withinRange = -1)
    {
        // Traveling object is the only kind we want to consider shooting at
        TravellingObject train = target as TravellingObject;
        if ((train == null) || train.IsDead() || !CanAttackTarget(target))
        {
            return 0f;
        }

        // can't shoot cloaked units
        UnitObject unit = target as UnitObject;
        if ((unit == null) || unit.GetStealthed())
        {
            return 0f;
        }
        int dist = Distance(target);
        int attackRange = GetAttackRadius();
        if ((dist > attackRange) || !CanSeeTarget(target))
        {
            return 0f;
        }
        if (withinRange != -1 && dist > withinRange)
        {
            return 0f;
        }
        return (float)dist;
    }

	/// <summary>
	/// Runs every update and gates on the waiting flag, contributor stats, damage state, the random
	/// throttle, attacks in flight and upgrades. It then picks a target and either requests a real
	/// attack or plays a zero-damage shot.
	/// </summary>
	private void MissClosestTarget()
	{
		if (_awaitingServerResponse)
		{
			return;
		}

		// Nothing to fire
        if (PlayerData == null || CoreContributor.attack <= 0 || IsDamaged() || IsDisabled())
		{
			return;
		}

        if (Time.time < nextCanMissTarget)
        {
            return;
        }

		if ((GetOutgoingAttackCount() > 0) || IsUpgrading() || IsDisabled())
		{
			return;
		}

        List<GridObject> objects = MapManager.GetGridObjects();
        int attackRadius = GetAttackRadius();
	    float dist = 0f;
		GridObject target = manualTarget;

        // The manual target is kept only while it is still valid inside the radius; otherwise
        // every grid object is scanned for the nearest valid one.
        if (target == null || GetValidTargetDistance(target, attackRadius) == 0)
        {
            target = null;
            foreach (GridObject go in objects)
            {
                float newdist = GetValidTargetDistance(go, attackRadius);
                if (newdist == 0)
                {
                    continue;
                }
     
                // The strict less-than keeps the first object found when distances tie.
                if (target == null || newdist < dist)
                {
                    target = go;
                    dist = newdist;
                }
            }

            // An invalid manual target loses its marker and line, but the field stays set, so it
            // is checked again on the next pass.
            if (manualTarget != null)
            {
                RemoveLockMarker();
                RemoveAutoLockLOS();
            }
        }
        else if (IsSelected())
        {
            // While the manual target stays valid and the turret is selected, the marker and line
            // are refreshed on each check so they follow the target.
            UpdateLockMarker();
            UpdateAutoLockLOS();
        }

		if (target != null && !target.IsDead())
		{
            // Cooldown example: with lastAttackTime 100 and attackCooldown 30, a real attack is
            // requested only once GetTime returns 130 or more.
            int time = GameManager.GetTime();
            int cooldown = PlayerContributor.lastAttackTime + CoreContributor.attackCooldown;
            if (time >= cooldown)
            {            
                // The local player's turret sends the request with false; any other turret sends
                // it with true, and only when a local server is loaded.
                if (IsLocalPlayers())
                {
                    ActionManager.DoRequestAttackObject(this, target, false);
                }
                else if (LocalServer.IsLoaded())
                {
                    ActionManager.DoRequestAttackObject(this, target, true);
                }
                _awaitingServerResponse = true;
                PlayerContributor.lastAttackTime = time;
            }
            else if (maxShootRate > 0f)
            {
                // Send a fake shot to the target
                AttackTargetVO attackTargetOne = new AttackTargetVO();
                // The fake shot builds a single target record with damage 0 and the target's
                // current health, then calls ShootAt directly without a request. The zero damage
                // means the projectiles are not flagged to hit, and instant turrets spawn missFX.
                attackTargetOne.targetId = target.GetServerId();
                attackTargetOne.targetType = target.GetCoreType();
                attackTargetOne.health = target.GetHealth();
                attackTargetOne.damage = 0; // no damage
                AttackTargetVO[] attackTargets = new AttackTargetVO[1] { attackTargetOne };                
                List<AttackInfo> attackInfos = ActionManager.GetAttackInfoList(attackTargets, this);
                ShootAt(attackInfos[0], attackInfos);
            }
         }
         // The next check is scheduled whether or not anything fired; only the early returns above
         // skip this step.
         nextCanMissTarget = Time.time + GameUtil.GetRandom(minShootRate, maxShootRate);
	}

	public void ClearManualTarget()
	{
		manualTarget = null;
		RemoveLockMarker();
		RemoveAutoLockLOS();
	}

	/// <summary>
	/// Acts as a toggle: choosing the current target again clears it, and choosing any other target
	/// moves the marker and line to it.
	/// </summary>
	public void SetManualTarget(GridObject target)
	{
		if (manualTarget == target)
		{
			ClearManualTarget();
			return;
		}
		manualTarget = target;
		CreateLockMarker();
		UpdateAutoLockLOS();
	}

    public bool IsPassive()    
    {
        // Mines do 0 attack
        return CoreContributor.attack <= 0;
    }

	/// <summary>
	/// Any manual target, a fixed turret or a running tween postpones the idle spin by pushing the
	/// spin timer forward.
	/// </summary>
	private void TurretThink()
	{
		if ((manualTarget != null) || doesNotRotate || (rotateTweener != null && rotateTweener.IsRunning()))
		{			
			// No spinning when you have a manual target
			// Sometimes attack can interfere with our rotations, and hard snapping happens. Not good for animations.
			SetRandomRotateTime();
			return;
		}

		// In alert mode, or without a yaw part, the turret neither spins nor resets the timer.
		if (GameManager.IsAlertMode() || yawControl == null)
		{
			return;
		}

		if (Time.time >= nextRandomSpin)
		{
			randomRotation = GameUtil.GetRandom(-360f, 360f);
			float yaw = yawControl.transform.eulerAngles.y;
			// DeltaAngle takes the shortest signed path. For example, from yaw 350 a random value
			// of -20 gives a delta of -10, so the tween ends at 340 instead of sweeping around.
			Vector3 eulers = new Vector3(0, yaw + Mathf.DeltaAngle(yaw, randomRotation), 0);
			if (rotateTweener != null)
			{
				rotateTweener.Destroy();
			}
			rotateTweener = new SimpleTween();
			rotateTweener.easeType = LeanTweenType.easeInOutSine;
			rotateTweener.onComplete = HandleRandomSpinComplete;
			rotateTweener.whileAlive = yawControl;
			rotateTweener.Run(
				1.5f, // Duration
				yawControl.transform.eulerAngles, // From
				eulers, // To
				val => yawControl.transform.eulerAngles = val
			);
			SetRandomRotateTime();
			// Stores the resolved yaw so that HandleRandomSpinComplete can scale it.
			randomRotation = eulers.y;
		}
	}

	private void SetRandomRotateTime()
	{
		// The next idle spin happens 8 to 16 seconds from now.
		nextRandomSpin = Time.time + GameUtil.GetRandom (8f, 16f);
	}

    private void ClearRotateTimer()
    {
        if (_rotateTimer != null)
        {
            _rotateTimer.Remove();
            _rotateTimer = null;
        }
    }
    private Timer _rotateTimer = null;
    /// <summary>
    /// Aims the turret at the first outgoing attack. It is entered from ShootAt and then runs as
    /// the callback of a SMOOTH Timer that it creates for itself, and it fires once the yaw is
    /// within 5 degrees.
    /// </summary>
    private void DoRotateUpdate()
    {
        // Any idle or pitch tween is destroyed so it cannot fight the aiming.
        if (rotateTweener != null)
        {
            rotateTweener.Destroy();
            rotateTweener = null;
        }
        // Fixed or invalid turrets keep no timer. A valid fixed turret starts its first unstarted
        // attack at once, without aiming.
        if (doesNotRotate || !IsValid())
        {
            ClearRotateTimer();
            if (doesNotRotate && IsValid() && GetOutgoingAttackCount() > 0 && !attacksOutgoing[0].GetFirst().attackStarted)
            {
                attacksOutgoing[0].GetFirst().attackStarted = true;
                DoProjectileEffects();
            }
            return;
        }
        // The first call only creates the timer and returns; the aiming happens in the timer
        // callbacks.
        if (_rotateTimer == null)
        {
            _rotateTimer = new Timer(0, 0, DoRotateUpdate, TimerType.SMOOTH);
            return;
        }

        if (GetOutgoingAttackCount() == 0)
        {
            _rotateTimer.Remove();
            _rotateTimer = null;
            return;            
        }
      
        AttackInfo info = attacksOutgoing[0].GetFirst();
        if (info.target != null)
        {
			// Each tick covers 5 × deltaTime of the remaining angle; at 60 fps that is about 8% of
			// the gap, so the turn eases in rather than snapping.
			TurnToFaceTarget(info.target, 5f * Time.deltaTime);
            if (!info.attackStarted)
            {
                Vector3 targetEuler = GameUtil.EulerAnglesBetween(yawControl.transform.position, info.target.GetAttackDestination(this));
                float curRot = yawControl.transform.eulerAngles.y;
                float diffRot = Mathf.Abs(Mathf.DeltaAngle(curRot, targetEuler.y));
                // attackStarted makes the effects fire once per attack, while the timer keeps
                // tracking until the outgoing attacks are cleared.
                if (diffRot <= 5f)
                {
                    info.attackStarted = true;
                    DoProjectileEffects();                   
                }
            }
        }
        else
        {
            _rotateTimer.Remove();
            _rotateTimer = null;
        }
    }

	/// <summary>
	/// Clears the waiting flag. An attack is registered and aimed only when none is outgoing and
	/// initialTarget is not null; otherwise an error is logged. Either way, each target's info is
	/// passed to TakeAttackInfo along with that first-attack flag.
	/// </summary>
	public void ShootAt(AttackInfo initialTarget, List<AttackInfo> targets)
	{		
		_awaitingServerResponse = false;
		bool bFirstTarget = (GetOutgoingAttackCount() == 0) && (initialTarget != null);
		if (bFirstTarget)
		{
			attackInfo = AddOutgoingAttack(initialTarget, targets);
            ClearRotateTimer();
            DoRotateUpdate();

			if (startSound != null)
			{
				AudioManager.Play(startSound, SoundType.Effects);
			}
		}
		else
		{
            DBG.Error("TurretObject::ShootAt", GetIdentityString() + " is already attacking, completing new attack instantly.");
		}
        foreach (AttackInfo info in targets)
        {
            info.target.TakeAttackInfo(info, bFirstTarget);
        }
	}

	public void HandlePitchTweenComplete()
	{
		DoProjectileEffects();
	}

	/// <summary>
	/// Starts a smaller second swing after a 0.7 s delay by scaling the last target yaw by 0.25 to
	/// 0.75. For example, 200 × 0.5 gives 100. This tween sets no onComplete, so the chain stops
	/// after two swings.
	/// </summary>
	public void HandleRandomSpinComplete()
	{
		if (yawControl == null)
		{
			return;
		}

		randomRotation = randomRotation * GameUtil.GetRandom (0.25f, 0.75f);
		float yaw = yawControl.transform.eulerAngles.y;
		Vector3 eulers = new Vector3(0, yaw + Mathf.DeltaAngle(yaw, randomRotation), 0);
		if (rotateTweener != null)
		{
			rotateTweener.Destroy();
		}
		rotateTweener = new SimpleTween();
		rotateTweener.easeType = LeanTweenType.easeInOutSine;
		rotateTweener.whileAlive = yawControl;
		rotateTweener.delay = 0.7f;
		rotateTweener.Run(
			1.5f, // Duration
			yawControl.transform.eulerAngles, // From
			eulers, // To
			val => yawControl.transform.eulerAngles = val
		);
		SetRandomRotateTime();
	}

    /// <summary>
    /// time is the fraction of the remaining angle to turn: 1 snaps straight to the target, smaller
    /// values ease toward it.
    /// </summary>
    public override void TurnToFaceTarget(GridObject target, float time = 1f)
    {
        if (yawControl != null)
        {
            RotateYawToTarget(target, time);
        }
        if (pitchControl != null)
        {
            RotatePitchToTarget(target, time);            
        }
    }

    public void RotateYawToTarget(GridObject target, float time=1f)
    {
        // Direction we want to rotate
        Vector3 eulers = GameUtil.EulerAnglesBetween(yawControl.transform.position, target.GetAttackDestination(this));
        float rot = yawControl.transform.eulerAngles.y;
        // Adding new angle. Since atan2 doesn't give us absolutes, and we can get our forward vector,
        // we need to add deltas. This is just simple pitch rotation.
        eulers.y = rot + Mathf.DeltaAngle(rot, eulers.y) * time;
        // No pitch
        eulers.x = 0f;
        eulers.z = 0f;
        yawControl.transform.eulerAngles = eulers;
    }

    public void RotatePitchToTarget(GridObject target, float time=1f)
    {
        // Direction we want to rotate
        Vector3 eulers = GameUtil.EulerAnglesBetween(pitchControl.transform.position, target.GetAttackDestination(this));
        // Stupid hack, it picks the wrong quadrant
        Quaternion rot = yawControl.transform.rotation;
        float pitch = pitchControl.transform.eulerAngles.x;
        if (invertPitch)
        {
            // Example: a target pitch of 30 is aimed as 330, that is -30, before the clamp.
            eulers.x = pitchMinMax.Clamp(pitch + Mathf.DeltaAngle(pitch, 360f - eulers.x)*time);
        }
        else
        {
            eulers.x = pitchMinMax.Clamp(pitch + Mathf.DeltaAngle(pitch, eulers.x)*time);
        }
        // Must lock y
        eulers.y = rot.eulerAngles.y;
        // No roll
        eulers.z = 0;
        pitchControl.transform.eulerAngles = eulers;
    }

	/// <summary>
	/// Computes the full pitch toward the first attack position and tweens to it over turnSpeed
	/// seconds; HandlePitchTweenComplete then fires.
	/// </summary>
	public void HandleYawTweenComplete()
	{
		// Direction we want to rotate
		Vector3 eulers = GameUtil.EulerAnglesBetween(pitchControl.transform.position, attackInfo.GetFirst().position);


		// Stupid hack, it picks the wrong quadrant
		Quaternion rot = yawControl.transform.rotation;
		if (invertPitch)
		{
			eulers.x = pitchMinMax.Clamp(360f - eulers.x);
		}
		else
		{
			eulers.x = pitchMinMax.Clamp(eulers.x);
		}

		// Must lock y
		eulers.y = rot.eulerAngles.y;
		// No roll
		eulers.z = 0;

		if (rotateTweener != null)
		{
			rotateTweener.Destroy();
		}
		rotateTweener = new SimpleTween();
		rotateTweener.easeType = LeanTweenType.easeInOutSine;
		rotateTweener.onComplete = HandlePitchTweenComplete;
		rotateTweener.whileAlive = pitchControl;
		rotateTweener.Run(
			turnSpeed,					// Duration
			pitchControl.transform.eulerAngles,	// From
			eulers,						// To
			val => pitchControl.transform.eulerAngles = val
		);
	}

	/// <summary>
	/// With no muzzles it returns before anything else. Animated turrets play the animation instead
	/// unless overrideAnimation is true. Otherwise it spawns one projectile per active muzzle, or
	/// applies an instant hit.
	/// </summary>
	public void DoProjectileEffects(bool overrideAnimation=false)
	{
        if (muzzleList.Length == 0)
        {
            return;
        }
		SetRandomRotateTime();

        if (animObject != null && overrideAnimation != true)
        {
            PlayAnimation();
            return;
        }

        GameObject useProjectileType = projectileType;
        int upgradeLevel = GetUpgradeLevel();
        // Example: upgrade level 2 with three projectile types uses projectileTypes[1].
        if (projectileTypes != null && projectileTypes.Length >= upgradeLevel)
        {
            useProjectileType = projectileTypes[upgradeLevel - 1];
        }
		// Shots are only done at the set target, since multiple targets
		// can't be done in real cover.
		AttackInfo info = attackInfo.GetFirst();
		// We have a projectile, make it so, else instant damage
		if (useProjectileType)
		{
			// A Unity object reference converts to false when it is null or destroyed, so that
			// case takes the instant-hit branch.
			List<Projectile> projectiles = new List<Projectile>();
			float shotIndex = 0f;
			for (int i = 0; i < muzzleList.Length; i++)
			{
				Transform muzzle = muzzleList[i];
                if (!muzzle.gameObject.activeInHierarchy)
                {
                    continue;
                }
				GameObject currentProjectile = GameObject.Instantiate(useProjectileType, muzzle.position, muzzle.rotation) as GameObject;
				projectile = currentProjectile.GetComponent<Projectile>();
				// The projectile faces the exact aim point but travels to that point plus the
				// deviance offset.
				projectile.transform.LookAt(info.position, Vector3.up);
				if (info.damage > 0)
				{
					projectile.SetHit(true);
				}
				Vector3 deviance = new Vector3(UnityEngine.Random.Range(-shotDeviance, shotDeviance),
					UnityEngine.Random.Range(-shotDeviance, shotDeviance), 
					UnityEngine.Random.Range(-shotDeviance, shotDeviance));
				projectile.Tween(muzzle.gameObject, info.position + deviance, projectileHeight, shotIndex, shotSpeed);
				projectile.SetAccuracyOffset(deviance);
                projectile.UseInfo(attackInfo);
				projectiles.Add(projectile);

				Transform guide = muzzle.parent;
				Vector3 backPosition = muzzlePositions[i];
				// The guide is pushed back 1.5 × recoilAmount along local -z, then tweened back to
				// its rest position.
				Vector3 recoilPosition = backPosition + new Vector3(0, 0, -(recoilAmount + recoilAmount * 0.5f));
				SimpleTween recoil = new SimpleTween();
				recoil.delay = shotIndex;
				recoil.Run(recoilAmount, 
					guide.localPosition, // From
					recoilPosition, // To
					val => 
					{
						// The guide is checked because the turret may be destroyed while the
						// delayed tweens run.
						if (guide != null)
						{
							guide.localPosition = val;
						}
					});
				SimpleTween recovery = new SimpleTween();
				recovery.delay = shotIndex + recoilAmount;
				recovery.Run(recoilAmount * 2f, 
				   	recoilPosition, // From
					backPosition, // To
					val => 
					{
						if (guide != null)
						{
							guide.localPosition = val;
						}
					});

				shotIndex += shotDelay;
			}

			// If every muzzle is inactive, the attack is finished at once so each target can apply
			// its queued incoming attack.
			int count = projectiles.Count;
			if (count == 0)
			{
                GameManager.UI.ConsoleLog(ConsoleLogType.ERROR,
                    "A Turret (" + CoreData.name + ") has no projectile to fire.");

				// There is no attack, so the "attack" is done
				attackInfo.GetAttacker().ClearOutgoingAttack(attackInfo);
                foreach (AttackInfo cur in attackInfo.targets)
                {
                    cur.target.DoQueuedIncomingAttack(cur);
                }
				return;
			}
            // Only the last projectile, which has the largest delay, gets UseCallback(true).
            projectiles[projectiles.Count - 1].UseCallback(true);            
		}
		else
		{
			// Instant hit
			for (int i = 0; i < muzzleList.Length; i++)
			{
				Transform muzzle = muzzleList[i];
                if (!muzzle.gameObject.activeInHierarchy)
                {
                    continue;
                }
				// Each active muzzle gets a flash, and the burst counter advances.
				DoMuzzleEffects(muzzle);
			}

			// A hit spawns the type-matched or default effect and a miss spawns missFX. In both
			// cases the attack is cleared and the queued incoming attacks are applied, but only
			// when a targets list exists.
			if (info.damage > 0)
			{
                GameObject selectedFX = GetInstantEffect();
				if (selectedFX != null)
                {
                    SetEffectParameters(GameObject.Instantiate(selectedFX, info.position, transform.rotation) as GameObject);
				}

				// There is no attack, so the "attack" is done
				if (attackInfo.targets != null)
				{
					attackInfo.GetAttacker().ClearOutgoingAttack(attackInfo);
                    foreach (AttackInfo cur in attackInfo.targets)
                    {
                        cur.target.DoQueuedIncomingAttack(cur);
                    }
				}
			}
			else
			{
				if (missFX != null)
				{
					GameObject.Instantiate(missFX, info.position, transform.rotation);
				}

				// There is no attack, so the "attack" is done
				if (attackInfo.targets != null)
				{
					attackInfo.GetAttacker().ClearOutgoingAttack(attackInfo);
                    foreach (AttackInfo cur in attackInfo.targets)
                    {
                        cur.target.DoQueuedIncomingAttack(cur);
                    }
				}
			}
		}
	}

    /// <summary>
    /// The first entry whose name matches the first target's core type, ignoring case, wins. For
    /// example, "Train" matches a "train" core type. With no target or no match it returns
    /// instantHitFX.
    /// </summary>
    private GameObject GetInstantEffect()
    {
        GridObject first = attackInfo.GetFirstTarget();
        if (first == null)
        {
            return instantHitFX;
        }

        string type = first.GetCoreType().ToLower();
        if (instantEffectTypes != null)
        {
            foreach (StringGameObject kv in instantEffectTypes)
            {
                if (kv.name.ToLower() == type)
                {
                    return kv.gameObject;
                }
            }
        }
        return instantHitFX;
    }

    /// <summary>
    /// Fills in the effect's origin, hit position and attack data from the first attack entry, if
    /// the effect has EffectParameters.
    /// </summary>
    private void SetEffectParameters(GameObject go)
	{
		EffectParameters effectParameters = go.GetComponent<EffectParameters>();
		if (effectParameters != null)
		{
			AttackInfo first = attackInfo.GetFirst();
			effectParameters.origin = first.attacker.GetWorldPos();
			effectParameters.position = first.position;
			effectParameters.data = first;
		}
    }

	/// <summary>
	/// Passes overrideAnimation as true, so animated turrets spawn their shots instead of replaying
	/// the animation.
	/// </summary>
	public void Fire()
	{
		DoProjectileEffects(true);
	}

	public void DoMuzzleEffects(Transform muzzle)
	{
		burstCount++;

        if (burstCount == 1 && fireSound != null)
		{
			AudioManager.Play(fireSound, SoundType.Effects);
		}

		if (burstCount >= burstLength)
		{
			burstCount = 0;
		}

        if (muzzleFlash)
        {
            // Spawn at muzzle
            GameObject mf = GameObject.Instantiate(muzzleFlash, muzzle.position, muzzle.rotation) as GameObject;
            if(muzzleLock)
            {
                mf.transform.parent = muzzle.transform;
            }
        }
	}

	/// <summary>
	/// Flashes at the muzzle the projectile came from.
	/// </summary>
	public override void OnProjectileFire(GridObject.AttackData attackInfo, Projectile projectile)
	{
		if (projectile.source != null)
		{
			DoMuzzleEffects(projectile.source.transform);
		}
	}

    /// <summary>
    /// Stops the aiming timer before base removal so it no longer calls back into this object.
    /// </summary>
    protected override void OnRemoved(bool bClearingMap)
    {
        ClearRotateTimer();
        base.OnRemoved(bClearingMap);
    }

	public override void OnSelected()
	{
		if (HasManualTarget())
		{
			UpdateLockMarker();
			UpdateAutoLockLOS();
		}
		base.OnSelected();
	}

	public override void OnDeselected()
	{
		RemoveLockMarker();
		RemoveAutoLockLOS();
		base.OnDeselected();
	}

	/// <summary>
	/// Rejects targets out of range, moving travelling objects unless the game settings allow them,
	/// and stealthed units.
	/// </summary>
	protected override bool OnCanAttackTarget(GridObject target, bool ignoreMelee)
	{
		if (Distance(target) > GetAttackRadius())
		{
			return false;
        }

        if (!GameSettings.Read.canAttackMovingUnits)
        {
            TravellingObject train = target as TravellingObject;
            if ((train != null) && train.IsMoving())
            {
                return false;
            }
        }

        UnitObject unit = target as UnitObject;
        if ((unit != null) && unit.GetStealthed())
        {
            return false;
        }

		return true;
	}

	public override void OnStartPlaceMode()
	{
		if (CoreContributor.attack > 0)
		{
			GameAdvisor.LeftAdvisor("TurretHint");
		}		
		base.OnStartPlaceMode();
	}

	/// <summary>
	/// Rounds up after each of three multiplications. For example, attack 10 with modifier 1.25
	/// gives 13; a distance factor of 0.5 gives 7; a damageMod of 0.9 gives ceil(6.3) = 7.
	/// </summary>
	public override int CalculateDamage(GridObject target, float distanceModifier) 
	{
		int damageNorm = Mathf.CeilToInt(CoreContributor.attack * CoreContributor.GetDamageModifier(target.CoreData));
		damageNorm = Mathf.CeilToInt(damageNorm * distanceModifier);
		// ...and for the kicker, apply the target's defense damage mod as well.
		return Mathf.CeilToInt(damageNorm * target.PlayerData.damageMod);
	}

	protected override void OnCreated()
	{
		// Records each muzzle parent's rest position for recoil, and leaves a zero vector where a
		// muzzle or its parent is missing.
		muzzlePositions = new Vector3[muzzleList.Length];
		attackInfo = new GridObject.AttackData();
		for (int i = 0; i < muzzleList.Length; i++)
		{
			Transform muzzle = muzzleList[i];
			if (muzzle != null && muzzle.parent)
			{
				muzzlePositions[i] = muzzle.parent.localPosition;
			}	
		}
		SetRandomRotateTime();
		base.OnCreated();
	}

	/// <summary>
	/// Targeting runs before the idle spin, so a shot decided this frame is taken into account
	/// before the spin logic.
	/// </summary>
	public override void OnUpdate()
	{
		// Auto seek attack type turrets
        MissClosestTarget();
		TurretThink();
		base.OnUpdate();

        if (testAnim)
        {
            PlayAnimation();
            testAnim = false;
        }
    }
    /// <summary>
    /// Weight and speed of the clip as they were before Start froze it; PlayAnimation restores
    /// them.
    /// </summary>
    private float oldAnimWeight;
    private float oldAnimSpeed;

    /// <summary>
    /// Restores the saved weight and speed, rewinds to 0 and plays. It needs animObject and its
    /// clip to be set.
    /// </summary>
    public void PlayAnimation()
    {
        string name = animObject.clip.name;
        animObject[name].enabled = true;
        animObject[name].weight = oldAnimWeight;
        animObject[name].time = 0f;
        animObject[name].speed = oldAnimSpeed;
        animObject.Play();
		
    }
	/// <summary>
	/// Saves the clip's weight and speed, then holds the clip at time 0 with weight 1 and speed 0,
	/// so it shows its first pose without playing.
	/// </summary>
	protected override void Start()
	{
        if (animObject != null)
        {
            string name = animObject.clip.name;
            oldAnimWeight = animObject[name].weight;
            oldAnimSpeed = animObject[name].speed;
            animObject[name].enabled = true;
            animObject[name].weight = 1f;
            animObject[name].time = 0f;
            animObject[name].speed = 0f;
        }
		base.Start();
	}
}
