/*
 * Stores one path string per kind of game asset, as serialized public fields set on the component;
 * Awake does nothing.
 */
using UnityEngine;
using com.raldaRex.dv8.util;

/// <summary>
/// Path controller.
/// Holds all the paths
/// </summary>
public class PathController : CachedMB
{	
	public string fortification;
	public string contributor;
	public string scenery;
	public string factory;		
	public string explosive;		
	public string teleporter;	
	public string gameLogic;
	public string wallsets;
	public string turret;
	public string floor;
	public string avatar;
	public string effects;
	public string trap;
	public string silo;
	public string text;
	public string unit;

	public void Awake()
	{
	}
}
