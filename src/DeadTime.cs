/*
 * Destroys its GameObject deadTime seconds after the component awakes.
 */
using UnityEngine;


[System.Serializable]
public class DeadTime : MonoBehaviour
{
    public float deadTime;


    // Methods
    public virtual void Awake()
    {
        Object.Destroy(base.gameObject, this.deadTime);
    }
}
