// What the match-3 scenes hold at load (GameBoardScene, GameBoardChallengeScene, LevelsListScene).
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        // A level: the UI, and the board's objects (its camera, prefab cache, MatchManager with its map
        // loader and board) from their view.
        static void GameBoardScene()
        {
            EventSystem();
            UICanvas();
            Prefab("Prefabs/Match3/GameBoardScene", null);
        }

        static void LevelsListScene()
        {
            UIScene();
        }
    }
}
