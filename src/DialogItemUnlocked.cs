/*
 * Unlock dialog holding title, close button and main image references. Awake hides its object, and
 * the Open overload taking a vo has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.vo;

public class DialogItemUnlocked : DialogBaseUI
{
    [Header("Generic")]
    public Text titleText;
    public Button closeButton;

    [Header("Images")]
    public Image mainImage;

#region " Unity Code "
    
    private void Awake()
    {
        gameObject.SetActive(false);
    }

    #endregion

    public void Open(PurchasableGridObjectVO vo)
    {
    }
}
