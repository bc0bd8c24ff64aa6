/*
 * Struct of five task string fields; as a value type, it is copied on assignment.
 */
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.game 
{
	public struct TaskInfo 
	{
		public string actionType;
		public string targetName;
		public string targetType;
		public string altTargetName;
		public string altTargetType;
	}
}
