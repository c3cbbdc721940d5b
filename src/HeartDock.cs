/*
 * Shows the player's life count and a countdown to the next regenerated life, adding one life per
 * fixed interval while below the maximum. Start credits the lives earned since the stored counter
 * start and moves that start forward by the intervals used. Update refreshes the countdown each
 * frame and spawns a floating "+N" effect when one is pending. The lives-changed event recomputes
 * timer state and button visibility, and the plus button toggles the feather popup created in
 * Start.
 */
using System;
using TMPro;
using UnityEngine;

public class HeartDock : MonoBehaviour
{
    /// <summary>
    /// Minutes needed to regenerate one life; also the length of the countdown shown in the
    /// description text.
    /// </summary>
    private const int MINUTES_FOR_NEW_LIFE = 30;
    private const float CHANGE_SPEED = 0.05f;

    public GameObject PlusButton;

    private LivesFeatherPopup _popupFeather;
    private LivesAskPopup _popupAskLives;

    private TextMeshProUGUI _countText;
    private TextMeshProUGUI _descriptionText;

    private GameObject _heartDockPlusPopupPrefab;

    private int _count;
    /// <summary>
    /// True while lives are below the maximum; Update refreshes the countdown only while this is
    /// set.
    /// </summary>
    private bool _needTimerUpdate;
    /// <summary>
    /// Seconds part of the last elapsed time that was drawn; starting at -1 makes the first
    /// UpdateTimer call always redraw.
    /// </summary>
    private int _lastSeconds;
    /// <summary>
    /// Pending amount for the floating plus effect; the next Update consumes any nonzero value.
    /// </summary>
    private int _effectCount;

    private void Awake()
    {
        _needTimerUpdate = false;
        _lastSeconds = -1;

        _heartDockPlusPopupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/HeartDockPlusPopup", typeof(GameObject)) as GameObject;
        EventManager.OnLivesCountChangedEvent += OnLivesCountChanged;
    }

    private void OnDestroy()
    {
        EventManager.OnLivesCountChangedEvent -= OnLivesCountChanged;
    }

    private void Update()
    {
        if (_needTimerUpdate)
            UpdateTimer();
        if(_effectCount != 0)
            ShowEffect(_effectCount);
    }

    private void OnLivesCountChanged(EventData e)
    {
        var count = GameManager.Instance.Settings.User.Lives;

        string sign = "+";

        // Effect amount and sign come from optional payload keys; a null event shows no effect and
        // keeps the "+" sign.
        _effectCount = (e != null && e.Data.ContainsKey("EffectText")) ? (int) e.Data["EffectText"] : 0;
        if (e != null && e.Data.ContainsKey("sign"))
            sign = (string) e.Data["sign"];

        _needTimerUpdate = count < Consts.MAX_LIVES_COUNT;
        // Spending a life from full (count now one below max) restarts the regeneration clock,
        // because the timer does not run while lives are full.
        if (sign == "-" && count == Consts.MAX_LIVES_COUNT - 1)
            GameManager.Instance.Settings.User.LivesStartCounterTime = DateTime.Now.Ticks;

        PlusButton.SetActive(_needTimerUpdate);

        SetCount(count);
    }

