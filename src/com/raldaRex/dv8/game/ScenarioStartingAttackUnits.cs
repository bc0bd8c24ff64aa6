/*
 * Turns scenario data into starting avatars and units on the player's map. An entry whose value is
 * "Avatar" adds one avatar whose core id is the entry's key. Any other entry is read as a unit
 * core id and a count. Every created object is loaded with the same tile data, owned by PLAYER at
 * position -1,-1, and appended to mapData.
 */
namespace com.raldaRex.dv8.game {
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class ScenarioStartingAttackUnits : ScenarioLogic {
	public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData){
		base.LoadData(data, mapData);
		Dictionary<string, object> tileMod = new Dictionary<string, object>();
		tileMod.Add("PlayerId", "PLAYER");
		tileMod.Add("PosX", -1);
		tileMod.Add("PosY", -1);
		foreach(KeyValuePair<string, object> kvp in data){
			if(kvp.Value.ToString() == "Avatar"){
				PlayerAvatarVO avatar = GetAvatar(kvp.Key);
				avatar.OnLoadTile(tileMod, null);
				mapData.avatars.Add(avatar);
			}else{
				string id = kvp.Key;
				int amount = Convert.ToInt32(kvp.Value);
				UnitVO coreData = GameManager.GetUnitCoreData(id);
				// The post-decrement counts down, so an amount of 3 creates units whose ids end in
				// _2, _1 and _0. Zero or a negative amount creates none.
				while(amount-- > 0){
					PlayerUnitVO unit = GetUnit(coreData, amount);
					unit.OnLoadTile(tileMod, null);
					mapData.units.Add(unit);
				}
			}
		}
	}

	private PlayerAvatarVO GetAvatar(string avatarId){
		AvatarVO coreData = GameManager.GetCoreDataByType("avatar", avatarId) as AvatarVO;
		PlayerAvatarVO retVal = PlayerAvatarVO.Blank(coreData) as PlayerAvatarVO;
		retVal.id = "avatar";
		retVal.playerId = "PLAYER";
		retVal.playerMapId = "PLAYER";
		return retVal;
	}

	private PlayerUnitVO GetUnit(UnitVO coreData, int i){
		PlayerUnitVO retVal = PlayerUnitVO.Blank(coreData) as PlayerUnitVO;
		retVal.id = coreData.id + "_" + i;
		return retVal;
	}
}
}
