/*
 * Keeps a LineRenderer's two end points on targetA and targetB every frame. It can also cycle the
 * line through a list of materials, one step every timeBetweenFrames seconds.
 */
using UnityEngine;

// Renders a line between the two target Transforms
// Add this to a blank GameObject with a Line Renderer

public class LinkLineRenderer : CachedMB
{
	public Transform targetA;
	public Transform targetB;
	
	public Material[] animatedMaterialList;
	public bool materialAnimates = false;
	public float timeBetweenFrames;
	
	private LineRenderer line;
	private float animTimer;
	private int currentMaterial;
	
	void Start ()
	{
		// The LineRenderer is looked up once here, so it must already be on this object when Start
		// runs.
		line = gameObject.GetComponent("LineRenderer") as LineRenderer;
	}
	
	void Update ()
	{
		if (targetA && targetB)
		{
			line.SetPosition(0, targetA.position);
			line.SetPosition(1, targetB.position);
		}
		
		if (materialAnimates && animatedMaterialList.Length >= 1)
		{
			if (animTimer >= timeBetweenFrames)
			{
				animTimer = 0;
				// The index moves forward before the swap, so the first material applied is entry
				// 1, not entry 0, and the list then wraps back to 0.
				currentMaterial++;
				
				if (currentMaterial >= animatedMaterialList.Length)
				{
					currentMaterial = 0;
				}
				
				line.sharedMaterial = animatedMaterialList[currentMaterial];
			}
			else
			{
				// The timer only grows on frames without a swap, and it resets to zero on each
				// swap.
				animTimer += Time.deltaTime;
			}
		}
	}	
}
