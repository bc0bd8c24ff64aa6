/*
 * Shows one campaign map as a clickable mission marker inside a zone area. SetData stores the map
 * and calls UpdateStatus, which creates the marker once, locks or unlocks it from the game's
 * unlock record and names it from the map's fileName.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class BattleZoneArea : MonoBehaviour {

  private CampaignMapVO _data;
  private BattleMissionMarker _marker;
  
  public void SetData(CampaignMapVO vo) {
    _data = vo;
    UpdateStatus();
  }
  
  public CampaignMapVO GetMap() {
    return _data;
  }
  
  public BattleMissionMarker GetMarker() {
    return _marker;
  }
  
  public void UpdateStatus() {
    // Turns the object back on, since Awake hides it while it has no marker.
    gameObject.SetActive(true);
    
    if (_data != null) {
      CreateMarker();
      
      if (GameManager.IsCampaignMapUnlocked(_data.id)) {
        _marker.Unlock();
      } else {
        _marker.Lock();
      }
      
      _marker.SetName(L.S(_data.fileName + "_title"));
    }
  }
  
  public void CreateMarker() {
    // Create a marker in this zone
    if (_marker == null) {
      // The area's own Image is hidden once the marker takes its place.
      GetComponent<Image>().enabled = false;
      
      _marker = Instantiate<BattleMissionMarker>(InterfaceController.Battle.prefabMissionMarker);
      // Passing false keeps the marker's local layout, so the zero anchoredPosition below centres
      // it in this area.
      _marker.transform.SetParent(transform, false);
      
      _marker.SetOnClick(() => { DialogStartMission.Show(_data); }, "CampaignBase_" + _data.id);
      
      (_marker.transform as RectTransform).anchoredPosition = Vector2.zero;
    }
  }
  
  public void Awake() {
    // An area that has not been given data stays hidden until SetData shows it through
    // UpdateStatus.
    if (_marker == null) {
      gameObject.SetActive(false);
    }
  }
}
