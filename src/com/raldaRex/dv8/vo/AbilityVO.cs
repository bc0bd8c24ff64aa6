/*
 * Ability definition whose display text and icons come from keys built from its name; fields are
 * filled by the base populate method.
 */
using com.raldaRex.dv8.game;
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
    public class AbilityVO : VOBase, IVOIn
    {
        public string name;
        public string id;

        public int cooldownSkipCost;
        public string useResource;
        public int useResourceCost;
        public string targetType;

        public bool isDamageUniform;
        public bool isPercentage;
        public bool isDamageAllies;
        public int cooldownDuration;
        public bool isDisabling;
        public int minLevel;
        public int radius;
        public int damage;

        public AbilityVO()
        {
            _type = "ability";
        }

        /// <summary>
        /// Keys are "friendlyType_" plus the type, "ability_" plus the name, and that key plus
        /// "Desc"; a name "stun" gives "ability_stun" and "ability_stunDesc".
        /// </summary>
        public string GetFriendlyType()
        {
            return LangManager.GetString("friendlyType_" + type());
        }

        public string GetName()
        {
            return LangManager.GetString("ability_" + name);
        }

        public string GetDescription()
        {
            return LangManager.GetString("ability_" + name + "Desc");
        }

        public string GetPortraitAtlas()
        {
            return "Icons";
        }

        /// <summary>
        /// Icons sit in the "Icons" atlas as the name plus "Sm" or "Lg".
        /// </summary>
        public string GetPortraitIcon(bool smallIcon = false)
        {
            if(smallIcon)
                return name + "Sm";
            return name + "Lg";
        }

        void IVOIn.PopulateFromSFObject(ISFSObject data)
        {
            base.PopulateFromSFObject(data);
        }
    }
}
