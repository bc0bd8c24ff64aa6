using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bar over a map object. The bar image fills by a 0..1 scale; an update method set on it runs every
/// frame and returns the time left it shows.
/// </summary>
public class MapBarDisplay : MapUISkinnable {
	[Header("Bar References")]
	public Image background;
	public Image bar;

	private Func<int> _updateMethod;

	/// <summary>
	/// The scale is kept within 0..1.
	/// </summary>
	public void SetScale(float scale) {
		bar.fillAmount = Mathf.Clamp01(scale);
	}

	/// <summary>
	/// A null method stops the updates.
	/// </summary>
	public void SetUpdateMethod(Func<int> method) {
		_updateMethod = method;
	}

	protected override void Update() {
		base.Update();

		if (_updateMethod != null) {
			_updateMethod();
		}
	}

	protected override void SkinBackground(Image skin) {
		ApplyImageSkin(background, skin);
	}

	protected override void SkinMainImage(Image skin) {
		ApplyImageSkin(bar, skin);
	}
}
