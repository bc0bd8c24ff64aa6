using System.Collections.Generic;
using UnityEngine;

using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.util
{
	/// <summary>
	/// One hit of an attack on one target: who attacked whom, the damage and the target's health
	/// after it, where it landed, and the server's result for the target (vo, blank for a hit the
	/// server did not send). didKill is set when the target takes the hit; hitFlag and
	/// attackStarted let the attacker's effects run once.
	/// </summary>
	public class AttackInfo
	{
		public GridObject attacker;
		public GridObject target;
		public int damage;
		public int newHealth;
		public Vector3 position;
		public bool didKill;
		public bool hitFlag;
		public bool attackStarted;
		public Dictionary<string, int> additionalLoot;
		public int timeBonus;
		public AttackTargetVO vo = new AttackTargetVO();
	}
}
