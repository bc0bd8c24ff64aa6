/*
 * Adds nothing to TPMeshTexture except requiring a TPHelper component beside it.
 */
using UnityEngine;

[RequireComponent(typeof (TPHelper))]
public class TPMeshTextureEx : TPMeshTexture {
}
