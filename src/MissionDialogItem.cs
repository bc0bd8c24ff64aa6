using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;

/// <summary>
/// One mission row: title, description, progress over all of its sub tasks and the collect button,
/// which shows once the mission can be collected.
/// </summary>
public class MissionDialogItem : MonoBehaviour {
	[Header("Details")]
	public Text titleText;
	public Text descriptionText;
	public Text progressText;
	public Image progressBar;

	[Header("Collect")]
	public Button collectButton;

	private Task _task;

	public void SetData(Task task) {
		_task = task;

		titleText.text = task.title;
		descriptionText.text = task.description;

		UIManager.SetOnClick(collectButton, (Button btn) => {
			OnCollect();
		});

		collectButton.gameObject.SetActive(false);
		UpdateProgress();

		if (task.IsCollectable()) {
			SetCollectable();
		}
	}

	/// <summary>
	/// Sums the sub tasks, so two sub tasks at 3 of 5 and 1 of 1 show 4/6.
	/// </summary>
	public void UpdateProgress() {
		int current = 0;
		int needed = 0;

		foreach (SubTask subTask in _task.GetSubTasks()) {
			int subNeeded = subTask.GetQuantityNeeded();
			current += Mathf.Min(subTask.GetPlayerQuantity(), subNeeded);
			needed += subNeeded;
		}

		progressText.text = current + "/" + needed;
		progressBar.fillAmount = needed > 0 ? (float)current / (float)needed : 0f;
	}

	public void SetCollectable() {
		collectButton.gameObject.SetActive(true);
	}

	private void OnCollect() {
		if (_task.IsCollectable()) {
			TaskManager.CollectTask(_task);
		}
	}
}
