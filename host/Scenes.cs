// The build's scene list, in UIConsts.SCENE_NAMES order, and what each scene holds at load: the root
// objects with the game's real components (the shortest that creates them). Scenes and prefabs are
// not shipped, so this stands in for them.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Scenes
    {
        // UIConsts.SCENE_NAMES, until UIConsts joins the build.
        static readonly string[] SceneNames =
        {
            "StartGameScene", "MainMenu", "VillageScene", "GameBoardScene", "GameBoardChallengeScene", "LevelsListScene",
            "MapeditorScene", "CreditsScene", "TempScene", "SplashScene", "IntroScene", "OutroScene", "EmptyScene"
        };

        public static void Register()
        {
            foreach (var name in SceneNames)
            {
                string scene = name;
                SceneManager.AddToBuild(scene, () => Build(scene));
            }
        }

        static void Build(string scene)
        {
            MainCamera();
            UICanvas();
            EventSystem();
        }

        static GameObject MainCamera()
        {
            var go = new GameObject("Main Camera", typeof(Camera));
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 0, -10);
            return go;
        }

        static GameObject UICanvas(params System.Type[] components)
        {
            var go = new GameObject("UICanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        static GameObject EventSystem() => new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
    }
}
