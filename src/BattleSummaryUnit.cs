/*
 * Holds an image and a count text, assigned in the Inspector, for other code to fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleSummaryUnit : MonoBehaviour {

	public Image image;
	public Text countText;
}
