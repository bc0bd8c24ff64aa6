/*
 * Chooses a smaller fullscreen resolution on dense screens. The aspect ratio selects one of three
 * inspector lists, which is sorted largest first, and the first entry that fits strictly inside
 * the screen is applied.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ResolutionConfig
{
	[SerializeField][Header("Settings")] bool enableDownScaling;
	[SerializeField]float dpiThreshold;

	[SerializeField][Header("4 x 3")] List<Vector2> _4x3Resolutions;

	[SerializeField][Header("16 x 9")] List<Vector2> _16x9Resolutions;

	[SerializeField][Header("16 x 10")] List<Vector2> _16x10Resolutions;

	private const float _4x3 = 1.3333334f;
	private const float _16x9 = 1.7777778f;
	private const float _16x10 = 1.6f;

	public void SetResolution(Camera camera)
	{
		SetResolution(camera.aspect);
	}

	public void SetResolution(float aspectRatio)
	{
		// Exits unless downscaling is on and Screen.dpi is at least dpiThreshold.
		if(!enableDownScaling || Screen.dpi < dpiThreshold)
			return;

		List<Vector2> list;

		// Only an exact match to one of the constants picks a list; any other ratio returns
		// without changes.
		if(aspectRatio == _4x3)
			list = _4x3Resolutions;
		else if(aspectRatio == _16x9)
			list = _16x9Resolutions;
		else if(aspectRatio == _16x10)
			list = _16x10Resolutions;
		else
			return;

		list.Sort(SortResolutionList);

		int width = Screen.width;
		int height = Screen.height;

		foreach(var res in list)
		{
			if(IsValidResolution(res, width, height))
			{
				// Entries are stored short side first; e.g. a 2560x1600 screen accepts (1200,1920)
				// because 1200<1600 and 1920<2560, and since the screen is landscape it is applied
				// as 1920x1200.
				Screen.SetResolution(width > height ? (int)res.y : (int)res.x, width > height ? (int)res.x : (int)res.y, true);
				break;
			}
		}
	}

	private int SortResolutionList(Vector2 a, Vector2 b)
	{
		if(a.x < b.x)
			return 1;
		else if(b.x < a.x)
			return -1;
		else if(a.y < b.y)
			return 1;
		
		return -1;
	}

	private bool IsValidResolution(Vector2 res, int width, int height)
	{
		int width2;
		int height2;

		// Compares against the screen in portrait form.
		if(width <= height)
		{
			width2 = width;
			height2 = height;
		}
		else
		{
			width2 = height;
			height2 = width;
		}

		return res.x < width2 && res.y < height2;
	}
}
