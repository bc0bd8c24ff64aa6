/*
 * Sets the shared EventSystem drag threshold to pixelDrag times the canvas scale factor, truncated
 * and never below minPixelDrag; e.g. 10 at scale 1.5 gives 15. Call UpdateDrag again when the
 * scale changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Canvas))]
public class ScrollDragScaler : MonoBehaviour
{
	public int pixelDrag;
	public int minPixelDrag;

	private Canvas 			_canvas;
	private EventSystem 	_eventSystem;
	
	void Start () 
	{
		_canvas 				= GetComponent<Canvas>();
		_eventSystem 			= EventSystem.current;
		
		UpdateDrag();
	}

	public void UpdateDrag ()
	{
		int scaled 					= (int)(pixelDrag * _canvas.scaleFactor);
		_eventSystem.pixelDragThreshold = Mathf.Max(minPixelDrag, scaled);
	}
}
