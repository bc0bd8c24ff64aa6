/*
 * Serializable folder paths, one per kind of game object, kept as editable string fields with
 * default relative paths.
 */
namespace com.raldaRex.dv8
{
	[System.Serializable]
	public class PathConfig : BaseConfig
	{
		public string fortification = "Constructs/Fortifications/";
		public string contributor = "Constructs/Contributors/";
		public string scenery = "Scenery/";
		public string factory = "Constructs/Factories/";
		public string explosive = "Explosive/";
		public string teleporter = "Constructs/Teleporters/";
		public string gameLogic = "GameLogic/";
		public string wallsets = "Constructs/Wallsets/";
		public string floor = "Constructs/FloorTiles/";
		public string avatar = "Avatar/";
		public string effects = "Effects/";
		public string trap = "Constructs/Traps/";
		public string silo = "Constructs/Silos/";
		public string text = "Text/";
		public string unit = "Units/";

		public PathConfig()
		{
			// Each construction overwrites game.PrefabManager.paths, so the most recently built
			// PathConfig is the one stored there.
			game.PrefabManager.paths = this;
		}
	}
}
