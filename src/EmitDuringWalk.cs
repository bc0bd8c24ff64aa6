using UnityEngine;
using com.raldaRex.dv8.util;

/// <summary>
/// Plays its particle systems while the traveller walks; they are stopped on Awake so they start
/// idle.
/// </summary>
public class EmitDuringWalk : CachedMB {

	public ParticleSystem[]	particleSystems;			// emitter list
	public bool	playOnTerrain;							// shoud the effect run when walking on the terrain? Eg when the emitter is on the grid object

	public void OnStartWalking(TravellingObject traveller) {
		foreach(ParticleSystem sys in particleSystems) {
			sys.Play();
		}
	}

	public void OnStopWalking(TravellingObject traveller) {
		foreach(ParticleSystem sys in particleSystems) {
			sys.Stop();
		}
	}

	public void Awake() {
		foreach(ParticleSystem sys in particleSystems) {
			sys.Stop();
		}
	}
}
