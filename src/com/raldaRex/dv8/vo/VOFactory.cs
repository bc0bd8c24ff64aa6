/*
 * Rebuilds a data object from an SFS object by type name. Objects carrying "_explicitType" keep
 * their fields at top level and have that name copied into "type"; others read fields from the
 * inner object under the empty key, the shape GetSFSFromVO writes. Unknown types and types not
 * implementing IVOIn give null, after logging; otherwise a parameterless instance is created and
 * populated.
 */
using UnityEngine;
using System;
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.vo {
public class VOFactory {

	public VOFactory() {}

	public static IVOIn FromSFSObject(ISFSObject data) {
		ISFSObject wrapper = data;
		// Writes "type" into the caller's object.
		if(data.ContainsKey("_explicitType")) {
			data.PutUtfString("type", data.GetUtfString("_explicitType"));
		} else {
			wrapper = data.GetSFSObject(string.Empty);
		}

		string typeStr = data.GetUtfString("type");
		typeStr = typeStr == null ? string.Empty : typeStr;
		Type type = Type.GetType(typeStr);

		if(type == null) {
			Debug.LogWarning(L.Log("VOFactory::FromSFSObject", "Unknown SFS VO Type (" + typeStr + ")"));
			foreach(string k in data.GetKeys()) {
				Debug.LogWarning(L.Log("VOFactory::FromSFSObject::" + k, "Value: " + (data.GetData(k).Data)));
			}
			return null;
		}

		IVOIn v = typeof(IVOIn).IsAssignableFrom(type) ? Activator.CreateInstance(type) as IVOIn : null;
		if(v == null) {
			DBG.Log("VOFactory", "Couldn't find system type: " + type.Name);
		} else {

			if(GameSettings.Read.logIncomingData) DBG.Log("VOFactory::FromSFSObject", "Received " + type.Name + " from the server...");

			v.PopulateFromSFObject(wrapper);
		}
		return v;
	}
}
}
