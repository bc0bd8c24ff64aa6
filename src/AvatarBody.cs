using UnityEngine;

using System.Collections.Generic;
using com.raldaRex.dv8;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;

/// <summary>
/// Visual body of an avatar; Setup hands its parts to the AvatarObject and equips weapon and armor
/// placeholders.
/// </summary>
public class AvatarBody : CachedMB {

	public List<StringVector3> weaponRotations;			// specified in the editor
	public GameObject weaponObject;						// holds weapon visuals
	public Transform muzzle;							// shooter
	public Transform neckAttachment;					// back muzzle
	public Transform bodyAttachment;					// clicking surface
	public GameObject shadowObject;						// shadow
	public AudioClip[] deathSound;						// death sound
	public GameObject[] equipmentArmor;					// placeholder for equipment
	public GameObject[] equipmentWeapons;				// placeholder for weapons

	[HideInInspector]
	public GameObject headObject;						// display in front of the body, holds animations and visual updates like HUD etc.

	// private states and reference to the avatar object
	private AvatarObject avatar = null;								
	private AvatarWeapon currentWeapon;

	public float imageRotation = 200.0f;					// rotation of the image
	public float imageHeight = 22.0f;						// height of the avatar

	public AvatarWeapon GetCurrentWeapon() {
		return currentWeapon;
	}

	public void Fire() {
		if (avatar != null) { avatar.Fire(); }
	}

	/// <summary>
	/// A null item falls back to the first weapon item, which is shown but not made the current
	/// weapon.
	/// </summary>
	public void LoadWeapon(AvatarItemVO item) {
		bool makeCurrent = true;
		if (item == null) {
			makeCurrent = false;
			item = GameManager.GetAvatarItemFirstType("weapon");
		}

		if (item == null) {
			return;
		}

		GameObject loaded = null;
		// Every placeholder is deactivated; the one whose name ends in "_" plus the item id is
		// reactivated. With duplicates the last match wins.
		foreach (GameObject weapon in equipmentWeapons) {
			if (weapon.name.EndsWith("_"+item.id)) {
				loaded = weapon;
			}
			weapon.SetActive(false);
		}

		// An unmatched id leaves all weapon placeholders hidden and the current weapon unchanged.
		if (loaded != null) {
			loaded.SetActive (true);
			AvatarWeapon w = loaded.GetComponent <AvatarWeapon>();
			if (w != null && makeCurrent) {
				this.currentWeapon = w;
			}
		}
	}

	/// <summary>
	/// Shows only the armor placeholder named with the "_" plus item id suffix; null falls back to
	/// the first armor item.
	/// </summary>
	public void LoadArmor(AvatarItemVO item) {
		if (item == null) {
			item = GameManager.GetAvatarItemFirstType("armor");
		}

		if (item == null) {
			return;
		}

		foreach (GameObject armor in equipmentArmor) {
			if (armor.name.EndsWith("_"+item.id)) {
				armor.SetActive(true);
			} else {
				armor.SetActive(false);
			}
		}
	}

	public void Setup(AvatarObject avatar, GameObject headObject) {
		
		// initialize avatar body
		avatar.deathSound = deathSound;
		avatar.shadowObject = shadowObject;
		avatar.SetAnimObject(GetComponentInChildren<Animation>());
		// Muzzle and weapon object only override the avatar's own values when assigned on this
		// body.
		avatar.muzzle = muzzle ? muzzle : avatar.muzzle;
		avatar.weaponObject = weaponObject ? weaponObject : avatar.weaponObject;
		avatar.UpdateWeaponDictionary(weaponRotations);
		avatar.UpdateShadowVisible();

		// add head to avatar
		headObject.transform.position = neckAttachment.position;
		headObject.transform.rotation = neckAttachment.rotation;
		headObject.transform.parent = neckAttachment.transform;	// animations can change the rotation now and that is on the animated skeleton body
	
		// load custom weapon and equipment, if place holders set
		LoadWeapon(avatar.GetWeaponItem());
		LoadArmor(avatar.GetArmorItem());

		// initiate improved weapon handling
		this.headObject = headObject;
		this.avatar = avatar;
	}
}
