/*
 * Counts frames and, once per updateInterval of real time, writes milliseconds per frame and
 * frames per second into a hidden on-screen text object. It creates that object on first use and
 * destroys it when disabled.
 */
using UnityEngine;


[ExecuteInEditMode(), System.Serializable]
public class ShowFps : MonoBehaviour
{
    private GUIText gui;
    private float updateInterval;
    private double lastInterval;
    private int frames;

    public ShowFps()
    {
        this.updateInterval = 1f;
    }

    public virtual void Start()
    {
        this.lastInterval = Time.realtimeSinceStartup;
        this.frames = 0;
    }

    public virtual void OnDisable()
    {
        if (this.gui)
        {
            // DestroyImmediate is needed because the component also runs in edit mode, where
            // deferred Destroy is not allowed.
            Object.DestroyImmediate(this.gui.gameObject);
        }
    }

    public virtual void Update()
    {
        this.frames++;
        float realtimeSinceStartup = Time.realtimeSinceStartup;
        if (realtimeSinceStartup > (this.lastInterval + this.updateInterval))
        {
            GameObject display;
            if (!this.gui)
            {
                display = new GameObject("FPS Display", new System.Type[] { typeof(GUIText) });
                display.hideFlags = HideFlags.HideAndDontSave;
                display.transform.position = new Vector3(0f, 0f, 0f);
                this.gui = display.GetComponent<GUIText>();
                this.gui.pixelOffset = new Vector2(5f, 55f);
            }
            // Example: 60 frames over 1.2 seconds gives 50 FPS and 20.0 ms; the floor on fps keeps
            // the division finite.
            float fps = (float)(this.frames / (realtimeSinceStartup - this.lastInterval));
            float ms = 1000f / Mathf.Max(fps, 1E-05f);
            this.gui.text = ms.ToString("f1") + "ms " + fps.ToString("f2") + "FPS";
            this.frames = 0;
            this.lastInterval = realtimeSinceStartup;
        }
    }
}
