/*
 * Colours a unit's alliance image from the schema's alliance info, and gives the owner image the
 * same colour. SetOwner stores the unit and marks the local-player and local-alliance checks for
 * refresh. The next UpdateSelf redoes those checks once, so SetOwner must run before UpdateSelf.
 */
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;

public class UnitIndicator : MonoBehaviour
{
    public Image allianceIndicator, ownerIndicator;

    [HideInInspector]
    public GridObject owner;

    private bool _setState = false;
    private bool _isLocalPlayer = false;
    private bool _isLocalAlliance = false;

    public void SetOwner(GridObject obj)
    {
        owner = obj;
        _setState = true;
    }

    public void UpdateSelf()
    {
        if (allianceIndicator != null)
        {
            int allianceId = owner.GetAllianceId();
            AllianceInfo allianceInfo = GameManager.Schema.GetAllianceInfo(allianceId);

			if (_setState)
			{
				_setState = false;
	            _isLocalPlayer = PlayerManager.IsLocalPlayer(owner.GetPlayerId());
	            _isLocalAlliance = PlayerManager.IsInLocalAlliance(owner.GetPlayerId());
			}

            // The local player's units and any unit outside the local alliance get the alliance
            // colour, and allied units of other players get the ally colour.
            allianceIndicator.color = _isLocalPlayer || !_isLocalAlliance ? allianceInfo.colour : allianceInfo.allyColour;
            if (ownerIndicator != null)
            {
                ownerIndicator.color = allianceIndicator.color;
            }
        }

    }
}
