/*
 * Scales an object from its starting size towards transitionedSize once Close is called or an
 * optional timer runs out. When the animation finishes, it emits one particle and then either
 * destroys the object or resets and deactivates it for reuse.
 */
using UnityEngine;

public class ClosePanel : MonoBehaviour 
{
	public Vector3 transitionedSize;
	public ParticleSystem departFX;

	public float timedDeath;
	public bool destroyOnClose;

	public float transitionSpeed = 1f;

	private float deathTimer;
	private bool closing;
	private Vector3 originalSize = Vector3.one;
	private float transitionProgress;

	// Use this for initialization
	void Start () 
	{
		originalSize = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// A timedDeath of zero or less turns off the automatic close.
		if (timedDeath > 0) 
		{
			deathTimer += Time.deltaTime;
			
			if(deathTimer >= timedDeath)
				Close();
		}

        if (closing)
        {
            if(transitionProgress < 1f)
            {
                transform.localScale = Vector3.Lerp(originalSize, transitionedSize, transitionProgress);

                // Progress rises by deltaTime times transitionSpeed, so a speed of 2 finishes in
                // about half a second.
                transitionProgress += Time.deltaTime * transitionSpeed;
            }
            else
            {
                closing = false;

                if (departFX != null)
                    departFX.Emit(1);

                if (destroyOnClose)
                    Destroy(gameObject);
                else
                {
                    // Resetting the timers and scale lets a reactivated object play the same close
                    // again.
                    transitionProgress = 0f;
                    deathTimer = 0f;
                    transform.localScale = originalSize;
                    gameObject.SetActive(false);
                }
            }
        }
	}

	public void Close()
	{
		closing = true;
	}
}
