/*
 * Shows the current level name from the user settings and switches to the debug level list scene
 * when asked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Random = System.Random;

public class MatchBoardGUI : MonoBehaviour
{

    public Text LevelNameText;

    public void Start()
    {
        LevelNameText.text = Singleton<GameManager>.Instance.Settings.User.GetCurrentLevelName();
    }

    public void ShowLevelSelectScreen()
    {
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
    }
}
