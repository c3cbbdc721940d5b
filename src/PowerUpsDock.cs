/*
 * Drives the in-game dock of seven power-up slots: it redraws each slot from the player's power-up
 * state and charge counter, and turns taps and drags on charged slots into power-up events. Awake
 * subscribes to the static EventManager events and OnDestroy unsubscribes; Start builds the
 * per-type lookup tables and paints the first state, so every handler that indexes those tables
 * assumes Start has run. A tap either raises the clicked event at once or selects the power-up and
 * raises a selected event, using _selectedPowerup and activePowerUps to let Morningstar chain
 * further power-ups. Later drop and used events re-enable the button, clear the selection and
 * track tutorials, bonus goals and daily quests. The dock also flies insta-charge icons and
 * resource chips toward itself, driving the chips with a ZActionWorker ticked in Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PowerUpsDock : MonoBehaviour
{
    /// <summary>
    /// Morningstar slot. Empty shows when the slot is uncharged or locked and carries a
    /// PopupTrigger, the main object carries the Button and its own PopupTrigger, Lock covers a
    /// locked slot, BuyButton opens the purchase form, and Charged supplies the Image cached in
    /// Start. The six groups below repeat this layout for the other types, with the Jump objects
    /// serving GameData.PowerUpType.Boots.
    /// </summary>
    [SerializeField] private GameObject _PowerUpMorningstarEmpty;
    [SerializeField] private GameObject _PowerUpMorningstar;
    [SerializeField] private GameObject _PowerUpMorningGreyed;
    [SerializeField] private GameObject _PowerUpMorningCharged;
    [SerializeField] private GameObject _PowerUpMorningLock;
    [SerializeField] private Button _PowerUpMorningstarBuyButton;

    [Space(10)]
    [SerializeField] private GameObject _PowerUpTornadoEmpty;
    [SerializeField] private GameObject _PowerUpTornado;
    [SerializeField] private GameObject _PowerUpTornadoGreyed;
    [SerializeField] private GameObject _PowerUpTornadoCharged;
    [SerializeField] private GameObject _PowerUpTornadoLock;
    [SerializeField] private Button _PowerUpTornadoBuyButton;

    [Space(10)]
    [SerializeField] private GameObject _PowerUpZoomEmpty;
    [SerializeField] private GameObject _PowerUpZoom;
    [SerializeField] private GameObject _PowerUpZoomGreyed;
    [SerializeField] private GameObject _PowerUpZoomCharged;
    [SerializeField] private GameObject _PowerUpZoomLock;
    [SerializeField] private Button _PowerUpZoomBuyButton;

    [Space(10)]
    [SerializeField] private GameObject _PowerUpWindEmpty;
    [SerializeField] private GameObject _PowerUpWind;
    [SerializeField] private GameObject _PowerUpWindGreyed;
    [SerializeField] private GameObject _PowerUpWindCharged;
    [SerializeField] private GameObject _PowerUpWindLock;
    [SerializeField] private Button _PowerUpWindBuyButton;

    [Space(10)]
    [SerializeField] private GameObject _PowerUpLightningEmpty;
    [SerializeField] private GameObject _PowerUpLightning;
    [SerializeField] private GameObject _PowerUpLightningGreyed;
    [SerializeField] private GameObject _PowerUpLightningCharged;
    [SerializeField] private GameObject _PowerUpLightningLock;
    [SerializeField] private Button _PowerUpLightningBuyButton;

    [Space(10)]
    [SerializeField] private GameObject _PowerUpJumpEmpty;
    [SerializeField] private GameObject _PowerUpJump;
    [SerializeField] private GameObject _PowerUpJumpGreyed;
    [SerializeField] private GameObject _PowerUpJumpCharged;
    [SerializeField] private GameObject _PowerUpJumpLock;
    [SerializeField] private Button _PowerUpJumpBuyButton;

    [Space(10)]
    [SerializeField] private GameObject _PowerUpBombEmpty;
    [SerializeField] private GameObject _PowerUpBomb;
    [SerializeField] private GameObject _PowerUpBombGreyed;
    [SerializeField] private GameObject _PowerUpBombCharged;
    [SerializeField] private GameObject _PowerUpBombLock;
    [SerializeField] private Button _PowerUpBombBuyButton;

    /// <summary>
    /// Prefab loaded once in Awake from Resources; OnShowAddResourceEffect instantiates a copy of
    /// it for every chip it flies.
    /// </summary>
    private GameObject _resourceEffect;
    public static int MAX_FILLER_VALUE = 100;

    /// <summary>
    /// Runs the MoveSplineAction flights started by OnShowAddResourceEffect; those flights only
    /// advance while Update ticks this worker.
    /// </summary>
    private ZActionWorker _worker;
    private const float MAX_TIME = 1f;
    private const float CHANGE_SPEED = 0.05f;

    private int _currentCount;
    private int _count;

    /// <summary>
    /// Types launched through the run-without-click path that have not yet been reported used.
    /// OnPowerUpUsedEvent removes them. While Morningstar is in this list, SendClickedPowerupEvent
    /// does nothing and UnSelectPowerup keeps the selection.
    /// </summary>
    private List<GameData.PowerUpType> activePowerUps;

    [Space(10)]
    [SerializeField] private GameObject _unlockEffectPrefab;
    [SerializeField] private GameObject _unlockEffectPrefab2;

    /// <summary>
    /// None means nothing is selected. The click coroutine sets it, and UnSelectPowerup clears it
    /// unless a Morningstar run is active.
    /// </summary>
    private GameData.PowerUpType _selectedPowerup;

    // buttons references
    private Dictionary<GameData.PowerUpType, Button> _buttonsByType;

    /// <summary>
    /// All three tables are filled once in Start. _popupTriggerEmpty is keyed by type, while
    /// _popupTriggerBtn is keyed by the button GameObject itself, which lets
    /// SetNonActivePowerUpButton look up the trigger from its btn argument alone.
    /// </summary>
    private Dictionary<GameData.PowerUpType, Image> _chargedImageByType;
    private Dictionary<GameData.PowerUpType, PopupTrigger> _popupTriggerEmpty;
    private Dictionary<GameObject, PopupTrigger> _popupTriggerBtn;

    private List<CanvasGroup> _arrows;
    private CanvasGroup _arrowForTutors_8_35;

    /// <summary>
    /// Cached on first read by the Canvas property below.
    /// </summary>
    private Transform _canvas;

    /// <summary>
    /// Set by OnSendBonusGoal when a "useeverypowerup" goal is announced; only then does
    /// OnPowerUpUsedEvent track usedPowerUps. Start resets it to false, so a notice handled before
    /// Start does not survive.
    /// </summary>
    private bool powerUpSequence;
    /// <summary>
    /// Stays null unless OnNeedTutor42 adds the component; every call on it is also gated on level
    /// 5.
    /// </summary>
    private BombUsageTutorial bombUsageTutorial;
    /// <summary>
    /// Distinct types used while powerUpSequence is on; it is only ever added to, never cleared
    /// here.
    /// </summary>
    private List<GameData.PowerUpType> usedPowerUps = new List<GameData.PowerUpType>();

    /// <summary>
    /// Coordinate space for the insta-charge flight target. It is fetched lazily from the UI
    /// creator's current canvas. Unity's overloaded null check also triggers a re-fetch after the
    /// cached canvas is destroyed.
    /// </summary>
    private Transform Canvas
    {
        get
        {
            if (_canvas == null)
            {
                _canvas = Singleton<GameManager>.Instance.GameFlow.GetUICreator().CurrentCanvas.transform;
            }
            return _canvas;
        }
    }

    /// <summary>
    /// Each subscription here has a matching removal in OnDestroy. The events are reached through
    /// the EventManager type, so a handler left subscribed would keep calling into a destroyed
    /// dock; keep the two lists paired when adding events.
    /// </summary>
    private void Awake()
    {
        _worker = new ZActionWorker();
        _resourceEffect = (Resources.Load("Prefabs/Effects/ResourcesEffect4", typeof(GameObject)) as GameObject);
        EventManager.OnShowAddResourceEffect += OnShowAddResourceEffect;
        EventManager.OnPowerUpChangedEvent += OnPowerUpChangedEvent;

        EventManager.OnPowerUpDropedOnFieldEvent += OnPowerUpDropedOnFieldEvent;
        EventManager.OnPowerUpUsedEvent += OnPowerUpUsedEvent;

        EventManager.OnInstaChargeCollectedEvent += OnInstaChargeCollectedEvent;
        EventManager.OnSendBonusGoal += OnSendBonusGoal;

        EventManager.OnNeedTutor42Event += OnNeedTutor42;
        EventManager.OnFreePowerUpClickedEvent += OnFreePowerUpClickedEvent;
    }

    private void OnDestroy()
    {
        EventManager.OnShowAddResourceEffect -= OnShowAddResourceEffect;
        EventManager.OnPowerUpChangedEvent -= OnPowerUpChangedEvent;

        EventManager.OnPowerUpDropedOnFieldEvent -= OnPowerUpDropedOnFieldEvent;
        EventManager.OnPowerUpUsedEvent -= OnPowerUpUsedEvent;

        EventManager.OnInstaChargeCollectedEvent -= OnInstaChargeCollectedEvent;
        EventManager.OnSendBonusGoal -= OnSendBonusGoal;

        EventManager.OnNeedTutor42Event -= OnNeedTutor42;
        EventManager.OnFreePowerUpClickedEvent -= OnFreePowerUpClickedEvent;
    }

    /// <summary>
    /// Builds the lookup tables for all seven types before calling OnPowerUpChangedEvent. The state
    /// setters it reaches read _popupTriggerEmpty and _popupTriggerBtn, so this order must hold.
    /// </summary>
    void Start()
    {
        _selectedPowerup = GameData.PowerUpType.None;
        _buttonsByType = new Dictionary<GameData.PowerUpType, Button>();
        _chargedImageByType = new Dictionary<GameData.PowerUpType, Image>();
        _popupTriggerEmpty = new Dictionary<GameData.PowerUpType, PopupTrigger>();
        _popupTriggerBtn = new Dictionary<GameObject, PopupTrigger>();

        _popupTriggerEmpty[GameData.PowerUpType.Bomb] = _PowerUpBombEmpty.GetComponent<PopupTrigger>();
        _buttonsByType[GameData.PowerUpType.Bomb] = _PowerUpBomb.GetComponent<Button>();
        _popupTriggerBtn[_PowerUpBomb] = _PowerUpBomb.GetComponent<PopupTrigger>();
        _chargedImageByType[GameData.PowerUpType.Bomb] = _PowerUpBombCharged.GetComponent<Image>();

        _popupTriggerEmpty[GameData.PowerUpType.Boots] = _PowerUpJumpEmpty.GetComponent<PopupTrigger>();
        _buttonsByType[GameData.PowerUpType.Boots] = _PowerUpJump.GetComponent<Button>();
        _popupTriggerBtn[_PowerUpJump] = _PowerUpJump.GetComponent<PopupTrigger>();
        _chargedImageByType[GameData.PowerUpType.Boots] = _PowerUpJumpCharged.GetComponent<Image>();

        _popupTriggerEmpty[GameData.PowerUpType.Lightning] = _PowerUpLightningEmpty.GetComponent<PopupTrigger>();
        _buttonsByType[GameData.PowerUpType.Lightning] = _PowerUpLightning.GetComponent<Button>();
        _popupTriggerBtn[_PowerUpLightning] = _PowerUpLightning.GetComponent<PopupTrigger>();
        _chargedImageByType[GameData.PowerUpType.Lightning] = _PowerUpLightningCharged.GetComponent<Image>();

        _popupTriggerEmpty[GameData.PowerUpType.Wind] = _PowerUpWindEmpty.GetComponent<PopupTrigger>();
        _popupTriggerBtn[_PowerUpWind] = _PowerUpWind.GetComponent<PopupTrigger>();
        _buttonsByType[GameData.PowerUpType.Wind] = _PowerUpWind.GetComponent<Button>();
        _chargedImageByType[GameData.PowerUpType.Wind] = _PowerUpWindCharged.GetComponent<Image>();

        _popupTriggerEmpty[GameData.PowerUpType.Zoom] = _PowerUpZoomEmpty.GetComponent<PopupTrigger>();
        _buttonsByType[GameData.PowerUpType.Zoom] = _PowerUpZoom.GetComponent<Button>();
        _popupTriggerBtn[_PowerUpZoom] = _PowerUpZoom.GetComponent<PopupTrigger>();
        _chargedImageByType[GameData.PowerUpType.Zoom] = _PowerUpZoomCharged.GetComponent<Image>();

        _popupTriggerEmpty[GameData.PowerUpType.Tornado] = _PowerUpTornadoEmpty.GetComponent<PopupTrigger>();
        _buttonsByType[GameData.PowerUpType.Tornado] = _PowerUpTornado.GetComponent<Button>();
        _popupTriggerBtn[_PowerUpTornado] = _PowerUpTornado.GetComponent<PopupTrigger>();
        _chargedImageByType[GameData.PowerUpType.Tornado] = _PowerUpTornadoCharged.GetComponent<Image>();

        _popupTriggerEmpty[GameData.PowerUpType.Morningstar] = _PowerUpMorningstarEmpty.GetComponent<PopupTrigger>();
        _popupTriggerBtn[_PowerUpMorningstar] = _PowerUpMorningstar.GetComponent<PopupTrigger>();
        _buttonsByType[GameData.PowerUpType.Morningstar] = _PowerUpMorningstar.GetComponent<Button>();
        _chargedImageByType[GameData.PowerUpType.Morningstar] = _PowerUpMorningCharged.GetComponent<Image>();

        // Created here rather than at declaration, so SendClickedPowerupEvent and UnSelectPowerup
        // must not run before Start.
        activePowerUps = new List<GameData.PowerUpType>();

        // Passing no EventData means the unlock flag is false: slots in state 0 are drawn locked
        // and no unlock animation plays on first paint.
        OnPowerUpChangedEvent();

        powerUpSequence = false;
    }

    /// <summary>
    /// Switches on the popup triggers of the seven button objects; the Empty-slot triggers are not
    /// touched.
    /// </summary>
    public void ActivateTriggers()
    {
        _popupTriggerBtn[_PowerUpJump].SetActive(true);
        _popupTriggerBtn[_PowerUpBomb].SetActive(true);
        _popupTriggerBtn[_PowerUpLightning].SetActive(true);
        _popupTriggerBtn[_PowerUpTornado].SetActive(true);
        _popupTriggerBtn[_PowerUpMorningstar].SetActive(true);
        _popupTriggerBtn[_PowerUpWind].SetActive(true);
        _popupTriggerBtn[_PowerUpZoom].SetActive(true);
    }

    /// <summary>
    /// Counterpart of ActivateTriggers, turning off the same seven button triggers.
    /// </summary>
    public void DeactivateTriggers()
    {
        _popupTriggerBtn[_PowerUpJump].SetActive(false);
        _popupTriggerBtn[_PowerUpBomb].SetActive(false);
        _popupTriggerBtn[_PowerUpLightning].SetActive(false);
        _popupTriggerBtn[_PowerUpTornado].SetActive(false);
        _popupTriggerBtn[_PowerUpMorningstar].SetActive(false);
        _popupTriggerBtn[_PowerUpZoom].SetActive(false);
        _popupTriggerBtn[_PowerUpWind].SetActive(false);
    }

    /// <summary>
    /// Force-hides any popup the button triggers currently hold, skipping a trigger whose
    /// GetPopupScript gives null; Empty-slot popups are left alone.
    /// </summary>
    public void HidePowerupPopups()
    {

        if (_popupTriggerBtn[_PowerUpJump].GetPopupScript() != null)
            _popupTriggerBtn[_PowerUpJump].GetPopupScript().HidePopupForce();
        if (_popupTriggerBtn[_PowerUpBomb].GetPopupScript() != null)
            _popupTriggerBtn[_PowerUpBomb].GetPopupScript().HidePopupForce();
        if (_popupTriggerBtn[_PowerUpLightning].GetPopupScript() != null)
            _popupTriggerBtn[_PowerUpLightning].GetPopupScript().HidePopupForce();
        if (_popupTriggerBtn[_PowerUpTornado].GetPopupScript() != null)
            _popupTriggerBtn[_PowerUpTornado].GetPopupScript().HidePopupForce();
        if (_popupTriggerBtn[_PowerUpMorningstar].GetPopupScript() != null)
            _popupTriggerBtn[_PowerUpMorningstar].GetPopupScript().HidePopupForce();
        if (_popupTriggerBtn[_PowerUpWind].GetPopupScript() != null)
            _popupTriggerBtn[_PowerUpWind].GetPopupScript().HidePopupForce();
        if (_popupTriggerBtn[_PowerUpZoom].GetPopupScript() != null)
            _popupTriggerBtn[_PowerUpZoom].GetPopupScript().HidePopupForce();
    }

    /// <summary>
    /// Advances the worker by the frame time, moving any chip flights in progress.
    /// </summary>
    void Update()
    {
        _worker.UpdateActions(Time.deltaTime);
    }

    /// <summary>
    /// Charged state: the button is shown and the empty slot, its popup, the lock and the buy
    /// button are hidden. The type is needed only to find the empty slot's popup.
    /// </summary>
    private void SetActivePowerUpButton(GameData.PowerUpType type, GameObject charged, GameObject empty, GameObject btn, GameObject locker, Button buttonBuy)
    {
        empty.SetActive(false);
        if (_popupTriggerEmpty[type].Popup != null)
            _popupTriggerEmpty[type].Popup.SetActive(false);

        btn.SetActive(true);
        locker.SetActive(false);
        buttonBuy.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlocked but uncharged state: the empty slot and buy button show, while the button is hidden
    /// together with any popup it had open.
    /// </summary>
    private void SetNonActivePowerUpButton(GameObject charged, GameObject empty, GameObject btn, GameObject locker, Button buttonBuy)
    {
        empty.SetActive(true);
        btn.SetActive(false);
        buttonBuy.gameObject.SetActive(true);

        if (_popupTriggerBtn[btn].Popup != null)
            _popupTriggerBtn[btn].Popup.SetActive(false);

        locker.SetActive(false);

    }

    /// <summary>
    /// Locked state: the empty slot and lock show, and neither the button nor the buy button does.
    /// </summary>
    private void SetLockedPowerUpButton(GameObject charged, GameObject empty, GameObject btn, GameObject locker, Button buttonBuy)
    {
        empty.SetActive(true);
        btn.SetActive(false);
        locker.SetActive(true);
        buttonBuy.gameObject.SetActive(false);
    }

    /// <summary>
    /// Picks one of four outcomes from PowerUpsState. Above 0 means unlocked: a counter of exactly
    /// 1 draws it charged, anything else draws it empty with a buy button. -1, or 0 without
    /// couldUnlock, draws it locked. 0 with couldUnlock plays the unlock sequence. A state below -1
    /// matches no branch and leaves the slot as it was. For example, state 1 with counter 0 goes to
    /// SetNonActivePowerUpButton.
    /// </summary>
    private void CheckPowerUpBtnState(GameData.PowerUpType type, GameObject charged, GameObject empty, GameObject btn, Button buttonBuy, GameObject locker, bool couldUnlock = false)
    {
        int PowerUpState = Singleton<GameManager>.Instance.Player.PowerUpsState[type];

        if (PowerUpState > 0)
        {
            int isPowerUpCharged = -1;
            // The counter is read through its text. TryParse sets the result to 0 when that text
            // is not an integer, so such a value counts as uncharged. Only exactly 1 counts as
            // charged, so a counter of 2 would draw the slot empty.
            int.TryParse(Singleton<GameManager>.Instance.Player.PowerUpCounter[type].ToString(), out isPowerUpCharged);
            if (isPowerUpCharged == 1)
            {
                // charged!
                SetActivePowerUpButton(type, charged, empty, btn, locker, buttonBuy);
            }
            else
            {
                // switch to empty
                SetNonActivePowerUpButton(charged, empty, btn, locker, buttonBuy);
            }
        }
        else if (PowerUpState == -1 || (PowerUpState == 0 && !couldUnlock))
        {
            // set to empty and locked
            SetLockedPowerUpButton(charged, empty, btn, locker, buttonBuy);
        }
        else if (PowerUpState == 0 && couldUnlock)
        {
            // unlock
            GameObject unlockEffect = Instantiate(_unlockEffectPrefab, btn.transform.position, Quaternion.identity);
            // Parented to the dock so the effect sits in the UI hierarchy; it is destroyed after 3
            // seconds whatever the fade is doing.
            unlockEffect.transform.SetParent(transform);
            // The unlock is committed only when the 0.1 second lock fade completes. Until then the
            // state is still 0, and another pass with the unlock flag would start the sequence
            // again for this slot.
            LeanTween.alpha(locker, 0f, 0.1f).setOnComplete(() =>
            {
                Singleton<GameManager>.Instance.Player.PowerUpsState[type] = 1;
                Singleton<GameManager>.Instance.Player.PowerUpMeter[type] = 1f;
                Singleton<GameManager>.Instance.EventManager.CallOnRepaintPowerUpsMeter();
                // Called with no EventData, so this repaint draws the new state 1 without the
                // unlock flag. The slot is then drawn charged or empty from its counter, which
                // this callback leaves unchanged.
                OnPowerUpChangedEvent();
            });
            Destroy(unlockEffect, 3f);

            MusicManager.playSound("new_power-up_unlock");

            GameObject unlockEffect2 = Instantiate(_unlockEffectPrefab2, btn.transform.position, Quaternion.identity);
            unlockEffect2.transform.SetParent(transform);
            Destroy(unlockEffect2, 5f);

            // tutorial
            if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_9))
            {
                // Tutorial 9 is requested only while it is not yet marked shown, pointing at this
                // slot's Charged object.
                EventData tutorNeededEvent = new EventData(EventNames.OnTutorialNeededEvent);
                tutorNeededEvent.Data["id"] = TutorialConsts.TUTORIAL_9;
                tutorNeededEvent.Data["obj"] = charged;
                Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(tutorNeededEvent);
            }
        }
    }

    /// <summary>
    /// Single redraw pass over all seven slots. The unlock flag depends only on the presence of the
    /// "ShowUnlockAnim" key, not on its value. It applies to every slot at once, so every slot
    /// still in state 0 is unlocked in the same pass.
    /// </summary>
    private void OnPowerUpChangedEvent(EventData e = null)
    {

        bool unlock = (e != null && e.Data.ContainsKey("ShowUnlockAnim") ? true : false);

        CheckPowerUpBtnState(GameData.PowerUpType.Bomb, _PowerUpBombCharged, _PowerUpBombEmpty, _PowerUpBomb, _PowerUpBombBuyButton, _PowerUpBombLock, unlock);


        CheckPowerUpBtnState(GameData.PowerUpType.Boots, _PowerUpJumpCharged, _PowerUpJumpEmpty, _PowerUpJump, _PowerUpJumpBuyButton, _PowerUpJumpLock, unlock);


        CheckPowerUpBtnState(GameData.PowerUpType.Lightning, _PowerUpLightningCharged, _PowerUpLightningEmpty, _PowerUpLightning, _PowerUpLightningBuyButton, _PowerUpLightningLock, unlock);


        CheckPowerUpBtnState(GameData.PowerUpType.Wind, _PowerUpWindCharged, _PowerUpWindEmpty, _PowerUpWind, _PowerUpWindBuyButton, _PowerUpWindLock, unlock);

        CheckPowerUpBtnState(GameData.PowerUpType.Zoom, _PowerUpZoomCharged, _PowerUpZoomEmpty, _PowerUpZoom, _PowerUpZoomBuyButton, _PowerUpZoomLock, unlock);

        CheckPowerUpBtnState(GameData.PowerUpType.Tornado, _PowerUpTornadoCharged, _PowerUpTornadoEmpty, _PowerUpTornado, _PowerUpTornadoBuyButton, _PowerUpTornadoLock, unlock);

        CheckPowerUpBtnState(GameData.PowerUpType.Morningstar, _PowerUpMorningCharged, _PowerUpMorningstarEmpty, _PowerUpMorningstar, _PowerUpMorningstarBuyButton, _PowerUpMorningLock, unlock);
    }

    /// <summary>
    /// Each buy handler opens the purchase form for its own type with an empty fromScreen.
    /// </summary>
    public void PowerUpBombBuyOnClick()
    {
        OpenPowerupBuyWindow(GameData.PowerUpType.Bomb);
    }

    public void PowerUpJumpBuyOnClick()
    {
        OpenPowerupBuyWindow(GameData.PowerUpType.Boots);
    }

    public void PowerUpLightningBuyOnClick()
    {
        OpenPowerupBuyWindow(GameData.PowerUpType.Lightning);
    }

    public void PowerUpWindBuyOnClick()
    {
        OpenPowerupBuyWindow(GameData.PowerUpType.Wind);
    }

    public void PowerUpZoomBuyOnClick()
    {
        OpenPowerupBuyWindow(GameData.PowerUpType.Zoom);
    }

    public void PowerUpTornadoBuyOnClick()
    {
        OpenPowerupBuyWindow(GameData.PowerUpType.Tornado);
    }

    public void PowerUpMorningstarBuyOnClick()
    {
        OpenPowerupBuyWindow(GameData.PowerUpType.Morningstar);
    }

    /// <summary>
    /// Each tap handler starts the click coroutine for its type. The Jump button maps to
    /// GameData.PowerUpType.Boots.
    /// </summary>
    public void PowerUpJumpOnClick()
    {
        StartCoroutine(OnAvailablePowerupButtonClicked(GameData.PowerUpType.Boots));
    }

    public void PowerUpBombOnClick()
    {
        // The Bomb tap first reports activation to the level 5 bomb tutorial, then starts the
        // usual coroutine.
        CheckBombPowerupTutorial();
        StartCoroutine(OnAvailablePowerupButtonClicked(GameData.PowerUpType.Bomb));
    }

    public void PowerUpTornadoOnClick()
    {
        StartCoroutine(OnAvailablePowerupButtonClicked(GameData.PowerUpType.Tornado));
    }

    public void PowerUpLightningOnClick()
    {
        StartCoroutine(OnAvailablePowerupButtonClicked(GameData.PowerUpType.Lightning));
    }

    public void PowerUpMorningstarOnClick()
    {
        StartCoroutine(OnAvailablePowerupButtonClicked(GameData.PowerUpType.Morningstar));
    }

    public void PowerUpZoomOnClick()
    {
        StartCoroutine(OnAvailablePowerupButtonClicked(GameData.PowerUpType.Zoom));
    }

    public void PowerUpWindOnClick()
    {
        StartCoroutine(OnAvailablePowerupButtonClicked(GameData.PowerUpType.Wind));
    }

    /// <summary>
    /// Only Bomb, Lightning, Morningstar and Tornado have drag entry points. Like the Bomb tap, the
    /// Bomb drag also notifies the tutorial first.
    /// </summary>
    public void PowerUpBombOnDragged()
    {
        CheckBombPowerupTutorial();
        OnAvailablePowerupButtonDragged(GameData.PowerUpType.Bomb);
    }

    public void PowerUpLightningOnDragged()
    {
        OnAvailablePowerupButtonDragged(GameData.PowerUpType.Lightning);
    }

    public void PowerUpMorningstarOnDragged()
    {
        OnAvailablePowerupButtonDragged(GameData.PowerUpType.Morningstar);
    }

    public void PowerUpTornadoOnDragged()
    {
        OnAvailablePowerupButtonDragged(GameData.PowerUpType.Tornado);
    }

    // gets called whenever the bomb powerup is touched
    private void CheckBombPowerupTutorial()
    {
        // Does nothing outside level 5 or when OnNeedTutor42 never created the tutorial component.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 5 && bombUsageTutorial != null)
        {
            bombUsageTutorial.SetBombActivated();
        }
    }

    /// <summary>
    /// Drag path. It is ignored entirely while a Morningstar run is active. The button is disabled
    /// unless the type runs without a click, but Morningstar is always disabled. The clicked event
    /// carries the type as an int. The button comes back through the drop or used handlers or
    /// SetButtonInteractable.
    /// </summary>
    private void SendClickedPowerupEvent(GameData.PowerUpType type)
    {
        if (!activePowerUps.Contains(GameData.PowerUpType.Morningstar))
        {
            // should not disable the btn in case of "run after swap" powerups
            if (!Singleton<GameManager>.Instance.GameData.XMLPowerUpData[type].RunWithoutClick || type == GameData.PowerUpType.Morningstar)
            {
                Button btnScript = _buttonsByType[type];
                btnScript.image.raycastTarget = false;
                btnScript.interactable = false;
            }

            // raise click event
            EventData powerUpClicked = new EventData(EventNames.OnPowerUpClickedEvent);
            powerUpClicked.Data["type"] = (int)type;
            Singleton<GameManager>.Instance.EventManager.CallOnPowerUpClickedEvent(powerUpClicked);
        }

    }

    /// <summary>
    /// The level 5 tutorial is reset on every call. While Morningstar is active the selection is
    /// kept, which keeps the chaining branch of the click coroutine reachable.
    /// </summary>
    private void UnSelectPowerup()
    {
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 5 && bombUsageTutorial != null)
        {
            bombUsageTutorial.SetBombUnused();
        }
        if (activePowerUps.Contains(GameData.PowerUpType.Morningstar))
        {
            return;
        }
        _selectedPowerup = GameData.PowerUpType.None;
    }

    /// <summary>
    /// either clicked or just tapped
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private IEnumerator OnAvailablePowerupButtonClicked(GameData.PowerUpType type)
    {
        // Three outcomes. With nothing selected, a run-without-click type fires at once and is
        // consumed. With nothing selected, a targeted type is selected and announced. With
        // Morningstar selected, a run-without-click type chains after it. Any other tap, such as a
        // second targeted type while one is selected, does nothing.
        if (_selectedPowerup == GameData.PowerUpType.None)
        {
            if (Singleton<GameManager>.Instance.GameData.XMLPowerUpData[type].RunWithoutClick)
            {
                EventData powerUpClicked = new EventData(EventNames.OnPowerUpClickedEvent);
                powerUpClicked.Data["type"] = (int)type;
                Singleton<GameManager>.Instance.EventManager.CallOnPowerUpClickedEvent(powerUpClicked);

                activePowerUps.Add(type);
                // For Morningstar, the Add above makes this call return early, so the selection is
                // left as it was; the next lines then set it to Morningstar explicitly so a later
                // tap can chain.
                UnSelectPowerup();

                if (type == GameData.PowerUpType.Morningstar)
                {
                    _selectedPowerup = type;
                }

                // Consumes the charge: the counter and meter are zeroed and the changed event is
                // raised.
                StartCoroutine(MakeTheCompletePowerUp(type));
            }
            else
            {
                // The button is disabled and the selection is set before the 0.1 second wait, so a
                // second tap during the wait cannot select again.
                Button btnScript = _buttonsByType[type];
                btnScript.image.raycastTarget = false;
                btnScript.interactable = false;

                _selectedPowerup = type;

                yield return new WaitForSeconds(0.1f);

                // The selected event, unlike the clicked event, is raised only after the wait, and
                // it also carries the type as an int.
                EventData powerUpClicked = new EventData(EventNames.OnPowerUpSelectedEvent);
                powerUpClicked.Data["type"] = (int)type;
                Singleton<GameManager>.Instance.EventManager.CallOnPowerUpSelectedEvent(powerUpClicked);
            }
        }
        else if (_selectedPowerup == GameData.PowerUpType.Morningstar && Singleton<GameManager>.Instance.GameData.XMLPowerUpData[type].RunWithoutClick)
        {
            // if need to apply another powerup after swap
            EventData powerUpClicked = new EventData(EventNames.OnPowerUpClickedEvent);
            powerUpClicked.Data["type"] = (int)type;
            Singleton<GameManager>.Instance.EventManager.CallOnPowerUpClickedEvent(powerUpClicked);

            activePowerUps.Add(type);

            StartCoroutine(MakeTheCompletePowerUp(type));
        }
        yield return null;
    }

    /// <summary>
    /// A drag skips the selection step and raises the clicked event directly through
    /// SendClickedPowerupEvent.
    /// </summary>
    private void OnAvailablePowerupButtonDragged(GameData.PowerUpType type)
    {
        SendClickedPowerupEvent(type);
    }

    /// <summary>
    /// Here the "powerup" entry holds the enum value itself, while the click events store the type
    /// as an int. Every caller in this class leaves fromScreen empty.
    /// </summary>
    private void OpenPowerupBuyWindow(GameData.PowerUpType atype, string fromScreen = "")
    {
        EventData openForm = new EventData(EventNames.OnOpenFormNeededEvent);
        openForm.Data["form"] = UIConsts.FORM_ID.POWERUP_BUY;
        openForm.Data["powerup"] = atype;
        openForm.Data["fromScreen"] = fromScreen;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(openForm);
    }

    /// <summary>
    /// True while the left mouse button is held or any touch is down.
    /// </summary>
    private bool IsTouch()
    {
        return (Input.GetMouseButton(0) || Input.touchCount > 0);
    }

    /// <summary>
    /// Polls once per frame until input is released, then waits another 0.1 seconds. The button
    /// therefore stays disabled for the whole press that ended the drop.
    /// </summary>
    private IEnumerator EnableButtonOnMouseUp(Button btn)
    {
        while (IsTouch())
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        btn.image.raycastTarget = true;
        btn.interactable = true;
    }

    /// <summary>
    /// Expects "type" as a boxed enum or int and "waitformouseup" as a bool; a missing key or
    /// another boxed type throws. The type must also be one of the seven in _buttonsByType.
    /// </summary>
    private void OnPowerUpDropedOnFieldEvent(EventData e)
    {
        GameData.PowerUpType powerUp = (GameData.PowerUpType)e.Data["type"];

        Button btnScript = _buttonsByType[powerUp];
        if ((bool)e.Data["waitformouseup"])
        {
            StartCoroutine(EnableButtonOnMouseUp(btnScript));
        }
        else
        {
            btnScript.image.raycastTarget = true;
            btnScript.interactable = true;
        }

        // we don't want player clicking to drop the powerUp several times in a row, that's why we do the unselect process in such a slow way on nondragable powerups
        Invoke("UnSelectPowerup", 0.2f);
    }

    /// <summary>
    /// Re-enables the button and drops the type from activePowerUps before UnSelectPowerup runs.
    /// That order lets the selection clear once Morningstar itself is reported used.
    /// </summary>
    private void OnPowerUpUsedEvent(EventData e)
    {
        GameData.PowerUpType powerUp = (GameData.PowerUpType)e.Data["type"];
        Button btnScript = _buttonsByType[powerUp];

        btnScript.image.raycastTarget = true;
        btnScript.interactable = true;

        activePowerUps.Remove(powerUp);

        if (powerUp == GameData.PowerUpType.Bomb)
        {
            // Using the Bomb marks tutorial 43_1 on level 2 and tutorial 42_1 on any other level.
            if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 2)
                Singleton<GameManager>.Instance.Player.SetTutorialShowed(TutorialConsts.TUTORIAL_43_1);
            else
                Singleton<GameManager>.Instance.Player.SetTutorialShowed(TutorialConsts.TUTORIAL_42_1);
        }
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 5 && bombUsageTutorial != null)
        {
            bombUsageTutorial.SetBombUsed();
        }

        UnSelectPowerup();

        // Keep charge from powerup booster
        if (Singleton<GameManager>.Instance.Player.PowerSlots && HelperFunctions.GetEventWithChance(Consts.TEN))
        {
            LeanTween.delayedCall(2f, () =>
            {
                Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(new EventData(EventNames.OnPowerUpChangedEvent));
                Singleton<GameManager>.Instance.Player.PowerUpMeter[powerUp] = 1f;
                Singleton<GameManager>.Instance.EventManager.CallOnRepaintPowerUpsMeter();
            });

        }

        // force to show last tutorial
        if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_10) &&
            Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_9))
        {
            EventData tutorialNeededEvent = new EventData(EventNames.OnTutorialCloseNeededEvent);
            tutorialNeededEvent.Data["id"] = TutorialConsts.TUTORIAL_9;
            Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(tutorialNeededEvent);

            LeanTween.delayedCall(1.5f, () =>
            {
                EventData tutorNeededEvent = new EventData(EventNames.OnTutorialNeededEvent);
                tutorNeededEvent.Data["id"] = TutorialConsts.TUTORIAL_10;
                tutorNeededEvent.Data["obj"] = btnScript.gameObject;
                Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(tutorNeededEvent);
            });
        }

        // Counts as available every PowerUpsState entry of at least 0, so state 0 counts but -1
        // does not. For example, with Bomb at 1, Boots at 1, Wind at 0 and the rest at -1,
        // available is 3, and the goal event fires once Bomb, Boots and Wind have each been used.
        // After that, each newly used distinct type raises it again.
        if (powerUpSequence && !usedPowerUps.Contains(powerUp))
        {
            usedPowerUps.Add(powerUp);
            int available = 0;
            foreach (KeyValuePair<GameData.PowerUpType, int> val in Singleton<GameManager>.Instance.Player.PowerUpsState)
            {
                if (val.Value >= 0)
                    available++;
            }

            if (usedPowerUps.Count >= available)
            {
                EventData notifEvent = new EventData(EventNames.OnBonusGoalAchieved);
                notifEvent.Data["type"] = "useeverypowerup";
                Singleton<GameManager>.Instance.EventManager.CallOnBonusGoalAchieved(notifEvent);
            }
        }

        //Daily Quest
        DailyQuestManager.OnDailyQuestEvent(DailyQuestType.Use_X_PowerUps, 1);
    }

    /// <summary>
    /// The changed event is raised after the counter is zeroed but before the meter is zeroed. The
    /// final wait only delays the end of this coroutine.
    /// </summary>
    private IEnumerator MakeTheCompletePowerUp(GameData.PowerUpType powerType)
    {
        Singleton<GameManager>.Instance.Player.PowerUpCounter[powerType] = 0;
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(new EventData(EventNames.OnPowerUpChangedEvent));

        Singleton<GameManager>.Instance.Player.PowerUpMeter[powerType] = 0f;

        Singleton<GameManager>.Instance.EventManager.CallOnRepaintPowerUpsMeter();

        yield return new WaitForSeconds(2);
    }

    private void OnInstaChargeCollectedEvent(EventData e)
    {
        // The "x" and "y" entries must be boxed floats or the casts throw; they are read as the
        // icon's anchored position.
        Vector3 start = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        string itemName = (string)e.Data["itemName"];

        GameObject currentTreasureImage = addInstaImage(start, itemName);
        Image iconImage = currentTreasureImage.GetComponent<Image>();

        GameData.PowerUpType power = MatchHelperTools.GetPowerUpForInsta(GameData.GetInventoryItemFromString(itemName));
        // The item is mapped to its power-up, and that slot's button position is converted into
        // canvas local space as the flight end. The mapped type must be one of the seven keys or
        // the lookup throws.
        Vector3 end = Canvas.InverseTransformPoint(_buttonsByType[power].transform.position);
        RectTransform currentTreasureImageRT = currentTreasureImage.GetComponent<RectTransform>();
        LeanTween.value(currentTreasureImage, start, end, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setEase(LeanTweenType.easeInOutCubic).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME).setOnUpdate((Vector3 val) =>
        {
            currentTreasureImageRT.anchoredPosition3D = val;

        });

        // fade
        Color color = iconImage.color;
        // The fade and the shrink-to-zero both start after EFFECTS_FLY_OBSTACLE_TWEEN_TIME and
        // last 0.5 seconds; the scale completion destroys the icon.
        LeanTween.value(currentTreasureImage, 1f, 0f, 0.5f).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setOnUpdate((float val) =>
        {
            color = iconImage.color;
            color.a = val;
            iconImage.color = color;
        });
        // scale
        LeanTween.scale(currentTreasureImage, Vector3.zero, 0.5f).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setOnComplete(() =>
        {
            // unparent it to prevent jerking when toys are being respawned
            currentTreasureImage.transform.SetParent(null);
            Destroy(currentTreasureImage);
        });
    }

    /// <summary>
    /// Builds a runtime UI image for the item sprite. The CanvasGroup stops the icon from catching
    /// raycasts, and the centered anchors and pivot make anchoredPosition3D measure from the centre
    /// of the dock's parent. SetNativeSize replaces the zero sizeDelta with the sprite's own size.
    /// </summary>
    private GameObject addInstaImage(Vector3 pos, string itemName)
    {
        GameObject _icon = new GameObject { name = "_iconInstaCharge" };
        CanvasGroup canvasGroup = _icon.AddComponent<CanvasGroup>();
        canvasGroup.blocksRaycasts = false;
        _icon.transform.parent = gameObject.transform.parent;
        RectTransform _iconRT = _icon.AddComponent<RectTransform>();
        Image img = _icon.AddComponent<Image>();

        Sprite itemSpr = Singleton<GameManager>.Instance.PrefabsCache.GetItemSprite(itemName);
        img.sprite = itemSpr;
        _iconRT.anchoredPosition3D = Vector3.zero;
        _iconRT.pivot = new Vector2(0.5f, 0.5f);
        _iconRT.anchorMin = new Vector2(0.5f, 0.5f);
        _iconRT.anchorMax = new Vector2(0.5f, 0.5f);
        _iconRT.sizeDelta = Vector2.zero;
        _iconRT.anchoredPosition3D = pos;
        img.SetNativeSize();
        img.transform.localScale = Vector3.one;
        return _icon;
    }

    private void OnShowAddResourceEffect(EventData e)
    {
        // Only events whose type is 4 are handled; every other type returns at once.
        if ((int)e.Data["type"] != 4)
            return;

        Vector3 start = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        // The chip flies to the dock's own position, expressed in its parent's local space, which
        // is also the space the spawned chip lives in.
        Vector3 end = transform.parent.transform.InverseTransformPoint(transform.position);

        GameObject g = Instantiate(_resourceEffect, Vector3.zero, Quaternion.identity);
        g.transform.SetParent(transform.parent.transform, false);
        g.transform.localPosition = start;
        // Random.Range with integers excludes the upper bound, so this picks one of chip_get_1,
        // chip_get_2 or chip_get_3.
        List<Vector3> spline = Singleton<GameManager>.Instance.GameData.XMLSplineData[string.Format("chip_get_{0}", UnityEngine.Random.Range(1, 4))];

        // The flight lasts 1 second on the worker, and the chip is destroyed at 1.5 seconds.
        MoveSplineAction spawnAction = new MoveSplineAction(g, spline, start, end, 1f);
        _worker.AddParalelAction(spawnAction);

        Destroy(g, 1.5f);
    }

    /// <summary>
    /// The blue-potion meter's button: the first unlocked power-up that is not charged gets the
    /// charge, through OnAddPowerUpFromMeterEvent. The board's FinishLevel notice asks for nothing.
    /// </summary>
    private void OnFreePowerUpClickedEvent(EventData e)
    {
        if (e.Data.ContainsKey("FinishLevel"))
            return;
        // The candidates are walked in the order GetUnfilledPowerups gives them. If none has state
        // above 0, no event is raised. This event stores the type as the enum, not as an int.
        foreach (GameData.PowerUpType type in MatchHelperTools.GetUnfilledPowerups())
        {
            if (Singleton<GameManager>.Instance.Player.PowerUpsState[type] > 0)
            {
                EventData addEvent = new EventData("OnAddPowerUpFromMeterEvent");
                addEvent.Data["type"] = type;
                Singleton<GameManager>.Instance.EventManager.CallOnAddPowerUpFromMeterEvent(addEvent);
                return;
            }
        }
    }

    private void OnSendBonusGoal(EventData e)
    {
        // Only the presence of the key matters; once on, nothing in this class turns tracking back
        // off.
        if (e.Data.ContainsKey("useeverypowerup"))
            powerUpSequence = true;
    }

    #region Need10

    private void OnNeedTutor42(EventData e = null)
    {
        // The tutorial component is added only while tutorial 42 is not marked shown; otherwise
        // bombUsageTutorial stays null and the level 5 hooks do nothing.
        if (!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_42))
        {
            bombUsageTutorial = gameObject.AddComponent<BombUsageTutorial>();
            bombUsageTutorial.Init();
        }
    }

    #endregion

    /// <summary>
    /// Returns the button's anchored position, which is relative to its parent's anchors rather
    /// than screen space.
    /// </summary>
    public Vector2 GetPowerupPosition(GameData.PowerUpType powerUp)
    {
        return _buttonsByType[powerUp].GetComponent<RectTransform>().anchoredPosition;
    }
    public Button getPowerupButton(GameData.PowerUpType powerUp)
    {
        return _buttonsByType[powerUp];
    }
    /// <summary>
    /// Restores both flags that the click and drag paths clear, raycast target and interactable.
    /// </summary>
    public void SetButtonInteractable(GameData.PowerUpType powerUp)
    {
        _buttonsByType[powerUp].image.raycastTarget = true;
        _buttonsByType[powerUp].interactable = true;
    }
}
