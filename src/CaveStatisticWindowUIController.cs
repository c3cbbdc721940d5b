/*
 * Runs a level-result window: it shows the level label and badge, records the win, pays gem
 * rewards for badge stages, and lets the player leave only after settings are saved. Start finds
 * the child objects, adds a PopupTrigger to the badge when badge stages remain, and then
 * deactivates the window. OpenForm schedules TryGetRewardForBadges for 1.5 s later. That method
 * advances at most one badge stage, refreshes the popup text through UpdateBadgePopoup and saves.
 * The save callback sets _canClose, which ButtonYesOnClick needs before it transits to the village
 * scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CaveStatisticWindowUIController : BaseUIController
{
    public GameObject BadgeBack;
    public TextMeshProUGUI LevelText;

    private PopupTrigger _popupTrigger;
    private CanvasGroup _check;
    private bool _canClose;

    public override bool OpenForm(EventData e)
    {
        TryRescale();
        
        var levelNumber = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
        LevelText.text = $"{Localer.GetText("level")} {levelNumber}";

        BadgeBack.SetActive(true);
        // The trigger exists only if Start created it, and Start left it disabled.
        if (_popupTrigger != null) _popupTrigger.enabled = true;
        // A duration of 0 restores the badge image to full alpha immediately.
        BadgeBack.transform.Find("Badge").GetComponent<Image>().CrossFadeAlpha(1f, 0, false);
        
        // The check mark starts hidden and fades in over 0.3 s after a 1 s delay, at the same
        // moment as the collect sound below.
        _check.alpha = 0;
        MatchHelperTools.FadeInCanvasGroup(_check, 0.3f).setDelay(1f);
        LeanTween.delayedCall(1f, () => MusicManager.playSound("collect_item"));
        
        // The win is recorded only when RestoreLevelNumberAfterLevelList is 0. It passes the
        // board's stars and star points.
        if (Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList == 0) {
            Singleton<GameManager>.Instance.Player.OnWinLevel(levelNumber.ToString(), Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.Stars,
                true, Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints);
        }
        UpdateBadgePopoup();
        // The reward check runs 1.5 s after opening. _canClose is reset at once, since the invoke
        // runs later, so the Yes button does nothing until that check's save succeeds.
        Invoke(nameof(TryGetRewardForBadges), 1.5f);
        _canClose = false;
        return true;
    }

    private void Start()
    {
        transform.localScale = Vector3.one;
        
        var fon = transform.Find("CaveStatisticWindowFon");
        _check = fon.Find("Check").GetComponent<CanvasGroup>();
        LevelText = fon.Find("LevelText").GetComponent<TextMeshProUGUI>();
        BadgeBack = fon.Find("BadgeBack").gameObject;
        
        // The trigger is created only while the user's badge stage is below the number of
        // configured stages. Otherwise _popupTrigger stays null, and UpdateBadgePopoup returns
        // without doing anything.
        if (Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count > Singleton<GameManager>.Instance.Settings.User.BadgesStage)
        {
            var popup = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
            var parentTransform = transform;
            _popupTrigger = BadgeBack.AddComponent<PopupTrigger>();
            _popupTrigger.SetPopupPrefab(popup);
            _popupTrigger.SetParentForPopup(parentTransform);
            _popupTrigger.SetTextId("badge_rules_cave");
            _popupTrigger.enabled = false;
            
            UpdateBadgePopoup();
        }
 
        gameObject.SetActive(false);
    }

    public override void ReInit()
    {
        base.ReInit();
    }
    
    /// <summary>
    /// Does nothing until the badge save has succeeded. The map track plays here only when music is
    /// not switched at scene start.
    /// </summary>
    public void ButtonYesOnClick()
    {
        if (!_canClose) {
            return;
        }
        
        StatisticStrategy.LeadOnToNextLevel();
        if (!Consts.SWITCH_MUSIC_IN_START)
        {
            MusicManager.PlayMapTrack();
        }
        
        GameFlow.SceneToTransit = UIConsts.SCENE_ID.VILLAGE;
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.VILLAGE);
    }

    /// <summary>
    /// XMLbadgesData entries are indexed by BadgesStage, with x as the number of badges required
    /// and y as the gem reward. For example, at stage 2 with entry (10, 50), 12 badges pay 50 gems
    /// and move the user to stage 3, while 9 badges pay nothing. Only one stage is granted per
    /// call, even if the badge count would cover later stages.
    /// </summary>
    private void TryGetRewardForBadges()
    {
        var currentBadgeIndex = Singleton<GameManager>.Instance.Settings.User.BadgesStage;

        // All stages are done, so the method only refreshes the text and saves, which lets the
        // window close.
        if (currentBadgeIndex >= Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count)
        {
            UpdateBadgePopoup();

            Singleton<GameManager>.Instance.Settings.Save((success) =>
            {
                if (success) {
                    _canClose = true;
                }
                else
                {
                    Debug.LogError("Success=false"); 
                }
            }, true, false);
            return;
        }

        var currentBadgesData = Singleton<GameManager>.Instance.GameData.XMLbadgesData[currentBadgeIndex];

        var amount = (int)currentBadgesData.x;
        var goldReward = (int)currentBadgesData.y;

        if (Singleton<GameManager>.Instance.Settings.User.Badges >= amount)
        {
            // The animation starts 0.5 s later, but the gems and the stage change at once, so the
            // save below includes them.
            LeanTween.delayedCall(0.5f, () => { BadgeCompleteAnimation(goldReward); });
            Singleton<GameManager>.Instance.Settings.User.AddGemsWithoutMessage(goldReward);
            Singleton<GameManager>.Instance.Settings.User.BadgesStage++;
        }
        
        // Refreshed after the stage increment, so the popup shows the next target.
        UpdateBadgePopoup();
        
        // If the save fails, _canClose stays false and the Yes button stays inactive for this
        // opening.
        Singleton<GameManager>.Instance.Settings.Save((success) =>
        {
            if (success) {
                _canClose = true;
            }
            else
            {
                Debug.LogError("Success=false"); 
            }
        }, true, false);
    }

    /// <summary>
    /// Spawns the completion prefab under this window at the badge's position and plays it with the
    /// gem amount.
    /// </summary>
    private void BadgeCompleteAnimation(int amount)
    {
        var animation = Instantiate(Resources.Load("Prefabs/UI/statistic_window/BadgeCompleteAnimation", typeof (GameObject)) as GameObject,
                transform.position, transform.rotation);
        
        animation.transform.SetParent(transform, false);
        animation.transform.position = BadgeBack.transform.position;
        animation.GetComponent<BadgeCompleteAnimation>().PlayAnimation(amount);
        Singleton<GameManager>.Instance.Settings.User.AddGems(0);
    }

    /// <summary>
    /// Writes the current badge count, then the next stage's requirement into the localized
    /// BadgesNeeded text with {0} replaced, and then its reward. Past the last stage only the count
    /// is updated, and the other texts keep their previous values.
    /// </summary>
    private void UpdateBadgePopoup()
    {
        if (_popupTrigger == null) {
            return;
        }
        var popup = _popupTrigger.GetPopupScript().transform;
        
        var countText = popup.Find("CountText").GetComponent<TextMeshProUGUI>();
        countText.text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();

        if (Singleton<GameManager>.Instance.Settings.User.BadgesStage >= Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count) {
            return;
        }
        
        var neededText = popup.Find("NeededText").GetComponent<TextMeshProUGUI>();
        var neededString = Localer.GetText("BadgesNeeded");
        var badgeData = Singleton<GameManager>.Instance.GameData.XMLbadgesData[ Singleton<GameManager>.Instance.Settings.User.BadgesStage];
        var amount = (int) badgeData.x;
        var goldReward = (int) badgeData.y;
        neededString = neededString.Replace("{0}", amount.ToString());
        neededText.text = neededString;

        var amountText = popup.Find("RewardAmount").GetComponent<TextMeshProUGUI>();
        amountText.text = goldReward.ToString();
    }
}
