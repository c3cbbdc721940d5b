/*
 * Fills a power-up meter from collected power-up resources and saves the total in
 * Player.BluePotionsMeter. At MAX_FILLER_VALUE it hides the meter and slides in a free power-up
 * button. Each change tweens the drawn _currentCount toward _count, and every update runs
 * UpdateMask, which resizes the mask, moves the line and detects when the meter becomes full. A
 * later add-from-meter event grants the power-up, hides the button and drains the meter to 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PowerupMetter : MonoBehaviour
{
    private const float CHANGE_SPEED = 0.05f;  // multiplied by the difference between DESTINATION and Count value to get the time needed for change
    private const float MAX_TIME = 1.0f;  // maximum time needed for change
    private const float METER_HIDE_Y_POS = -100f;
    private const float BUTTON_HIDE_X_POS = 200f;

    public Image BottleIcon;
    public GameObject Grey;
    public GameObject Line;
    public GameObject Mask;
    public GameObject Meter;
    public GameObject Button;
    public Button ButtonComponent;

    public float GreyHeight;

    /// <summary>
    /// Points needed to fill the meter; UpdateMask divides by it to get the fill fraction.
    /// </summary>
    public static int MAX_FILLER_VALUE = 500;

    private GameObject _resourceEffect;

    private int _count;
    private int _currentCount;

    private ZActionWorker _worker;

    private GameObject _popupObject;

    private float _startPosX;

    private CanvasGroup _arrow;

    // 0 -> tutorial не сработал
    // 1 -> tutorial сработал
    // 2 -> tutorial FINISHED
    private int _tutor9state;

    private void Awake()
    {
        EventManager.OnOpenFormNeededEvent += OnOpenFormNeededEvent;

        EventManager.OnResourceCollectedEvent += OnResourceCollected;
        EventManager.OnAddPowerUpFromMeterEvent += OnAddPowerUpFromMeterEvent;

        EventManager.OnShowAddResourceEffect += OnShowAddResourceEffect;

        BottleIcon.sprite = MatchAnimFabrik.GetChipSprite(4);

        BottleIcon.SetNativeSize();

        _worker = new ZActionWorker();

        RectTransform rect = Button.GetComponent<RectTransform>();
        _startPosX = rect.localPosition.x;
        // The button starts 200 units left of its layout position and hidden; _startPosX keeps the
        // layout x it slides back to.
        rect.anchoredPosition3D = rect.anchoredPosition3D - new Vector3(BUTTON_HIDE_X_POS, 0, 0);
        Button.SetActive(false);

        _resourceEffect = Resources.Load("Prefabs/Effects/ResourcesEffect4", typeof(GameObject)) as GameObject;

    }

    private void Update()
    {
        _worker.UpdateActions(Time.deltaTime);
    }

    private void OnDestroy()
    {
        EventManager.OnShowAddResourceEffect -= OnShowAddResourceEffect;

        EventManager.OnOpenFormNeededEvent -= OnOpenFormNeededEvent;

        EventManager.OnResourceCollectedEvent -= OnResourceCollected;
        EventManager.OnAddPowerUpFromMeterEvent -= OnAddPowerUpFromMeterEvent;
    }

    private void OnOpenFormNeededEvent(EventData e)
    {
        if ((UIConsts.FORM_ID)e.Data["form"] == UIConsts.FORM_ID.FINISHLEVEL_WINDOW)
        {
            ButtonComponent.interactable = false;
        }
    }

    private void OnAddPowerUpFromMeterEvent(EventData e)
    {
        // Resetting from state 1 or 2 hides the tutorial and lets the button take clicks again.
        if (_tutor9state != 0)
        {
            _tutor9state = 0;
            Singleton<GameManager>.Instance.HideTutorial("");
        }

        MusicManager.playSound("rewarding chime 28");

        GameData.PowerUpType type = (GameData.PowerUpType)e.Data["type"];
        LeanTween.moveLocalX(Button, _startPosX - BUTTON_HIDE_X_POS, 0.5f).setOnComplete(delegate() {
            Button.SetActive(false);
        });
        LeanTween.moveLocalY(Meter, 0.0f, 0.5f);
        AddPowerup(type);

        Singleton<GameManager>.Instance.Player.BluePotionsMeter = 0;
        // Draining from 499 instead of 500 keeps t below 1, so UpdateMask's full branch does not
        // run again while the meter empties. The 499-point drop is capped at 1 s.
        _currentCount = MAX_FILLER_VALUE - 1;
        SetPoints(0);

        _popupObject.SetActive(true);
    }

    private void AddPowerup(GameData.PowerUpType type)
    {
        // Sets the counter to 1 rather than adding to it.
        Singleton<GameManager>.Instance.Player.PowerUpCounter[type] = 1;
        EventData message = new EventData("OnPowerUpChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(message);
    }

    private void OnShowAddResourceEffect(EventData e)
    {
        // Only power-up effects, whose event type is the ResourceType value plus one, fly here;
        // they land on the meter's own position.
        if ((int)e.Data["type"] != (int)ResourceType.Powerup + 1)
        {
            return;
        }

        Vector3 startPoint = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        Vector3 endPoint = transform.parent.transform.InverseTransformPoint(transform.position);
        
        GameObject resource = Instantiate(_resourceEffect, transform.parent.transform, false);
        resource.transform.localPosition = startPoint;

        List<Vector3> path = Singleton<GameManager>.Instance.GameData.XMLSplineData["chip_get_" + Random.Range(1,4).ToString()];
        MoveSplineAction move = new MoveSplineAction(resource, path, startPoint, endPoint, 1f);
        _worker.AddParalelAction(move);
        Destroy(resource, 1.5f);
    }

    private void OnResourceCollected(EventData e)
    {
        if (e.Data.ContainsKey("type") && ((int)e.Data["type"] == (int)ResourceType.Powerup))
        {
            int count = (int)e.Data["count"];
            // Points are stored only while the drawn count is below 500, so 490 plus 30 saves 520,
            // and no more is added after that.
            if (_currentCount < MAX_FILLER_VALUE)
            {
                Singleton<GameManager>.Instance.Player.BluePotionsMeter += count;
                SetPoints((int)Singleton<GameManager>.Instance.Player.BluePotionsMeter);
            }
        }
    }

    private void Start()
    {
        _popupObject = transform.Find("PopupObject").gameObject;

        // With no power-up unlocked, the meter stops listening for resources, disables itself so
        // Update stops, and hides its popup; the other subscriptions stay.
        if (!MatchHelperTools.IsAnyPowerupUnlocked())
        {
            EventManager.OnResourceCollectedEvent -= OnResourceCollected;

            enabled = false;
            _popupObject.SetActive(false);
            return;
        }

        // Restores the saved total by resetting the display to 0 and tweening up to it.
        SetPosesUpdated();

        GameObject prefab = Resources.Load("Prefabs/UI/match_3_main_menu/FreePowerupArrowNew") as GameObject;
        GameObject arrowObj = Instantiate(prefab, Vector3.zero, prefab.transform.rotation);
        arrowObj.transform.SetParent(this.gameObject.transform, false);
        arrowObj.name = "arrow_tutor_B";
        arrowObj.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);

        _arrow = arrowObj.GetComponent<CanvasGroup>();

        _arrow.alpha = 0f;
        arrowObj.SetActive(false);
        _tutor9state = 0;
    }

    private void SetPosesUpdated()
    {
        ResetScores();
        SetPoints((int)Singleton<GameManager>.Instance.Player.BluePotionsMeter);
    }

    private void ResetScores()
    {
        _count = 0;

        SetPointsForce(_count);
    }

    private void SetPointsForce(int points)
    {
        // The previous value lets UpdateMask tell a first arrival at full from staying full.
        int oldPoints = _currentCount;
        _currentCount = points;
        UpdateMask(points, oldPoints);
    }

    /// <summary>
    /// Changes given power up counter value to given points with corresponding animation effect.
    /// </summary>
    /// <param name="count">Amount to add.</param>
    private void SetPoints(int count)
    {
        _count = count;

        GameObject thisRef = gameObject;
        // Cancels every tween on this object, so a new target replaces an unfinished change
        // instead of competing with it.
        LeanTween.cancel(thisRef);

        // calculate change time
        float changeTime = CHANGE_SPEED * Mathf.Abs(_count - _currentCount);
        // A change of 10 points takes 0.05 * 10 = 0.5 s; any change of 20 points or more is capped
        // at 1 s.
        if (changeTime > MAX_TIME)
            changeTime = MAX_TIME;

        LeanTween.value(thisRef, _currentCount, _count, changeTime)
            .setOnUpdate(delegate (float val)
            {
                // Tween values are truncated to whole points.
                SetPointsForce((int)val);
        });
    }

    private void UpdateMask(int points, int oldPoints)
    {
        float max = PowerupMetter.MAX_FILLER_VALUE;

        if (points < 0) points = 0;
        float t = points / max;
        // If the meter was already full and still is, t is only clamped, so the full-meter actions
        // run only on the update that crosses MAX_FILLER_VALUE.
        if (t >= 1.0f && oldPoints >= max)
        {
            t = 1.0f;
        }
        else if (t >= 1.0f)
        {
            if (points > oldPoints)
            {
                MusicManager.playSound("rewarding chime 31");
            }

            transform.Find("PopupObject").GetComponent<PopupTrigger>().GetPopupScript().HidePopup();
            _popupObject.SetActive(false);
            // With tutorials off, tutorial 9 is marked shown without being displayed; otherwise it
            // is shown with the arrow, which sets _tutor9state to 1.
            if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("9"))
            {
                if (!Singleton<GameManager>.Instance.Settings.User.Tutorials)
                {
                    Singleton<GameManager>.Instance.Settings.User.SetTutorialShowed("9");
                }
                else
                {
                    Singleton<GameManager>.Instance.ShowTutorial("9", false);
                    ShowArrow();
                }
            }

            t = 1.0f;
            Button.SetActive(true);
            LeanTween.moveLocalX(Button, _startPosX, 0.5f);
            LeanTween.moveLocalY(Meter, METER_HIDE_Y_POS, 0.5f);
        }

        // With GreyHeight 200 and 250 points, t is 0.5, the mask is 100 high and the line sits at
        // 100 - 100 - 3 = -3.
        float height = GreyHeight * (1.0f - t);
        Mask.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

        Vector3 pos = Line.transform.localPosition;
        pos.y = t * GreyHeight - GreyHeight / 2f - 3f;
        Line.transform.localPosition = pos;
    }

    public void OnFreePowerUpButtonClicked()
    {
        // After the tutorial click, clicks are ignored until OnAddPowerUpFromMeterEvent resets the
        // state to 0.
        if (_tutor9state == 2)
        {
            return;
        }

        MusicManager.playSound("button_click");

        EventData message = new EventData("OnFreePowerUpClickedEvent");
        // A click while the tutorial arrow shows hides the arrow and tags the event with tutor9.
        if (_tutor9state == 1)
        {
            HideArrow();
            message.Data["tutor9"] = true;
        }

        Singleton<GameManager>.Instance.EventManager.CallOnFreePowerUpClickedEvent(message);
    }

    private void ShowArrow()
    {
        GameObject arrow = _arrow.gameObject;
        _arrow.transform.localPosition = new Vector3(150, -15, 0);
        arrow.SetActive(true);
        LeanTween.cancel(arrow);
        MatchHelperTools.FadeInCanvasGroup(_arrow, 0.25f);
        _tutor9state = 1;
    }

    private void HideArrow()
    {
        _tutor9state = 2;
        GameObject arrow = _arrow.gameObject;
        // The arrow is activated so the fade can run, and it is deactivated again when the fade
        // completes.
        arrow.SetActive(true);
        LeanTween.cancel(arrow);
        MatchHelperTools.FadeOutCanvasGroup(_arrow, 0.25f).setOnComplete(delegate () {
            _arrow.gameObject.SetActive(false);
        });
    }
}
