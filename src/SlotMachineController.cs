/*
 * Runs the slot-machine screen: a 0.1-second loop refreshes the free-spin countdown and the knob
 * state, and a knob press spends either a due free spin or one token. After a delay for the
 * animation, every reel is started with a stop icon chosen in advance. When a stop leaves no reel
 * turning, the stored icons are scored into a reward, the matching reels blink and, 2.4 seconds
 * later, a reusable popup shows the reward. Closing that popup ends the round, restarts the
 * free-spin timer only for a free spin, and refreshes the knob. _isPlay spans the whole round,
 * from knob press to popup close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineController : MonoBehaviour {
    
    const string COUNTDOWN_TEXT = "SM_NextSpin";
    const string TAKESPINT_TEXT = "SM_TakeSpin";

    /// <summary>
    /// Values double as indices into the reward window's sprite list and, by name, as localization
    /// keys.
    /// </summary>
    public enum SM_RewardType {
        Gold = 0,
        Wood = 1,
        Stone = 2,
        Gem = 3,
        refill_powerup = 4,
        refill_timer = 5,
        SlotToken = 6
    };

    private enum icons {
        Seven = 0,
        Gem = 1,
        PowerupRefill = 2,
        TimeRefill = 3,
        Resources = 4,
        SlotToken = 5
    }

    public SlotController[] Slots;


    //---KNOB-----//
    public Button knobeUp;
    public Sprite knobeUpN;
    public Sprite knobeUpH;
    public GameObject knobeDown;
    public GameObject token;
    public GameObject noMatch;

    [SerializeField] private TextMeshProUGUI _txtTokenCount;

    [SerializeField] private TextMeshProUGUI _txtKnobeUp;

    [SerializeField] private TextMeshProUGUI _txtKnobeDown;

    [SerializeField] private TextMeshProUGUI _countdownText;

    [SerializeField] GameObject _slotsRewardWindowPrefab;

    private TimeSpan _remainingTime;
    /// <summary>
    /// Ticks until the next free spin; zero or below means a free spin is available.
    /// </summary>
    private long _remainingTics;

    /// <summary>
    /// True when the current round was paid with a token; closing the popup then leaves the
    /// free-spin timer untouched.
    /// </summary>
    private bool _spinByToken;
    /// <summary>
    /// Set on a knob press and cleared only in OnClosePopup, so it covers spinning, scoring and the
    /// popup.
    /// </summary>
    private bool _isPlay;
    public bool IsPlay { get { return _isPlay; } }

    public AudioSource spinningSound;

    /// <summary>
    /// Handle of the running BlinkSpinButton coroutine, or null when the knob is not blinking.
    /// </summary>
    private Coroutine _blinkKnobeUp;

    /// <summary>
    /// Stop icon index for each reel in this round; it is sized for three reels, so Slots must not
    /// hold more than three.
    /// </summary>
    private int[] winPositions = new int[3];

    /// <summary>
    /// Maps an icon index to how many reels stopped on it; it is rebuilt every round.
    /// </summary>
    private Dictionary<int, int> iconsCount = new Dictionary<int, int>();


    /// <summary>
    /// Once the first spin sets this, the knob no longer blinks for the rest of this component's
    /// life.
    /// </summary>
    bool isFirstSpinMade = false;

    bool _livesAdded = false;

    /// <summary>
    /// True while the countdown is shown; flipping it triggers one UpdateTokenAmount call per
    /// change in free-spin availability.
    /// </summary>
    bool _isCount = true;

    EventData _resourcesEventData;

    SlotsRewardWindowUIController _slotsRewardWindow;

    string _countDownLocalized;

    string _takeSpinLocalized;

    UserData _player;
    /// <summary>
    /// Fetched from GameManager on first use and cached.
    /// </summary>
    UserData Player {
        get {
            if ( _player == null ) {
                _player = Singleton<GameManager>.Instance.Player;
            }
            return _player;
        }
    }

    private void Awake() {
        _countDownLocalized = Localer.GetText( COUNTDOWN_TEXT );
        _takeSpinLocalized = Localer.GetText( TAKESPINT_TEXT );
    }

    /// <summary>
    /// Refreshes the countdown every 0.1 seconds for the life of this coroutine.
    /// </summary>
    IEnumerator Start()
    {
        WaitForSeconds dellay = new WaitForSeconds( 0.1f );
        while ( true )
        {
            UpdateCountdownText();
            yield return dellay;
        }
    }

    private void OnEnable()
    {
        // Refreshed here so that a knob press right after enabling sees the current timer.
        _remainingTics = Player.NextFreeSpinTimeTicks - DateTime.Now.Ticks;
        UpdateTokenAmount();
    }

    private void OnDisable()
    {
        StopSpinBlink();
    }

    /// <summary>
    /// The first spin ever (SpinCounter 0) is forced to Gem, Resources, Gem, which is a Gem pair
    /// worth 5 gems.
    /// </summary>
    public void StartTween() {
        spinningSound.volume = Player.SoundVolume;
        spinningSound.Play ();

        for (int i = 0; i < Slots.Length; i++) {
            // An integer Range excludes its upper bound, so each reel gets 0 to 4.
            winPositions[i] = UnityEngine.Random.Range (0, 5);

            // This check sits inside the loop, so each reel gets the fixed value before it is
            // handed to its slot.
            if (Player.SpinCounter==0) {
                winPositions[0]=1;
                winPositions[1]=4;
                winPositions[2]=1;
            }

            Slots [i].winPosition = winPositions [i];
                
            Slots [i].StartTween (this);
        }
        Player.SpinCounter++;
        MelvedexAnalyticsWrapper.SimpleProgression("spin_slots");
    }

    void UpdateCountdownText() {
        // Ticks are recomputed even during play because SpinKnobDown reads them; only the label
        // stays frozen while a round runs.
        _remainingTics = Player.NextFreeSpinTimeTicks - DateTime.Now.Ticks;

        if ( IsPlay ) {
            return;
        }

        if ( _isCount ) {
            if ( _remainingTics <= 0 ) {
                _isCount = false;
                _countdownText.text = _takeSpinLocalized;
                _countdownText.lineSpacing = -15;
                UpdateTokenAmount();
            } else {
                // Hours come from TotalHours and can exceed 24: 90061 seconds is shown as 25, 1,
                // 1.
                _remainingTime = new TimeSpan( _remainingTics );
                // When under one second is left, the label is blank until the timer reaches zero.
                if ( ( int )_remainingTime.TotalSeconds > 0 ) {
                    _countdownText.text = string.Format( _countDownLocalized,
                        Mathf.FloorToInt( ( float )_remainingTime.TotalHours ),
                        _remainingTime.Minutes,
                        _remainingTime.Seconds );
                } else {
                    _countdownText.text = string.Empty;
                }
                _countdownText.lineSpacing = 0.8f;
            }
        } else {
            if ( _remainingTics > 0 ) {
                _isCount = true;
                UpdateTokenAmount();
            }
        }
    }

    /// <summary>
    /// Shows the token count, blank at zero. The knob is enabled when a token is owned or the free
    /// spin is due; otherwise it is disabled and both knob labels fade to 0.1 alpha after a
    /// two-second delay. Both labels tween from their current alpha over 0.3 seconds.
    /// </summary>
    void UpdateTokenAmount() {
        StopSpinBlink();
        float _btnAlpha = 1f;
        float _delay = 0;
        _txtTokenCount.text = Player.SlotTokens > 0 ? Player.SlotTokens.ToString() : string.Empty;
        if ( Singleton<GameManager>.Instance.Settings.User.SlotTokens > 0 ||
            Player.NextFreeSpinTimeTicks - DateTime.Now.Ticks < 0 ) {
            if (!isFirstSpinMade)
            {
                _blinkKnobeUp = StartCoroutine( BlinkSpinButton() );
            }
            knobeUp.interactable = true;
        } else {
            _btnAlpha = 0.1f;
            _delay = 2;
            knobeUp.interactable = false;
        }
        LeanTween.value ( _txtKnobeUp.gameObject, _txtKnobeUp.alpha, _btnAlpha, 0.3f ).setOnUpdate ( delegate( float val ) {
            _txtKnobeUp.alpha = val;
        } ).setDelay( _delay );
        LeanTween.value ( _txtKnobeDown.gameObject, _txtKnobeDown.alpha, _btnAlpha, 0.3f ).setOnUpdate ( delegate( float val ) {
            _txtKnobeDown.alpha = val;
        } ).setDelay( _delay );
    }

    /// <summary>
    /// Swaps the normal and highlighted sprites every half second, starting on normal; only
    /// StopSpinBlink or the object's deactivation ends it.
    /// </summary>
    IEnumerator BlinkSpinButton() {
        WaitForSeconds waitForSeconds = new WaitForSeconds( 0.5f );
        for (int i = 0; i < int.MaxValue; i++)
        {
            if (i%2 != 0)
            {
                knobeUp.image.sprite = knobeUpH;
            } 
            else 
            {
                knobeUp.image.sprite = knobeUpN;
            }
            yield return waitForSeconds;
        }
    }

    /// <summary>
    /// Always resets the knob to its normal sprite, even when no blink was running.
    /// </summary>
    void StopSpinBlink() {
        if ( _blinkKnobeUp != null ) {
            StopCoroutine( _blinkKnobeUp );
            _blinkKnobeUp = null;
        }
        knobeUp.image.sprite = knobeUpN;
    }

    /// <summary>
    /// Waits as long as the no-match animation lasts, then creates the popup under this object's
    /// parent once and reuses it in later rounds.
    /// </summary>
    IEnumerator ShowRewardPopup( Dictionary<SM_RewardType, int> reward ) {
        yield return new WaitForSeconds( 2.4f );

        if ( _slotsRewardWindow == null ) {
            GameObject rewardPopupObj = GameObject.Instantiate( _slotsRewardWindowPrefab, transform.parent, false );
            _slotsRewardWindow = rewardPopupObj.GetComponent<SlotsRewardWindowUIController>();
        }

        _slotsRewardWindow.ShowPopUp( reward, OnClosePopup );
    }

    /// <summary>
    /// This is the popup's close callback. It ends the round and, for a free spin, sets the next
    /// free spin FreeSpinTimerLength seconds from now and schedules its notification.
    /// </summary>
    void OnClosePopup() {
        _isPlay = false;
        if ( !_spinByToken) {
            Player.NextFreeSpinTimeTicks = DateTime.Now.AddSeconds( Singleton<GameManager>.Instance.GameData.FreeSpinTimerLength ).Ticks;
            Singleton<MelvedexPushNotificationsManager>.Instance.SetFreeSpinNotification();
        }
        knobeUp.gameObject.SetActive (true);
        UpdateTokenAmount();
    }

    IEnumerator PlaySound3Times() {
        for ( int i = 0; i < 3; i++ ) {
            MusicManager.playSound( "rewarding chime 33" );
            yield return new WaitForSeconds( 0.8f );
        }
    }
        
    /// <summary>
    /// Blinks the matching reels or flashes the no-match banner, plays three chimes, turns the stop
    /// icons into a reward map, then queues the popup.
    /// </summary>
    void GetRewards(){
        if (winPositions [0] == winPositions [1] && winPositions [0] == winPositions [2]) {
            Slots [0].Blink ();
            Slots [1].Blink ();
            Slots [2].Blink ();
        } else if (winPositions [0] == winPositions [1]) {
            Slots [0].Blink ();
            Slots [1].Blink ();
        } else if (winPositions [0] == winPositions [2]) {
            Slots [0].Blink ();
            Slots [2].Blink ();
        } else if (winPositions [1] == winPositions [2]) {
            Slots [1].Blink ();
            Slots [2].Blink ();
        } else {
            noMatch.SetActive (true);
            CanvasRenderer txtL2 = noMatch.transform.Find ("Container/txtLine2").GetComponent<CanvasRenderer> ();
            LeanTween.value (gameObject, 7, 1, 2.4f).setOnUpdate (
                (val) => {
                    if ((int)val % 2 == 0)
                    txtL2.SetAlpha (1f);
                    else
                    txtL2.SetAlpha (0.4f);
                    if (val < 2)
                    txtL2.SetAlpha (1f);
                }
            ).setOnComplete (() => {
                noMatch.SetActive (false);
            });
        }
        StartCoroutine (PlaySound3Times());

        iconsCount.Clear();
        for (int i = 0; i < winPositions.Length; i++) {
            if (iconsCount.ContainsKey (winPositions [i])) {
                iconsCount [winPositions [i]] += 1;
            } else {
                iconsCount.Add (winPositions [i], 1);
            }
        }

        // The number of distinct icons sets the tier: 3 means no match, 1 a triple and 2 a pair.
        List<int> keys = new List<int>(iconsCount.Keys);
        Dictionary<SM_RewardType, int> rewards = new Dictionary<SM_RewardType, int>();
        if (keys.Count == 3) {
            // Gives 25 of Gold, Wood or Stone at random (values 0 to 2).
            rewards.Add ((SM_RewardType)UnityEngine.Random.Range (0, 3), 25);
        }
        else if (keys.Count==1) {
            switch (keys [0]) {
            case (int)icons.Seven:
                    rewards.Add (SM_RewardType.Gem, 20);
                    rewards.Add (SM_RewardType.refill_timer, 1);
                    rewards.Add (SM_RewardType.refill_powerup, 1);
                    break;
                case (int)icons.Gem:
                    rewards.Add (SM_RewardType.Gem, 18);
                    break;
                case (int)icons.PowerupRefill:
                    rewards.Add (SM_RewardType.refill_powerup, 3);
                    break;
                case (int)icons.TimeRefill:
                    rewards.Add (SM_RewardType.refill_timer, 3);
                    break;
                case (int)icons.Resources:
                    rewards.Add ((SM_RewardType)UnityEngine.Random.Range (0, 3), 500);
                    break;
                case (int)icons.SlotToken:
                    rewards.Add (SM_RewardType.SlotToken, 5);
                    break;
            }
        } else {
            // With exactly two keys, the pair is whichever key has count 2; for 3, 1, 3 the pair
            // is TimeRefill, which pays one refill_timer.
            int index = iconsCount[keys[0]]==2? 0: 1;
            switch (keys [index]) {
                case (int)icons.Seven:
                    rewards.Add (SM_RewardType.Gem, 5);
                    rewards.Add (SM_RewardType.refill_powerup, 1);
                break;
                case (int)icons.Gem:
                    rewards.Add (SM_RewardType.Gem, 5);
                    break;
                case (int)icons.PowerupRefill:
                    rewards.Add (SM_RewardType.refill_powerup, 1);
                    break;
                case (int)icons.TimeRefill:
                    rewards.Add (SM_RewardType.refill_timer, 1);
                    break;
                case (int)icons.Resources:
                    rewards.Add((SM_RewardType)UnityEngine.Random.Range (0,3), 150);
                    break;
                case (int)icons.SlotToken:
                    rewards.Add (SM_RewardType.SlotToken, 2);
                    break;
            }
        }
        StartCoroutine ( ShowRewardPopup( rewards ) );
    }

    /// <summary>
    /// True while any slot still reports isTween.
    /// </summary>
    private bool IsRotate() {
        bool isRotating = false;
        foreach (SlotController slot in Slots) {
            if (slot.isTween) {
                isRotating = true;
            }
        }
        return isRotating;
    }

    /// <summary>
    /// Plays the stop sound on every call but scores only once no slot is turning.
    /// </summary>
    public void OnStopSpin(){
        MusicManager.playSound ("slow_machine_slot_stop");
        if (!IsRotate ()) {
            spinningSound.Stop ();
            GetRewards ();
        }
    }

    public void SpinKnobDown(){
        // Groups as (!_isPlay && tokens > 0) || _remainingTics < 0; a due free spin is used in
        // place of a token.
        if (!_isPlay && Player.SlotTokens > 0 || _remainingTics < 0) {
            isFirstSpinMade = true;
            MusicManager.playSound ("slow_machine_coin_drop");
            _isPlay = true;
            if ( _remainingTics < 0 ) {
                _spinByToken = false;
            } else {
                Player.SlotTokens--;
                _spinByToken = true;
            }
            UpdateTokenAmount();
            token.transform.localPosition = Vector2.zero;
            LeanTween.moveLocal(token, new Vector2(-150, 0), 0.5f);
            // UpdateTokenAmount just above can re-enable the knob, so it is locked again here
            // until OnClosePopup refreshes it.
            knobeUp.interactable = false;
            StartCoroutine(WaitAnkPickUpKnobe());
        }
    }

    /// <summary>
    /// After 1.1 seconds shows the pulled knob and starts the reels, then restores the upright knob
    /// 0.9 seconds later.
    /// </summary>
    IEnumerator WaitAnkPickUpKnobe() {
        yield return new WaitForSeconds(1.1f);
        MusicManager.playSound( "slot_machine_level_pull" );
        knobeUp.gameObject.SetActive(false);
        knobeDown.gameObject.SetActive(true);
        StartTween();
        yield return new WaitForSeconds(0.9f);
        knobeDown.gameObject.SetActive(false);
        knobeUp.gameObject.SetActive(true);
    }
}
