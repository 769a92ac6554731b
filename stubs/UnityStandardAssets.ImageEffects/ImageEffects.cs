// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): camera effects that
// draw nothing here; Blur is switched on and off (enabled), ColorEffect keeps the saturation the scripts set.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour { }

    public class ColorEffect : MonoBehaviour
    {
        public float saturationAmount = 1f;
    }
}
