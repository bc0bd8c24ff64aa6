/*
 * An empty MonoBehaviour with no fields or callbacks, so it adds no behaviour.
 */
using UnityEngine;

public class TPAnimationEx : MonoBehaviour {
}
