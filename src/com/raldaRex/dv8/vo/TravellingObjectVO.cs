/*
 * Shared data for movable map objects: speed, action points, supply timing, expiry, and flags that
 * skip line-of-sight and cover checks.
 */
namespace com.raldaRex.dv8.vo {
public class TravellingObjectVO : PurchasableGridObjectVO, IVOIn {

	public int 		healCost;
	public int 		speed;
	public int 		maxActionPoints;
	public int 		actionPointTime;
	public int 		supplyTime;
	public int 		supplyCooldown;
	public string 	supplyResource;
	public int 		supplyResourceQuantity;
	public int 		expireTime;
	public bool 	isNoLineOfSightCheck;
	public bool 	isNoCoverCheck;

}
}
