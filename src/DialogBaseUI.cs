/*
 * Base for dialogs that are shown by activating their game object. Open and Close add and remove
 * the dialog in a static set, so CloseAll can close every open dialog. Close also shows the camera
 * again if it was disabled.
 */
using System.Collections.Generic;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using UnityEngine;
using UnityEngine.UI;

public class DialogBaseUI : BaseUI
{
	[Header("Close Detection")]
	public Button closeDetector;

	/// <summary>
	/// Shared by all dialog types and created on the first Open.
	/// </summary>
	private static HashSet<DialogBaseUI> _openDialogs;
  
	public T Find<T> (string path) where T : Component
	{
		T component = gameObject.FindComponent<T>(path);

		if (component == null)
		{
			DBG.Error("DialogBaseUI::Find", "Cannot find the component for " + gameObject.name + "/" + path);
		}

		return component;
	}

	public static void CloseAll()
	{
		if (_openDialogs != null)
		{
			// A copy is iterated because each Close removes its dialog from the set during the
			// loop.
			List<DialogBaseUI> copy = new List<DialogBaseUI>();

			foreach (DialogBaseUI item in _openDialogs)
			{
				copy.Add(item);
			}

			foreach (DialogBaseUI item in copy)
			{
				item.Close();
			}
		}
	}

	protected void SetCloseDetector()
	{
		if (closeDetector != null)
		{
			UIManager.SetOnClick(closeDetector, (btn)=>
			{
				Close();
			});
		}
	}

	/// <summary>
	/// Returns null when path has no child. Otherwise it localizes the path's text and adds a new
	/// ButtonToggle on every call.
	/// </summary>
	protected ButtonToggle GetToggle (string path, string text, string onState, string offState)
	{
		Transform trans = transform.FindChild(path);

		if (trans == null)
		{
			return null;
		}

		Langify(path, text);
		Button on = trans.FindComponent<Button>(onState);
		Button off = trans.FindComponent<Button>(offState);
		
		var toggle = trans.gameObject.AddComponent<ButtonToggle>();
		toggle.onState = on;
		toggle.offState = off;
		return toggle;
	}

	#region Display

	/// <summary>
	/// Checks activeSelf only, so a dialog under an inactive parent still counts as open.
	/// </summary>
	public virtual bool IsOpen()
	{
		return gameObject.activeSelf;
	}

	public virtual void Open()
	{
		if (_openDialogs == null)
		{
			_openDialogs = new HashSet<DialogBaseUI>();
		}

		if (!_openDialogs.Contains(this))
		{
			_openDialogs.Add(this);
		}

		gameObject.SetActive(true);
	}

	public virtual void Close()
	{
		if (GameManager.isCameraDisabled())
		{
			GameManager.ShowCamera();
		}

		if (_openDialogs != null && _openDialogs.Contains(this))
		{
			_openDialogs.Remove(this);
		}

		gameObject.SetActive(false);
	}

	#endregion Display
}
