namespace com.raldaRex.dv8.manager
{
	/// <summary>
	/// Values of a spawn pad's spawnType; 0 is an ordinary pad. MapManager also reads 2 as the
	/// respawn module.
	/// </summary>
	public class SpawnType
	{
		public const int LOCKED = 1;
		public const int RESPAWN_MODULE = 2;
		public const int NOT_AVAILABLE = 3;
	}
}
