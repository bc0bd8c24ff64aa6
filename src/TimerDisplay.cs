using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.util;

/// <summary>
/// Counts down to an end time in game seconds and shows the time left; with a hide threshold the
/// container shows only while the time left is above zero and no more than the threshold.
/// </summary>
public class TimerDisplay : MonoBehaviour {
	[Header("References")]
	public GameObject container;
	public Text displayText;

	[Header("Settings")]
	public int hideTheshold;

	private int _endTime;
	private int _lastTimeLeft;
	private bool _visible = true;

	public bool Visible {
		set {
			_visible = value;
			container.SetActive(value);
		}
	}

	/// <summary>
	/// Without a container set in the prefab the timer's own object is shown and hidden.
	/// </summary>
	public void Initialise() {
		if (container == null) {
			container = gameObject;
		}

		_endTime = 0;
		_lastTimeLeft = int.MinValue;
	}

	public void SetTime(int endTime) {
		_endTime = endTime;
	}

	public void SetTimeText(string text) {
		displayText.text = text;
	}

	public void ExtendTime(int by) {
		_endTime += by;
	}

	/// <summary>
	/// Returns the end time minus now, which is negative once the time has passed; the text is only
	/// rewritten when the time left changed or forceUpdate is set.
	/// </summary>
	public int UpdateTime(int now, bool forceUpdate) {
		int timeLeft = _endTime - now;

		if (forceUpdate || timeLeft != _lastTimeLeft) {
			_lastTimeLeft = timeLeft;
			displayText.text = GameUtil.GetTimeLeftText(Mathf.Max(timeLeft, 0), false);
		}

		if (hideTheshold > 0 && _visible) {
			container.SetActive(timeLeft > 0 && timeLeft <= hideTheshold);
		}

		return timeLeft;
	}
}
