using System.Collections.Generic;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo {
/// <summary>
/// The whole walkthrough: its stages in order and the localised advisor texts keyed by logic unique
/// id. Process lays the stages end to end, so each stage's relative bounds and the total
/// maxProgress are counted in steps of the whole walkthrough, and takes the current progress from
/// the player data.
/// </summary>
public class WalkthroughVO : VOBase, IVOIn {

	public WalkthroughStageVO[]			stages;
	public Dictionary<string, string>	lang;

	public int							currentProgress;
	public int							maxProgress;

	/// <summary>
	/// Full map text by map lookup id, from the stages that carry a whole map.
	/// </summary>
	private Dictionary<string, string>	_maps;

	/// <summary>
	/// Complete once progress reaches the last step, e.g. max 12 with progress 12.
	/// </summary>
	public bool IsComplete {
		get { return currentProgress >= maxProgress; }
	}

	/// <summary>
	/// Stages of 3 and 4 steps get the bounds 0..3 and 3..7, and maxProgress 7. The first stage with
	/// a whole map for a lookup id provides that id's map.
	/// </summary>
	public void Process() {
		_maps = new Dictionary<string, string>();
		int progress = 0;

		for (int i = 0; i < stages.Length; i++) {
			WalkthroughStageVO stage = stages[i];

			stage.index = i;
			stage.relativeMinProgress = progress;
			progress += stage.maxProgress;
			stage.relativeMaxProgress = progress;

			if (!stage.isLogicOnly && !_maps.ContainsKey(stage.mapLookupId)) {
				_maps[stage.mapLookupId] = stage.walkthroughData;
			}
		}

		maxProgress = progress;
		currentProgress = GameManager.TutorialStage;
	}

	/// <summary>
	/// The first stage not yet complete at the current progress; null once the walkthrough is
	/// complete.
	/// </summary>
	public WalkthroughStageVO GetCurrentStage() {
		foreach (WalkthroughStageVO stage in stages) {
			if (!stage.IsComplete(currentProgress)) {
				return stage;
			}
		}

		return null;
	}

	/// <summary>
	/// Null for an id that no stage with a whole map uses.
	/// </summary>
	public string GetMapData(string mapLookupId) {
		if (_maps.ContainsKey(mapLookupId)) {
			return _maps[mapLookupId];
		}

		return null;
	}

	/// <summary>
	/// Null for a missing id or when no texts were sent.
	/// </summary>
	public string GetLang(string id) {
		if (lang != null && lang.ContainsKey(id)) {
			return lang[id];
		}

		return null;
	}


	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
