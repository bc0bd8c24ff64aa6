using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A selectable icon in a grid; selectionState marks the selected one.
/// </summary>
public class IconSelectItem : MonoBehaviour {
	public Button button;
	public Image icon;
	public StateToggle selectionState;
}
