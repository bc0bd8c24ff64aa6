using UnityEngine;

/// <summary>
/// Colourable parts of a character model: the eye, skin and hair materials take the colours set on
/// them. A part the model does not have is left out.
/// </summary>
public class CustomColors : MonoBehaviour {
	[Header("Materials")]
	public Material eyeMaterial;
	public Material skinMaterial;
	public Material hairMaterial;

	public void SetEyeColor(float r, float g, float b) {
		SetColor(eyeMaterial, r, g, b);
	}

	public void SetSkinColor(float r, float g, float b) {
		SetColor(skinMaterial, r, g, b);
	}

	public void SetHairColor(float r, float g, float b) {
		SetColor(hairMaterial, r, g, b);
	}

	private void SetColor(Material material, float r, float g, float b) {
		if (material != null) {
			material.color = new Color(r, g, b);
		}
	}
}
