/*
 * Carries an array of battle arena rooms.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

   
    public class BattleArenaListVO : VOBase, IVOIn
    {

        public BattleArenaRoomVO[] rooms;

        public BattleArenaListVO()
        {
        }
    }
}
