using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.vo;

/// <summary>
/// One store row: the item's picture and name, its cost, a buy and an info button, and an overlay
/// that marks it unavailable.
/// </summary>
public class StoreBuyableItem : MonoBehaviour {
	[Header("Buttons")]
	public Button buyButton;
	public Button infoButton;
	public Button itemContainer;

	[Header("Texts")]
	public Text titleText;
	public Text resourceText;
	public Text overlayText;

	[Header("Images")]
	public Image itemImage;
	public Image resourceImage;
	public Image resourceIcon;

	[Header("Containers")]
	public GameObject overlayContainer;
	public GameObject newItemIndicator;

	[HideInInspector]
	public PurchasableGridObjectVO data;
}
