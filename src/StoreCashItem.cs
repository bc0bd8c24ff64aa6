using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One cash pack row of the purchase dialog.
/// </summary>
public class StoreCashItem : MonoBehaviour {
	[Header("References")]
	public Button buyButton;
	public Text titleText;
	public Text buttonText;
}
