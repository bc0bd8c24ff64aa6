/*
 * Holds alliance settings set in the Unity Inspector. Name is looked up once from
 * GameManager.SetupData.alliances by matching id, and the result is cached in _name.
 */
using System;
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;

[Serializable]
public class AllianceInfo
{
	[Header("Settings")]
	public int id;
	public Color colour;	
	public Color allyColour;
	
	[Header("Icons")]
    public Sprite icon;
    public Sprite largeIcon;
	public Sprite smallImage;
    public Sprite largeImage;

	[Header("Territory Control")]
	public bool showInTerritoryControl;
	public Material territoryFlag;
	public Material territorySpawnpad;

	private string _name;
	public string Name 
	{ 
		get
		{
			if(_name == null)
			{
				foreach(AllianceVO alliance in GameManager.SetupData.alliances)
				{
					if(Convert.ToInt32(alliance.id) == id)
					{
						_name = alliance.name;
						break;
					}
				}

				// When no alliance matches, "-" is cached, so later reads return it without
				// scanning the alliances again.
				if (_name == null)
				{
					_name = "-";
				}
			}
			
			return _name;
		}
	}
}
