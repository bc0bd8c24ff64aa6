/*
 * Describes a visit by another player: who visited, the visit type, the item involved with its
 * player copy, the outcome and a quantity.
 */
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.vo
{
public class PlayerVisitNotificationVO : VOBase, IVOIn
{
	public string playerId;
	public string visitingPlayerId;
	public string visitingPlayerSocialId;
	public string visitingPlayerName;
	public string visitType;
	public string itemId;
	public string playerItemId;
	public PlayerGridObjectVO playerItem;
	public bool result;
	public int quantity;
	public string imageUrl;

	public PlayerVisitNotificationVO()
	{}

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
