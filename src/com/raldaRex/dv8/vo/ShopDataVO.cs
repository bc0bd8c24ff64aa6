/*
 * Counts the objects the player owns, per object type. It keeps one dictionary per type, keyed by
 * the type string joined to the object id with the count as the value. AddAmount and the
 * two-argument GetCount go through GetDictionary, which creates a missing dictionary on demand.
 * The one-argument GetCount reads the fields directly and totals the counts for every id in that
 * type's SetupDataVO catalogue.
 */
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using com.raldaRex.dv8.game;
using UnityEngine;

namespace com.raldaRex.dv8.vo
{
public class ShopDataVO : VOBase, IVOIn
{
	public int timeReceived;

	/// <summary>
	/// Values are boxed objects, so every read goes through Convert.ToInt32.
	/// </summary>
	public Dictionary<string, object> contributors;
	public Dictionary<string, object> decorations;
	public Dictionary<string, object> spawnpads;
	public Dictionary<string, object> factories;
	public Dictionary<string, object> explosives;
	public Dictionary<string, object> teleporters;
	public Dictionary<string, object> traps;
	public Dictionary<string, object> silos;
	public Dictionary<string, object> units;
    public Dictionary<string, object> terrain;

	public ShopDataVO()
	{}

	/// <summary>
	/// Maps each of the ten known type strings to its dictionary and creates the dictionary if it
	/// is null. Any other type returns null.
	/// </summary>
	public Dictionary<string, object> GetDictionary(string type)
	{
		if (type == "contributor")
		{
			if(contributors == null) contributors = new Dictionary<string, object>();
			return contributors;
		}

		if (type == "decoration")
		{
			if(decorations == null) decorations = new Dictionary<string, object>();
			return decorations;
		}

		if (type == "spawnpad")
		{
			if(spawnpads == null) spawnpads = new Dictionary<string, object>();
			return spawnpads;
		}

		if (type == "explosive")
		{
			if(explosives == null) explosives = new Dictionary<string, object>();
			return explosives;
		}

		if (type == "factory")
		{
			if(factories == null) factories = new Dictionary<string, object>();
			return factories;
		}

		if (type == "teleporter")
		{
			if(teleporters == null) teleporters = new Dictionary<string, object>();
			return teleporters;
		}

		if (type == "trap")
		{
			if(traps == null) traps = new Dictionary<string, object>();
			return traps;
		}

		if (type == "silo")
		{
			if(silos == null) silos = new Dictionary<string, object>();
			return silos;
		}

		if (type == "unit")
		{
			if(units == null) units = new Dictionary<string, object>();
			return units;
		}

	    if (type == "terrain")
	    {
	        if(terrain == null) terrain = new Dictionary<string, object>();
	        return terrain;
	    }

		return null;
	}

	/// <summary>
	/// Adds to the stored count for one object. An unknown type logs an error and changes nothing.
	/// </summary>
	public void AddAmount(string type, string id, int amount)
	{
		Dictionary<string, object> dict = GetDictionary(type);
		if (dict == null)
		{
			DBG.Error("ShopDataVO::AddAmount", "Cannot find ShopData dictionary for " + type + "!");
			return;
		}

		// Keys join type and id with no separator: type "unit" and id "42" give "unit42". The same
		// rule is used in both GetCount methods.
		string key = type + id;
		if (dict.ContainsKey(key))
		{
			// A negative amount lowers the count. A key not yet present starts at the amount
			// itself.
			dict[key] = System.Convert.ToInt32(dict[key]) + amount;
		}
		else
		{
			dict[key] = amount;
		}
	}

	private static Dictionary<string, int> uf=null;
    /// <summary>
    /// Returns 0 for an unknown type or for an id that was never counted.
    /// </summary>
    public int GetCount(string type, string id)
	{
		Dictionary<string, object> dict = GetDictionary(type);
		if (dict == null)
		{
			return 0;
		}

		string key = type + id;

        if (dict.ContainsKey(key))
        {
            return System.Convert.ToInt32(dict[key]);
        }

        return 0;
	}

    /// <summary>
    /// Unlike GetDictionary, a null dictionary here returns 0 and is not created. An unknown type
    /// or a missing setup catalogue also gives 0.
    /// </summary>
    public int GetCount(string type)
    {
        Dictionary<string, object> dict = null;
        GridObjectVO[] data = null;
        SetupDataVO setupData = GameManager.SetupData;

        int ret = 0;

        switch(type)
        {
            case "contributor": data = setupData.contributors; dict = contributors; break;
            case "decoration":  data = setupData.decorations;  dict = decorations;  break;
            case "spawnpad":    data = setupData.spawnpads;    dict = spawnpads;    break;
            case "explosive":   data = setupData.explosives;   dict = explosives;   break;
            case "factory":     data = setupData.factories;    dict = factories;    break;
            case "teleporter":  data = setupData.teleporters;  dict = teleporters;  break;
            case "trap":        data = setupData.traps;        dict = traps;        break;
            case "silo":        data = setupData.silos;        dict = silos;        break;
            case "unit":        data = setupData.units;        dict = units;        break;
            case "terrain":     data = setupData.terrain;      dict = terrain;      break;
            default: return 0;
        }

        if (data == null || dict == null)
        {
            return 0;
        }
        
        // Only ids found in the setup catalogue are summed. With units [a, b] and dict {"unita":
        // 2, "unitb": 3}, the result is 5.
        for(int i=0;i<data.Length;i++)
        {
            string key = type + data[i].id;
            if (dict.ContainsKey(key))
            {
                ret += System.Convert.ToInt32(dict[key]);
            }
        }

        return ret;
    }

	void IVOIn.PopulateFromSFObject(ISFSObject data)
	{
		PopulateFromSFObject(data);
	}
}
}
