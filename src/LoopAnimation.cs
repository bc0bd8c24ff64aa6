/*
 * Sets the Animation component on this object to loop when the object starts; Update does nothing.
 */
using UnityEngine;

public class LoopAnimation : MonoBehaviour {

	// Use this for initialization
	void Start () {

        Animation animation = GetComponent<Animation>();
        animation.wrapMode = WrapMode.Loop;
	
	}
	
	
	void Update () {
	
	}
}
