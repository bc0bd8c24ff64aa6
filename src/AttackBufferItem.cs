/*
 * One entry in the deploy unit list, holding a unit's core data and a count shown in its text,
 * with the button sprite swapped between normal and selected looks.
 */
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.vo;

public class AttackBufferItem : CachedMB
{

    [Header("References")]
    public Image unitImage;
    public Button mainButton;
    public Text amountText;
    public Sprite normalSprite;
    public Sprite selectedSprite;

    [HideInInspector]
    public UnitVO vo;
    [HideInInspector]
    public int amount;

    public void Select()
    {
        if (selectedSprite != null)
        {
            mainButton.image.sprite = selectedSprite;
        }
    }

    public void Deselect()
    {
        if (normalSprite != null)
        {
            mainButton.image.sprite = normalSprite;
        }
    }

    public void AdjustAmount(int by)
    {
        // The amount can go down as well; the list removes the item once it reaches zero or below.
        amount += by;
        amountText.text = amount.ToString();
    }

	public void Awake()
	{
		Deselect();
	}
}
