/*
 * Runs a unit preview screen. The left panel picks a prefab through an InstantiateFromList, loads
 * it, and triggers animations and effects on it by message. The right panel edits two colours that
 * are written to a material found on the loaded unit. Loading sets refreshInstance, and the next
 * Update reads the new instance, resets avatar variants, finds its material, reapplies the current
 * colours, locates its Animation and sends a teleport-in effect. newColorA and newColorB are
 * shared by the sliders, presets, random scheme and ApplyColours.
 */
using UnityEngine;


[System.Serializable]
public class UnitViewer : MonoBehaviour
{
    public float maxColourVal;
    public float minColourVal;
    public Vector3 unitColour;

    /// <summary>
    /// Copy of the Rotator's y rotation, taken in Awake.
    /// </summary>
    private float spinSpeed;

    private float targetDistance;

    /// <summary>
    /// newColorA is written to the material's _EyeColor and newColorB to _SkinColor; both start
    /// mid-grey.
    /// </summary>
    private Vector3 newColorA;
    private Vector3 newColorB;
    private float unitColMult;

    public AudioClip rechargeSound;
    public AudioClip reloadSound;

    public Material recolouredMaterial;
    public InstantiateFromList instantiator;
    public Rotator rotator;

    /// <summary>
    /// Set by the Load unit button so that Update processes the new instance once.
    /// </summary>
    public bool refreshInstance;

    public GameObject instanceRef;

    public Animation animComponent;

    public Transform targetObject;

    public bool targetIsAvatar;
    /// <summary>
    /// Variant indices last sent to an avatar; both reset to 0 on each load.
    /// </summary>
    public int headID;
    public int bodyID;

    private bool selectedUnit;

    public UnitViewer()
    {
        // The slider and random colour range defaults to 0.1 through 1.
        this.maxColourVal = 1f;
        this.minColourVal = 0.1f;
        this.unitColour = new Vector3(0.65f, 0.3f, 0.2f);
        this.targetDistance = 1f;
        this.newColorA = new Vector3(0.5f, 0.5f, 0.5f);
        this.newColorB = new Vector3(0.5f, 0.5f, 0.5f);
        this.unitColMult = 1f;
    }

    // Methods
    public virtual void Awake()
    {
        // Expects a Rotator on this GameObject, since its rotation is read on the next line.
        this.rotator = (Rotator)base.gameObject.GetComponent(typeof(Rotator));
        this.spinSpeed = this.rotator.rotation.y;
    }

    public virtual void Update()
    {
        if (this.refreshInstance)
        {
            // Takes whatever instance the instantiator last created; if there is none, Update only
            // logs an error.
            this.instanceRef = this.instantiator.GetInstance();
            if (this.instanceRef)
            {
                // The component is looked up by type name. An avatar is set to head and armour
                // variant 0, kept in step with headID and bodyID for the bottom bar.
                if (this.instanceRef.GetComponent("Avatar"))
                {
                    this.targetIsAvatar = true;
                    this.instanceRef.SendMessage("SetHeadVariant", 0);
                    this.headID = 0;
                    this.instanceRef.SendMessage("SetArmourVariant", 0);
                    this.bodyID = 0;
                }
                else
                {
                    this.targetIsAvatar = false;
                }
                // Finding the material before ApplyColours lets the colours already chosen carry
                // over to the new unit.
                this.recolouredMaterial = this.FindRecolourMaterial(this.instanceRef);
                this.ApplyColours();
                this.animComponent = this.instanceRef.GetComponent<Animation>();
                // Falls back to the first Animation found below the instance when the root has
                // none.
                if (this.animComponent == null)
                {
                    Debug.Log("No animation on this object, trying child");
                    this.animComponent = (Animation)this.instanceRef.GetComponentInChildren(typeof(Animation));
                }

                // Each fresh load plays the teleport-in effect on the unit.
                this.instanceRef.SendMessage("TeleportFX", true);
            }
            else
            {
                Debug.Log("Error getting instance");
            }
            // Cleared whether or not an instance was found, so this work runs once per load.
            this.refreshInstance = false;
        }
    }




