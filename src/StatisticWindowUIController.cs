/*
 * Shows the end-of-level summary: OpenForm snapshots the player's MatchBoardData into _data, fills
 * the static fields, plays the stars and starts StartAnimatingStatistic. That coroutine counts up
 * the collected resources, turns the remaining moves into score points, reveals the final badge
 * counters, applies badge bonuses, records the win, advances the badge reward stage, saves
 * settings and finally shows the close button. Update sets _skippedAnimation on any left mouse
 * press, which shortens every WaitOrSkip. ReInit, run from Start, looks up all child objects by
 * name, so it must run before OpenForm. _canClose keeps ButtonYesOnClick inert until ShowButton
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class StatisticWindowUIController : BaseUIController
{    
	/// <summary>
	/// Used for the fixed wait before the animation starts and for the skippable pause after the
	/// resource counters begin.
	/// </summary>
	private const float DELAY_TIME = 1f;
        
    /// <summary>
    /// Per-move drain time for the moves tween; with 10 moves 0.12*10 = 1.2s exceeds one second, so
    /// the faster rate gives 0.4s, which is then raised to the 1s floor.
    /// </summary>
    private const float EXTRA_MOVE_TIME = 0.12f;
    private const float MIN_EXTRA_MOVE_TIME = 0.04f;
    /// <summary>
    /// Number of drained moves between "+points" popups when the drain time is clamped to one
    /// second; otherwise 5 is used.
    /// </summary>
    private const int MIN_EXTRA_MOVE_RATE = 7;
    
    public Object BadgeCompletePrefab;
    public Object PopupPrefab;

    TextMeshProUGUI[] _resourcesCounters;
    private LeaderBoardList _leaderBoard;
	private StarsController _starsController;
	private GameObject _badge;
	private GameObject _badgeIcon;
	private TextMeshProUGUI _levelNameText;
	private TextMeshProUGUI _chestsCountText;
    private TextMeshProUGUI _veinsCountText;
    private TextMeshProUGUI _rocksCountText;
    private TextMeshProUGUI _tilesCountText;
    private TextMeshProUGUI _cratesCountText;
    private TextMeshProUGUI _movesLeftCountText;

    private GameObject _serverStatBtn;
    private GameObject _okBtn;
	
	private MatchBoardData _data;
	/// <summary>
	/// Set by Update on a mouse press; reset only after the coroutine's first fixed wait, so a
	/// press during that first second is discarded.
	/// </summary>
	private bool _skippedAnimation;
    private ZActionWorker _worker;
    /// <summary>
    /// Set by the moves tween's completion callback; if it is still false once the wait ends, the
    /// tween is cancelled so that its completion runs at once.
    /// </summary>
    private bool _movePointsAdded;

	public PopupTrigger _popupTrigger;

    private GameObject _buttonYes;
    private Transform _additionalFon;
    /// <summary>
    /// Stays false from OpenForm until ShowButton, so the close button cannot leave the window
    /// while the animation runs.
    /// </summary>
    private bool _canClose;

    /// <summary>
    /// Subscribes to the server statistic results for the window's lifetime; OnDestroy removes the
    /// same handlers.
    /// </summary>
    protected override void Awake()
    {
        _worker = new ZActionWorker();
		EventManager.OnStatisticSendOk += OnStatisticSendOk;
		EventManager.OnStatisticSendFail += OnStatisticSendFail;
    }

    protected override void OnDestroy()
    {
		EventManager.OnStatisticSendOk -= OnStatisticSendOk;
		EventManager.OnStatisticSendFail -= OnStatisticSendFail;
	}

	void OnStatisticSendOk(EventData e)
    {
		_serverStatBtn.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Localer.GetText("SendStatsOk");
	}

	/// <summary>
	/// Re-enables the send button, which StatisticWindowSendServerButtonOnClick disables; on
	/// success it stays disabled.
	/// </summary>
	void OnStatisticSendFail(EventData e)
    {
		_serverStatBtn.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Localer.GetText("SendStatsFail");
        _serverStatBtn.GetComponent<UIButton>().Enable();
	}

    public override bool OpenForm(EventData e)
    {
        // Counters start at "0/total" and receive their real values later in
        // StartAnimatingStatistic.
        TryRescale();

        _serverStatBtn.SetActive(false);
        _badgeIcon.SetActive(false);
        _buttonYes.SetActive(false);
        int levelNum = GameManager.Instance.Player.CurrentLevelNumber;

        _data = GameManager.Instance.Player.MatchBoardData;
        UpdateMovesCounterForce(_data.MoveCount);
        _levelNameText.text = Localer.GetText("LevelName") + " " + levelNum;
        _chestsCountText.text = "0/" + _data.BadgeStatistic.TrasureChestsTotal;
        _veinsCountText.text = "0/" + _data.BadgeStatistic.ResourceVeinsTotal;
        _rocksCountText.text = "0/" + _data.BadgeStatistic.ItemsInStonesTotal;
        _tilesCountText.text = "0/" + _data.BadgeStatistic.GroundTilesTotal;
        _cratesCountText.text = "0/" + _data.BadgeStatistic.TotalCrates;

        // Only the presence of the key matters; its value is never read.
        bool giveMoveBonus = e.Data.ContainsKey("giveMoveBonus");
        // The object must be active before StartCoroutine below, because Unity cannot start a
        // coroutine on an inactive object.
        gameObject.SetActive(true);

        int starsCount = 0;
        // A badge always shows three stars, whatever the score.
        if (_data.BadgeStatistic.Badge)
        {
            starsCount = 3;
        }
        else
        {
            starsCount = CountStars(giveMoveBonus);
        }

        _starsController.PlayStars(starsCount);

        // The leaderboard is set up against the third-star threshold.
        _leaderBoard.Init(levelNum, _data.Scores.StarPointsNeeded[2], false, true);

        //clear tiles cleared notify
        EventData hideTilesClearedEvent = new EventData("OnHideLevelTilesClearedNotify");
        GameManager.Instance.EventManager.CallOnHideLevelTilesClearedNotify(hideTilesClearedEvent);

        // update scores events
        EventData onPointsCountSetEvent = new EventData("OnPointsCountChangedEvent");
        GameManager.Instance.EventManager.CallOnPointsCountChangedEvent(onPointsCountSetEvent);

        _leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);

        StartCoroutine(StartAnimatingStatistic(giveMoveBonus));


        _serverStatBtn.SetActive(false);

        _canClose = false;
        _okBtn.SetActive(false);

        return true;
    }




    /// <summary>
    /// Advances a timer by frame time and ends when the delay passes or a skip is requested; if
    /// already skipped it finishes without waiting a frame.
    /// </summary>
    IEnumerator WaitOrSkip(float delay)
    {
        float timer = 0f;
        while (timer < delay && !_skippedAnimation)
        {
            timer += Time.deltaTime;
            yield return null;
        }
    }


    /// <summary>
    /// Predicts stars from the current points plus the bonus the remaining moves will add. Working
    /// down from the third star, it measures how far the points reach into the segment below
    /// threshold i and returns i+1 once that segment is full. Example with thresholds
    /// 1000/2000/3000 and 2500 points: i=2 gives 500/1000, not full; i=1 gives 1500/1000, clamped
    /// to 1, so it returns 2. A segment of zero or negative length can never count as full.
    /// </summary>
    int CountStars(bool giveMoveBonus)
    {
            int points = _data.Scores.StarPoints + (_data.MoveCount * MatchConsts.POINTS_FOR_MOVE_BONUS);

            float starPointsNeededForNextStar = 0f;
            int savedPoints = points;

            Debug.Log("-----------" + savedPoints); 

                for (int i = 2; i >= 0; i--)
                {
                    points = savedPoints;
                    
                    // When points are zero or less, the segment length from the previous pass is
                    // kept, but the fraction is then 0 and no star is returned.
                    if (points > 0)
                    {
                        if (i > 0)
                        {
                            starPointsNeededForNextStar = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i] - Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i - 1];
                            points -= Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i - 1];
                        }
                        else
                        {
                            starPointsNeededForNextStar = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[0];
                        }
                    }                    
                    
                    if (points < 0)
                    {
                        points = 0;
                    }

                    float temp1 = 0f;
                    if (starPointsNeededForNextStar > 0f)
                    {
                        temp1 = points / starPointsNeededForNextStar;
                    }

                    if (temp1 > 1f)
                    {
                        temp1 = 1f;
                    }

                    // The fraction is inverted, so zero here means the segment is fully reached.
                    temp1 = 1f - temp1;

                    if (temp1 == 0f)
                    {
                        return i + 1;
                    }
                }


        return 0;
    }

	IEnumerator StartAnimatingStatistic(bool giveMoveBonus) 
	{
        yield return new WaitForSeconds(DELAY_TIME);

        _movePointsAdded = false;
        _skippedAnimation = false;

        // Each counter tweens for one second alongside the waits below; the three calls rely on
        // Gold, Wood and Stone casting to indices 0, 1 and 2.
        CreateCounterForResource(ResourceType.Gold);
        CreateCounterForResource(ResourceType.Wood);
        CreateCounterForResource(ResourceType.Stone);

        yield return StartCoroutine(WaitOrSkip(DELAY_TIME));

        // Drain time grows with the moves left; the checks below cap it with the faster rate and
        // then raise it to at least one second.
        float time = EXTRA_MOVE_TIME * _data.MoveCount;
        int movesToPopup = 1;
              
        if (time > 1f)
        {
            time = MIN_EXTRA_MOVE_TIME * _data.MoveCount;
            movesToPopup = 5;
        }

        if (time < 1f)
        {
            time = 1f;
            movesToPopup = MIN_EXTRA_MOVE_RATE;
        }

        int popupCount = 0;

        // Tweens the displayed moves from MoveCount down to 0; the float is truncated, so 5
        // already shows as 4 once the value drops below 5. Each visible drop adds points through
        // UpdateMovesCounter2.
        LeanTween.value(_movesLeftCountText.gameObject, _data.MoveCount, 0f, time).setOnUpdate((float val) =>
        {
            UpdateMovesCounter2((int) val, ref popupCount, movesToPopup);
        }).setOnComplete(() =>
        {
            _movePointsAdded = true;
            // Converts whatever moves are still shown, from the last displayed value down to 0,
            // into points in a single step.
            UpdateMovesCounter(0, ref popupCount, movesToPopup);
        });

        yield return StartCoroutine(WaitOrSkip(time));

        if (!_movePointsAdded)
        {
            // Passing true runs the completion callback, so a skipped animation still grants the
            // points for every remaining move.
            LeanTween.cancel(_movesLeftCountText.gameObject, true);
        }

        // Earning a badge guarantees three stars, so the score is raised to the third threshold
        // when the stars fall short.
        if (_data.BadgeStatistic.Badge && GameManager.Instance.Player.MatchBoardData.Scores.Stars < 3)
        {
            GiveArtificialPoints();
        }

        _chestsCountText.text = _data.BadgeStatistic.TrasureChestsOpened + "/" + _data.BadgeStatistic.TrasureChestsTotal;
        _veinsCountText.text = _data.BadgeStatistic.ResourceVeinsDepleted + "/" + _data.BadgeStatistic.ResourceVeinsTotal;
        _rocksCountText.text = _data.BadgeStatistic.ItemsInStonesCollected + "/" + _data.BadgeStatistic.ItemsInStonesTotal;
        _tilesCountText.text = _data.BadgeStatistic.GroundTilesCollected + "/" + _data.BadgeStatistic.GroundTilesTotal;
        _cratesCountText.text = _data.BadgeStatistic.ClearedCrates + "/" + _data.BadgeStatistic.TotalCrates;

        // Non-short-circuit &, which gives the same result as && for these two bools.
        if (_data.BadgeStatistic.Badge & giveMoveBonus)
        {
            GivePoints(_badge, 250);
            _leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);
            _badgeIcon.SetActive(true);
            MusicManager.playSound("rewarding chime 55");
        }

        // The win is recorded only with the move bonus and only when
        // RestoreLevelNumberAfterLevelList is 0; the star count and points it passes are read
        // after every bonus above has been applied.
        if (giveMoveBonus && GameManager.Instance.Player.RestoreLevelNumberAfterLevelList == 0)
        {
            GameManager.Instance.Player.OnWinLevel(GameManager.Instance.Player.CurrentLevelNumber.ToString(), GameManager.Instance.Player.MatchBoardData.Scores.Stars, _data.BadgeStatistic.Badge, GameManager.Instance.Player.MatchBoardData.Scores.StarPoints);

            UpdateBadgePopoup();
        }

        yield return new WaitForSeconds(0.5f);

        TryGetRewardForBadges();

        
        // The save result is only logged; a failure does not stop the window from finishing.
        GameManager.Instance.Settings.Save((success) =>
        {
            if (!success)
            {
                Debug.LogError("Success=false");
            }
        }, true, false);        


        if(MatchCheats.IsCheatEnabled) 
		{
			_serverStatBtn.SetActive(true);
		}


        ShowButton();
    }

    /// <summary>
    /// Last step of the animation and the only place that sets _canClose.
    /// </summary>
    void ShowButton()
    {
        _buttonYes.SetActive(true);

        var canvasGrop = _okBtn.GetComponent<CanvasGroup>();
        // Alpha is zeroed first so that the fade always starts from fully transparent.
        canvasGrop.alpha = 0;
        MatchHelperTools.FadeInCanvasGroup(canvasGrop, 0.4f);
                    
        // _okBtn and _buttonYes are both found under the name "ButtonYes" in ReInit, so both refer
        // to the same object.
        _okBtn.SetActive(true);

        _canClose = true;
    }


    /// <summary>
    /// Each XMLbadgesData entry holds x = badges needed and y = gem reward for one stage. If the
    /// user's badge total meets the current stage's need, the gems are added at once, the stage
    /// advances by exactly one and the animation follows after 0.5s. Example: stage 2 with entry
    /// (10, 50) and 12 badges grants 50 gems and moves to stage 3.
    /// </summary>
    void TryGetRewardForBadges()
    {
        int currBadgeStage = GameManager.Instance.Settings.User.BadgesStage;

        if (currBadgeStage < GameManager.Instance.GameData.XMLbadgesData.Count)
        {
            Vector2 temp1 = GameManager.Instance.GameData.XMLbadgesData[currBadgeStage];
            int amountNeeded = (int)temp1.x;
            int goldReward = (int)temp1.y;

            if (GameManager.Instance.Settings.User.Badges >= amountNeeded)
            {
                LeanTween.delayedCall(0.5f, () => { BadgeCompleteAnimation(goldReward); });

                GameManager.Instance.Settings.User.AddGemsWithoutMessage(goldReward);
                // The popup is refreshed after the increment, so it shows the next stage's
                // requirement.
                GameManager.Instance.Settings.User.BadgesStage = currBadgeStage + 1;
            }            
        }
        else
        {
            // With every stage done, UpdateBadgePopoup hides and disables the popup.
            UpdateBadgePopoup();
            return;
        }

        UpdateBadgePopoup();

        if (MatchCheats.IsCheatEnabled)
        {
            _serverStatBtn.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Spawns the reward animation under this window, slightly above the badge icon.
    /// </summary>
    void BadgeCompleteAnimation(int amount)
    {
        GameObject badgeCompleteAnimation = Instantiate(BadgeCompletePrefab, transform.position, transform.rotation) as GameObject;
        badgeCompleteAnimation.transform.SetParent(transform, false);
        badgeCompleteAnimation.transform.position = _badgeIcon.transform.position + new Vector3(0, 0.2f, 0);
        badgeCompleteAnimation.GetComponent<BadgeCompleteAnimation>().PlayAnimation(amount);

        GameManager.Instance.Settings.User.AddGems(0);
    }

    /// <summary>
    /// Counts the displayed amount from 0 up to the collected amount over one second, playing the
    /// tick sound only when the shown integer changes.
    /// </summary>
    void CreateCounterForResource(ResourceType res)
    {
        LeanTween.value(_resourcesCounters[((int)res)].gameObject, 0f, _data.CollectedResources[res], 1f)
            .setOnUpdate((float val) =>
            {
                string prevCounter = _resourcesCounters[((int)res)].text;
                string st = ((int)val).ToString();
                if (prevCounter != st)
                {
                    _resourcesCounters[((int)res)].text = st;
                    MusicManager.playSingleSound("level_summary_counting");
                }
            });
    }

    /// <summary>
    /// Converts the centre-based anchored position into coordinates measured from the top-left of
    /// the design resolution. For a width W and a height H, an anchor of (100, 200) becomes (W/2 +
    /// 100, H/2 - 200). The parameter hides the component's own gameObject.
    /// </summary>
    void GivePoints(GameObject gameObject, int points)
    {
        EventData e = new EventData("OnAddScorePoints");

        RectTransform currRect = gameObject.GetComponent<RectTransform>();

        e.Data["x"] = (int)(currRect.anchoredPosition.x + UIConsts.DESIGN_RESOLUTION.x / 2);
        e.Data["y"] = (int)(UIConsts.DESIGN_RESOLUTION.y / 2 - currRect.anchoredPosition.y);
        e.Data["points"] = points;
        e.Data["dontneedanim"] = true;
        GameManager.Instance.EventManager.CallOnAddScorePoints(e);
    }
    
	/// <summary>
	/// Adds the gap to the third-star threshold plus 0 to 49 extra points. Random.Range's integer
	/// upper bound is exclusive. Example: threshold 3000 and 2600 points add 400 to 449.
	/// </summary>
	void GiveArtificialPoints()
	{
		int addedPoints = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[2] - this._data.Scores.StarPoints + UnityEngine.Random.Range(0, 50);
		EventData eventData = new EventData("OnAddScorePoints");
		eventData.Data["dontneedanim"] = true;
		eventData.Data["x"] = 0;
		eventData.Data["y"] = 0;
		eventData.Data["points"] = addedPoints;
		Singleton<GameManager>.Instance.EventManager.CallOnAddScorePoints(eventData);
	}

    /// <summary>
    /// The prefabs must be loaded before ReInit, which hands PopupPrefab to the popup trigger; the
    /// window then stays hidden until OpenForm.
    /// </summary>
    private void Start()
    {
        BadgeCompletePrefab = Resources.Load("Prefabs/UI/statistic_window/BadgeCompleteAnimation", typeof(GameObject)) as GameObject;
        PopupPrefab = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
        
        ReInit();
        gameObject.SetActive(false);
    }

    private void Update()
    {
        _worker.UpdateActions(Time.deltaTime);
        // Any frame with the left button held sets the skip, and it stays set until the coroutine
        // resets it.
        if (!_skippedAnimation && Input.GetMouseButton(0))
        {
            _skippedAnimation = true;
        }
    }

    /// <summary>
    /// Ignored until ShowButton has run; it then clears the saved level and transits to the village
    /// scene.
    /// </summary>
    public void ButtonYesOnClick()
    {
        if (!_canClose)
        {
            return;
        }

        if (!Consts.SWITCH_MUSIC_IN_START)
        {
            MusicManager.PlayMapTrack();
        }

        GameManager.Instance.Player.ClearSavedLevel();
        GameFlow.SceneToTransit = UIConsts.SCENE_ID.VILLAGE;
        GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.VILLAGE);
    }

	/// <summary>
	/// Disables the button until a failure event re-enables it, then posts the current score to the
	/// server session.
	/// </summary>
	public void StatisticWindowSendServerButtonOnClick()
	{
        _serverStatBtn.GetComponent<UIButton>().Disable();

		MatchBoardData data = GameManager.Instance.Player.MatchBoardData;
        GameManager.Instance.ServerStatistic.SetSessionData("scores", data.Scores.StarPoints.ToString());
        GameManager.Instance.ServerStatistic.PostSessionToServer();
    }

    

    
    /// <summary>
    /// Every lookup uses an exact child name or path, and a missing child fails at once. The popup
    /// trigger must exist before UpdateBadgePopoup runs.
    /// </summary>
    public override void ReInit()
    {
        base.ReInit();

        _serverStatBtn = transform.Find("StatisticWindowSendServerButton").gameObject;
        _serverStatBtn.SetActive(false);
        _okBtn = transform.Find("ButtonYes").gameObject;

        _serverStatBtn.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Localer.GetText("SendStats");

        _badge = transform.Find("StatisticWindowBadge").gameObject;
        _badgeIcon = _badge.transform.Find("Badge").gameObject;

        Transform tr = transform.Find("StatisticWindowInnerData");

        _levelNameText = tr.Find("LevelNameText").GetComponent<TextMeshProUGUI>();
        _chestsCountText = tr.Find("ChestsCountText").GetComponent<TextMeshProUGUI>();
        _veinsCountText = tr.Find("VeinsCountText").GetComponent<TextMeshProUGUI>();
        _rocksCountText = tr.Find("RocksCountText").GetComponent<TextMeshProUGUI>();
        _tilesCountText = tr.Find("TilesCountText").GetComponent<TextMeshProUGUI>();
        _cratesCountText = tr.Find("CratesCountText").GetComponent<TextMeshProUGUI>();
        tr.Find("MovesLeftText").GetComponent<TextMeshProUGUI>().text = Localer.GetText("MovesLeft");
        _movesLeftCountText = tr.Find("MovesLeftCountText").GetComponent<TextMeshProUGUI>();

        _starsController = transform.Find("StatisticWindowStars").gameObject.GetComponent<StarsController>();//star

        Transform mainTr = transform;

        _popupTrigger = _badge.AddComponent<PopupTrigger>();
        _popupTrigger.SetPopupPrefab(PopupPrefab);//set popup of prefab type
        _popupTrigger.SetParentForPopup(mainTr);//set parent for popup
        _popupTrigger.SetTextId("badge_rules");//text for popup
        _popupTrigger.enabled = true;

        UpdateBadgePopoup();

        // Slot order matches the ResourceType casts used in CreateCounterForResource.
        _resourcesCounters = new TextMeshProUGUI[3];
        _resourcesCounters[0] = tr.Find("FoodCounter").GetComponent<TextMeshProUGUI>();
        _resourcesCounters[1] = tr.Find("WoodCounter").GetComponent<TextMeshProUGUI>();
        _resourcesCounters[2] = tr.Find("StoneCounter").GetComponent<TextMeshProUGUI>();

        _resourcesCounters[0].text = "0";
        _resourcesCounters[1].text = "0";
        _resourcesCounters[2].text = "0";

        _leaderBoard = transform.Find("LeaderBoardList").GetComponent<LeaderBoardList>();

        _buttonYes = transform.Find("ButtonYes").gameObject;

        _additionalFon = transform.Find("StatisticWindowFon/AdditionalFon");
        _additionalFon.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// When the badge stage is at or past the end of XMLbadgesData, the popup is hidden and its
    /// trigger disabled. Otherwise the popup shows the badge total, the localized requirement with
    /// "{0}" replaced by the stage's needed count, and the stage's reward.
    /// </summary>
    private void UpdateBadgePopoup()
    {
        if (GameManager.Instance.GameData.XMLbadgesData.Count <= GameManager.Instance.Settings.User.BadgesStage)
        {
            _popupTrigger.GetPopupScript().HidePopup();
            _popupTrigger.enabled = false;            
            return;
        }
        
        Transform trans = _popupTrigger.GetPopupScript().transform;

        trans.Find("CountText").GetComponent<TextMeshProUGUI>().text = GameManager.Instance.Settings.User.Badges.ToString();
        
        string tempString = Localer.GetText("BadgesNeeded");

        Vector2 temp1 = GameManager.Instance.GameData.XMLbadgesData[GameManager.Instance.Settings.User.BadgesStage];
        int amount = (int)temp1.x;
        int reward = (int)temp1.y;

        tempString = tempString.Replace("{0}", amount.ToString());
        trans.Find("NeededText").GetComponent<TextMeshProUGUI>().text = tempString;        
        trans.Find("RewardAmount").GetComponent<TextMeshProUGUI>().text = reward.ToString();
    }

    #region moves animation
    private void UpdateMovesCounterForce(int counter)
    {
        string st = counter.ToString();
        _movesLeftCountText.text = st;
    }

    /// <summary>
    /// The count is the previously shown value minus the new one, so a tween jump of several moves
    /// is paid in one call. The "+points" text appears only once popupCount reaches movesToPopup,
    /// which then gives up one batch. Example: with 7 per popup and single-move drops, every
    /// seventh drop shows the popup.
    /// </summary>
    private void UpdateMovesCounter(int counter, ref int popupCount, int movesToPopup)
    {
        string prevCounter = _movesLeftCountText.text;
        string st = counter.ToString();
        if (prevCounter != st)
        {
            _movesLeftCountText.text = st;
            MusicManager.playSingleSound("level_summary_counting");
           
            // Parsing the shown text works because this counter is only ever set from integers.
            int count = int.Parse(prevCounter) - counter;
            popupCount += count;

            if (popupCount >= movesToPopup)
            {
                AddScorePoints(count * MatchConsts.POINTS_FOR_MOVE_BONUS, false);
                popupCount -= movesToPopup;
            }
            else
            {
                AddScorePoints(count * MatchConsts.POINTS_FOR_MOVE_BONUS, true);
            }
        }
    }

    /// <summary>
    /// Same batching as UpdateMovesCounter, but the points are raised from the moves counter's
    /// position through AddScorePoints2.
    /// </summary>
    private void UpdateMovesCounter2(int counter, ref int popupCount, int movesToPopup)
    {
        string prevCounter = _movesLeftCountText.text;
        string st = counter.ToString();
        if (prevCounter != st)
        {
            _movesLeftCountText.text = st;
            MusicManager.playSingleSound("level_summary_counting");

            int count = int.Parse(prevCounter) - counter;
            popupCount += count;

            if (popupCount >= movesToPopup)
            {
                AddScorePoints2(count * MatchConsts.POINTS_FOR_MOVE_BONUS, false);
                popupCount -= movesToPopup;
            }
            else
            {
                AddScorePoints2(count * MatchConsts.POINTS_FOR_MOVE_BONUS, true);
            }
        }
    }

    /// <summary>
    /// The popup text shows one move's bonus even when count covers several moves; the leaderboard
    /// reads StarPoints after the event has been raised.
    /// </summary>
    public void AddScorePoints(int points, bool dontNeedAnim)
    {
        Vector3 pos = Vector3.zero;

        EventData e = new EventData("OnAddScorePoints");

        e.Data["x"] = (int)pos.x;
        e.Data["y"] = (int)pos.y;
        e.Data["points"] = points;
        e.Data["useOffset"] = false;

        if (!dontNeedAnim)
        {
            e.Data["popuptext"] = "+" + MatchConsts.POINTS_FOR_MOVE_BONUS.ToString();
        }

        e.Data["dontneedanim"] = true;
        GameManager.Instance.EventManager.CallOnAddScorePoints(e);

        _leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);
    }

    /// <summary>
    /// Sends the counter's local position together with its parent transform and force set to true.
    /// Here dontneedanim is set only when no popup text is sent, unlike AddScorePoints.
    /// </summary>
    public void AddScorePoints2(int points, bool dontNeedAnim)
    {
        Vector3 pos = _movesLeftCountText.transform.localPosition;


        EventData e = new EventData("OnAddScorePoints");

        e.Data["x"] = (int)pos.x;
        e.Data["y"] = (int)pos.y;
        e.Data["points"] = points;
        e.Data["useOffset"] = false;
        e.Data["force"] = true;

        Transform tt = _movesLeftCountText.transform.parent;

        e.Data["transform"] = tt;

        if (!dontNeedAnim)
        {
            e.Data["popuptext"] = "+" + MatchConsts.POINTS_FOR_MOVE_BONUS.ToString();
        }
        else
        {
            e.Data["dontneedanim"] = true;
        }
        GameManager.Instance.EventManager.CallOnAddScorePoints(e);

        _leaderBoard.UpdateUserLeaderBoard(_data.Scores.StarPoints);
    }
   
    #endregion

    /// <summary>
    /// Scales a local position by 100, shifts x by half the design width and takes y as the
    /// distance from half the design height. Example: a local (1, -2) gives (100 + W/2, H/2 + 200).
    /// </summary>
    public Vector3 ConvertPositionFromLocalToScreenSpace(Vector3 localPos)
    {
        Vector3 pos = localPos * 100;
        pos.x += UIConsts.DESIGN_RESOLUTION.x / 2;
        pos.y = Mathf.Abs(-UIConsts.DESIGN_RESOLUTION.y / 2 + pos.y);

        return pos;
    }

    void ReinitTabsDescription()
    {
    }
}
