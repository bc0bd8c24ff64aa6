/*
 * Turns pinch and twist gestures into zoom and orbit impulses on the assigned CameraController.
 * Gestures are ignored while SelectionManager is blocked or the scenario forbids the move, and
 * each handled gesture is marked as a pan in SelectionManager.
 */
using UnityEngine;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;


namespace com.raldaRex.dv8 {
	public class TouchInputController : CachedMB {
		public CameraController camera;

		private const float PinchSpeed = 0.01f;
		private const float RotateSpeed = 0.75f;

		private void OnEnable()
		{
			EasyTouch.On_PinchIn += On_PinchIn;
			EasyTouch.On_PinchOut += On_PinchOut;
			EasyTouch.On_Twist += On_Twist;

		}

		private void On_Touch_Start(Gesture gesture)
		{

		}
		
		private void OnDisable()
		{
			EasyTouch.On_PinchIn -= On_PinchIn;
			EasyTouch.On_PinchOut -= On_PinchOut;
			EasyTouch.On_Twist -= On_Twist;

		}

		/// <summary>
		/// Repeats the OnDisable removals; removing an absent handler has no effect.
		/// </summary>
		private void OnDestroy(){
			EasyTouch.On_PinchIn -= On_PinchIn;
			EasyTouch.On_PinchOut -= On_PinchOut;
			EasyTouch.On_Twist -= On_Twist;
		}


		/// <summary>
		/// A positive increment widens the field of view; a deltaPinch of 50 gives 0.5 per event,
		/// applied through the camera's decaying zoom impulse and ignored while the camera is
		/// fixed.
		/// </summary>
		public void On_PinchIn(Gesture gesture)
		{
			if (SelectionManager.IsBlocked()) return;
			if (!ScenarioManager.CanZoomCamera()) return;

			float zoomIncrement = gesture.deltaPinch * PinchSpeed;
			
			camera.ZoomBy(zoomIncrement);
			
			SelectionManager.SetHasPanned(true);
		}
		
		/// <summary>
		/// Uses the same scale as On_PinchIn with the sign flipped, so the view narrows.
		/// </summary>
		public void On_PinchOut(Gesture gesture)
		{
			if (SelectionManager.IsBlocked()) return;
			if (!ScenarioManager.CanZoomCamera()) return;

			float zoomIncrement = gesture.deltaPinch * PinchSpeed;

			camera.ZoomBy(-zoomIncrement);

			SelectionManager.SetHasPanned(true);
		}
		
		/// <summary>
		/// A 20 degree twist becomes an orbit impulse of 15, and panning is held off for 0.1 s so
		/// finger movement during the twist does not also pan.
		/// </summary>
		public void On_Twist(Gesture gesture)
		{
			if (SelectionManager.IsBlocked()) return;
			if (!ScenarioManager.CanRotateCamera()) return;

			camera.OrbitBy(gesture.twistAngle * TouchInputController.RotateSpeed);

			camera.SetPanDelay(0.1f);
			SelectionManager.SetHasPanned(true);

		}
	}
}
