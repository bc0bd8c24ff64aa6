/*
 * Lists PvP attack targets and refreshes the list from the server while the section is active.
 * Activation sets the title, resets the grid, shows the best-match cost and creates a timer that
 * requests targets every updateInterval seconds. It also requests at once if the last list is
 * older than that interval. Lists arrive as ATTACK_LIST_UPDATED scenario events, which rebuild the
 * rows sorted by a comparer. The Initialise subscription is never removed, so lists that arrive
 * while the section is hidden still rebuild the rows.
 */
using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using UnityEngine.UI;

namespace modernwar.ui.dialog.battle
{
	public class PvpBattleSection : BattleMenuSection
	{
		[Header("Player List")]
		public PvpListItem			prefabPlayer;
		public LayoutGroup			itemGrid;

		[Header("Best Match")]
		public Button				bestMatchButton;
		public Text					bestMatchText;
		public Text					bestMatchCost;

		[Header("Settings")]
		public float				updateInterval = 10;


		private List<PvpListItem>	_targets;
		private Timer				_updateTimer;
		/// <summary>
		/// Time of the last received list. It starts at 0, so the first activation requests
		/// immediately once GetTime exceeds updateInterval.
		/// </summary>
		private float				_lastUpdateTime;

		#region - Variables and Getters/Setters ...
		#endregion





		#region - Initialisation & Destruction ...

		public override void Initialise (DialogBattleMenu parent)
		{
			base.Initialise(parent);

			_targets = new List<PvpListItem>();

			UIManager.SetOnClick("bestMatchButton", bestMatchButton, OnBestMatch);
			EventManager.event_ScenarioEvent += OnScenarioEvent;
		}

		protected override void OnActivated()
		{
			SetDialogTitle("uiBattleRealTimeTargets");
			ResetGridLayout(itemGrid, 0f);
			SetAmountText(bestMatchCost, GameManager.GetBattleCost().amount);

			_updateTimer = new Timer(updateInterval, 0, OnUpdate);
			// For example, with the last list at 100 and an interval of 10, activating at 105
			// sends no request, while activating at 111 sends one.
			if (_lastUpdateTime + updateInterval < GameManager.GetTime())
				OnUpdate();
		}

		protected override void OnDeactivated()
		{
			// Removes the timer created in OnActivated. The SetActive guard keeps activation and
			// deactivation strictly alternating.
			_updateTimer.Remove();
		}

		#endregion





		#region - Utility ...

		/// <summary>
		/// Copies the targets into a List so that they can be sorted, then creates one grid row per
		/// player in sorted order.
		/// </summary>
		void PopulateList (AttackListVO vo)
		{
			// Sort vo
			// (thanks stupid sf for not having sorting)
			List<AttackListPlayerInfoVO> list = new List<AttackListPlayerInfoVO>();
			foreach (var item in vo.targets)
				list.Add(item);

			list.Sort(SortFunction);

			// Add items
			foreach (var player in list)
			{
				PvpListItem item = GetGridComponent<PvpListItem>(prefabPlayer, itemGrid);
				item.SetData(player);
				_targets.Add(item);
			}
		}

		/// <summary>
		/// Destroys the row objects from last to first, then empties the tracking list.
		/// </summary>
		void ClearList ()
		{
			int total = _targets.Count;
			while (total-- > 0)
			{
				Destroy(_targets[total].gameObject);
			}

			_targets.Clear();
		}

		/// <summary>
		/// Online players come first, then higher scores. For example, online with 50 against
		/// offline with 900 returns -1, so the online player is first. Two online players with 300
		/// and 500 return 1, so the one with 500 is first.
		/// </summary>
		int SortFunction (AttackListPlayerInfoVO a, AttackListPlayerInfoVO b)
		{
			if (a.isOnline == true && b.isOnline == false) return -1;
			if (a.isOnline == false && b.isOnline == true) return 1;

			if (a.totalScorePoints == b.totalScorePoints) return 0;
			else return (a.totalScorePoints < b.totalScorePoints) ? 1 : -1;
		}
		#endregion Utility





		#region - Button Callbacks ...

		/// <summary>
		/// If the shield check returns true, the menu closes; BestMatchCallback reruns this method
		/// with a null button. Otherwise a best-match request is sent.
		/// </summary>
		void OnBestMatch (Button button)
		{
			if (GameManager.ShouldDisableShield(BestMatchCallback))
			{
				Close();
			}
			else
			{
				GameManager.Server.DoRequestGetBestMatch();
				GameManager.Schema.SetNextMatchId(1);
			}
		}

		void BestMatchCallback (bool success, VOBase vo)
		{
			OnBestMatch(null);
		}
		#endregion Button Callbacks





		#region - Inherited Callbacks ...

		void OnUpdate ()
		{
			ActionManager.DoRequestGetAttackTargets();
		}
		#endregion Inherited Callbacks





		#region - Events ...

		void OnScenarioEvent (string id, object data = null)
		{
			if (id == EventManager.ATTACK_LIST_UPDATED)
			{
				// The time is recorded so that a reactivation soon after can skip the immediate
				// request.
				_lastUpdateTime = GameManager.GetTime();

				ClearList();
				PopulateList(data as AttackListVO);
			}
		}
		#endregion Events
	}
}
