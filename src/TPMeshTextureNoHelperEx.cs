/*
 * An empty subclass of TPMeshTexture that adds no members or requirements.
 */
using UnityEngine;

public class TPMeshTextureNoHelperEx : TPMeshTexture {
}
