using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

/// <summary>
/// Carries the data for one ability visualisation and the callback fired when its damage should be
/// shown.
/// </summary>
public class AbilityInfo : CachedMB {

	[HideInInspector]
	public List<AttackInfo> attackInfo;	// damage per target

	public delegate void AttackFinished(AbilityInfo abilityInfo, List<AttackInfo> attackInfoList);
	[HideInInspector]
	public AttackFinished onAttackFinished;			// callback when ability will be executed

	[HideInInspector]
	public AbilityVO ability;					// ability to visualize

	[HideInInspector]
	public string attackerId;					// player id, if online

	[HideInInspector]
	public int radius;							// distance range to affect units in


	/// <summary>
	/// Does nothing when no listener is assigned; passes the per-target attackInfo list through
	/// unchanged.
	/// </summary>
	public void RunCallback() {
		if (onAttackFinished != null) {
			onAttackFinished(this, attackInfo);
		}
	}

	public bool IsSetUp() {
		return ability != null;
	}

	protected void OnSetUp() {

	}
}
