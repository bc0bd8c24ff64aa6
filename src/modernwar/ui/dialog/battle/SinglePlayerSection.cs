/*
 * Campaign section whose zones are paged with next and previous buttons that move _zoneIndex
 * through zoneHolders. Any zone change disables both buttons and unpauses _zoneEnabler. After
 * zoneTimeout, OnZoneEnable pauses that timer again and re-enables the buttons according to the
 * index. Activation sets the title, creates the timer and calls OnZoneEnable right away;
 * deactivation removes the timer. When the newly shown zone has an available map, its first map is
 * activated.
 */
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using UnityEngine.UI;
using com.raldaRex.dv8.game;

namespace modernwar.ui.dialog.battle
{
	public class SinglePlayerSection : BattleMenuSection
	{
		[Header("Walkthrough")]
		public GameObject				walkthroughBase;

		[Header("Missions")]
		public SinglePlayerRewards		missionDisplay;
		public BattleMissionMarker		prefabMarker;

		[Header("Zones")]
		public BattleZoneHolder[]		zoneHolders;

		public ZoneIdController			zoneController;
		public Button					zoneNext;
		public Button					zonePrev;
		public Text						zoneTitle;

		[Header("Settings")]
		public float					zoneTimeout = 1;


		/// <summary>
		/// Created on each activation and removed on deactivation. The zone buttons rely on it
		/// existing while the section is shown.
		/// </summary>
		private Timer					_zoneEnabler;
		/// <summary>
		/// Kept across activations, so reopening the section returns to the zone last viewed.
		/// </summary>
		private int						_zoneIndex;

		#region - Variables and Getters/Setters ...
		#endregion





		#region - Initialisation & Destruction ...

		public override void Initialise (DialogBattleMenu parent)
		{
			base.Initialise(parent);

			UIManager.SetOnClick(zoneNext, nxt => OnNextZone());
			UIManager.SetOnClick(zonePrev, prv => OnPreviousZone());
		}

		#endregion





		#region - Inherited Callbacks ...

		protected override void OnActivated()
		{
			SetDialogTitle("uiBattleSingleplayer");

			_zoneEnabler = new Timer(zoneTimeout, 0, OnZoneEnable);
			OnZoneEnable();
		}

		protected override void OnDeactivated()
		{
			_zoneEnabler.Remove();
		}

		#endregion





		#region - Message Handler ...

		void OnNextZone ()
		{
			// The index moves before the lookup. OnZoneEnable leaves each button enabled only
			// while its step stays inside zoneHolders.
			BattleZoneHolder zone = zoneHolders[++_zoneIndex];
			SetZone(true);
			if (zone.HasAvailableMap())
				zoneHolders[_zoneIndex].SetFirstActive();
		}

		void OnPreviousZone ()
		{
			BattleZoneHolder zone = zoneHolders[--_zoneIndex];
			SetZone(true);
			if (zone.HasAvailableMap())
				zoneHolders[_zoneIndex].SetFirstActive();
		}

		void OnZoneEnable ()
		{
			_zoneEnabler.Pause();

			// For example, with 3 holders: at index 0, next is enabled and previous is disabled;
			// at index 2, next is disabled.
			zoneNext.interactable = _zoneIndex < zoneHolders.Length - 1;
			zonePrev.interactable = _zoneIndex > 0;
		}

		void OnStartMission (CampaignMapVO vo)
		{
		}
		#endregion





		#region - Utility ...

		/// <summary>
		/// Disabling both buttons until the timer fires limits zone changes to one per zoneTimeout.
		/// </summary>
		void SetZone (bool disableButtons)
		{
			if (disableButtons == true)
			{
				zoneNext.interactable = false;
				zonePrev.interactable = false;

				_zoneEnabler.Unpause();
			}
		}
		
		#endregion
	}
}
