/*
 * A popup for one campaign mission. Initialise stores the parent battle menu, hides the popup and
 * wires its buttons. Open(vo) fills in the reward amounts, with hardware always 0, and the title
 * and description looked up by the mission fileName, then expands the markup tags and shows the
 * popup. Starting the mission loads the campaign map by that fileName and closes both this popup
 * and the parent menu.
 */
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using System;

namespace modernwar.ui.dialog.battle
{
	public class SinglePlayerRewards : DialogBaseUI
	{
		[Header("Buttons")]
		public Button				closeButton;
		public Button				startButton;

		[Header("Details")]
		public Text					missionTitle;
		public Text					missionDesc;

		[Header("Rewards")]
		public Text					xpText;
		public Text					cashText;
		public Text					coinsText;
		public Text					hardwareText;


		private DialogBattleMenu	_parent;
		private string				_fileName;

		public void Initialise (DialogBattleMenu parent)
		{
			_parent = parent;
			gameObject.SetActive(false);

			UIManager.SetOnClick("StartSingleplayerMission", startButton, strt => OnStartMission());

			if (closeButton != null)
			{
				UIManager.SetOnClick(closeButton, cls => Close());
			}

			SetCloseDetector();
		}

		public void Open (CampaignMapVO vo)
		{
			SetAmountText(xpText, vo.rewardXp);
			SetAmountText(cashText, vo.rewardCash);
			SetAmountText(coinsText, vo.rewardCoins);
			SetAmountText(hardwareText, 0);

			_fileName = vo.fileName;

			Langify(missionTitle, vo.fileName + "_title");

			// Regex.Unescape turns escape sequences in the localised bullet string into the
			// characters they stand for.
			string bp = Regex.Unescape(L.S("bulletPoint"));
			string desc = L.S(vo.fileName + "_desc");
			// Expands the markup tags. Writing bp for the bullet string,
			// "Goals[StartList]Win[*]Survive[EndList]" becomes "Goals", a blank line, a coloured
			// "bp Win", a new line, "bp Survive" and then the closing color tag.
			desc = desc.Replace("[br]", "\n");
			desc = desc.Replace("[bp]", bp);
			desc = desc.Replace("[*]", "\n" + bp + " ");
			desc = desc.Replace("[StartList]", "\n\n<color=#ffc963>" + bp + " ");
			desc = desc.Replace("[EndList]", "</color>");

			Langify(missionDesc, desc, true);

			Open();
		}

		private void OnStartMission ()
		{
			MapManager.LoadCampaignMap(_fileName);
			
			Close();
			_parent.Close();
		}
	}
}
