/*
 * Shared constant tables used as keys and modes: string identifiers for grid object and resource
 * types, integer grid and interface layer values, and two sets of mode numbers. Each table is a
 * class that holds only fields, so values are read as GridLayers.UNIT and so on, and nothing here
 * creates or checks them.
 */
namespace com.raldaRex.dv8
{
	public class GridObjectType
	{
		public const string AVATAR 	= "avatar";
		public const string CONTRIBUTOR 	= "contributor";
		public const string DECORATION 	= "decoration";
		public const string FACTORY 	= "factory";
		public const string HARVESTABLE = "harvestable";
		public const string UNIT 		= "unit";
		public const string INTERACTIVE = "interactive";
		public const string ABILITY 		= "ability";
		public const string SPAWNPAD 		= "spawnpad";
		public const string TERRITORY 		= "territory";
		public const string TRAP 			= "trap";
		public const string TELEPORTER = "teleporter";
		public const string EXPLOSIVE = "explosive";
		public const string TERRAIN = "terrain";
		public const string WALL = "wall";
		public const string SILO = "silo";
	}

	public class GridLayers
	{
		public const int UNIT = 9;
		public const int STRUCTURE = 10;
		public const int DECORATION = 11;
		public const int PASSABLE = 12;
		public const int MAP_AREA = 8;
		public const int IGNORE_IFX = 16;
	}

	public class InterfaceLayer
	{
		public const int DIALOG = 60;
		public const int CONNECTING = 100;
		public const int SCREEN_WINDOW = 30;
		public const int MAIN_SCREEN = 5;
		public const int ARROW = 80;

	}

	public class PathValue
	{
		/// <summary>
		/// These are static fields, not constants, so any code may reassign them; Obstacle has no
		/// initializer and so starts as 0, and Moveable starts as 1.
		/// </summary>
		public static byte Obstacle;
		public static byte Moveable = 1;
	}

	public class TerminatorMode
	{
		/// <summary>
		/// Values run from 0 to 3 without gaps, as do those of UnitMode.
		/// </summary>
		public const int NONE = 0;
		public const int SENTRY = 1;
		public const int FULL = 2;
		public const int PATROL = 3;
	}

	public class UnitMode
	{
		public const int MANUAL = 0;
		public const int DEFENSIVE = 1;
		public const int DEFENSIVE_REFILL = 2;
		public const int MOVE_AND_SHOOT = 3;
	}

	public class ResourceType
	{
		public const string RESOURCE_KIT = "resourceKit";
		public const string COLLECTABLE = "collectable";
		public const string POPULATION = "population";
		/// <summary>
		/// Several values differ from their constant names, such as HARDWARE holding "wood", so
		/// compare with the constants rather than spelling out the name.
		/// </summary>
		public const string HARDWARE = "wood";
		public const string HEALTH = "healthPoint";
		public const string HEALTH_UP = "healthUp";
		public const string SHIELD = "shield";
		public const string AMMO = "meat";
		public const string LUCID = "insects";
		public const string INFAMY = "infamy";
		public const string POWER = "veg";
		public const string COINS = "coins";
		public const string CASH = "cash";
		public const string XP = "xp";
		public const string AP = "actionPoint";
		public const string MEDAL = "medal";
		public const string BATTLE_TIME = "battleTime";
	}
}
