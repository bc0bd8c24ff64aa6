using UnityEngine;

using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;

public class StartGUI : CachedMB
{
	public StartGUI () { }
	
	/// <summary>
	/// Returns silently if the UI manager is not ready yet, so no loading screen is shown.
	/// </summary>
	public void Awake() 
	{
		if( GameManager.UI == null ) return;
		GameManager.UI.ShowLoadingScreen( true );
		GameManager.UI.SetLoadingText(string.Empty, 10f );
	}
	
	public void ShowQuit() 
	{
		// Quits after one second through a single-run timer.
		Timer startTimer = new Timer( 1f, 1, Application.Quit, TimerType.FIXED );	
	}
	
	public void Resize() 
	{
		//Actions that need to be taken care of on Resizing the screen
		return;
	}
	
}
