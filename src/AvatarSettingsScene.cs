/*
 * Shows the 3D avatar preview. Refresh replaces the displayed body with a new instance playing its
 * Idle animation, and horizontal drags spin it. EquipItem and ChangeHead change the body that
 * Refresh stored, so Refresh must run before them.
 */
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;
using System.Collections.Generic;
using com.raldaRex.dv8.game;

public class AvatarSettingsScene : MonoBehaviour
{
	[Header("Scene")]
	public Camera sceneCamera;
	public Light sceneLight;

	[Header("Avatar")]
	public Vector3 avatarPosition;
	public Vector3 avatarRotation;

	private AvatarBody _avatarObject;

	private void Start()
	{
		// Set the name
		sceneCamera.name = "AvatarSceneCamera";
	}

	public void Refresh(AvatarObject avatar)
	{
		// Remove existing
		if(_avatarObject != null)
		{ 
			// The old body is destroyed first, so only one preview body exists at a time.
			Destroy(_avatarObject.gameObject);
		}

		// Load
		GameObject avatarBodyObject = GameUtil.InstantiateKeepName(avatar.GetBody());
		// With worldPositionStays false the body keeps its local values relative to this scene
		// object.
		avatarBodyObject.transform.SetParent(this.transform, false);
		Animation anim = avatarBodyObject.GetComponent<Animation>();
		anim.Play("Idle");
		_avatarObject = avatarBodyObject.GetComponent<AvatarBody>();
	}

	public void Activate()
	{

	}

	public void Deactivate()
	{

	}

	private void OnTouchDrag(Gesture gesture)
	{
		if (_avatarObject == null) { return; }

		// Spins around the Y axis against the drag's horizontal delta; drags are ignored while no
		// body is loaded.
		_avatarObject.transform.Rotate(0, -gesture.deltaPosition.x, 0);
	}

	public void EquipItem(AvatarItemVO item)
	{
		// Only the "weapon" and "armor" equip types are handled; any other type is ignored.
		if (item.equipType == "weapon")
		{
			_avatarObject.LoadWeapon(item);
		}
		else if (item.equipType == "armor")
		{
			_avatarObject.LoadArmor(item);
		}
	}

	public void ChangeHead(string avatarId)
	{
		// Clean Old ones
		if (_avatarObject.headObject != null)
		{
			Destroy(_avatarObject.headObject);
		}

		//Show New
        Dictionary<string, string> headInfo = GameManager.GetAvatarInfo(System.Convert.ToInt32(avatarId));
	    // The head prefab name comes from the "Head" entry of the avatar info.
	    string headName = headInfo["Head"];
	    GameObject avatarHead = Instantiate(PrefabManager.LoadAvatarHead(headName));
        _avatarObject.headObject = avatarHead;

		avatarHead.SetActive(true);

		//Move it to the head
		avatarHead.transform.position = Vector3.zero;
        avatarHead.transform.rotation = new Quaternion();
		// With worldPositionStays false the zeroed position becomes the local one, so the head
		// sits at the neck attachment's origin.
		avatarHead.transform.SetParent(_avatarObject.neckAttachment, false);
	}
}
