/*
 * Adds a two-point LineRenderer to its own GameObject in Awake, using an additive particle
 * material with shadows off. Each setter stores colours, endpoints or width and then calls Update,
 * which pushes every stored value to the renderer. Unity also calls Update each frame. Create
 * builds a new GameObject that holds one, and Remove destroys that object.
 */
using UnityEngine;

public class SimpleLine : CachedMB
{
    private LineRenderer line;

    private Color c1;
    private Color c2;

    /// <summary>
    /// Both ends start at the origin, so the line has zero length until an endpoint setter runs.
    /// </summary>
    private Vector3 start = new Vector3(0,0,0);
    private Vector3 end = new Vector3(0,0,0);

    private float thickness = 0.2f;

    void Awake()
    {

        Material lineMat = new Material(Shader.Find("Mobile/Particles/Additive"));

        line = gameObject.AddComponent<LineRenderer>();
        line.material = lineMat;
        line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        line.receiveShadows = false;
        // With world space on, the stored start and end are world positions, not offsets from this
        // object.
        line.useWorldSpace = true;


    }

    public void Update()
    {
        line.SetVertexCount(2);
        line.SetColors(c1, c2);
        line.SetWidth(thickness, thickness);

        line.SetPosition(0, start);
        line.SetPosition(1, end);
    }

    public void SetColors(Color one, Color two)
    {
        c1 = one;
        c2 = two;
        Update();
    }

    public void SetStartEnd(Vector3 a, Vector3 b)
    {
        this.start = a;
        this.end = b;
        Update();
    }

    public void SetStart(Vector3 a)
    {
        this.start = a;
        Update();
    }

    public void SetEnd(Vector3 a)
    {
        this.end = a;
        Update();
    }

    public void SetThickness(float newValue)
    {
        thickness = newValue;
        Update();
    }

    public void OnDespawned()
    {

    }

    public void OnSpawned()
    {

    }

    public void Remove()
    {
        Destroy(gameObject);
    }

    public static SimpleLine Create()
    {
        GameObject temp = new GameObject("SimpleLine");
        return temp.AddComponent<SimpleLine>();
    }
}
