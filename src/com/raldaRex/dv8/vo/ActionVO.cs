/*
 * One player action with type, action, id, time and a keyed value map that ActionRequestVO
 * serializes and signs. Typed getters return 0, empty or false for missing keys.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
    public class ActionVO : VOBase, IVOIn
    {
        public Dictionary<string, object> values;

        public string logData;

        public string playerId;

        public string type;
        public string action;
        public string id;
        public int time;

        /// <summary>
        /// new ActionVO() with no arguments resolves to the parameterless overload, so that form
        /// sets neither playerId nor a time value.
        /// </summary>
        public ActionVO(string type = null, string action = null, string id = null, int time = 0)
        {
            playerId = PlayerManager.GetLocalPlayerId();
            values = new Dictionary<string, object>();
            this.type = type;
            this.action = action;
            this.time = time;
            this.id = id;

            // Time is also stored as a value, so it is serialized and signed.
            AddValue("time", time);
        }

        public ActionVO()
        {
            values = new Dictionary<string, object>();
        }

        /// <summary>
        /// An existing key is replaced.
        /// </summary>
        public void AddValue(string key, object value)
        {
            values[key] = value;
        }

        public bool HasValue(string key)
        {
            return values.ContainsKey(key);
        }

        public string GetString(string key)
        {
            if(!HasValue(key))
                return string.Empty;

            return System.Convert.ToString(values[key]);
        }

        public uint GetUint(string key)
        {
            if(!HasValue(key))
                return 0;

            return System.Convert.ToUInt32(values[key]);
        }

        public float GetFloat(string key)
        {
            if(!HasValue(key))
                return 0;

            return System.Convert.ToSingle(values[key]);
        }

        /// <summary>
        /// Present values that cannot be converted make the Convert call throw.
        /// </summary>
        public int GetInt(string key)
        {
            if(!HasValue(key))
                return 0;

            return System.Convert.ToInt32(values[key]);
        }

        public bool GetBool(string key)
        {
            if(!HasValue(key))
                return false;

            return System.Convert.ToBoolean(values[key]);
        }

        public VOBase GetVO(string key)
        {
            // A value that is not a VOBase makes the cast throw.
            if(!HasValue(key))
                return null;

            return (VOBase) values[key];
        }

        public bool HasProcessed()
        {
            // Other players' actions never count as processed, whatever their flag.
            if(!PlayerManager.IsLocalPlayer(playerId))
                return false;

            return GetBool("processed");
        }

        void IVOIn.PopulateFromSFObject(ISFSObject data)
        {
            base.PopulateFromSFObject(data);
        }
    }
}
