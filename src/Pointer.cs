/*
 * Places a pointer over a UI element, on a grid object, or at a world point; the last two go
 * through MapObjectUI's Initialise and base Update. In UI mode Update destroys the pointer once
 * its target is no longer visible and repositions it whenever the target moves.
 */
using UnityEngine;
using com.raldaRex.dv8.util;

public class Pointer : MapObjectUI 
{
	private RectTransform	_uiElement;
	private Vector2			_offset;
	private float			_screenScale;
	private Vector3			_lastPos;

	private bool 			_initialised;

	public void PointAtUI (RectTransform uiElement, Vector2 offset, float screenScale)
	{
		_uiElement 				= uiElement;
		_offset 				= offset;
		_screenScale			= screenScale;
		_initialised			= true;

		PositionInUI();
	}

	public void PointAtObject (GridObject obj, float yValue = 0)
	{
		yWorldOffset			= yValue;

		Initialise(obj);
	}

	public void PointAtWorld (Vector3 position)
	{
		Initialise();
		SetWorldPosition(position);
	}

	private void PositionInUI ()
	{
		Vector3 pos 			= _uiElement.position;
		_lastPos 				= _uiElement.position;
		Vector2 offset 			= _uiElement.rect.center + _offset;

		// The rect centre plus offset is scaled by screenScale before being added to the element's
		// x and y.
		offset 					*= _screenScale;

		pos.x 					+= offset.x;
		pos.y 					+= offset.y;

		_transform.position = pos;
	}

	protected override void Update ()
	{
		if(!_initialised && !Initialised)
			return;

		if(_initialised)
		{
			if(!UtilityUI.IsVisible(_uiElement))
			{
				Destroy(gameObject);
				return;
			}
			
			if(!_lastPos.Equals(_uiElement.position))
				PositionInUI();
		}

		base.Update ();
	}
}
