using System.Collections.Generic;
using UnityEngine;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
    /// <summary>
    /// This is the manager of player IDs
    /// It tracks players as objects
    /// </summary>
    public static class PlayerManager
    {
        //------------
        //Fields
        //------------

        /// <summary>
        /// The list of players
        /// </summary>
        static Dictionary<string, MapPlayerVO> playerList;

        /// <summary>
        /// The player for the local player
        /// </summary>
        static string localPlayerId;

        //------------
        //Method
        //------------

        /// <summary>
        /// Static constructor
        /// </summary>
        static PlayerManager()
        {
            // Runs once before first use, so playerList is never null by the time any method reads
            // it.
            ResetPlayerList();
        }

        /// <summary>
        /// Get the local player ID
        /// </summary>
        public static string GetLocalPlayerId()
        {
            return localPlayerId;
        }

        /// <summary>
        /// Get the list of players
        /// </summary>
        public static Dictionary<string, MapPlayerVO> GetPlayers()
        {
            return playerList;
        }

        /// <summary>
        /// Set the local player id
        /// </summary>
        public static void SetLocalPlayerId( string playerId )
        {
            localPlayerId = playerId;
        }

        /// <summary>
        /// Get the name of the player. This DOES do Locals.
        /// </summary>
        public static string GetName( string playerId )
        {
            // The map owner's name comes from the live avatar first, so a rename shows up before
            // the stored player record is refreshed.
            string mapId = MapManager.GetMapPlayerId();
            if ( mapId == playerId ) {
                AvatarObject ao = MapManager.GetAvatar();
                if ( ao != null )
                    return ao.PlayerAvatar.name;
            }

            // Falls back to the tracked record when the id is not the map owner or the avatar is
            // not loaded yet.
            if ( playerList.ContainsKey( playerId ) ) {
                return playerList[playerId].name;
            }

            // Unknown ids get a fixed placeholder instead of null, so callers can print the result
            // directly.
            return "Unknown";
        }

        /// <summary>
        /// Empty the list
        /// </summary>
        public static void ResetPlayerList()
        {
            playerList = new Dictionary<string, MapPlayerVO>();
        }

        /// <summary>
        /// Is this the name of the local player
        /// </summary>
        public static bool IsLocalPlayer( string playerId )
        {
            return localPlayerId == playerId;
        }

        /// <summary>
        /// Get the name of the local player
        /// </summary>
        public static string GetLocalName()
        {
            // Reads from refresh data, not from playerList, so the local name is available even
            // when the local player was never added.
            return GameManager.RefreshData.avatarName;
        }

        /// <summary>
        /// Do these two players belong to the same alliance?
        /// </summary>
        public static bool IsSameAlliance( string firstId, string secondId )
        {
            // A player always counts as allied with itself, even with no alliance; this check must
            // come before the zero test below.
            if ( firstId == secondId )
                return true;

            int firstAllianceId = FindAllianceId( firstId );
            int secondAllianceId = FindAllianceId( secondId );
            // Zero means no alliance, so two players who both have none are not treated as allies.
            if ( firstAllianceId == 0 || secondAllianceId == 0 )
                return false;

            return firstAllianceId == secondAllianceId;
        }

        /// <summary>
        /// Get the alliance ID of the local player
        /// </summary>
        public static int GetLocalAllianceId()
        {
            return GameManager.PlayerData.allianceId;
        }

        /// <summary>
        /// Get the alliance ID of the map player
        /// </summary>
        public static int GetMapAllianceId()
        {
            // Zero is returned when no map is loaded, matching the no-alliance value used by
            // FindAllianceId.
            if ( MapManager.ThisMap == null )
                return 0;

            return MapManager.ThisMap.allianceId;
        }

        /// <summary>
        /// Is this player in the local player's alliance
        /// </summary>
        public static bool IsInLocalAlliance( string targetId )
        {
            return IsSameAlliance( localPlayerId, targetId );
        }

        /// <summary>
        /// Is this player in the map player's alliance
        /// </summary>
        public static bool IsInMapAlliance( string targetId )
        {
            // With no map loaded nobody is in the map alliance, not even the map owner.
            if ( MapManager.ThisMap == null )
                return false;

            return IsSameAlliance( MapManager.ThisMap.playerId, targetId );
        }

        /// <summary>
        /// Find a player's alliance
        /// </summary>
        public static int FindAllianceId( string playerId )
        {
            // A tracked record takes priority over the local player's own data when the local
            // player is also in the list.
            if ( playerList.ContainsKey( playerId ) ) {
                return playerList[playerId].allianceId;
            }
            else if ( localPlayerId == playerId ) {
                return GetLocalAllianceId();
            }
            else {
                // Unknown players report zero, which IsSameAlliance reads as no alliance.
                return 0;
            }
        }

        /// <summary>
        /// Find the player
        /// </summary>
        public static MapPlayerVO GetMapPlayer()
        {
            string mapPlayerId = MapManager.GetMapPlayerId();
            if ( playerList.ContainsKey( mapPlayerId ) ) {
                return playerList[mapPlayerId];
            }
            return null;
        }

        /// <summary>
        /// Add a player as a attack player info object
        /// </summary>
        public static void AddPlayer( PlayerAttackInfoVO attackInfo )
        {
            // Copies only the fields a map player record needs, making a new record that replaces
            // any existing entry for this id.
            AddPlayer( new MapPlayerVO() {
                paletteColor = attackInfo.paletteColor,
                allianceId = attackInfo.allianceId,
                playerId = attackInfo.playerId,
                avatarId = attackInfo.avatarId,
                name = attackInfo.name
            } );
        }

        /// <summary>
        /// Track a player's alliance and update the UI accordingly
        /// </summary>
        public static void SetAlliance( string playerId, int allianceId )
        {
            //Player
            if ( IsLocalPlayer( playerId ) ) {
                // The local alliance is kept in both the player data and the player's own map, so
                // both must be set together.
                GameManager.PlayerData.allianceId = allianceId;
                MapManager.PlayerMap.allianceId = allianceId;
            }

            //Map player
            if ( MapManager.GetMapPlayerId() == playerId ) {
                // The map owner may be someone else, so the shown map's copy is updated
                // separately.
                MapManager.ThisMap.allianceId = allianceId;
            }


            // Players not already tracked are not added here; only existing records get the new
            // alliance.
            if ( playerList.ContainsKey( playerId ) ) {
                playerList[playerId].allianceId = allianceId;
            }
            // The event fires after every copy is updated, so listeners read the new alliance.
            EventManager.OnScenarioEvent( EventManager.PLAYER_CHANGE_ALLIANCE, playerId );

            GameManager.UpdateAlertMode();
        }

        /// <summary>
        /// Find the player
        /// </summary>
        public static MapPlayerVO FindPlayer( string playerId )
        {
            if ( playerList.ContainsKey( playerId ) ) {
                return playerList[playerId];
            }

            return null;
        }

        /// <summary>
        /// Add another player to the list
        /// Includes avatarId verification
        /// </summary>
        public static void AddPlayer( MapPlayerVO player )
        {
            string id = player.playerId;

            if ( playerList.ContainsKey( id ) ) {
                // An incoming record with no avatar keeps the avatar already known for this
                // player, so partial updates do not clear it.
                string avatarId = playerList[id].avatarId;
                if ( string.IsNullOrEmpty( player.avatarId ) )
                    player.avatarId = avatarId;
            }

            // Adding a known id overwrites the old record instead of throwing, unlike
            // Dictionary.Add.
            playerList[ player.playerId ] = player;
            DBG.Warning( L.Log( "Player::AddPlayer", "A new player has been added: " + player.name ) );
        }
    }
}
