/*
 * Per-level unit research data; since it is a UnitVO, UnitVO.LevelData can return it in place of
 * the base unit.
 */
namespace com.raldaRex.dv8.vo {
public class UnitLevelVO : UnitVO {

	public string 	researchCostResource;
	public string 	id;
	public string 	unitId;
	public int 		level;
	public int 		researchTime;
	public int 		researchCost;
	public int 		skipCost;
	public int 		minResearchLevel;

}
}
