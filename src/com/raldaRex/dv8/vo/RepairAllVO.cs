using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// Repair-all pricing: a cost modifier, wood and cash overrides, and base cash and wood costs.
/// </summary>
public class RepairAllVO : VOBase, IVOIn
{
	public int costModifier;
	public int woodCostOverride;
	public int cashCostOverride;
	public int costCash;
	public int costWood;

    public RepairAllVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
