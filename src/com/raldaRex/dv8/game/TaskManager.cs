/*
 * Holds the player's active task list and checks game actions against it and against achievement
 * definitions. SetTaskData must run first, because the other task methods read the list it builds.
 * CheckTasks, CollectTask and SetTaskData mark the list for re-sorting. GetOpenTasks sorts the
 * list lazily before picking tasks, with completed tasks sorted first.
 */
using System.Collections.Generic;
using UnityEngine;

using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
	public static class TaskManager
	{
		private static List<Task> tasks;
		private static bool _requiresResort;

		/// <summary>
		/// Replaces the whole list; a task missing coreData is logged and skipped.
		/// </summary>
		public static void SetTaskData(TaskDataVO[] data)
		{
			tasks = new List<Task>();

			int i = -1, iLen = data.Length;
			while (++i < iLen)
			{
				TaskDataVO td = data[i];
				if (td.coreData == null)
				{
					DBG.Error(L.Log("Task::SetTaskData", "A Task is missing core data. Cannot figure out which task"));
					continue;
				}

				// A task enters the list only if its sortOrder is positive and its reward is not
				// yet collected.
				if (td.coreData.sortOrder > 0 && !td.playerData.collectedReward)
					tasks.Add(new Task(td.coreData, td.playerData));
			}

			_requiresResort = true;
		}

		public static void CheckTasks(string actionType, string targetName = "", string targetType = "")
		{
			CheckTasks(new TaskInfo(){ actionType = actionType, targetName = targetName, targetType = targetType});
		}

		public static void CheckAchievement(string actionName, int amount, string targetType = "", string targetId = "")
		{
			AchievementVO[] achs = GameManager.SetupData.achievements;
			if (achs == null)
				return;

			foreach (AchievementVO ach in achs)
			{
				if (ach.action != actionName)
					continue;

				if (string.IsNullOrEmpty(ach.achievementId))
					continue;

				// An empty targetType or targetId on the achievement acts as a wildcard; otherwise
				// it must match exactly.
				if (!string.IsNullOrEmpty(ach.targetType) && ach.targetType != targetType)
					continue;

				if (!string.IsNullOrEmpty(ach.targetId) && ach.targetId != targetId)
					continue;

				// Incremental achievements advance by amount; others unlock on any match.
				if (ach.incremental)
					GameManager.Google.IncrementAchievement(ach.achievementId, amount);
				else
					GameManager.Google.UnlockAchievement(ach.achievementId);
			}
		}

		public static void CheckTasks(TaskInfo taskInfo)
		{
			SubTask st;
			Task task;

			int i = tasks.Count;
			// Walks the list from the end and checks every task. Each task that a subtask matched
			// and that is now complete raises OnTaskComplete.
			while (i-- > 0)
			{
				task = tasks[i];
				st = task.CheckSubTasks(taskInfo);

				if (st != null && task.IsCompleted())
				{
					_requiresResort = true;
					EventManager.OnTaskComplete(task, st, 1);
				}
			}
		}

		public static int GetCollectable()
		{
			int collectables = 0;
			foreach (Task t in tasks)
			{
				if (t.IsCollectable())
					collectables++;
			}

			return collectables;
		}

		public static void CollectTask(Task task)
		{
			ResourceManager.ServerUpdate("cash", task.GetCash(), false);
			ResourceManager.ServerUpdate("coins", task.GetCoins(), false);
			ResourceManager.ServerUpdate("wood", task.GetHardware(), false);
			ResourceManager.ServerUpdate("xp", task.GetXP(), false);

			AudioManager.PlayUI("TaskCollect");
			_requiresResort = true;
			// Rewards are granted and the task is removed from the list before it is marked
			// collected.
			tasks.Remove(task);
			task.SetCollected();
		}

		public static bool HasTaskList()
		{
			return tasks != null;
		}

		public static List<Task> GetTasks()
		{
			return tasks;
		}

		public static List<Task> GetOpenTasks(bool includeCompleted = false)
		{
			return GetOpenTasks(tasks.Count, includeCompleted);
		}

		public static List<Task> GetOpenTasks(int count, bool includeCompleted = false)
		{
			List<Task> taskList = new List<Task>();

			if (_requiresResort)
			{
				tasks.Sort(SortTaskFunc);
				_requiresResort = false;
			}

			int i = -1, iLen = tasks.Count;
			while (++i < iLen)
			{
				Task t = tasks[i];
				// Completed tasks, which the sort puts first, are each inserted at index 0, so
				// their order reverses: sorted [C1, C2, O1] gives [C2, C1, O1].
				if (!t.IsCompleted())
					taskList.Add(t);
		
				else if (includeCompleted)
					taskList.Insert(0, t);

				// count caps the number of tasks returned; completed tasks count toward it only
				// when they are included.
				if (taskList.Count == count)
					break;
			}

			return taskList;
		}

		private static int SortTaskFunc(Task a, Task b)
		{
			bool ac = a.IsCompleted(), bc = b.IsCompleted();
			// A completed task sorts before an open one; two tasks in the same state compare by
			// sortOrder.
			if (ac || bc)
			{
				if (!bc) return -1;
				if (!ac) return 1;
			}

			return a.coreData.sortOrder.CompareTo(b.coreData.sortOrder);
		}
	}
}
