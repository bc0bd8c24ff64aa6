/*
 * Two constant tables. ServerAction holds string action identifiers, ServerError holds integer
 * error codes, and FriendlyString turns a code back into its constant's name by reflection.
 * Because they are const, the values are compiled into every caller, so changing one means
 * rebuilding the code that uses it. Several string values differ from their constant names, so
 * search by value as well as by name. The error codes fall into numbered bands with gaps, and each
 * code is currently unique, which FriendlyString relies on.
 */
using UnityEngine;

namespace com.raldaRex.dv8.net 
{
	/// <summary>
	/// Holds only const strings and no state. C# string equality is ordinal and case-sensitive, so
	/// "updateTask" and "updatetask" would be different actions.
	/// </summary>
	public class ServerAction 
	{
		public const string TASK_COLLECTED =					"taskrewardcollected";
		public const string UPDATE_TASK =						"updateTask";

		public const string BUY_OBJECT =						"buyobject";
		public const string BUY_RESOURCE =						"buyresourcekit";
		public const string BUY_SHIELD =						"buyshield";		//The decrement shield command is sent seperately on shield break
		/// <summary>
		/// Unlike the other BUY_ values, this one does not start with "buy", so a text search for
		/// "buy" misses it.
		/// </summary>
		public const string BUY_TERRITORY =						"territorybought";
		public const string BUY_UNIT_SLOT = 					"buyunitslot";
		public const string BUY_BUILD_SLOT =					"buybuildslot";
		public const string UNLOCK_IN_SHOP =					"unlockobject";

		public const string END_INVASION =						"endinvasion";
		public const string SELL =								"sellobject";
		public const string MOVE =								"move";
		public const string START_MOVE =						"startmove";
		public const string GET_ATTACK_TARGETS =				"getattacktargets";
		/// <summary>
		/// The name and the value differ: the text is "interact", not "touch".
		/// </summary>
		public const string TOUCH =								"interact";
		public const string RESUPPLY_ALL_UNITS = 				"resupplyallunits";
		public const string COMMITTED_SCOUT =					"committedscout";

		//Arena Everything
		public const string START_ENCOUNTER =					"startencounter";
		public const string CREATE_ARENA_ROOM =					"createarenaroom";
		/// <summary>
		/// The name is singular but the value is plural, "getarenarooms".
		/// </summary>
		public const string GET_ARENA_ROOM =					"getarenarooms";

		public const string ATTACK =							"attackobject";
		public const string HEAL_OBJECT =						"healobject";

		//Everything to do with buildings
		public const string PREMIUM_HEAL =						"instantheal";
		public const string OPEN_CRATE =						"opencrate";
		public const string RECALL_ALL_UNITS =					"recallallunits";
		public const string START_INVASION =					"startplayerinvasion";
		public const string UPDATE_CAMPAIGN_MAP =				"updatecampaignmap";
		public const string USE_PLAYER_ABILITY =				"useplayerability";

		//SP Missions
		public const string START_CAMPAIGN_MAP =				"startcampaignmap";
		public const string SKIP_ABILITY_COOLDOWN =				"skipabilitycooldown";
		public const string GET_UNDEPLOYED_UNITS = 				"getundeployedunits";
		public const string LOCAL_ADJUST = 						"localadjust";
		public const string REMOVE_STATIC_ITEM =				"removestaticitem";
		public const string EXTEND_SP_TIME =					"extendsingleplayertime";

		public const string CHANGE_IDENTITY =					"changeidentity";
		public const string CHANGE_SPAWN_UNIT = 				"changespawnunit";
		public const string BUY_RESOURCE_DIRECT =				"buyresourcedirect";
		public const string WALKTHROUGH_PROGRESS =				"walkthroughprogress";


		#region BUILD
		public const string START_BUILD =						"startbuild";
		/// <summary>
		/// The completion value is the bare word "build", which also appears inside "startbuild"
		/// and "buybuildslot", so match whole strings only.
		/// </summary>
		public const string BUILD_COMPLETE =					"build";

