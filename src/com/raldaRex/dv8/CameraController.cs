/*
 * Drives an orbiting camera that looks at lookAtTarget on the ground plane from a horizontal
 * distance of cameraViewAngle and a height of cameraHeight, turned by rotateAngle. PanBy, ZoomBy
 * and OrbitBy only store impulses; Update decays them each frame, applies them within the settings
 * bounds, then places the camera, adds shake and moves the audio listener. Tween methods animate
 * the same values, with one tweener each. SetViewSize keeps both cameras' field of view, the
 * height and ZoomPercent in step. Start must run before Update, since it finds the clone camera
 * and creates the audio listener and shake list.
 */
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;


namespace com.raldaRex.dv8 {
	public class CameraController : CachedMB {

		/// <summary>
		/// Lets another component take over drag handling; when one is set, On_Drag calls it
		/// instead of HandlePan.
		/// </summary>
		public delegate void PanHandler(CameraController camera, Gesture gesture, float dt);

		private Transform audioTransform;
		private float defaultISOViewAngle;

		public float StartViewSize = 10;
		public float VisitMapViewSize = 10;
		public float MaxViewSize = 15;
		public float MinViewSize = 3;
		public float MinCamHeight = 10;
		public float MaxCamHeight = 40;

		/// <summary>
		/// Per-frame multipliers for the stored impulses; at 0.9, a pan impulse falls to about 35
		/// percent after ten frames.
		/// </summary>
		public float PanByDecay = 0.9f;
		public float ZoomByDecay = 0.8f;
		public float OrbitByDecay = 0.8f;

		public float TopDownZoomAngle = 30f;
		public float UIScreenOffset = -0.38f;
		public float UIWorldOffset = -0.35f;

		public float StartNearClip = 20;
		public float EndNearClip = 200;


		/// <summary>
		/// Set by MakeIsoView and cleared by MakeOverheadView.
		/// </summary>
		private bool isIsometric = true;
		private float zoomPercent = 1;
		public float ZoomPercent { get { return zoomPercent; } }

		private PanHandler panHandler;
		private Vector3 tweenToTarget;
		private float panSpeed;
		private Vector2 panByAmount;
		private float zoomByAmount;
		private float orbitByAmount;
		/// <summary>
		/// Time.time before which PanBy ignores input; set by SetPanDelay.
		/// </summary>
		private float nextCanPan;
		private Camera cloneCamera;
		/// <summary>
		/// Height gained per unit of field of view, computed in Start.
		/// </summary>
		private float cameraHinc;
		private bool isFixed = false;
		private SimpleTween viewTweener;
		private SimpleTween posTweener;
		private SimpleTween angTweener;
		private float previousClipFar;
		private bool isPaused;
		

		public float cameraHeight = 40;
		public float rotateAngle = 45;
		public float cameraViewAngle = 30;

		/// <summary>
		/// -1 means each tween uses its default duration; any other value applies to the next tween
		/// only, which then resets it.
		/// </summary>
		private float tweenSpeed = -1;
		private List<CameraShakeData> shakeData;

		public void SetPanHandler(PanHandler handler) {
			panHandler = handler;
		}

		public delegate void OnCamUpdate(Camera cam);
		public event OnCamUpdate onCamUpdate;

		public VintageImageEffects.ImageEffectBase[] cameraFilters;

		public GameObject audioPrefab;
		public GameObject audioListener;

		/// <summary>
		/// Adds an independent shake; overlapping shakes sum in CalculateShake until each passes
		/// its finish time.
		/// </summary>
		public void Shake(float duration, Vector3 magnitude, float decay = 1.0f) {
			CameraShakeData data = new CameraShakeData();

			data.duration = duration;
			data.finishTime = Time.time + duration;
			data.magnitude = magnitude;
			data.decay = decay;
			
			shakeData.Add(data);
		}

