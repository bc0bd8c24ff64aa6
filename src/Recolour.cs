/*
 * Lets the user pick an RGB colour with on-screen sliders and apply it to one material of this
 * object's renderer. Start finds that material's slot by name. OnGUI only raises a flag on the
 * button press, and the next Update applies the colour and clears the flag.
 */
using UnityEngine;


[System.Serializable]
public class Recolour : MonoBehaviour
{
    public string nameOfRecolourMaterial;
    public float maxVal;
    public float minVal;
    public Vector3 newColor;
    public int recolourableMaterialID;

    private bool colourChanged;

    public Recolour()
    {
        this.nameOfRecolourMaterial = "recolour";
        this.maxVal = 1f;
    }

    // Methods
    public virtual void Start()
    {
        int length = base.gameObject.GetComponent<Renderer>().materials.Length;
        for (int i = 0; i < length; i++)
        {
            Debug.Log(base.gameObject.GetComponent<Renderer>().materials[i].name);
            // Reading materials gives per-renderer copies whose names end in " (Instance)", hence
            // the suffix. The last match wins, and with no match the slot stays 0.
            if (base.gameObject.GetComponent<Renderer>().materials[i].name == (this.nameOfRecolourMaterial + " (Instance)"))
            {
                this.recolourableMaterialID = i;
            }
        }
    }

    public virtual void OnGUI()
    {
        GUILayout.BeginVertical(new GUILayoutOption[0]);
        if (GUILayout.Button("Change Colour", new GUILayoutOption[0]))
        {
            this.colourChanged = true;
        }
        GUILayout.Box(string.Concat(new object[] { "Red: ", this.RoundTo(this.newColor.x, 3), " Green: ", this.RoundTo(this.newColor.y, 3), " Blue: ", this.RoundTo(this.newColor.z, 3) }), new GUILayoutOption[] { GUILayout.Width(400f) });
        // The sliders edit newColor only; the material changes only when Change Colour is pressed.
        this.newColor.x = GUILayout.HorizontalSlider(this.newColor.x, this.minVal, this.maxVal, new GUILayoutOption[0]);
        this.newColor.y = GUILayout.HorizontalSlider(this.newColor.y, this.minVal, this.maxVal, new GUILayoutOption[0]);
        this.newColor.z = GUILayout.HorizontalSlider(this.newColor.z, this.minVal, this.maxVal, new GUILayoutOption[0]);
        GUILayout.EndVertical();
    }

    public virtual void Update()
    {
        if (this.colourChanged)
        {
            this.ApplyColour();
            this.colourChanged = false;
        }
    }

    public virtual void ApplyColour()
    {
        if (base.gameObject.GetComponent<Renderer>().materials[this.recolourableMaterialID])
        {
            base.gameObject.GetComponent<Renderer>().materials[this.recolourableMaterialID].color = new Vector4(this.newColor.x, this.newColor.y, this.newColor.z, 1f);
        }
    }

    /// <summary>
    /// Rounds to the given decimal places by scaling: 0.123456 with 3 becomes 123.456, rounds to
    /// 123, then 0.123.
    /// </summary>
    public virtual float RoundTo(float val, int places)
    {
        float num = val * Mathf.Pow(10f, (float)places);
        num = Mathf.Round(num);
        num /= Mathf.Pow(10f, (float)places);
        return num;
    }
}
