/*
 * An empty subclass of TPSpriteAnimation that adds no members of its own.
 */
using UnityEngine;

public class TPSpriteAnimationEx : TPSpriteAnimation {
}
