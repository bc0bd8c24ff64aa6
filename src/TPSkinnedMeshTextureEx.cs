/*
 * Adds nothing to TPSkinnedMeshTexture except requiring a TPHelper component beside it.
 */
using UnityEngine;

[RequireComponent(typeof (TPHelper))]
public class TPSkinnedMeshTextureEx : TPSkinnedMeshTexture {
}
