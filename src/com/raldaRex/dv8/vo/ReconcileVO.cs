using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// A pair of old and new string values, filled through the inherited PopulateFromSFObject.
/// </summary>
public class ReconcileVO : VOBase, IVOIn
{
	public string oldValue;
	public string newValue;

	public ReconcileVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
