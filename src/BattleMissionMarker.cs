/*
 * Marks one battle mission on the map using locked, unlocked and disabled images, an optional
 * bubble, and a name shown as selected or unselected text. Awake sets the deselected look, and
 * SetSelected, Lock, Unlock and Disable switch the images. Clicks reach the handler only while the
 * unlocked image is active.
 */
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;
using UnityEngine.UI;
using com.raldaRex.dv8.game;

public class BattleMissionMarker : MonoBehaviour {

	public Image halo;
	public Image mapLocked;
	public Image mapUnlocked;
    public Image bubbleImage;
	public Text baseNameSelected;
    public Text baseNameUnselected;
    public Image mapDisabled;

	public void SetOnClick(ReturnVoid onClick, string token = null)
	{
		// Without a Button on this object no click handler is set.
		Button button = GetComponent<Button>();

		if (button != null)
		{
			UIManager.SetOnClick(token, button, (Button btn) => 
			{
                // We only consider clicks if highlighted, otherwise the map doesnt track the user properly
				if(mapUnlocked.gameObject.activeSelf)
                {
                    onClick();
                }
			});
		}
	}

	public void SetSelected(bool isSelected)
	{
        if (bubbleImage != null)
        {
            bubbleImage.gameObject.SetActive(isSelected);
        }
        
		// Selecting or deselecting both leave the marker unlocked.
		mapLocked.gameObject.SetActive(false);
		mapUnlocked.gameObject.SetActive(true);

        //Show the name - and colour it
		baseNameSelected.gameObject.SetActive(isSelected);
		baseNameUnselected.gameObject.SetActive(!isSelected);

	}

    public void Disable()
	{
        mapDisabled.gameObject.SetActive(true);
		mapLocked.gameObject.SetActive(false);
		mapUnlocked.gameObject.SetActive(false);
        // Like the other methods, this one checks bubbleImage for null.
        if (bubbleImage != null)
        {
            bubbleImage.gameObject.SetActive(false);
        }
        // The selected name text is left as it was.
        baseNameUnselected.gameObject.SetActive(false);


	}

	public void Unlock()
	{
		mapLocked.gameObject.SetActive(false);
		mapUnlocked.gameObject.SetActive(true);
	}

	public void Lock()
	{
		mapLocked.gameObject.SetActive(true);
		mapUnlocked.gameObject.SetActive(false);
	}

	public void SetName(string name)
	{
        // Both texts hold the same name, so switching selection keeps the label.
        baseNameUnselected.text = name;
        baseNameSelected.text = name;
	}

	public void Awake()
	{
        // De-selected
        if (bubbleImage != null)
        {
            bubbleImage.gameObject.SetActive(false);
        }
        baseNameSelected.gameObject.SetActive(false);
        baseNameUnselected.gameObject.SetActive(true);
        mapDisabled.gameObject.SetActive(false);

	}
}
