// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.BlurOptimized (camera blur image
// effect): a component whose `enabled` switch the game toggles; nothing is drawn headless.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
    }
}
