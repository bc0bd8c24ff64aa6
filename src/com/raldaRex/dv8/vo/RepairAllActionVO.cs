using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// A repair-all request: unit ids, the map, whether it was paid, and its cost.
/// </summary>
public class RepairAllActionVO : VOBase, IVOIn
{
	public string[] units;
	public string playerMapId;
	public bool paid;
	public int cost;

    public RepairAllActionVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
