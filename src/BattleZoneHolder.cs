/*
 * Fills a fixed set of map areas from one campaign zone's data. UpdateStatus looks the zone up by
 * zoneCoreId, stores its index and gives each of its maps, in mapIds order, to the next free area.
 * SetFirstActive reports the zone to the battle interface only when the first area holds a map, so
 * UpdateStatus has to run first.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class BattleZoneHolder : MonoBehaviour {
  
  [Header("References")]
  public BattleZoneArea[] areaList;

  [Header("Database")]
  public string zoneCoreId;
  
  private CampaignZoneVO _data;
  private int _index;

  public bool HasAvailableMap() {
    // Areas fill from index 0 upward, so an empty first area means the zone placed no maps.
    return areaList.Length > 0 && areaList[0].GetMap() != null;
  }

  public CampaignMapVO GetMap(int index) {
    // An out-of-range index gives null instead of throwing, e.g. index 3 with three areas.
    if (index > areaList.Length - 1) { return null; }
    if (index < 0) { return null; }

    return areaList[index].GetMap();
  }  
  
  public void SetFirstActive() {
    if (!HasAvailableMap()) {
      DBG.Error("BattleZoneHolder::SetFirstActive", "Zone (" + zoneCoreId + ") has no maps available!");
      return;
    }

    InterfaceController.Battle.SetActiveZone(_index, _data);
  }
  
  public void UpdateStatus(int index) {
    _data = GameManager.GetCampaignZoneData(zoneCoreId);
    _index = index;
    
    if (_data == null) {
      DBG.Error("BattleZoneHolder::UpdateStatus", "Unable to find the Zone (" + zoneCoreId + ")!");
      return;
    }
    
    // Pass in information about the level if it's been recorded
    int i = 0;
    int maxAreaIndex = areaList.Length - 1;
    
    // i grows only when a map is placed, so a skipped id leaves no gap: with ids a, b and c, and b
    // missing, c goes to area 1.
    foreach (string mapId in _data.mapIds) {
      if (!_data.mapData.ContainsKey(mapId)) {
        DBG.Error("BattleZoneHolder::UpdateStatus", "Map Id (" + mapId + ") is not held by the Zone (" + zoneCoreId + ")!");
        continue;
      }
      
      CampaignMapVO mapData = _data.mapData[mapId];
      
      // Maps past the last area are logged and dropped, and the loop goes on so that each extra
      // one is reported.
      if (i > maxAreaIndex) {
        DBG.Error("BattleZoneHolder::UpdateStatus", "There are not enough zone spots for the Map Id (" + mapId + ")!");
        continue;
      }
      
      BattleZoneArea area = areaList[i];
      area.SetData(mapData);
      
      i++;
    }
  }
  
  public void Awake() {
  }
}