    private void Start()
    {
        var user = GameManager.Instance.Settings.User;

        _count = user.Lives;

        _countText = transform.Find("CountText").GetComponent<TextMeshProUGUI>();
        _descriptionText = transform.Find("DescriptionText").GetComponent<TextMeshProUGUI>();

        _needTimerUpdate = _count < Consts.MAX_LIVES_COUNT;

        GameObject PopupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/LivesFeatherPopup", typeof(GameObject)) as GameObject;
        var popupLives = Instantiate(PopupPrefab, PopupPrefab.transform.position, Quaternion.identity);
        popupLives.transform.SetParent(transform, false);

        if (GameManager.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.VILLAGE)
        {
            popupLives.transform.localPosition = new Vector3(-10, -120, 0);
        }
        else
        {
            popupLives.transform.localPosition = new Vector3(-286, -40, 0);
        }

        popupLives.transform.SetAsLastSibling();

        _popupFeather = popupLives.GetComponent<LivesFeatherPopup>();

        _popupFeather.InitPopup();
        _popupFeather.HideForce();

        if (_needTimerUpdate)
        {
            var timeSpan = GetElapsedTimeForLivesCounter();
            // Whole intervals elapsed: 75.5 minutes truncates to 75, and 75 / 30 gives 2 lives.
            var count = (int) timeSpan.TotalMinutes / MINUTES_FOR_NEW_LIFE;

            if (count > 0)
            {
                // Clamped so offline regeneration never exceeds the maximum.
                user.Lives = Mathf.Min(Consts.MAX_LIVES_COUNT, user.Lives + count);
                _needTimerUpdate = user.Lives < Consts.MAX_LIVES_COUNT;

                if (_needTimerUpdate)
                {
                    var addMinutes = count * MINUTES_FOR_NEW_LIFE;
                    // Only the credited intervals are added to the start, so the 15 leftover
                    // minutes in the 75-minute example still count toward the next life.
                    user.LivesStartCounterTime += addMinutes * TimeSpan.TicksPerMinute;
                }
                else
                {
                    PlusButton.SetActive(false);
                }
            }
        }
        else
        {
            PlusButton.SetActive(false);
        }

        SetCount(user.Lives);
    }

    private void SetCount(int count)
    {
        _count = count;

        _countText.text = count.ToString();

        UpdateText();
    }

    private void UpdateText()
    {
        if (_count >= Consts.MAX_LIVES_COUNT)
        {
            _descriptionText.text = Localer.GetText("Full");
            return;
        }

        UpdateTimer();
    }

    private TimeSpan GetElapsedTimeForLivesCounter()
    {
        var timeSpan = new TimeSpan(DateTime.Now.Ticks - GameManager.Instance.Settings.User.LivesStartCounterTime);

        return timeSpan;
    }

    private void UpdateTimer()
    {
        var ts = GetElapsedTimeForLivesCounter();

        // Redraws only when the seconds part changes, about once per second rather than every
        // frame.
        if (ts.Seconds != _lastSeconds)
        {
            _lastSeconds = ts.Seconds;

            // Remaining time is the interval minus elapsed; for example, 12:40 elapsed shows
            // 17:20.
            ts = new TimeSpan(0, MINUTES_FOR_NEW_LIFE, 0) - ts;

            _descriptionText.text = $"{ts.Minutes:00}:{ts.Seconds:00}";

            // Zero or negative remaining time grants one life, restarts the clock and raises the
            // lives-changed event.
            if (ts.Minutes <= 0 && ts.Seconds <= 0)
            {
                GameManager.Instance.Settings.User.Lives++;
                GameManager.Instance.Settings.User.LivesStartCounterTime = DateTime.Now.Ticks;
                GameManager.Instance.EventManager.CallOnLivesCountChangedEvent(new EventData("OnLivesCountChangedEvent"));
                // Set after the event is raised, because OnLivesCountChanged resets the pending
                // amount to 0 when the payload has no EffectText key.
                _effectCount = 1;
            }
        }
    }

    void ShowEffect(int amount = 1)
    {
        // Cleared first so that each request spawns only one popup.
        _effectCount = 0;
        
        MusicManager.playSound("rewarding_chime_2");
        
        var item = Instantiate(_heartDockPlusPopupPrefab, Vector3.zero, Quaternion.identity);

        var popup = item.GetComponent<HeartDockPlusPopup>();
        popup.SetAmount(amount);

        popup.StartAnimation();

        // Passing false keeps the prefab's local values, and the popup is then placed beside the
        // count and drawn on top.
        item.transform.SetParent(transform, false);
        item.transform.localPosition = new Vector3(-45, -10, 0);
        item.transform.SetAsLastSibling();
    }

    public void PlusButtonOnClick()
    {
        // Each popup that exists is toggled independently between shown and hidden.
        if (_popupAskLives != null)
        {
            if (_popupAskLives.IsShowing)
            {
                _popupAskLives.HidePopup();
            }
            else
            {
                _popupAskLives.ShowPopup();
            }
        }

        if (_popupFeather != null)
        {
            if (_popupFeather.IsShowing)
            {
                _popupFeather.HidePopup();
            }
            else
            {
                _popupFeather.ShowPopup();
            }
        }
    }

}
