/*
 * Default, mostly empty implementations of game hooks for subclasses to override. The VO
 * processing hooks and LoadWalkthrough return false, UnitTeleportIn returns true, GetAllianceInfo
 * returns null, and the three string getters return fixed fragments.
 */
using UnityEngine;
using Holoville.HOTween;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.core;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game {
public class BaseGameSchema{

	public BaseGameUI UI;

	public virtual bool LoadWalkthrough(BaseScenario scenario){
		return false;
	}

	public virtual void SetNextMatchId(int id){

	}

	public virtual bool ProcessUntypedVO(string type, IVOIn vo){
		return false;
	}

	public virtual bool ProcessActionVO(ActionVO vo){
		return false;
	}

	/// <summary>
	/// Unlike the other boolean hooks, this default returns true.
	/// </summary>
	public virtual bool UnitTeleportIn(TravellingObject traveller){
		return true;
	}

	public virtual string GetMiddleBit() {
		return "_MIDDLE_";
	}

	public virtual string GetStartBit() {
		return "START_";
	}

	public virtual string GetEndBit() {
		return "END";
	}

    public virtual void Initialize() {
    }

	public virtual void ShowVideoAd() { }

	public virtual AllianceInfo GetAllianceInfo(int allianceId) { return null; }
}
}
