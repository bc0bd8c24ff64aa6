using UnityEngine;

[ExecuteInEditMode]
public class LookAtConstraint : MonoBehaviour {

    public Transform lookAt;
    public bool applyInEditMode;

	
	// Update is called once per frame
	void Update () {

        // This checks isPlaying, so it runs whenever the game is playing (built players and editor
        // play mode), and in edit mode only when applyInEditMode is set.
        if (applyInEditMode || Application.isPlaying)
        {
            transform.LookAt(lookAt.position);
        }
	}
}
