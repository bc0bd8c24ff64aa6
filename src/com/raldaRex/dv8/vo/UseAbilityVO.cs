/*
 * Attack data for using an ability at a grid column and row.
 */
namespace com.raldaRex.dv8.vo {
public class UseAbilityVO : AttackVOBase, IVOIn {

	public string playerId;
	public string abilityId;
	public int col;
	public int row;
	public string[] starTypesAchieved;

}
}
