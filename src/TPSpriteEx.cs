/*
 * An empty subclass of TPSprite that adds no members of its own.
 */
using UnityEngine;

public class TPSpriteEx : TPSprite {
}
