/*
 * Repairable grid object data adding a maximum upgrade level.
 */
namespace com.raldaRex.dv8.vo {
public class UpgradableGridObjectVO : RepairableGridObjectVO, IVOIn {

	public int maxLevel;

}
}
