using UnityEngine;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;

/// <summary>
/// Registers this game's schema and UI and creates the video ad controller in Awake.
/// </summary>
public class Initializer : CachedMB {

    /// <summary>
    /// Sets up the game to use the modern wars schema and UI classes
    /// </summary>
    public void Awake()
    {
        GameManager.SetupSchema(new ModernWarsSchema(), new ModernWarsUI());
        SupersonicAdController.Create();
    }
}
