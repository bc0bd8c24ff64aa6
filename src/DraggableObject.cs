/*
 * Grid object that can be dragged to a new spot. When a move callback is set, a move inside the
 * game area runs that callback in place of the default move. Without a callback, both move hooks
 * defer to the base class.
 */
using UnityEngine;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;

public class DraggableObject : GridObject
{
	ReturnVoid moveCallback;
	
	public void SetMoveCallback(ReturnVoid callback) { moveCallback = callback; }
	
	protected override bool OnAutoRemoveColliders ()
	{
		return false;
	}
	
	/// <summary>
	/// Moves outside the game area are rejected with an error before any callback runs.
	/// </summary>
	public override bool OnCustomMoveBehavior ()
	{
		if(!MapManager.IsInGameArea(this)) 
		{
			DBG.Error("DraggableObject::OnCustomMoveBehavior", "DraggableObject is not located in game area");
			return false;
		}
		
		if(moveCallback!=null) 
		{
			moveCallback();
			return true;
		}
		else return base.OnCustomMoveBehavior();
	}
	
	public override float GetGhostY ()
	{
		return 0.1f;
	}
	
	public override bool UseCustomMoveBehavior ()
	{
		if(moveCallback!=null) return true;
		else return base.UseCustomMoveBehavior ();
	}
}
