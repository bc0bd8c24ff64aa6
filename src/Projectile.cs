using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

/// <summary>
/// Projectile that flies along a quadratic Bezier arc to its target, shows an impact or miss
/// effect, and triggers the queued damage when it lands.
/// </summary>
[AddComponentMenu("RaldaRex/Game Objects/Projectile")]
public class Projectile : CachedMB
{
    
    public List<StringGameObject> impactEffectTypes;

	public GameObject[] instantlyDestroy;
	public GameObject childEffect;
	public bool childEffectInheritsRotation;
    public GameObject source;
    public GameObject missFX;

    public float destroyDelay = 0.0f;
    public float shotSpeed = 1.0f;
    public bool doesFollowTarget = true;

    /// <summary>
    /// Holds the attack's targets and attacker.
    /// </summary>
    protected GridObject.AttackData attackInfo;
    protected SimpleTween tween;
    protected bool useCallback;
    protected bool thisDestroyed;
    protected bool didHitObject;
    protected float destroyTimer = 0.0f;
    protected float startTweenTime = 0.0f;
    /// <summary>
    /// Where the shot lands; misses are pushed away from the aim point in Tween.
    /// </summary>
    protected Vector3 targetPosition;
    protected Vector3 startPosition;
    protected Vector3 midPosition;
    protected float totalDistance = 0.0f;
    protected AudioClip fireSound;
    protected bool didMissEffect;
    protected float projectileHeight;
    protected Vector3 accuracyOffset;

    private float forwardRandom = 1;
    private float rightRandom = 1;
    private float upRandom = 1;

    // Debug
    public bool debugWasDestroyed = false;
    public float debugDestroyTimer = 0;
    public float debugFraction = 0;
    [HideInInspector]
    public Vector3 tweenPos;

    public void SetHit(bool hit)
    {
        didHitObject = hit;
    }

    public void UseInfo(GridObject.AttackData info)
    {
        attackInfo = info;
    }

    public void UseCallback(bool bUseCallback)
    {
        useCallback = bUseCallback;
    }

    /// <summary>
    /// Picks the impact effect matching the first target's core type, compared without regard to
    /// case, and falls back to childEffect.
    /// </summary>
    GameObject GetImpactEffect()
    {
        // Null check here, sometimes the projectile doesn't return information
        if (attackInfo == null || attackInfo.GetFirstTarget() == null)
            return childEffect;

        string type = attackInfo.GetFirstTarget().GetCoreType().ToLower();

        if (impactEffectTypes != null)
        {
            foreach (StringGameObject sgo in impactEffectTypes)
            {
                if (sgo.name.ToLower() == type)
                {
                    return sgo.gameObject;
                }
            }
        }

        return childEffect;
    }

    void SetEffectParameters(GameObject go)
    {
        EffectParameters ep = go.GetComponent<EffectParameters>();
        if (ep != null)
        {
            // Null check for attackInfo being null here
            // occasionally these may be null
			if (attackInfo == null || attackInfo.GetFirstTarget() == null)
			{
                // Without target data the effect starts and ends at the projectile itself.
                ep.origin = this.transform.position;
				ep.position = ep.origin;
			}
			else
			{
				AttackInfo ai = attackInfo.GetFirst ();
                
                ep.origin = ai.attacker.GetWorldPos();
				ep.position = ai.position;
			}
        }
    }

    public void ShowMissEffect()
    {
        // The miss effect shows at most once, only for shots that missed, and only when this
        // projectile drives the callback.
        if (didMissEffect)
            return;

        if (didHitObject)
            return;

        if (!useCallback)
            return;

        if (missFX != null)
        {
            Instantiate(missFX, transform.position, Quaternion.identity);
        }

        didMissEffect = true;
    }

    // Update is called once per frame
	public void Update ()
    {
        if (thisDestroyed)
        {
            destroyTimer += Time.deltaTime;
            debugDestroyTimer = destroyTimer;
            if (destroyTimer >= destroyDelay)
            {
                Destroy(this.gameObject);
                return;
            }
        }
        else
        {
            // Update TargetPosition of the first target if we hit him, so the projectile really tween toward him
            Vector3 tp = targetPosition;
            Vector3 mp = midPosition;
            // A hit retargets each frame onto the moving target, plus the accuracy offset.
            if (didHitObject && doesFollowTarget && attackInfo != null && attackInfo.GetFirstTarget() != null)
            {
                tp = accuracyOffset + attackInfo.GetFirstTarget().GetAttackDestination(attackInfo.GetAttacker());

                transform.LookAt(tp, Vector3.up);


                // The midpoint is recalculated from the start position towards the updated target location,
                // so the projectile doesn't keep adjusting its midpoint direction as it moves towards the target
                mp = Vector3.Lerp(this.startPosition, tp, 0.5f) + new Vector3(0, projectileHeight, 0);
            }

            if (Time.time >= startTweenTime)
            {
                // startTweenTime is set to zero once the tween has launched, so this branch does
                // the flight after launch.
                if (startTweenTime == 0)
                {
                    // Distance needed to uniform high and low ping users
                    float distCheck = GameUtil.Distance(tweenPos, targetPosition);
                    // Progress comes from the remaining distance of the speed-based tween, e.g.
                    // total 20 and 5 left gives frac 0.75, so slow and fast clients land at the
                    // same point on the arc.
                    float frac = Mathf.Clamp01(1 - (1/totalDistance) * distCheck);
					
					transform.position = GameUtil.Bezier(startPosition, mp, tp, frac);
                    
					debugFraction = frac;
	                    
	                // Approximately catches frac at 1 after clamping, and that triggers impact.
	                if (Mathf.Approximately(frac, 1))
	                {
	                    HandleTweenComplete();
	                }

                    // The miss effect shows from halfway along the path.
                    if (frac >= 0.5f)
                    {
                        ShowMissEffect();
                    }
                }
                else
                {
                    if (tween != null)
                        tween.Destroy();

                    tween = new SimpleTween();
                    
                    tween.delay = 0.05f;    // This is a slight delay to make sure that none of the projectile is visible when not supposed to
                    								// Can result in some of the core of the projectile appearing on the attack object
                    tween.SpeedBased(shotSpeed * 12, tweenPos, targetPosition, delegate(Vector3 val)
                    {
                        tweenPos = val;
                    });
                    
                    if (attackInfo != null && attackInfo.GetAttacker() != null)
                        attackInfo.GetAttacker().OnProjectileFire(attackInfo, this);

                    ShowChildren(true);
                    // A flight that starts exactly at Time.time 0 would skip straight to this
                    // state.
                    startTweenTime = 0;  // Reset to zero, so that we don't keep making new tweens, on success.
                }
            }
        }
	}
	
