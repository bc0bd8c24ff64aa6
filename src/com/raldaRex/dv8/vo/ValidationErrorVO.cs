/*
 * Server validation error with an action, a code and an optional info dictionary. VOBase fills
 * info as a Dictionary<string, object>, turning nested SFS objects into VOs through VOFactory,
 * which lets the getters below pull typed VOs out by as-cast and find grid objects from ids stored
 * in it.
 */
using UnityEngine;
using com.raldaRex.dv8.game;
using System.Collections.Generic;
using System;

namespace com.raldaRex.dv8.vo {
public class ValidationErrorVO : VOBase , IVOIn {
	
	public string action;
	public int code;
	public Dictionary<string,object> info;
	
	public ValidationErrorVO() {
	}
	
	public bool HasInfo() { return info != null; }
	
	/// <summary>
	/// Hides VOBase.GetInt, whose own calls still bind to the protected parser. A missing key gives
	/// 0, but info must be non-null, so check HasInfo first.
	/// </summary>
	public int GetInt(string key) {
		if(!info.ContainsKey(key)) return 0;
		return System.Convert.ToInt32(info[key]);
	}
	
	public string GetString(string key) {
		if(!info.ContainsKey(key)) return string.Empty;
		return System.Convert.ToString(info[key]);
	}
	
	/// <summary>
	/// A missing objectType or id key passes an empty string to the lookup.
	/// </summary>
	public GridObject GetObject() {
		if(info == null) return null;
		return MapManager.FindGridObject(GetObjectType(), GetObjectID());
	}

	public GridObject GetDestroyedTarget() {
		if(info != null && info.ContainsKey("destroyedTargetType") && info.ContainsKey("destroyedTargetId")) {
			return MapManager.FindGridObject((string)info["destroyedTargetType"], (string)info["destroyedTargetId"]);
		}
		return null;
	}
	
	public string GetObjectID() {
		if(info == null) return string.Empty;
		if(info.ContainsKey("id")) return (string)info["id"];
		return string.Empty;
	}
	
	public string GetObjectType() {
		if(info == null || !info.ContainsKey("objectType")) return string.Empty;
		return (string)info["objectType"];
	}
	
	public ResourcesVO GetResourcesVO() {
		if(info == null) return null;
		if(info.ContainsKey("resources")) {
			// The as-cast yields null when the entry holds another type.
			return info["resources"] as ResourcesVO;
		} else {
			return null;
		}
	}

	public EndInvasionVO GetEndInvasionVO() {
		if(info == null) return null;
		if(info.ContainsKey("invasionData")) {
			return info["invasionData"] as EndInvasionVO;
		} else {
			return null;
		}
	}
	
	public DeadVO GetDeadVO() {
		if(info == null) return null;
		if(info.ContainsKey("deadTarget")) {
			return info["deadTarget"] as DeadVO;
		} else {
			return null;
		}
	}


	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
