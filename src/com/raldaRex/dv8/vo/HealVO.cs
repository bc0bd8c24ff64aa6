/*
 * One heal: the healer's and target's type and id, the amount held in damage, and a dummy-packet
 * flag.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class HealVO : VOBase, IVOIn
    {
        public bool dummyPacket;
        public string healerType;
        public string healerId;
        public string targetType;
        public string targetId;
        public int damage;

        public HealVO()
        {
        }
    }
}
