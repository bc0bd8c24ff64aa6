/*
 * Server reply carrying gifts, messages, visit notifications, attack target lists, version numbers
 * and generic results, filled by the base populate method. results may hold any IVOIn type, so
 * each entry's type must be checked.
 */
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
    public class ActionResponseVO : VOBase, IVOIn
    {
        public PlayerGiftVO[] gifts;
        public MessagesVO messages;
        public PlayerVisitNotificationVO[] visitNotifications;
        public PlayerAttackInfoVO[] randomTargets;
        public PlayerAttackInfoVO[] attackTargets;
        public PlayerAttackInfoVO[] enemies;

        public int currentVersion;
        public int minVersion;
        public IVOIn[] results;

        public string playerId;
        public string guid;
        public string sig;

        public ActionResponseVO()
        {

        }

        void IVOIn.PopulateFromSFObject(ISFSObject data)
        {
            base.PopulateFromSFObject(data);
        }
    }
}
