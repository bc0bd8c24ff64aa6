/*
 * Carries an array of player units, filled through the inherited PopulateFromSFObject.
 */
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
public class PlayerUnitsVO : VOBase, IVOIn
{
	public PlayerUnitVO[] units;

	public PlayerUnitsVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
