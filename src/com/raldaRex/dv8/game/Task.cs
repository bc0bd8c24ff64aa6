namespace com.raldaRex.dv8.game
{
	using System.Collections.Generic;
	using com.raldaRex.dv8.util;
	using com.raldaRex.dv8.vo;

	/// <summary>
	/// This class represents a specific task and all of it's properties.  It compares the player data to the actual core
	/// data in order to determine the progress the player has made within the task.  This class is what will track all
	/// of the progress of the subtasks.  There should only ever be one instance of this class per player data task.
	/// </summary>
	public class Task
	{
		public PlayerTaskVO			playerData;
		public TaskVO				coreData;

		private int					subTasksCompleted;
		private List<SubTask>		subTasks;

		private string				iconName;
		public string				description;
		public string				title;

		private bool				selected;
		private bool				isInvalid;

		public Task(TaskVO taskVO, PlayerTaskVO playerVO)
		{
			this.coreData = taskVO;
			this.playerData = playerVO;

			this.subTasks = new List<SubTask>();
			this.title = LangManager.GetString("task" + this.coreData.id);

			// The title is built before this null check, so a null coreData throws above it.
			if (this.coreData == null)
			{
				return;
			}
			else if (string.IsNullOrEmpty(this.coreData.iconClassName))
			{
				this.isInvalid = true;
				return;
			}

			this.iconName = this.coreData.iconClassName.Replace("shop.portrait.", string.Empty);
			this.description = LangManager.GetString("task" + this.coreData.id + "desc");

			// On a length mismatch no subtasks are built and the task is marked invalid, so
			// IsCompleted returns false.
			if (this.playerData.subTasks.Length != this.coreData.subTasks.Length)
			{
				GameUtil.Error("There has been a task and subtask mis-match that is causing an error!");
				this.isInvalid = true;
				return;
			}

			for (int i = 0; i < this.coreData.subTasks.Length; i++)
			{
				// Subtasks are matched to player records by position, not by id.
				SubTask subTask = new SubTask(this, this.coreData.subTasks[i], this.playerData.subTasks[i]);
				this.subTasks.Add(subTask);
				if (subTask.IsCompleted() == true)
				{
					++this.subTasksCompleted;
				}
			}
		}

		public string GetIconName(string prefix = "")
		{
			return prefix + this.iconName;
		}

		public bool IsCompleted()
		{
			// The count only goes up, with no upper limit, so greater-than-or-equal is used.
			return !this.isInvalid && this.subTasksCompleted >= this.subTasks.Count;
		}

		public bool IsCollectable()
		{
			if (IsDisplayed() == true && IsCompleted() == true && HasCollected() == false) return true;
			return false;
		}

		public List<SubTask> GetSubTasks()
		{
			return this.subTasks;
		}

		public int GetSubTasksCompleted()
		{
			return this.subTasksCompleted;
		}

		public void SetSelected(bool bSelected)
		{
			this.selected = bSelected;
		}

		public bool IsSelected()
		{
			return this.selected;
		}

		public bool IsDisplayed()
		{
			// A sort order of zero or less hides the task and keeps its reward from being
			// collected.
			return this.coreData.sortOrder > 0;
		}

		public bool HasCollected()
		{
			return this.playerData.collectedReward;
		}

		public void SetCollected()
		{
			this.playerData.collectedReward = true;
			EventManager.OnScenarioEvent("TaskCollected", this);
		}

		public string GetServerId()
		{
			return this.playerData.id;
		}

		public string GetCoreId()
		{
			return this.coreData.id;
		}

		/// <summary>
		/// Gets the number of coins that this task will reward the user
		/// </summary>
		/// <returns> The # of coins that the task will reward.</returns>
		public int GetCoins()
		{
			return this.coreData.coins;
		}

		/// <summary>
		/// Gets the number of gems that this task will reward the user
		/// </summary>
		/// <returns> The # of gems that the task will reward.</returns>
		public int GetCash()
		{
			return this.coreData.cash;
		}

		/// <summary>
		/// The hardware reward is read from the wood field.
		/// </summary>
		public int GetHardware()
		{
			return this.coreData.wood;
		}

		/// <summary>
		/// Gets the number of xp that this task will reward the user
		/// </summary>
		/// <returns> The # of xp that the task will reward.</returns>
		public int GetXP()
		{
			return this.coreData.xp;
		}

		/// <summary>
		/// Checks this tasks sub-tasks for a match against the task info triggered by an event.
		/// </summary>
		/// <param name="taskInfo"> </param>
		/// <returns></returns>
		public SubTask CheckSubTasks(TaskInfo taskInfo)
		{
			SubTask updatedSubTask = null;

			if (IsCompleted() == true)
			{
				return updatedSubTask;
			}

			foreach (SubTask subTask in this.subTasks)
			{
				// Every open subtask sees the event, but only the last one that changed is
				// returned.
				if (subTask.IsCompleted() == false && subTask.TrackProgress(taskInfo) == true)
				{
					// Task id's don't matter.  There is only 1 task per data element set.  They cannot be
					//  duplicated by ID on the server in the users task list.
					updatedSubTask = subTask;
				}
			}

			return updatedSubTask;
		}

		public void HandleSubTaskUpdated(SubTask subTask, int amount)
		{
			EventManager.OnTaskUpdated(this, subTask, amount);
		}

		public void HandleSubTaskComplete(SubTask subTask, int amount)
		{
			this.subTasksCompleted++;
			EventManager.OnTaskUpdated(this, subTask, amount);
		}

	}
}
