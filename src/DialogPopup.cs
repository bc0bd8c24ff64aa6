/*
 * Base for popups tracked by InterfaceController: Open and Close register and unregister the popup
 * there instead of calling the base dialog's methods. A unique id lets callers find one kind of
 * popup, as DialogMoreResource does with its id. The must-decide flag is only stored here, for
 * callers to query.
 */
using UnityEngine;

public class DialogPopup : DialogBaseUI {

	private bool _mustDecide;
	private string _uniqueId;

	// ------------------------------------------------------------------------
	public override void Open() {
		InterfaceController.Instance.AddPopup(this);

		SetCloseDetector();
	}
	// ------------------------------------------------------------------------
	public override void Close() {
		InterfaceController.Instance.RemovePopup(this);
	}
	// ------------------------------------------------------------------------
	public void SetUniqueId(string id) {
		_uniqueId = id;
	}
	// ------------------------------------------------------------------------
	public string GetUniqueId() {
		return _uniqueId;
	}
	// ------------------------------------------------------------------------
	public bool IsUniqueId(string id) {
		return _uniqueId == id;
	}
	// ------------------------------------------------------------------------
	public void SetMustDecide(bool mustDecide) {
		_mustDecide = mustDecide;
	}
	// ------------------------------------------------------------------------
	public bool MustDecide() {
		return _mustDecide;
	}
}