		public const string START_UPGRADE =						"startupgrade";
		public const string FINISH_UPGRADE =					"finishupgrade";
		public const string GET_BUILDING_LEVEL_DATA =			"getbuildingleveldata";
		public const string BUY_AVATAR_ITEM =					"buyavataritem";
		/// <summary>
		/// This is one of three camel-case values, with UPDATE_TASK and CHANGE_KINGDOM_NAME, so
		/// keep the casing exactly.
		/// </summary>
		public const string VERIFY_TRANSACTION =				"verifyTransaction";

		#region UNIT ADMIN
		public const string RECALL_INACTIVE_UNIT =				"recallinactiveunit";

		#region REPAIR
		public const string START_REPAIR =						"startrepair";
		/// <summary>
		/// The text begins with "initiate", not "start" as in START_REPAIR.
		/// </summary>
		public const string START_REPAIR_ALL =					"initiaterepairall";
		public const string REPAIR_NOW =						"repairnow";
		public const string REPAIR_ALL =						"repairall";
		#endregion

		#region COLLECT
		/// <summary>
		/// The name is general, but the value is "collectfactory".
		/// </summary>
		public const string COLLECT =							"collectfactory";
		public const string SET_TRAP =							"settrap";
		#endregion

		#region TRAIN
		public const string TRAIN_ALL_UNITS =					"trainallunits";
		/// <summary>
		/// These values are past tense, unlike the imperative "trainallunits", so the START_ and
		/// _COMPLETE parts of the names are not mirrored in the text.
		/// </summary>
		public const string START_TRAIN =						"trainingstarted";
		public const string TRAIN_COMPLETE =					"trainingcomplete";
		#endregion
		#endregion
		
		/// <summary>
		/// The nested UNIT ADMIN region closed just above, so these constants still sit inside the
		/// BUILD region. Regions only fold text in the editor and have no runtime effect.
		/// </summary>
		public const string RELOAD =							"reloadunit";
		/// <summary>
		/// FEED_UNIT and FEED_AVATAR send "resupply" text, the same verb as RESUPPLY_ALL_UNITS,
		/// while RELOAD uses "reloadunit".
		/// </summary>
		public const string FEED_UNIT =							"resupplyunit";
		public const string DEPLOY =							"deployunit";
		public const string DEPLOY_AVATAR =						"deployavatar";
		public const string RECALL =							"recallunit";
		public const string CLEAR_ALL_UNITS =					"clearallunits";
		public const string UNIT_MODE =							"changeunitmode";

		public const string GET_UNIT_LEVEL_DATA =				"getunitleveldata";
		public const string START_UNIT_RESEARCH =				"startunitresearch";		
		public const string COMPLETE_UNIT_RESEARCH =			"completeunitresearch";		

		public const string FEED_AVATAR =						"resupplyavatar";
		public const string RENAME_AVATAR =						"renameavatar";
		public const string RESPAWN_AVATAR =					"respawnavatar";
		#endregion

		
		//Leaderboard Data
		public const string LEADERBOARD_DATA =					"getleaderboarddata";

		public const string ADD_WALKTHROUGH_LOOT =				"addwalkthroughloot";
		public const string CHANGE_COLOUR =						"changepalettecolour";
		public const string CHANGE_AVATAR =						"changeavatar";
		/// <summary>
		/// The name says CHANGE_, but the value starts with "set" and is camel case.
		/// </summary>
		public const string CHANGE_KINGDOM_NAME =				"setKingdomName";
		public const string CHANGE_ALLIANCE =					"changealliance";
		public const string CHANGE_AVATAR_ITEM =				"changeavataritem";
		public const string DISABLE_SHIELD =					"disableshield";
		public const string UNIT_DETECTED =						"detectunit";

		//Push Notifications and Player Device Info commands
		public const string UPDATE_PUSH_DATA =					"updatepushdata";
		public const string SET_DEVICE_INFO =					"setplayerdeviceinfo";
		public const string NOTIFICATION_SETTINGS =				"notificationsettings";


