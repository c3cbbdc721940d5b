/*
 * Shows the end-of-level summary. Resource counters and board statistics count up from zero, a
 * bonus resource may be granted, and a second click saves progress and moves to the village. Start
 * calls ReInit to cache the child labels and objects. OpenForm loads the player's board data and
 * calls InitData to reset every field. OnShowed starts the counting coroutine a tenth of a second
 * later. The shared _skippedAnimation flag decides whether a click jumps to the final values or
 * closes the window, and Finish saves before any ad or scene change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System;
using static Localer;
using static MusicManager;

public class FinishLevelWindowController: BaseUIController
{
    

    /// <summary>
    /// Pause between counting steps. MIN_DELAY_TIME is the shorter gap between the chest, tile and
    /// item counters, and also the length of each bonus popup fade.
    /// </summary>
    private const float DELAY_TIME = 0.5f;
    private const float MIN_DELAY_TIME = 0.2f;

    /// <summary>
    /// _data supplies the BadgeStatistic totals and _resourceData the CollectedResources per type.
    /// OpenForm reads both from the player before InitData runs, so every reader depends on
    /// OpenForm having run first.
    /// </summary>
    private MatchBoardData _data;
    private MatchBoardSaveData _resourceData;

    [SerializeField]
    private TextMeshProUGUI _tipText;

    private TextMeshProUGUI _rocksCountText;
    /// <summary>
    /// Gold, wood and stone counters sit at indices 0, 1 and 2. CreateCounterForResource indexes
    /// this array by (int)ResourceType, so the enum casts must line up with that order.
    /// </summary>
    private TextMeshProUGUI[] _resourcesCounters;

    /// <summary>
    /// False while the count-up runs. The first click sets it and shows the final values; once it
    /// is true, a click closes the window. WaitOrSkip ends its pause at the next frame after it
    /// turns true.
    /// </summary>
    private bool _skippedAnimation = false;

    public void InitData()
    {
        // The statistics send button stays visible only in cheat builds.
        // SendStatisticButtonOnClick hides it again after use.
        if (!MatchCheats.IsCheatEnabled)
        {
            this.transform.Find("SendStatisticButton").gameObject.SetActive(false);
        } 
        Singleton<GameManager>.Instance.Player.TimeStop = true;
        TimeDebug.gameObject.SetActive(false);
       
        if (MatchCheats.IsCheatEnabled)
        {
            TimeDebug.gameObject.SetActive(true);
            // StartLevelTime is read as a count of seconds. For example, 3725 has hours and prints
            // 1:02:05, while 125 has none and prints 02:05.
            TimeSpan sw = new TimeSpan(0, 0, Singleton<GameManager>.Instance.Player.StartLevelTime);
            if (sw.Hours > 0)
            {
                TimeDebug.text = "Total elapsed time:" + string.Format("{0}:{1:00}:{2:00}", sw.Hours, sw.Minutes, sw.Seconds);
            }
            else
            {
                TimeDebug.text = "Total elapsed time:" + string.Format("{0:00}:{1:00}", sw.Minutes, sw.Seconds);
            }
        }

        // Unity's integer Random.Range excludes its upper bound, so this picks a tip from
        // StatsTip_1 through StatsTip_18.
        int ran = UnityEngine.Random.Range(1, 19);

        tip.text = GetText("StatsTip_" + ran);
        // Every counter starts at zero against its total so the coroutine can count up. The check
        // marks stay hidden until the bonus result is known.
        treasureChestsCounterText.text = string.Format("{0}/{1}", 0, _data.BadgeStatistic.TrasureChestsTotal);
        itemsFoundCounter.text = string.Format("{0}", 0);
        tilesClearedCounter.text = string.Format("{0}/{1}", 0, _data.BadgeStatistic.GroundTilesTotal);
        // Adding the int 0 to a string yields the text 0%.
        mapExplored.text = 0 + '%'.ToString();
   
        checkmarkYes.SetActive(false);
        checkMarkNo.SetActive(false);
        // On the level equal to Consts.TWO, only resources and map explored are shown. The chest,
        // tile and item rows are hidden, and the map row and its label are repositioned.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.TWO)
        {
            treasureChests.SetActive(false); 
            tilesCleared.SetActive(false); 
            itemsFound.SetActive(false);
            treasureChestsCounterText.gameObject.SetActive(false);
            itemsFoundCounter.gameObject.SetActive(false);
            tilesClearedCounter.gameObject.SetActive(false);
            mapExplored.transform.localPosition = new Vector3(80, 10);
            mapExploredText.transform.localPosition = new Vector3(-33.5f, 10);
        }  
        // The bonus goal row is hidden below Consts.FIVE. The bonus check in
        // StartAnimatingStatistic and SetAllAmounts tests levels above Consts.FOUR instead.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber < Consts.FIVE)
        {
            bonusGoal.SetActive(false);
        }
        // MakeAddResEffect uses this to write the bonus onto the game board.
        match = UnityEngine.Object.FindObjectOfType<MatchManager>();
    }
    public override bool OpenForm(EventData e)
    {
        // Tutorials stay paused until Finish resumes them.
        Tutorials.Instance.Paused = true;
        TryRescale();

        // These must be loaded before InitData, which reads totals from _data.
        _data = Singleton<GameManager>.Instance.Player.MatchBoardData;
        _resourceData = Singleton<GameManager>.Instance.Player.SavedActiveLevelData.BoardData;

        InitData();
        // Arms RayCastBlockerOnClick. The closing branch of FinishLevelOnClick clears it, so the
        // blocker cannot start a second finish.
        oneClick = true;
        return true;
    }

    private void StartStatistic()
    {
        if (!_skippedAnimation)
            StartCoroutine(StartAnimatingStatistic());
    }
    bool oneClick;

    protected override void OnShowed()
    {        
        base.OnShowed();

        // Invoke calls the method by name, so renaming StartStatistic would stop the counters from
        // ever starting. The count-up begins 0.1 seconds after the window is shown.
        Invoke("StartStatistic", 0.1f);
    }

    /// <summary>
    /// Adds frame time until the delay passes or _skippedAnimation turns true, then waits one more
    /// frame. At 60 frames per second, a 0.5 second delay takes about 31 frames.
    /// </summary>
    private IEnumerator WaitOrSkip(float delay)
    {
        float timer = 0f;
        while (timer < delay && !_skippedAnimation)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        yield return null;
    }

    TextMeshProUGUI treasureChestsCounterText;
    TextMeshProUGUI tilesClearedCounter;
    TextMeshProUGUI itemsFoundCounter;
    TextMeshProUGUI goldCounter;
    TextMeshProUGUI woodCounter;
    TextMeshProUGUI stoneCounter;
    TextMeshProUGUI mapExplored;
    TextMeshProUGUI tip;
    GameObject bonusGoal;

    GameObject treasureChests;
    GameObject tilesCleared;
    GameObject itemsFound;
    GameObject mapExploredText;

    GameObject checkmarkYes;
    GameObject checkMarkNo;

    /// <summary>
    /// Counts resources one after another. On level Consts.TWO it then counts only the map
    /// percentage; on other levels it shows chests, tiles and items, counts the map and shows the
    /// bonus result. Each tween lasts one second while the gaps are half a second, so consecutive
    /// counters overlap.
    /// </summary>
    private IEnumerator StartAnimatingStatistic()
    {
        _skippedAnimation = false;
        CreateCounterForResource(ResourceType.Gold);
        yield return StartCoroutine(WaitOrSkip(DELAY_TIME));
        CreateCounterForResource(ResourceType.Wood);
        yield return StartCoroutine(WaitOrSkip(DELAY_TIME));
        CreateCounterForResource(ResourceType.Stone);
        yield return StartCoroutine(WaitOrSkip(DELAY_TIME));
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.TWO)
        {
            yield return StartCoroutine(WaitOrSkip(DELAY_TIME));
            CreateCounterForAnother(mapExplored, _data.BadgeStatistic.MapExplored, true);
            // Ends with a plain wait and then marks the animation done, so the next click closes
            // the window instead of skipping.
            yield return new WaitForSeconds(DELAY_TIME);
            _skippedAnimation = true;
        }
        else
        {
            // Chests, tiles and items jump straight to their final values rather than tweening;
            // only the pauses between them are timed.
            treasureChestsCounterText.text = string.Format("{0}/{1}", _data.BadgeStatistic.TrasureChestsOpened, _data.BadgeStatistic.TrasureChestsTotal);
            yield return StartCoroutine(WaitOrSkip(MIN_DELAY_TIME));
            tilesClearedCounter.text = string.Format("{0}/{1}", _data.BadgeStatistic.GroundTilesCollected, _data.BadgeStatistic.GroundTilesTotal);
            yield return StartCoroutine(WaitOrSkip(MIN_DELAY_TIME));
            itemsFoundCounter.text = string.Format("{0}", _data.BadgeStatistic.CollectedItems);
            yield return StartCoroutine(WaitOrSkip(DELAY_TIME));
            CreateCounterForAnother(mapExplored, _data.BadgeStatistic.MapExplored, true);
            yield return StartCoroutine(WaitOrSkip(DELAY_TIME));
            // The bonus result appears only above Consts.FOUR. A met bonus goal also grants a
            // resource through MakeAddResEffect.
            if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber > Consts.FOUR)
            {
                if (_data.BadgeStatistic.BonusGoal)
                {
                    checkmarkYes.SetActive(true);
                    MakeAddResEffect();
                }
                else
                {
                    checkMarkNo.SetActive(true);
                }
            }
            yield return new WaitForSeconds(DELAY_TIME);
            _skippedAnimation = true;
        }
    }

    /// <summary>
    /// Grants a random resource amount by writing it to the board value BVT_ReceiveResource, then
    /// floats a +count popup beside the yes check mark.
    /// </summary>
    void MakeAddResEffect()
    {
        int count = MatchHelperTools.GetResourceCountForPot();
        ResourceType rType = MatchHelperTools.GetRandomResourceType();
        match.GetGameBoard().SetBoardValue(BoardValueType.BVT_ReceiveResource, (int)rType, count);
        GameObject go = MatchAnimFabrik.InstantiateObjectWithName("ResourceVeinPopup",this.gameObject);

        // The popup starts 130 units right of the check mark and rises 60 units over 1.3 seconds,
        // then is destroyed. It fades in over 0.2 seconds and fades out over 0.2 seconds after a 1
        // second delay, so it is already invisible at 1.2 seconds.
        Vector3 point = checkmarkYes.transform.localPosition + new Vector3(130, 0, 0);

        // With worldPositionStays false, the popup keeps its local values. The localPosition set
        // next, taken from the check mark's local position, is then read in the window parent's
        // space.
        go.transform.SetParent(transform.parent.transform,false);
        go.transform.localPosition = point;
        LeanTween.moveLocal(go, point + new Vector3(0, 60, 0), 1.3f).setEase(LeanTweenType.easeInOutSine).setDestroyOnComplete(true);
        CanvasGroup alphaGr = go.GetComponent<CanvasGroup>();
        alphaGr.alpha = 0;
        LeanTween.value(go, alphaGr.alpha, 1, MIN_DELAY_TIME).setOnUpdate((val) =>
        {
            alphaGr.alpha = val;
        });
        LeanTween.value(go, 1, 0, MIN_DELAY_TIME).setDelay(1).setOnUpdate((val) =>
        {
            alphaGr.alpha = val;
        });
        Image obj = go.transform.Find("Image").GetComponent<Image>();
        TextMeshProUGUI text = go.transform.Find("Text").GetComponent<TextMeshProUGUI>();
        text.text = "+" + count;
        // Resource ids are the enum value plus one, so ids 1, 2 and 3 load the gold, wood and
        // stone inventory sprites.
        int id = (int)rType + 1;
        if(id == 1)
        {
            obj.sprite = MatchAnimFabrik.InstantiateInventoryItemSprite("gold");
        }else if(id == 2)
        {
            obj.sprite = MatchAnimFabrik.InstantiateInventoryItemSprite("wood");
        } else if(id == 3)
        {
            obj.sprite = MatchAnimFabrik.InstantiateInventoryItemSprite("stone");
        }
        else
        {
           MatchAnimFabrik.GetChipSprite(id);
        }
    }

    MatchManager match;
    TextMeshProUGUI TimeDebug;

    /// <summary>
    /// Writes every final value at once when the count-up is skipped. It mirrors the coroutine's
    /// level branches, including the bonus grant and check marks.
    /// </summary>
    private void SetAllAmounts()
    {
        _resourcesCounters[0].text = _resourceData.CollectedResources[ResourceType.Gold].ToString();
        _resourcesCounters[1].text = _resourceData.CollectedResources[ResourceType.Wood].ToString();
        _resourcesCounters[2].text = _resourceData.CollectedResources[ResourceType.Stone].ToString();

        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == Consts.TWO)
        {
            mapExplored.text = _data.BadgeStatistic.MapExplored.ToString() + "%";
            _skippedAnimation = true;
        }
        else
        {
            treasureChestsCounterText.text = string.Format("{0}/{1}", _data.BadgeStatistic.TrasureChestsOpened, _data.BadgeStatistic.TrasureChestsTotal);
            tilesClearedCounter.text = string.Format("{0}/{1}", _data.BadgeStatistic.GroundTilesCollected, _data.BadgeStatistic.GroundTilesTotal);

            itemsFoundCounter.text = string.Format("{0}", _data.BadgeStatistic.CollectedItems);
            mapExplored.text = _data.BadgeStatistic.MapExplored.ToString() + "%";
            if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber > Consts.FOUR)
            {
                if (_data.BadgeStatistic.BonusGoal)
                {
                    bool granted = checkmarkYes.activeSelf;
                    checkmarkYes.SetActive(true);
                    if (!granted) MakeAddResEffect();
                }
                else
                {
                    checkMarkNo.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// References must be cached before the first OpenForm, and the window starts inactive until it
    /// is shown.
    /// </summary>
    void Start()
    {
        ReInit();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Two-stage click. While counting, it stops the coroutine and the three resource tweens and
    /// shows the final values. Once counting is over, it closes the window and finishes the level.
    /// </summary>
    public void FinishLevelOnClick()
    {
        if (!_skippedAnimation)
        {
            _skippedAnimation = true;
            // StopAllCoroutines also ends any pending WaitOrSkip, so no further step of the
            // sequence runs after the final values are set.
            StopAllCoroutines();
            LeanTween.cancel(_resourcesCounters[0].gameObject);
            LeanTween.cancel(_resourcesCounters[1].gameObject);
            LeanTween.cancel(_resourcesCounters[2].gameObject);

            SetAllAmounts();
        }
        else
        {
            _skippedAnimation = true;
            oneClick = false;
            Hide();
            Finish();
        }
    }

    /// <summary>
    /// The win is recorded and the settings saved before anything else happens. The scene change
    /// runs only inside the save callback.
    /// </summary>
    void Finish()
    {
        Tutorials.Instance.Paused = false;
        // Level save logic
        EventData eventData = new EventData("OnFinishLevelButtonPressed  FinishLevelWindowController");
        Singleton<GameManager>.Instance.EventManager.CallOnFinishLevelButtonPressed(eventData);

        Singleton<GameManager>.Instance.Player.OnWinLevel(Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString(), 0, false, 0);

        Singleton<GameManager>.Instance.Settings.Save((bool success) =>
        {
            if (success)
            {
                // With ads on and a level number above 3, the village transition waits for the
                // interstitial to call it back; otherwise it runs at once.
                if (Singleton<GameManager>.Instance.Player.ShowAds && Singleton<GameManager>.Instance.Player.CurrentLevelNumber > 3)
                {
                    Singleton<MelvedexAdsManager>.Instance.ShowInterstitial(TransinToVillage);
                }
                else
                {
                    TransinToVillage();
                }
            }
            else
            {
                // A failed save only logs, and no transition happens, with the window already
                // hidden.
                Debug.LogError("Success=false");
            }
        });
    }

    public void RayCastBlockerOnClick()
    {
        // Background clicks count only while oneClick is set, which is between OpenForm and the
        // closing click.
        if (oneClick)
        {
            FinishLevelOnClick();
        }
    }

    public void SendStatisticButtonOnClick()
    {
        // Sends the local statistics, then hides the button again; InitData already hides it
        // outside cheat builds.
        StatisticStrategy stats = new StatisticStrategy();
        stats.SendLocalStatistic();
        if (MatchCheats.IsCheatEnabled)
        {
            this.transform.Find("SendStatisticButton").gameObject.SetActive(false);
        }
    }

    void TransinToVillage()
    {
        // Restores the player's music and sound volumes, records the target in the static
        // GameFlow.SceneToTransit, and starts the transition.
        setMusicVolume(Singleton<GameManager>.Instance.Player.MusicVolume, 0);
        setSoundVolume(Singleton<GameManager>.Instance.Player.SoundVolume);
        GameFlow.SceneToTransit = UIConsts.SCENE_ID.VILLAGE;
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.VILLAGE);
    }

    /// <summary>
    /// Tweens from 0 to the collected amount over one second. The text and tick sound change only
    /// when the truncated integer changes, so an amount of 3 ticks about three times rather than
    /// once per frame. An amount of zero or less skips the tween and shows 0.
    /// </summary>
    private void CreateCounterForResource(ResourceType res)
    {
        if (_resourceData.CollectedResources[res] > 0)
        {
            LeanTween.value(_resourcesCounters[(int)res].gameObject, 0, (float)_resourceData.CollectedResources[res], 1f).setOnUpdate((val) =>
            {
                string cached = _resourcesCounters[(int)res].text;
                string text = ((int)val).ToString();
                if (cached != text)
                {
                    _resourcesCounters[(int)res].text = text;
                    playSingleSound("level_summary_counting");
                }
            });
        }
        else
        {
            _resourcesCounters[(int)res].text = 0.ToString();
        }
    }

    /// <summary>
    /// Same count-up for a statistic label, with an optional percent sign, so 45 ends as 45%.
    /// Unlike the resource counter, it tweens even when the number is zero.
    /// </summary>
    private void CreateCounterForAnother(TextMeshProUGUI obj, int number, bool percent = false)
    {
        LeanTween.value(obj.gameObject, 0, number, 1f).setOnUpdate((val) =>
        {
            string cached = obj.text;
            string text = ((int)val).ToString();
            if (percent)
            {
                text += "%";
            }
            if (cached != text)
            {
                obj.text = text;
                playSingleSound("level_summary_counting");
            }
        });
    }

    public override void ReInit()
    {
        base.ReInit();

        // Caches every label and object by its path under FinishLevelBack. Transform.Find returns
        // null for a missing path, so renaming a child in the prefab breaks this method at the
        // gameObject or GetComponent call.
        Transform trminObj = this.transform.Find("FinishLevelBack");

        _resourcesCounters = new TextMeshProUGUI[3];

        treasureChestsCounterText = this.transform.Find("FinishLevelBack/TreasureChestCounter").gameObject.GetComponent<TextMeshProUGUI>();
        tilesClearedCounter = this.transform.Find("FinishLevelBack/TilesClearedCounter").gameObject.GetComponent<TextMeshProUGUI>();
        itemsFoundCounter = this.transform.Find("FinishLevelBack/ItemsFoundCounter").gameObject.GetComponent<TextMeshProUGUI>();

        goldCounter = this.transform.Find("FinishLevelBack/GoldCounter").gameObject.GetComponent<TextMeshProUGUI>();
        woodCounter = this.transform.Find("FinishLevelBack/WoodCounter").gameObject.GetComponent<TextMeshProUGUI>();
        stoneCounter = this.transform.Find("FinishLevelBack/StoneCounter").gameObject.GetComponent<TextMeshProUGUI>();
        mapExplored = this.transform.Find("FinishLevelBack/MapExploredCount").gameObject.GetComponent<TextMeshProUGUI>();
        tip = this.transform.Find("FinishLevelBack/TIP").gameObject.GetComponent<TextMeshProUGUI>();
        checkMarkNo = this.transform.Find("FinishLevelBack/CheckMarkNo").gameObject;
        checkmarkYes = this.transform.Find("FinishLevelBack/CheckMarkYes").gameObject;
        mapExploredText = this.transform.Find("FinishLevelBack/Map explored").gameObject;
        bonusGoal = this.transform.Find("FinishLevelBack/BonusGoal").gameObject;
        treasureChests = this.transform.Find("FinishLevelBack/TreasureText").gameObject;
        tilesCleared = this.transform.Find("FinishLevelBack/Tiles Cleared").gameObject;
        itemsFound = this.transform.Find("FinishLevelBack/ItemsFoundText").gameObject;
        // These are the same labels as goldCounter, woodCounter and stoneCounter, stored by index
        // for the count-up and skip code.
        _resourcesCounters[0] = trminObj.Find("GoldCounter").GetComponent<TextMeshProUGUI>();
        _resourcesCounters[1] = trminObj.Find("WoodCounter").GetComponent<TextMeshProUGUI>();
        _resourcesCounters[2] = trminObj.Find("StoneCounter").GetComponent<TextMeshProUGUI>();

        // Counters show 0 until a count-up or SetAllAmounts replaces them.
        _resourcesCounters[0].text = "0";
        _resourcesCounters[1].text = "0";
        _resourcesCounters[2].text = "0";
        TimeDebug = this.transform.Find("FinishLevelBack/TimeDebug").gameObject.GetComponent<TextMeshProUGUI>();
    }
}
