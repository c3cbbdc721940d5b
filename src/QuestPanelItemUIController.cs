/*
 * Drives one quest tab that slides horizontally between a closed and an opened X position and
 * lists the quest's required items, each marked done or not. Init fills in the texts, the giver
 * and reward sprites, and rebuilds the item rows. A tab click or SlideIn then animates the tab
 * open, and a press outside its rect slides it back. When a slide-in finishes and every row is
 * done, the Complete coroutine flies a reward effect, grants gold or gems, slides the tab away,
 * has the parent QuestsPanelUIController remove it and records the quest as completed. The
 * _animating flag gates clicks and slides so that one slide runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestPanelItemUIController : MonoBehaviour
{
    [SerializeField]
    private Transform RequiredItemsContainer;
    [SerializeField]
    private GameObject RequiredItemPrefab;
 
    [SerializeField]
    private GameObject _unlockParticlePrefab;
    

    [SerializeField]
    private Image _tabImage;
    [SerializeField]
    private Image _giverImage;

    [SerializeField]
    private TextMeshProUGUI _questName;
    [SerializeField]
    private TextMeshProUGUI _questDescription;
    [SerializeField]
    private TextMeshProUGUI _rewardValue;
    [SerializeField]
    private Image _rewardImage;

    [SerializeField]
    private List<Sprite> _tabImages;
    [SerializeField]
    private List<Sprite> _givers;
    [SerializeField]
    private List<Sprite> _rewardImages;

    /// <summary>
    /// Anchored X the tab tweens to when opened; _closedPositionX is where Init places the tab and
    /// where SlideOut returns it.
    /// </summary>
    [SerializeField]
    private float _openedPositionX;
    [SerializeField]
    private float _closedPositionX;

    private QuestsSO.Quest _quest;
    public QuestsSO.Quest Quest
    {
        get
        {
            return _quest;
        }
    }

    /// <summary>
    /// Handle of the running slide tween, kept so that a new slide can cancel it; it is reset to
    /// null when a slide completes.
    /// </summary>
    private LTDescr _slideTweaner;

    /// <summary>
    /// Becomes true only when a slide-in tween completes, and false when a slide-out completes.
    /// </summary>
    private bool _isOpened;
    /// <summary>
    /// Set at the start of a slide or of the completion sequence, and cleared when a slide tween
    /// completes.
    /// </summary>
    private bool _animating;

    /// <summary>
    /// Runs the parallel actions added in Complete, such as the reward flight; Update advances it
    /// every frame by Time.deltaTime.
    /// </summary>
    private ZActionWorker _worker;

    /// <summary>
    /// Row controllers built by AddItem and read by IsComplete; ClearList creates the list, so Init
    /// must run before AddItem or IsComplete.
    /// </summary>
    private List<TributeRequiredItemUIController> _items;

    private RectTransform _rectTransform;
    /// <summary>
    /// Looks up the RectTransform on first use and caches it for later calls.
    /// </summary>
    private RectTransform MyRectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = gameObject.GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
        set { _rectTransform = value; }
    }

    public Vector2 CurrentPosition
    {
        get
        {
            return MyRectTransform.anchoredPosition;
        }
    }

    private void Awake()
    {
        _worker = new ZActionWorker();
    }

    private void Update()
    {

        // Outside presses are ignored while a slide or the completion sequence is running.
        if (!_animating)
        {
            if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
            {

                HideIfClickedOutside();
            }
        }

        // The worker is advanced even while animating, so the reward flight keeps moving during
        // the completion sequence.
        _worker.UpdateActions(Time.deltaTime);

    }

    private void HideIfClickedOutside()
    {
        if (!RectTransformUtility.RectangleContainsScreenPoint(MyRectTransform, Input.mousePosition, GameManager.Instance.GameFlow.GetUICamera()))
        {
            // Only a press outside the rect, while the tab is open and idle, slides it closed.
            if (_isOpened && !_animating)
            {
                SlideOut();
            }
        }
    }

    public void TabOnClick()
    {
        // Clicks are dropped while GameFlow disallows this object's name or a slide is running;
        // otherwise the click toggles the tab.
        if (GameManager.Instance.GameFlow.IsClickAllowed(gameObject.name) && !_animating)
        {
            if (_isOpened)
            {
                SlideOut();
            }
            else
            {
                SlideIn();
            }
        }
    }

    public void Init(QuestsSO.Quest quest, int slotId)
    {
        _quest = quest;
        // Every tab starts at the closed X and keeps its current Y; ShowQuest may then overwrite
        // the position with SetPosition.
        MyRectTransform.anchoredPosition = new Vector2(_closedPositionX, MyRectTransform.anchoredPosition3D.y);

        ClearList();
        foreach (QuestsSO.QuestRequiredItem requiredItem in quest.RequiredItems)
        {
            QuestsSO.QuestRequiredItem required = requiredItem;

            // A required item names either an item type, used by its enum name, or, when the type
            // is None, a free-form item name; that string serves as both the inventory key and the
            // localization key.
            string itemName = required.ItemType != GameData.ItemType.None ? required.ItemType.ToString() : required.ItemName;
            int itemsCount = GameManager.Instance.Player.GetItemsCount(itemName);
            string strLine = Localer.GetText(itemName);
            // The count suffix appears only for amounts above 1, e.g. 2 owned of 5 gives "Name
            // (2/5)" and 7 owned of 5 gives "Name (7/5)"; a row is done when owned >= required.
            if (required.Amount > 1)
            {
                strLine += string.Format(" ({0}/{1})", itemsCount, required.Amount);
            }
            AddItem(strLine, itemsCount >= required.Amount);
        }

        _questName.text = Localer.GetText(quest.Name);
        _questDescription.text = Localer.GetText(quest.Description);
        _rewardValue.text = quest.RewardAmount.ToString();

        // The giver sprite is chosen by a case-insensitive match of quest.Giver against the sprite
        // names; if nothing matches, the previous sprite stays.
        for (int i = 0; i < _givers.Count; i++)
        {
            if (quest.Giver.ToLower() == _givers[i].name.ToLower())
            {
                _giverImage.sprite = _givers[i];
                break;
            }
        }

        ChangeTabColor(slotId);
        SetRewardImage();
    }

    private void SetRewardImage()
    {
        // Gold looks up the "gold" sprite; any other reward type is matched by its lower-cased
        // enum name.
        if (_quest.RewardItem == GameData.ItemType.Gold)
        {
            _rewardImage.sprite = GetRewardSprite("gold");
        }
        else
        {
            _rewardImage.sprite = GetRewardSprite(_quest.RewardItem.ToString().ToLower());
        }
    }

    /// <summary>
    /// Returns the first sprite whose lower-cased name contains rewardName, so a sprite with a
    /// longer name can also match. It falls back to the first sprite when none matches, so the list
    /// must not be empty.
    /// </summary>
    private Sprite GetRewardSprite(string rewardName)
    {
        for (int i = 0; i < _rewardImages.Count; i++)
        {
            if (_rewardImages[i].name.ToLower().Contains(rewardName))
            {
                return _rewardImages[i];
            }
        }

        return _rewardImages[0];
    }

    public void UpdateInfo()
    {

    }

    public void SetPosition(Vector2 pos)
    {
        MyRectTransform.anchoredPosition = pos;
    }

    private void ClearList()
    {
        // Destroy is deferred to the end of the frame, so the old rows stay as children until
        // then, while _items starts empty at once.
        foreach (Transform child in RequiredItemsContainer)
        {
            Destroy(child.gameObject);
        }

        _items = new List<TributeRequiredItemUIController>();
    }

    public void AddItem(string txt, bool state)
    {
        TributeRequiredItemUIController newItem = Instantiate(RequiredItemPrefab, RequiredItemsContainer, false).GetComponent<TributeRequiredItemUIController>();
        newItem.Init(txt, state);
        _items.Add(newItem);
    }

    /// <summary>
    /// Opens the tab: cancels a pending tween, brings the tab to the front, closes tutorial 21 and
    /// tweens to the opened X. Completion sets the open state and, if every row is done, starts
    /// Complete.
    /// </summary>
    public void SlideIn()
    {
        if (_animating)
        {
            return;
        }
        if (!_isOpened)
        {
            _animating = true;
            if (_slideTweaner != null)
            {
                LeanTween.cancel(gameObject, _slideTweaner.id);
            }

            // As the last sibling the tab is drawn on top of the other tabs.
            transform.SetAsLastSibling();
            MusicManager.playSound("upgrades_scroll");
            //tutorial 21 close
            EventData closeData = new EventData("OnTutorialCloseNeededEvent");
            closeData.Data["id"] = TutorialConsts.TUTORIAL_21;
            GameManager.Instance.EventManager.CallOnTutorialCloseNeededEvent(closeData);
            _slideTweaner = LeanTween.move(MyRectTransform, new Vector3(_openedPositionX, MyRectTransform.anchoredPosition3D.y, MyRectTransform.anchoredPosition3D.z), UIConsts.SHOW_TWEEN_TIME)
                .setOnComplete(() =>
                {
                    _isOpened = true;
                    _animating = false;
                    _slideTweaner = null;
                    // A quest that is already satisfied completes as soon as it finishes opening;
                    // TryToCompleteQuest on the panel calls SlideIn to use exactly this.
                    if (IsComplete())
                    {
                        StartCoroutine(Complete());
                    }
                });
        }
    }

    /// <summary>
    /// removePanel lets the completion sequence force a slide-out even while _animating is set. It
    /// also moves the target 150 units below the closed X, e.g. a closed X of -300 gives -450.
    /// </summary>
    private void SlideOut(bool removePanel = false)
    {
        if (!_animating|| removePanel)
        {
            if (_isOpened)
            {
                if (_slideTweaner != null)
                {
                    LeanTween.cancel(gameObject, _slideTweaner.id);
                }
                MusicManager.playSound("upgrades_scroll");
                _animating = true;
                float offset = removePanel ? -150 : 0;
                _slideTweaner =  LeanTween.move(MyRectTransform,new Vector3( _closedPositionX + offset, MyRectTransform.anchoredPosition3D.y, MyRectTransform.anchoredPosition3D.z), UIConsts.SHOW_TWEEN_TIME)
                    .setOnComplete(() =>
                    {
                        _isOpened = false;
                        _animating =  false;
                        _slideTweaner = null;
                    });
            }
            //tutorial 16 add
            EventData ob = new EventData("OnTutorialNeededEvent");
            // Requests tutorial 16 on the inventory button, which is found by absolute path under
            // UICanvas, whether or not the tab was open.
            ob.Data["id"] = TutorialConsts.TUTORIAL_16;
            ob.Data["obj"] = transform.root.Find(@"/UICanvas/TopMenuPanel/ButtonInventory").gameObject;
            ob.Data["offset"] = new Vector2(0, 230);
            GameManager.Instance.EventManager.CallOnTutorialNeededEvent(ob);
        }
    }

    private void ChangeTabColor(int slotId)
    {
        // Alternates tab sprites by slot: even slot ids use the first sprite and odd ones the
        // second.
        _tabImage.sprite = slotId % 2 == 0 ? _tabImages[0] : _tabImages[1];
    }

    public void MoveUp()
    {
        // Shifts the tab up by 150, the same spacing ShowQuest uses between tabs, into the slot of
        // a removed tab.
        LeanTween.move(MyRectTransform, MyRectTransform.anchoredPosition3D + new Vector3(0, 150, 0), 0.5f);
    }

    /// <summary>
    /// True when every row is done; with no rows it returns true.
    /// </summary>
    public bool IsComplete()
    {
        bool complete = true;
        for (int i = 0; i < _items.Count; i++)
        {
            if (!_items[i].State)
            {
                complete = false;
                break;
            }
        }
        return complete;
    }

    /// <summary>
    /// Chooses where the reward flight ends: a named child of the canvas for gems or gold, and
    /// otherwise this tab itself.
    /// </summary>
    private Transform GetResContainer(GameData.ItemType rewardItem, Transform uiCanvas)
    {
        switch (rewardItem)
        {
            case GameData.ItemType.Gem:
                return uiCanvas.Find(@"GemsPanel/GemIcon");
            case GameData.ItemType.Gold:
                return uiCanvas.Find(@"TopMenuPanel/ResourcesDock/FoodCount");

        }

        return transform;

    }

    /// <summary>
    /// Completion sequence: announces the quest, waits 1.3 s, flies a particle along the PotCollect
    /// spline from the reward icon to the resource container over half that time, and grants the
    /// reward once that half has passed. It then slides the tab away and, after the hide time,
    /// removes the panel and records the quest.
    /// </summary>
    private IEnumerator Complete()
    {
        _animating = true;
        MusicManager.playSound("collect_chronicle_rune");
        EventData ob = new EventData("OnBigTextConfirmEvent");
        ob.Data["message"] = "UI.QuestCompleted";
        GameManager.Instance.EventManager.CallOnBigTextConfirmEvent(ob);
        float flyTime = 1.3f;
        yield return new WaitForSeconds(flyTime);

        Transform uiCanvas = transform.root.Find("/UICanvas");
        Transform resContainer = GetResContainer(_quest.RewardItem, uiCanvas);

        // Both ends are converted into the canvas's local space because the particle is parented
        // to the canvas and placed by localPosition.
        Vector2 startPos = uiCanvas.InverseTransformPoint(_rewardImage.transform.position);

        Vector2 endPos = uiCanvas.InverseTransformPoint(resContainer.position);
        var fx = Instantiate(_unlockParticlePrefab, uiCanvas, false);
        fx.transform.localPosition = startPos;

        List<Vector3> passablePath = GameManager.Instance.GameData.XMLSplineData["PotCollect"];

        MoveSplineAction collectSlider = new MoveSplineAction(fx, passablePath, startPos, endPos, flyTime / 2);
        _worker.AddParalelAction(collectSlider);

        yield return new WaitForSeconds(flyTime / 2);
        AchiveReward();
 
        SlideOut(true);
        yield return new WaitForSeconds(UIConsts.HIDE_TWEEN_TIME);
        // The parent must carry a QuestsPanelUIController, and removal there destroys this object.
        // Destroy takes effect at the end of the frame and no yield follows, so the remaining
        // lines still run.
        transform.parent.GetComponent<QuestsPanelUIController>().RemoveQuestPanel(Quest.Name);
        GameManager.Instance.Player.CompleteQuest(Quest.QuestId);
        GameManager.Instance.EventManager.CallOnUpdateTribute(null);
        // The end-of-side-quests notice appears only once, because its tutorial flag is set before
        // the form is requested.
        if (GameManager.Instance.Player.AllRegularQuestsUsed
            && !GameManager.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_END_SIDE_QUESTS))
        {
            GameManager.Instance.Player.SetTutorialShowed(TutorialConsts.TUTORIAL_END_SIDE_QUESTS);
            EventData questEnd = new EventData("OnOpenFormNeededEvent");
            questEnd.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
            questEnd.Data["type"] = "information_dialog";
            questEnd.Data["parameter"] = Localer.GetText("UI.EndSideQuests");
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(questEnd);
        }
        DailyQuestManager.OnDailyQuestEvent(DailyQuestType.Complete_X_Quests, 1);

    }

    private void AchiveReward()
    {
        if (_quest.RewardItem == GameData.ItemType.Gold)
        {
            // The gold amount is parsed back from the reward label that Init set, and the event
            // carries the new gold total rather than the amount added.
            GameManager.Instance.Player.Resources[ResourceType.Gold] += int.Parse(_rewardValue.text);
            EventData ob = new EventData("OnResourceCollectedEvent");
            ob.Data["type"] = ResourceType.Gold;
            ob.Data["amount"] = (int)GameManager.Instance.Player.Resources[ResourceType.Gold];
            GameManager.Instance.EventManager.CallOnResourceCollectedEvent(ob);
            DailyQuestManager.OnCollectResource(ResourceType.Gold, _quest.RewardAmount);
        }
        else if (_quest.RewardItem == GameData.ItemType.Gem)
        {
            GameManager.Instance.Settings.User.AddGems(int.Parse(_rewardValue.text));
        }
        else
        {
            Debug.LogWarning("Unknown reward type: " + _quest.RewardItem.ToString());
        }
    }
}
