/*
 * Colours a pooled cover marker's four sides by the line-of-sight value of the live,
 * non-travelling neighbour on each side, then fades those materials out. Create places an instance
 * and calls UpdateMaterials; the pool callbacks keep the static objects list and fade timers in
 * step, and the static Remove returns every listed instance.
 */
using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

public class CoverObject : CachedMB { 

	/// <summary>
	/// Spawned cover objects, added in OnSpawned and removed in OnDespawned; the static constructor
	/// creates the list.
	/// </summary>
	public static List<CoverObject> objects;
	
	public GameObject positiveZ;
	public GameObject negativeZ;
	public GameObject positiveX;
	public GameObject negativeX;

	public float timeToFade = 3f;
	public float timeToRemove = 3f;

	public Material[] materials;
	/// <summary>
	/// Materials assigned since spawn; these are the same Material objects as in materials, so
	/// fading them changes every renderer that shares them.
	/// </summary>
	private List<Material> copies;

	public bool hasCover;

	static CoverObject() {
		CoverObject.objects = new List<CoverObject>();
	}

	/// <summary>
	/// Zero means no fade is running; otherwise this is the time at which alpha reaches zero.
	/// </summary>
	private float nextRemoveTime;
	private float nextFadeTime;
	
	public void UpdateMaterials(GridObject gridObject = null) {
		int thisPosX = GameUtil.FloorToInt(transform.position.x);
		int thisPosZ = GameUtil.FloorToInt(transform.position.z);
		
		GridObject sideZObj = MapManager.GetObjectAtPos<GridObject>(thisPosX, thisPosZ + 1, false);
		if (sideZObj != null) {
			// Dead or travelling neighbours count as empty, so that side shows no cover.
			if (sideZObj.IsDead(false) || sideZObj is TravellingObject) {
				sideZObj = null;
			}
		}
		
		GridObject sideMinusZObj = MapManager.GetObjectAtPos<GridObject>(thisPosX, thisPosZ - 1, false);
		if (sideMinusZObj != null) {
			if (sideMinusZObj.IsDead(false) || sideMinusZObj is TravellingObject) {
				sideMinusZObj = null;
			}
		}
		
		GridObject sideXObj = MapManager.GetObjectAtPos<GridObject>(thisPosX + 1, thisPosZ, false);
		if (sideXObj != null) {
			if (sideXObj.IsDead(false) || sideXObj is TravellingObject) {
				sideXObj = null;
			}
		}
		
		GridObject sideMinusXObj = MapManager.GetObjectAtPos<GridObject>(thisPosX - 1, thisPosZ, false);
		if (sideMinusXObj != null) {
			if (sideMinusXObj.IsDead(false) || sideMinusXObj is TravellingObject) {
				sideMinusXObj = null;
			}
		}
		
		int lineZ = (sideZObj != null) ? sideZObj.GetLineOfSight() : 0;
		int lineMinusZ = (sideMinusZObj != null) ? sideMinusZObj.GetLineOfSight() : 0;
		int lineX = (sideXObj != null) ? sideXObj.GetLineOfSight() : 0;
		int lineMinusX = (sideMinusXObj != null) ? sideMinusXObj.GetLineOfSight() : 0;
		
		// With a target given, only the side facing that object keeps its value; for example, if
		// gridObject is the +Z neighbour, the other three sides are hidden.
		if (gridObject != null && sideZObj != gridObject) {
			lineZ = 0;
		}
		
		if (gridObject != null && sideMinusZObj != gridObject) {
			lineMinusZ = 0;
		}
		
		if (gridObject != null && sideXObj != gridObject) {
			lineX = 0;
		}
		
		if (gridObject != null && sideMinusXObj != gridObject) {
			lineMinusX = 0;
		}
		
		if (lineZ > 0) {
			SetMaterial(positiveZ, GetMaterial(lineZ));
		} else {
			HideSide(positiveZ);
		}
		
		if (lineMinusZ > 0) {
			SetMaterial(negativeZ, GetMaterial(lineMinusZ));
		} else {
			HideSide(negativeZ);
		}
		
		if (lineX > 0) {
			SetMaterial(positiveX, GetMaterial(lineX));
		} else {
			HideSide(positiveX);
		}
		
		if (lineMinusX > 0) {
			SetMaterial(negativeX, GetMaterial(lineMinusX));
		} else {
			HideSide(negativeX);
		}

		// If no side got a material and hasCover is still unset, the marker goes straight back to
		// the pool.
		if (! hasCover) {
			RemoveFromScene();
		}
	}

