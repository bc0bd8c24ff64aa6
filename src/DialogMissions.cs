/*
 * Lists the player's open tasks as mission rows in a scroll list and keeps them in step with task
 * events. Each row is stored by its task's core id, so a progress update reaches the right row
 * without a rebuild. Events that change which tasks exist either rebuild the list at once, when
 * the dialog is open, or set _populate so the rebuild happens on the next Open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using _T = com.raldaRex.dv8.game.Task;

public class DialogMissions : DialogBaseUI {

	[Header("Settings")]
	public int displayCount;

	[Header("Prefabs")]
	public MissionDialogItem prefabMissionItem;

	[Header("References")]
	public LayoutGroup scrollList;
	public Button googlePlay;
	public Button closeButton;
	public Text titleText;

	private Dictionary<string, MissionDialogItem> _taskLookup;	// unique ID to task object
	/// <summary>
	/// Set while the list is stale and the dialog is closed; Open clears it and rebuilds.
	/// </summary>
	private bool _populate;
	// ------------------------------------------------------------------------
	public void Populate() {
		foreach (KeyValuePair<string, MissionDialogItem> kvp in _taskLookup)
			Destroy(kvp.Value.gameObject);

		_taskLookup.Clear();

		List<_T> tasks = TaskManager.GetOpenTasks(displayCount, true);
		foreach (_T task in tasks) {
			MissionDialogItem dialogItem = GetGridComponent<MissionDialogItem>(prefabMissionItem, scrollList);
			dialogItem.SetData(task);

			// Dictionary.Add throws if two returned tasks share a core id, so core ids must be
			// unique within one list.
			_taskLookup.Add(task.GetCoreId(), dialogItem);
		}
	}

	#region Unity
	public void Awake() {
		UIManager.SetOnClick("MissionsCloseButton", closeButton, delegate(Button button) {
			Close();
		});

		Langify(titleText, "uiMissionsDialog");

		EventManager.event_ScenarioEvent += OnScenarioEvent;
		EventManager.event_TaskComplete += OnTaskComplete;
		EventManager.event_TaskUpdated += OnTaskUpdated;

		_taskLookup = new Dictionary<string, MissionDialogItem>();

		UIManager.SetOnClick(googlePlay, delegate(Button obj) {
			GameManager.Google.ShowAchievements();
		}); 

		// The dialog starts hidden, but the handlers attached above stay subscribed, so changes
		// made while it is closed still mark the list for a rebuild.
		gameObject.SetActive(false);

		SetCloseDetector();
	}
	#endregion
	// ---------------------------------------------

	#region EventListener
	private void OnScenarioEvent(string id, System.Object data = null) {
		if (id == EventManager.REFRESH_DATA) {
			_populate = true;
		} else if (id == "TaskCollected") {
			RefreshTasks();
		}
	}
	// ------------------------------------------------------------------------
	public void OnTaskComplete(_T task, SubTask subTask, int amount) {
		RefreshTasks();
	}
	// ------------------------------------------------------------------------
	public void OnTaskUpdated(_T task, SubTask subTask, int amount) {
		// Updates with a zero amount change nothing and are skipped; a nonzero amount refreshes
		// only that task's row.
		if (amount == 0)
			return;

		UpdateProgress(task);
	}
	#endregion
	// ---------------------------------------------

	#region Task Changes
	private void SetCollectable(_T task) {
		string uniqueId = task.GetCoreId();

		if (_taskLookup.ContainsKey(uniqueId))
			_taskLookup[uniqueId].SetCollectable();
	}

	private void UpdateProgress(_T task) {
		string uniqueId = task.GetCoreId();

		if (_taskLookup.ContainsKey(uniqueId))
			_taskLookup[uniqueId].UpdateProgress();
	}

	/// <summary>
	/// Rows are destroyed at once in both cases, so a closed dialog holds no rows until Open
	/// repopulates it.
	/// </summary>
	private void RefreshTasks() {
		// cleanup
		foreach (string uniqueId in _taskLookup.Keys) {
			MissionDialogItem dialogItem = _taskLookup[uniqueId];
			Destroy(dialogItem.gameObject);
		}
		_taskLookup.Clear();

		if (IsOpen()) {
			Populate();
		} else {
			_populate = true;
		}
	}
	#endregion
	// ---------------------------------------------

	#region Button Listeners
	public override void Open() {
		// The rebuild runs before base.Open so the list is current when it appears.
		if (_populate) {
			_populate = false;
			Populate();
		}

		base.Open();

		ScenarioManager.LogicEvent("OnOpenMissions", null);
		EventManager.OnScenarioEvent("OpenMissions");
	}
	// ------------------------------------------------------------------------
	public override void Close() {
		base.Close();

		ScenarioManager.LogicEvent("OnCloseMissions", null);
		EventManager.OnScenarioEvent("CloseMissionsWindow");
	}
	#endregion
}
