/*
 * Places a ground tile in the world, shifts its mesh UVs so its texture lines up with neighbouring
 * tiles, and keeps its material in step with the highSpec setting. SetOffset moves the transform
 * and subtracts a wrapped copy of the position from every UV. When useHighLowMaterials is set,
 * Awake subscribes to setting events, and each highSpec event calls Refresh. Refresh swaps between
 * the high and low ground materials from GameSettings, then FixControlSize rescales the _Control
 * texture to the map width. Without that flag, Start only rescales _Control.
 */
using UnityEngine;

using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

public class GroundTile : CachedMB
{
	public GameObject[] foliageList;
	public float textureWrapSize = 5.0f;
    public float foliageOffset = 0.3f;
    public float foliageScale = 0.15f;
    public float foliageChance = 0.05f;
    public bool scaleToMapSize = false;

    public bool useHighLowMaterials = false;

    public void SetOffset(Vector2 position)
    {
        // When scaleToMapSize is set, both U and V wrap by the map's X size, so the texture spans
        // the whole map rather than repeating every textureWrapSize units.
        float val = textureWrapSize;
        if (scaleToMapSize)
        {
            val = GameSettings.Read.mapSizeX;
        }
        float UOffset = GameUtil.Wrap(position.x, 1, val);
		float VOffset = GameUtil.Wrap(position.y, 1, val);
		
		transform.position = GameUtil.XYToWorld(position, 0);
		
		MeshFilter mf = GetComponent<MeshFilter>();
		// MeshFilter.mesh gives this tile its own mesh instance, so the UV shift does not leak to
		// other tiles that share the mesh asset.
		Mesh m = mf.mesh;
		Vector2[] uv = m.uv;
		for (var i = 0; i < uv.Length; i++)
		{
			Vector2 uvs = uv[i];
			uvs.x -= UOffset;
			uvs.y -= VOffset;
			uv[i] = uvs;
		}
		// The uv property returns a copy, so the edited array must be assigned back for the shift
		// to take effect.
		m.uv = uv;
    }

	public void SetActive(bool bActive)
	{
		this.gameObject.SetActive(bActive);
	}

    public void RemoveFromScene()
    {
        Destroy(gameObject);
        Destroy(this);

        if (this.rigidbody)
            Destroy(this.rigidbody);

        // Destroy only takes effect at the end of the frame, so the parent can still be cleared
        // here.
        this.transform.parent = null;
    }

    void OnDestroy()
    {
        if (useHighLowMaterials)
        {
            EventManager.event_SettingChanged -= OnSettingChanged;
            EventManager.event_SettingLoaded -= OnSettingLoaded;
        }
    }

    void Awake()
    {
        // OnDestroy checks the same flag before unsubscribing, so subscription and removal stay
        // paired as long as the flag is left unchanged.
        if (useHighLowMaterials)
        {
            EventManager.event_SettingChanged += OnSettingChanged;
            EventManager.event_SettingLoaded += OnSettingLoaded;

            Refresh();            
        }
    }

    void OnSettingLoaded(string setting)
    {
        if (setting == "highSpec")
        {
            Refresh();
        }
    }

    void OnSettingChanged(string setting)
    {
        if (setting == "highSpec")
        {
            Refresh();
        }
    }

    public void Refresh(bool forceRefresh = false)
    {
        if (SettingsManager.GetBool("highSpec"))
        {
            renderer.material = GameSettings.Read.highSpecGround;
        }
        else
        {
            renderer.material = GameSettings.Read.lowSpecGround;
        }

        // Assigning a new material drops the _Control scale set on the old one, so the scale is
        // applied again after every swap.
        FixControlSize();
    }

    public void FixControlSize()
    {
        if (renderer != null)
        {
            // For example, a mapSizeX of 64 gives a scale of 0.015625, so one copy of the _Control
            // texture stretches across the full map.
            float texScale = 1.0f / GameSettings.Read.mapSizeX;

            renderer.material.SetTextureScale("_Control", new Vector2(texScale, texScale));
        }
    }

    public void Start()
    {
        if (useHighLowMaterials)
        {
            Refresh();
        }
        else
        {
            FixControlSize();
        }
    }

}