    public virtual void OnGUI()
    {
        if (this.recolouredMaterial)
        {
            // The colour panel fills the right half of the screen with 20-pixel margins and shows
            // only once a material was found; at 1280 pixels wide it spans x 660 to 1260.
            GUILayout.BeginArea(new Rect(Screen.width * 0.5f + 20, 20f, Screen.width * 0.5f - 40, 300f));
            GUILayout.BeginHorizontal(new GUILayoutOption[0]);
            if (GUILayout.Button("Update Colour", new GUILayoutOption[0]))
            {
                this.ApplyColours();
            }
            if (GUILayout.Button("Random Colour Scheme", new GUILayoutOption[0]))
            {
                this.RandUnitColour();
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginVertical(new GUILayoutOption[0]);
            GUILayout.BeginHorizontal(new GUILayoutOption[0]);
            GUILayout.BeginVertical(new GUILayoutOption[0]);
            // Displayed values are rounded to two decimals by Round.
            GUILayout.Box(string.Concat(new object[] { "Red: ", this.Round(this.newColorA.x), " Green: ", this.Round(this.newColorA.y), " Blue: ", this.Round(this.newColorA.z) }), new GUILayoutOption[] { GUILayout.Width(250f) });
            GUILayout.EndVertical();
            GUILayout.BeginVertical(new GUILayoutOption[0]);
            GUILayout.BeginHorizontal(new GUILayoutOption[0]);
            GUILayout.Label("R", new GUILayoutOption[] { GUILayout.Width(20f) });
            // The sliders only change the stored colours; the material is updated by Update
            // Colour, a preset, Invert or Random.
            this.newColorA.x = GUILayout.HorizontalSlider(this.newColorA.x, this.minColourVal, this.maxColourVal, new GUILayoutOption[0]);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal(new GUILayoutOption[0]);
            GUILayout.Label("G", new GUILayoutOption[] { GUILayout.Width(20f) });
            this.newColorA.y = GUILayout.HorizontalSlider(this.newColorA.y, this.minColourVal, this.maxColourVal, new GUILayoutOption[0]);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal(new GUILayoutOption[0]);
            GUILayout.Label("B", new GUILayoutOption[] { GUILayout.Width(20f) });
            this.newColorA.z = GUILayout.HorizontalSlider(this.newColorA.z, this.minColourVal, this.maxColourVal, new GUILayoutOption[0]);
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal(new GUILayoutOption[0]);
            GUILayout.BeginVertical(new GUILayoutOption[0]);
            GUILayout.Box(string.Concat(new object[] { "Red: ", this.Round(this.newColorB.x), " Green: ", this.Round(this.newColorB.y), " Blue: ", this.Round(this.newColorB.z) }), new GUILayoutOption[] { GUILayout.Width(250f) });
            GUILayout.EndVertical();
            GUILayout.BeginVertical(new GUILayoutOption[0]);
            GUILayout.BeginHorizontal(new GUILayoutOption[0]);
            GUILayout.Label("R", new GUILayoutOption[] { GUILayout.Width(20f) });
            this.newColorB.x = GUILayout.HorizontalSlider(this.newColorB.x, this.minColourVal, this.maxColourVal, new GUILayoutOption[0]);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal(new GUILayoutOption[0]);
            GUILayout.Label("G", new GUILayoutOption[] { GUILayout.Width(20f) });
            this.newColorB.y = GUILayout.HorizontalSlider(this.newColorB.y, this.minColourVal, this.maxColourVal, new GUILayoutOption[0]);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal(new GUILayoutOption[0]);
            GUILayout.Label("B", new GUILayoutOption[] { GUILayout.Width(20f) });
            this.newColorB.z = GUILayout.HorizontalSlider(this.newColorB.z, this.minColourVal, this.maxColourVal, new GUILayoutOption[0]);
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal(new GUILayoutOption[0]);
            // Each preset sets both colours from the min and max extents plus some fixed channels,
            // and applies them at once.
            if (GUILayout.Button("Optimus", new GUILayoutOption[0]))
            {
                this.newColorA = new Vector3(this.maxColourVal, this.minColourVal, this.minColourVal);
                this.newColorB = new Vector3(this.minColourVal, 0.35f, this.maxColourVal);
                this.ApplyColours();
            }
            if (GUILayout.Button("Federal", new GUILayoutOption[0]))
            {
                this.newColorA = new Vector3(this.minColourVal, 0.2f, 0.4f);
                this.newColorB = new Vector3(this.maxColourVal, this.maxColourVal, this.maxColourVal);
                this.ApplyColours();
            }
            if (GUILayout.Button("Hive", new GUILayoutOption[0]))
            {
                this.newColorA = new Vector3(this.minColourVal, this.minColourVal, this.minColourVal);
                this.newColorB = new Vector3(this.maxColourVal, this.maxColourVal, this.minColourVal);
                this.ApplyColours();
            }
            if (GUILayout.Button("[Invert]", new GUILayoutOption[0]))
            {
                // Swaps the two colours through a temporary.
                Vector3 vector = this.newColorA;
                this.newColorA = this.newColorB;
                this.newColorB = vector;
                this.ApplyColours();
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
        if (this.instantiator)
        {
            // The left panel starts at (20, 20) and is 30 percent of the screen width minus 40
            // wide.
            GUILayout.BeginArea(new Rect(20f, 20f, Screen.width * 0.3f - 40, 300f));
            GUILayout.BeginVertical(new GUILayoutOption[0]);
            GUILayout.BeginHorizontal(new GUILayoutOption[0]);
            if (GUILayout.Button("<", new GUILayoutOption[] { GUILayout.Width(50f) }))
            {
                // The arrows move the instantiator's index, which clamps at the ends of its list,
                // and the label shows the selected prefab's name.
                this.instantiator.SetPrevious();
            }
            GUILayout.Label(this.instantiator.GetIndexName(), new GUILayoutOption[0]);
            if (GUILayout.Button(">", new GUILayoutOption[] { GUILayout.Width(50f) }))
            {
                this.instantiator.SetNext();
            }
            GUILayout.EndHorizontal();
            if (GUILayout.Button("Load unit", new GUILayoutOption[0]))
            {
                // Create spawns the unit; setting the flag lets the next Update read it and set it
                // up.
                this.instantiator.Create();
                this.refreshInstance = true;
            }
            // The action buttons appear only once an Animation was found; each Play call stops all
            // other clips first.
            if (this.animComponent)
            {
                if (GUILayout.Button("Idle", new GUILayoutOption[0]))
                {
                    this.animComponent.Play("Idle", PlayMode.StopAll);
                }
                if (GUILayout.Button("Walk", new GUILayoutOption[0]))
                {
                    this.animComponent.Play("Walk", PlayMode.StopAll);
                }
                if (GUILayout.Button("Attack", new GUILayoutOption[0]))
                {
                    this.animComponent.Play("Attack", PlayMode.StopAll);
                    // RequireReceiver makes Unity log an error if nothing on the instance handles
                    // TestFire; the target transform is passed as the argument.
                    this.instanceRef.SendMessage("TestFire", this.targetObject, SendMessageOptions.RequireReceiver);
                }
                if (GUILayout.Button("Recharge", new GUILayoutOption[0]))
                {
                    // The sound buttons use the AudioSource on this GameObject and also message
                    // the unit to run its effect.
                    base.GetComponent<AudioSource>().PlayOneShot(this.rechargeSound);
                    this.instanceRef.SendMessage("DoRechargeFX", true);
                }
                if (GUILayout.Button("Reload", new GUILayoutOption[0]))
                {
                    base.GetComponent<AudioSource>().PlayOneShot(this.reloadSound);
                    this.instanceRef.SendMessage("DoReloadFX", true);
                }
                if (GUILayout.Button("Die", new GUILayoutOption[0]))
                {
                    this.animComponent.Play("Die", PlayMode.StopAll);
                }
                if (GUILayout.Button("Dead", new GUILayoutOption[0]))
                {
                    this.animComponent.Play("Dead", PlayMode.StopAll);
                }
                if (GUILayout.Button("Cover", new GUILayoutOption[0]))
                {
                    this.animComponent.Play("Cover", PlayMode.StopAll);
                }
                // Teleport In and Teleport Out send TeleportFX with true and false; true is the
                // same message sent on load.
                if (GUILayout.Button("Teleport In", new GUILayoutOption[0]))
                {
                    this.instanceRef.SendMessage("TeleportFX", true);
                }
                if (GUILayout.Button("Teleport Out", new GUILayoutOption[0]))
                {
                    this.instanceRef.SendMessage("TeleportFX", false);
                }
            }
            GUILayout.EndVertical();
            GUILayout.EndArea();
            if (this.targetIsAvatar)
            {
                // The variant bar is 600 by 40 pixels, centred horizontally at the bottom edge of
                // the screen.
                GUILayout.BeginArea(new Rect(Screen.width * 0.5f - 300, (float)(Screen.height - 40), 600f, 40f));
                GUILayout.BeginHorizontal(new GUILayoutOption[0]);
                GUILayout.Label("Head: " + this.headID, new GUILayoutOption[0]);
                // No upper bound is kept here; Previous stops at 0 but still resends the index.
                if (GUILayout.Button("Next", new GUILayoutOption[0]))
                {
                    this.headID++;
                    this.instanceRef.SendMessage("SetHeadVariant", this.headID);
                }
                if (GUILayout.Button("Previous", new GUILayoutOption[0]))
                {
                    if (this.headID > 0)
                    {
                        this.headID--;
                    }
                    this.instanceRef.SendMessage("SetHeadVariant", this.headID);
                }
                GUILayout.Label("Body: " + this.bodyID, new GUILayoutOption[0]);
                // Body variants follow the same rules and are sent as SetArmourVariant.
                if (GUILayout.Button("Next", new GUILayoutOption[0]))
                {
                    this.bodyID++;
                    this.instanceRef.SendMessage("SetArmourVariant", this.bodyID);
                }
                if (GUILayout.Button("Previous", new GUILayoutOption[0]))
                {
                    if (this.bodyID > 0)
                    {
                        this.bodyID--;
                    }
                    this.instanceRef.SendMessage("SetArmourVariant", this.bodyID);
                }
                GUILayout.EndHorizontal();
                GUILayout.EndArea();
            }
        }
    }


    /// <summary>
    /// Depth-first search that returns the material of the first object tagged Recolourable,
    /// checking an object before its children in transform order. Renderer.material gives that
    /// renderer its own copy, so recolouring affects only this unit. Returns null when nothing
    /// matches; only a leaf without the tag logs a miss.
    /// </summary>
    public virtual Material FindRecolourMaterial(GameObject @object)
    {
        Debug.Log("Searching " + @object.name);
        if (@object.tag == "Recolourable")
        {
            Debug.Log("Found material!");
            return @object.GetComponent<Renderer>().material;
        }
        if (@object.transform.childCount != 0)
        {
            Material material = null;
            foreach (Transform transform in @object.transform)
            {
                material = this.FindRecolourMaterial(transform.gameObject);
                if (material)
                {
                    return material;
                }
            }
            return null;
        }
        Debug.Log("No mesh found on " + @object.name + " tagged Recolourable");
        return null;
    }

    public virtual void ApplyColours()
    {
        // Writes both colours to the shader properties with alpha 1; without a found material this
        // does nothing.
        if (this.recolouredMaterial)
        {
            this.recolouredMaterial.SetColor("_EyeColor", new Color(this.newColorA.x, this.newColorA.y, this.newColorA.z, 1f));
            this.recolouredMaterial.SetColor("_SkinColor", new Color(this.newColorB.x, this.newColorB.y, this.newColorB.z, 1f));
        }
    }

    public virtual void RandUnitColour()
    {
        // Each channel is drawn separately between minColourVal and maxColourVal, 0.1 to 1 by
        // default, and the result is applied at once.
        this.newColorA = new Vector3(Random.Range(this.minColourVal, this.maxColourVal), Random.Range(this.minColourVal, this.maxColourVal), Random.Range(this.minColourVal, this.maxColourVal));
        this.newColorB = new Vector3(Random.Range(this.minColourVal, this.maxColourVal), Random.Range(this.minColourVal, this.maxColourVal), Random.Range(this.minColourVal, this.maxColourVal));
        this.ApplyColours();
    }

    /// <summary>
    /// Rounds to two decimals for display: 0.456 becomes 45.6, then 46, then 0.46.
    /// </summary>
    public virtual float Round(float val)
    {
        float num = val * 100f;
        num = Mathf.Round(num);
        num /= 100f;
        return num;
    }
}
