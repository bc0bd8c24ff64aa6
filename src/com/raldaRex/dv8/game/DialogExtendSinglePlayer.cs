/*
 * Offers to extend single-player time for cash. Open stores two callbacks. The close button runs
 * the close callback, then closes. The buy button sends the extend request and runs the extend
 * callback once the response reports success. The cost text is filled in when setup data arrives.
 */
namespace com.raldaRex.dv8.game
{
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using UnityEngine;
using UnityEngine.UI;

public class DialogExtendSinglePlayer : DialogBaseUI {
	
	[Header("References")]
	public Button closeButton;
	public Button buyButton;
	public Text cashText;

    private ReturnVoid _extendTimeCallback;
    private ReturnVoid _closeCallback;

	// Use this for initialization
	void Awake () {
		gameObject.SetActive(false);
        UIManager.SetOnClick(closeButton, (clsbtn) => OnClose());
        UIManager.SetOnClick(buyButton, (buybtn) => OnExtendTime());
		SetCloseDetector();
		EventManager.event_ScenarioEvent += OnSetupData;
	}
	
	void OnSetupData(string id, object DataList = null)
	{
		if (id == EventManager.SETUP_DATA) 
		{
			cashText.text = GameManager.SetupData.singlePlayerExtendCost.ToString();
		}
	}
	
	void OnExtendTime()
	{
		// The hook and the close happen only when the request was sent. Closing here does not run
		// the close callback.
		if (ActionManager.DoRequestExtendSingleplayerTime()) 
		{
			ActionManager.AddResponseHook("extendsingleplayertime", delegate(bool success, VOBase vo) {
				if (success) if (_extendTimeCallback != null) _extendTimeCallback();
			});
			Close ();
		}
	}

    void OnClose()
    {
        if (_closeCallback != null)
        {
            _closeCallback();
        }
        Close();
    }

    public void Open(ReturnVoid onExtendTime, ReturnVoid onClose)
    {
        _extendTimeCallback = onExtendTime;
        _closeCallback = onClose;
        Open();
    }
}
}
