/*
 * Shows the countdown to the player's next free slot machine spin on a button, refreshed every 0.1
 * s by the Start coroutine. Once the time has passed, it switches to a localized free-spin label
 * and fades in a sunburst. The countdown text fades out while the slot machine window is open and
 * back in when it closes, through EventManager subscriptions that Awake adds and OnDestroy
 * removes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineButtonUIController : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _CountdownText;
    [SerializeField]
    private CanvasGroup      _sunburst;

    long remainingTics;
    System.TimeSpan remainingTime;

    /// <summary>
    /// Hours are not wrapped at 24, e.g. 26 h 5 min 9 s shows as 26:05:09.
    /// </summary>
    private string    _countdownLocalized = "{0}:{1:00}:{2:00}";
    /// <summary>
    /// True while counting down. It turns false when the free spin becomes available and true again
    /// when a new wait starts, so the label and sunburst change only on those switches.
    /// </summary>
    private bool _isCount = true;
    private UserData _player;

    void Awake()
    {
        _player = GameManager.Instance.Player;

        EventManager.OnShowWindowEvent += OnShowWindowEvent;
        EventManager.OnHideWindowEvent += OnHideWindowEvent;
    }

    void OnDestroy()
    {
        EventManager.OnShowWindowEvent -= OnShowWindowEvent;
        EventManager.OnHideWindowEvent -= OnHideWindowEvent;
    }

    System.Collections.IEnumerator Start()
    {
        WaitForSeconds dellay = new WaitForSeconds(0.1f);
        // The sunburst's first visibility follows whether the player holds slot tokens; later
        // changes follow the free-spin timer.
        _sunburst.gameObject.SetActive(_player.SlotTokens > 0);
        while (true)
        {
            UpdateCountdownText();
            yield return dellay;
        }
    }

    #region Event Handlers
    void OnShowWindowEvent(EventData ob = null)
    {
        if (GameManager.Instance.GameFlow.IsWindowOpened(UIConsts.FORM_ID.SLOT_MACHINE))
        {
            _CountdownText.CrossFadeAlpha(0, UIConsts.SHOW_TWEEN_TIME, true);
        }
    }

    void OnHideWindowEvent(EventData ob = null)
    {
        if ((UIConsts.FORM_ID)ob.Data["form"] == UIConsts.FORM_ID.SLOT_MACHINE)
        {
            _CountdownText.CrossFadeAlpha(1, UIConsts.SHOW_TWEEN_TIME, true);
        }
    }
    #endregion

    private void UpdateCountdownText()
    {
        remainingTics = _player.NextFreeSpinTimeTicks - System.DateTime.Now.Ticks;
        if (_isCount)
        {
            if (remainingTics <= 0)
            {
                _CountdownText.text = Localer.GetText("SM_FreeSpin");
                _isCount = false;
                ShowSunburst(true);
            }
            else
            {
                remainingTime = new System.TimeSpan(remainingTics);
                // With less than one whole second left, the text is blanked instead of showing
                // 0:00:00.
                if ((int)remainingTime.TotalSeconds > 0)
                    _CountdownText.text = string.Format(_countdownLocalized, Mathf.FloorToInt((float)remainingTime.TotalHours), remainingTime.Minutes, remainingTime.Seconds);
                else
                    _CountdownText.text = string.Empty;
            }
        }
        else if (remainingTics > 0)
        {
            _isCount = true;
            ShowSunburst(false);
        }
    }

    private void ShowSunburst(bool state)
    {
        if (state)
        {
            // A hidden sunburst is set to alpha 0 before it is activated, so the fade-in starts
            // from invisible.
            if (!_sunburst.gameObject.activeSelf)
            {
                _sunburst.alpha = 0;
                _sunburst.gameObject.SetActive(true);
            }
            Helpers.FadeInCanvasGroup(_sunburst.gameObject, _sunburst, UIConsts.SHOW_TWEEN_TIME, true);
        }
        else
        {
            if (_sunburst.gameObject.activeSelf)
            {
                Helpers.FadeOutCanvasGroup(_sunburst.gameObject, _sunburst, UIConsts.SHOW_TWEEN_TIME).setOnComplete(() =>
                {
                    _sunburst.gameObject.SetActive(false);
                });
            }
        }
    }
}
