/*
 * Keeps the map manager's attack zone registry in step with this object's lifetime.
 */
using UnityEngine;
using com.raldaRex.dv8.game;

using UnityEngine.UI;

public class AttackZone : CachedMB {

	// rendering
	public Image[] images;

	public void Awake() {
		MapManager.RegisterAttackZone(this);
	}

	public void OnDestroy() {
		MapManager.RemoveAttackZone(this);
	}
}
