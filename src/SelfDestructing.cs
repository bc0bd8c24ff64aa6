/*
 * Counts up each frame and, once selfDestructTime has passed, spawns the optional remains, plays
 * the optional sound through AudioManager and destroys its own GameObject. Destruct can also be
 * called directly. When useScaleCurve is on, the same timer drives the scale as a multiple of the
 * scale captured in Start.
 */
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using UnityEngine;

public class SelfDestructing : CachedMB 
{
    public float selfDestructTime;
    public AudioClip destructSound;
    public GameObject remains;

    public AnimationCurve scaleFalloff;
    public bool useScaleCurve = false;

    private float selfDestructTimer;
    private Vector3 startScale;

    void Start()
    {
        startScale = transform.localScale;
    }

    void Update()
    {  
        // A time of zero or less turns the countdown off, so the timer stays at zero and the
        // curve, if used, keeps its value at zero.
        if(selfDestructTime > 0)
        {
            selfDestructTimer += Time.deltaTime;
            if(selfDestructTimer > selfDestructTime)
            {
                Destruct();
            }
        }

        if(useScaleCurve)
        {
            transform.localScale = new Vector3(scaleFalloff.Evaluate(selfDestructTimer) * startScale.x, scaleFalloff.Evaluate(selfDestructTimer) * startScale.y, scaleFalloff.Evaluate(selfDestructTimer) * startScale.z);
        }
    }

    public void Destruct()
    {
        if(remains)
        {
            Instantiate(remains, transform.position, Quaternion.identity);
        }

        if(destructSound)
        {
            AudioManager.Play(destructSound, transform.position, SoundType.Effects);
        }

        Destroy(this.gameObject);
    }
}
