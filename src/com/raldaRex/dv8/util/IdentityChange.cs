/*
 * Holds an editable copy of the local player's identity. The constructor snapshots the avatar
 * name, base name and alliance id from shared game data, and reads the avatar id only on the
 * player's own map. Callers edit the fields, and SaveData writes them back. The static methods
 * read and set a shared flag and cost without needing an instance.
 */
using UnityEngine;

using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.util
{
	public class IdentityChange
	{
		public string avatarName;
		public string baseName;
		public Color primary;
		public Color secondary;
		public int allianceId;
		public int avatarId;

		public IdentityChange()
		{
		 	avatarName = GameManager.RefreshData.avatarName;
			baseName = GameManager.PlayerData.kingdomName;
			allianceId = PlayerManager.GetLocalAllianceId();

			// Match avatar name with id
			if ( MapManager.IsLocalPlayersMap() )
			{
				// Off the player's own map, avatarId keeps its default 0; SaveData checks the same
				// condition again at save time before applying it.
				avatarId = MapManager.GetAvatar().ClientAvatarId();
			}
		}

		public static bool HasChanged()
		{
			return GameManager.PlayerData.hasChangedIdentity;
		}

		public static int GetChangeCost()
		{
			return GameManager.SetupData.identityChangeCost;
		}

		public static void SetChanged()
		{
			GameManager.PlayerData.hasChangedIdentity = true;
		}

		/// <summary>
		/// The reset methods drop an unsaved edit by rereading the shared value.
		/// </summary>
		public void ResetAvatarName()
		{
			avatarName = GameManager.RefreshData.avatarName;
		}

		public void ResetBaseName()
		{
			baseName = GameManager.PlayerData.kingdomName;
		}

		public void SaveData()
		{
			GameManager.RefreshData.avatarName = avatarName;
			GameManager.PlayerData.kingdomName = baseName;

			MapManager.PlayerMap.allianceId = allianceId;

			if ( MapManager.IsLocalPlayersMap() )
			{
				MapManager.GetAvatar().SetAvatarId(avatarId);
			}
		}
	}
}
