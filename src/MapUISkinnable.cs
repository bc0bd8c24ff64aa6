/*
 * Base for map UI elements that take a MapUISkin. SetSkin ignores null and remembers the skin. It
 * optionally moves the element by the skin's world y offset and hands each non-null part to a
 * virtual hook. Subclasses override the hooks and use the Apply helpers to copy the look of
 * template Image and Text objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapUISkinnable : MapObjectUI {
	protected MapUISkin _skin;

	public void SetSkin(MapUISkin skin) {
		if (skin == null) { return; }

		_skin = skin;

		// The offset is applied only when the skin sets overrideOffset.
		if (skin.overrideOffset) {
			UpdateOffset(skin.yWorldOffset);
		}

		if (skin.background != null) {
			SkinBackground(skin.background);
		}

		if (skin.mainImage != null) {
			SkinMainImage(skin.mainImage);
		}

		if (skin.mainText != null) {
			SkinMainText(skin.mainText);
		}

		if (skin.staticText != null) {
			SkinStaticText(skin.staticText);
		}
	}

	protected virtual void SkinBackground(Image skin) {}
	protected virtual void SkinMainImage(Image skin) {}
	protected virtual void SkinMainText(Text skin) {}
	protected virtual void SkinStaticText(Text skin) {}

	protected void SetTextColour(Text target, Color colour) {
		if (target != null) {
			target.color = colour;
		}
	}

	protected void SetTextColour(Text target, Text skin) {
		if (target != null && skin != null) {
			target.color = skin.color;
		}
	}

	/// <summary>
	/// A null target is skipped. skin is assumed non-null, which SetSkin guarantees before calling
	/// any hook.
	/// </summary>
	protected void ApplyImageSkin(Image target, Image skin) {
		if (target == null) { return; }

		target.sprite = skin.sprite;
		target.color = skin.color;
		target.material = skin.material;
	}

	/// <summary>
	/// Copies only the look (colour, alignment, font, size and style) and leaves the text content
	/// unchanged.
	/// </summary>
	protected void ApplyTextSkin(Text target, Text skin) {
		if (target == null) { return; }

		target.color	= skin.color;
		target.alignment= skin.alignment;
		target.font 	= skin.font;
		target.fontSize	= skin.fontSize;
		target.fontStyle= skin.fontStyle;
	}
}
