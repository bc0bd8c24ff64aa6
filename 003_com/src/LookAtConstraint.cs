using UnityEngine;

[ExecuteInEditMode]
public class LookAtConstraint : MonoBehaviour {

    public Transform lookAt;
    public bool applyInEditMode;

	
	// Update is called once per frame
	void Update () {

        // This checks isEditor, so it runs in built players always but in the editor, even in play
        // mode, only when applyInEditMode is set.
        if (applyInEditMode || !Application.isEditor)
        {
            transform.LookAt(lookAt.position);
        }
	}
}
