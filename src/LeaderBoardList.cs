/*
 * Builds the leaderboard for one level from fake accounts plus the current user, sorts it by
 * points from high to low, and shows it through a fixed pool of six PlayListItem rows. Init
 * creates the pool once and then calls Refill, which trims the list so the player stays visible
 * and fills the rows through the scrollbar position. When the player beats their stored best for
 * the level, UpdateUserLeaderBoard(int) calls RefillDynamic. That method rebuilds the full list,
 * lets each row update its own place, and slides the rows into their new order when the player's
 * place changes. The score text event pushes the current score into the user's row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardList : MonoBehaviour
{
    /// <summary>
    /// Number of pooled rows and of visible entries. The literals 6 and 7 in ItemNumberToNorm and
    /// SetCurrentItemNormStart follow this value.
    /// </summary>
    private const int LIST_SIZE = 6;

    /// <summary>
    /// Local position of the first row. Row i sits at y = 68 - 50*i, so row 5 sits at -182.
    /// </summary>
    private const float START_X = 148f;
    private const float START_Y = +68f;
    private const float ITEMS_DY = 50f;

    /// <summary>
    /// Tween speed in local units per second. Moving one slot (50 units) takes about 0.33 s.
    /// </summary>
    private const float DYNAMIC_CHANGE_SPEED = 150f;   
    private const float DYNAMIC_CHANGE_DX = 50f;

    public GameObject ScrollObject;
    private Scrollbar _scroll;
    /// <summary>
    /// The row pool, created once in Init. ChangePositionsDynamic re-sorts it into display order.
    /// </summary>
    private List<PlayListItem> _scrollItems;
    /// <summary>
    /// Stays null until the first Init, and Init uses that null to know the pool still has to be
    /// built.
    /// </summary>
    private List<LeaderboardData> _leaders;
    /// <summary>
    /// The UniqueId given to the current user in the last refill. The fake avatar choice reads it
    /// before the refill sets it again, so it holds the previous value (0 at first).
    /// </summary>
    private int _currentUserId;
    private int _level;
    private int _maxScores;
    private bool _needRepaint;
    /// <summary>
    /// Zero-based index of the player in _leaders, as found by MovePlayerUp.
    /// </summary>
    private int _playersPlace;
    /// <summary>
    /// True while row tweens run. _needDynamicChange records a reorder request that arrives during
    /// that time.
    /// </summary>
    private bool _inDynamicChange;
    private bool _needDynamicChange;
    private bool _useCurrentScore;

    void Awake()
    {
        // The subscription lasts from Awake to OnDestroy, so the handler also fires before Init.
        // That is why it checks _scrollItems for null.
        EventManager.OnScoreTextUpdatedEvent += UpdateUserLeaderBoard;
    }

    void OnDestroy()
    {
        EventManager.OnScoreTextUpdatedEvent -= UpdateUserLeaderBoard;
    }


    public void Init(int level, int maxScores, bool online = false, bool useCurrentScore = false)
    {
        _useCurrentScore = useCurrentScore;
        
        _level = level;
        _maxScores = maxScores;

        // Only the first call builds the pool and hooks the scrollbar. Later calls only store the
        // new level and maximum score and refill.
        if (_leaders == null)
        {
            _scroll = ScrollObject.GetComponent<Scrollbar>();
            _scroll.onValueChanged.AddListener(OnScrollValueChanged);
            
            _scrollItems = new List<PlayListItem>();
            UnityEngine.Object item = Resources.Load("Prefabs/UI/play_window/PlayListItem");
            
            for (int i = 0; i < LIST_SIZE; i++)
            {
                // The cast requires the loaded prefab to be a GameObject that carries a
                // PlayListItem.
                var playerItem = (GameObject)Instantiate(item);
                playerItem.transform.SetParent(transform);
                playerItem.transform.localScale = Vector3.one;
                playerItem.transform.localPosition = new Vector3(START_X, START_Y - ITEMS_DY * i, 0.1f);
                playerItem.name = "Item_" + i;
                _scrollItems.Add(playerItem.GetComponent<PlayListItem>());
            }
            
            _leaders = new List<LeaderboardData>();
        }
        
        Refill(online);
    }

    /// <summary>
    /// Rebuilds _leaders from the fake accounts and the current user, sorts it, trims it to six
    /// entries around the player, then positions the scrollbar and fills the rows.
    /// </summary>
    public void Refill(bool online = false)
    {
        var userData = Singleton<GameManager>.Instance.Settings.User;
        _leaders.Clear();
        
        //первые записи: массив фейков
        int id = 0;
        int uId = userData.AvatarId;
        for (int i = 0; i < Consts.FAKE_ACCAUNTS_COUNT; i++)
        {
            LeaderboardData data;
            data.Name = Localer.GetText("FakePlayer_" + i);
            data.UniqueId = id;
            // A fake score is a percentage of _maxScores, taken from the row for this level
            // (_level is 1-based). For example, 40 with a maximum of 3000 gives
            // (int)(40*3000/100f) = 1200.
            data.Points = (int) (Singleton<GameManager>.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * _maxScores/100f);
            data.IsPlayer = false;
            data.Place = 0;
            
            // A fake whose id equals the user's avatar id gets another avatar: 6 when the id is
            // even, otherwise 5 or 7 by the parity of _currentUserId.
            if (id == uId)
            {
                if (id%2 == 0)
                    data.AvatarId = 6;
                else
                {
                    if(_currentUserId%2 == 0)
                        data.AvatarId = 5;
                    else
                        data.AvatarId = 7;
                }
            }
            else
                data.AvatarId = id;

            _leaders.Add(data);
            id++;
        }
        
        string currentUser = userData.Name;
        // Every saved user is visited, but only the one whose name matches the current user is
        // added. Its points start at the current match StarPoints and are raised to the stored
        // best for this level when that is higher, e.g. 800 against a best of 1000 gives 1000.
        foreach (var userBoard in Singleton<GameManager>.Instance.Settings.Users)
        {
            LeaderboardData data;
            data.Name = userBoard.Key;
            data.UniqueId = id;
            data.Points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
            data.Place = 0;
            data.AvatarId = Singleton<GameManager>.Instance.Settings.Users[data.Name].AvatarId;
            
            string levelStr = _level.ToString();
            if (userBoard.Value.MapPointsData.ContainsKey(levelStr) && data.Points < userBoard.Value.MapPointsData[levelStr].MaxPoints)
                data.Points = userBoard.Value.MapPointsData[levelStr].MaxPoints;

            if (data.Name == currentUser)
            {
                _currentUserId = data.UniqueId;
                data.IsPlayer = true;
                
                _leaders.Add(data);
                // id grows only for added entries, so UniqueIds stay consecutive.
                id++;
            }
            
        }

        // List.Sort does not keep the order of entries with equal points. MovePlayerUp then puts
        // the player first among any ties.
        _leaders.Sort(SortByPoints);

        MovePlayerUp();
        
        SetCurrentItemNormStart();
    }


    /// <summary>
    /// Works like Refill, but keeps the whole list untrimmed. It also lifts the player's points to
    /// the current match score. Instead of giving rows new entries, it lets each row look up its
    /// own UniqueId.
    /// </summary>
    public void RefillDynamic()
    {
        // Kept so the place after the rebuild can be compared with the old one.
        int oldPlayerPlace = _playersPlace;
        
        var userData = Singleton<GameManager>.Instance.Settings.User;
        _leaders.Clear();
        
        //первые записи: массив фейков
        int id = 0;
        int uId = userData.AvatarId;
        for (int i = 0; i < Consts.FAKE_ACCAUNTS_COUNT; i++)
        {
            LeaderboardData data;
            data.Name = Localer.GetText("FakePlayer_" + i);
            data.UniqueId = id;
            data.Points = (int) (Singleton<GameManager>.Instance.GameData.XMLfakePointsData[_level - 1].Percentages[i] * _maxScores/100f);
            data.IsPlayer = false;
            data.Place = 0;
            
            if (id == uId)
            {
                if (id%2 == 0)
                    data.AvatarId = 6;
                else
                {
                    if(_currentUserId%2 == 0)
                        data.AvatarId = 5;
                    else
                        data.AvatarId = 7;
                }
            }
            else
                data.AvatarId = id;

            _leaders.Add(data);
            id++;
        }
        
        string currentUser = userData.Name;
        foreach (var userBoard in Singleton<GameManager>.Instance.Settings.Users)
        {
            LeaderboardData data;
            data.Name = userBoard.Key;
            data.UniqueId = id;
            data.Points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
            data.Place = 0;
            data.AvatarId = Singleton<GameManager>.Instance.Settings.Users[data.Name].AvatarId;

            string levelStr = _level.ToString();
            if (userBoard.Value.MapPointsData.ContainsKey(levelStr) && data.Points < userBoard.Value.MapPointsData[levelStr].MaxPoints)
                data.Points = userBoard.Value.MapPointsData[levelStr].MaxPoints;
            
            if (data.Name == currentUser)
            {
                _currentUserId = data.UniqueId;
                data.IsPlayer = true;

                int newPoints = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
                if (_useCurrentScore)
                {
                    newPoints = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
                }

                // The player's points only ever rise here.
                if (newPoints > data.Points)
                    data.Points = newPoints;

                _leaders.Add(data);
                id++;
            }
        }

        _leaders.Sort(SortByPoints);

        MovePlayerUp(false);


        for (int i = 0; i < _scrollItems.Count; i++)
        {
            _scrollItems[i].InitItemDynamic(_leaders);

            // Moving the user's row to the last sibling draws it above the other rows while they
            // tween.
            if(_scrollItems[i].IsUser())
                _scrollItems[i].transform.SetAsLastSibling();
        }

        if (oldPlayerPlace != _playersPlace)
        {
            TryChangePositionsDynamic();
        }
    }

    /// <summary>
    /// If tweens are running, it only sets the flag, and ContinueChangePositionsDynamic runs the
    /// reorder once they end. Several requests during one animation therefore collapse into a
    /// single rerun.
    /// </summary>
    private void TryChangePositionsDynamic()
    {
        _needDynamicChange = true;

        if (!_inDynamicChange)
        {
            ChangePositionsDynamic();
        }
    }

    /// <summary>
    /// Called through Invoke after the longest tween ends. It clears the running flag and reorders
    /// again if a request came in meanwhile.
    /// </summary>
    private void ContinueChangePositionsDynamic()
    {
        _inDynamicChange = false;
        if (_needDynamicChange)
            ChangePositionsDynamic();
    }

    /// <summary>
    /// Finds the active rows, sorts only those by their stored place, and tweens each one to the
    /// slot that matches its new index.
    /// </summary>
    public void ChangePositionsDynamic()
    {
        _needDynamicChange = false;
        _inDynamicChange = false;
        
        // index ends as the last active row. For example, if rows 0 to 3 are active and row 4 is
        // not, index is 3. If all rows are active it stays 5.
        int index = LIST_SIZE-1;
        for (int i = 1; i < _scrollItems.Count; i++)
        {
            if (!_scrollItems[i].gameObject.activeSelf)
            {
                index = i - 1;
                break;
            }
        }

        // Inactive tail rows are taken off the back and put back after the sort, in the reverse of
        // their former order, so that only visible rows are reordered.
        List<PlayListItem> reserve = new List<PlayListItem>();
        for (int i = LIST_SIZE-1; i > index; i--)
        {
            reserve.Add(_scrollItems[i]);
            _scrollItems.RemoveAt(i);
        }
        
        _scrollItems.Sort(SortByPlace);

        for (int i = 0; i < reserve.Count; i++)
        {
            _scrollItems.Add(reserve[i]);
        }
        
        reserve.Clear();

        float maxAnimTime = 0f;
        for (int i = 0; i <= index; i++)
        {
            var go = _scrollItems[i].gameObject;
            
            float newY = START_Y - ITEMS_DY * i;
            go.name = "Item_" + i;
            
            if (newY != go.transform.localPosition.y)
            {
                // The duration grows with the distance. Going from 68 to -32 (100 units) takes
                // about 0.67 s.
                float anim_time = Mathf.Abs(newY - go.transform.localPosition.y) / DYNAMIC_CHANGE_SPEED;
                _inDynamicChange = true;
                // Cancels any tween still running on this row, so the new target replaces it.
                LeanTween.cancel(go);
                LeanTween.moveLocalY(go, newY, anim_time).setEase(LeanTweenType.easeInOutSine);
                maxAnimTime = Mathf.Max(maxAnimTime, anim_time);
            }
        }

        if (_inDynamicChange)
        {
            // Invoke calls the method by its name string, so renaming
            // ContinueChangePositionsDynamic breaks this without a compile error. The 10 ms margin
            // lets every tween finish first.
            Invoke("ContinueChangePositionsDynamic", maxAnimTime + 0.01f);
        }
    }

    /// <summary>
    /// If no entry is the player, _playersPlace stays 0 and the upward pass does nothing.
    /// </summary>
    private void MovePlayerUp(bool remove_middle = true)
    {
        _playersPlace = 0;
        for (int i = 0; i < _leaders.Count; i++)
        {
            if (_leaders[i].IsPlayer)
            {
                _playersPlace = i;
                break;
            }
        }

        // Moves the player up past entries with equal or fewer points and stops at the first
        // strictly higher one. With points [500, 300, 300(player)] the player swaps to index 1 and
        // stops below 500.
        for (int i = _playersPlace-1; i >= 0; i--)
        {
            if(_leaders[i].Points > _leaders[i+1].Points) break;
            LeaderboardData temp = _leaders[i];
            _leaders[i] = _leaders[i + 1];
            _leaders[i + 1] = temp;
            _playersPlace = i;
        }

        // Place is the 1-based rank, set before any trimming, so entries left after trimming keep
        // their true ranks. LeaderboardData is a struct, so each element is copied, changed and
        // written back.
        for (int i = 0; i < _leaders.Count; i++)
        {
            LeaderboardData temp = _leaders[i];
            temp.Place = i + 1;
            _leaders[i] = temp;
        }
            
        if (remove_middle)
        {
            // When the player is below the sixth slot, the entries from index 4 up to just above
            // the player's upper neighbour are removed. With the player at 9, entries 4 to 7 go,
            // leaving the top four, entry 8 and the player in slot 5. _playersPlace keeps the
            // untrimmed index.
            if(_playersPlace > LIST_SIZE - 1)
                _leaders.RemoveRange(4, _playersPlace - LIST_SIZE + 1);

            if (_leaders.Count > LIST_SIZE)
            {
                _leaders.RemoveRange(LIST_SIZE, _leaders.Count - LIST_SIZE);
            }
        }
    }

    private static int SortByPoints(LeaderboardData o1, LeaderboardData o2)
    {
        // Negating the comparison sorts by points from high to low.
        return o1.Points.CompareTo(o2.Points) * -1;
    }
    
    private static int SortByPlace(PlayListItem o1, PlayListItem o2)
    {
        return o1.GetPlace().CompareTo(o2.GetPlace());
    }
    
    
    

    /// <summary>
    /// Both branches hide the scrollbar. With seven or more entries, the value is set so the window
    /// contains the current user.
    /// </summary>
    private void SetCurrentItemNormStart()
    {
        if (_leaders.Count < 7)
        {
            _scroll.value = 0f;
            _scroll.gameObject.SetActive(false);
        }
        else
        {
            _scroll.gameObject.SetActive(false);
            _scroll.value = ItemNumberToNorm(_currentUserId);
        }
        UpdateScrollList();
    }

    /// <summary>
    /// Turns the scroll value into a first entry index and binds the six rows to consecutive
    /// entries. Rows past the end of the list are hidden, e.g. with 4 entries rows 4 and 5 are
    /// hidden.
    /// </summary>
    private void UpdateScrollList()
    {
        int start_id = NormToItemNumber(_scroll.value);
        for (int i = 0; i < LIST_SIZE; i++)
        {
            if (start_id >= _leaders.Count)
            {
                _scrollItems[i].gameObject.SetActive(false);
            }
            else
            {
                _scrollItems[i].InitItem(_leaders[start_id], start_id+1);
                _scrollItems[i].gameObject.SetActive(true);
            }
            start_id++;
        }
        SelectItem();
    }

    /// <summary>
    /// The user's lives count is passed to each row. Once SetNeedRepaint has been called, every
    /// pass repaints the rows.
    /// </summary>
    private void SelectItem()
    {
        for (int i = 0; i < LIST_SIZE; i++)
        {
            _scrollItems[i].UpdateHighlight(Singleton<GameManager>.Instance.Settings.User.Lives, _needRepaint);
        }
    }

    /// <summary>
    /// Does the same fill as UpdateScrollList, reading the value straight from the scrollbar.
    /// </summary>
    private void OnScrollValueChanged(float value)
    {
        int start_id = NormToItemNumber(_scroll.value);
        
        for (int i = 0; i < LIST_SIZE; i++)
        {
            if (start_id >= _leaders.Count)
            {
                _scrollItems[i].gameObject.SetActive(false);
            }
            else
            {
                _scrollItems[i].InitItem(_leaders[start_id], start_id+1);
                _scrollItems[i].gameObject.SetActive(true);
            }
            start_id++;
        }
        
        SelectItem();
    }

    /// <summary>
    /// The step is 1/(total - 6 + 0.5). With 10 entries the step is about 0.222, so a norm of 0.5
    /// gives (int)2.25 = 2.
    /// </summary>
    private int NormToItemNumber(float norm)
    {
        if (norm == 0) return 0;
        int total = _leaders.Count;
        float step = 1f / (total - LIST_SIZE + 0.5f);
        return (int)(norm / step);
    }

    /// <summary>
    /// Finds the index of the entry with this UniqueId (0 if none). It returns 0 when that index is
    /// below 6. Otherwise it pulls the start back so that six entries remain. With 10 entries and
    /// the user at 8: rest is 2, the start becomes 4 and the norm 4/4.5, about 0.889.
    /// </summary>
    private float ItemNumberToNorm(int itemId)
    {
        int playerId = 0;
        for (int i = 0; i < _leaders.Count; i++)
        {
            if (_leaders[i].UniqueId == itemId)
            {
                playerId = i;
                break;
            }
        }
        
        int total = _leaders.Count;
        if (playerId < 6) return 0;
        
        int rest = total - playerId;
        if (rest < 6)
            playerId -= 6 - rest;
        float step = 1f / (total - LIST_SIZE + 0.5f);
        return (playerId) * step;
    }

    /// <summary>
    /// A latch that nothing in this class clears. Once set, each SelectItem pass repaints every
    /// row.
    /// </summary>
    public void SetNeedRepaint()
    {
        _needRepaint = true;
    }

    
    /// <summary>
    /// Makes sure a MapPointData record exists for the player's current level. It then stores the
    /// points as the new best only if they beat the old one, and only then rebuilds the list
    /// dynamically. Equal or lower points change nothing.
    /// </summary>
    public void UpdateUserLeaderBoard(int points)
    {
        string levelStr = Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString();
        if (!Singleton<GameManager>.Instance.Player.MapPointsData.ContainsKey(levelStr))
        {
            MapPointData pointsData = new MapPointData();
            pointsData.Id = levelStr;
            pointsData.Stars = 0;
            pointsData.State = (int)GameConsts.MAP_LEVEL_STATE.CURRENT;
            pointsData.AnimationShowed = false;
            Singleton<GameManager>.Instance.Player.MapPointsData.Add(levelStr, pointsData);
        }
        
        if (points > Singleton<GameManager>.Instance.Player.MapPointsData[levelStr].MaxPoints)
        {
            Singleton<GameManager>.Instance.Player.MapPointsData[levelStr].MaxPoints = points;
            
            RefillDynamic();
        }
    }

    void UpdateUserLeaderBoard(EventData e)
    {
        if (_scrollItems != null)
        {
            // The unboxing cast requires "points" to hold a boxed int. Each row ignores the score
            // unless it is the user's row.
            var score = (int)e.Data["points"];
            for (int i = 0; i < _scrollItems.Count; i++)
            {
                _scrollItems[i].SetPointsTextForce(score);
            }
        }
    }
}
