/*
 * Drives a level preview window. When opened with a level, it shows the level's tile counts, the
 * gold key, earned stars with their score targets, a badge marker and a short leaderboard, and
 * sets the play button's label and availability from saved progress and lives. Start caches child
 * objects by name and builds six leaderboard rows once, and OpenForm relies on Start having run.
 * Map data comes from cached level info or from a map loader, and both routes land in
 * OnMapLoadComplete, which stores the three star thresholds that UpdateStars and Refill read.
 * Pressing play may pass through an abandon confirmation, a power-up ad offer or an interstitial
 * before PlayLevel records the level and switches scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class PlayWindowUIController : BaseUIController
{
    public GameObject BadgeBack { get; set; }
    public Image GoldKey { get; set; }
    public List<TextMeshProUGUI> CaptionTexts { get; set; }
    public List<TextMeshProUGUI> ValueTexts { get; set; }
    public List<int> Values { get; set; }
    public TextMeshProUGUI LevelText { get; set; }
    public Scrollbar Scroll { get; set; }

    /// <summary>
    /// Number of leaderboard rows instantiated in Start and the most rows shown at once;
    /// MovePlayerUp also trims the list to six.
    /// </summary>
    private const int LIST_SIZE = 6;

    /// <summary>
    /// Local position of the first leaderboard row. Each next row sits ITEMS_DY lower, so rows land
    /// at y 60, 10, -40 and so on down to -190 for the sixth.
    /// </summary>
    private const float START_X = 148f;
    private const float START_Y = 60f;

    private const float ITEMS_DY = 50;

    /// <summary>
    /// Start sets this to -1, and OpenForm replaces it when called with a "level" entry. Levels are
    /// 1-based, as the XML lookups use _level - 1.
    /// </summary>
    private int _level = 0;
    /// <summary>
    /// Taken from the "type" entry. PlayLevel sends "challenge" to the challenge scene and any
    /// other value to the normal match scene.
    /// </summary>
    private string _type;
    public string MapsPath = "Levels";

    public PopupTrigger _popupTrigger;

    private List<PlayListItem> _scrollItems = null;

    private List<LeaderboardData> _leaders = null;

    /// <summary>
    /// UniqueId of the current user's leaderboard entry, set during Refill. Refill reads it for the
    /// fake avatar choice before reassigning it, so that choice uses the value from the previous
    /// Refill, or 0 the first time.
    /// </summary>
    private int _currentUserId = 0;

    private GameObject[] _stars;
    private GameObject _starsBacks;

    /// <summary>
    /// Filled from children PlayWindowBubble_1 to _3 in order, so index i is the target bubble for
    /// star i.
    /// </summary>
    private List<GameObject> _targetScorePopups;

    /// <summary>
    /// Points needed for one, two and three stars, filled by OnMapLoadComplete. Index 2, the
    /// three-star score, also scales the fake leaderboard scores.
    /// </summary>
    private List<int> _pointsForStars;

    /// <summary>
    /// Map point that PlayLevel saves into user settings.
    /// </summary>
    private Vector3 _pointPos;

    private UIButton _playButton;
    private TextMeshProUGUI _playButtonText;

    private Transform _additionalFon;

    public override bool OpenForm(EventData e)
    {
        TryRescale();

        // A "justopen" request shows the window as it was, without reloading level data.
        if (e.Data.ContainsKey("justopen"))
        {
            return true;
        }

        // A "play" request starts the level directly and returns false; a life is spent unless the
        // request also carries "ad".
        if (e.Data.ContainsKey("play"))
        {
            if (!e.Data.ContainsKey("ad"))
            {
                // The life is taken before the lives-changed event is raised with sign "-", so
                // listeners see the decreased count.
                Singleton<GameManager>.Instance.Player.Lives--;

                EventData e1 = new EventData("OnLivesCountChangedEvent");
                e1.Data["sign"] = "-";
                Singleton<GameManager>.Instance.EventManager.CallOnLivesCountChangedEvent(e1);
            }

            PlayLevel();

            return false;
        }

        if (e.Data.ContainsKey("level"))
        {
            _level = (int)e.Data["level"];

            // A level equal to the user's saved level gets "Resume"; any other level gets "Play".
            if (Singleton<GameManager>.Instance.Settings.User.SavedLevel == _level)
            {
                _playButtonText.text = Localer.GetText("Resume");
            }
            else
            {
                _playButtonText.text = Localer.GetText("Play");
            }

            // With no lives left, only the player's saved level stays playable. Other levels get a
            // dimmed, disabled button whose popup trigger is switched on, and the else branch
            // undoes all four changes.
            if (Singleton<GameManager>.Instance.Player.Lives <= 0 && Singleton<GameManager>.Instance.Player.SavedLevel != _level)
            {
                //then only one reason - level is not finished
                _playButton.Disable();
                _playButton.GetComponent<CanvasGroup>().alpha = 0.5f;
                _playButton.GetComponent<PopupTrigger>().SetActive(true);
                _playButton.GetComponent<PopupTrigger>().enabled = true;
            }
            else
            {
                _playButton.Enable();
                _playButton.GetComponent<CanvasGroup>().alpha = 1f;
                _playButton.GetComponent<PopupTrigger>().SetActive(false);
                _playButton.GetComponent<PopupTrigger>().enabled = false;
            }

            _type = (string)e.Data["type"];

            // Default map point, overwritten when the request carries both "x" and "y" as floats.
            _pointPos = new Vector2(18.646812f, 23.70441f);

            if (e.Data.ContainsKey("x"))
            {
                _pointPos.x = (float)e.Data["x"];
                _pointPos.y = (float)e.Data["y"];
            }

            LevelText.text = Localer.GetText("level") + " " + _level.ToString();

            MatchLevelInfo levelInfo = null;
            // Cached level info is used when present; otherwise the map is loaded from XML map
            // data at index _level - 1, with OnMapLoadComplete as the callback. Either way,
            // _pointsForStars must hold three entries before UpdateStars and Refill below read it.
            Singleton<GameManager>.Instance.Settings.LevelsInfo.TryGetValue(_level, out levelInfo);
            if (levelInfo == null)
            {
                new MatchMapDataLoader(Singleton<GameManager>.Instance.GameData.XMLmapData.Items[_level - 1].Level, OnMapLoadComplete, _level);
            }
            else
            {
                OnMapLoadComplete(levelInfo);
            }

            CaptionTexts[0].text = Localer.GetText("TreasureChests");
            CaptionTexts[1].text = Localer.GetText("ResourceVeins");
            CaptionTexts[2].text = Localer.GetText("Rocks");
            CaptionTexts[3].text = Localer.GetText("GroundTiles");
            CaptionTexts[4].text = Localer.GetText("CratesAndDirt");

            BadgeBack.SetActive(true);

            // The badge image is faded to transparent or to opaque with zero duration, so it
            // changes at once. In both branches the badge popup trigger is enabled if Start
            // created one.
            if (Singleton<GameManager>.Instance.Settings.User.MapPointsData[_level.ToString()].Badge == false)
            {
                if (_popupTrigger != null)
                    _popupTrigger.enabled = true;
                BadgeBack.transform.Find("Badge").GetComponent<Image>().CrossFadeAlpha(0, 0, false);
            }
            else
            {
                if (_popupTrigger != null)
                    _popupTrigger.enabled = true;
                BadgeBack.transform.Find("Badge").GetComponent<Image>().CrossFadeAlpha(1, 0, false);
            }


            UpdateStars();

            // All rows are hidden first; Refill's UpdateScrollList then activates only the rows
            // that have an entry.
            SetVisibleLeaderboard(false);
            Refill();
        }

        return true;
    }

    public void SetVisibleLeaderboard(bool state)
    {
        // Walks every row created in Start. Before Start runs, _scrollItems is still null and this
        // throws.
        for (int i = 0; i < _scrollItems.Count; i++)
        {
            _scrollItems[i].SetVisible(state);
        }
    }

    private void HideStars()
    {
        _starsBacks.SetActive(false);
        for (int i = 0; i < 3; ++i)
        {
            _stars[i].SetActive(false);
        }
    }

    private void HideLeaderboards()
    {
        for (int i = 0; i < LIST_SIZE; i++)
        {
            _scrollItems[i].gameObject.SetActive(true);
            _scrollItems[i].DisableItem(i);
        }
    }

    private void ShowLeaderboard(bool state)
    {
        for (int i = 0; i < LIST_SIZE; i++)
        {
            _scrollItems[i].gameObject.SetActive(state);
            _scrollItems[i].DisableItem(i);
        }
    }

    public void ButtonSendAllOnClick()
    {
    }

    /// <summary>
    /// Reads the saved star count for the level. Stars up to that count are made visible; the rest
    /// stay active but fully transparent. Every star's popup shows its own threshold, so this needs
    /// three values in _pointsForStars.
    /// </summary>
    private void UpdateStars()
    {
        _starsBacks.SetActive(true);

        int starsCount = Singleton<GameManager>.Instance.Settings.User.MapPointsData[_level.ToString()].Stars;
        int i = 0;

        for (i = 0; i < starsCount; ++i)
        {
            _stars[i].SetActive(true);

            Color cl = _stars[i].GetComponent<Image>().color;
            cl.a = 255;
            _stars[i].GetComponent<Image>().color = cl;

            _stars[i].GetComponent<PopupTrigger>().SetText(_pointsForStars[i].ToString() + " " + Localer.GetText("pts"));
        }
        for (; i < 3; ++i)
        {
            _stars[i].SetActive(true);

            Color cl = _stars[i].GetComponent<Image>().color;
            cl.a = 0;
            _stars[i].GetComponent<Image>().color = cl;

            _stars[i].GetComponent<PopupTrigger>().SetText(_pointsForStars[i].ToString() + " " + Localer.GetText("pts"));
        }

        // With all three stars there is no next target, so every bubble is hidden and every star's
        // popup is enabled.
        if (starsCount >= 3)
        {
            for (i = 0; i < _targetScorePopups.Count; ++i)
            {
                _targetScorePopups[i].SetActive(false);
                _stars[i].GetComponent<PopupTrigger>().enabled = true;
            }
            return;
        }

        // Otherwise only the bubble at index starsCount shows. It is moved horizontally over the
        // first unearned star, shows that star's threshold, and that star's own popup is disabled.
        // Example: with one star earned, bubble index 1 (child PlayWindowBubble_2) sits above star
        // 1 and shows _pointsForStars[1].
        for (i = 0; i < _targetScorePopups.Count; ++i)
        {
            if (i != starsCount)
            {
                _targetScorePopups[i].SetActive(false);
                _stars[i].GetComponent<PopupTrigger>().enabled = true;
            }
            else
            {
                _targetScorePopups[i].SetActive(true);
                _stars[i].GetComponent<PopupTrigger>().enabled = false;
                Vector3 pos = _targetScorePopups[i].transform.localPosition;
                pos.x = _stars[starsCount].transform.localPosition.x;
                _targetScorePopups[i].transform.localPosition = pos;

                _targetScorePopups[i].transform.Find("Score").GetComponent<TextMeshProUGUI>().text = _pointsForStars[starsCount].ToString() + " " + Localer.GetText("pts");
            }
        }
    }

    /// <summary>
    /// Rebuilds the leaderboard from scratch: fake players first, then saved users, then a sort by
    /// points descending, the player lifted among ties, a trim to six rows and a redraw. UniqueId
    /// is a running counter across both groups, so it is unique only within one Refill.
    /// </summary>
    public void Refill()
    {
        _leaders.Clear();

        int id = 0;
        int currentUserAvatarId = Singleton<GameManager>.Instance.Settings.User.AvatarId;

        for (int i = 0; i < Consts.FAKE_ACCAUNTS_COUNT; ++i)
        {
            LeaderboardData leaderDataFake = new LeaderboardData();
            leaderDataFake.Name = Localer.GetText("FakePlayer_" + i);
            leaderDataFake.UniqueId = id;
            // A fake score is a truncated percentage of the three-star score; for example, 80
            // percent of 1000 gives 800.
            leaderDataFake.Points = (int)(Singleton<GameManager>.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * _pointsForStars[2] / 100f);
            leaderDataFake.IsPlayer = false;
            leaderDataFake.Place = 0;
            // A fake whose id equals the user's avatar id gets another avatar: 6 for an even id,
            // otherwise 5 or 7 depending on the parity of _currentUserId.
            if (id == currentUserAvatarId)
            {
                if (id % 2 == 0)
                    leaderDataFake.AvatarId = 6;
                else
                    if (_currentUserId % 2 == 0)
                        leaderDataFake.AvatarId = 5;
                    else
                        leaderDataFake.AvatarId = 7;
            }
            else
            {
                leaderDataFake.AvatarId = id;
            }

            _leaders.Add(leaderDataFake);
            ++id;
        }

        string name = Singleton<GameManager>.Instance.Settings.User.Name;

        foreach (KeyValuePair<string, UserData> user in Singleton<GameManager>.Instance.Settings.Users)
        {
            LeaderboardData leaderData = new LeaderboardData();
            leaderData.Name = user.Key;
            leaderData.UniqueId = id;
            leaderData.Points = 0;
            leaderData.Place = 0;
            leaderData.AvatarId = Singleton<GameManager>.Instance.Settings.Users[leaderData.Name].AvatarId;

            string levelStr = _level.ToString();
            if (user.Value.MapPointsData.ContainsKey(levelStr))
            {
                leaderData.Points = user.Value.MapPointsData[levelStr].MaxPoints;
            }

            // The current user is always listed, even with zero points. Other users appear only
            // with points above zero, and id advances only for entries that are added.
            if (leaderData.Name == name)
            {
                _currentUserId = leaderData.UniqueId;
                leaderData.IsPlayer = true;
                _leaders.Add(leaderData);
                ++id;
            }
            else if (leaderData.Points > 0)
            {
                leaderData.IsPlayer = false;
                _leaders.Add(leaderData);
                ++id;
            }
        }
        // List.Sort is not stable, so the order among equal scores is not fixed; MovePlayerUp then
        // settles it for the player.
        _leaders.Sort(SortByPoints);
        MovePlayerUp();
        SetCurrentItemNormStart();
        ReInit();
    }

    /// <summary>
    /// Starting from the first entry marked IsPlayer (index 0 if none), swaps it upward while the
    /// entry above has no more points, so the player leads any tie. Places 1..N are assigned before
    /// trimming, so every kept entry keeps its full-list rank. A player beyond index 5 is brought
    /// to index 5 by removing entries from index 4. With the player at index 8, three entries go,
    /// leaving the top four, the former index 7 and the player. The list is then cut to six.
    /// </summary>
    void MovePlayerUp()
    {
        int playerId = 0;
        for (int i = 0; i < _leaders.Count; ++i)
        {
            if (_leaders[i].IsPlayer)
            {
                playerId = i;
                break;
            }
        }

        for (int i = playerId - 1; i >= 0; --i)
        {
            if (_leaders[i].Points > _leaders[i + 1].Points)
                break;

            LeaderboardData leaderDataTemp = _leaders[i];
            _leaders[i] = _leaders[i + 1];
            _leaders[i + 1] = leaderDataTemp;

            playerId = i;
        }

        for (int i = 0; i < _leaders.Count; ++i)
        {
            LeaderboardData leaderDataTemp = _leaders[i];
            leaderDataTemp.Place = i + 1;
            _leaders[i] = leaderDataTemp;
        }

        if (playerId > 5)
        {
            _leaders.RemoveRange(4, playerId - 5);
        }

        if (_leaders.Count > 6)
        {
            _leaders.RemoveRange(6, _leaders.Count - 6);
        }
    }

    /// <summary>
    /// Negating CompareTo reverses the order, so higher points sort first.
    /// </summary>
    private static int SortByPoints(LeaderboardData o1, LeaderboardData o2)
    {
        return o1.Points.CompareTo(o2.Points)*(-1);
    }

    /// <summary>
    /// Up to six entries fit without scrolling, so the value resets to 0. With more entries, the
    /// value is set from the player's position. The scrollbar object is hidden in both branches.
    /// </summary>
    void SetCurrentItemNormStart()
    {
        if (_leaders.Count < 7)
        {
            Scroll.value = 0;
            Scroll.gameObject.SetActive(false);
        }
        else
        {
            Scroll.gameObject.SetActive(false);
            Scroll.value = (float)ItemNumberToNorm(_currentUserId);
        }

        UpdateScrollList();
    }

    /// <summary>
    /// Shows six consecutive entries, starting from the index that the scroll value maps to, and
    /// hides rows past the end. Each shown row gets its entry and startId + 1, its 1-based position
    /// in the list.
    /// </summary>
    void UpdateScrollList()
    {
        int startId = NormToItemNumber(Scroll.value);

        for (int i = 0; i < LIST_SIZE; ++i)
        {
            if (startId >= _leaders.Count)
            {
                _scrollItems[i].gameObject.SetActive(false);
            }
            else
            {
                _scrollItems[i].InitItem(_leaders[startId], startId + 1);
                _scrollItems[i].gameObject.SetActive(true);
            }
            startId++;
        }

        SelectItem();
    }

    /// <summary>
    /// Every row gets the current user's lives count and false.
    /// </summary>
    void SelectItem()
    {
        for (int i = 0; i < LIST_SIZE; ++i)
        {
            _scrollItems[i].UpdateHighlight(Singleton<GameManager>.Instance.Settings.User.Lives, false);
        }
    }

    /// <summary>
    /// Runs once and finds children by fixed names, so a renamed child in the window prefab breaks
    /// these lookups. It builds the leaderboard rows and the optional badge popup, then hides the
    /// window unless Dynamic is set.
    /// </summary>
    private void Start()
    {
        transform.localScale = Vector3.one; 
        _pointsForStars = new List<int>();

        _level = -1;
        _leaders = new List<LeaderboardData>();

        Transform windowFon = transform.Find("PlayWindowFon");
        _additionalFon = windowFon.Find("AdditionalFon");
        CaptionTexts = new List<TextMeshProUGUI>();
        for (int i = 0; i < 5; i++)
        {
            CaptionTexts.Add(windowFon.Find("CaptionText_" + i).GetComponent<TextMeshProUGUI>());
        }

        ValueTexts = new List<TextMeshProUGUI>();
        for (int i = 0; i < 5; i++)
        {
            ValueTexts.Add(windowFon.Find("ValueText_" + i).GetComponent<TextMeshProUGUI>());
        }

        LevelText = windowFon.Find("LevelText").GetComponent<TextMeshProUGUI>();
        Values = new List<int> { 0, 0, 0, 0 };

        transform.Find("ButtonSendAll").gameObject.SetActive(false);
        transform.Find("HeartIcon").gameObject.SetActive(false);

        Transform button = transform.Find("PlayWindowPlayButton");
        _playButton = button.GetComponent<UIButton>();
        _playButtonText = button.Find("Text").GetComponent<TextMeshProUGUI>();
        _playButton.GetComponent<PopupTrigger>().SetActive(false);
        _playButton.GetComponent<PopupTrigger>().enabled = false;

        //3 stars
        _stars = new GameObject[3];
        _stars[0] = transform.Find("PlayWindowStar_0").gameObject;
        _stars[1] = transform.Find("PlayWindowStar_1").gameObject;
        _stars[2] = transform.Find("PlayWindowStar_2").gameObject;
        _stars[0].SetActive(false);
        _stars[1].SetActive(false);
        _stars[2].SetActive(false);
        _starsBacks = transform.Find("PlayWindowGreyStars").gameObject;

        //target score bubbles
        _targetScorePopups = new List<GameObject>();
        for (int i = 1; i < 4; ++i)
        {
            _targetScorePopups.Add(transform.Find("PlayWindowBubble_" + i).gameObject);
        }

        // key
        GoldKey = windowFon.Find("GoldKey").GetComponent<Image>();

        //badge
        BadgeBack = windowFon.Find("BadgeBack").gameObject;
        // The badge popup is built only while stages remain in the badges data. BadgesStage picks
        // a min/max pair: "{0}" in the needed text becomes the minimum, and the reward label shows
        // the maximum, both truncated to int.
        if (Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count > Singleton<GameManager>.Instance.Settings.User.BadgesStage)
        {
            UnityEngine.Object playWindowBadgePopupPrefab = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
            Transform playWindowBack = this.transform;
            _popupTrigger = BadgeBack.AddComponent<PopupTrigger>();

            _popupTrigger.SetPopupPrefab(playWindowBadgePopupPrefab);
            _popupTrigger.SetParentForPopup(playWindowBack);
            _popupTrigger.SetTextId("badge_rules");
            _popupTrigger.enabled = false;

            Transform popupBody = _popupTrigger.GetPopupScript().transform;
            popupBody.Find("CountText").GetComponent<TextMeshProUGUI>().text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();

            string badgesNeeded = Localer.GetText("BadgesNeeded");
            Vector2 badgeLimits = Singleton<GameManager>.Instance.GameData.XMLbadgesData[Singleton<GameManager>.Instance.Settings.User.BadgesStage];
            int badgesNeededMin = (int)badgeLimits.x;
            int badgesNeededMax = (int)badgeLimits.y;
            badgesNeeded = badgesNeeded.Replace("{0}", badgesNeededMin.ToString());
            popupBody.Find("NeededText").GetComponent<TextMeshProUGUI>().text = badgesNeeded;

            popupBody.Find("RewardAmount").GetComponent<TextMeshProUGUI>().text = badgesNeededMax.ToString();
        }

        Scroll = HelperFunctions.GetChildGameObject(windowFon.gameObject, "ScrollBar").GetComponent<Scrollbar>();
        // Dragging the scrollbar redraws the rows through OnScrollValueChanged.
        Scroll.onValueChanged.AddListener(OnScrollValueChanged);

        _scrollItems = new List<PlayListItem>();
        UnityEngine.Object playListItemPrefab = null;

        _additionalFon.gameObject.SetActive(false);

        playListItemPrefab = Resources.Load("Prefabs/UI/play_window/PlayListItem");
        for (int i = 0; i < LIST_SIZE; ++i)
        {
            // Each row is parented to this window without keeping world position, then placed by
            // START_X, START_Y and ITEMS_DY.
            GameObject itemObj = (GameObject)(GameObject.Instantiate(playListItemPrefab));
            itemObj.transform.SetParent(this.transform, false);
            itemObj.transform.localPosition = new Vector3(START_X, START_Y - ITEMS_DY * i, 0.1f);
            itemObj.name = "Item_" + i;
            _scrollItems.Add(itemObj.GetComponent<PlayListItem>());
        }

        if (!Dynamic)
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same redraw as UpdateScrollList, driven by the current Scroll.value rather than the value
    /// passed in.
    /// </summary>
    void OnScrollValueChanged(float value)
    {
        int startId = NormToItemNumber(Scroll.value);

        for (int i = 0; i < LIST_SIZE; ++i)
        {
            if (startId >= _leaders.Count)
            {
                _scrollItems[i].gameObject.SetActive(false);
            }
            else
            {
                _scrollItems[i].InitItem(_leaders[startId], startId + 1);
                _scrollItems[i].gameObject.SetActive(true);
            }
            startId++;
        }

        SelectItem();
    }

    /// <summary>
    /// Maps a 0..1 scroll value to the first visible index, using a step of 1/(count - 6 + 0.5);
    /// zero always maps to 0. Example: with 10 entries the step is 1/4.5, so 0.5 gives 2.25,
    /// truncated to 2.
    /// </summary>
    int NormToItemNumber(float norm)
    {
        if (norm == 0)
            return 0;

        int points = _leaders.Count;

        float n = 1f / (points - LIST_SIZE + 0.5f);
        int result = (int)(norm / n);

        return result;
    }

    /// <summary>
    /// Finds the index of the entry with the given UniqueId (0 if none matches); indexes below 6
    /// give 0. Near the end the index is shifted back so six rows still fit. With 10 entries and
    /// index 7 only 3 remain, so it becomes 4 and the result is 4/4.5, about 0.89.
    /// </summary>
    float ItemNumberToNorm(int itemId)
    {
        int id = 0;
        for (int i = 0; i < _leaders.Count; ++i)
        {
            if (_leaders[i].UniqueId == itemId)
            {
                id = i;
                break;
            }
        }

        int literCount = _leaders.Count;

        if (id < 6)
            return 0f;

        int max = literCount - id;

        if (max < 6)
        {
            id -= (6 - max);
        }

        float n = 1f / (literCount - 6 + 0.5f);
        return id * n;
    }

    public void StatisticWindowCloseButtonOnClick()
    {
        Hide();
    }

    /// <summary>
    /// True on level numbers 2, 5, 8 and so on when an ad is ready; logs a message whenever none is
    /// ready.
    /// </summary>
    private bool CouldShowAdForPowerUp()
    {
        if (!Singleton<MelvedexAdsManager>.Instance.IsReady())
        {
            Debug.Log("Advertisement not ready.");
        }

        return ((Singleton<GameManager>.Instance.Player.CurrentLevelNumber - 2) % 3) == 0 && Singleton<MelvedexAdsManager>.Instance.IsReady();
    }

    /// <summary>
    /// Checks in order. If a different level is saved in progress, the abandon confirmation opens;
    /// failing that, the power-up ad offer; only otherwise TryPlayLevel. Each form route hides this
    /// window first.
    /// </summary>
    public void PlayWindowPlayButtonOnClick()
    {
        if (Singleton<GameManager>.Instance.Settings.User.SavedLevel > 0 && Singleton<GameManager>.Instance.Settings.User.SavedLevel != _level)
        {
            this.Hide();

            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
            e.Data["type"] = "confirm_abandon";
            e.Data["parameter"] = "normal";
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);

            return;
        }

        if(CouldShowAdForPowerUp())
        {
            this.Hide();

            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
            e.Data["type"] = "confirm_adforpowerup";
            e.Data["parameter"] = "normal";
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);

            return;
        }

        TryPlayLevel();
    }

    /// <summary>
    /// When an interstitial can show, the level starts only through the remove-ads window's
    /// callback after the ad; otherwise PlayLevel runs at once.
    /// </summary>
    void TryPlayLevel()
    {
        if (CouldShowAd())
        {
            Singleton<MelvedexAdsManager>.Instance.ShowInterstitial(HandleShowResult);

            return;
        }

        PlayLevel();
    }

    void HandleShowResult()
    {
        ShowRemoveAdsWindows();
    }

    /// <summary>
    /// Hides the window and requests the remove-ads form, handing it PlayLevel wrapped as a
    /// UnityAction under "callback".
    /// </summary>
    void ShowRemoveAdsWindows()
    {
        this.Hide();

        EventData e1 = new EventData("OnOpenFormNeededEvent");
        e1.Data["form"] = UIConsts.FORM_ID.REMOVE_ADS_WINDOW;
        UnityEngine.Events.UnityAction callback = () =>
        {
            PlayLevel();
        };
        e1.Data["callback"] = callback;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e1);
    }

    /// <summary>
    /// No ads when the user's ShowAds is off. Otherwise level numbers divisible by 3 (3, 6, 9 and
    /// so on) show one if it is ready.
    /// </summary>
    bool CouldShowAd()
    {
        if (!Singleton<GameManager>.Instance.Settings.User.ShowAds)
        {
            return false;
        }

        return (Singleton<GameManager>.Instance.Player.CurrentLevelNumber % 3 == 0) && Singleton<MelvedexAdsManager>.Instance.IsReady();
    }

    /// <summary>
    /// The level number and map point are saved into user settings before the scene transition.
    /// Music switches here only when Consts.SWITCH_MUSIC_IN_START is false.
    /// </summary>
    void PlayLevel()
    {
        Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber = _level;

        Singleton<GameManager>.Instance.Settings.User.MapLastPosX = _pointPos.x;
        Singleton<GameManager>.Instance.Settings.User.MapLastPosY = _pointPos.y;

        if (!Consts.SWITCH_MUSIC_IN_START)
        {
            MusicManager.PlayMatch3Tracks();
        }

        if (_type == "challenge")
        {
            Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3_CHALLANGE);

            return;
        }

        // The normal route also sets the static GameFlow.SceneToTransit; the challenge route
        // returns without it.
        GameFlow.SceneToTransit = UIConsts.SCENE_ID.MATCH3;
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
    }

    /// <summary>
    /// Fills the five value labels in the same order as CaptionTexts and shows the gold key only
    /// for a gold chest level. It replaces the three star thresholds that UpdateStars and Refill
    /// read. Passed to the map loader as its completion callback.
    /// </summary>
    void OnMapLoadComplete(MatchMapDataLoader mapData)
    {
        ValueTexts[0].text = mapData.TreasureChestsCount.ToString();
        ValueTexts[1].text = mapData.ResourseVeinsCount.ToString();
        ValueTexts[2].text = mapData.RocksCount.ToString();
        ValueTexts[3].text = mapData.GroundTilesCount.ToString();
        ValueTexts[4].text = mapData.CratesAndDirts.ToString();

        if (mapData.IsGoldChest)
        {
            GoldKey.color = new Color(1, 1, 1, 1);
        }
        else
        {
            GoldKey.color = new Color(1, 1, 1, 0);
        }

        _pointsForStars.Clear();
        for (int i = 0; i < 3; ++i)
        {
            _pointsForStars.Add(mapData.Scores.StarPointsNeeded[i]);
        }
    }

    /// <summary>
    /// Same filling from cached level info, called directly by OpenForm.
    /// </summary>
    void OnMapLoadComplete(MatchLevelInfo levelInfo)
    {
        ValueTexts[0].text = levelInfo.TreasureChestsCount.ToString();
        ValueTexts[1].text = levelInfo.ResourseVeinsCount.ToString();
        ValueTexts[2].text = levelInfo.RocksCount.ToString();
        ValueTexts[3].text = levelInfo.GroundTilesCount.ToString();
        ValueTexts[4].text = levelInfo.CratesAndDirts.ToString();

        if (levelInfo.IsGoldChest)
        {
            GoldKey.color = new Color(1, 1, 1, 1);
        }
        else
        {
            GoldKey.color = new Color(1, 1, 1, 0);
        }

        _pointsForStars.Clear();
        for (int i = 0; i < 3; ++i)
        {
            _pointsForStars.Add(levelInfo.Scores.StarPointsNeeded[i]);
        }
    }

    /// <summary>
    /// Called at the end of Refill; adds nothing beyond the base behaviour.
    /// </summary>
    public override void ReInit()
    {
        base.ReInit();

    }
}
