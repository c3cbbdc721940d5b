/*
 * Drives the level's countdown display in one of two modes, picked from the player's TimedMode
 * once the match board exists. In timed mode, Update counts timer down each frame and maps it to a
 * fill fraction on _filler. It plays a ticking sound with smoke and a fast clock hand in the last
 * 20 seconds, and opens the out-of-time form at zero. In moves mode, the moves-changed event
 * updates a counter text and meter, and the counter blinks and shakes at 15 moves or fewer. Global
 * EventManager events, subscribed in OnEnable, can add time, freeze the timer, slide the panel,
 * save the remaining time and stop the sound.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TimerController : MonoBehaviour
{
    [SerializeField] private RectTransform _timedModeRectTransform;
    [SerializeField] private RectTransform _movesModeRectTransform;
    [SerializeField] private TextMeshProUGUI _movesCounter;

    [SerializeField] private RectTransform _clockhand_RectTransform;
    [SerializeField] private RectTransform _clockhandShadow_RectTransform;

    [SerializeField] private ParticleSystem _smokeParticle;
    private bool _smokeActive;
    
    private const int MIN_MOVES_TO_START_SHAKE = 15;
    private const float MAX_SHAKE_STRENGTH = 3f;
    private const float CHANGE_SPEED = 0.005f;
    private const float NORMAL_ROTATION_SPEED = 0f;
    private const float FAST_ROTATION_SPEED = 750f;
    [SerializeField] private float _heightScale = 5f;
    [SerializeField] private float _xScale = 15f;
    private float _rotateSpeed = 2f;

    private bool timerFreezed = false;
    
    // Use this for initialization
    IEnumerator Start()
    {
        // Taken as the rest position that ShakeCounter offsets from every frame.
        _startShakePos = _movesCounter.transform.localPosition;
        _rotateSpeed = NORMAL_ROTATION_SPEED;

        EnableSmoke(false);
        
        timerFreezed = false;
        // Waits one frame at a time until a MatchManager is found and the player's level time is
        // non-zero, then until the board exists.
        while (_matchManager == null || Singleton<GameManager>.Instance.Player.TimeForLevel == 0)
        {
            yield return null;
            if (_matchManager == null)
            {
                _matchManager = GameObject.FindObjectOfType<MatchManager>();
            } 
        }

        while (_matchManager.GetGameBoard() == null) 
            yield return null;
        
        _timedMode = Singleton<GameManager>.Instance.Player.TimedMode;
        
        if (_timedMode)
        {
            if (Singleton<GameManager>.Instance.Player.SavedTimeForLevel != 0)
            {
                // Resumes from saved time, with the fraction rounded to three decimals; 45 s saved
                // of 120 gives 0.375.
                _currentCount = Mathf.Round(1000f * (Singleton<GameManager>.Instance.Player.SavedTimeForLevel / (float)Singleton<GameManager>.Instance.Player.TimeForLevel)) / 1000f;
                _time = Singleton<GameManager>.Instance.Player.SavedTimeForLevel;
            }
            else
            {
                if (Singleton<GameManager>.Instance.Player.TimeEnded)
                {
                    // A level whose time already ran out gets only half a second, so it reaches
                    // zero almost at once.
                    _time =0.5f;
                }
                else
                {
                    _time = Singleton<GameManager>.Instance.Player.TimeForLevel;
                }
                _currentCount = 1f;
            }
            // The fraction of the whole level that 20 seconds takes up; for a 120 s level this is
            // 0.167.
            fillerAmount20sec = Mathf.Round(1000f * (20f / Singleton<GameManager>.Instance.Player.TimeForLevel)) / 1000f;
        }
        else
        {
            // In moves mode a synthetic event with the "force" key sets the counter straight away,
            // without the counting tween.
            var changeMovesEvent = new EventData("OnChangeMovesEvent");
            changeMovesEvent.Data.Add("force", string.Empty);
            OnChangeMovesEvent(changeMovesEvent);
        }

        InitClock(_timedMode);
        
        timer = _time;
        // Enables the timeout checks in Update only after setup is complete.
        chekingTimeOut = true;
        frozenImage.gameObject.SetActive(false);

        effect = _particle.GetComponent<ParticleSystem>();
        effect.gameObject.SetActive(true);
		// The mid-level tutorial is only considered if the one for the current mode has not been
		// shown.
		is7TutorShown = _timedMode ? Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_7_1) : Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_7_2);
		Invoke(nameof(TryShowTutorials), 2f);
    }

    void OnEnable()
    {
        // Every subscription here has a matching removal in OnDisable, so a disabled timer gets no
        // events.
        EventManager.OnNeedSaveLevelEvent += SaveTime;
        EventManager.OnModeSelect += AddTimerSec;
        EventManager.OnSlideInPanelsEvent += OnSlideInPanelsEvent;
        EventManager.OnSlideOutPanelsEvent += OnSlideOutPanelsEvent;
        EventManager.OnDoubleResourceEvent += OnDoubleResourceEvent;
        EventManager.OnChangeMovesEvent += OnChangeMovesEvent;
        EventManager.OnOpenFormNeededEvent += OnOpenFormNeededEvent;        
    }

    void OnDisable()
    {
        // Also kills the delayed smoke reset and the slide tween, since both run on this object.
        LeanTween.cancel(gameObject);

        EventManager.OnModeSelect -= AddTimerSec;
        EventManager.OnNeedSaveLevelEvent -= SaveTime;
        EventManager.OnSlideInPanelsEvent -= OnSlideInPanelsEvent;
        EventManager.OnSlideOutPanelsEvent -= OnSlideOutPanelsEvent;
        EventManager.OnDoubleResourceEvent -= OnDoubleResourceEvent;
        EventManager.OnChangeMovesEvent -= OnChangeMovesEvent;
        EventManager.OnOpenFormNeededEvent -= OnOpenFormNeededEvent;  
    }

    // Update is called once per frame
    void Update()
    {
        if (_timedMode)
        {
            if (!timerFreezed)
            {
                // Pauses and resumes the clock particle whenever the player's TimeStop flag flips,
                // and does this once per change.
                if (!pause && Singleton<GameManager>.Instance.Player.TimeStop)
                {
                    pause = true;
                    if (effect != null)
                    {
                        effect.Pause();
                        _rotateSpeed = NORMAL_ROTATION_SPEED;
                    }
                }
                else if (pause && !Singleton<GameManager>.Instance.Player.TimeStop)
                {
                    if (effect != null)
                    {
                        effect.Play();
                        EnableSmoke(false);
                        _rotateSpeed = NORMAL_ROTATION_SPEED;
                    }

                    pause = false;
                }

                if (!Singleton<GameManager>.Instance.Player.TimeStop)
                {
                    timer -= Time.deltaTime;
                    // The remaining time becomes a fraction of the level time, rounded to three
                    // decimals, and MoveTowards caps the change at 0.02 per frame. With 60 s left
                    // of 120 the target is 0.5, and a jump from 0.8 shows as 0.78 on the next
                    // frame.
                    point = Mathf.Round(1000f * (timer / Singleton<GameManager>.Instance.Player.TimeForLevel)) / 1000f;
                    point = Mathf.MoveTowards(_currentCount, point, 0.02f);
                    SetPointsForce(point);

                    if (!pause)
                    {
                        RotateClockhand(_rotateSpeed);
                    }
                }
            }
        }
        else if (_updateBlinkShake)
        {
            BlinkCounter();
        }

        if (chekingTimeOut && Singleton<GameManager>.Instance.Player.TimeStop == false)
        {
            // When the game is slowed or paused through timeScale, the whole rest of Update is
            // skipped, including the tutorial check.
            if (Time.timeScale != 1) return;
            if (_timedMode)
            {
                // The ticking sound starts when less than 20 s remain; it does not play once the
                // timer reaches zero.
                if (timer < 20f && timer > 0)
                {
                    if (fillerAmount20sec > 10)
                    {
                        fillerAmount20sec = Mathf.Round(1000 * (20f / Singleton<GameManager>.Instance.Player.TimeForLevel)) / 1000f;
                    }

                    PlayNextTickSound();
                }
                else if (timer <= 0f)
                {
                    // ShowOutOfTimeWindow clears chekingTimeOut, so the form opens only once until
                    // time is added again.
                    ShowOutOfTimeWindow();
                }
            }
            else if (_currentCount < 11f)
            {
                PlayNextTickSound();

                if (_currentCount < 1f)
                {
                    chekingTimeOut = false;
                    audioSource.Stop();
                    Singleton<GameManager>.Instance.Player.TimeEnded = true;
                    _rotateSpeed = NORMAL_ROTATION_SPEED;
                }
            }
        }

        // Fires the tutorial once when the meter falls below half.
        if (!is7TutorShown && _filler.fillAmount < 0.5f)
        {
            is7TutorShown = true;
            ShowTutorial7();
        }
    }

    private void PlayNextTickSound()
    {
        // The sound, fast hand and smoke are started only when the clip is not already playing, so
        // calling this every frame does not restart it.
        if (!audioSource.isPlaying)
        {
            audioSource.Play();
            Debug.Log("STOP");
            _rotateSpeed = FAST_ROTATION_SPEED;
            EnableSmoke(true);
        }
    }

	#region Moves mode

    void OnChangeMovesEvent(EventData e)
    {
        // The "force" key makes the counter jump straight to the value, and "textonly" writes the
        // given count string without touching the meter or shake state.
        bool forceAnimate = e.Data.ContainsKey("force");

		if (!_timedMode)
		{
			chekingTimeOut = true;

			if (e.Data.ContainsKey("textonly"))
			{
				_movesCounter.text = (string)e.Data["count"];
				return;
			}

			if (Singleton<GameManager>.Instance.Player.MatchBoardData != null)
			{
				var newMovesData = Singleton<GameManager>.Instance.Player.MatchBoardData.MoveCount;

				// Any tween still counting toward an earlier value is cancelled, so only the
				// newest value is shown.
				LeanTween.cancel(_movesCounter.gameObject);

				if (forceAnimate)
				{
					UpdateMovesCounter(newMovesData);
				}
				else
				{
					// The tween lasts 0.005 s per move of difference; going from 20 to 15 moves
					// takes 0.025 s. Each step is cut to an int before display.
					var timeSpan = CHANGE_SPEED * Mathf.Abs(newMovesData - _currentCount);

					LeanTween.value(_movesCounter.gameObject, _currentCount, newMovesData, timeSpan).setOnUpdate((val) => 
					{
						UpdateMovesCounter((int)val);
					});
				}
			}                       
		}		
	}

	private void InitClock(bool timedMode)
	{
        _timedModeRectTransform.gameObject.SetActive(timedMode);
        _movesModeRectTransform.gameObject.SetActive(!timedMode);
	}

	private int _movesLimit;
	/// <summary>
	/// Read from the board data on first use and then cached. A value of 0 counts as not yet
	/// loaded, so it is read again on the next access.
	/// </summary>
	private int MovesLimit
    {
        get
        {
            if (_movesLimit == 0 && _matchManager != null && _matchManager.GetGameBoard() != null && _matchManager.GetGameBoard().MatchBoardData != null)
            {
                _movesLimit = _matchManager.GetGameBoard().MatchBoardData.MovesLimit;
            }
            return _movesLimit;
        }
    }
    
	private void UpdateMovesCounter(int count)
	{
		if (_movesCounter != null && _timedMode == false)
		{
			_movesCounter.text = count.ToString();
			_currentCount = count;

            if (MovesLimit > 0)
            {
                // _currentCount is a float, so this is a real fraction; 10 moves of 40 fills a
                // quarter of the meter.
                UpdateMeter(_currentCount / MovesLimit);
            }

            // Blinking, shaking and smoke run from 15 moves down to 1. At 0 or above 15 they stop,
            // and the smoke is turned off only if shaking was on.
            if (count <= MIN_MOVES_TO_START_SHAKE && count > 0)
            {
                _updateBlinkShake = true;
                EnableSmoke(true);
            }
            else
            {
                if (_updateBlinkShake)
                {
                    EnableSmoke(false);
                }
                _updateBlinkShake = false;
            }
        }
	}

	#endregion

    #region Time mode

    private void AddTimerSec(EventData e)
    {
        if (_timedMode)
        {
            // The remaining time is set to the given seconds, not added to them. A value that
            // cannot be parsed falls back to 60.
            if (e.Data.ContainsKey("sec"))
            {
                float sec;
                if (!float.TryParse(e.Data["sec"].ToString(), out sec))
                {
                    sec = 60;
                }

                // Cancels this object's tweens before scheduling the 3 s reset of smoke and hand
                // speed. The callback checks that the object still exists.
                LeanTween.cancel(gameObject);

                LeanTween.delayedCall(3f, () =>
                {
                    if (gameObject)
                    {
                        EnableSmoke(false);
                        _rotateSpeed = NORMAL_ROTATION_SPEED;
                    }
                });
                timer = sec;
            }
            // Re-arms the timeout checks, so running out of time can open the form again.
            chekingTimeOut = true;
        }
    }

    #endregion

    #region Ticking sound

    private void SetPointsForce(float points)
    {
        _currentCount = points;
        // In timed mode _currentCount holds the displayed fill fraction, which the next frame's
        // MoveTowards starts from.
        UpdateMeter(points);
    }

    private void UpdateMeter(float points)
    {
        if (_filler != null)
        {
            _filler.fillAmount = Mathf.Clamp01(points);
        }

        if (_particle != null)
        {
            // Moves the particle along the filler's height: y is -172 when empty and 145 when
            // full, and a half fill puts it at -13.5.
            _particle.transform.localPosition = new Vector3(-52, _filler.fillAmount * 317 - 172, 0);
        }
    }

    void SaveTime(EventData e)
    {
        // Stores whole seconds left from the meter's fill; a 0.375 fill of a 120 s level saves 45.
        Singleton<GameManager>.Instance.Player.SavedTimeForLevel = Mathf.RoundToInt(Singleton<GameManager>.Instance.Player.TimeForLevel*_filler.fillAmount);
    }

    private void ShowOutOfTimeWindow()
    {
        chekingTimeOut = false;
        audioSource.Stop();
        Singleton<GameManager>.Instance.Player.TimeEnded = true;
        var eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.OUT_OF_TIME_WINDOW;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
        _rotateSpeed = NORMAL_ROTATION_SPEED;
    }

    #endregion

    #region Events from game

    void OnSlideInPanelsEvent(EventData e)
    {
        SlideToPosition(new Vector2(0, -50));
    }

    void OnSlideOutPanelsEvent(EventData e)
    {
        pause = true;
        // Recomputes _time in seconds from the current fill, rounded to three decimals, before the
        // panel slides away.
        _time = Mathf.Round(1000f * Singleton<GameManager>.Instance.Player.TimeForLevel*_filler.fillAmount) / 1000f;
        SlideToPosition(new Vector2(200, -50));
    }

    /// <summary>
    /// Cancels every tween on this object and animates the anchored position to pos. The tween
    /// descriptor is returned so callers can chain on it.
    /// </summary>
    public LTDescr SlideToPosition(Vector2 pos)
    {
        var rect = gameObject.GetComponent<RectTransform>();

        LeanTween.cancel(gameObject);

        return LeanTween.value(gameObject, rect.anchoredPosition,pos, UIConsts.EFFECTS_RELOCATION_OBSTACLE_TWEEN_TIME).setEase(UIConsts.EFFECTS_RELOCATION_OBSTACLE_EASE).setOnUpdate((Vector2 val) =>
        {
            rect.anchoredPosition = val;
        });
    }

    #endregion

    #region Tutorial

    private void ShowTutorial7()
    {
        var eventData = new EventData("OnTutorialNeededEvent");
        if (_timedMode)
        {
            eventData.Data["id"] = TutorialConsts.TUTORIAL_7_1;
            eventData.Data["offset"] = new Vector2(-55, 0);
        }
        else
        {
            eventData.Data["id"] = TutorialConsts.TUTORIAL_7_2;
            eventData.Data["offset"] = new Vector2(-80, 260);
        }
        eventData.Data["obj"] = gameObject;
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(eventData);
    }

    private void TryShowTutorials()
    {
        // Sent 2 s after setup: 7_3 in timed mode and 7_4 in moves mode, each with its own offset
        // from this object.
        var eventData = new EventData("OnTutorialNeededEvent");
        if (_timedMode)
        {
            eventData.Data["id"] = TutorialConsts.TUTORIAL_7_3;
            eventData.Data["offset"] = new Vector2(-55, 0);
        }
        else
        {
            eventData.Data["id"] = TutorialConsts.TUTORIAL_7_4;
            eventData.Data["offset"] = new Vector2(-80, 260);
        }
        eventData.Data["obj"] = gameObject;
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(eventData);
    }

    #endregion

    private void EndExtraTime()
    {
    }

    private void OnDoubleResourceEvent(EventData e)
    {
        if (_timedMode)
        {
            // Three cases. "restore" re-freezes only if the saved board data says the timer was
            // frozen. "endforzeneffect" unfreezes, and "timer" starts a new freeze. While
            // timerFreezed is set, Update skips the countdown.
            if (e.Data.ContainsKey("restore") && Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.timeFreezed)
            {
                if (effect != null)
                {
                    effect.Pause();
                    _rotateSpeed = NORMAL_ROTATION_SPEED;
                }
                timerFreezed = true;
                pause = true;
                LeanTween.cancel(gameObject);
                ShowFrozenImage();
            }
            else if (e.Data.ContainsKey("endforzeneffect"))
            {
                timerFreezed = false;
                HideFrozenImage();
            }
            else if (e.Data.ContainsKey("timer"))
            {
                timerFreezed = true;
                LeanTween.cancel(gameObject);
                ShowFrozenImage();

                pause = true;
                if (effect != null)
                {
                    effect.Pause();
                    _rotateSpeed = NORMAL_ROTATION_SPEED;
                }
            }
        }
    }

    private void ShowFrozenImage()
    {
        // The clock particle is hidden and the frozen image is set to alpha 0 before it is
        // activated and faded in over 0.7 s, so it never shows at full alpha for a frame.
        effect.gameObject.SetActive(false);
        var color = frozenImage.color;
        color.a = 0f;
        frozenImage.color = color;
        frozenImage.gameObject.SetActive(true);
        Helpers.FadeInImage(frozenImage.gameObject, frozenImage, 0.7f);
    }

    private void HideFrozenImage()
    {
        // Shows the clock particle again, fades the frozen overlay out over 0.7 s, and plays the
        // ice-break sound and particle.
        effect.gameObject.SetActive(true);
        frozenImage.gameObject.SetActive(true);
        Helpers.FadeOutImage(frozenImage.gameObject, frozenImage, 0.7f, false);
        MusicManager.playSingleSound("ice_break");
        frozenEffect.Play();
    }

    private void BlinkCounter()
    {
        
        // Every 2 s of accumulated time it starts a 0.4 s fade from white to red, then a 0.4 s
        // fade back. The counter's own alpha is kept. The shake runs on every call.
        _blickTimer += Time.deltaTime;
        if (_blickTimer>=2)
        {
            LeanTween.value(gameObject, Color.white, Color.red, 0.4f).setOnUpdateColor((Color val) => {
                _movesCounter.color = new Color(val.r, val.g, val.b, _movesCounter.color.a);
            }).setOnComplete(()=> {
                LeanTween.value(
                gameObject,
                Color.red,
                Color.white,
                0.4f)
                    .setOnUpdateColor((Color val) =>
                {
                    _movesCounter.color = new Color(val.r, val.g, val.b, _movesCounter.color.a);
                }

                );
            });
            _blickTimer = 0;
        }
        
        ShakeCounter();
    }

    private void ShakeCounter()
    {
        Vector3 newPos = _startShakePos;

        // Вычисляем смещение по высоте и ширине с использованием шумов Перлина
        float heightOffset = _heightScale * Mathf.PerlinNoise(Time.time * _xScale, 0);
        newPos.x += heightOffset;

        heightOffset = _heightScale * Mathf.PerlinNoise(Time.time * _xScale, heightOffset);
        newPos.y += heightOffset;

        _movesCounter.transform.localPosition = newPos;
    }
    private void RotateClockhand(float speed)
    {
        // Speed is in degrees per second about the back axis; NORMAL_ROTATION_SPEED is 0 and
        // leaves the hand still, while fast mode turns 750 degrees per second.
        _clockhand_RectTransform.Rotate(Vector3.back, speed * Time.deltaTime);
        _clockhandShadow_RectTransform.Rotate(Vector3.back, speed * Time.deltaTime);
    }

    private void EnableSmoke(bool state)
    {
        // Acts only when the requested state differs from the last one, so repeated calls do not
        // restart the particle. The object is activated before playing if it is inactive.
        if (_smokeActive != state)
        {
            _smokeActive = state;
            if (state)
            {
                if (!_smokeParticle.gameObject.activeSelf)
                {
                    _smokeParticle.gameObject.SetActive(true);
                }
                _smokeParticle.Play();
            }
            else
            {
                _smokeParticle.Stop();
            }
        }
    }

    private void OnOpenFormNeededEvent(EventData e)
    {
        // The ticking sound stops when the finish-level window opens.
        if ((UIConsts.FORM_ID)e.Data["form"] == UIConsts.FORM_ID.FINISHLEVEL_WINDOW)
        {
            audioSource.Stop();
        }
    }

	//Multiple variables
	public UnityEngine.UI.Image _filler;
    public GameObject _particle;
    public float _time;
    /// <summary>
    /// Seconds remaining, counted down each frame in timed mode and replaced by AddTimerSec.
    /// </summary>
    private float timer;
    private float timeLeft;
	public AudioSource audioSource;
	public AudioClip timer_running_out;

	private float _count;
    /// <summary>
    /// Holds the meter fraction in timed mode and the displayed move count in moves mode; the
    /// ticking checks in Update read it in moves mode.
    /// </summary>
    private float _currentCount;
    private bool _timedMode;

    //Variables for shake recations
    private bool _updateBlinkShake;
    private float _blickTimer = 0;
    private Vector3 _startShakePos;

    private bool pause;
	private GameObject OutOfTime;
	private MatchManager _matchManager;

	private float point;
    /// <summary>
    /// Gates the ticking and timeout checks in Update; it is cleared when time runs out and set
    /// again when time or moves change.
    /// </summary>
    bool chekingTimeOut;

    float fillerAmount20sec;

    private ParticleSystem effect;

	#region Frozen

	public ParticleSystem frozenEffect;
	public Image frozenImage;

	#endregion

	#region Tutorials

	private bool is7TutorShown;

	#endregion
}
