// Stand-in for Cartoon FX Remaster's CartoonFX.CFXR_Effect (particle effect helper component): the game
// only imports it with `using static` and uses none of its members or nested types, so it is a plain
// component with nothing in it (no light, shake or sound is produced headless).
using UnityEngine;

namespace CartoonFX
{
    public class CFXR_Effect : MonoBehaviour
    {
    }
}
