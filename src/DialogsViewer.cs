/*
 * Plays scripted dialogues taken from a DialoguesSO asset by walking each dialogue's speech list
 * one entry at a time in ShowNextSpeech. Instant commands run and step on in the same frame, timed
 * effects continue on their own, and text or voice lines wait for a click, a skip or auto-advance.
 * CompleteSpeech hides bubbles and schedules the next entry. Running past the end calls
 * CloseCurrentDialogue, which tears down characters and effects and, after CHANGE_BACK_SPEED,
 * shows the next queued dialogue or raises OnEndDialogs. InitDialogsViewer must run first, because
 * every collection and the blur lookups are created there.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityStandardAssets.ImageEffects;

public  class DialogsViewer : MonoBehaviour
{
    /// <summary>
    /// Seconds for the back and haze cross-fades; it is also the wait before the first speech and
    /// before the queue is checked, so each starts once the fade ends.
    /// </summary>
    public const float CHANGE_BACK_SPEED = 0.5F;
    public const float SHOW_DIALOG_SPEED = 1F;
    /// <summary>
    /// Seconds for every text, skip-button and scroll fade; ShowText waits exactly this long before
    /// swapping the text.
    /// </summary>
    public const float FADE_TEXT_SPEED = 0.2F;
    public const LeanTweenType ZOOMING_TWEEN = LeanTweenType.easeInOutQuad;

    /// <summary>
    /// Raised when the queue is empty, with the last closed dialogue's name, or the failed name if
    /// none has closed yet.
    /// </summary>
    public delegate void OnEndDialogsDelegate(string lastDialog);
    public OnEndDialogsDelegate OnEndDialogs;

    /// <summary>
    /// Raised on every ShowDialog call, including ones whose name is not found.
    /// </summary>
    public delegate void OnStartDialogsDelegate();
    public OnStartDialogsDelegate OnStartDialogs;

    public delegate void OnNeedAddQuestDelegate(string questId);
    public OnNeedAddQuestDelegate OnNeedAddQuest;

    /// <summary>
    /// Turned on in ShowDialog and left on between queued dialogues; it is turned off only when the
    /// queue is found empty.
    /// </summary>
    [SerializeField]
    private Image RaycastBlocker;

    public Image Back;

    [SerializeField]
    private TextMeshProUGUI MessageText;
    [SerializeField]
    private CanvasGroup MessageCanvasGroup;

    /// <summary>
    /// Slot transforms: index 0 serves the ...0Normal places and index 1 the ...1Normal places in
    /// AddCharacter.
    /// </summary>
    public List<GameObject> RightSpeakers;
    public List<GameObject> LeftSpeakers;

    public Image Haze;

    public CanvasGroup SkipButtonGroup;
    public Button SkipButton;

    /// <summary>
    /// Prefabs are matched to a speaker by GameObject name in AddCharacter.
    /// </summary>
    public List<GameObject> AvailableCharacters;
    public List<Sprite> AvailableBackgrounds;

    [SerializeField]
    private DialoguesSO Dialogs;

    /// <summary>
    /// Optional blur on the main camera, disabled at init; whether it exists also decides if the
    /// zoom calls run.
    /// </summary>
    public BlurOptimized MapBlur
    {
        get;
        set;
    }

    public BlurOptimized MapBlurUi
    {
        get;
        set;
    }

    /// <summary>
    /// With a value of 1, the TryRescale check reduces to comparing the parent's height with the
    /// design height.
    /// </summary>
    private float BaseScale = 1.0f;

    [Header("Other dialog items")]
    [SerializeField]
    private Image RuneImage;
    /// <summary>
    /// Tween handles kept so HideRune, HideRunescroll and CancelFallDown can cancel them; null
    /// means nothing is pending.
    /// </summary>
    private LTDescr _tweenerRune;
    [SerializeField]
    private Image RunescrollImage;
    private LTDescr _tweenerRunescroll;
    [SerializeField]
    private CanvasGroup ScrollImage;
    /// <summary>
    /// Stays non-null until the fall fires or CancelFallDown runs; while it is set, NextButtonOnClick ignores taps.
    /// </summary>
    private LTDescr _tweenerFall;

    /// <summary>
    /// On-screen characters keyed by speaker name; there is at most one per name, because
    /// AddCharacter skips names already present.
    /// </summary>
    private Dictionary<string, Character> _characters;
    /// <summary>
    /// FIFO queue of names requested while another dialogue was showing.
    /// </summary>
    private List<string> _dialoguesToShow;
    private List<Dialogue.Speech> _speeches;    
    /// <summary>
    /// Starts at -1, because ShowNextSpeech increments before it reads.
    /// </summary>
    private int _currentSpeech;
    /// <summary>
    /// Click gate, cleared on every step so one double tap cannot advance two speeches.
    /// </summary>
    private bool _canClick;
    /// <summary>
    /// True from ShowDialog until TryShowNextDialogue finds the queue empty; it decides whether
    /// TryShowDialogue queues or starts.
    /// </summary>
    private bool _isShowing;
    /// <summary>
    /// Emptied on close, which lets PlayVoiceCoroutine notice that its dialogue has ended.
    /// </summary>
    private string _dialogName;
    private string _lastDialogName;
    private float _prevOrthographicSize;
    private bool _dontHideUI;

    /// <summary>
    /// Allocates the collections the other methods use without null checks, and hides every visual
    /// instantly with zero-duration fades.
    /// </summary>
    public void InitDialogsViewer()
    {
        _characters = new Dictionary<string, Character>();
        _dialoguesToShow = new List<string>();
        _speeches = new List<Dialogue.Speech>();
        _currentSpeech = -1;
        _canClick = false;
        _isShowing = false;
        _dialogName = "";
        _lastDialogName = "";
        _prevOrthographicSize = Camera.main.orthographicSize;
        _dontHideUI = false;

        HideSkipButtonForce();
        Haze.CrossFadeAlpha(0, 0, false);
        Back.CrossFadeAlpha(0, 0, false);
        HideRune();
        HideRunescroll();
        HideScroll();
        CancelFallDown();
        // Lets taps reach the scene until ShowHaze turns blocking back on.
        transform.GetComponent<CanvasGroup>().blocksRaycasts = false;

        MapBlur = Camera.main.gameObject.GetComponent<BlurOptimized>();
        if (MapBlur)
        {
            MapBlur.enabled = false;
        }

        // Looked up by object name; if the object is absent, MapBlurUi stays null, which
        // DisableBlur allows for.
        GameObject uiCam = GameObject.Find("UICamera");
        if (uiCam != null)
        {
            MapBlurUi = uiCam.GetComponent<BlurOptimized>();
            if (MapBlurUi)
            {
                MapBlurUi.enabled = false;
            }
        }

        GetComponent<Canvas>().overrideSorting = true;
        TryRescale();
    }

    /// <summary>
    /// Runs after a delayed close or a failed lookup. Because ShowDialog calls back here on a
    /// missing name, a run of missing queued names is consumed recursively until one is found or
    /// the queue empties.
    /// </summary>
    protected void TryShowNextDialogue()
    {
        if (_dialoguesToShow != null && _dialoguesToShow.Count > 0)
        {
            string dialogName = _dialoguesToShow[0];
            _dialoguesToShow.RemoveAt(0);
            ShowDialog(dialogName);
        }
        else
        {
            _isShowing = false;
            RaycastBlocker.gameObject.SetActive(false);
            HideHaze();
            StartCoroutine(ShowText(""));
            // _isShowing is cleared even with no handler attached, so later requests start at
            // once.
            if (OnEndDialogs != null)
            {
                if (String.IsNullOrEmpty(_lastDialogName))
                {
                    _lastDialogName = _dialogName;
                }
                OnEndDialogs(_lastDialogName);

                if (MapBlur != null)
                {
                    ZoomOutMap();
                }
            }
        }
    }


    public bool IsShowing()
    {
        return _isShowing;
    }

    public bool HasDialogue(string dialogName)
    {
        return Dialogs.GetDialogue(dialogName) != null;
    }

    /// <summary>
    /// Entry point for callers: while a dialogue runs, the name is queued behind it; otherwise the
    /// dialogue starts now.
    /// </summary>
    public void TryShowDialogue(string dialogName)
    {
        if (_isShowing)
        {
            _dialoguesToShow.Add(dialogName);
        }
        else
        {
            ShowDialog(dialogName);
        }
    }

    /// <summary>
    /// Starts a dialogue without checking _isShowing and returns false on an unknown name, after
    /// advancing the queue. On success it fades in haze and back, raises this object to the last
    /// sibling so it draws above its siblings, and schedules the first speech once the back fade
    /// ends.
    /// </summary>
    public bool ShowDialog(string dialogName)
    {
        if (OnStartDialogs != null)
        {
            OnStartDialogs();
        }
        Dialogue dialog = Dialogs.GetDialogue(dialogName);
        _dialogName = dialogName;

        if (dialog == null)
        {
            Debug.Log("Dialog " + dialogName + " not exists!");
            TryShowNextDialogue();
            return false;
        }

        if (MapBlur != null)
        {
            ZoomInMap();
        }

        GetComponent<AudioSource>().volume = GameManager.Instance.Settings.User.VoiceVolume;
        
        // Music is only lowered: when the user's music volume is already at or below the dialog
        // level, it is left alone.
        if (MapConsts.DIALOGS_MUSIC_VOLUME < GameManager.Instance.Settings.User.MusicVolume)
        {
            MusicManager.setMusicVolume(MapConsts.DIALOGS_MUSIC_VOLUME, 1f);
        }

        _currentSpeech = -1;
        _canClick = false;
        _isShowing = true;
        _speeches = dialog.Speeches;
        ShowHaze();
        ShowBack(0);

        RaycastBlocker.gameObject.SetActive(true);
        transform.SetAsLastSibling();
        ShowSkipButton();
        Invoke("ShowNextSpeech", CHANGE_BACK_SPEED);

        return true;
    }

    /// <summary>
    /// The dialogue name is "before_" plus the id, so quest q7 plays before_q7.
    /// </summary>
    public void ShowQuestDialog(string questId)
    {
        string dialog = "before_" + questId;
        ShowDialog(dialog);
    }

    /// <summary>
    /// Returns whether "after_" plus questId exists; on false, ShowDialog has already advanced the
    /// queue.
    /// </summary>
    public bool ShowAfterQuestDialog(string questId)
    {
        string dialog = "after_" + questId;
        bool result = ShowDialog(dialog);

        if (result == false)
        {
            dialog = "";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Increments the index and dispatches on the command. ShowSpeaker, HideSpeaker, Sound and
    /// FallDown recurse into the next entry in the same frame. Rune and Runescroll continue after
    /// their delay, while Scroll and ShowText stop and wait. For example, [ShowSpeaker A, ShowText
    /// A] adds A at index 0, recurses, and then shows A's line at index 1.
    /// </summary>
    protected void ShowNextSpeech()
    {
        // _speeches is null after a close, so an Invoke arriving late from a closed dialogue does
        // nothing.
        if (_speeches == null)
        {
            return;
        }

        _currentSpeech += 1;
        _canClick = false;

        // This branch also catches the 666 index set by a skip.
        if (_currentSpeech >= _speeches.Count)
        {
            CloseCurrentDialogue();
        }

        else
        {
            Dialogue.Speech speech = _speeches[_currentSpeech];

            if (speech.Command == Dialogue.CommandType.ShowSpeaker)
            {
                AddCharacter(speech);
                ShowNextSpeech();
            }
            else if (speech.Command == Dialogue.CommandType.HideSpeaker)
            {
                RemoveCharacter(speech);
                ShowNextSpeech();
            }
            else if (speech.Command == Dialogue.CommandType.Rune)
            {
                // Clears the message panel while the rune shows.
                StartCoroutine(ShowText(""));
                float delay = 0f;
                // Parameter holds the delay in seconds; unparsable text makes TryParse yield 0.
                float.TryParse(speech.Parameter, out delay);
                StartCoroutine(ShowRune(delay));
            }
            else if (speech.Command == Dialogue.CommandType.Runescroll)
            {
                float delay = 0f;
                float.TryParse(speech.Parameter, out delay);
                StartCoroutine(ShowRunescroll(delay));
            }
            else if (speech.Command == Dialogue.CommandType.Scroll)
            {                
                // Stops here; ShowScroll opens the click gate.
                ShowScroll();
            }
            else if (speech.Command == Dialogue.CommandType.Sound)
            {
                MusicManager.playSound(speech.Parameter);
                ShowNextSpeech();
            }
            else if (speech.Command == Dialogue.CommandType.FallDown)
            {
                float delay = 0f;
                float.TryParse(speech.Parameter, out delay);
                // The name is captured so the dictionary is read when the delayed call fires; the
                // dialogue moves on at once while the fall comes later.
                if (_characters.ContainsKey(speech.Speaker))
                {
                    string sp = speech.Speaker;
                    _tweenerFall = LeanTween.delayedCall(delay, () =>
                    {
                        Character fallen;
                        if (_characters.TryGetValue(sp, out fallen))
                        {
                            fallen.FallDownCharacter();
                        }
                        _tweenerFall = null;
                    });
                }
                else
                {
                    Debug.Log("Speaker " + speech.Speaker + " not found");
                }
                
                ShowNextSpeech();
            }
            else
            {
                if (speech.Command == Dialogue.CommandType.ShowText)
                {
                    float delay1;

                    // Narrator lines set no message text and do no character lookup; only the
                    // voice clip plays, after 0.3 s.
                    if (speech.Speaker == "NARRATOR")
                    {
                        delay1 = 0.3f;
                        StartCoroutine(PlayVoiceCoroutine(delay1, _dialogName, _currentSpeech));
                        return;
                    }

                    // Throws KeyNotFoundException unless an earlier ShowSpeaker entry added this
                    // speaker.
                    Character currentCharacter = _characters[speech.Speaker];
                    string characterText = Localer.GetText(speech.Parameter);
                    delay1 = 0.3f;

                    // With a bubble already up, the voice waits 0.6 s instead of 0.3 s.
                    if (currentCharacter.IsBubbleShowing())
                    {
                        delay1 *= 2.0f;
                    }

                    StartCoroutine(ShowText(characterText));
                    StartCoroutine(PlayVoiceCoroutine(delay1, _dialogName, _currentSpeech));
                }
                else
                { 
                    Debug.LogError("Something wrong with dialogs");
                }
            }
        }
    }

    /// <summary>
    /// Fades out, swaps the text after the fade time, and fades in only for non-empty text, so ""
    /// leaves the panel hidden.
    /// </summary>
    private IEnumerator ShowText(string txt)
    {
        Helpers.FadeOutCanvasGroup(MessageText.gameObject, MessageCanvasGroup, FADE_TEXT_SPEED, false);
        yield return new WaitForSeconds(FADE_TEXT_SPEED);
        MessageText.text = txt;
        if (string.IsNullOrEmpty(txt) == false)
            Helpers.FadeInCanvasGroup(MessageText.gameObject, MessageCanvasGroup, FADE_TEXT_SPEED, true);
    }

    private IEnumerator ShowRune(float delay)
    {
        RuneImage.gameObject.SetActive(true);
        RuneImage.CrossFadeAlpha(1, FADE_TEXT_SPEED, false);
        float deltaX = 0.5f;
        float speed = 3.0f;
        // Ping-pongs the rune between its y and 0.5 below this viewer's world y, 3 s each way,
        // until HideRune cancels it.
        _tweenerRune = LeanTween.moveY(RuneImage.gameObject, transform.position.y - deltaX, speed).setLoopPingPong(-1).setEase(LeanTweenType.easeInOutSine);                
        yield return new WaitForSeconds(delay);
        // The dialogue continues without a click while the rune keeps bobbing until close.
        ShowNextSpeech();
    }

    private void HideRune()
    {        
        if (_tweenerRune != null)
        {
            // Cancelling by object and id stops only this tween.
            LeanTween.cancel(_tweenerRune.ltRect, _tweenerRune.id);
            _tweenerRune = null;
        }
        // A zero-duration fade hides the rune at once, so the next ShowRune fades in from
        // transparent.
        RuneImage.CrossFadeAlpha(0, 0, false);
        RuneImage.gameObject.SetActive(false);
    }

    private IEnumerator ShowRunescroll(float delay)
    {
        RunescrollImage.gameObject.SetActive(true);
        RunescrollImage.CrossFadeAlpha(1, FADE_TEXT_SPEED, false);
        float deltaX = 0.5f;
        float speed = 3.0f;
        // Same bob as the rune, with its own handle.
        _tweenerRunescroll = LeanTween.moveY(RunescrollImage.gameObject, transform.position.y - deltaX, speed).setLoopPingPong(-1).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(delay);
        ShowNextSpeech();
    }

    private void HideRunescroll()
    {
        if (_tweenerRunescroll != null)
        {
            LeanTween.cancel(_tweenerRunescroll.ltRect, _tweenerRunescroll.id);
            _tweenerRunescroll = null;
        }
        RunescrollImage.CrossFadeAlpha(0, 0, false);
        RunescrollImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the text, fades the scroll in and waits for a click, since no voice coroutine opens
    /// the gate here.
    /// </summary>
    private void ShowScroll()
    {
        StartCoroutine(ShowText(""));
        ScrollImage.gameObject.SetActive(true);
        Helpers.FadeInCanvasGroup(ScrollImage.gameObject, ScrollImage, FADE_TEXT_SPEED, true);
        SetCanClick();
    }

    private void HideScroll()
    {
        Helpers.FadeOutCanvasGroup(ScrollImage.gameObject, ScrollImage, FADE_TEXT_SPEED, false);
        ScrollImage.gameObject.SetActive(false);
    }

    private void CancelFallDown()
    {
        if (_tweenerFall != null)
        {
            LeanTween.cancel(_tweenerFall.ltRect, _tweenerFall.id);
            _tweenerFall = null;
        }
    }

    private void SetCanClick()
    {
        _canClick = true;
    }

    #region User actions.
    /// <summary>
    /// Works only while clicks are open, and jumps to the end of the dialogue rather than to the
    /// next speech.
    /// </summary>
    public void SkipButtonOnClick()
    {
        if (_canClick)
        {
            HideSkipButton();
            CompleteSpeech(true);
        }
    }

    public void bigOnClick()
    {
        NextButtonOnClick();
    }

    public void NextButtonOnClick()
    {
        if (_canClick && _tweenerFall == null)
        {
            CompleteSpeech(false);
        }                
    }
    #endregion

    #region Show or Hide Characters.
    /// <summary>
    /// Instantiates the first prefab whose name equals the speaker, parents it to its slot and
    /// shows it. A speaker already on screen, or one with no prefab, is ignored. Left places flip
    /// the character and negate the offset m_dXdY. Every other place goes right, to slot 0 only for
    /// Right0Normal.
    /// </summary>
    private void AddCharacter(Dialogue.Speech speech)
    {
        if (_characters.ContainsKey(speech.Speaker) == false)
        {
            GameObject characterObj = null;
            foreach (GameObject character in AvailableCharacters)
            {
                if (character.name == speech.Speaker)
                {
                    characterObj = Instantiate(character, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
                    characterObj.name = speech.Speaker;
                    Character ch = characterObj.GetComponent<Character>();
                    ch.InitCharacter("Main");
                    _characters.Add(speech.Speaker, ch);


                    if ((speech.Place == Dialogue.SpeakerPlace.Left0Normal) || (speech.Place == Dialogue.SpeakerPlace.Left1Normal))
                    {
                        characterObj.transform.parent = speech.Place == Dialogue.SpeakerPlace.Left0Normal ? LeftSpeakers[0].transform : LeftSpeakers[1].transform;
                        characterObj.transform.localPosition = -ch.m_dXdY;
                        characterObj.transform.localScale = new Vector3(1, 1, 1);
                        ch.Flip();
                    }
                    else
                    {
                        characterObj.transform.parent = speech.Place == Dialogue.SpeakerPlace.Right0Normal ? RightSpeakers[0].transform : RightSpeakers[1].transform;
                        characterObj.transform.localScale = new Vector3(1, 1, 1);
                        characterObj.transform.localPosition = ch.m_dXdY;
                    }

                    ch.ShowCharacter();

                    return;
                }
            }
        }
    }

    /// <summary>
    /// The character is hidden before it leaves the dictionary, so later commands for this name
    /// find nothing.
    /// </summary>
    private void RemoveCharacter(Dialogue.Speech speech)
    {
        if (_characters.ContainsKey(speech.Speaker))
        {
            _characters[speech.Speaker].HideCharacter();
            _characters.Remove(speech.Speaker);
        }
        else
        {
            Debug.Log("Speaker not found.");
        }
    }
    #endregion

    /// <summary>
    /// Keeps the name for OnEndDialogs, hides and forgets all characters and cancels every effect.
    /// When more dialogues are queued, the haze, blocker and text stay up, so back-to-back
    /// dialogues do not flash the scene.
    /// </summary>
    protected void CloseCurrentDialogue()
    {
        _lastDialogName = _dialogName;
        _dialogName = "";
        foreach(KeyValuePair<string, Character> character in _characters)
        {
            character.Value.HideCharacter();
        }

        _characters.Clear();
        _speeches = null;
        HideBack();
        HideSkipButton();
        HideRune();
        HideRunescroll();
        HideScroll();
        CancelFallDown();

        if (_dialoguesToShow.Count == 0)
        {            
            RaycastBlocker.gameObject.SetActive(false);
            HideHaze();             
            StartCoroutine(ShowText(""));
        }
        Invoke("TryShowNextDialogue", CHANGE_BACK_SPEED);
    }

    protected void HideBack()
    {
        Back.CrossFadeAlpha(0, CHANGE_BACK_SPEED, false);
    }

    /// <summary>
    /// Uses the last sprite named DLG_Back; if none matches, the current sprite stays.
    /// </summary>
    protected void ShowBack(int backId)
    {
        string backName = "DLG_Back";
        foreach (Sprite back in AvailableBackgrounds)
        {
            if (back.name == backName)
            {
                Back.sprite = back;
            }
        }

        Back.SetNativeSize();
        Back.CrossFadeAlpha(1, CHANGE_BACK_SPEED, false);
    }

    /// <summary>
    /// Raycast blocking follows the haze, so the scene is tappable only without haze.
    /// </summary>
    protected void HideHaze()
    {
        transform.GetComponent<CanvasGroup>().blocksRaycasts = false;
        Haze.CrossFadeAlpha(0f, CHANGE_BACK_SPEED, false);
    }

    protected void ShowHaze()
    {
        transform.GetComponent<CanvasGroup>().blocksRaycasts = true;
        Haze.CrossFadeAlpha(1f, CHANGE_BACK_SPEED, false);
    }

    /// <summary>
    /// After the delay, loads StreamingAssets/Dialogs/&lt;Parameter&gt;.ogg with WWW and plays it
    /// if it loads. It then waits the clip length, or 1 s without a clip, and auto-advances only if
    /// the setting is on, clicks are still open, and the same dialogue and index are current. That
    /// way a leftover coroutine cannot advance a later speech.
    /// </summary>
    protected IEnumerator PlayVoiceCoroutine(float adelay, string dialogName, int currentSpeech)
    {
        yield return new WaitForSeconds(adelay);

        string fileName = _speeches[_currentSpeech].Parameter;
        AudioClip clip = null;
        string url = Application.streamingAssetsPath + "/Dialogs/" + fileName + ".ogg";
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            AudioClip c = www.GetAudioClip();
            if (c != null)
                clip = c;
            else
                Debug.LogWarning("Can't load clip " + url);
        }

        if (clip != null)
        {
            GetComponent<AudioSource>().clip = clip;
            GetComponent<AudioSource>().Play();
        }

        // Clicks open even when loading fails, so a missing file never stalls the dialogue.
        SetCanClick();
        if (clip != null)
            yield return new WaitForSeconds(clip.length);
        else
            yield return new WaitForSeconds(1.0f);

        if (GameManager.Instance.Settings.User.AutoDialogs && _canClick && _dialogName == dialogName && _currentSpeech == currentSpeech)
        {
            CompleteSpeech(false);
        }
    }

    protected void PlaySound(string file)
    {
        AudioClip clip = Resources.Load("Sounds/Dialogs/" + file) as AudioClip;
        GetComponent<AudioSource>().PlayOneShot(clip);
    }

    /// <summary>
    /// Shuts the click gate, stops the voice, hides bubbles and schedules ShowNextSpeech after 0.3
    /// s if any bubble was hidden, else after 0.1 s.
    /// </summary>
    protected void CompleteSpeech(bool trySkip)
    {
        if (_tweenerFall != null)
        {
            CancelFallDown();
        }

        _canClick = false;
        GetComponent<AudioSource>().Stop();

        float delay = 0.1f;
        foreach (KeyValuePair<string, Character> pair in _characters)
        {
            if (pair.Value.HideBubble())
            {
                delay = 0.3f;
            }
        }

        if (trySkip)
        {
            // 666 becomes 667 in ShowNextSpeech, which closes any dialogue of at most 667 entries.
            _currentSpeech = 666; //To close quest dialog we need last speach index.
            if (_dialogName == "IntroDialogue")
            {
                GameManager.Instance.Player.IntroSkipped = true;
            }            
            Invoke("ShowNextSpeech", delay);
        }
        else
        {
            Invoke("ShowNextSpeech", delay);
        }
    }
    #region Skip button.
    /// <summary>
    /// The button is disabled as well as faded, so a tap during the fade does nothing.
    /// </summary>
    protected void HideSkipButton()
    {
        Helpers.FadeOutCanvasGroup(SkipButtonGroup.gameObject, SkipButtonGroup, FADE_TEXT_SPEED, false);
        SkipButton.enabled = false;
    }

    /// <summary>
    /// Instant version used during init, with no fade.
    /// </summary>
    protected void HideSkipButtonForce() 
    {
        SkipButton.enabled = false;
        SkipButtonGroup.alpha = 0;
    }

    protected void ShowSkipButton()
    {
        SkipButton.enabled = true;
        Helpers.FadeInCanvasGroup(SkipButtonGroup.gameObject, SkipButtonGroup, FADE_TEXT_SPEED, true);
         
    }
    #endregion
    /// <summary>
    /// These resume the dialogue with the next speech 0.3 s after the quest popup event.
    /// </summary>
    public void OnCloseQuestsPopup()
    {
        Invoke("ShowNextSpeech", 0.3f);
    }

    public void OnCompleteQuest()
    {
        Invoke("ShowNextSpeech", 0.3f);
    }

    public void OnCloseAfterQuestsPopup()
    {
        Invoke("ShowNextSpeech", 0.3f);
    }

    private void ZoomInMap()
    {
    }

    private void ZoomOutMap()
    {
    }

    private void DisableBlur()
    {
        MapBlur.enabled = false;
        if (MapBlurUi != null)
        {
            MapBlurUi.enabled = false;
        }
    }

    public void TransitToMatch3()
    {
        GameManager.Instance.Player.TimeStop = false;
        GameFlow.SceneToTransit = UIConsts.SCENE_ID.MATCH3;
        GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
    }
    /// <summary>
    /// Moves the viewer to y 60 when the parent is shorter than the design height. For example, a
    /// parent 1000 high against a design height of 1280 gives 1000/1280 ≈ 0.78 &lt; 1.
    /// </summary>
    private void TryRescale()
    {
        if (BaseScale * ((transform.parent.GetComponent<RectTransform>().sizeDelta.y) / UIConsts.DESIGN_RESOLUTION.y) < BaseScale)
        {
            transform.localPosition = new Vector3(0.0f, 60);
        }
    }
}
