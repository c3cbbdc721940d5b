/*
 * Runs a four-step outro in the same way as the intro. Each step cross-fades the subtitle, shows a
 * slide, plays its voice clip from streaming assets, and waits until the clip ends or the skip
 * button clears _canSkip. When done, it clears the text, records the outro as shown and unloads
 * the outro scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Outro : MonoBehaviour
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

    /// <summary>
    /// Holds the initial pause in seconds, then the absolute time the current clip ends.
    /// </summary>
    private float _delay = 1;

    private AudioClip _loadedClip = null;
    // Use this for initialization
    IEnumerator Start()
    {
        _audioSource.volume = GameManager.Instance.Settings.User.VoiceVolume;

        Helpers.FadeOutImage(_fader.gameObject, _fader, UIConsts.HIDE_TWEEN_TIME);

        yield return new WaitForSeconds(UIConsts.HIDE_TWEEN_TIME);

        yield return new WaitForSeconds(_delay);
        Helpers.FadeInCanvasGroup(_dialogCanvas.gameObject, _dialogCanvas, _delay * 0.5f);

        yield return new WaitForSeconds(_delay * 0.5f);

        for (int i = 0; i < 4; i++)
        {
            yield return ShowText(Localer.GetText(_namesPrefix + i));
            ShowSlide(i);
            yield return StartCoroutine(LoadAudioClip(_namesPrefix + i));
            _delay = Time.time + PlayClip(_loadedClip);
            // A missing clip would give no wait at all, so two seconds are added to make the step
            // still last that long; at Time.time 10 with no clip, _delay becomes 12.
            if (_delay == Time.time)
            {
                _delay += 2;
            }
            _canSkip = true;

            Helpers.FadeOutImage(_fader.gameObject, _fader, UIConsts.HIDE_TWEEN_TIME);

            yield return new WaitForSeconds(UIConsts.HIDE_TWEEN_TIME);

            // Ends when the clip's end time passes or ButtonSkipOnClick clears _canSkip; skipping
            // only shortens the current step.
            while (_canSkip && Time.time < _delay)
            {
                yield return null;
            }

            // Only the last step, index 3, fades the fader back in, covering the scene before it
            // is unloaded.
            if (i > 2)
            {
                Helpers.FadeInImage(_fader.gameObject, _fader, UIConsts.SHOW_TWEEN_TIME);
            }

            yield return new WaitForSeconds(UIConsts.SHOW_TWEEN_TIME);

            HideSlide(i);
            _canSkip = false;
        }

        yield return ShowText("");

        CloseOutro();

        yield return null;

    }

    IEnumerator ShowText(string txt)
    {
        Helpers.FadeOutCanvasGroup(_textCanvas.gameObject, _textCanvas, FADE_TEXT_SPEED);

        yield return new WaitForSeconds(FADE_TEXT_SPEED);
        _messageText.text = txt;

        // A lone newline also counts as empty, so a localized entry of just a line break keeps the
        // text panel hidden.
        if (!string.IsNullOrEmpty(txt) && txt != "\n")
        {
            Helpers.FadeInCanvasGroup(_textCanvas.gameObject, _textCanvas, FADE_TEXT_SPEED);
        }

        yield return true;
    }

    /// <summary>
    /// Indices past the slide list are ignored; slides 1 and 2 pause ambient sounds and slide 3
    /// resumes them.
    /// </summary>
    private void ShowSlide(int slideIndex)
    {
        if (slideIndex < _slides.Count)
        {
            _slides[slideIndex].SetActive(true);

            if (slideIndex == 1)
            {
                PauseAmbientSounds(true);
            }
            if (slideIndex == 2)
            {
                PauseAmbientSounds(true);
            }
            if (slideIndex == 3)
            {
                PauseAmbientSounds(false);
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

    /// <summary>
    /// Has an effect only while a clip is playing; clearing _canSkip ends that step's wait.
    /// </summary>
    public void ButtonSkipOnClick()
    {
        if (_canSkip)
        {
            _canSkip = false;
        }
    }

    private void PauseAmbientSounds(bool state)
    {
        EventData eventData = new EventData("OnSetPauseAmbientSoundsEvent");
        eventData.Data.Add("state", state);

        GameManager.Instance.EventManager.CallOnSetPauseAmbientSoundsEvent(eventData);
    }

    /// <summary>
    /// Stops any voice still playing, records the outro, then unloads the outro scene through
    /// GameFlow.
    /// </summary>
    private void CloseOutro()
    {
        _audioSource.Stop();
        GameManager.Instance.Player.SetTutorialShowed("Outro");

        GameManager.Instance.GameFlow.UnloadLoadedScene(UIConsts.SCENE_ID.OUTRO_SCENE);
    }

    /// <summary>
    /// On a failed request _loadedClip stays null, which Start turns into a two-second step.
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
