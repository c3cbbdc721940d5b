/*
 * Drives the gem counter in the HUD and the offers attached to it. A change in the gem count is
 * animated as a count-up, and gains also spawn a "+N" popup. In the village it can show a
 * free-gems ad button, a flash-sale or timed-sale badge with a live countdown, and a slot-machine
 * button that slides in. ReInit rebuilds the whole state from the game singletons and runs on
 * Start, on regaining focus and on the flash-sale event. Update then refreshes the countdown
 * according to the timedSale and flashSale flags that ReInit sets.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System;
using TMPro;
using static EventController;

public class GemsDock : MonoBehaviour
{
    /// <summary>
    /// Seconds of count-up per gem of difference. For example, 100 gems take 1 s, and any change of
    /// 500 or more is capped at MAX_TIME, 5 s.
    /// </summary>
    private const float CHANGE_SPEED = 0.01f;
    private const float MAX_TIME = 5f;

    [SerializeField]
    private TextMeshProUGUI _countText;
    [SerializeField]
    private GameObject _heartDockPlusPopupPrefab;
    [SerializeField]
    private GameObject _watchAdBtn;
    [SerializeField]
    private GameObject _sunbutst;
    [SerializeField]
    private GameObject _textFree;
    [SerializeField]
    private GameObject _icon_wifi;
    [SerializeField]
    private TextMeshProUGUI CounterText;
    [SerializeField]
    private TextMeshProUGUI SaleText;
    [SerializeField]
    private GameObject FlashSale;

    [Space(10)]
    [SerializeField]
    private Button _slotMachineButton;
    [SerializeField]
    private TextMeshProUGUI _slotMachineText;
    [SerializeField]
    private RectTransform _slotMachineSunbutst;
    /// <summary>
    /// Resting positions of the slot-machine parts, stored before InitSlotMachineButton pushes them
    /// off to the side. ShowSlotMachineButton tweens back to these positions.
    /// </summary>
    private Vector2 _slotMachineButtonPos;
    private Vector2 _slotMachineTextPos;
    private Vector2 _slotMachineSunbutstPos;

    /// <summary>
    /// Peak scale of the flash-sale badge's ping-pong pulse.
    /// </summary>
    private Vector3 scaled = new Vector3(1.15f, 1.15f, 1.15f);
    public List<GameData.TimedSaleItem> timedSales;
    /// <summary>
    /// _count is the target gem value, and _currentCount is the value now shown in the text.
    /// SetCount tweens from the second to the first, so an interrupted tween resumes from the
    /// displayed number.
    /// </summary>
    private int _count = 0;
    private int _currentCount = 0;
    /// <summary>
    /// Last computed remaining sale time. Update compares the new value against it before it
    /// refreshes the countdown text.
    /// </summary>
    private TimeSpan ts;
    public Color StartColor;
    public Color EndColor;
    /// <summary>
    /// Only one sale mode drives Update: when timedSale is set it takes precedence over flashSale,
    /// both in Update and in FlashSaleButtonOnClick.
    /// </summary>
    private bool flashSale;
    private bool timedSale;
    private long ticks;
    /// <summary>
    /// The first entry of the active timed sales. It supplies the countdown end time and is passed
    /// to the timed-sale window.
    /// </summary>
    private GameData.TimedSaleItem item;
    /// <summary>
    /// Guards AddLoopedEffect so that repeated ReInit calls do not stack more infinite tweens on
    /// the same objects.
    /// </summary>
    private bool setLooped;

    private void Awake()
    {
        EventManager.OnGemsCountChangedEvent += OnGemsCountChanged;
        EventManager.OnShowFlashSale += OnShowFlashSale;
    }

    void OnApplicationFocus(bool focus)
    {
        // Rebuilds everything when the app regains focus, because the gem count, ad readiness and
        // sale end times may have changed while it was in the background.
        if(focus)
        {
            ReInit();
        }
        
    }

    private void Start()
    {
        ReInit();
        InitSlotMachineButton();
        
        // The slot-machine button is revealed at once only when its unlock tutorial has already
        // been seen. Otherwise it stays hidden where InitSlotMachineButton parked it.
        if(Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.VILLAGE && Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_SLOTMACHINE_UNLOCK))
        {
            ShowSlotMachineButton();
        }
    }

    private void ReInit()
    {
        // Starts from a known state: ad button, sunburst, wifi icon and sale badge hidden, and the
        // "free" text shown. The conditions below then re-enable what applies.
        _watchAdBtn.SetActive(false);
        _sunbutst.SetActive(false);
        _icon_wifi.SetActive(false);
        _textFree.SetActive(true);

        FlashSale.SetActive(false);
        // Jumps straight to the stored gem count with no count-up animation.
        SetCountForce(Singleton<GameManager>.Instance.Settings.User.GetGemsCount());
        bool sceneActive = false;
        if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.VILLAGE)
        {
            sceneActive = true;

        }
        // The free-gems ad offer needs all of these: the village scene, an unused bonus, a level
        // number above 2, and a rewarded ad that is ready. If no ad is ready, the button is hidden
        // again in the same call.
        if (sceneActive && Singleton<GameManager>.Instance.Player.FreeGemsBonus && Singleton<GameManager>.Instance.Player.CurrentLevelNumber > 2)
        {
            _watchAdBtn.SetActive(true);
            _sunbutst.SetActive(true);
            _watchAdBtn.GetComponent<Button>().interactable = true;

            if (!Enhance.IsRewardedAdReady("NEUTRAL"))
            {
                _watchAdBtn.SetActive(false);
                _sunbutst.SetActive(false);
            }
        }

        //activate flash sale if countdown not expired
        timedSales = Singleton<GameManager>.Instance.GameData.GetActiveTimedSales(0);
        // Timed sales are checked first, and only in the village. When none is active, the
        // player's flash-sale end time decides instead.
        if (sceneActive && timedSales.Count > 0)
        {
            item = timedSales[0];
            timedSale = true;
         
            FlashSale.SetActive(true);

            if (!setLooped)
            {
                AddLoopedEffect();
            }
        }
        else
        {
            timedSale = false;
            // An end time in the past is reset to 0 and the badge is hidden. Because 0 minus the
            // current ticks is negative, a reset end time stays hidden on every later ReInit.
            if (Singleton<GameManager>.Instance.Player.FlashSaleEndTime - DateTime.Now.Ticks < 0)
            {
                Singleton<GameManager>.Instance.Player.FlashSaleEndTime = 0;
                FlashSale.SetActive(false);
            }
            else if (sceneActive)
            {
                flashSale = true;
                FlashSale.SetActive(true);
                if (!setLooped)
                {
                    AddLoopedEffect();
                }
            }
        }
    }

    private void AddLoopedEffect()
    {
        // The sale text colour swings between StartColor and EndColor over 2 s each way, and the
        // badge pulses to scaled over 1.5 s. Both loop forever (-1). They are registered on
        // SaleText and FlashSale, not on the object that SetCount cancels.
        LeanTween.value(SaleText.gameObject, StartColor, EndColor, 2f)
        .setOnUpdate((Color val) =>
        {
            SaleText.color = val;
        }).setLoopPingPong(-1);

        LeanTween.scale(FlashSale, scaled, 1.5f).
           setEase(LeanTweenType.easeInOutElastic).
           setLoopPingPong(-1);

        setLooped = true;
    }

    private void OnDestroy()
    {
        EventManager.OnGemsCountChangedEvent -= OnGemsCountChanged;
        EventManager.OnShowFlashSale -= OnShowFlashSale;
    }

    /// <summary>
    /// oldCount is the count now stored in user settings. It is compared with _count, the last
    /// target, so only an increase spawns the "+N" popup. For example, a target of 20 and a stored
    /// value of 25 show "+5", then count up over 0.05 s.
    /// </summary>
    private void OnGemsCountChanged(EventData e)
    {
        int oldCount = Singleton<GameManager>.Instance.Settings.User.GetGemsCount();
        int diff = oldCount - _count;
        if (diff > 0)
        {
            var heartsPopup = Instantiate(_heartDockPlusPopupPrefab, Vector3.zero, Quaternion.identity);
            heartsPopup.GetComponent<HeartDockPlusPopup>().SetAmount(diff);
            heartsPopup.GetComponent<HeartDockPlusPopup>().StartAnimation();
            // Parenting without keeping world position lets the popup be placed by the local
            // offset on the next line, relative to the dock.
            heartsPopup.transform.SetParent(gameObject.transform, false);
            heartsPopup.transform.localPosition = new Vector3(-45, -10, 0);
            heartsPopup.transform.SetAsLastSibling();
        }
        SetCount(oldCount);
    }

    private void SetCountForce(int count)
    {
        // Cancelling the running count tween first keeps a leftover tween from overwriting the
        // value set here.
        LeanTween.cancel(base.gameObject);
        _count = count;
        UpdateCount(count);
    }

    private void UpdateCount(int count)
    {
        _countText.text = count.ToString();
        _currentCount = count;
    }

    private void SetCount(int count)
    {
        _count = count;
        LeanTween.cancel(base.gameObject);

        // Example: with 100 shown and a new value of 700, the duration is 0.01 × 600 = 6 s, which
        // is capped to 5 s.
        float time = CHANGE_SPEED * Math.Abs(_count - _currentCount);
        if (time > MAX_TIME)
        {
            time = MAX_TIME;
        }

        LeanTween.value(base.gameObject, _currentCount, _count, time)
        .setOnUpdate((float val) =>
        {
            // The cast truncates the tweened float, so the text shows whole gem numbers only.
            UpdateCount((int)val);
        });
    }

    public void AddButtonOnClick()
    {
        // On level 7, with SavedLevel at -1 and no in-app purchase, pressing the button completes
        // tutorial 47: it is marked shown, the UI is unlocked and a close is requested. This
        // happens even when the shop open below is then skipped.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 7 && 
            Singleton<GameManager>.Instance.Player.SavedLevel == -1 &&
            !Singleton<GameManager>.Instance.Player.player_bought_inapp)
        {
            Singleton<GameManager>.Instance.Player.TutorialsShowed.Add(TutorialConsts.TUTORIAL_47);
            Singleton<GameManager>.Instance.GameFlow.UnlockUI();

            var closeData = new EventData("OnTutorialCloseNeededEvent");
            closeData.Data["id"] = TutorialConsts.TUTORIAL_47;

            Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(closeData);
        }

        // When time is stopped, the shop cannot be opened from the match-3 scene.
        if (Singleton<GameManager>.Instance.Player.TimeStop)
        {
            if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3)
            {
                return;
            }
        }

        var data = new EventData("OnOpenFormNeededEvent");
        data.Data["form"] = UIConsts.FORM_ID.SHOP;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
    }

    private void WatchAdButtonOnClick()
    {
        if (Singleton<GameManager>.Instance.Player.TimeStop)
        {
            if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3)
            {
                return;
            }
        }

        var data = new EventData("OnOpenFormNeededEvent");
        data.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        data.Data["type"] = "watch_AD";
        data.Data["parameter"] = Localer.GetText("WatchAdForFiveGems");
        // The "yes" path only requests the rewarded ad. Gems come later from the animation, and
        // only when the ad reports success. A failed ad leaves the bonus and button untouched and
        // does not show the slot-machine introduction.
        data.Data["callbackYes"] = new UnityEngine.Events.UnityAction(() =>
        {
            Singleton<MelvedexAdsManager>.Instance.ShowRewardedAd(result =>
            {
                if (result)
                {
                    GemsCollectedShowAnimaion();

                    Singleton<GameManager>.Instance.Player.FreeGemsBonus = false;
                    _watchAdBtn.SetActive(false);
                    _sunbutst.SetActive(false);

                    ShowSlotMachineIntroduceWindow();
                }
            }, 2);
        });

        // Declining still leads to the slot-machine introduction window, which checks its own
        // conditions.
        data.Data["callbackNo"] = new UnityEngine.Events.UnityAction(() =>
        {
            ShowSlotMachineIntroduceWindow();
        });

        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);

        // Closes tutorial 44 right after the confirm window is requested, with its close callback
        // suppressed through "ignoreCallback".
        var closeData = new EventData("OnTutorialCloseNeededEvent");
        closeData.Data["id"] = TutorialConsts.TUTORIAL_44;
        closeData.Data["ignoreCallback"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(closeData);
    }

    private void GemsCollectedShowAnimaion()
    {
        Vector3 centerPos = Vector3.zero;
        // These locals fix the effect: a non-zero effectType starts the rise and the fly-in, a
        // count of 2 picks the plural caption ("2 " plus the plural text), and a non-zero
        // needToShowName fades the caption out.
        int effectType = 1;
        int count = 2;
        int needToShowName = 1;

        string itemId = GameData.GetStringFromInventoryItem(GameData.ItemType.Gem);

        GameObject floatingIcon = new GameObject("FloatingIcon_" + itemId);
        // The floating icon is a sibling of the dock, centred in the parent's rect, and starts
        // invisible (alpha 0) without blocking clicks.
        floatingIcon.transform.SetParent(gameObject.transform.parent, false);

        RectTransform iconRectTransform = floatingIcon.AddComponent<RectTransform>();
        iconRectTransform.pivot = new Vector2(0.5f, 0.5f);
        iconRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        iconRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        iconRectTransform.sizeDelta = new Vector2(0f, 0f);
        iconRectTransform.anchoredPosition = centerPos;
        iconRectTransform.transform.localScale = Vector3.one;

        CanvasGroup itemGroup = floatingIcon.AddComponent<CanvasGroup>();
        itemGroup.alpha = 0f;
        itemGroup.blocksRaycasts = false;

        GameObject sunburstPrefab = Resources.Load("Prefabs/Effects/Sunburst/SunburstMatch3", typeof(GameObject)) as GameObject;
        GameObject nameObjPrefab = Resources.Load("Prefabs/Match3/Board/Effects/CollectingItemCaption", typeof(GameObject)) as GameObject;

        //Add Sunburst
        GameObject sunburst = Instantiate(sunburstPrefab, Vector3.zero, Quaternion.identity);
        sunburst.transform.SetParent(floatingIcon.transform, false);
        sunburst.transform.localScale = Vector3.zero;

        // The sunburst grows over 1 s, then fades and shrinks from 1.5 s to 2 s. The 2 s rise
        // below then completes just as it disappears.
        LeanTween.scale(sunburst, Vector3.one, 1f);
        LeanTween.value(sunburst, 1f, 0f, 0.5f)
            .setDelay(1.5f)
            .setOnUpdate((val) =>
            {
                sunburst.GetComponent<CanvasGroup>().alpha = val;
            });
        LeanTween.scale(sunburst, Vector3.zero, 0.5f)
            .setDelay(1.5f);

        //Add item name
        GameObject itemName = Instantiate(nameObjPrefab, Vector3.zero, Quaternion.identity);
        itemName.transform.SetParent(floatingIcon.transform, false);

        string itemNameStr = "";
        itemNameStr = Localer.GetText(itemId);

        if (count > 1)
        {
            itemNameStr = Localer.GetText(itemId + "_plural");
            itemNameStr = string.Format("{0} {1}", count, itemNameStr);
        }
        itemName.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = itemNameStr;

        if (needToShowName != 0)
        {
            LeanTween.value(itemName, 1f, 0f, 0.5f)
                .setDelay(1.5f)
                .setOnUpdate((val) =>
                {
                    itemName.GetComponent<CanvasGroup>().alpha = val;
                });
        }

        // addTreasureImage first parents the image to the dock. It is then moved under the
        // floating icon with its local position kept at the centre.
        Image itemImage = addTreasureImage(Vector3.zero, itemId);
        itemImage.transform.SetParent(floatingIcon.transform, false);
        Vector3 firstStagePos = centerPos + new Vector3(0, 70f, 0);

        LeanTween.value(floatingIcon, 0f, 1f, 0.5f)
                  .setOnUpdate((val) =>
                  {
                      itemGroup.alpha = val;
                  });

        if (effectType != 0)
        {
            LeanTween.moveLocalY(floatingIcon, firstStagePos.y, 2f).setOnComplete(() =>
            {
                // CollectGemAnim has to run before the image is destroyed, because it clones that
                // image and reads its world position. The sunburst and caption tweens are
                // cancelled so they do not outlive their destroyed parent.
                CollectGemAnim(itemImage);
                Destroy(itemImage.gameObject);
                LeanTween.cancel(sunburst);
                LeanTween.cancel(itemName);
                Destroy(floatingIcon);
            });
            MusicManager.playSound("use_boots_power-up");
        }
    }

    private void CollectGemAnim(Image icon)
    {
        // The lookup uses the absolute path "/UICanvas". Both points are converted into that
        // canvas's local space, so the clone flies from the icon to GemsPanel/GemIcon within one
        // coordinate system.
        Transform ui = transform.root.Find("/UICanvas");
        Transform gemIcon = ui.Find("GemsPanel/GemIcon");
        Vector3 pos = ui.InverseTransformPoint(icon.transform.position);
        Vector3 stopPos = ui.InverseTransformPoint(gemIcon.position);
        GameObject gemObj = Instantiate(icon.gameObject, ui.transform, false);
        gemObj.transform.localPosition = pos;
        float distTotal = Vector3.Distance(pos, stopPos);

        LeanTween.value(gemObj, pos, stopPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
          .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
          .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
          .setOnUpdate(val =>
          {
              float distCur = Vector3.Distance(val, stopPos);
              gemObj.transform.localPosition = val;
              // The scale follows the remaining share of the distance, with a floor of 0.3. For
              // example, with 400 total, 200 left gives 0.5, and 100 left gives 0.25, clamped to
              // 0.3.
              float s = Mathf.Max(distCur / distTotal, 0.3f);
              gemObj.transform.localScale = new Vector3(s, s, 1);
          })
          .setOnComplete(() =>
          {
              // Gems are granted only when the flight completes, so the counter changes once the
              // gem reaches the icon.
              Singleton<GameManager>.Instance.Player.AddGems(Consts.GEMS_FOR_ADD_REWARD);
              Destroy(gemObj);
          });
    }

    void Update()
    {
        if (timedSale)
        {
            // Timed sales compare UTC ticks with the item's end timestamp, while the flash sale
            // below uses local DateTime.Now ticks. Once a timed sale reaches zero, the counter
            // stops refreshing, but the badge stays until the next ReInit.
            ticks = System.TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).Ticks;
            if ((new System.TimeSpan(item.EndTimestamp - ticks)).TotalSeconds != ts.TotalSeconds)
            {
                ts = new System.TimeSpan(item.EndTimestamp - ticks);
                if (ts.TotalSeconds > 0)
                {
                    UpdateCount(ts);
                }
            }
        }
        else if (flashSale)
        {
            if ((new System.TimeSpan(Singleton<GameManager>.Instance.Player.FlashSaleEndTime-DateTime.Now.Ticks)).TotalSeconds != ts.TotalSeconds)
            {
                ts = new System.TimeSpan(Singleton<GameManager>.Instance.Player.FlashSaleEndTime - DateTime.Now.Ticks);
                if (ts.TotalSeconds > 0)
                {
                    UpdateCount(ts);
                }
                else
                {
                    // When the flash sale runs out, it ends here: the flag is cleared and the
                    // badge hidden without waiting for ReInit.
                    flashSale = false;
                    FlashSale.SetActive(false);
                }
            }
        }
    }

    void UpdateCount(TimeSpan _ts)
    {
        if (CounterText != null)
        {
            // Hours come from TotalHours, so periods longer than a day do not wrap. For example, 1
            // day 2 h 5 min 9 s shows "26:05:09".
            CounterText.text = string.Format("{0}:{1:00}:{2:00}", Mathf.FloorToInt((float)_ts.TotalHours), _ts.Minutes, _ts.Seconds);
        }
    }

    public void FlashSaleButtonOnClick()
    {
        if (timedSale)
        {
            var data = new EventData("OnOpenFormNeededEvent");
            data.Data["form"] = UIConsts.FORM_ID.TIMED_SALE_WINDOW;
            // The timed-sale window receives the sale item itself. The flash-sale window gets only
            // the form id.
            data.Data["item"] = item;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
        }
        else
        {
            var data = new EventData("OnOpenFormNeededEvent");
            data.Data["form"] = UIConsts.FORM_ID.FLASH_SALE_WINDOW;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
        }
    }

    private void OnShowFlashSale(EventData e)
    {
        // The badge state is rebuilt first, so that the optional "open" request one second later
        // opens the window for the current sale mode.
        ReInit();
        if (e.Data.ContainsKey("open"))
        {
            LeanTween.delayedCall(1f, () =>
            {
                FlashSaleButtonOnClick();
            });
        }
    }

    private Image addTreasureImage(Vector3 pos, string itemName)
    {
        // Builds a non-blocking Image holding the sprite for the item. Its size starts at zero and
        // is then replaced by the sprite's native size. It is placed at pos relative to its
        // parent.
        GameObject gemObj = new GameObject();
        gemObj.name = "_iconTreasure";

        CanvasGroup itemGroup = gemObj.AddComponent<CanvasGroup>();
        itemGroup.blocksRaycasts = false;

        //set parent
        gemObj.transform.parent = gameObject.transform;
        RectTransform myRectTransform = gemObj.AddComponent<RectTransform>();

        Image image = gemObj.AddComponent<Image>();
        image.sprite = MatchAnimFabrik.InstantiateInventoryItemSprite(itemName);

        myRectTransform.anchoredPosition3D = new Vector3(0f, 0f, 0f);

        myRectTransform.pivot = new Vector2(0.5f, 0.5f);
        myRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        myRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        myRectTransform.sizeDelta = new Vector2(0, 0);
        myRectTransform.anchoredPosition3D = pos;

        image.SetNativeSize();

        image.transform.localScale = new Vector3(1, 1, 1);

        return image;
    }

    private void InitSlotMachineButton()
    {
        // Only in the village are the resting positions stored and the three parts shifted 350
        // units right and hidden. ShowSlotMachineButton depends on those stored positions, which
        // stay at zero otherwise.
        if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.VILLAGE)
        {
            _slotMachineButtonPos = _slotMachineButton.image.rectTransform.anchoredPosition;
            _slotMachineTextPos = _slotMachineText.rectTransform.anchoredPosition;
            _slotMachineSunbutstPos = _slotMachineSunbutst.anchoredPosition;

            Vector2 slotMachineMovePosition = new Vector2(350f, 0f);
            _slotMachineButton.image.rectTransform.anchoredPosition += slotMachineMovePosition;
            _slotMachineText.rectTransform.anchoredPosition += slotMachineMovePosition;
            _slotMachineSunbutst.anchoredPosition += slotMachineMovePosition;

            _slotMachineButton.gameObject.SetActive(false);
            _slotMachineText.gameObject.SetActive(false);
            _slotMachineSunbutst.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Activates the three parts and tweens each from its shifted spot back to its stored resting
    /// position, over the standard show time.
    /// </summary>
    public void ShowSlotMachineButton()
    {
        _slotMachineButton.gameObject.SetActive(true);
        _slotMachineText.gameObject.SetActive(true);
        _slotMachineSunbutst.gameObject.SetActive(true);

        Helpers.MoveRectTransform(_slotMachineButton.image.rectTransform, _slotMachineButtonPos, UIConsts.SHOW_TWEEN_TIME);
        Helpers.MoveRectTransform(_slotMachineText.rectTransform, _slotMachineTextPos, UIConsts.SHOW_TWEEN_TIME);
        Helpers.MoveRectTransform(_slotMachineSunbutst, _slotMachineSunbutstPos, UIConsts.SHOW_TWEEN_TIME);
    }

    public void SlotMachineButtonOnClick()
    {
        var data = new EventData("OnOpenFormNeededEvent");
        data.Data["form"] = UIConsts.FORM_ID.SLOT_MACHINE;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
    }

    private void ShowSlotMachineIntroduceWindow()
    {
        // The introduction appears only above level 2, before the unlock tutorial has been seen,
        // and while no tutorial is running. If no VillageRootUIController exists in the scene, the
        // null-conditional call does nothing.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber > 2 &&
            !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_SLOTMACHINE_UNLOCK) &&
             Tutorials.Instance.CurrentTutorials.Count == 0)
        {
            FindObjectOfType<VillageRootUIController>()?.ShowSlotMachineIntroductionWindow();
        }
    }
}
