// Stands in for the PoolManager plug-in: named pools of spawned instances that are switched off and reused instead of destroyed.
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
    public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
}

/// <summary>The pools by name; the indexer throws KeyNotFoundException for a name never created.</summary>
public class SpawnPoolsDict
{
    private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

    public SpawnPool this[string poolName]
    {
        get { return pools[poolName]; }
    }

    /// <summary>Makes a new empty pool under that name, in place of any earlier one.</summary>
    public SpawnPool Create(string poolName)
    {
        SpawnPool pool = new SpawnPool();
        pools[poolName] = pool;
        return pool;
    }
}

/// <summary>
/// Spawn gives a despawned instance of the prefab when there is one (one destroyed meanwhile is
/// dropped), else a new copy made with Instantiate; either way it is switched on. Despawn switches an
/// instance of this pool off and keeps it for the next Spawn of its prefab; other objects are left
/// alone.
/// </summary>
public class SpawnPool
{
    private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
    private readonly Dictionary<Transform, Stack<Transform>> despawned = new Dictionary<Transform, Stack<Transform>>();
    private readonly HashSet<Transform> spawned = new HashSet<Transform>();

    public Transform Spawn(Transform prefab)
    {
        Transform instance = null;
        Stack<Transform> waiting;
        if (despawned.TryGetValue(prefab, out waiting))
        {
            while (instance == null && waiting.Count > 0)
            {
                instance = waiting.Pop();
            }
        }

        if (instance == null)
        {
            GameObject copy = Object.Instantiate(prefab.gameObject);
            instance = copy.transform;
            prefabOf[instance] = prefab;
        }

        spawned.Add(instance);
        instance.gameObject.SetActive(true);
        return instance;
    }

    public void Despawn(Transform instance)
    {
        if (!spawned.Remove(instance))
        {
            return;
        }

        instance.gameObject.SetActive(false);
        Transform prefab = prefabOf[instance];
        Stack<Transform> waiting;
        if (!despawned.TryGetValue(prefab, out waiting))
        {
            waiting = new Stack<Transform>();
            despawned[prefab] = waiting;
        }
        waiting.Push(instance);
    }

    public bool IsSpawned(Transform instance)
    {
        return spawned.Contains(instance);
    }
}
