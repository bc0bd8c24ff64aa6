/*
 * Extends TPSpriteTexture with one serializable TPFlags record holding a name, amount and unit.
 */
using UnityEngine;

[System.Serializable]
public class TPFlags {
    public string name;
    public int amount;
    public IngredientUnit unit;
}

public class TPSpriteTextureEx : TPSpriteTexture {
    public TPFlags flags;
}
