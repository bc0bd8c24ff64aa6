using UnityEngine;

using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.util
{
	[System.Serializable]
	public class StateStruct
	{
		public AccessoryStruct accessory;
		public Animation animation;

		public AudioClip normalSound;
		public AudioClip damageSound;

		public GameObject normalModel;
		public GameObject damageModel;

		public string normalAnim;
		public string damageAnim;

		// Hide all the states and accessories. Good to start from a clean slate
		public void Hide()
		{
			if ( normalModel != null )
			{
				normalModel.SetActive(false);
			}
			

			if ( damageModel != null )
			{
				damageModel.SetActive(false);
			}

			if ( accessory != null && accessory.model != null )
			{
				accessory.model.SetActive(false);
			}
		}

		public bool HasDamaged()
		{
			return damageModel != null;
		}

		public bool HasNormal()
		{
			return normalModel != null;
		}

		public bool HasAccessory()
		{
			return accessory != null;
		}

		/// <summary>
		/// Without an Animation reference, fallback must carry an Animation component.
		/// </summary>
		public void PlayAnim( string anim, GameObject fallback )
		{
			if ( animation != null )
			{
				animation.Play(anim);
			}
			else
			{
				fallback.GetComponent<Animation>().Play(anim);
			}
		}

		public void StopAnim( GameObject fallback )
		{
			if ( animation != null )
			{
				animation.Stop();
			}
			else
			{
				fallback.GetComponent<Animation>().Stop();
			}
		}

		// Show this state while hiding other damaged states as needed
		public void Show( RepairableObject repairable )
		{
			// Damaged?
			var damaged = repairable.IsDamaged();

			// Cache game object
			var go = repairable.gameObject;

			// Activate the correct state model
			if ( damaged && damageModel != null )
			{
				damageModel.SetActive(true);

				// Animate and loop it
				if ( !string.IsNullOrEmpty(damageAnim) ) 
				{
					PlayAnim(damageAnim,damageModel);
				}

				if ( damageSound != null )
				{
					// Sound needs repairable.audio to point at the AudioSource; adding one here
					// does not set that field.
					if ( repairable.audio == null ) go.AddComponent<AudioSource>();
					
					repairable.audio.loop = true;
					repairable.audio.clip = damageSound;
					AudioManager.Play( repairable.audio, SoundType.Effects );
				}
				else if ( repairable.audio != null )
				{
					AudioManager.Stop( repairable.audio );
				}
			}

			// The state is normal! Use the normal model
			else if ( normalModel != null )
			{
				normalModel.SetActive(true);

				// Animate and loop us!
				if ( !string.IsNullOrEmpty(normalAnim) ) 
				{
					PlayAnim(normalAnim,normalModel);
				}

				if ( normalSound != null )
				{
					if ( repairable.audio == null ) go.AddComponent<AudioSource>();
					
					repairable.audio.loop = true;
					repairable.audio.clip = normalSound;
					AudioManager.Play( repairable.audio, SoundType.Effects );
				}
				else if ( repairable.audio != null )
				{
					AudioManager.Stop( repairable.audio );
				}
			}

			// Handle accessory
			if ( accessory != null && accessory.model != null )
			{
				// The accessory would be hidden if the base state is damaged
				if ( damaged && accessory.hideDamaged )
				{
					accessory.model.SetActive(false);
				}

				// Otherwise the accessory is displayed
				else
				{
					accessory.model.SetActive(true);
				}
			}

			// Custom state changes
			repairable.InternalState(this);
		}
	}
}
