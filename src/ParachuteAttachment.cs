/*
 * Data held on an avatar body, which UnitParachute.Deploy reads for the attach point, the objects
 * to hide and the hanging animation name.
 */
using UnityEngine;

public class ParachuteAttachment : MonoBehaviour {

	public GameObject[] hideDuringDeploy;
    public Transform parentTransform;
    public string animName;
}
