/*
 * Adds nothing to TPMeshSpriteAnimation except requiring a TPMeshTextureNoHelperEx component.
 */
using UnityEngine;

[RequireComponent (typeof (TPMeshTextureNoHelperEx))]
public class TPMeshSpriteAnimationEx : TPMeshSpriteAnimation {
}
