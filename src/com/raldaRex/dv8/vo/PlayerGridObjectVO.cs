/*
 * Base record for an object placed on a player's map grid, holding position, rotation, health and
 * modifiers. New objects go through FromNewObject, which picks a subclass by type string and fills
 * the shared fields. The GridObject overload may then swap in MapManager.nextUniqueId before
 * attaching the record. Tile-map objects start empty and take their values from OnLoadTile's
 * property dictionary.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.vo
{
	/// <summary>
	/// Represents an item that has been placed by a player on their home base
	/// </summary>
	[Serializable]
	public class PlayerGridObjectVO : VOBase, IVOIn
	{
		public bool isTutorialObject;
		public string playerId;
		public string playerMapId;
		public string uniqueId;
		public string tempId;
		public string id;

		public bool isDead;
		public int colPosition;
		public int rowPosition;
		public int rotation;
		public int health;
		/// <summary>
		/// These defaults stay unless OnLoadTile finds a matching tile property; a value of 1
		/// leaves damage and health unscaled.
		/// </summary>
		public float damageMod = 1;
		public float healthScale = 1;
		public int losMod = -1;

		[HideInInspector()]
		public bool isDestroyable = true;

		public PlayerGridObjectVO(NewObjectVO vo, GridObjectVO coreData) 
		{
			this.playerMapId = vo.playerMapId;
			this.colPosition = vo.col;
			this.rowPosition = vo.row;
			this.playerId = vo.playerId;
			this.rotation = vo.rotation;
			this.health = coreData.maxHealth;
			this.id = vo.id;
		}
		
		public PlayerGridObjectVO() 
		{}

		public static PlayerGridObjectVO FromNewObject(NewObjectVO vo, GridObjectVO coreData)
		{
			PlayerGridObjectVO newObject = null;
			// The type is matched exactly and case-sensitively; an unknown or null type falls
			// through to a plain PlayerGridObjectVO.
			if(vo.type == "factory")
			{
				newObject = new PlayerFactoryVO(vo, coreData);
			}
			else if(vo.type == "contributor")
			{
				newObject = new PlayerContributorVO(vo, coreData);
			}
			else if(vo.type == "decoration")
			{
				newObject = new PlayerDecorationVO(vo, coreData);
			}
			else if(vo.type == "spawnpad")
			{
				newObject = new PlayerSpawnPadVO(vo, coreData);
			}
			else if(vo.type == "teleporter")
			{
				newObject = new PlayerTeleporterVO(vo, coreData);
			}
			else if(vo.type == "unit")
			{
				newObject = new PlayerUnitVO(vo, coreData);
			}
			else if(vo.type == "silo")
			{
				newObject = new PlayerSiloVO(vo, coreData);
			}
			else if(vo.type == "trap")
			{
				newObject = new PlayerTrapVO(vo, coreData);
			}
			else if(vo.type == "avatar")
			{
				newObject = new PlayerAvatarVO(vo, coreData);
			}
			else if(vo.type == "terrain")
			{
				newObject = new PlayerTerrainVO(vo, coreData);
			}
			else
			{
				newObject = new PlayerGridObjectVO(vo, coreData);
			}

			// Only a null uniqueId is taken from the record, so an id set during construction is
			// kept.
			if(newObject.uniqueId == null)
			{
				newObject.uniqueId = vo.uniqueId;
			}

			return newObject;
		}

		public static void FromNewObject(NewObjectVO vo, GridObject gridObject)
		{
			PlayerGridObjectVO newObject = PlayerGridObjectVO.FromNewObject(vo, gridObject.CoreData);
			// A non-empty pending MapManager.nextUniqueId overrides the id chosen above before the
			// record is attached to the grid object.
			if (!string.IsNullOrEmpty(MapManager.nextUniqueId))
			{
				newObject.uniqueId = MapManager.nextUniqueId;
			}
			gridObject.SetPlayerData(newObject);
		}

		public static PlayerGridObjectVO Blank(GridObjectVO vo)
		{
			return PlayerGridObjectVO.FromNewObject(NewObjectVO.Blank(vo), vo);
		}

		public void GetTimeBonus()
		{

		}

		public void SetPosition(int x, int y)
		{
			ColumnRow colrow = GameUtil.ToColRow(x, y);
			this.colPosition = colrow.column;
			this.rowPosition = colrow.row;
		}
		
		/// <summary>
		/// Applies only the keys present in the tile's dictionary and leaves other fields as they
		/// are, except isDestroyable, which resets to true when its key is absent.
		/// </summary>
		public virtual void OnLoadTile(Dictionary<string, object> data, string name = null)
		{
			var currentPlayerId = PlayerManager.GetLocalPlayerId();
			
			if(data.ContainsKey("PlayerId"))
			{
				this.playerId = data["PlayerId"].ToString();

				// The literal PLAYER stands for the local player.
				if (this.playerId == "PLAYER")
				{
					this.playerId = currentPlayerId;
				}
			}
			if(data.ContainsKey("Health"))
			{
				// Health is scaled from its current value and rounded up: 100 with a Health of
				// 0.25 gives 25, and with 0.333 gives 34.
				this.healthScale = Convert.ToSingle(data["Health"]);
				this.health = Mathf.CeilToInt(this.health * this.healthScale);
			}
			if(data.ContainsKey("LosMod"))
			{
				this.losMod = Convert.ToInt32(data["LosMod"]);
			}
			if(data.ContainsKey("DamageMod"))
			{
				this.damageMod = Convert.ToSingle(data["DamageMod"]);
			}
			if(data.ContainsKey("Rotation"))
			{
				string newRotation = data["Rotation"].ToString();
				
				if(newRotation.Contains(","))
				{
					// it is a list of values, randomly select from them
					string[] values = newRotation.Split(',');
					// Picks one entry of a list such as 0,90,180 through GameUtil.GetRandom; every
					// entry must parse as an integer.
					int rand = GameUtil.GetRandom(0, (values.Length - 1));
					this.rotation= Convert.ToInt32(values[rand]);
				}
				else
				{
					this.rotation = Convert.ToInt32(data["Rotation"]);
				}
			}
			// Tile maps swap axes (see TileMapParser): PosY is the column and PosX the row.
			if(data.ContainsKey("PosY"))
			{
				this.colPosition = Convert.ToInt32(data["PosY"]);
			}
			if(data.ContainsKey("PosX"))
			{
				this.rowPosition = Convert.ToInt32(data["PosX"]);
			}
			if(data.ContainsKey("IsDestroyable"))
			{
				// Compared with the text True, which is how a boxed bool prints; any other value,
				// including lowercase true, makes the object indestructible.
				this.isDestroyable = ((data["IsDestroyable"].ToString()) == "True");
			}
			else
			{
				this.isDestroyable = true;
			}
			
			if(data.ContainsKey("ObjectUniqueId"))
			{
				this.uniqueId = data["ObjectUniqueId"].ToString();
			}
			// A non-empty name is applied last, so it takes priority over ObjectUniqueId.
			if(!String.IsNullOrEmpty(name))
			{
				this.uniqueId = name;
			}

			// flag if its a tutorial object
			if(this.playerId != currentPlayerId)
			{
				this.isTutorialObject = true;
			}
		}
		
		void IVOIn.PopulateFromSFObject(ISFSObject data) 
		{
			this.PopulateFromSFObject(data);
		}
	}
}
