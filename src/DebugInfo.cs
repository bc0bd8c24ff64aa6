/*
 * Holds setup and player data on a lazily created singleton that survives scene loads.
 */
using UnityEngine;

using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;

public class DebugInfo : CachedMB {

	private static DebugInfo _instance;
	/// <summary>
	/// The first access creates a GameObject with this component and marks it DontDestroyOnLoad.
	/// </summary>
	public static DebugInfo Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("DEBUG_INFO");
				_instance = go.AddComponent<DebugInfo>();
				GameObject.DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}

	public SetupDataVO setupData;
	public PlayerDataVO playerData;

}
