// Stand-in for the camera image effects (the vintage filter pack and the colour correction curves): components that draw nothing.
using UnityEngine;

namespace VintageImageEffects
{
    public class ImageEffectBase : MonoBehaviour
    {
    }
}

public class ColorCorrectionCurves : MonoBehaviour
{
}
