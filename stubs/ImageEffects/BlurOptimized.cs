// Stand-in for Standard Assets' BlurOptimized camera image effect (UnityStandardAssets.ImageEffects): plain, no rendering.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>Blurs the camera's image by blurSize while enabled; here only the settings are kept.</summary>
    public class BlurOptimized : MonoBehaviour
    {
        public float blurSize = 3f;
    }
}
