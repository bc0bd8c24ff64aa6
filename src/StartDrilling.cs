/*
 * Turns the effect on when this object drops below height and off when it rises above it, acting
 * only at each crossing.
 */
using UnityEngine;

public class StartDrilling : MonoBehaviour {

    public GameObject effect;

    public float height;

    public bool turnOn = true;

    private void Update()
    {
        if(transform.position.y < height && turnOn)
        {
            effect.SetActive(true);
            turnOn = false;
        }
        else if(transform.position.y > height && turnOn == false)
        {
            effect.SetActive(false);
            turnOn = true;
        }
    }
}
