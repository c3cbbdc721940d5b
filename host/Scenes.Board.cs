// What the match-3 scenes hold at load (GameBoardScene, GameBoardChallengeScene, LevelsListScene).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        // A level: the UI (with the cave meter and the cave's end window, which have no form id), the
        // board's objects (its camera, prefab cache, MatchManager with its map loader and board, the cave
        // floor) from their view, the debug overlay with the level's name and the way to the level list,
        // and, while cheats are on (MatchCheats.IsCheatEnabled), the cheat panel.
        static void GameBoardScene()
        {
            var canvas = Level();
            Prefab("Prefabs/Match3/CaveMeter", canvas.transform);
            Prefab("Prefabs/Match3/CaveStatisticWindow", canvas.transform);
        }

        // A challenge level: as a level, with the challenge's end window and its play window (which
        // has no form id).
        static void GameBoardChallengeScene()
        {
            var canvas = Level();
            Prefab("Prefabs/Match3/ChallengeStatisticWindow", canvas.transform);
            Prefab("Prefabs/Match3/ChallengePlayWindow", canvas.transform);
        }

        static GameObject Level()
        {
            EventSystem();
            var canvas = UICanvas();
            Prefab("Prefabs/Match3/GameBoardScene", null);
            // The minigame boards map the mouse into the scene's root "Canvas" (GameObject.Find("Canvas")).
            new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            var gui = Prefab("Prefabs/Match3/MatchBoardGUI", null).GetComponent<MatchBoardGUI>();
            gui.transform.Find("LevelsListButton").GetComponent<Button>().onClick.AddListener(gui.ShowLevelSelectScreen);
            if (MatchCheats.IsCheatEnabled) Prefab("Prefabs/Match3/CheatPanel", canvas.transform);
            return canvas;
        }

        // The debug level list: its buttons are made by LevelsListGUI, placed in screen pixels.
        static void LevelsListScene()
        {
            var canvas = UIScene();
            canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            var list = new GameObject("LevelsList", typeof(RectTransform), typeof(LevelsListGUI));
            list.transform.SetParent(canvas.transform, false);
        }
    }
}
