/*
 * The battle menu dialog, which shows a main list of entries where each entry opens its own
 * section panel. Awake initialises every configured entry's section with this dialog as its
 * parent, localises the entry text and routes its click to that section. The back button and every
 * Open return to the main list by selecting a null section. _currentSection tracks the one active
 * section.
 */
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;
using UnityEngine;
using UnityEngine.UI;

namespace modernwar.ui.dialog.battle
{
	public class DialogBattleMenu : DialogBaseUI
	{
		[System.Serializable] public class BattleMenuButton
		{
			public string				name;
			public BattleMenuSection	sectionContainer;
			public Button				button;
			public Text					titleText;
			public Text					descText;
		}


		#region - Variables and Getters/Setters ...

		[Header("Settings")]
		public bool					useThisDialog;

		[Header("Dialog")]
		public Button				closeButton;
		public Button				backButton;
		public Text					titleText;

		[Header("Sections")]
		public GameObject			mainContent;
		public BattleMenuButton[]	items;

		private BattleMenuSection	_currentSection;

		#endregion





		#region - Initialisation & Destruction ...

		private void Awake ()
		{
			gameObject.SetActive(false);

			int total = items.Length;
			while (total-- > 0)
			{
				// Each entry builds its localisation keys from its name. For example, the name
				// "Pvp" gives "uiBattleMenu_Pvp" and "uiBattleMenuDesc_Pvp".
				SetUpButton(items[total]);
			}


			// Close buttons
			UIManager.SetOnClick("closeBattleButton", closeButton, cls => Close());
			UIManager.SetOnClick("backBattleButton", backButton, bck => OnSectionSelected(null));


			// Allow clicking off the dialog
			SetCloseDetector();
		}

		private void SetUpButton (BattleMenuButton item)
		{
			item.sectionContainer.Initialise(this);

			Langify(item.titleText, string.Format("uiBattleMenu_{0}", item.name));
			Langify(item.descText,  string.Format("uiBattleMenuDesc_{0}", item.name));

			UIManager.SetOnClick(item.button, btn => OnSectionSelected(item.sectionContainer));
		}
		
		#endregion





		#region - Open/Close ...

		public override void Open()
		{
			OnSectionSelected(null);
			base.Open();
		}
		
		#endregion





		#region - Button Callbacks ...

		/// <summary>
		/// Deactivates the current section first, so its OnDeactivated teardown runs before another
		/// section activates. Passing null shows the main list and resets the title; sections set
		/// their own title in OnActivated.
		/// </summary>
		void OnSectionSelected (BattleMenuSection section)
		{
			if (_currentSection != null)
			{
				_currentSection.SetActive(false);
				_currentSection = null;
			}

			if (section == null)
			{
				Langify(titleText, "uiBattleMenuTitle");
			}
			else
			{
				_currentSection = section;
				_currentSection.SetActive(true);
			}

			// The main content and the back button are mutually exclusive: the back button shows
			// only inside a section.
			mainContent.SetActive(section == null);
			backButton.gameObject.SetActive(section != null);
		}
		
		#endregion
	}
}
