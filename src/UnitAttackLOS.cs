/*
 * Holds three line renderers and a reticule particle system. Its lifecycle hooks and Setup, which
 * takes an attacker, a target and an optional obstruction, have empty bodies.
 */
using UnityEngine;
using com.raldaRex.dv8;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;

public class UnitAttackLOS : CachedMB
{
    public LineRenderer inRange, fallOff, transition;
    public ParticleSystem reticule;

    public void Start()
    {
    }

    public void OnDestroy()
    {
    }

    public void OnSpawned()
    {
    }

    public void OnDespawned()
    {
    }

    public void Setup(GridObject attacker, GridObject target, GridObject obstruction = null)
    {
    }
}
