/*
 * Drives a two-bar jump meter. Collected resources and the Boots power-up fill the 1x bar, and
 * non-shield counts are divided by Consts.THREE first. Once Player.JumpMeterx2 is unlocked,
 * overflow and later gains fill the 2x bar. Each map move drains one full bar. _count is the
 * target value and _currentCount the value last drawn; every fill or drain is a LeanTween tween
 * whose updates go through SetPointsForce. x1Full and x2Full decide which bar receives points, and
 * filling the 1x bar creates a sunburst that the next map move destroys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JumpMeter : MonoBehaviour
{
    /// <summary>
    /// Start fills the 1x bar with this value, so the meter begins full with its sunburst already
    /// shown.
    /// </summary>
    private float startFillerValue = 1f;


    private GameObject _resourceEffect;
    private GameObject _resourceEffect2;
    /// <summary>
    /// Value most recently drawn by a tween, and the start value of the next tween.
    /// </summary>
    private float _currentCount;
    private ZActionWorker _worker;
    /// <summary>
    /// Target the next tween runs toward; it can exceed 1 while the 1x bar overflows.
    /// </summary>
    private float _count;

    private GameObject JumpMeterFill1x;
    private GameObject JumpMeterFill2x;

    private Image _image1;
    private Image _image2;

    private GameObject _x2;
    private GameObject _X2NotComplete;
    private GameObject sunburst;

    private bool x1Full;

    private bool x2Full;

    /// <summary>
    /// Copy of Player.JumpMeterx2; while false, the 2x bar stays hidden and never receives points.
    /// </summary>
    private bool unclockUpgrade;
    /// <summary>
    /// Multiplier for every SetPoints gain: upgrade level 0 gives 1 and level 2 gives 3.
    /// </summary>
    private float upgradeStatus;

    public bool sunBurstActive;

    /// <summary>
    /// Bar tweened most recently; JumpMeterMap reads its fill to mirror this meter.
    /// </summary>
    public Image currentMeterImage;

    public Image currentShieldIcon;
    public List<Sprite> shields;


    // Use this for initialization
    void Start()
    {
        _worker = new ZActionWorker();


        JumpMeterFill1x = HelperFunctions.GetChildGameObject(gameObject, "JumpMeterFill1X");
        _image1 = JumpMeterFill1x.GetComponent<Image>();
        x1Full = true;
        x2Full = false;

        _resourceEffect = Resources.Load("Prefabs/Effects/ResourcesEffect6", typeof(GameObject)) as GameObject;
        _resourceEffect2 = Resources.Load("Prefabs/Effects/ResourcesEffect7", typeof(GameObject)) as GameObject;

        _image1.fillAmount = startFillerValue;
        _currentCount = 1.0f;
        _count = startFillerValue;

        JumpMeterFill2x = HelperFunctions.GetChildGameObject(gameObject, "JumpMeterFill2X");
        _image2 = JumpMeterFill2x.GetComponent<Image>();

        _image2.fillAmount = 0f;

        _x2 = HelperFunctions.GetChildGameObject(gameObject, "JumpMeterFill2XComplete");
        _X2NotComplete = HelperFunctions.GetChildGameObject(gameObject, "JumpMeterFill2XNotComplete");

        _X2NotComplete.SetActive(false);
        _x2.SetActive(false);

        if(x2Full)
        {
            _x2.SetActive(true);
            _image2.fillAmount = 1f;
        }

        JumpMeterFill2x.gameObject.SetActive(false);

        sunBurstActive = false;

        //We need to set the meter based on the current chip upgraded state.

        unclockUpgrade = Singleton<GameManager>.Instance.Player.JumpMeterx2;
        upgradeStatus= Singleton<GameManager>.Instance.Player.ChipUpgrades[4] + 1;

        // With the upgrade, _currentCount drops to 0 so the next tween starts from an empty 2x
        // bar.
        if (unclockUpgrade)
        {
            JumpMeterFill2x.gameObject.SetActive(true);
            _currentCount = 0.0f;
        }

        if(startFillerValue >= 1)
        {
            CreateSunBurst();
        }

        // Indexed by the upgrade level, so the list needs a sprite for every level the player can
        // reach.
        currentShieldIcon.sprite = shields[Singleton<GameManager>.Instance.Player.ChipUpgrades[4]];
    }

    /// <summary>
    /// Runs on every tween update; the clamp draws any overflow above 1 as a full bar.
    /// </summary>
    private void SetPointsForce(float points, Image img)
    {
        _currentCount = points;
        img.fillAmount = Mathf.Clamp01(points);
    }

    public void SetPoints(float count, Image img)
    {
        // Gains add to the target: 30 points at upgradeStatus 2 add 30 / 100 * 2 = 0.6.
        _count += count / 100.0f * upgradeStatus;
        GameObject gameObject = this.gameObject;
        float time = 0.8f;
        LeanTween.value(gameObject, _currentCount, _count, time).setOnUpdate(delegate (float val)
        {
            SetPointsForce(val, img);
        });

        currentMeterImage = img;
    }

    private void OnResourceCollected(EventData e)
    {
        if (e.Data.ContainsKey("type") && e.Data.ContainsKey("count"))
        {
            int type = (int)e.Data["type"];
            // The boxed count is unboxed as int before it widens to float, so the event must carry
            // an int.
            float count = (int)e.Data["count"];
            if (type != (int)ResourceType.Shield) count /= Consts.THREE;

            if (!x1Full)
            {
                 SetPoints(count, _image1);
                 CheckIfX1Full();
                 // Zeroing stops this resource from also adding to the 2x bar below; only the
                 // overflow above 1 carries over.
                 count = 0;

            }
            if (x1Full && !x2Full && unclockUpgrade)
            {

                // Drops the whole part of the target, so 1.3 left from the 1x bar starts the 2x
                // bar at 0.3.
                _count = _count - Mathf.FloorToInt(_count);
                SetPoints(count, _image2);

                if (_count >= 1)
                {
                    x2Full = true;
                    _x2.SetActive(true);
                    _count = 0;
                    _currentCount = 1;
                }
            }
        }
    }

    /// <summary>
    /// Marks the 1x bar full once the target reaches 1 and no sunburst is shown, and resets the
    /// drawn value so the 2x bar fills from empty. OnPowerUpClickedEvent also runs it by name
    /// through Invoke.
    /// </summary>
    private void CheckIfX1Full()
    {
        if (_count >= 1 && !sunBurstActive)
        {
            x1Full = true;
            _currentCount = 0;

            MusicManager.playSound("jump_meter_filled");

            CreateSunBurst();
        }
    }

    /// <summary>
    /// Each call instantiates a new sunburst into the sunburst field; OnMapMoveEvent destroys it,
    /// and CheckIfX1Full skips this call while sunBurstActive is set.
    /// </summary>
    private void CreateSunBurst()
    {
        GameObject go = Resources.Load("Prefabs/Effects/Sunburst/SunburstGUI", typeof(GameObject)) as GameObject;
        sunburst = Instantiate(go, Vector3.zero, Quaternion.identity);

        GameObject icon = HelperFunctions.GetChildGameObject(gameObject, "JumpMeterIcon");
        sunburst.transform.SetParent(icon.transform, false);

        sunburst.transform.localPosition = new Vector3(50, 20, 0);
        sunBurstActive = true;

        // This is needed to make the second times lucky power up work.
        Singleton<GameManager>.Instance.Player.Sunburst = true;
    }

    #region events

    private void OnShowAddResourceEffect(EventData e)
    {
        // Skips the effect when no bar can still fill: the 1x bar is full without the upgrade, or
        // the 2x bar is full with it.
        if ((x1Full && !unclockUpgrade) || (unclockUpgrade && x2Full))
        {
            return;
        }

        if ((int)e.Data["type"] != (int)ResourceType.Shield + 1)
        {
            return;
        }

        Vector3 startPoint = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        Vector3 endPoint = transform.parent.transform.InverseTransformPoint(transform.position) 
                                   + new Vector3(250 + 100, 0, 0);

        GameObject resource = Instantiate(_resourceEffect, transform.parent.transform, false);
        resource.transform.localPosition = startPoint;

        // Random.Range with int bounds excludes the upper bound, so one of chip_get_1 to
        // chip_get_3 is picked.
        List<Vector3> path = Singleton<GameManager>.Instance.GameData.XMLSplineData["chip_get_" + Random.Range(1, 4).ToString()];
        MoveSplineAction move = new MoveSplineAction(resource, path, startPoint, endPoint, 1f);
        _worker.AddParalelAction(move);
        Destroy(resource, 1.5f);
    }

    /// <summary>
    /// A full 2x bar is spent first, which leaves the 1x bar and its sunburst for the next move;
    /// otherwise a full 1x bar is drained and the sunburst removed.
    /// </summary>
    private void OnMapMoveEvent(EventData e)
    {
        if (x2Full)
        {
            float amount = 0f;
            _currentCount = 1f;

            DecreasePoint(_currentCount, amount, _image2, 0);
            x2Full = false;
            _x2.SetActive(false);
        }
        else if (x1Full)
        {
            // if meter is not full
            float destAmount;
            // Partial 2x progress moves back into the 1x bar: with _currentCount 0.4, the 2x bar
            // drops from 0.4 to 0 and the 1x bar drains from 1 to 0.4 after 0.8 s.
            if (_currentCount < 1f) destAmount = _currentCount;
            //if exceeded meter sets as 0
            else { destAmount = 0f; _count = 0f; }

            float amount = 0f;
            DecreasePoint(_currentCount, amount, _image2, 0);

            // The 0.8 s delay lets the 2x drain play first, and because it exceeds 0.1 this call
            // clears x1Full.
            DecreasePoint(1f, destAmount, _image1, 0.8f);

            _count = _count - Mathf.FloorToInt(_count);

            Destroy(sunburst);
            sunBurstActive = false;

            Singleton<GameManager>.Instance.Player.Sunburst = false;
        }
    }

    /// <summary>
    /// x1Full is cleared when the call is made, not when the tween ends.
    /// </summary>
    private void DecreasePoint(float currentAmount, float amount, Image img, float delay = 0)
    {
        currentMeterImage = img;

        GameObject gameObject = this.gameObject;
        float time = 0.8f;
        LeanTween.value(gameObject, currentAmount, amount, time).setDelay(delay).setOnUpdate(delegate (float val)
        {
            SetPointsForce(val, img);
        });

        if (delay > 0.1) x1Full = false;
    }

    private void OnPowerUpClickedEvent(EventData e)
    {
        GameData.PowerUpType type = (GameData.PowerUpType)e.Data["type"];

        if (type == GameData.PowerUpType.Boots)
        {
            if (!x1Full)
            {
                SetPointsFromPowerUp(1, _image1);
                // The check runs at 1.5 s, which falls between the tween's start at 1.35 s and its
                // completion at 1.55 s. The completion resets _count to 0, so the check still sees
                // _count at 1.
                Invoke("CheckIfX1Full", 1.5f);
            }
            else if (x1Full && !x2Full && unclockUpgrade)
            {
                SetPointsFromPowerUp(1, _image2);

                // SetPointsFromPowerUp has just set _count to 1, so the 2x bar is marked full at
                // once.
                if (_count >= 1)
                {
                    x2Full = true;
                    _x2.SetActive(true);

                    _currentCount = 1;
                }
            }
        }
    }

    #endregion

    private void ShowFillEffect()
    {
        // Found by absolute path, so renaming any object on that path leaves powerUpsDock null.
        Transform powerUpsDock = transform.root.Find("/UICanvas/match_3_main_menu/PowerUpsDock/PowerUpJumpEmpty");
        Vector3 startPoint = new Vector3(powerUpsDock.transform.parent.transform.parent.transform.parent
                                         .transform.InverseTransformPoint(powerUpsDock.transform.position).x,
                                         powerUpsDock.transform.parent.transform.parent.transform.parent
                                         .transform.InverseTransformPoint(powerUpsDock.transform.position).y,
                                         0
                                    );

        Vector3 endPoint = transform.parent.transform.InverseTransformPoint(transform.position)
                              + new Vector3(250 + 200, 0, 0);

        GameObject resource = Instantiate(_resourceEffect2, transform.parent.transform, false);
        resource.transform.localPosition = startPoint;
        resource.transform.Rotate(new Vector3(0,180));

        List<Vector3> path = Singleton<GameManager>.Instance.GameData.XMLSplineData["JumpFillCollect"];
        MoveSplineAction move = new MoveSplineAction(resource, path, startPoint, endPoint, 1.7f);
        _worker.AddParalelAction(move);
        Destroy(resource, 1.75f);
    }

    /// <summary>
    /// Unlike SetPoints, this sets the target outright instead of adding scaled points. The fill
    /// waits 1.35 s, runs for 0.2 s, and then zeroes both counters.
    /// </summary>
    public void SetPointsFromPowerUp(float count, Image img)
    {
        currentMeterImage = img;

        ShowFillEffect();

        _count = count;
        GameObject gameObject = this.gameObject;
        float time = 0.2f;
        // The start value is captured now, so changes to _currentCount during the delay do not
        // move the tween's start.
        float start=_currentCount;
        LeanTween.value(gameObject, start, _count, time).setDelay(1.35f).setOnUpdate(delegate (float val)
        {
            SetPointsForce(val, img);
        }).setOnComplete(delegate ()
        {
            _currentCount = 0;
            _count = 0;
        });
    }

    /// <summary>
    /// The static EventManager events are unsubscribed in OnDestroy, so they stop calling this
    /// component once it is destroyed.
    /// </summary>
    private void Awake()
    {
        EventManager.OnResourceCollectedEvent += OnResourceCollected;
        EventManager.OnMapMoveEvent += OnMapMoveEvent;

        EventManager.OnShowAddResourceEffect += OnShowAddResourceEffect;

        EventManager.OnPowerUpClickedEvent += OnPowerUpClickedEvent;
    }

    private void OnDestroy()
    {
        EventManager.OnMapMoveEvent -= OnMapMoveEvent;
        EventManager.OnResourceCollectedEvent -= OnResourceCollected;

        EventManager.OnShowAddResourceEffect -= OnShowAddResourceEffect;

        EventManager.OnPowerUpClickedEvent -= OnPowerUpClickedEvent;
    }

    private void Update()
    {
        // Advances the queued spline effects each frame.
        _worker.UpdateActions(Time.deltaTime);
    }
}