		//Territory Control commands and messages
		public const string GET_TERRITORY_LIST =				"getterritorydata";
		/// <summary>
		/// The value is "getterritorydata", not a "list" form, beside GET_TERRITORY_INFO's
		/// "getterritoryinfo".
		/// </summary>
		public const string GET_TERRITORY_INFO =				"getterritoryinfo";
		public const string END_TERRITORY_BATTLE =				"endterritorybattle";


		// Clan Commands and Messges
		public const string CREATE_CLAN =						"createclan";
		public const string JOIN_CLAN =							"joinclan";
		public const string LEAVE_CLAN =						"leaveclan";
		public const string UPDATE_CLAN =						"updateclan";
		/// <summary>
		/// The word order is reversed from the name: "clanrequestupdate".
		/// </summary>
		public const string UPDATE_CLAN_REQUEST =				"clanrequestupdate";
		public const string CHANGE_CLAN_LEADER =				"changeclanleader";
		public const string DISBAND_CLAN =						"disbandclan";
		public const string KICK_CLAN_MEMBER =					"kickclanmember";
		public const string GET_CLAN_JOIN_LIST =				"getjoinableclans";
		public const string GET_CLAN_INFO =						"getclaninfo";
		public const string GET_CLAN_LEADERBOARD =				"getclanleaderboard";

		//Fuel Base Messages
		public const string VIDEO_WATCHED =						"videowatched";
	};

	/// <summary>
	/// A static table of int codes. The later bands group by hundreds, but the low codes run 0 to
	/// 34 with gaps and the highest is 1890, so no arithmetic on a code reliably gives its area.
	/// </summary>
	public static class ServerError 
	{
		/// <summary>
		/// Code 0 maps here, and FriendlyString also returns "UNKNOWN_ERROR" for any code it cannot
		/// match. The returned name alone therefore cannot tell 0 from an unlisted code such as 9.
		/// </summary>
		public const int UNKNOWN_ERROR =						0;

		public const int DATA_NOT_FOUND =						1;
		public const int RESOURCE_MISMATCH =					2;
		public const int GENERAL_VALIDATION_FAILED =			3;
		public const int INVALID_WALKTHROUGH_UPDATE =			4;
		public const int INSUFFICIENT_DATA =					5;

		public const int TASK_NOT_COMPLETE =					6;
		public const int PLAYER_VERIFICATION_FAILED =			7;
		public const int ALLIANCE_CHANGE_FAILED =				8;

		/// <summary>
		/// Codes 9 to 12 are not defined, so FriendlyString(10) returns "UNKNOWN_ERROR".
		/// </summary>
		public const int ABILITY_NOT_AVAILABLE =				13;
		public const int ABILITY_COOLDOWN_ACTIVE =				14;
		public const int NO_ABILITY_TARGETS =					15;
		public const int ABILITY_CANNOT_BE_USED =				16;

		public const int NO_INVASION_FOUND =					17;
		public const int INVASION_ALREADY_ENDED =				18;
		public const int INVASION_DURATION_FAILED =				19;
		public const int NO_MATCH_FOUND = 						20;
		public const int NO_ENCOUNTER_FOUND = 					21;

		public const int ALLY_INVASION_FAILED =					22;
		public const int GLOBAL_RESUPPLY_COOLDOWN = 			23;
 
		public const int CRATE_EXPIRED =						24;
		public const int CRATE_UNAVILABLE = 					25;
		public const int CRATES_EXCEEDED =						26;

		//Added errors for AGMM changes
		public const int INVASION_MAP_ALREADY_ALERT =			27;

		//Added errors for new Landmark system
		public const int TERRITORY_BASE_UNAVAILABLE =			28;
		public const int TERRITORY_LOCKED =						29;
		public const int TERRITORY_COOLDOWN =					30;
		public const int NO_TERRITORY_DATA =					31;
		public const int TERRITORY_BATTLE_FINISHED =			32;
		public const int TERRITORY_BATTLE_ONGOING =				33;
		public const int TERRITORY_CONTROL_DISABLED =			34;

		public const int ITEM_LOCKED =							100;
		public const int MAX_EXCEEDED =							101;
		public const int UNDEPLOYED_UNITS_MAX_REACHED =			102;
		public const int POPULATION_CAP_MAX =					103;
		public const int AVATAR_ITEM_OWNED =					104;

