// What the village scenes hold at load (VillageScene, and IntroScene and OutroScene, loaded on top of it).
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static void VillageScene()
        {
            UIScene();
        }

        static void IntroScene()
        {
        }

        static void OutroScene()
        {
        }
    }
}
