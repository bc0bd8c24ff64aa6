/*
 * Tracks one step of a Task for a player, pairing the static definition in coreData with the
 * player's progress record in playerData. TrackProgress matches an incoming TaskInfo against the
 * definition's action and target types and adds to the stored quantity. When the quantity changes
 * it reports back to the owning Task, through HandleSubTaskComplete once the needed quantity is
 * reached or HandleSubTaskUpdated otherwise.
 */
namespace com.raldaRex.dv8.game
{
    using System;
	using com.raldaRex.dv8.util;
	using com.raldaRex.dv8.vo;

	public class SubTask
    {
        private Task			task;

		private string[]		allTargets;
		private string			iconName;

        public string			description;
		public SubTaskVO		coreData;
        public PlayerSubTaskVO	playerData;

        public SubTask(Task task, SubTaskVO subTaskVO, PlayerSubTaskVO playerData = null)
        {
            this.task = task;
			this.coreData = subTaskVO;
			this.playerData = playerData;

			// With no saved progress a fresh record is created and tied to this subtask's id.
			if (this.playerData == null)
			{
				this.playerData = new PlayerSubTaskVO ();
				this.playerData.subTaskId = this.coreData.id;
			}

			this.iconName = this.coreData.iconClassName.Replace("shop.portrait.", string.Empty);
			// The text key joins both ids, e.g. task 5 with subtask 2 looks up task5_2.
			this.description = LangManager.GetString("task" + task.GetCoreId() + "_" + GetCoreId());

			switch (this.coreData.actionType)
			{
				case "move":
				case "moveToLocation":
					// Only the move action types get a target list, split on spaces; TrackProgress
					// reads it for moveToLocation.
					this.allTargets = this.coreData.targetType.Split(' ');
					break;
			}
        }

		public string GetCoreId()
        {
			return this.coreData.id;
        }

		public int GetPlayerQuantity()
		{
			return this.playerData.quantity;
		}

		public int GetQuantityNeeded()
		{
			return this.coreData.quantityNeeded;
		}

		public string GetIconName (string prefix = "")
        {
			return prefix + this.iconName;
        }

        public void SetCompleted(bool bCompleted)
        {
            if (bCompleted)
            {
				this.playerData.completed = 1;
            }
            else
            {
				this.playerData.completed = 0;
            }
        }

		public bool IsCompleted()
		{
			return this.playerData.completed != 0;
		}

        /// <summary>
        /// Tracks the progress of the task and updates any task progress and checks for sub-task completion
        /// </summary>
        /// <param name="taskInfo"> </param>
        /// <returns>If progress was made in the sub-task.</returns>
        public bool TrackProgress(TaskInfo taskInfo)
        {
            string actionType = taskInfo.actionType;
			string targetName = taskInfo.targetName;
            string targetType = taskInfo.targetType;
			string targetNameAlt = taskInfo.altTargetName;
			string targetTypeAlt = taskInfo.altTargetType;

            // The quantity before this event is kept so a change can be detected after whichever
            // branch runs.
            int playerQuantity = this.playerData.quantity;
            int quantityDelta = 0;

			if (actionType == this.coreData.actionType)
            {
				if (actionType == "moveToLocation")
                {
					for (int i=0; i<this.allTargets.Length; i++)
					{
						var target = this.allTargets[i];
						if (target == targetName)
						{
							quantityDelta = 1;
							break;
						}
					}
				}
                else if (actionType == "upgradeToLevel")
                {
					if (targetName == this.coreData.targetType && targetType == this.coreData.altTargetType)
                    {
                        quantityDelta = 1;
                    }
                }
                else if ((actionType == "loot" || actionType == "resourceCollected"))
                {
					if (targetName == this.coreData.targetType)
					{
						// For these actions targetType carries the amount as text, so a targetType
						// of 25 adds 25.
						quantityDelta = Convert.ToInt32(targetType);
					}
				}
				else if (actionType == "playerResourceTotal")
				{
					// This branch sets the quantity to the player's current resource total instead
					// of adding, so quantityDelta stays 0 and the Task handlers receive 0; a lower
					// total than before still counts as a change.
					var amount = ResourceManager.GetResource(this.coreData.targetType);
					if (amount != -1)
					{
						this.playerData.quantity = amount;
					}
					else
					{
						return false;//-1 is an error condition, return false
					}
				}
                else
                {
					// Any other action matches on target name or type, and when the definition has
					// an alternate target type the alternate name or type must match too; an empty
					// target type counts every event of the action.
					if (targetName == this.coreData.targetType || targetType == this.coreData.targetType)
                    {
						if (string.IsNullOrEmpty(this.coreData.altTargetType) == false)
                        {
							if (targetNameAlt == this.coreData.altTargetType || targetTypeAlt == this.coreData.altTargetType)
                            {
                                quantityDelta = 1;
                            }
                        }
                        else
                        {
                            quantityDelta = 1;
                        }
                    }
					else if (string.IsNullOrEmpty(this.coreData.targetType))//This handles gems_collected.  No targets, just a number
					{
						quantityDelta = 1;
					}
                }
            }

			this.playerData.quantity += quantityDelta;

			// No change means no Task callback and a false result.
			if (playerQuantity == this.playerData.quantity)
			{
				return false;
			}

			// Example: needing 3 with a quantity of 2, a delta of 1 reaches 3 and completes the
			// subtask.
			if (this.playerData.quantity >= this.coreData.quantityNeeded)
			{
                SetCompleted(true);
                task.HandleSubTaskComplete(this, quantityDelta);
			}
			else
			{
                task.HandleSubTaskUpdated(this, quantityDelta);
			}

            return true;
        }
    }
}
