/*
 * Destroys its own GameObject when other code calls DestroyThis.
 */
using UnityEngine;

public class DestroyOnCommand : MonoBehaviour {

	public void DestroyThis()
    {
        Destroy(gameObject);
    }
}
