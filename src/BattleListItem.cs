/*
 * Shows one attackable player in the battle list: the name in upper case, score points, an online
 * or offline sprite and an alliance icon. Its attack button joins that player's map and closes the
 * battle panel.
 */
using UnityEngine;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using UnityEngine.UI;

public class BattleListItem : CachedMB
{
	[Header("References")]
	public Sprite connectedSprite;
	public Sprite disconnectedSprite;
	public Button attackButton;
	public Image connectionImage;
	public Text nameText;
	public Text infamyText;
	public Image allianceImage;

	[HideInInspector] public AttackListPlayerInfoVO player;

	private void OnAttack(Button button)
	{
		// If ShouldDisableShield returns true, this attempt stops after closing the battle panel,
		// and its callback calls OnAttack again to retry.
		bool willDisable = GameManager.ShouldDisableShield((bool success, VOBase vo) =>
		{
			OnAttack(button);
		});

		if (willDisable)
		{
			if (InterfaceController.Battle.IsOpen())
			{
				InterfaceController.Battle.Close();
			}
			return;
		}

        GameManager.TrackAdjustName("named_attack");
		
		ActionManager.StartJoinOtherMap(player.playerId, player.playerMapId, false, false);
		InterfaceController.Battle.Close();
	}

	public void SetData(AttackListPlayerInfoVO vo)
	{
		nameText.text = vo.avatarName.ToUpper();
        infamyText.text = vo.totalScorePoints.ToString();

		// Sprite
		if (vo.isOnline)
		{
			connectionImage.sprite = connectedSprite;
		}
		else
		{
			connectionImage.sprite = disconnectedSprite;
		}

        // Set the Alliance Icon
        Sprite allianceSprite = InterfaceController.GetSmallAllianceImage(vo.allianceId);
        // The alliance icon is left unchanged when no image is assigned or no sprite is found.
        if (allianceImage != null && allianceSprite != null)
        {
            allianceImage.sprite = allianceSprite;
        }

		// Attack
		UIManager.SetOnClick(attackButton, OnAttack);
		// Stored for OnAttack, which reads the player and map ids from it.
		player = vo;
	}

    public new void Awake()
	{
	}
}
