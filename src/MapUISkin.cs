/*
 * Holds Inspector references to a map UI element's images and texts, plus an optional vertical
 * world offset.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapUISkin : MonoBehaviour 
{
	[Header("Display Settings")]
	public bool		overrideOffset;
	public float	yWorldOffset;

	[Header("Image Elements")]
	public Image 	background;
	public Image	mainImage;

	[Header("Text Elements")]
	public Text mainText;
	public Text staticText;
}
