/*
 * Wraps a parsed flag-to-value dictionary and reads typed values from it, returning the caller's
 * fallback when a key is absent. Values are converted only when read, using System.Convert, so a
 * present but malformed value throws instead of falling back. A flag given without a value is
 * stored as an empty string, so IsSet is the check for bare flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game {

public class CommandArgs {

	Dictionary<string, string> args;

	public CommandArgs(Dictionary<string, string> cmdArgs)
	{
		this.args = cmdArgs;
	}
	
	public Dictionary<string, string> Dictionary() {
		return args;
	}

	//--
	
	public bool GetBool(string key, bool failsafe=false) {
		if(!args.ContainsKey(key)) {
			return failsafe;
		}
		return System.Convert.ToBoolean(args[key]);
	}
	
	public int GetInt(string key, int failsafe=0) {
		if(!args.ContainsKey(key)) {
			return failsafe;
		}
		return System.Convert.ToInt32(args[key]);
	}
	
	public float GetFloat(string key, float failsafe=0.0f) {
		if(!args.ContainsKey(key)) {
			return failsafe;
		}
		return Convert.ToSingle(args[key]);
	}
	
	public string GetString(string key, string failsafe="") {
		if(!args.ContainsKey(key)) {
			return failsafe;
		}
		return args[key];
	}
	
	public bool IsSet(string key) {
		return args.ContainsKey(key);
	}
	
	/// <summary>
	/// Scans the names in order, and the first one present supplies its value to every name. For
	/// example, with ("v", "verbose") and only verbose=1 set, both keys end up as 1. If none are
	/// present, or fewer than two names are given, nothing changes.
	/// </summary>
	public void AddAlias(params string[] aliases) {
		if(aliases.Length < 2) {
			return;
		}
		foreach(string alias in aliases) {
			if(args.ContainsKey(alias)) {
				string value = args[alias];
				for(int i=0; i<aliases.Length; i++) {
					args[aliases[i]] = value;
				}
				break;
			}
		}
	}
	
	public int Count() {
		return args.Count;
	}
	
}

}
