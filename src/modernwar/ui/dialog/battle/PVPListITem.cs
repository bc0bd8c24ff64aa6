/*
 * One row in the PvP target list. SetData fills in the upper-cased name, the score, the online or
 * offline icon and the alliance image, then wires the attack button and stores the player.
 * OnAttack first asks GameManager.ShouldDisableShield. If that returns true, it closes the battle
 * dialog and stops; the callback it passes calls OnAttack again. Otherwise it records a tracking
 * event, joins the target player's map and closes the battle dialog.
 */
using UnityEngine;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;
using UnityEngine.UI;

namespace modernwar.ui.dialog.battle
{
	public class PvpListItem : CachedMB
	{
		#region - Class Variables and Getters/Setters ...

		[Header("References")]
		public Sprite				connectedSprite;
		public Sprite				disconnectedSprite;
		public Button				attackButton;
		public Image				connectionImage;
		public Text					nameText;
		public Text					infamyText;
		public Image				allianceImage;

		// vars
		[HideInInspector]
		public AttackListPlayerInfoVO	player;

		#endregion



		#region - Button Callbacks ...
		void OnAttack (Button button)
		{
			if (GameManager.ShouldDisableShield((success, vo) => OnAttack(button)))
			{
				if (InterfaceController.Battle.IsOpen())
					InterfaceController.Battle.Close();
				return;
			}

			GameManager.TrackAdjustName("named_attack");
			ActionManager.StartJoinOtherMap(player.playerId, player.playerMapId, false, false);
			
			InterfaceController.Battle.Close();
		}
		#endregion Button Callbacks





		#region - Utility ...

		public void SetData (AttackListPlayerInfoVO vo)
		{
			nameText.text = vo.avatarName.ToUpper();
			infamyText.text = vo.totalScorePoints.ToString();

			if (vo.isOnline == true) connectionImage.sprite = connectedSprite;
			else connectionImage.sprite = disconnectedSprite;

			Sprite alliance = InterfaceController.GetSmallAllianceImage(vo.allianceId);
			// The current sprite is kept if the row has no alliance image or no image is found for
			// the allianceId.
			if (allianceImage != null && alliance != null)
			{
				allianceImage.sprite = alliance;
			}

			UIManager.SetOnClick(attackButton, OnAttack);

			player = vo;
		}

		#endregion
	}
}
