/*
 * Draws a label that opens a one-column selection list while the mouse is held on it, and reports
 * when the press ends. The caller owns the open flag and the chosen index, which are passed by ref
 * and updated in place.
 */
using UnityEngine;
 
public class Popup
{
	private static int popupListHash = "PopupList".GetHashCode ();
 
	public static bool List (Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle listStyle)
	{
	    return List (position, ref showList, ref listEntry, buttonContent, listContent, "button", "box", listStyle);
	}
	
	public static bool List (Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle buttonStyle, GUIStyle boxStyle, GUIStyle listStyle)
	{
    	// A control ID hashed from a fixed string lets this control claim mouse events through
    	// hotControl.
    	int controlID = GUIUtility.GetControlID (popupListHash, FocusType.Passive);
    	bool done = false;
 
    	switch (Event.current.GetTypeForControl (controlID))
    	{
       		case EventType.mouseDown:
           		if (position.Contains (Event.current.mousePosition))
          		{
               	// Taking hotControl sends the later mouse-up to this control even if the pointer
               	// has left its rectangle.
               	GUIUtility.hotControl = controlID;
               	showList = true;
            	}
        	break;
        	
        	case EventType.mouseUp:
        	if (showList)
        	{
            	done = true;
	    	}
        	break;
    	}
 
    	// make the button
    	GUI.Label (position, buttonContent, buttonStyle);
    	
    	if (showList)
    	{
        	// The list overlays the label, one row per entry, with each row as tall as the first
        	// entry, so listContent must not be empty.
        	Rect listRect = new Rect (position.x, position.y, position.width, listStyle.CalcHeight (listContent[0], 1.0f) * listContent.Length);
        	
		    GUI.Box (listRect, "", boxStyle);
		    listEntry = GUI.SelectionGrid (listRect, listEntry, listContent, 1, listStyle);
	  	}
	    
    	if (done)
	    {
	    	// Cleared only after the grid is drawn for this event; the return value is true only
	    	// on that mouse-up.
	    	showList = false;
	    }

	    return done;
	}
}
