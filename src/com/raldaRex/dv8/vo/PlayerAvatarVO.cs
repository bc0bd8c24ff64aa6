/*
 * Represents a commander unit owned by a player. The first constructor builds it from a new-object
 * record and copies its stats from the avatar definition. The parameterless constructor leaves it
 * empty so it can be filled later. Core data and the core id both come from avatarId.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
	/// <summary>
	/// Represents a commander that belongs to a Player
	/// </summary>
	public class PlayerAvatarVO : PlayerUnitVO, IVOIn
	{
			
		public string avatarId;
		
		public float factoryCollectionMultiplier;
		public int actionPointMax;
		public int healthMax;
		public int attackVsBuilding;
		public int attackVsUnit;
		public int attackAPCost;
		public int attackRadius;
		public int attackAmmoCost;
		public int accuracy;
		public int ammoQuantity;
		public int actionPointTime;
		public string[] avatarItems;
		public int blastRadius;

		public PlayerAvatarVO(NewObjectVO vo, GridObjectVO coreData) : base(vo, coreData) 
		{
			// If coreData is not an AvatarVO, this cast yields null and the field copies below
			// throw NullReferenceException.
			AvatarVO data = coreData as AvatarVO;
			
			// AVATAR SPECIFIC
			this.blastRadius = data.blastRadius;
			this.actionPointTime = data.actionPointTime;
			this.actionPointMax = data.maxActionPoints;
			this.attackAPCost = data.attackAPCost;
			this.attackAmmoCost = data.attackAmmoCost;
			this.attackVsBuilding = data.attackVsBuilding;
			this.attackVsUnit = data.attackVsUnit;
			this.attackRadius = data.attackRadius;
			this.ammoQuantity = data.ammoQuantity;
			this.healthMax = data.maxHealth;
			this.accuracy = data.accuracy;
			
			// GetCoreData and GetCoreId both read this id.
			this.avatarId = vo.coreId;
		}
		
		public PlayerAvatarVO() 
		{}
		public override void OnLoadTile(Dictionary<string, object> data, string name = null)
		{
			base.OnLoadTile(data, name);
			// The base tile load runs first and sets playerId; only the local player's avatar then
			// takes its display name from the player data.
			if(PlayerManager.IsLocalPlayer(this.playerId))
			{
				this.name = GameManager.PlayerData.avatarName;
			}
		}

		public override UnitVO GetCoreData(){
			
			return GameManager.GetAvatarCoreData(this.avatarId);
		}
		
		public override string GetCoreId()
		{
			return this.avatarId;
		}
	}
}
