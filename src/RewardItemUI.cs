using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward of a mission: the prefab shows the resource, this sets the amount.
/// </summary>
public class RewardItemUI : MonoBehaviour {
	[Header("References")]
	public Text amountText;

	public void SetAmount(int amount) {
		amountText.text = amount.ToString();
	}
}
