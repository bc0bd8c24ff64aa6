/*
 * An encounter on a player map: duration, spawn delay, attack type, the map player involved, and
 * that player's units.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

  
    public class EncounterVO : VOBase, IVOIn
    {

        public string playerId;
        public string playerMapId;
        public int duration;
        public int spawnTimeDelay;
        public string attackType;
        public MapPlayerVO mapPlayer;
        public PlayerUnitVO[] units;


        public EncounterVO()
        {
        }
    }
}
