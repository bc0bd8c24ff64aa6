/*
 * Holds the wall's destroyed, completed and repairing states and its upgrades, and in Awake
 * deactivates each direct child of the piece.
 */
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using UnityEngine;

[AddComponentMenu("RaldaRex/Game Objects/WallPiece")]
public class WallPiece : CachedMB
{
    public StateStruct destroyedState;
    public StateStruct completedState;
    public StateStruct repairingState;
    public UpgradeStruct[] upgrades;

    public void Awake()
    {
        foreach(Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }        
    }
}
