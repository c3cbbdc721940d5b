/*
 * Shows a challenge dialog that tells the player how many moves are left. It subscribes to dialog
 * events only when the current scene is the match-3 challenge scene, and OnDestroy unsubscribes
 * under the same flag. Start polls every 0.5 seconds until the board data exists and is
 * initialized, then fills both texts and hides the canvas group. A "show" event fades the dialog
 * in and may queue tutorials, and an "update" event recomputes the moves left.
 */
using UnityEngine;
using UnityEngine.UI;

public class AmadeusChellenge : MonoBehaviour
{
    public CanvasGroup CanvasGroup;
    public Text BubbleText;
    public Text MovesText;
    /// <summary>
    /// Fixed in Awake so that subscribing and unsubscribing always match.
    /// </summary>
    private bool _enabled;
    void Awake()
    {
        _enabled = Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3_CHALLANGE;
        
        if (_enabled)
            EventManager.OnEventToAmadeusDialog += OnEventToAmadeusDialog;
        
    }
    
    void OnDestroy()
    {
        if (_enabled)
            EventManager.OnEventToAmadeusDialog -= OnEventToAmadeusDialog;
    }

    private void OnEventToAmadeusDialog(EventData e)
    {
        // The payload must carry a string "command" entry, or the cast or lookup fails.
        string command =  (string)e.Data["command"];
        if (command == "show")
        {
            MatchHelperTools.FadeInCanvasGroup(CanvasGroup, 0.5f);
            if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("22") &&  Singleton<GameManager>.Instance.Player.MatchBoardData.LevelType == LevelType.Challenge)
            {
                Singleton<GameManager>.Instance.ShowTutorialDelayed("22",0.5f);
            }

            // Each tutorial is queued only if the user has not seen it, and they get different
            // delays.
            if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("7") && Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber==11)
            {
                Singleton<GameManager>.Instance.ShowTutorialDelayed("7",0.6f);
            }
        }
        else if (command == "update")
        {
            int movesLeft = Singleton<GameManager>.Instance.Player.MatchBoardData.FewestMoves;
            movesLeft -= Singleton<GameManager>.Instance.Player.MatchBoardData.MovesUsed;
            // Clamped so that overspending shows zero: FewestMoves 20 with MovesUsed 23 gives -3,
            // shown as 0.
            movesLeft = Mathf.Max(0, movesLeft);
            MovesText.text = string.Format(Localer.GetText("AmadeusChallengeRemeining"), movesLeft);    
        }
    }

    private void TryInit()
    {
        if (Singleton<GameManager>.Instance.Player.MatchBoardData != null && Singleton<GameManager>.Instance.Player.MatchBoardData.Initialized)
        {
            Init();
            return;
        }
        // Retries by name through Unity's Invoke until the board is ready.
        Invoke("TryInit",0.5f);
    }
    private void Init()
    {
        if (_enabled)
        {
            int movesLeft = Singleton<GameManager>.Instance.Player.MatchBoardData.FewestMoves;
            // Starts hidden so that the later "show" fade-in begins from zero.
            CanvasGroup.alpha = 0;
            BubbleText.text = string.Format(Localer.GetText("AmadeusChallenge"), movesLeft);
            MovesText.text = string.Format(Localer.GetText("AmadeusChallengeRemeining"), movesLeft);
        }
    }
    
    void Start()
    {
        TryInit();
    }
}
