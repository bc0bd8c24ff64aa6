/*
 * Plays the battle summary's awarded medals one after another. Awake caches each medal's star type
 * from setup data and fixes the order as avatar, HQ, then damage. ShowMedals relinks the awarded
 * medals through nextMedal on every call and shows only the first one. HideMedals deactivates all
 * three.
 */
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.game;


public class BattleSummaryEvents : AnimationEventHandler
{
	[Header("Dialog")]
	public DialogBattleSummary dialog;
	
	[Header("Medals")]
	public BattleMedalEvents avatarMedal;
	public BattleMedalEvents hqMedal;
	public BattleMedalEvents damageMedal;
	
	private bool _noMedals; 
	private List<BattleMedalEvents> _orderedList;
	private Dictionary<BattleMedalEvents, int> _starLookup;
	
	#region core
	
	private void Awake()
	{
		// If any medal is unassigned, every medal method returns early, and the lookup and list
		// are never built.
		_noMedals = (avatarMedal == null || hqMedal == null || damageMedal == null);
		
		if (_noMedals) return;
		
		_starLookup = new Dictionary<BattleMedalEvents, int>();
		
		_starLookup[avatarMedal] = GameManager.SetupData.avatarKillStarType;
		_starLookup[hqMedal] = GameManager.SetupData.hqKillStarType;
		_starLookup[damageMedal] = GameManager.SetupData.damageKillStarType;
		
		_orderedList = new List<BattleMedalEvents> { avatarMedal, hqMedal, damageMedal };
	}
	
	#endregion core
	
	#region public methods
	public void HideMedals()
	{
		if (_noMedals) return;
		
		foreach (var medal in _orderedList)
		{
			medal.gameObject.SetActive(false);
		}
	}
	
	public void ShowMedals()
	{
		if (_noMedals || !dialog.ShouldShowMedals() || MapManager.GetStarsAwarded() == 0)
		{
			return;
		}

		BattleMedalEvents first = null;
		BattleMedalEvents last = null;
		
		foreach (var medal in _orderedList)
		{
			// Clearing the link first stops a medal that was not awarded this time from keeping a
			// successor set by an earlier call.
			medal.nextMedal = null;
			
			bool hasMedal = MapManager.GetStarAwarded(_starLookup[medal]);
			
			if (hasMedal)
			{
				if (last == null)
				{
					first = medal;
				}
				else
				{
					last.nextMedal = medal;
				}
				
				last = medal;
			}
		}
		
		first.Show();
	}
	
	#endregion public methods
}
