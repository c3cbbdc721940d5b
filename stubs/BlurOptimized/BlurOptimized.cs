// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.BlurOptimized (camera blur image
// effect): a component whose settings are kept and whose `enabled` switch the game toggles; nothing is
// drawn headless.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        [Range(0, 2)] public int downsample = 1;
        [Range(0.0f, 10.0f)] public float blurSize = 3.0f;
        [Range(1, 4)] public int blurIterations = 2;
    }
}
