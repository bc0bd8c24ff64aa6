/*
 * Nested debug timing: Push records a start time on a stack, and Pop logs the real time elapsed
 * since the latest Push, indented by the remaining depth, if it exceeds one millisecond.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace com.raldaRex.dv8.util
{
	public class ProfilerData
	{
		public float startTime;
		public string profileId;
	}

	public static class SimpleProfile
	{
		public static bool PROFILING_ACTIVE = true;

		static Stack<ProfilerData> data;

		static SimpleProfile()
		{
			data = new Stack<ProfilerData>();
		}

		// Simple Debug Profiling
		public static void Push( string id, bool forcePush=false )
		{
			// forcePush skips the settings check, but Pop does not, so with profiling off a forced
			// entry stays on the stack.
			if ( !forcePush )
			{
				if ( !GameSettings.Read.simpleProfile ) return;
			}

			var d = new ProfilerData();
			d.profileId = id;
			d.startTime = Time.realtimeSinceStartup;

			data.Push(d);
		}

		public static void Pop ()
		{
			if ( !GameSettings.Read.simpleProfile || data.Count == 0 ) return;

			var d = data.Pop();
			// Depth is counted after popping, so the outermost entry gets no tabs.
			int depth = data.Count;
			string indent = new string('\t',depth);
			float deltaTime = Time.realtimeSinceStartup - d.startTime;
			if ( deltaTime > 0.001f )
			{
				DBG.Log( indent + " " + d.profileId + ": " + deltaTime );
			}
		}
	}
}
