/*
 * Manages one shared selector marker and removes this marker's BoxCollider on Start.
 */
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;

public class BorderMarker : CachedMB {
	
	private static GameObject selector;
	
	void Start() {
		BoxCollider coll = GetComponent<BoxCollider>();
		if (coll != null) {
			Destroy(coll);
		}
	}
	
	public void StartTouch(bool isBlocked) {
	}
	
	public void FinishTouch(bool isBlocked) {
	}
	
	/// <summary>
	/// The selector is pooled on first use and then only moved, so every marker shares one
	/// instance.
	/// </summary>
	public static void DoCreateSelectorMarker(Vector3 position) {
		if (selector == null) {
			selector = PrefabManager.PoolGameLogic("HUD/ColorSelector");
		}

		selector.transform.position = position; 
	}
	
	public static void DoRemoveSelectorObject() {
		if (selector != null) {
			PrefabManager.Destroy("GameLogic", selector);
			// Clearing the field makes the next DoCreateSelectorMarker pool a fresh selector.
			selector = null;
		}
	}
}
