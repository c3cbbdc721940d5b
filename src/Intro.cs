/*
 * Plays a five-step intro as a coroutine: each step cross-fades the subtitle, shows a slide, loads
 * and plays a voice clip from streaming assets, then waits for the clip to end or for _canSkip to
 * be cleared. The fader image fades out to reveal each slide and back in between slides. After the
 * loop the subtitle is cleared, the voice is stopped and the intro is marked as shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Intro : MonoBehaviour
{
    public const float FADE_TEXT_SPEED = 0.2f;

    private bool _canSkip = false;
    [Header("Dialogs")]
    [SerializeField]
    private CanvasGroup _dialogCanvas = null;
    [SerializeField]
    private CanvasGroup _textCanvas = null;
    [SerializeField]
    private TextMeshProUGUI _messageText = null;
    [SerializeField]
    private AudioSource _audioSource = null;
    [SerializeField]
    private List<GameObject> _slides = null;

    [Header("Other")]
    [SerializeField]
    private Image _fader = null;
    [SerializeField]
    private string _namesPrefix = null;

    [SerializeField]
    private CanvasGroup _buttonSkip = null;
    
    private bool _skipIsShowing = false;

    /// <summary>
    /// Starts as a pause length in seconds; Start later overwrites it with Time.time plus the clip
    /// length, the absolute time the current clip ends.
    /// </summary>
    private float _delay = 1;

    private AudioClip _loadedClip = null;
    // Use this for initialization
    IEnumerator Start()
    {
        _audioSource.volume = GameManager.Instance.Settings.User.VoiceVolume;
        MusicManager.stop();

        SetActivePers("pers_d", false);
        SetActivePers("pers_p", false);
        SetActivePers("pers_w", false);

        Helpers.FadeOutImage(_fader.gameObject, _fader, UIConsts.HIDE_TWEEN_TIME);

        yield return new WaitForSeconds(UIConsts.HIDE_TWEEN_TIME);

        // With _delay still 1 here, this waits one second, then fades the dialog in over half a
        // second and waits for that fade.
        yield return new WaitForSeconds(_delay);
        Helpers.FadeInCanvasGroup(_dialogCanvas.gameObject, _dialogCanvas, _delay * 0.5f);

        yield return new WaitForSeconds(_delay * 0.5f);

        ShowSkipButton();

        for (int i = 0; i < 5; i++)
        {
            // Text key, slide and audio file all come from _namesPrefix plus the step index, so
            // prefix X gives keys X0 to X4.
            yield return ShowText(Localer.GetText(_namesPrefix + i));
            ShowSlide(i);
            yield return StartCoroutine(LoadAudioClip(_namesPrefix + i));
            // With no clip PlayClip returns 0, so _delay is the current time and the wait loop
            // below exits at once.
            _delay = Time.time + PlayClip(_loadedClip);
            _canSkip = true;

            Helpers.FadeOutImage(_fader.gameObject, _fader, UIConsts.HIDE_TWEEN_TIME);

            yield return new WaitForSeconds(UIConsts.HIDE_TWEEN_TIME);

            while (_canSkip && Time.time < _delay)
            {
                yield return null;
            }

            // Reached only if _canSkip was cleared during the wait: the skip is recorded and the
            // remaining steps are dropped, but the text clear and CloseIntro after the loop still
            // run.
            if (!_canSkip)
            {
                Helpers.FadeOutImage(_fader.gameObject, _fader, UIConsts.HIDE_TWEEN_TIME);
                StartForceLvlOne();
                break;
            }

            // The fader is not brought back after the last slide, so the scene stays visible when
            // the intro closes.
            if (i < 4)
            {
                Helpers.FadeInImage(_fader.gameObject, _fader, UIConsts.SHOW_TWEEN_TIME);
            }

            yield return new WaitForSeconds(UIConsts.SHOW_TWEEN_TIME);

            HideSlide(i);
            _canSkip = false;
        }

        yield return ShowText("");

        CloseIntro();

        yield return null;

    }

    private void StartForceLvlOne()
    {
        GameManager.Instance.Player.AddAnalyticsEvent("tutorial_intro_skipped");

        GameManager.Instance.Player.IntroSkipped = true;
    }

    IEnumerator ShowText(string txt)
    {
        // Fades the current subtitle out before swapping the text; an empty string leaves the text
        // panel hidden, which is how Start clears it at the end.
        Helpers.FadeOutCanvasGroup(_textCanvas.gameObject, _textCanvas, FADE_TEXT_SPEED);

        yield return new WaitForSeconds(FADE_TEXT_SPEED);
        _messageText.text = txt;

        if (!string.IsNullOrEmpty(txt))
        {
            Helpers.FadeInCanvasGroup(_textCanvas.gameObject, _textCanvas, FADE_TEXT_SPEED);
        }

        yield return true;
    }

    private void SetActivePers(string persName, bool state)
    {
        EventData eventData = new EventData("OnPersSetActiveEvent");

        eventData.Data.Add("persName", persName);
        eventData.Data.Add("state", state);

        GameManager.Instance.EventManager.CallOnPersSetActiveEvent(eventData);
    }

    /// <summary>
    /// Indices past the slide list are ignored. Some indices also trigger side effects: 1 starts
    /// the map music, 2 pauses ambient sounds, 3 resumes them and 4 reveals pers_d.
    /// </summary>
    private void ShowSlide(int slideIndex)
    {
        if (slideIndex < _slides.Count)
        {
            _slides[slideIndex].SetActive(true);

            if (slideIndex == 1)
            {
                MusicManager.PlayMapTrack();
            }
            if (slideIndex == 2)
            {
                PauseAmbientSounds(true);
                
            }
            if (slideIndex == 3)
            {
                PauseAmbientSounds(false);
            }
            if (slideIndex == 4)
            {
                SetActivePers("pers_d", true);
            }
        }
    }

    private void HideSlide(int slideIndex)
    {
        if (slideIndex < _slides.Count)
        {
            _slides[slideIndex].SetActive(false);
        }
    }

    /// <summary>
    /// Returns the clip length in seconds so Start can compute when the voice-over ends, or 0 when
    /// there is no clip.
    /// </summary>
    private float PlayClip(AudioClip clip)
    {
        if (clip != null)
        {
            _audioSource.Stop();
            _audioSource.PlayOneShot(clip);
            return clip.length;
        }
        return 0;
    }

    public void ButtonSkipOnClick()
    {
        if (!_skipIsShowing)
        {
            ShowSkipButton();
        }
    }

    private void PauseAmbientSounds(bool state)
    {
        EventData eventData = new EventData("OnSetPauseAmbientSoundsEvent");

        eventData.Data.Add("state", state);

        GameManager.Instance.EventManager.CallOnSetPauseAmbientSoundsEvent(eventData);
    }

    private void CloseIntro()
    {
        _audioSource.Stop();
        LeanTween.cancel(_buttonSkip.gameObject);
        GameManager.Instance.Player.SetTutorialShowed("Intro");
    }

    private void ShowSkipButton()
    {
        _skipIsShowing = true;
        _buttonSkip.interactable = true;

        Helpers.FadeInCanvasGroup(_buttonSkip.gameObject, _buttonSkip, 0.5f);
    }

    private void SkipOnClick()
    {
        if (_canSkip)
        {
            _canSkip = false;
        }
    }

    /// <summary>
    /// Leaves _loadedClip null when the request fails, so PlayClip returns 0 and the step advances
    /// without waiting.
    /// </summary>
    IEnumerator LoadAudioClip(string clipName)
    {
        _loadedClip = null;
        //Path for Android
        string audioClipPath = System.IO.Path.Combine(Application.streamingAssetsPath, "Dialogs", clipName + ".ogg");

        WWW www = new WWW(audioClipPath);

        yield return www;

        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            _loadedClip = www.GetAudioClip();
        }

        www.Dispose();
    }
}
