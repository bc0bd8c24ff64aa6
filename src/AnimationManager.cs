/*
 * Each frame, sets the weapon's local Euler rotation to the preset for whichever named clip the
 * attached Animation is playing. The checks run in a fixed order, so if several clips play at
 * once, as in a crossfade, the later check wins. If no listed clip is playing, the weapon keeps
 * its last rotation.
 */
using UnityEngine;

public class AnimationManager : MonoBehaviour {
    public GameObject weapon;

    public Vector3 attackPos;
    public Vector3 coverPos;
    public Vector3 idle1Pos;
    public Vector3 idle2Pos;
    public Vector3 reloadPos;
    public Vector3 runPos;

    // Use this for initialization
    void Start () {
	
	}

    // Update is called once per frame
    void Update()
    {
        if (GetComponent<Animation>().IsPlaying("Attack"))
        {

            weapon.transform.localEulerAngles = attackPos;
        }
        if (GetComponent<Animation>().IsPlaying("Cover"))
        {

            weapon.transform.localEulerAngles = coverPos;
        }
        if (GetComponent<Animation>().IsPlaying("Idle 1"))
        {
            weapon.transform.localEulerAngles = idle1Pos;
        }
        if (GetComponent<Animation>().IsPlaying("Idle 2"))
        {
            weapon.transform.localEulerAngles = idle2Pos;
        }
        if (GetComponent<Animation>().IsPlaying("Reload"))
        {
            weapon.transform.localEulerAngles = reloadPos;
        }
        if (GetComponent<Animation>().IsPlaying("Walk"))
        {
            weapon.transform.localEulerAngles = runPos;
        }
    }
}
