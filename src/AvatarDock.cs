/*
 * Builds a one-level leaderboard and shows the entry just ahead of the current user. Fake accounts
 * get points from per-level percentages of the third star threshold, and saved local users get
 * their best score for this level. Start polls every 0.5 s until the match board data is
 * initialized, then Init fills and sorts `_leaders` and calls UpdateAvatar. Score events re-run
 * UpdateAvatar. It raises the user's stored points to the live star points, moves the user's entry
 * up with MovePlayerUp, and shows one avatar button with a name and score. A cave level shows only
 * the user's own avatar, and that button cannot be clicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
 
public class AvatarDock : MonoBehaviour
{

	#region Private members
	/// <summary>
	/// Sorted highest points first by Init; null until Init has run.
	/// </summary>
	List<LeaderboardData> _leaders = null;
	/// <summary>
	/// UniqueId of the entry whose name matches the settings user; keeps its previous value (0 at
	/// first) if no saved user matches.
	/// </summary>
	int _currentUserId = 0;
	int _level;
    #endregion

    #region Public members
    public List<GameObject> AvatarButtons;
    public GameObject FacebookAvatarButton;
    Image _facebookAvatarImage;

    string CurrentDisplayedID
    {
        get
        {
            return _currentDisplayedID;
        }
        set
        {
            _currentDisplayedID = value;
        }
    }
    string _currentDisplayedID = null;
    public Text NameText;
    public Text ScoreText;
    #endregion

    public GameObject EffectPrefab = null;
    /// <summary>
    /// UniqueId of the entry whose avatar is shown now; -1 means nothing has been shown since Init,
    /// so the first display plays no effect.
    /// </summary>
    int _currentAvatarOwner = -1;
    bool _caveLevel;
    void Awake()
    {
        EventManager.OnPointsCountChangedEvent += OnPointsCountChanged;
        EventManager.OnAddScorePoints += OnAddScorePoints;
        _facebookAvatarImage = FacebookAvatarButton.transform.Find("Mask/AvatarImage").GetComponent<Image>();

    }
    void OnDestroy()
    {
        EventManager.OnPointsCountChangedEvent -= OnPointsCountChanged;
        EventManager.OnAddScorePoints -= OnAddScorePoints;
    }
    void OnAddScorePoints(EventData e)
    {

        UpdateAvatar();
    }
    void OnPointsCountChanged(EventData e)
    {
        // обновляем для себя очки
        UpdateAvatar();
    }
    void UpdateAvatar()
    {

        // Live score for the running match; it only replaces the stored value when it is higher.
        int myPoints = GameManager.Instance.Player.MatchBoardData.Scores.StarPoints;
        int playersPlace = 0;

        for (int i = 0; i < _leaders.Count; ++i)
        {
            // The entry is read out, changed and written back into the list. playersPlace stays 0
            // unless the points rose, and then MovePlayerUp does nothing.
            if (_leaders[i].UniqueId == _currentUserId)
            {
                if (_leaders[i].Points < myPoints)
                {
                    LeaderboardData t = _leaders[i];
                    t.Points = myPoints;
                    _leaders[i] = t;
                    playersPlace = i;
                }

                break;
            }
        }

        MovePlayerUp(playersPlace);

        // Every button is hidden first so that at most one avatar is active after this call.
        for (int i = 0; i < AvatarButtons.Count; ++i)
        {
            AvatarButtons[i].SetActive(false);
        }
        FacebookAvatarButton.SetActive(false);

        if (_caveLevel)
        {
            OnCaveLevel();
            return;
        }

        for (int i = 0; i < _leaders.Count; ++i)
        {
            if (_leaders[i].UniqueId == _currentUserId)
            {
                // The user leads, so the user's own avatar is shown with the "rank one" texts
                // instead of a rival's name and score.
                if (i == 0)
                {
                    AvatarButtons[_leaders[i].AvatarId].gameObject.SetActive(true);
                    NameText.text = Localer.GetText("YouAreRank");
                    ScoreText.text = Localer.GetText("NumberOne");
                    int oldOwner = _currentAvatarOwner;

                    // Same owner as last time: no effect is spawned.
                    if (_currentAvatarOwner == _leaders[i].UniqueId)
                        break;

                    _currentAvatarOwner = _leaders[i].UniqueId;

                    // First display after Init only records the owner; the effect is reserved for
                    // later changes of the leader ahead.
                    if (oldOwner == -1)
                        break;

                    CreateEffect();
                }
                else
                {
                    // Shows the entry directly above the user, e.g. sorted [A 300, B 200, user
                    // 150] shows B's avatar with "200".
                    AvatarButtons[_leaders[i - 1].AvatarId].gameObject.SetActive(true);
                    NameText.text = _leaders[i - 1].Name;
                    ScoreText.text = _leaders[i - 1].Points.ToString();
                    int oldOwner = _currentAvatarOwner;

                    if (_currentAvatarOwner == _leaders[i - 1].UniqueId)
                        break;

                    _currentAvatarOwner = _leaders[i - 1].UniqueId;

                    if (oldOwner == -1)
                        break;

                    CreateEffect();
                }
                break;
            }
        }
    }

    void CreateEffect()
    {
        // The effect is a child of the dock at local (110, -10) and is destroyed after 4 s.
        GameObject go = GameObject.Instantiate(EffectPrefab, new Vector3(0, 0), Quaternion.identity);
        go.transform.SetParent(transform, false);
        go.transform.localPosition = new Vector3(110, -10);
        Destroy(go, 4f);
    }

    private static int SortByPoints(LeaderboardData o1, LeaderboardData o2)
    {
        // Negated comparison gives descending order: 300 vs 200 compares as 1, becomes -1, so 300
        // sorts first. List.Sort is not stable, so equal scores have no fixed order.
        return o1.Points.CompareTo(o2.Points) * -1;
    }

    /// <summary>
    /// Clears both texts and shows the user's own avatar with its Button made non-interactable; no
    /// avatar appears if the user has no entry.
    /// </summary>
    public void OnCaveLevel()
    {
        NameText.text = "";
        ScoreText.text = "";

        for (int i = 0; i < _leaders.Count; ++i)
        {
            if (_leaders[i].UniqueId == _currentUserId)
            {
                GameObject go = AvatarButtons[_leaders[i].AvatarId];
                go.SetActive(true);
                go.GetComponent<Button>().interactable = false;
                break;
            }
        }
    }
    /// <summary>
    /// Retries by method name every 0.5 s until the board data exists and reports Initialized.
    /// </summary>
    void TryInit()
    {
        if (GameManager.Instance.Player.MatchBoardData != null && GameManager.Instance.Player.MatchBoardData.Initialized)
        {
            Init();
        }
        else
            Invoke("TryInit", 0.5f);
    }

    void Start()
    {
        TryInit();
    }

    void Init()
    {

	    _caveLevel = GameManager.Instance.Player.MatchBoardData.LevelType == LevelType.Cave;

        _level = GameManager.Instance.Player.CurrentLevelNumber;
        _leaders = new List<LeaderboardData>();

        // `i` keeps counting across both loops, so fake accounts get UniqueIds 0 to
        // FAKE_ACCAUNTS_COUNT-1 and saved users follow.
        int i = 0;
        int myAvatarID = GameManager.Instance.Settings.User.AvatarId;
        for (int p = 0; p < Consts.FAKE_ACCAUNTS_COUNT; ++p)
        {
            LeaderboardData _data = new LeaderboardData();
            _data.Name = Localer.GetText("FakePlayer_" + p);
            _data.UniqueId = i;
            _data.IsPlayer = false;
            _data.Place = 0;

            // Fake score is a percentage of the third star threshold, e.g. 80 with 5000 needed
            // gives 4000; the percentage table is indexed by level minus one.
            int pointsNeeded = GameManager.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[2];
            _data.Points = (int)(GameManager.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[p] * pointsNeeded / 100f);
            // A fake account whose index equals the user's avatar id gets avatar 6, 5 or 7
            // instead, so it does not share the user's picture. At this point `_currentUserId`
            // still holds its value from before Init.
            if (i == myAvatarID)
            {
                if (i % 2 == 0)
                    _data.AvatarId = 6;
                else if (_currentUserId % 2 == 0)
                    _data.AvatarId = 5;
                else
                    _data.AvatarId = 7;
            }
            else
                _data.AvatarId = i;

            _leaders.Add(_data);
            i++;
        }

        string name = GameManager.Instance.Settings.User.Name;
        // Each saved user's points come from MaxPoints stored under the level number as a string,
        // or 0 if that key is absent.
        foreach (var pair in GameManager.Instance.Settings.Users)
        {
            LeaderboardData _data = new LeaderboardData();
            _data.Name = pair.Key;
            _data.UniqueId = i;
            _data.Points = 0;
            _data.Place = 0;
            _data.AvatarId = GameManager.Instance.Settings.Users[_data.Name].AvatarId;

            string s = _level.ToString();
            if (pair.Value.MapPointsData.ContainsKey(s))
                _data.Points = pair.Value.MapPointsData[s].MaxPoints;

            // The current user is always added; other users only appear once they have scored on
            // this level.
            if (_data.Name == name)
            {
                _currentUserId = _data.UniqueId;
                _data.IsPlayer = true;
                _leaders.Add(_data);
                ++i;
            }
            else if (_data.Points > 0)
            {
                _data.IsPlayer = false;
                _leaders.Add(_data);
                ++i;
            }

        }
        // Reset so the UpdateAvatar call below counts as a first display and spawns no effect.
        _currentAvatarOwner = -1;
        _leaders.Sort(SortByPoints);

        UpdateAvatar();

    }

    /// <summary>
    /// Bubbles the entry at playersPlace upward while the entry above has no more points, so ties
    /// put the user ahead. E.g. [300, 200, 250] swaps 250 above 200, then stops because 300 &gt;
    /// 250.
    /// </summary>
    void MovePlayerUp(int playersPlace)
    {
        for (int i = playersPlace - 1; i >= 0; --i)
        {
            if (_leaders[i].Points > _leaders[i + 1].Points)
            {
                break;
            }
            else
            {
                LeaderboardData ld = _leaders[i];
                _leaders[i] = _leaders[i + 1];
                _leaders[i + 1] = ld;
            }
        }
    }

    /// <summary>
    /// Opens the leaderboard form, except on cave levels or when the user's LastLevelWinTrigger
    /// flag is set.
    /// </summary>
    public void AvatarButtonOnClick()
    {
        if (_caveLevel)
            return;
        if (GameManager.Instance.Settings.User.LastLevelWinTrigger)
            return;
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.LEADERBOARD;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }
    public void FacebookAvatarButtonOnClick()
    {
        AvatarButtonOnClick();
    }
}
