using UnityEngine;

using com.raldaRex.dv8.util;

// renders a ring to show unit attack range

/* USAGE - Add to your selection UI 
	 
	// attach the RenderRange script
	RenderRange rr = thisobject.AddComponent<RenderRange>();
	// parent to our position
	rr.SetParent(self.transform);
	// set the color transition - EG for team vs opponent
	rr.SetColors(startColor, endColor);
	// make it the right size
	rr.SetRange(Range(hit, unit));
	// render it
	rr.UpdateIndicator();
	*/

public class RenderRange : CachedMB
{
    public Material lineMaterial;

    public int points = 16;
    public float radius = 5;
    public float thickness = 0.2f;

    public bool updateNow = false;

    public Color c1;
    public Color c2;

    LineRenderer line;
    ParentPosition parenter;

    float arc;
    float newX;
    float newZ;

    /// <summary>
    /// Adds its own LineRenderer in Awake, so the object should not already have one.
    /// </summary>
    void Awake()
    {
        Material mat = lineMaterial;

        // if we didn't pass one in, make a new one
        if (mat == null)
            mat = new Material(Shader.Find("Mobile/Particles/Additive"));

        line = gameObject.AddComponent<LineRenderer>();
        line.material = mat;
        line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        line.receiveShadows = false;
        // Local space so the ring moves with the object; ParentPosition moves the object.
        line.useWorldSpace = false;
    }

    // draws the curve
    public void UpdateIndicator()
    {
        if (lineMaterial != null)
        {
            line.material = lineMaterial;
        }

        // One extra vertex closes the ring by repeating the first point, e.g. 16 points gives 17
        // vertices with angle 2*PI at the end.
        line.SetVertexCount(points + 1);

        line.SetColors(c1, c2);

        line.SetWidth(thickness, thickness);

        for (int i = 0; i <= points; i++)
        {
            // Sin for X and Cos for Z start the ring at +Z and go clockwise when seen from above.
            arc = ((2 * Mathf.PI) / points) * i;
            newX = radius * Mathf.Sin(arc);
            newZ = radius * Mathf.Cos(arc);
            line.SetPosition(i, new Vector3(newX, 0, newZ));
        }

    }

    public void SetParent(Transform parent, Vector3? offset = null)
    {
        if (parenter == null)
        {
            parenter = gameObject.AddComponent<ParentPosition>();
        }

        // keepRotation keeps the ring from tilting with the parent.
        parenter.keepRotation = true;
        parenter.parent = parent;

        if (offset != null)
            parenter.offset = (Vector3)offset;

        parenter.SetNow();
    }

    public void SetColors(Color one, Color two)
    {
        this.c1 = one;
        this.c2 = two;
    }

    public void SetThickness(float newValue)
    {
        thickness = newValue;
    }

    public void SetRange(float newRange)
    {
        // Setting the range redraws at once; colors and thickness take effect on the next draw.
        this.radius = newRange;
        UpdateIndicator();
    }

    public void Update()
    {
        if (updateNow)
        {
            updateNow = false;
            UpdateIndicator();
        }
    }

    /// <summary>
    /// Unhooks from the parent when pooled, so a reused ring does not follow an old unit.
    /// </summary>
    public void OnDespawned()
    {
        if (parenter != null)
            parenter.parent = null;
    }

    public void OnSpawned()
    {
        if (parenter != null)
            parenter.parent = null;
    }
}
