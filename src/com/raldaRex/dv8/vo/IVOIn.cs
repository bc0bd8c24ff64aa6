/*
 * Contract for objects that populate themselves from an incoming ISFSObject.
 */
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
	public interface IVOIn
	{
		void PopulateFromSFObject(ISFSObject data);
	}
}
