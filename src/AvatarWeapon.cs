using UnityEngine;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;

/// <summary>
/// Per-weapon visual and audio settings picked up by AvatarBody when a weapon placeholder becomes
/// active.
/// </summary>
public class AvatarWeapon : CachedMB {

	public string attackAnimation = "Attack";		// animation name
	public GameObject projectileType;				// handler for the projectiles
	public GameObject instantHitFX;					// the thing that happens if you connect with 100% chance
	public GameObject missFX;						// the thing that happens when you miss

	public GameObject muzzleFlash;					// bang!
	public AudioClip fireSound;						// sizzle-zap!

	public Transform  muzzle;						// projectile spawns here

	private AvatarObject avatar;
}
