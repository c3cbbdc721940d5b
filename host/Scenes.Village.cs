// What the village scenes hold at load (VillageScene, and IntroScene and OutroScene, loaded on top of it).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        // The village UI's parts under the UICanvas, in drawing order (the paths the game looks up, such as
        // /UICanvas/TopMenuPanel/ButtonInventory and /UICanvas/GemsPanel/GemIcon, are these names).
        static readonly string[] VillageUI = { "TopMenuPanel", "GemsPanel", "ButtonPlayNextLevel", "VillageRoot", "DialogsViewer" };

        // The village: its world (VillageScript first, since the tribute and quest panels look for it
        // when they wake; the walking routes, villagers, tribute wagon and buildings) from its view, and
        // its UI; the scene wires the flow to the dialogue viewer.
        static void VillageScene()
        {
            var canvas = UIScene();
            var village = Prefab("Prefabs/Village/Village", null);
            foreach (var part in VillageUI) Prefab("Prefabs/Village/" + part, canvas.transform);
            village.GetComponent<VillageScript>()._dialogsViewer = canvas.GetComponentInChildren<DialogsViewer>(true);
        }

        // Loaded over the village for a new player; the village waits until the intro marks itself shown.
        static void IntroScene() => Prefab("Prefabs/Village/Intro", OverlayCanvas("IntroCanvas").transform);

        // Loaded over the village when every upgrade is built; it unloads itself.
        static void OutroScene() => Prefab("Prefabs/Village/Outro", OverlayCanvas("OutroCanvas").transform);

        static GameObject OverlayCanvas(string name)
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
            var canvas = go.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 10;
            return go;
        }
    }
}
