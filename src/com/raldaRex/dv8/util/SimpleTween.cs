using UnityEngine;
using System;
using System.Collections.Generic;

using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.util
{
	/// <summary>
	/// Wraps either a LeanTween tween or a Timer; only one runs per instance and a call while
	/// running is ignored.
	/// </summary>
	public class SimpleTween
	{
		public LTDescr core;
		public bool destroyOnComplete;
		public Action onComplete;
		public GameObject gameObject;
		public GameObject whileAlive;
		public Timer timer;
		public bool isDestroyed;

		public float delay;
		public int loopCount;
		public LeanTweenType loopType = LeanTweenType.pingPong;
		public LeanTweenType easeType = LeanTweenType.linear;

		public bool useDuration = true;
		bool _hasRequiredObject;

		public SimpleTween()
		{

		}

		/// <summary>
		/// A timer, when set, decides running state; otherwise the LeanTween descriptor does.
		/// </summary>
		public bool IsRunning()
		{
			if ( timer != null )
			{
				return timer.IsRunning();
			}

			return core != null && LeanTween.isTweening( core.ltRect );
		}

		/// <summary>
		/// Whether the tween runs on a temporary object of its own, which goes with the tween.
		/// </summary>
		bool IsTemporaryObject()
		{
			return gameObject != null && gameObject.name == "SimpleTween";
		}

		/// <summary>
		/// Cancelling happens only once, but onComplete may run on each call with callOnComplete.
		/// </summary>
		public void Destroy( bool callOnComplete=false )
		{
			// Cancel the tween
			if ( !isDestroyed )
			{
				if ( timer == null )
				{
					if ( core != null )
					{
						core.cancel();
					}

					// Remove the gameObject if it is a temporary one
					if ( IsTemporaryObject() )
					{
						GameObject.Destroy(gameObject);
					}
				}
				else
				{
					timer.Remove();
				}

				isDestroyed = true;
			}

			// Call on completion requested?
			if ( callOnComplete && onComplete != null )
			{
				onComplete();
			}
		}

		/// <summary>
		/// Moves at a fixed speed per second rather than over a fixed time; finishes when the
		/// distance is about zero and then calls onComplete.
		/// </summary>
		public SimpleTween SpeedBased( float speed, Vector3 from, Vector3 to, Action<Vector3> onUpdate )
		{
			if ( IsRunning() )
			{
				DBG.Error( L.Log( "SimpleTween::Run", "Already running tween" ) );
				return this;
			}

			// Use a timer and make the exact speed
			timer = new Timer( 0.0, 0, () =>
			{
				from = GameUtil.Approach( from, to, speed*Time.deltaTime );
				onUpdate(from);

				// We are at target
				if ( Mathf.Approximately( GameUtil.Distance( from, to ), 0F ) )
				{
					Destroy( true );
				}
			}, TimerType.SMOOTH );

			return this;
		}

		public SimpleTween Rotate( float timeToTake, Vector3 to )
		{
			if ( IsRunning() )
			{
				DBG.Error( L.Log( "SimpleTween::Run", "Already running tween" ) );
				return this;
			}

			// Set the target
			if ( gameObject == null )
			{
				gameObject = new GameObject("SimpleTween");
			}

			core = LeanTween.rotate( gameObject, to, timeToTake );
			core.setEase(easeType);
			core.setDestroyOnComplete( IsTemporaryObject() );
			// useDuration false makes timeToTake count frames instead of seconds.
			core.setUseFrames( !useDuration );
			core.setLoopType( loopType );
			core.setLoopCount(loopCount);

			core.setOnComplete( (val) =>
			{
				Destroy(true);
			} );

			core.setDelay(delay);
			return this;
		}

		public SimpleTween Run( float timeToTake, Vector3 from, Vector3 to, Action<Vector3> onUpdate )
		{
			if ( IsRunning() )
			{
				DBG.Error( L.Log( "SimpleTween::Run", "Already running tween" ) );
				return this;
			}

			// Set the target
			if ( whileAlive != null )
			{
				_hasRequiredObject = true;
			}

			if ( gameObject == null )
			{
				gameObject = new GameObject("SimpleTween");
			}

			core = LeanTween.value( gameObject, (Vector3 val) =>
			{
				// If we do not have the required object anymore then stop this SUPA pain in our butt!
				if ( _hasRequiredObject && whileAlive == null )
				{
					Destroy();
					return;
				}

				onUpdate(val);
			}, from, to, timeToTake );

			core.setEase(easeType);
			core.setDestroyOnComplete( IsTemporaryObject() );
			core.setUseFrames( !useDuration );
			core.setLoopType( loopType );
			core.setLoopCount(loopCount);

			core.setOnComplete( (val) =>
			{
				Destroy(true);
			} );

			core.setDelay(delay);
			return this;
		}

		public SimpleTween Run( float timeToTake, Color from, Color to, Action<Color> onUpdate )
		{
			if ( IsRunning() )
			{
				DBG.Error( L.Log( "SimpleTween::Run", "Already running tween" ) );
				return this;
			}

			// Set the target
			if ( whileAlive != null )
			{
				_hasRequiredObject = true;
			}

			if ( gameObject == null )
			{
				gameObject = new GameObject("SimpleTween");
			}

			core = LeanTween.value( gameObject, (Color val) =>
			{
				// If we do not have the required object anymore then stop this SUPA pain in our butt!
				if ( _hasRequiredObject && whileAlive == null )
				{
					Destroy();
					return;
				}

				onUpdate(val);
			}, from, to, timeToTake );

			core.setEase(easeType);
			core.setDestroyOnComplete( IsTemporaryObject() );
			core.setUseFrames( !useDuration );
			core.setLoopType( loopType );
			core.setLoopCount(loopCount);

			core.setOnComplete( (val) =>
			{
				Destroy(true);
			} );

			core.setDelay(delay);
			return this;
		}

		public SimpleTween Run( float timeToTake, float from, float to, Action<float> onUpdate )
		{
			if ( IsRunning() )
			{
				DBG.Error( L.Log( "SimpleTween::Run", "Already running tween with Unique Id: " + core.uniqueId + "" ) );
				return this;
			}

			// Set the target
			if ( whileAlive != null )
			{
				_hasRequiredObject = true;
			}

			if ( gameObject == null )
			{
				gameObject = new GameObject("SimpleTween");
			}

			core = LeanTween.value( gameObject, (float val) =>
			{
				// If we do not have the required object anymore then stop this SUPA pain in our butt!
				if ( _hasRequiredObject && whileAlive == null )
				{
					Destroy();
					return;
				}

				onUpdate(val);
			}, from, to, timeToTake );

			core.setEase(easeType);
			core.setDestroyOnComplete( IsTemporaryObject() );
			core.setUseFrames( !useDuration );
			core.setLoopType( loopType );
			core.setLoopCount(loopCount);

			core.setOnComplete( (val) =>
			{
				Destroy(true);
			} );

			core.setDelay(delay);
			return this;
		}
	}
}
