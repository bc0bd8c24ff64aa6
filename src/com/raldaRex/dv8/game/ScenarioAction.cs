using UnityEngine;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game {
	// Base informaton for All actions (Game, UI, or Dialog) that the scenario system can do.
	public static class ScenarioAction  {
		/// <summary>
		/// These strings name the actions scenario scripts request, so a changed value stops
		/// matching scenarios that use the old text.
		/// </summary>
		public static string INTERACT_WITH = "InteractWith";//Interact with the given asset
		public static string SELECT_OBJECT = "SelectGameObject";// Moves the camera to focus on the given asset
		public static string SINGLE_SELECT = "SingleSelect";//Moves the camera to focus on the given asset, even if its off map. Instantly selects the object..
		public static string SQUAD_SELECT = "SquadSelect";//selects the avatar and all the objects he is linked with
		public static string DESELECT_OBJECT = "DeselectGridObject";
		public static string DRAG_OBJECT = "DragGridObject";
		public static string SHOW_BOTTOM_BAR = "ShowBottomBar";
		public static string SELECT_BORDER = "SelectBorder";
		public static string OPEN_ATTACK_BUFFER = "OpenAttackBuffer";
		public static string OPEN_DEFEND_BUFFER = "OpenDefendBuffer";
		public static string CLOSE_ATTACK_BUFFER = "CloseAttackBuffer";
		public static string CLOSE_DEFEND_BUFFER = "CloseDefendBuffer";
		public static string CAMERA_PAN = "PanCamera";
		public static string CAMERA_ZOOM = "ZoomCamera";
		public static string CAMERA_ROTATE = "RotateCamera";
		public static string LONG_PRESS = "LongPress";
		/// <summary>
		/// The value "Attack" differs from the constant's name, so scenarios must use the value
		/// rather than the name.
		/// </summary>
		public static string ATTACK_OBJECT = "Attack";
		public static string START_MOVE = "StartMove";
		public static string SHOW_WALK_POSITIONS = "ShowWalkPositions";
		public static string WITHDRAW_UNIT = "Withdraw";
	}
}
