/*
 * Animates an integer counter in a Text by letting a GoTween drive the currentValue property,
 * whose setter writes each new value to the text. Start sets the initial value, builds a linear
 * tween to finalValue with an optional delay and ease curve, and registers it; completion destroys
 * the tween, clears the ease curve and calls the handler. Subclasses can change the config, the
 * text formatting and the completion call.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TextTween
{
	public Text 		textfield 		{ get; protected set; }
	public int 			currentValue
	{
		get { return curValue; }
		set 
		{
			curValue = value;
			UpdateTween(value);
		}
	}

	protected int 		startValue;
	protected int 		curValue;
	
	protected GoTween 	tween;

	protected AnimationCurve easeCurve;

	private Action<TextTween> onCompleteHandler;

	public TextTween() {}

	public TextTween(Text target, int startingValue, int finalValue, float time, float delay = 0, Action<TextTween> onComplete = null)
	{
		SetTarget(target);
		Start(startingValue, finalValue, time, delay, onComplete);
	}
	
	public void SetTarget (Text target)
	{
		textfield = target;
	}

	public void SetEaseCurve (AnimationCurve curve)
	{
		easeCurve = curve;
	}
	
	public void Start (int startingValue, int finalValue, float time, float delay = 0, Action<TextTween> onComplete = null)
	{
		startValue 		= startingValue;
		currentValue 	= startingValue;
		onCompleteHandler = onComplete;
		
		GoTweenConfig	config 		= GetConfig();
		
		// The tween sets the property by this name, so it must match the currentValue property.
		config.intProp(		"currentValue",	finalValue,	false	);
		config.easeType 					= GoEaseType.Linear;
		config.easeCurve					= easeCurve;

		if(delay > 0)
			config.delay					= delay;

		tween 		= new GoTween(this, time, config, OnComplete);
		
		Go.addTween(tween);
	}
	
	public void Complete ()
	{
		tween.complete();
		
		OnComplete(null);
	}

	protected virtual GoTweenConfig GetConfig () 
	{
		return new GoTweenConfig();
	}

	private void OnComplete (AbstractGoTween t)
	{
		tween.destroy();

		// The next Start uses no ease curve unless SetEaseCurve is called again.
		easeCurve = null;

		InvokeOnComplete();
	}

	protected virtual void InvokeOnComplete ()
	{
		if(onCompleteHandler != null)
			onCompleteHandler(this);
	}

	protected virtual void UpdateTween (int newValue)
	{
		textfield.text 	= newValue.ToString();
	}
}
