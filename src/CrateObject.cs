/*
 * Air-dropped pickup crate. Deploy lifts it to height 10 and eases it back down over one second,
 * after which its parachute slides 5 units down and is destroyed. Selecting it sends an open
 * request and plays the opening animation, and isDestroyed blocks any second selection. The crate
 * leaves the scene after the clip ends, or at once with an effect if it misses its deadline.
 */
using UnityEngine;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

public class CrateObject : GridObject 
{
	[Header("Crate Settings")]
	public GameObject parachuteObject;
	public GameObject openEffectPrefab;

	public GameObject missedEffectPrefab;

	bool isDestroyed = false;

	public override float GetPickLayer ()
	{
		return 2;
	}

	protected override void OnCreated ()
	{
		StartThinking();

		base.OnCreated ();
	}

	public override bool OnCanSelect ()
	{
		if(isDestroyed) return false;

		return true;
	}

	public override bool OnPreSelect ()
	{
		if(isDestroyed) return false;

		GameManager.UI.RemoveToolTip(this);
		GameManager.UI.RemoveScreenMessage(ScreenMessageType.CRATE_COLLECTABLE);
		
		ActionManager.DoRequestOpenCrate();

		this.animation.Play("Opening");
		isDestroyed = true;

		// Removal waits for the opening clip's length plus 0.1 seconds so the animation can finish
		// first.
		new Timer((double)(this.animation.GetClip("Opening").length+0.1f), 1, RemoveCrate, TimerType.FIXED);

		if(openEffectPrefab!=null)
		{
			Instantiate(openEffectPrefab, this.transform.position, this.transform.rotation);
		}

		return false;
	}

	public void RemoveCrate()
	{
		MapManager.RemoveFromScene(this);
	}

	public void MissedDeadline()
	{
		MapManager.RemoveFromScene(this);

		if(missedEffectPrefab!=null)
		{
			Instantiate(missedEffectPrefab, this.transform.position, this.transform.rotation);
		}
	}

	/// <summary>
	/// The tween runs from y 10 back to the spawn position and is tied to this object's lifetime.
	/// </summary>
	public void Deploy()
	{
		var startPos = transform.position;
		var endPos = startPos;
		
		endPos.y = 10;
		
		transform.position = endPos;
		
		new SimpleTween
		{
			whileAlive = this.gameObject,
			onComplete = OnFinish,
			easeType = LeanTweenType.easeInOutSine
		}.Run(1, endPos, startPos, delegate(Vector3 value) {
			this.transform.position = value;
		});
	}

	public void OnFinish()
	{
		if(parachuteObject == null) return;

		parachuteObject.transform.parent = parachuteObject.transform;
		
		var startPos = parachuteObject.transform.position;
		var endPos = startPos - new Vector3(0,5,0);
		
		new SimpleTween
		{
			whileAlive = parachuteObject,
			onComplete = RemoveParachute,
			easeType = LeanTweenType.easeInOutSine
		}.Run(0.75f, startPos, endPos, delegate(Vector3 value) {
			parachuteObject.transform.position = value;
		});
	}

	public void RemoveParachute()
	{
		Destroy(parachuteObject);
	}
}