		/// <summary>
		/// Turns a screen-space pan into world X/Z by rotating it through 360 minus rotateAngle;
		/// with rotateAngle 0 this gives gX = x and gZ = y, and Set stores gZ as the X impulse and
		/// gX as the Z impulse.
		/// </summary>
		public void PanBy(float xAmount, float yAmount) {
			if (Time.time < nextCanPan) return;

			float cA = Mathf.Cos((360f - this.rotateAngle) * Mathf.Deg2Rad);
			float sA = Mathf.Sin((360f - this.rotateAngle) * Mathf.Deg2Rad);
			float gX = cA * xAmount - sA * yAmount;
			float gZ = sA * xAmount + cA * yAmount;

			// While the target is outside the X bounds, the impulse that moves X is zeroed, and
			// likewise for Z, so panning cannot push it further out.
			if (this.lookAtTarget.x < GameSettings.Read.cameraMinX || this.lookAtTarget.x > GameSettings.Read.cameraMaxX) {
				gZ = 0;
			}
			if (this.lookAtTarget.z < GameSettings.Read.cameraMinY || this.lookAtTarget.z > GameSettings.Read.cameraMaxY) {
				gX = 0;
			}
			
			SelectionManager.SetHasPanned(true);
			panByAmount.Set(gZ, gX);
		}
		
		public Vector3 lookAtTarget;
		public float targetViewSize;

		/// <summary>
		/// Destroying the old tweener before a new one starts keeps a single animation per value;
		/// On_TouchUp clears all three, so a touch cancels automatic moves.
		/// </summary>
		public void ClearViewTweener() {
			if (viewTweener != null) {
				viewTweener.Destroy(false);
				viewTweener = null;
			}
		}

		public void ClearAngTweener() {
			if (angTweener != null) {
				angTweener.Destroy(false);
				angTweener = null;
			}
		}

		public void ClearPosTweener() {
			if (posTweener != null) {
				posTweener.Destroy(false);
				posTweener = null;
			}
		}

		public void ClearTweeners() {
			ClearViewTweener();
			ClearAngTweener();
			ClearPosTweener();
		}

		/// <summary>
		/// Snaps the angle to a multiple of 53.13, skipping multiples of 90: rotateAngle 45 rounds
		/// to 1 × 53.13 = 53.13, while 10 rounds to 0, which is a multiple of 90 and so becomes
		/// 53.13.
		/// </summary>
		public void MakeIsoView()
		{
			SetViewSize(StartViewSize);
			cameraViewAngle = defaultISOViewAngle;

			float iso = Mathf.Round(rotateAngle / 53.13f) * 53.13f;
			if (iso % 90 == 0) iso += 53.13f; 
			TweenTo(iso);

			TweenView(StartViewSize);

			isIsometric = true;
		}

		public bool IsIsometric() {
			return isIsometric;
		}

		public void SetFixed(bool bFixed)
		{
			isFixed = bFixed;
		}

		public bool IsFixed()
		{
			return isFixed;
		}

		/// <summary>
		/// Uses the maximum view size and the top-down distance, and leaves the angle unchanged.
		/// </summary>
		public void MakeOverheadView()
		{
			SetViewSize(MaxViewSize);
			cameraViewAngle = TopDownZoomAngle;
			TweenView(MaxViewSize);

			isIsometric = false;
		}

		/// <summary>
		/// The new angle is reached through the shortest turn computed in TweenTo(float).
		/// </summary>
		public void RotateLeft()
		{
			TweenTo(rotateAngle - 90);
		}

		public void RotateRight()
		{
			TweenTo(rotateAngle + 90);
		}

		public void SetPanDelay(float panDelay)
		{
			nextCanPan = Time.time + panDelay;
		}

		public void SetPanSpeed(float speed)
		{
			panSpeed = speed;
		}

		public void SetTweenSpeed(float speed) {
			tweenSpeed = speed;
		}


		/// <summary>
		/// Animates targetViewSize over 0.5 s by default; Update then passes it through
		/// SetViewSize, which clamps it and sets the height.
		/// </summary>
		public void TweenView(float size) {
			float t = tweenSpeed == -1 ? 0.5f : tweenSpeed;

			ClearViewTweener();
			viewTweener = new SimpleTween();
			viewTweener.easeType = LeanTweenType.easeInOutSine;
			viewTweener.Run(t, targetViewSize, size, val => {
				targetViewSize = val;
			});

			tweenSpeed = -1;
		}

		public void TweenTo(Vector2 position)
		{
			Vector3 target = new Vector3(position.x, 0, position.y);
			TweenTo(target);
		}

