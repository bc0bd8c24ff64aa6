/*
 * A base panel shown inside the battle menu dialog. Initialise hides it and stores the parent
 * dialog. SetActive changes visibility and calls the OnActivated or OnDeactivated hook only when
 * the state really changes, so subclasses can pair setup and teardown.
 */
using UnityEngine;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;
using UnityEngine.UI;
using com.raldaRex.dv8.vo;

namespace modernwar.ui.dialog.battle
{
	public class BattleMenuSection : BaseUI
	{

		#region - Variables and Getters/Setters ...

		private DialogBattleMenu	_dialog;
		/// <summary>
		/// Starts false, which matches the hidden state set in Initialise. Because of that, a first
		/// SetActive(false) does nothing and OnDeactivated never runs before an OnActivated.
		/// </summary>
		private bool				_isActive;

		#endregion





		#region - Initialisation & Destruction ...

		public virtual void Initialise (DialogBattleMenu parent)
		{
			gameObject.SetActive(false);

			_dialog = parent;
		}
		
		protected void Close ()
		{
			_dialog.Close();
		}

		protected void SetDialogTitle (string langName)
		{
			Langify(_dialog.titleText, langName);
		}

		public void SetActive (bool active)
		{
			if (_isActive == active)
				return;

			_isActive = active;
			gameObject.SetActive(active);

			if (active) OnActivated();
			else OnDeactivated();
		}

		protected virtual void OnActivated()
		{
		}

		protected virtual void OnDeactivated()
		{
		}

		#endregion
	}
}
