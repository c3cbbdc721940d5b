// Stand-in for Prime31 TransitionKit's Prime31.TransitionKit.TransitionKit (screen transition runner):
// the game's TransitionKitDelegate interface names it as the argument of onScreenObscured, and nothing in
// the game starts a transition, so it is a plain component with no members.
using UnityEngine;

namespace Prime31.TransitionKit
{
    public class TransitionKit : MonoBehaviour
    {
    }
}