		/// <summary>
		/// Default duration is 1 s; Update clamps lookAtTarget each frame, so a target outside the
		/// settings bounds ends at the nearest bound.
		/// </summary>
		public void TweenTo(Vector3 target) {
			float t = tweenSpeed == -1 ? 1f : tweenSpeed;

			ClearPosTweener();
			posTweener = new SimpleTween();
			posTweener.easeType = LeanTweenType.easeInOutSine;
			posTweener.Run(t, lookAtTarget, target, val => {
				lookAtTarget = val;
			});

			tweenSpeed = -1;
		}

		public float GetAngle()
		{
			return this.rotateAngle;
		}

		public Vector2 GetPos()
		{
			return new Vector2(this.lookAtTarget.x, this.lookAtTarget.z);
		}

		/// <summary>
		/// DeltaAngle gives the signed shortest difference, so going from 350 to 10 runs the tween
		/// from 350 to 370 rather than back through 180.
		/// </summary>
		public void TweenTo(float angle) {
			float easedAngle = rotateAngle + Mathf.DeltaAngle(this.rotateAngle, angle);
			float t = tweenSpeed == -1 ? 0.5f : tweenSpeed;

			ClearAngTweener();
			angTweener = new SimpleTween();
			angTweener.easeType = LeanTweenType.easeInOutSine;
			angTweener.Run(t, rotateAngle, easedAngle, val => {
				rotateAngle = val;
			});

			tweenSpeed = -1;
		}

		/// <summary>
		/// Ignored while the camera is fixed; each call replaces the stored impulse rather than
		/// adding to it.
		/// </summary>
		public void ZoomBy(float amount) {
			if (!isFixed) zoomByAmount = amount;
		}

		public void OrbitBy(float amount) {
			if (!isFixed) orbitByAmount = amount;
		}

		public void SetPos(Vector2 position)
		{
			this.lookAtTarget = new Vector3(position.x, 0, position.y);
		}

		public void SetFOV(float fov)
		{
			targetViewSize = fov;
		}

		public void SetAngle(float angle)
		{
			this.rotateAngle = angle;
		}

		private int lastPos;
		private int lastRot;

		/// <summary>
		/// Clamps to the min/max view size and returns early when the field of view already
		/// matches, leaving targetViewSize and ZoomPercent untouched in that case.
		/// </summary>
		private void SetViewSize(float size) {
			size = Mathf.Min(Mathf.Max(size, MinViewSize), MaxViewSize);

			if (camera.fieldOfView == size) return;

			cloneCamera.fieldOfView = size;
			camera.fieldOfView = size;

			targetViewSize = size;
			// Height grows linearly with FOV. With the defaults, cameraHinc = 30 / 12 = 2.5, so FOV
			// 15 gives 10 + 12 * 2.5 = 40.
			cameraHeight = MinCamHeight + (camera.fieldOfView - MinViewSize) * cameraHinc;

			float x = MinViewSize;
			float b = MaxViewSize - x;
			float c = size - x;
			// ZoomPercent is the position of size between the limits: with the defaults, size 10
			// gives 7 / 12 ≈ 0.58, size 3 gives 0 and size 15 gives 1.
			zoomPercent = 1f / b * c;
		}

		public float GetFieldOfView()
		{
			return camera.fieldOfView;
		}

		public void EnableCloneFX<T>() where T : MonoBehaviour {
			MonoBehaviour fx = cloneCamera.GetComponent<T>();
			if (fx != null) fx.enabled = true;
		}

		public void DisableCloneFX<T>() where T : MonoBehaviour {
			MonoBehaviour fx = cloneCamera.GetComponent<T>();
			if (fx != null) fx.enabled = false;
		}

		public void EnableMainFX<T>() where T : MonoBehaviour {
			T fx = GetComponent<T>();
			if (fx != null) fx.enabled = true;
		}

		public void DisableMainFX<T>() where T : MonoBehaviour {
			T fx = GetComponent<T>();
			if (fx != null) fx.enabled = false;
		}

		public void EnableClone() {
			cloneCamera.gameObject.SetActive(true);
		}

