using UnityEngine;

using com.raldaRex.dv8.game;

/// <summary>
/// Drives a chain of phased effects and destroys its own GameObject once every AbilityEffect
/// reports completed.
/// </summary>
public class AbilityEffectCoordinator : MonoBehaviour {

	public enum EffectInstantiateTarget { LocalAndRemote, LocalOnly, RemoteOnly }

	[System.Serializable]
	public class AbilityEffect {
		
		public GameObject phaseEffect;				// effect to instantiate for phase
		public EffectInstantiateTarget instantiateTarget;

		public float spreadRadius = 3f;			// spread distance
		
		public int effectCount = 1;					// amount of effects to spawn
		
		public float phaseSpawnDelay = 0.2f;		// delay in between spawns within this phase
		
		public float phaseInterval = 1f;			// after this wait, overall effect will execute next phase and destroy
		
		public bool hideHUD;						// if true, Attacker client will hide HUD while effects playing
		public bool randomDirection;				// if true, effects will spawn in random directions
		public bool affectInThisPhase;				// if true, when this phase effect finished the affected object will take a beating
		public GameObject nextPhase;

		private AbilityEffectCoordinator _coordinator;

		private bool _hudWasVisible;					// was the HUD visible before start of effects?

		public bool _nextPhaseReady;					// has the next phase been created already?

		private int _spawnedThisPhase;
		private float _phaseTimer;
		private bool _isCompleted;
		private bool _wasStarted;
		private AbilityEffectCoordinator _nextCoordinator;	// coordinator of the spawned next phase

		public bool IsCompleted() {
			return _isCompleted;
		}

		public void SetCoordinator(AbilityEffectCoordinator coordinator) {
			_coordinator = coordinator;
		}

		/// <summary>
		/// Records whether the HUD was visible before hiding it, so completion only re-shows a HUD
		/// this phase actually hid.
		/// </summary>
		protected void SetStarted() {
			if (_wasStarted == false) {
				if (hideHUD) {
					_hudWasVisible = ! GameManager.UI.IsHidingAllUI();
					GameManager.UI.HideAllUI();
				}
				_wasStarted = true;
			}
		}

		/// <summary>
		/// Runs at most once; the HUD is restored only if this phase started, hides the HUD and
		/// found it visible.
		/// </summary>
		protected void SetCompleted() {
			if (_isCompleted == false) {
				if (_wasStarted && hideHUD && _hudWasVisible) {
					GameManager.UI.ShowAllUI();
				}
				_isCompleted = true;
			}
		}

		/// <summary>
		/// Must not run before SetCoordinator; the coordinator is dereferenced before the null
		/// check below.
		/// </summary>
		public void Update() {
			Transform thisTransform = _coordinator.transform;
			bool isDebugMode = _coordinator.IsDebugMode();
			AbilityInfo abilityInfo = _coordinator.GetAbilityInfo();

			if (instantiateTarget == EffectInstantiateTarget.LocalOnly && PlayerManager.IsLocalPlayer(abilityInfo.attackerId) == false) {
				SetCompleted();
				return;
			}

			if (instantiateTarget == EffectInstantiateTarget.RemoteOnly && PlayerManager.IsLocalPlayer(abilityInfo.attackerId) == true) {
				SetCompleted();
				return;
			}

			if (_coordinator == null) {
				SetCompleted();
				return;
			}

			_phaseTimer += Time.deltaTime;
			
			// Spawning takes priority: the interval branch is only reached once all effectCount
			// spawns are done, and its timer counts from the last spawn.
			if (_phaseTimer >= phaseSpawnDelay && _spawnedThisPhase < effectCount) {	// ticking off the phase effects
				_phaseTimer = 0f;

				// spawn our phase effect
				if (phaseEffect) {
					GameObject effect = Instantiate(phaseEffect, thisTransform.position, thisTransform.rotation) as GameObject;
					_spawnedThisPhase++;

					// custom parameters
					if (spreadRadius > 0f) { 		
						// spread the effect around
						Vector3 spread = new Vector3(Random.Range(-spreadRadius, spreadRadius),0,Random.Range(-spreadRadius, spreadRadius));
						// Clamping the square sample to a circle keeps every spawn within
						// spreadRadius of the coordinator.
						spread = Vector3.ClampMagnitude(spread, spreadRadius);
						effect.transform.position = thisTransform.position + spread;
					}

					if (randomDirection) { 
						// move to a random direction
						effect.transform.rotation = Quaternion.AngleAxis(Random.Range(0f,360f),Vector3.up);
					}
					
					SetStarted();

				} else {
					DBG.Error("AbilityEffect::Update", "No Phase One effect defined for the Ability. You ain't gonna see a thing!");
				}

			} else if (_phaseTimer >= phaseInterval) {			// done with this phase
				
				// affect target?
				if (affectInThisPhase && ! isDebugMode && _nextPhaseReady == false) {
					if (abilityInfo != null) {
						abilityInfo.RunCallback();
					} else {
						DBG.Error("AbilityEffect::Update", "Cannot show damage! This phase has no info reference to do callback!");
					}
				}

				// initiate next phase?
				if (nextPhase) {

					// Guard so the next phase is instantiated once even though this branch keeps
					// running every frame.
					if (_nextPhaseReady == false) {
						GameObject nextPhaseEffect = Instantiate(nextPhase, thisTransform.position, thisTransform.rotation) as GameObject;
						// Parented to this coordinator, so destroying this object also destroys
						// the next phase.
						nextPhaseEffect.transform.parent = thisTransform;
						AbilityEffectCoordinator nextCoordinator = nextPhaseEffect.GetComponent<AbilityEffectCoordinator>();
						nextCoordinator.SetAbilityInfo(abilityInfo);
						_nextCoordinator = nextCoordinator;
						_nextPhaseReady = true;
					} else if (_nextCoordinator == null) {	// next phase has finished and destroyed itself
						SetCompleted();
					}
				} else {	// go out with a bang!
					SetCompleted();
				}
			}
		}
	}

	public AbilityEffect[] abilityEffects;

	private AbilityInfo _abilityInfo;				// info about this ability
	private bool _debugMode;						// if true, the ability will not affect any targets


	public bool IsDebugMode() {
		return _debugMode;
	}

	public AbilityInfo GetAbilityInfo() {
		return _abilityInfo;
	}

	public void SetAbilityInfo(AbilityInfo abilityInfo) {
		_abilityInfo = abilityInfo;
	}

	protected bool IsCompleted(){
		foreach(AbilityEffect effect in abilityEffects) {
			if (! effect.IsCompleted()) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Info passed in through SetAbilityInfo takes precedence; a component without an ability set
	/// turns on debug mode, which suppresses damage callbacks.
	/// </summary>
	protected virtual void Start() {
		if (_abilityInfo == null) {
			_abilityInfo = GetComponent<AbilityInfo>();
			if (! _abilityInfo.IsSetUp()) {
				_debugMode = true;
			}
		}
		foreach(AbilityEffect effect in abilityEffects) {
			effect.SetCoordinator(this);
		}
	}

	/// <summary>
	/// Completion is checked before updating, so destruction happens one frame after the last
	/// effect completes.
	/// </summary>
	protected virtual void Update() {

		// all effects finished?
		if (IsCompleted()) {
			Destroy (gameObject);
			return;
		}

		// update the runnning effects
		foreach(AbilityEffect effect in abilityEffects) {
			if (! effect.IsCompleted()) {
				effect.Update ();
			}
		}
	}
}
