// TEMPORARY scaffold: bare declarations so that the game's declarations bind. Replace and delete.
using UnityEngine;
public enum HUDStateSetting { NONE, HIDDEN, ENABLED, DISABLED, DISABLED_IF_SHOWN }
public class BarDisplay : MonoBehaviour { }
public class TimerDisplay : MonoBehaviour { }
public class StateToggle : MonoBehaviour { }
public class NotificationDisplay : MonoBehaviour { }
public class NotificationDisplayItem : MonoBehaviour { }
public class PromotionDisplay : MonoBehaviour { }
public class HUDConnectionIcon : MonoBehaviour { }
public class BattleMedalEvents : MonoBehaviour { }
public class MapObjectUI : MapBaseUI { }
public class MapBarDisplay : MapUISkinnable { }
public class MapProgressBar : MapBarDisplay { }
public class MapNotification : MapUISkinnable { }
public class MapIcon : MapObjectUI { }
public class MapFloatingText : MapBaseUI { }
public class MapMoveController : MapObjectUI { }
public enum MapBarType { ANY, HEALTH, BUILD, REPAIR, UPGRADE, RESEARCH, TRAIN, RESPAWN, DISABLED }
public class StoreBuyableItem : MonoBehaviour { }
public class StoreCategoryItem : MonoBehaviour { }
public enum StoreCategoryType { NONE, RESOURCES, SHIELDS, ALLIANCES, AVATARS, AVATAR_ARMOURS, AVATAR_ITEMS, AVATAR_WEAPONS }
public class StoreCashItem : MonoBehaviour { }
public class StoreCashOffer : StoreCashItem { }
public class TrainItemBuy : MonoBehaviour { }
public class TrainItemWait : MonoBehaviour { }
public class MissionDialogItem : MonoBehaviour { }
public class RewardItemUI : MonoBehaviour { }
public class IconSelectItem : MonoBehaviour { }
public class LeaderboardItemBase : MonoBehaviour { }
public class PlayerLeaderboardItem : LeaderboardItemBase { }
public class ClanLeaderboardItem : LeaderboardItemBase { }
public enum BottomBarType { AVATAR, BARRACKS, BUILDING, HEADQUARTERS, REMOVABLE, REPAIR, RESEARCH, SELLABLE, UNIT_ATTACK, UNIT_DEFENSE }
public class CustomColors : MonoBehaviour { }
public class Territory : MonoBehaviour { }
public class TerritoryAllianceDetails : MonoBehaviour { }
public class TerritoryPlayerInfo : MonoBehaviour { }
public class ResourceDisplay : MonoBehaviour { }
public class Vector2i { }
public class ColumnRow { }
public class PlaceObjectInfo { }
public class CameraShakeData { }
public class StringGameObject { }
public class StringVector3 { }
public class SoundKV { }
public class UpgradeStruct { }
public class AccessoryStruct { }
public enum IngredientUnit { }
namespace com.raldaRex.dv8.util { public class AttackInfo { } }
namespace com.raldaRex.dv8.vo { public class WalkthroughVO { } }
namespace com.raldaRex.dv8.core { public class UnserializedAttribute : System.Attribute { } }
namespace com.raldaRex.dv8.manager { public class SpawnType { } }
namespace com.raldaRex.dv8.obj { public class MinMax { } }