	/// <summary>
	/// Sets up the shot; the delay postpones launch and the projectile stays hidden until then.
	/// </summary>
	public void Tween(GameObject sourceObject, Vector3 position, float height = 1f, float delay = 0.0f, float speed = 1.0f)
	{
        if (!didHitObject)
        {
            // Random offset
            this.rightRandom = GameUtil.GetRandom(-1, -2);

            if (GameUtil.GetRandom(0, 1) >= 0.5f)
                this.rightRandom = -rightRandom;

            this.forwardRandom = GameUtil.GetRandom(4, 8);
            this.upRandom = GameUtil.GetRandom(1, 2);


            position = position + transform.forward * forwardRandom;
            position = position + transform.right * rightRandom;
            position = position + transform.up * upRandom;
        }

        source = sourceObject;
        this.shotSpeed = speed;
        startPosition = transform.position;  
        this.projectileHeight = height;
        midPosition = Vector3.Lerp(this.startPosition, position, 0.5f)
            + new Vector3(0, height, 0);
        targetPosition = position;
        totalDistance = GameUtil.Distance(this.startPosition, position);
        tweenPos = this.startPosition;
        
        this.startTweenTime = Time.time + delay;

        ShowChildren(false);
	}
	
	// Iterates through the child objects, and sets their renderers to bShowChildren
    public void ShowChildren(bool bShowChildren)
    {
        if (gameObject.GetComponent<Renderer>())
        {
            this.gameObject.GetComponent<Renderer>().enabled = bShowChildren;
        }

		// Only direct children are affected, not deeper descendants.
		foreach(Transform t in transform)
		{
			if (t.GetComponent<Renderer>())
			{
				t.GetComponent<Renderer>().enabled = bShowChildren;
			}
		}
    }

	// We hit our target, but do a bit more cool effects
	public void Destruct()
	{
	    if (didHitObject)
	    {
			// Core Destruction
			if (GetImpactEffect() != null)
			{
				Vector3 position = this.transform.position;
                Quaternion rotation = childEffectInheritsRotation ? this.transform.rotation : Quaternion.identity;
				
				GameObject obj = Instantiate(GetImpactEffect(), position, rotation) as GameObject;
                SetEffectParameters(obj);

			}
	    }

        // Particle destruct
        foreach (Transform t in transform)
        {
            // Particle systems are stopped, not destroyed, so trails fade out during destroyDelay.
            if (t.gameObject.GetComponent<ParticleSystem>())
            {
                t.gameObject.GetComponent<ParticleSystem>().Stop();
            }
        }
	    
		// Instantly destroy the objects specified in the array
		
		foreach (GameObject go in instantlyDestroy)
		{
			Destroy(go);
		}
		
		DestroyAfterDelay();
        ShowMissEffect();
	}
	
	// On tween completion, destroy this object, then target.
	// This is what initiates the calculations of the attackInfo, once the first projectile in a multi-projectile attack
	// finishes, to ensure at least one projectile reaches the target
	public void HandleTweenComplete()
	{
        // Only the projectile flagged with useCallback applies the damage, so a multi-projectile
        // attack resolves once.
        if (attackInfo != null && useCallback && attackInfo.targets != null)
		{
            attackInfo.GetAttacker().ClearOutgoingAttack(attackInfo);
            foreach (AttackInfo ai in attackInfo.targets)
			{
                ai.target.DoQueuedIncomingAttack(ai);
			}
		}

        Destruct();
	}
	
	// We give it a bit more time to die than just culling it
	public void DestroyAfterDelay()
	{
        debugWasDestroyed = true;
        
		// Update removes the GameObject after destroyDelay seconds.
		thisDestroyed = true;
	}
    
    public void SetAccuracyOffset (Vector3 newOffset) 
    {
        accuracyOffset = newOffset;
    }
}