		public void DisableClone() {
			cloneCamera.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// A far clip plane of 0 stops the camera drawing anything; the isPaused guard keeps a
		/// second call from overwriting the saved distance with 0.
		/// </summary>
		public void Pause() {
			if (isPaused) return;

			previousClipFar = camera.farClipPlane;
			camera.farClipPlane = 0;
			isPaused = true;
		}

		public void Unpause() {
			if (!isPaused) return;

			camera.farClipPlane = previousClipFar;
			isPaused = false;
		}

		/// <summary>
		/// Screen X maps to the negative Z-slot pan and screen Y to the X-slot pan, scaled by pan
		/// speed, the user's Sensitivity setting and the frame time.
		/// </summary>
		public void HandlePan(Gesture gesture, float dt) {
			float sensitivity = SettingsManager.GetFloat("Sensitivity");
			float pz = 0;
			float px = 0;

			pz = -gesture.deltaPosition.x * (panSpeed * sensitivity);
			px =  gesture.deltaPosition.y * (panSpeed * sensitivity);

			// Panning slows as the view zooms in, but never below a quarter: a ZoomPercent of 0.1
			// still gives 0.25.
			float zPct = Mathf.Clamp(ZoomPercent, 0.25f, 1f);
			pz *= zPct;
			px *= zPct;

			PanBy(pz * dt, px * dt);
		}

		public void OnEnable() {
			EasyTouch.On_Drag += On_Drag;
			EasyTouch.On_TouchUp += On_TouchUp;
		}

		public void On_TouchUp(Gesture gesture) {
			if (SelectionManager.IsBlocked() || isFixed) return;
			if (!ScenarioManager.CanPanCamera()) return;

			MapManager.ClearZoomTimers();
			ClearTweeners();
		}

		public void OnDisable() {
			EasyTouch.On_Drag -= On_Drag;
			EasyTouch.On_TouchUp -= On_TouchUp;
		}

		/// <summary>
		/// Unsubscribing again after OnDisable is harmless, as removing a handler that is not
		/// attached does nothing.
		/// </summary>
		public void OnDestroy() {
			EasyTouch.On_Drag -= On_Drag;
			EasyTouch.On_TouchUp -= On_TouchUp;
		}

		public void On_Drag(Gesture gesture) {
			if (SelectionManager.IsBlocked() || isFixed) return;
			if (!ScenarioManager.CanPanCamera()) return;

			// Floors the frame time at 0.008 s so a near-zero smoothed delta cannot cancel the
			// drag.
			float deltaTime = Mathf.Max(Time.smoothDeltaTime, 0.008f);
			if (this.panHandler != null) { 
				this.panHandler(this, gesture, deltaTime);
				return;
			}

			HandlePan(gesture, deltaTime);
		}

		public Camera GetClone() {
			return cloneCamera;
		}
				
		/// <summary>
		/// Walks the list backwards so RemoveAt does not skip entries. Each shake adds a random
		/// offset within its decayed magnitude, weighted by remaining time over duration; a 2 s
		/// shake with 0.5 s left contributes at weight 0.25.
		/// </summary>
		private Vector3 CalculateShake(Vector3 camPos) {
			if (shakeData == null || shakeData.Count == 0) return camPos;

			Vector3 shakeOffset = Vector3.zero;
			float time = Time.time;

			for (int i = shakeData.Count - 1; i >= 0; i--) {
				CameraShakeData data = shakeData[i];

				if (time > data.finishTime) {
					shakeData.RemoveAt(i);
					continue;
				}

				data.magnitude *= data.decay;
				data.active.x = data.magnitude.x * GameUtil.GetRandom(-1f, 1f);
				data.active.y = data.magnitude.y * GameUtil.GetRandom(-1f, 1f);
				data.active.z = data.magnitude.z * GameUtil.GetRandom(-1f, 1f);

				shakeOffset += data.active * ((1f / data.duration) * (data.finishTime - time));
			}

			return camPos + shakeOffset;
		}

		public void Update() {
			Vector3 movePos = transform.position;

			// Impulses decay before they are applied, so a single PanBy keeps moving the target
			// over several frames as it fades out.
			panByAmount.x *= PanByDecay;
			panByAmount.y *= PanByDecay;
			zoomByAmount *= ZoomByDecay;

			lookAtTarget.x = Mathf.Clamp(lookAtTarget.x + panByAmount.x, GameSettings.Read.cameraMinX, GameSettings.Read.cameraMaxX);
			lookAtTarget.z = Mathf.Clamp(lookAtTarget.z + panByAmount.y, GameSettings.Read.cameraMinY, GameSettings.Read.cameraMaxY);
			// Zoom impulses add to targetViewSize, which view tweens also drive, and SetViewSize
			// turns it into field of view and height.
			targetViewSize = Mathf.Clamp(targetViewSize + zoomByAmount, MinViewSize, MaxViewSize);
			SetViewSize(targetViewSize);

			orbitByAmount *= OrbitByDecay;
			// The C# remainder keeps the sign, so the angle stays between -360 and 360 rather than
			// between 0 and 360.
			rotateAngle = (rotateAngle - orbitByAmount) % 360;
			
			// The camera sits cameraViewAngle units from the target in the direction of
			// rotateAngle; shake is added to this position, but LookAt still aims at the unshaken
			// target.
			movePos.x = lookAtTarget.x + Mathf.Cos(rotateAngle * Mathf.Deg2Rad) * cameraViewAngle;
			movePos.z = lookAtTarget.z + Mathf.Sin(rotateAngle * Mathf.Deg2Rad) * cameraViewAngle;	
			movePos.y = cameraHeight;
			transform.position = CalculateShake(movePos);
			
			transform.LookAt(lookAtTarget, Vector3.up);

			Vector3 audioMovePos = new Vector3(lookAtTarget.x, lookAtTarget.y, lookAtTarget.z);
			// The listener sits above the target, from 0 to 5 units higher as the view widens, and
			// is turned 180 degrees in yaw from EulerAnglesBetween with pitch and roll zeroed.
			audioMovePos.y = 5 * ZoomPercent;
			audioTransform.position = audioMovePos;
			Vector3 eulerAngles = audioMovePos.EulerAnglesBetween(movePos);
			eulerAngles.y += 180;
			eulerAngles.x = 0;
			eulerAngles.z = 0;
			audioTransform.eulerAngles = eulerAngles;
		}	

		// LateUpdate is called once per frame 
		// but after Update
		public void LateUpdate() {
			// Listeners receive onCamUpdate only on frames where the hash of the position or
			// rotation has changed.
			int pos = this.transform.position.GetHashCode();
			int rot = this.transform.rotation.GetHashCode();
			if ((pos != this.lastPos) || (rot != this.lastRot)) {
				this.lastPos = pos;
				this.lastRot = rot;
				if (this.onCamUpdate != null) this.onCamUpdate(this.camera);
			}
		}

		/// <summary>
		/// Moving both near planes to 70 hides geometry closer than that; Enable restores the
		/// configured clip range.
		/// </summary>
		public void Disable() {
			cloneCamera.nearClipPlane = 70;
			camera.nearClipPlane = 70;
		}

		public void Enable() {
			cloneCamera.nearClipPlane = StartNearClip;
			cloneCamera.farClipPlane = EndNearClip;				
			camera.nearClipPlane = StartNearClip;
			camera.farClipPlane = EndNearClip;
		}
		public void Start() {

			// Sets the global default for Go tweens, not only for this camera.
			Go.defaultUpdateType = GoUpdateType.TimeScaleIndependentUpdate;

			defaultISOViewAngle = cameraViewAngle;
			lookAtTarget = new Vector3(25, 0, 40);
			panByAmount = new Vector2(0, 0);

			shakeData = new List<CameraShakeData>();
			// Computed before the SetViewSize call below, which needs it for the height.
			cameraHinc = (MaxCamHeight - MinCamHeight) / (MaxViewSize - MinViewSize);

			panSpeed = GameSettings.Read.cameraPanSpeed;
			// The clone must be a Camera on the first child of this object.
			cloneCamera = transform.GetChild(0).GetComponent<Camera>();

			audioListener = GameObject.Instantiate(audioPrefab);
			audioListener.name = "AudioListener";
			audioTransform = audioListener.transform;

			SetViewSize(StartViewSize);
			this.DisableMainFX<ColorCorrectionCurves>();
			this.DisableClone();
			this.Enable();
		}
	}
}
