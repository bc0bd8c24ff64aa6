/*
 * Shows a timed bundle offer on the HUD, looked up by this GameObject's name. Initialise wires the
 * button and sets an offer window counted from walkthrough completion; Show reveals the button
 * only inside that window, and Update refreshes the countdown until expiry.
 */
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

public class BundleDisplay: CachedMB {

	public Button	button;
	public Text		timeLeft;
	public Text		bannerText;
	
	private int	_startTime;
	private int	_expireTime;
		
	public void Initialise (){
	
		Hide();
		
		CurrencyItemVO vo = GameManager.GetCurrencyData( name );
		
		if( vo == null) return ; 
		
		bannerText.text = L.S( "bundleHudTxt_" + name );
		
		UIManager.SetOnClick("BundleButton_" + name, button, ( Button btn ) => {
			OnButtonClick( vo  );
		});
		
		// Example: completion 1000, availableFrom 60 and availableDuration 300 give a window of
		// 1060 to 1360.
		_startTime = GameManager.PlayerData.walkthroughCompletionTime + vo.availableFrom;
		_expireTime = _startTime + vo.availableDuration;
	}
	
	public void Show(){
		
		int time = GameManager.GetTime();
		
		if( time < _startTime || time > _expireTime )
		{
			Hide();
			return;
		}
		
		gameObject.SetActive(true);
		// Called directly so the countdown text is filled at once.
		Update();
	}
	
	public void Hide(){
		gameObject.SetActive(false);
	}
	
	//------------------------------------------------
	// LISTENERS
	//------------------------------------------------
	private void OnButtonClick( CurrencyItemVO vo  ){
		
		GameManager.UI.ShowBundleDialog( vo );
	}
	
	//------------------------------------------------
	// UPDATE
	//------------------------------------------------
	
	private void Update(){
		int time = GameManager.GetTime();
	
		// At exactly the expiry time, Show still activates the button, but this branch hides it
		// and raises the expiry event.
		if( time < _expireTime )
		{
			timeLeft.text = GameUtil.GetTimeLeftText( _expireTime - time, true );
		}
		else
		{
			Hide();
			EventManager.OnScenarioEvent( EventManager.BUNDLE_EXPIRED, null );
		}
	}
}
