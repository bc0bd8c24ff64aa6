/*
 * Base data for objects placed on the grid: identity, footprint, health, rewards and battle tags.
 * OnLoad turns the "tag:percent" battleModifiers strings into a lookup of fractions and turns
 * battleTypes into a set. GetDamageModifier(string) and IsBattleType read only those built
 * collections, so they find nothing until OnLoad has run.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using com.raldaRex.dv8.game;

    [System.Serializable]
    public class GridObjectVO : VOBase
    {
        public string[] battleModifiers;
        public string[] battleTypes;
        public string id;
        public string name;
        public string description;
        public string libraryName;
        public string className;
        public string lootType;
        public float lineOfSightMod;
        public int timeBonusMin;
        public int timeBonusMax;
        public int numRows;
        public int numCols;
        public int maxHealth;
        public int xpAmount;
        public int lootAmount;
        public int scorePoints;
        protected HashSet<string> _battleTypes;
        protected Dictionary<string, float> _battleModifiers;

        public GridObjectVO()
        {
        }

        public override void OnLoad()
        {
            if (battleModifiers != null)
            {
                _battleModifiers = new Dictionary<string, float>();
                foreach (string s in battleModifiers)
                {
                    // An entry that does not split into exactly two parts is skipped. For example,
                    // "tagA:150" stores tagA as 1.5. A non-numeric value throws FormatException,
                    // and a repeated tag throws ArgumentException from Add.
                    string[] p = s.Split(':');
                    if (p.Length != 2)
                    {
                        continue;
                    }
                    _battleModifiers.Add(p[0], System.Convert.ToSingle(p[1]) / 100.0f);
                }
            }

            // Add object types
            if (battleTypes != null)
            {
                _battleTypes = new HashSet<string>();
                foreach (string s in battleTypes)
                {
                    _battleTypes.Add(s);
                }
            }
        }


        /// <summary>
        /// Returns the stored fraction for tagName. Returns 0 when modifiers were never built or
        /// the tag is absent.
        /// </summary>
        public float GetDamageModifier(string tagName)
        {
            if (_battleModifiers == null)
            {
                return 0;
            }

            if (_battleModifiers.ContainsKey(tagName))
            {
                return _battleModifiers[tagName];
            }

            return 0;
        }

        /// <summary>
        /// Scans the target's raw battleTypes array in order and returns the first modifier that
        /// matches. With no modifiers, no target types or no match, it returns 1.
        /// </summary>
        public float GetDamageModifier(GridObjectVO target)
        {
            if (_battleModifiers == null)
            {
                return 1;
            }

            if (target.battleTypes != null)
            {
                foreach (string s in target.battleTypes)
                {
                    if (_battleModifiers.ContainsKey(s))
                    {
                        return _battleModifiers[s];
                    }
                }
            }

            return 1;
        }

        public bool IsBattleType(string tagName)
        {
            if (_battleTypes == null)
            {
                return false;
            }

            return _battleTypes.Contains(tagName);
        }

        public virtual GridObject CreatePrefab()
        {
            return null;
        }

        public virtual string GetName()
        {
            return LangManager.GetString(name);
        }

        /// <summary>
        /// Looks up a localized string under "friendlyType_" followed by this object's type().
        /// </summary>
        public virtual string GetFriendlyType()
        {
            return LangManager.GetString("friendlyType_" + type());
        }

        /// <summary>
        /// The description key is name with "Desc" appended.
        /// </summary>
        public virtual string GetDescription()
        {
            return LangManager.GetString(name + "Desc");
        }
    }
}
