// TEMPORARY scaffold: bare declarations so that the game's declarations bind. Replace and delete.
namespace com.raldaRex.dv8.bank { public class MoveActionQueueItem { } }
