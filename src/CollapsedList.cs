/*
 * Keeps a list of child items under a container that its button expands or collapses. Awake sets
 * the starting state from expandOnAwake, and WakeUp builds the child list once; Initialise also
 * calls WakeUp before wiring the button, so it works even when it runs before Awake. Add, Remove
 * and Clear keep the tracked list and the scene in step, and when hideButtonWhenEmpty is set an
 * empty list hides the button and collapses the content.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.util;

public class CollapsedList : MonoBehaviour {

  [Header("Settings")]
  public bool expandOnAwake;
  public bool hideButtonWhenEmpty;
  
  [Header("References")]
  public Button button;
  public StateToggle buttonToggle;
  public StateToggle contentToggle;
  public LayoutGroup container;
  
  private bool _iAmAwake;
  private List<Transform> _children;
  private bool _isCollapsed;

  private void Awake() {
    UpdateState(!expandOnAwake);
    
    WakeUp();
  }
  
  private void WakeUp() {
    // Awake and Initialise both call this, and a second run would replace the list and lose the
    // tracked children.
    if (_iAmAwake) { return; }
    _iAmAwake = true;
    
    _children = new List<Transform>();
    
    UpdateButtonVisibility();
  }
  
  public void Initialise()
  {
    Initialise(string.Empty, string.Empty);
  }

  public void Initialise(string token, string buttonToken) {
    WakeUp();

    if (!string.IsNullOrEmpty(token)) {
      UIManager.SetToken(gameObject, token);
    }

    if (string.IsNullOrEmpty(buttonToken)) {
      UIManager.SetOnClick(button, OnCollapseClick);
    } else {
      UIManager.SetOnClick(buttonToken, button, OnCollapseClick);
    }
  }
  
  public bool IsCollapsed {
    get {
      return _isCollapsed;
    }
  }
  
  public void Expand() {
    UpdateState(false);
  }
  
  public void Collapse() {
    UpdateState(true);
  }
  
  private void UpdateState(bool collapsed) {
    _isCollapsed = collapsed;
    
    contentToggle.Toggle(!collapsed);
    
    if (buttonToggle != null) {
      buttonToggle.Toggle(!collapsed);
    }
  }
  
  public void Add(Transform item) {
    _children.Add(item);
    item.SetParent(container.transform, false);
    
    UpdateButtonVisibility();
  }
  
  public void Remove(Transform item) {
    // Remove and Clear do nothing until WakeUp has created the list.
    if (_children == null) { return; }
    
    // An item not in the list is left alone rather than destroyed.
    if (_children.Contains(item)) {
      _children.Remove(item);
      Destroy(item.gameObject);
    }
    
    UpdateButtonVisibility();
  }
  
  public void Clear() {
    if (_children == null) { return; }
    
    foreach (Transform child in _children) {
      Destroy(child.gameObject);      
    }
    
    _children.Clear();
    
    UpdateButtonVisibility();
  }

  public void ShowButton() {
    button.gameObject.SetActive(true);
  }

  public void HideButton() {
    button.gameObject.SetActive(false);
  }
  
  private void OnCollapseClick(Button btn) {
    UpdateState(!_isCollapsed);
  }
  
  private void UpdateButtonVisibility() {
    // With hideButtonWhenEmpty off, the button stays as it is whatever the item count.
    if (hideButtonWhenEmpty) {
      if (_children.Count == 0) {
        HideButton();
        Collapse();
      } else {
        ShowButton();
      }
    }
  }
}