	public void SetMaterial(GameObject side, Material material) {
		if (material == null) {
			HideSide(side);
			return;
		}

		// Alpha is reset to 1 because an earlier fade may have left this shared material
		// transparent.
		Color newcol = material.color;
		newcol.a = 1f;
		material.color = newcol;

		foreach(Transform child in side.transform) {
			child.GetComponent<Renderer>().sharedMaterial = material;
		}

		side.GetComponent<Renderer>().sharedMaterial = material;

		copies.Add (material);

		ShowSide(side);

		hasCover = true;
	}

	public void ShowSide(GameObject side) {
		foreach(Transform child in side.transform) {
			child.GetComponent<Renderer>().enabled = true;
		}
		
		side.GetComponent<Renderer>().enabled = true;
	}

	public void HideSide(GameObject side) {
		foreach(Transform child in side.transform) {
			child.GetComponent<Renderer>().enabled = false;
		}
		
		side.GetComponent<Renderer>().enabled = false;
	}

	public void RemoveFromScene() {
		if (PrefabManager.IsSpawned("GameLogic", gameObject)) {
			PrefabManager.Destroy ("GameLogic", gameObject);
		}
	}

	private void FadeMaterialAlpha() {
		float timeNow = Time.time;

		foreach(Material mat in copies) {

			// fade towards removal
			float timeDelta = nextRemoveTime - timeNow;
			Color newcol = mat.color;
			// Alpha falls linearly from 1 to 0 over timeToRemove; for example, with timeToRemove 3
			// and 1.5 seconds left, alpha is 0.5.
			newcol.a = 1.0f/timeToRemove * timeDelta;
			mat.color = newcol;

		}
	}

	public void Update() {
		float timeNow = Time.time;

		if (nextFadeTime > 0f && timeNow >= nextFadeTime) {
			nextFadeTime = 0;
			nextRemoveTime = timeNow + timeToRemove;
		}

		if (nextRemoveTime > 0 ) {
			FadeMaterialAlpha ();
		}
	}

	public static void Remove() {
		// Walks from the end so the loop stays valid if despawning removes the entry; Clear then
		// drops anything left.
		for(int i=CoverObject.objects.Count-1; i >= 0; i--) {
			CoverObject obj = CoverObject.objects[i];
			if (obj != null) {
				obj.RemoveFromScene();
			}
		}
		CoverObject.objects.Clear();
	}

	public static CoverObject Create(Vector3 position, GridObject gridObject = null) {
		GameObject go = PrefabManager.PoolGameLogic("HUD/Cover");
		CoverObject co = go.GetComponent<CoverObject>();
		go.transform.position = position;
		co.UpdateMaterials(gridObject);
		return co;
	}

	public Material GetMaterial(float percent) {
		// Maps a line-of-sight percent to a material: 70 gives (100-70)/10 = 3, so materials[2];
		// 100 gives index 0 and no material, which hides the side.
		int index = Mathf.RoundToInt((100 - percent) / 10);
		if (index == 0) {
			return null;
		}

		if (materials.Length >= index) {
			return materials[index-1];
		}

		return null;
	}

	public void OnDespawned() {
		CoverObject.objects.Remove(this);
	}

	public void OnSpawned() {
		CoverObject.objects.Add(this);
		nextFadeTime = Time.time + timeToFade;
		nextRemoveTime = 0;
		// Clearing means the fade only touches materials assigned since this spawn.
		copies.Clear();
	}

	public void Awake() {
		copies = new List<Material>();
	}
}
