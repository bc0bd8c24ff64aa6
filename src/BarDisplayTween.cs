/*
 * Tweens an integer across a BarDisplay and feeds each intermediate value to SetBar, keeping the
 * display's current maxValue. It optionally refreshes the bar's text. The constructor binds the
 * target before Start is called, and when the tween completes the optional handler receives the
 * tween itself.
 */
using System;
using UnityEngine;

public class BarDisplayTween : TextTween {
	public BarDisplay display {get; protected set;}
	public bool updateText;
	private Action<BarDisplayTween> onCompleteHandler;

	public BarDisplayTween() {}

	public BarDisplayTween(BarDisplay target, int startingValue, int finalValue, float time, float delay, bool updateText = true, Action<BarDisplayTween> onComplete = null)
	{
		onCompleteHandler = onComplete;

		SetTarget(target, updateText);
		Start(startingValue, finalValue, time, delay);
	}

	public void SetTarget(BarDisplay target, bool updateText = true)
	{
		display = target;

		textfield = target.text;
		this.updateText = updateText;
	}

	protected override void UpdateTween(int newValue) {
		display.SetBar(newValue, display.maxValue, updateText);
	}

	protected override void InvokeOnComplete() {
		if (onCompleteHandler != null) {
			onCompleteHandler(this);
		}
	}
}
