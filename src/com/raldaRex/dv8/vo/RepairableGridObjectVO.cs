using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
/// <summary>
/// Adds repair time and repair-now rate to purchasable objects. By default it reports that a build
/// slot is required.
/// </summary>
public class RepairableGridObjectVO : PurchasableGridObjectVO, IVOIn
{
	public int repairTime;
	public int repairNowRate;

	public RepairableGridObjectVO()
	{}

	public virtual bool OnRequireBuildSlot()
	{
		return true;
	}
}
}
