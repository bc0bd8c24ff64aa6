/*
 * Walks a fixed list of expected input names one step at a time. LoadData builds the list, and
 * OnSequenceCreated fixes its length as endPosition. OnActivation moves to step 0. OnInput matches
 * incoming data against the current target through CheckInput, which advances with Forward and
 * fires OnSequenceEnd once the position reaches endPosition. Every position change goes through
 * SetPosition. While the advisor UI is active, SetPosition records the move and pauses instead.
 * The "OnAdvisorRemoved" scenario event then replays the move through OnUnpause. Subclasses react
 * to each step in OnTargetChanged.
 */
using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;



namespace com.raldaRex.dv8.game
{
    public class ScenarioSequence: ScenarioEventLogic
	{
		/// <summary>
		/// Marker for a step that accepts any input. InputIsAny also treats null and empty strings
		/// this way.
		/// </summary>
		protected const string ANY = "Any";

		public List<string>	inputs;
		public string		target;
		public bool			allowAny;
		/// <summary>
		/// Index into inputs of the step being waited for, kept in 0..endPosition. It equals
		/// endPosition once the sequence is finished.
		/// </summary>
		public int			position;
		public int			endPosition;

		/// <summary>
		/// True while a position change is held back by the advisor. Further SetPosition calls are
		/// ignored until OnUnpause clears it.
		/// </summary>
		private bool _progressAfterAdvisor;
		/// <summary>
		/// The position recorded by the first SetPosition call that hit an active advisor, applied
		/// later by OnUnpause.
		/// </summary>
		private int _newIndex;
		
		
		
		protected virtual void ProcessInputs(string[] data) {
			foreach (string input in data) {
				AddInput(input);
			}
		}
		
		protected void AddInput(string data) {
			inputs.Add(data);
		}

		protected void OnSequenceCreated() {
            endPosition = Mathf.Max(0, inputs.Count);
		}



		public virtual void OnPause() {
			_progressAfterAdvisor = true;
		}

		public virtual void OnUnpause() {
			_progressAfterAdvisor = false;

			// The deferred move is applied only if it changes the position or no target is set.
			// The end check compares before and after, so OnSequenceEnd fires here when a deferred
			// Forward finished the sequence.
			if (_newIndex != position || target == null) {
				bool wasAtEnd = IsAtEnd();
				SetPosition(_newIndex);
				if (!wasAtEnd && IsAtEnd()) {
					OnSequenceEnd();
				}
			}
		}

		public void Reset() {
			SetPosition(0);
		}
		
		protected void Forward() {
			SetPosition(position+1);
		}
		
		protected void Backward() {
			SetPosition(position-1);
		}

		protected void SetPosition(int index) {
			if (_progressAfterAdvisor) { return; }
			if (GameManager.UI.IsAdvisorActive()) {
				_newIndex = index;
				OnPause();
				return;
			}

			string oldTarget = target;
			// A target of null marks the end. Because null counts as "any", allowAny is true
			// there, but OnInput stops at the end anyway.
			index = Mathf.Clamp(index, 0, endPosition);			
			position = index;
			target = (index < endPosition) ? inputs[index] : null;
			allowAny = InputIsAny(target);
			OnTargetChanged(oldTarget, target);
		}

		protected bool IsAtEnd() {
			return (position == endPosition);
		}

		protected bool InputIsAny(string input) {
			return (input == ANY) || string.IsNullOrEmpty(input);
		}
		
		protected virtual void OnTargetChanged(string oldTarget, string newTarget) {
            Debug.Log("ScenarioSequence :: " + uniqueId + " :: new target: " + newTarget);
		}
		
		private void OnScenarioEvent(string id, object data=null) {
			if (_progressAfterAdvisor && id == "OnAdvisorRemoved") {
				OnUnpause();
			}
		}

		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData) {
			base.LoadData(data, mapData);
			
			string name = this.ToString();
			// Strips the namespace and "Scenario" prefix from the ToString text. For example, a
			// full type name of com.raldaRex.dv8.game.ScenarioSequence becomes "Sequence".
			eventName = name.Replace("com.raldaRex.dv8.game.Scenario", string.Empty);
			
			inputs = new List<string>();
			
			// Inputs is a comma-separated string, for example "A,B,C" gives three steps. Without
			// it, endPosition stays as the subclass sets it.
			if (data.ContainsKey("Inputs")) {
				string[] inputs = data["Inputs"].ToString().Split(',');
				ProcessInputs(inputs);
				OnSequenceCreated();
			}

			activated = false;
		}

		public override void OnInput(object data, bool passOutput) {
			// Input is ignored when CheckActivation reports true, before activation, and once the
			// end is reached.
			if (CheckActivation(data) || !activated || IsAtEnd()) {
				return;
			}
			
			if (data == null) {
				CheckInput(string.Empty, passOutput);
			}
			else {
				string input = data.ToString();
				string[] inputs = input.Split(';');
				if (inputs.Length < 2) {
					CheckInput(input, passOutput);
				}
				else {
					// Semicolon data is tried token by token from last to first with a prefix
					// taken from the first token. For example, "Selected;Barracks;Wall" tries
					// "Selected_Wall", then "Selected_Barracks", then "Selected_Selected". The
					// loop stops at the first match, so one input advances at most one step. An
					// unknown first token leaves the prefix empty.
					int index = inputs.Length;
					string token = inputs[0];
					string prefix = string.Empty;
					if (token == "Selected") {
						prefix = "Selected_";
					}
					else if (token == "StartUpgrade") {
						prefix = "StartUpgrade_";
					}
					else if (token == "FinishUpgrade") {
						prefix = "FinishUpgrade_";
					}
					
					while (index-- > 0) {
						token = inputs[index];

						if (prefix == token) { continue; }
						
						input = (prefix + token);

						if (CheckInput(input, passOutput)) {
							break;
						}
					}
				}
			}
		}

		private bool CheckInput(string input, bool passOutput) {
			if (allowAny || input == target || Contains(target, input)) {							
				if (passOutput) { CallOutput(target, input); }

				// If the advisor is active, Forward only defers the move. IsAtEnd then stays
				// false, and OnUnpause raises the end instead.
				Forward();

				if (IsAtEnd()) {
					OnSequenceEnd();
				}
				return true;
			}
			
			return false;
		}
		
		protected override void OnActivation() {
			EventManager.event_ScenarioEvent += OnScenarioEvent;
			// A sequence with no inputs gets no initial target.
			if (endPosition > 0) {
				SetPosition(0);
			}
		}

		protected virtual void OnSequenceEnd() {
			OnOutput(null);
		}
		
		public override void OnRemove() {
			EventManager.event_ScenarioEvent -= OnScenarioEvent;
			base.OnRemove();
		}
    }
}