		//Invasion Command Errors
		public const int START_MOVE_INVALID =					200;
		public const int POSITION_OCCUPIED =					201;
		public const int ACTION_POINT_MISMATCH =				202;
		public const int INVALID_ATTACK_TARGET =				203;
		public const int INVALID_ATTACKER =						204;
		public const int ATTACKER_CANNOT_ATTACK =				205;
		public const int FRIENDLY_FIRE_ERROR =					206;
		public const int MAP_DISCREPANCY =						207;
		public const int OWNERSHIP_ERROR =						208;
		public const int CANNOT_ATTACK_ALLIANCE =				209;
		public const int INVALID_PURCHASE =						210;
		public const int OBJECT_IN_BUFFER =						211;
		public const int BUILDING_IN_PROGRESS =					212;
		public const int INVALID_HEAL_TARGET =					213;
		public const int INVALID_HEALER =						214;
		public const int HEALER_CANNOT_ATTACK =					215;
		public const int CANNOT_HEAL_HOSTILE =					216;
		public const int UPGRADE_IN_PROGRESS =					217;
		public const int BUILDING_LEVEL_NOT_FOUND =				218;
		public const int UPGRADE_MIN_PLAYER_LEVEL_ERROR =		219;
		public const int UPGRADE_NOT_STARTED =					220;
		public const int UPGRADE_TIME_FAILED =					221;
		public const int UPGRADE_DATA_INCORRECT =				222;
		public const int OBJECT_IS_DESTROYED =					223;
		public const int UPGRADE_COST_FAILED =					224;
		public const int UPGRADE_FAILED_MAX_EXCEEDED =			225;
		/// <summary>
		/// 226 and 228 have no constant; the codes on either side of them skip past.
		/// </summary>
		public const int STATIC_REMOVAL_FAILED =				227;
		public const int OUTSIDE_MAP_BOUNDS =					229;
		public const int INVALID_TARGET_POSITION =				230;

		public const int ALERT_MODE_BUILD =						300;
		public const int ALERT_MODE_REPAIR =					301;
		public const int ALERT_MODE_MOVE =						302;
		/// <summary>
		/// 303 is skipped in the ALERT_MODE_ band.
		/// </summary>
		public const int ALERT_MODE_PURCHASE =					304;
		public const int ALERT_MODE_UPGRADE =					305;
		public const int ALERT_MODE_TRAP =						306;
		public const int ALERT_MODE_SELL =						307;
		public const int ALERT_MODE_REQUIRED =					308;

		//Beta Production Errors
		public const int UPGRADE_MAX_EXCEEDED =					400;
		/// <summary>
		/// This is a separate code from UPGRADE_FAILED_MAX_EXCEEDED (225) and MAX_EXCEEDED (101)
		/// despite the similar names. FriendlyString(400) returns "UPGRADE_MAX_EXCEEDED".
		/// </summary>
		public const int PRODUCTION_TIME_FAILED =				401;
		public const int START_PRODUCTION_FAILED =				402;
		public const int COLLECTION_FAILED =					403;
		public const int FACTORY_DESTROYED =					404;

		//Teleporter Errors
		public const int TELEPORT_CAPACITY_EXCEEDED =			500;
		public const int TELEPORT_COOLDOWN_FAILED =				501;

		//Avatar Errors
		public const int AVATAR_DEAD = 							600;
		public const int AVATAR_FEED_COOLDOWN_FAILED = 			601;
		public const int AVATAR_AP_TIME_FAILED = 				602;
		public const int RESPAWN_TIME_FAILED = 					603;
		public const int AVATAR_CANNOT_DEPLOY = 				604;
		public const int AVATAR_NOT_ON_MAP = 					605;

