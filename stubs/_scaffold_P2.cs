// TEMPORARY scaffold: bare declarations so that the game's declarations bind. Replace and delete.
namespace Holoville.HOTween { public class Tweener { } public enum EaseType { EaseInOutSine, EaseInOutCubic } }
namespace Holoville.HOTween.Core { public class TweenEvent { } }
namespace DG.Tweening { public class Sequence { } }
namespace Prime31 { public class IAPProduct { } public class GPGAchievementMetadata { } }
namespace VintageImageEffects { public class ImageEffectBase : UnityEngine.MonoBehaviour { } }
namespace SponsorPay { public class RequestError { } }
public class Gesture { }
public enum LeanTweenType { linear }
public class LTDescr { }
public class AbstractGoTween { }
public class GoTween : AbstractGoTween { }
public class GoTweenConfig { }
public class TPHelper : UnityEngine.MonoBehaviour { }
public class TPMeshTexture : UnityEngine.MonoBehaviour { }
public class TPMeshAnimation : UnityEngine.MonoBehaviour { }
public class TPMeshSpriteAnimation : UnityEngine.MonoBehaviour { }
public class TPSkinnedMeshTexture : UnityEngine.MonoBehaviour { }
public class TPSprite : UnityEngine.MonoBehaviour { }
public class TPSpriteAnimation : UnityEngine.MonoBehaviour { }
public class TPSpriteTexture : UnityEngine.MonoBehaviour { }
public class TPStaticSprite : UnityEngine.MonoBehaviour { }
public class SupersonicPlacement { }
public class SupersonicError { }
namespace Prime31 { public class GooglePurchase { } }
