// The build's scene list, in UIConsts.SCENE_NAMES order, and what each scene holds at load: the root
// objects with the game's real components (the shortest that creates them). Scenes and prefabs are
// not shipped, so this stands in for them; a scene's UI is made by its UICanvas' UICreator.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static readonly Dictionary<UIConsts.SCENE_ID, Action> Builders = new Dictionary<UIConsts.SCENE_ID, Action>
        {
            [UIConsts.SCENE_ID.STARTSCENE] = StartGameScene,
            [UIConsts.SCENE_ID.MAINMENU] = () => UIScene(),
            [UIConsts.SCENE_ID.CREDITS_SCENE] = () => UIScene(),
            [UIConsts.SCENE_ID.MATCH3] = GameBoardScene,
            [UIConsts.SCENE_ID.MATCH3_CHALLANGE] = GameBoardChallengeScene,
            [UIConsts.SCENE_ID.DEBUG_LEVELLIST] = LevelsListScene,
            [UIConsts.SCENE_ID.VILLAGE] = VillageScene,
            [UIConsts.SCENE_ID.INTRO_SCENE] = IntroScene,
            [UIConsts.SCENE_ID.OUTRO_SCENE] = OutroScene,
        };

        public static void Register()
        {
            for (int i = 0; i < UIConsts.SCENE_NAMES.Length; i++)
            {
                Builders.TryGetValue((UIConsts.SCENE_ID)i, out var build);
                SceneManager.AddToBuild(UIConsts.SCENE_NAMES[i], build ?? (() => MainCamera()));
            }
        }

        // Scene 0: the start, which boots the game; its object stays across scenes with the loader
        // overlay and the consent window.
        static void StartGameScene()
        {
            MainCamera();
            EventSystem();
            var start = new GameObject("GameStart");
            Prefab("Prefabs/UI/LoaderSplash", start.transform);
            Prefab("Prefabs/UI/GDPRCanvas", start.transform);
            start.AddComponent<GameStart>();
        }

        // A scene whose content is its UI: cameras, the UICanvas with its UICreator, the EventSystem.
        internal static GameObject UIScene()
        {
            MainCamera();
            EventSystem();
            return UICanvas();
        }

        internal static GameObject MainCamera()
        {
            var go = new GameObject("Main Camera", typeof(Camera));
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 0, -10);
            return go;
        }

        internal static GameObject UICanvas()
        {
            var cameraObject = new GameObject("UICamera", typeof(Camera));
            var uiCamera = cameraObject.GetComponent<Camera>();
            uiCamera.orthographicSize = 5.4f;
            uiCamera.depth = 1;
            cameraObject.transform.position = new Vector3(0, 0, -100);
            var go = new GameObject("UICanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            var canvas = go.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = uiCamera;
            var scaler = go.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(UIConsts.DESIGN_RESOLUTION.x, UIConsts.DESIGN_RESOLUTION.y);
            go.AddComponent<UICreator>();
            return go;
        }

        internal static GameObject EventSystem() => new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));

        internal static GameObject Prefab(string path, Transform parent)
        {
            var go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(path), parent, false);
            go.name = path.Substring(path.LastIndexOf('/') + 1);
            return go;
        }
    }
}
