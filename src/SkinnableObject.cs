/*
 * Replaces the material on the assigned renderer with the given skin material.
 */
using UnityEngine;

public class SkinnableObject : MonoBehaviour
{
    public Renderer skinnableObject;

    public void SetSkin(Material skin)
    {
        skinnableObject.material = skin;
    }
}
