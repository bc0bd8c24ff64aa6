using UnityEngine;
using com.raldaRex.dv8.game;

/// <summary>
/// Cycles frameList textures into slotName on one material of the renderer, looping back to frame
/// zero.
/// </summary>
public class AnimateTexture : CachedMB {

	public Texture2D[] 	frameList;			// frames to play
	public float 		frameTime = 0.2f;	// time between frames
	public bool 		useSharedMaterial;	// if true the animation will change settings on the shared material
	public int			addOnIntMaterial;	// if this object has more than one material attached, the one that's ment to get animated
	public string 		slotName = "_MainTex";
	
	private float frameTimer;
	private int frame;
	
	
	void Update() {
		
		// The timer is reset rather than reduced, so the effective frame time is slightly longer
		// than frameTime.
		if (frameTimer > frameTime) {
			frameTimer = 0;
			
			// go to next frame
			frame ++;
			if (frame > frameList.Length - 1) {
				frame = 0;
			}
			
			UpdateFrame();
		} else {
			frameTimer += Time.deltaTime;
		}
	}
	
	private void UpdateFrame() {
				
		if (frameList.Length - 1 < frame) {
			DBG.Error(L.Log("AnimateTexture::UpdateFrame", "Not enough frames!"));
			return;
		}
		
		// Shared materials change every renderer using them; otherwise the per-renderer material
		// instance is changed. An index beyond the material count does nothing.
		if (useSharedMaterial && renderer.sharedMaterials.Length - 1 >= addOnIntMaterial) {
			renderer.sharedMaterials[addOnIntMaterial].SetTexture(slotName, frameList[frame]);
		} else if (renderer.materials.Length - 1 >= addOnIntMaterial) {
			renderer.materials[addOnIntMaterial].SetTexture(slotName, frameList[frame]);
		}	
	}
}
