/*
 * Animates the UVs of the mesh on its MeshFilter, starting from a copy of the original UVs taken
 * in Start. Bobbing sets each UV to its original value plus a sine offset. Scrolling adds a
 * per-frame drift to the current UVs. Bobbing runs first, so when both are on it overwrites the
 * drift that scrolling built up, and only one frame of scroll shows.
 */
using UnityEngine;

public class UVScroller : CachedMB 
{
	public bool scrolling = false;

	public float xScrollSpeed = 0.1f;
	public float yScrollSpeed = 0.0f;

	public bool useBobbing = false;
	public float xSineBobbing = 0.5f;
	public float ySineBobbing = 0.0f;

	public float bobbingSpeed = 1.0f;

	private  Mesh mesh;
	private  Vector2[] originalUVs;

	private float xSineOffset = 0.0f;
	private float ySineOffset = 0.0f;

	void Start()
	{
		mesh = ((MeshFilter)GetComponent("MeshFilter")).mesh;
		originalUVs = mesh.uv;
	}

	void Update() 
	{
		if(useBobbing)
		{
			ShiftUVs();
		}
		
		if(scrolling)
		{
			ScrollUVs();
		}
	}

	private void ShiftUVs()
	{
		Vector2[] uvs = mesh.uv;

		// With a zero amplitude the offset is not recomputed and keeps its last value, which is
		// zero unless the amplitude changed at runtime.
		if(xSineBobbing != 0)
		{
			xSineOffset = Mathf.Sin(Time.timeSinceLevelLoad * bobbingSpeed) * xSineBobbing;
		}

		if(ySineBobbing != 0)
		{
			ySineOffset = Mathf.Sin(Time.timeSinceLevelLoad * bobbingSpeed) * ySineBobbing;
		}

		for (int i = 0; i < uvs.Length; i ++) 
		{
			uvs[i].x = originalUVs[i].x + xSineOffset;
			uvs[i].y = originalUVs[i].y + ySineOffset;
		}

		mesh.uv = uvs;
		
	}
	
	private void ScrollUVs()
	{
		Vector2[] uvs = mesh.uv;

		for (int i = 0; i < uvs.Length; i ++) 
		{
			uvs[i].x += xScrollSpeed * Time.deltaTime;
			uvs[i].y += yScrollSpeed * Time.deltaTime;
		}
		
		mesh.uv = uvs;
	}

	private void StartScroll()
	{
		scrolling = true;
	}

	private void StopScroll()
	{
		scrolling = false;
	}

	private void ToggleScroll()
	{
		if(scrolling)
		{
			scrolling = false;
		}
		else
		{
			scrolling = true;
		}
	}
}
