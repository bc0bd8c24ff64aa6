// TEMPORARY scaffold: bare declarations so that the game's declarations bind. Replace and delete.
public abstract class CachedMB : UnityEngine.MonoBehaviour { }
public class InterfaceController : UnityEngine.MonoBehaviour { }
namespace com.raldaRex.dv8.util { public static class GameUtil { } }