		//Unit Errors
		public const int UNIT_FEED_COOLDOWN_FAILED = 			700;
		public const int UNIT_AP_TIME_FAILED = 					701;
		public const int AMMO_MISMATCH = 						702;
		public const int INVALID_WITHDRAW = 					703;
		public const int INVALID_DEPLOY = 						704;
		public const int BASE_SHIELDED = 						705;
		public const int UNIT_NOT_HEALER =						706;
		public const int CLEAR_BODY_FAILED =					707;
		public const int MAX_PLAYERS_REACHED =					708;
		/// <summary>
		/// This is a separate code from BASE_SHIELDED (705).
		/// </summary>
		public const int USER_SHIELDED =						709;
		public const int AI_UNIT_UNCLEARABLE =					710;
		public const int UNIT_NOT_LEVELLED_UP =					711;
		public const int UNIT_LEVEL_NOT_FOUND =					712;
		public const int MAX_UNITS_REACHED =					713;
		public const int MAX_ALLIED_PLAYERS_REACHED =			714;
		public const int MAX_ALLIED_UNITS_REACHED =				715;
		public const int MAX_ATTACKING_PLAYERS_REACHED =		716;
		public const int MAX_ATTACKING_UNITS_REACHED =			717;
		public const int AUTO_RECALL_FAILED =					718;

		public const int RESEARCH_DEPENDENCY_FAILED =			719;
		public const int RESEARCH_IN_PROGRESS =					720;
		public const int RESEARCH_NOT_STARTED =					721;
		public const int RESEARCH_TIME_FAILED =					722;
		public const int RESEARCH_LEVEL_TOO_LOW =				723;

		/// <summary>
		/// Continues the 700 band directly after the research codes.
		/// </summary>
		public const int ATTACK_COOLDOWN =						724;
		//Socket Errors
		public const int SOCKET_UNKNOWN_ERROR =					1000;
		public const int SOCKET_TIMED_OUT =						1001;
		public const int SOCKET_KICKED =						1002;
		public const int SOCKET_DISCONNECTED =					1003;

		//Clan erros
		public const int CREATE_CLAN_LEVEL =					1100;
		public const int CLAN_NAME_INVALID =					1101;
		public const int ALREADY_IN_CLAN = 						1102;
		public const int JOIN_CLAN_FAILED = 					1103;
		public const int CLAN_FULL = 							1104;
		public const int CLAN_REQUEST_EXISTS = 					1105;
		public const int CLAN_IS_CLOSED = 						1106;
		public const int JOIN_CLAN_LEVEL = 						1107;
		public const int LEAVE_CLAN_FAILED = 					1108;
		public const int NOT_CLAN_OWNER = 						1109;
		public const int PLAYER_WRONG_ALLIANCE = 				1110;
		public const int PLAYER_NOT_IN_CLAN =					1111;
		public const int CLAN_CREATE_COOLDOWN =					1112;
		public const int PLAYER_IN_A_CLAN =						1113;

		//Miscellaneous commands ( in case these depend on server codes)
		public const int PURCHASE_ERROR_VO =					1890;

		/// <summary>
		/// Scans this class by reflection on every call and returns the name of the first public
		/// static field whose value equals code. Example: FriendlyString(701) matches
		/// UNIT_AP_TIME_FAILED and returns that name; FriendlyString(999) matches nothing and falls
		/// through to "UNKNOWN_ERROR". The scan stops at the first hit and reflection gives no
		/// guaranteed field order, so values must stay unique. A duplicate would make the returned
		/// name depend on that order.
		/// </summary>
		public static string FriendlyString(int code)
		{
			System.Type type = typeof(ServerError);
			// Public|Static picks up these const fields, since consts are static, and nothing
			// private. The method itself is not a field, so only the constants are scanned.
			System.Reflection.FieldInfo[] fields = type.GetFields( System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static );
			
			// return the name of the constant whose value matches the code
			foreach (System.Reflection.FieldInfo fi in fields)
			{
				// The unboxing cast needs every field to be exactly int. A public static field of
				// any other type, such as string or long, would throw InvalidCastException on any
				// lookup that reaches it.
				if ( code == (int)fi.GetValue(null) ) 
				{ 
					return fi.Name; 
				}
			}
			
			// Reached when no field matched, including negative codes and gaps such as 226.
			return "UNKNOWN_ERROR";
		}
	};
}
