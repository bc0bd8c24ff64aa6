/*
 * Switches between two buttons that stand for on and off, adding a StateToggle on first use to
 * show one of them, and can show a label for each state. Interactability can be overridden and
 * later put back to what it was before the override.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.util;

public class ButtonToggle : CachedMB {

  public Button onState;
  public Button offState;
  
  private StateToggle toggle;
  private Text displayText;
  private string onText;
  private string offText;
  private bool hasText;
  private bool updatedInteractive;
  private bool onInteractive;
  private bool offInteractive;

  public bool IsActive {
    get {
      // Before the first Toggle no StateToggle exists, so the state reads as off.
      if (toggle == null) { return false; }
      return toggle.IsActive;
    }
  }

  public void Toggle(bool on) {
    if (toggle == null) {
      CreateToggle();
    }

    toggle.Toggle(on);

    SetText(on);
  }

  public void SetInteractable(bool on, bool off) {
    updatedInteractive = true;

    // Saves the current values for RestoreInteractable to put back.
    onInteractive = onState.IsInteractable();
    offInteractive = offState.IsInteractable();

    onState.interactable = on;
    offState.interactable = off;
  }

  public void RestoreInteractable() {
    if (!updatedInteractive) { return; }

    updatedInteractive = false;

    onState.interactable = onInteractive;
    offState.interactable = offInteractive;
  }

  public void AssignText(string on, string off, Text text = null) {
    displayText = text;
    onText = on;
    offText = off;
    hasText = true;

    SetText(IsActive);
  }
  
  private void SetText(bool on) {
    if (hasText) {
      // Without a shared text field, the label is looked up by the name displayTxt under whichever
      // button stands for the state.
      if (displayText == null) {
        Button btn = on ? onState : offState;
        Text stateText = GameUtil.FindComponent<Text>(btn.gameObject, "displayTxt");

        if (stateText != null) {
          stateText.text = on ? onText : offText;
        }
      } else {
        displayText.text = on ? onText : offText;
      }
    }
  }
  
  private void CreateToggle() {
    toggle = gameObject.AddComponent<StateToggle>();
    toggle.onState = onState.gameObject;
    toggle.offState = offState.gameObject;
  }
}
