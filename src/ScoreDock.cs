/*
 * Drives the level's score panel: a counting number, three star progress bars with glows, floating
 * "+N" popups, and a particle that follows a spline into the dock. Score events first add to the
 * player's StarPoints, and UpdateStarsReal turns that total into a star count. SetPoints then
 * tweens the displayed number toward the total, or SetPointsForce jumps there. Every redraw goes
 * through SetPointsForce, which refills each star bar and raises OnScoreTextUpdatedEvent. Start
 * polls through TryInit until the board data is initialized, because Init and ResetScores need its
 * thresholds. Update steps the action worker that moves the particles.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class ScoreDock : MonoBehaviour
{
    /// <summary>
    /// A points popup rises by this much over its one-second move.
    /// </summary>
    private static Vector3 POINTS_POPUP_ANIM_END_OFFSET = new Vector3(0f, 100f, 0f);
    /// <summary>
    /// Extra upward shift applied when an event sets useOffset.
    /// </summary>
    private static Vector3 DOUBLE_POINTS_OFFSET = new Vector3(0f, 30f, 0f);
    /// <summary>
    /// Counter tween length per point of difference, in seconds; MAX_TIME caps it and is also
    /// reused as the star effect's scale.
    /// </summary>
    const float CHANGE_SPEED = 0.07f;
    const float MAX_TIME = 1.5f;
    public GameObject EffectPrefab;
    TextMeshProUGUI _pointsText;
    /// <summary>
    /// _count is the latest target score; _currentCount is the value currently shown, updated on
    /// every tween step.
    /// </summary>
    int _count;
    int _currentCount;
    public List<bool> StarsObtained { get; set; }
    public List<GameObject> Masks;
    public List<GameObject> Stars;
    public List<GameObject> Glows;
    public List<GameObject> Lines;
    /// <summary>
    /// Full mask width of each star; a star's mask is set to this times its fill fraction.
    /// </summary>
    public List<float> StarsWidths;
    /// <summary>
    /// Distance each progress line travels across its star from empty to full.
    /// </summary>
    public List<float> LinesStarsWidths;
    public List<PopupTrigger> PopupTriggers { get; set; }
    public GameObject CaveLevelTextPrefab;
    private GameObject _popupPrefab;
    private GameObject _popupPrefabParticle;
    /// <summary>
    /// Runs the spline moves of the score particles; Update steps it each frame.
    /// </summary>
    private ZActionWorker _worker;

    void Awake()
    {
        PopupTriggers = new List<PopupTrigger>();
        _worker = new ZActionWorker();
        EventManager.OnPointsCountChangedEvent += OnPointsCountChanged;
        EventManager.OnAddScorePoints += OnAddScorePoints;
        EventManager.OnNeedPlusCommedationAnimEvent += OnNeedPlusCommedationAnim;

        _popupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/AddScorePointsAnim", typeof(GameObject)) as GameObject;
        _popupPrefabParticle = Resources.Load("Prefabs/Match3/Board/Effects/ScroreTrail_particle", typeof(GameObject)) as GameObject;
    }

    void OnDestroy()
    {
        EventManager.OnPointsCountChangedEvent -= OnPointsCountChanged;
        EventManager.OnAddScorePoints -= OnAddScorePoints;
        EventManager.OnNeedPlusCommedationAnimEvent -= OnNeedPlusCommedationAnim;
    }

    /// <summary>
    /// Requires points, x and y in the event; dontneedanim skips the popup and particle but still
    /// adds the points. With points 50 and no popuptext, the popup shows "+50".
    /// </summary>
    void OnAddScorePoints(EventData e)
    {
        int points = (int)e.Data["points"];
        bool dontneedanim = e.Data.ContainsKey("dontneedanim");

        string popuptext = "";
        if (e.Data.ContainsKey("popuptext"))
        {
            popuptext = (string)e.Data["popuptext"];
        }

        Vector3 spawnPosition = new Vector2((int)e.Data["x"], (int)e.Data["y"]);
        bool useOffset = false;
        if (e.Data.ContainsKey("useOffset")) {
            useOffset = (bool)e.Data["useOffset"];
        }

        if (useOffset) {
            spawnPosition += DOUBLE_POINTS_OFFSET;
        }

        GameObject popup = null;
        TextMeshProUGUI textMesh = null;
        GameObject popupTextGameObject = null;
        if (!dontneedanim)
        {
            popup = Instantiate(_popupPrefab, transform.position, transform.rotation);
            // An event-supplied transform becomes the popup's parent; otherwise the popup goes
            // under the dock's grandparent, and either way spawnPosition is local to that parent.
            if (e.Data.ContainsKey("transform")) {
                Transform parent = (Transform)e.Data["transform"];
                popup.transform.SetParent(parent, false);
                popup.transform.localPosition = spawnPosition;
            } else {
                popup.transform.SetParent(transform.parent.transform.parent, false);
                popup.transform.localPosition = spawnPosition;
            }

            popupTextGameObject = popup.transform.Find("Text").gameObject;
            textMesh = popupTextGameObject.GetComponent<TextMeshProUGUI>();
            if (popuptext == "") {
                textMesh.text = string.Format("+{0}", points);
            } else {
                textMesh.text = popuptext;
            }
            // Text starts fully transparent and is faded in later by the textAlpha tweens.
            Color color = textMesh.color;
            color.a = 0f;
            textMesh.color = color;
        }

        // The total is added before the counter update because both OnPointsCountChanged handlers
        // read StarPoints, not the event's points.
        Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints += points;
        UpdateStarsReal(Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints);

        // force jumps the counter to the new total; otherwise it counts up with a tween.
        if (e.Data.ContainsKey("force")) {
            OnPointsCountChanged2(e);
        } else {
            OnPointsCountChanged(e);
        }

        if (!dontneedanim)
        {
            // Popup timeline: a 1 second rise, a fade in over 0.2 seconds, a fade out from 0.75 to
            // 0.95 seconds, and destruction at 1.1 seconds.
            LeanTween.moveLocal(popup, spawnPosition + POINTS_POPUP_ANIM_END_OFFSET, 1f).setEase(LeanTweenType.easeOutQuad);

            GameObject particle = Instantiate(_popupPrefabParticle, transform.position, transform.rotation);
            particle.transform.SetParent(gameObject.transform, false);
            // The particle lives under the dock itself, so the spawn point is shifted by the
            // negated dock localPosition before the spline runs from there to the dock origin.
            spawnPosition += transform.localPosition * -1;
            particle.transform.localPosition = spawnPosition;
            // Random.Range with int bounds excludes the maximum, so one of chip_get_1 to
            // chip_get_3 is used.
            List<Vector3> splinePoints = Singleton<GameManager>.Instance.GameData.XMLSplineData["chip_get_" + Random.Range(1, 4)];
            MoveSplineAction action = new MoveSplineAction(particle, splinePoints, spawnPosition, Vector3.zero, 1f);
            _worker.AddParalelAction(action);

            LeanTween.textAlpha(popupTextGameObject.GetComponent<RectTransform>(), 1f, 0.2f);
            LeanTween.textAlpha(popupTextGameObject.GetComponent<RectTransform>(), 0f, 0.2f).setDelay(0.75f);

            Destroy(popup, 1.1f);
            Destroy(particle, 2f);
        }
    }

    /// <summary>
    /// Takes the event position with y pointing down from a top-left origin and converts it to
    /// coordinates centred on the design resolution, so (0, 0) lands at (-width/2, height/2).
    /// </summary>
    void OnNeedPlusCommedationAnim(EventData e)
    {
        Vector3 spawnPosition = new Vector2((int)e.Data["x"], (int)e.Data["y"]);
        bool useOffset = false;
        if (e.Data.ContainsKey("useOffset"))
        {
            useOffset = (bool)e.Data["useOffset"];
        }

        spawnPosition.y *= -1;
        spawnPosition.x -= UIConsts.DESIGN_RESOLUTION.x / 2f;
        spawnPosition.y += UIConsts.DESIGN_RESOLUTION.y / 2f;

        // The useOffset shift comes after the conversion, so it moves the popup up on screen.
        if (useOffset) {
            spawnPosition += DOUBLE_POINTS_OFFSET;
        }

        GameObject popup = Instantiate(Resources.Load("Prefabs/UI/match_3_main_menu/PlusCommedationAnim", typeof(GameObject)) as GameObject);
        popup.transform.SetParent(transform.parent.transform.parent, false);
        popup.transform.localPosition = spawnPosition;

        GameObject popupTextGameObject = popup.transform.Find("GameObject").Find("Text").gameObject;
        TextMeshProUGUI textMesh = popupTextGameObject.GetComponent<TextMeshProUGUI>();
        // The label always shows the commendation count over itself.
        textMesh.text = MapConsts.SHIELDS_FOR_ROYAL_COMMENDATION.ToString() + "/" + MapConsts.SHIELDS_FOR_ROYAL_COMMENDATION.ToString();

        popup.GetComponent<PlusCommedationAnim>().PlayAnimation();
    }

    /// <summary>
    /// Calling OnDestroy here only unhooks the three event handlers; the dock is then hidden and
    /// the cave text added as the top-most sibling under the dock's parent.
    /// </summary>
    public void OnCaveLevel()
    {
        OnDestroy();
        gameObject.SetActive(false);
        GameObject caveLevelTextObject = Instantiate(CaveLevelTextPrefab, CaveLevelTextPrefab.transform.position, Quaternion.identity);
        caveLevelTextObject.transform.SetParent(transform.parent, false);
        caveLevelTextObject.transform.SetAsLastSibling();
    }

    void Update()
    {
        _worker.UpdateActions(Time.deltaTime);
    }

    /// <summary>
    /// The event argument is ignored; the target always comes from the player's StarPoints.
    /// </summary>
    void OnPointsCountChanged(EventData e)
    {
        int points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
        SetPoints(points);
    }

    void OnPointsCountChanged2(EventData e)
    {
        int points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
        SetPointsForce(points);
    }

    /// <summary>
    /// Retries every 0.5 seconds through Invoke until MatchBoardData exists and reports
    /// Initialized, so Init never runs before the thresholds are there.
    /// </summary>
    void TryInit()
    {
        if (Singleton<GameManager>.Instance.Player.MatchBoardData != null && Singleton<GameManager>.Instance.Player.MatchBoardData.Initialized)
        {
            Init();
        }
        else
        {
            Invoke("TryInit", 0.5f);
        }
    }

    void Init()
    {
        if (Singleton<GameManager>.Instance.Settings.LevelsInfo.ContainsKey(Singleton<GameManager>.Instance.Player.CurrentLevelNumber) &&
            (Singleton<GameManager>.Instance.Settings.LevelsInfo[Singleton<GameManager>.Instance.Player.CurrentLevelNumber].LevelType == LevelType.Cave))
        {
            // Init keeps going after hiding the dock for a cave level, so the scores are still
            // reset on the inactive object.
            OnCaveLevel();
        }

        StarsObtained = new List<bool>();
        Transform tr = transform.Find("ScoreText");
        tr.GetComponent<TextMeshProUGUI>().text = Localer.GetText("Score");
        _pointsText = transform.Find("PointsText").GetComponent<TextMeshProUGUI>();

        // ResetScores must follow the _pointsText and StarsObtained setup, since it redraws
        // through SetPointsForce.
        ResetScores();

        // A restored level jumps straight to the saved total without the counting tween.
        if (Singleton<GameManager>.Instance.Player.MatchBoardData.RestoreLevelFromSavedState)
        {
            int points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
            SetPointsForce(points);
        }
    }

    void Start()
    {
        TryInit();
    }

    /// <summary>
    /// Three stars are assumed: Glows, StarPointsNeeded and the SPP_0 to SPP_2 popup triggers are
    /// all indexed 0 to 2.
    /// </summary>
    void ResetScores()
    {
        StarsObtained.Clear();
        for (int i = 0; i < 3; i++)
        {
            StarsObtained.Add(false);
        }
        for (int i = 0; i < 3; i++)
        {
            Glows[i].SetActive(false);
        }
        _count = 0;
        // Drawing zero through the force path empties every star bar not yet marked obtained.
        SetPointsForce(_count);

        PopupTriggers = new List<PopupTrigger>();

        string needAmountTextBase = Localer.GetText("PointsNeeded");
        int targets = 0;
        for (int i = 0; i < 3; i++)
        {
            PopupTrigger trigger = transform.Find("SPP_" + i).GetComponent<PopupTrigger>();
            PopupTriggers.Add(trigger);
            targets = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i];
            // The localized PointsNeeded text has {0} replaced with this star's threshold, then
            // the localized pts suffix is appended.
            string needAmountText = needAmountTextBase.Replace("{0}", targets.ToString());
            trigger.SetText(needAmountText + " " + Localer.GetText("pts"));
            trigger.GetPopupScript().DirectionX = 1;
            trigger.GetPopupScript().ExtraDX = 0.6f;
            trigger.GetPopupScript().DirectionY = -1;
            trigger.GetPopupScript().ExtraDY = 0f;
        }
    }

    /// <summary>
    /// Every visible update of the number and star bars ends here; listeners receive the shown
    /// value, which during a tween passes through intermediate values.
    /// </summary>
    void SetPointsForce(int points)
    {
        _currentCount = points;
        _pointsText.text = points.ToString();

        for (int i = 0; i < 3; i++)
        {
            UpdateStar(i, points);
        }

        EventData tempEvent = new EventData("OnScoreTextUpdatedEvent");
        tempEvent.Data["points"] = points;
        Singleton<GameManager>.Instance.EventManager.CallOnScoreTextUpdatedEvent(tempEvent);
    }

    void SetPoints(int count)
    {
        _count = count;

        UpdateStarsReal(count);

        GameObject go = gameObject;
        // Cancelling all tweens on this object stops any counting tween still running, so the new
        // one starts from the value shown now.
        LeanTween.cancel(go);
        // Going from 10 to 30 takes 20 × 0.07 = 1.4 seconds, while 0 to 100 would take 7 seconds
        // and is capped at 1.5.
        float time = CHANGE_SPEED*Mathf.Abs(_count - _currentCount);
        if (time > MAX_TIME)
            time = MAX_TIME;
        // Each float step is truncated to an int before redrawing.
        LeanTween.value(go, _currentCount, _count, time)
            .setOnUpdate(delegate(float val) { SetPointsForce((int) val); });
    }

    /// <summary>
    /// Scans thresholds from the top star down and stores the highest one reached: with thresholds
    /// 100, 200, 300 a count of 250 gives 2 stars. A count below the first threshold leaves Stars
    /// unchanged.
    /// </summary>
    void UpdateStarsReal(int count)
    {
        for (int i = 2; i >= 0; i--)
        {
            if (Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i] <= count)
            {
                Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.Stars = i + 1;
                break;
            }
        }
    }

    /// <summary>
    /// Fills one star by its share of its own band of points: star 0 spans 0 to the first
    /// threshold, and star n spans the previous threshold to its own. With thresholds 100, 200, 300
    /// and 150 points, star 1 has 50 of 100, so its line sits halfway and its mask is half width.
    /// Once a star is marked obtained, it is skipped until ResetScores.
    /// </summary>
    void UpdateStar(int number, int points)
    {
        if (StarsObtained[number])
        {
            return;
        }
        float needed = 0;
        if (number > 0)
        {
            needed = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[number] - Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[number - 1];
            points -= Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[number - 1];
        }
        else
        {
            needed = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[0];
        }
        // Points below the band count as zero and the fraction is capped at 1, keeping it in 0 to
        // 1.
        if (points < 0) points = 0;
        float percentObtained = points / needed;
        if (percentObtained > 1f)
        {
            percentObtained = 1f;
        }
        // The progress line is shown only while the star is partly filled.
        if (percentObtained == 1f || percentObtained == 0)
        {
            Lines[number].SetActive(false);
        }
        else
        {
            Lines[number].SetActive(true);
        }
        Lines[number].transform.localPosition = new Vector3(LinesStarsWidths[number] * percentObtained, 0, 0);
        // From here percentObtained holds the missing share; zero means the star has just been
        // completed.
        percentObtained = (1 - percentObtained);
        if (percentObtained == 0)
        {
            // No star sound plays while LastLevelWinTrigger is set, but the star is still marked,
            // lit and given its effect.
            if (!Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger)
            {
                MusicManager.playSound("new_star_achieved");
            }
            StarsObtained[number] = true;
            Glows[number].SetActive(true);
            CreateEffect(number);
        }
        float width = StarsWidths[number] * (1 - percentObtained);
        Masks[number].transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }

    /// <summary>
    /// Does nothing while the dock is inactive, as after OnCaveLevel, or while the trigger list is
    /// null.
    /// </summary>
    public void ActivateTriggers()
    {
        if (!gameObject.activeSelf || PopupTriggers == null)
        {
            return;
        }
        for (int i = 0; i < PopupTriggers.Count; i++)
        {
            PopupTriggers[i].SetActive(true);
        }
    }

    /// <summary>
    /// Same inactive-dock check as ActivateTriggers.
    /// </summary>
    public void DeactivateTriggers()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        for (int i = 0; i < PopupTriggers.Count; i++)
        {
            PopupTriggers[i].SetActive(false);
        }
    }

    /// <summary>
    /// Spawns the star effect under that star's glow, scaled by MAX_TIME (1.5) and removed after 4
    /// seconds, then pulses the star to 1.1 and back.
    /// </summary>
    void CreateEffect(int starNumber)
    {
        GameObject gameObj = Instantiate(EffectPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
        gameObj.transform.SetParent(Glows[starNumber].transform);
        gameObj.transform.localScale = new Vector3(MAX_TIME, MAX_TIME, 1f);
        gameObj.transform.localPosition = new Vector3(0f, 0f, 0f);
        Destroy(gameObj, 4.0f);
        LeanTween.scale(Stars[starNumber], new Vector3(1.1f, 1.1f, 1f), 0.2f)
            .setLoopPingPong().setLoopCount(2).setEase(LeanTweenType.easeInOutSine);
    }
}
