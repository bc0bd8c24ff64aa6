/*
 * An empty subclass of TPStaticSprite that adds no members of its own.
 */
using UnityEngine;

public class TPStaticSpriteEx : TPStaticSprite {
}
