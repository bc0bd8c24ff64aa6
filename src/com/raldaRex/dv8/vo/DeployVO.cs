/*
 * Pairs a player's attack info with the travelling object being deployed.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

  
    public class DeployVO : VOBase, IVOIn
    {

        public PlayerAttackInfoVO playerData;
        public PlayerTravellingObjectVO objectData;


        public DeployVO()
        {
        }
    }
}
