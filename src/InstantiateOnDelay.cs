/*
 * Spawns prefabToSpawn once, after delay seconds, either at this object's position and rotation or
 * at the world origin.
 */
using UnityEngine;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

// Script for creating an object after a delay in seconds

public class InstantiateOnDelay : MonoBehaviour {
    public GameObject prefabToSpawn;
    public float delay = 1.0f;
    public bool useThisPosition = true;
    float timer = 0.0f;
    bool spawned = false;
    // Use this for initialization
    void Start () {
        // Without a prefab the component removes itself, so Update never runs.
        if(!prefabToSpawn)
            {
                DBG.Error(L.Log("InstantiateOnDelay::Start", "Prefab not defined! This script can't do anything, self destructin"));
                Destroy(this);
            }
    }
   
    // Update is called once per frame
   
    void Update () {
            timer += Time.deltaTime;
            // The spawned flag keeps this to a single instance, even though the timer keeps
            // counting afterwards.
            if ( timer >= delay && !spawned) {
                if (useThisPosition)
                {
                    Instantiate(prefabToSpawn, transform.position, transform.rotation);
                }
                else
                {
                    Instantiate(prefabToSpawn, Vector3.zero, Quaternion.identity);
                }
                spawned = true;
                
            }
    }
}
