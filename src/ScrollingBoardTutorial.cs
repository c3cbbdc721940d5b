/*
 * Steers an on-screen arrow toward one board cell as the board scrolls, working in canvas
 * coordinates. InitTutorial must run first: it reads the canvas size and level, stores the cell,
 * starts a timer and subscribes to events. Update does nothing until then. Each frame it converts
 * the cell to screen space, picks a target position and angle, then eases the arrow toward them.
 * On level one a tip repeats every 30 seconds and the arrow parks above a visible cell. On level
 * two the arrow hides while the cell is on screen and is clamped to the edges otherwise.
 */
using UnityEngine;

public class ScrollingBoardTutorial : MonoBehaviour
{
    [SerializeField]
    private ArrowScript arrow = null;
    [SerializeField]
    private Transform arrowContainer = null;

    [SerializeField]
    private AnimationCurve _curve = null;
    private Cell rune = null;
    private MatchBoard matchBoard = null;

    private float timer;

    private bool _hiding = false;
    private bool _inited = false;

    private bool _visible = false;

    private UICreator _uiCreator = null;

    private float halfCanvasWidth;
    private float halfCanvasHeight;

    private Quaternion _rotation;
    private Vector3 uiRunePos;

    private Vector2 desiredPosition;
    private int level;

    float LIMIT = 100.0f;
    float _preferredRotation = -90.0f;
    /// <summary>
    /// -1 means not yet measured. The first UpdatePosition sets it once to half the horizontal gap
    /// between the cell and the arrow.
    /// </summary>
    float _startDistance = -1.0f;
    float startPos = 35.0f;

    [SerializeField]
    float yPosMultiplier = 4.0f;
    [SerializeField]
    float xPosMultiplier = 1.0f;

    float progress = 0.0f;

    private RectTransform _rectTransform;
    public bool IsVisible => _visible;

    public RectTransform myRect
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = gameObject.GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
        set
        {
            _rectTransform = value;
        }
    }

    void OnDestroy()
    {
        EventManager.OnTutorialCloseNeededEvent -= OnTutorialCloseNeededEvent;
        EventManager.OnTutorialNeededEvent -= OnTutorialNeeded;
        EventManager.OnOpenFormNeededEvent -= OnOpenFormNeededEvent;
    }

    void Update()
    {
        if (_hiding || !_inited)
            return;

        // A destroyed cell compares equal to null in Unity, so the arrow is hidden once its target
        // is gone.
        if(rune == null)
        {
            HideArrow(false);

            return;
        }

        if(level == Consts.ONE)
        { 
            // On level one the tip is raised each time the alarm passes, and the alarm is then set
            // 30 seconds ahead.
            if (Time.time > timer)
            {
                ShowTutorialTip();

                SetNextAlarm(30);
            }
        }

        UpdatePosition();
    }

    void UpdatePosition()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, 0.0f);

        uiRunePos = _uiCreator.ConvertBoardPositionToScreenSpace(rune.transform.position);

        // This is the divisor of the Lerp below. For example, a first gap of 400 gives 200; a
        // later gap of 100 gives t = 0.5, halfway to -90. Lerp clamps t at 1.
        if(_startDistance == -1.0f)
        _startDistance = Mathf.Abs(_uiCreator.ConvertBoardPositionToScreenSpace(rune.transform.position).x - myRect.anchoredPosition.x) / 2;
        Vector2 dir = (Vector2)uiRunePos - myRect.anchoredPosition;
        // Atan2(x, y) measures from the up axis and is negated for Unity's counterclockwise z
        // rotation. A direction of (1, 0) gives -90, which points the arrow right.
        float rotateAngle = -1* Mathf.Atan2(dir.x, dir.y) * Mathf.Rad2Deg;

        if (level == Consts.TWO)
        {
            // On level two the angle comes from the curve. It is indexed by the cell's horizontal
            // distance from the camera in units of startPos: 17.5 units away gives 0.5.
            rotateAngle = _curve.Evaluate(CalculateProgression());
        }
        else
        {
            if (uiRunePos.x > myRect.anchoredPosition.x)
            {
                rotateAngle = Mathf.Lerp(rotateAngle, _preferredRotation, Mathf.Abs(uiRunePos.x - myRect.anchoredPosition.x) / _startDistance);
            }
        }

        _rotation = Quaternion.Euler(0.0f, 0.0f, rotateAngle);

        if (IsRuneVisible())
        {
            if (level == Consts.ONE)
            {
                // On level one the arrow sits 120 units above the visible cell and points straight
                // down.
                desiredPosition = (Vector2)uiRunePos + new Vector2(0.0f, 120.0f);
                _rotation = Quaternion.Euler(0.0f, 0.0f, -180.0f);
            }
            else
            {
                if (IsVisible)
                    HideArrow(false);
            }
        }
        else
        {
            if(level == Consts.TWO && !IsVisible)
            {
                ShowArrow();
            }
            desiredPosition = ClampByCanvasRect((Vector2)uiRunePos);
        }

        // The step is fixed per call and not scaled by frame time. With the default fixedDeltaTime
        // of 0.02, each Update moves the arrow at most 10 units and turns it at most 10 degrees.
        myRect.anchoredPosition = Vector2.MoveTowards(myRect.anchoredPosition, desiredPosition, Time.fixedDeltaTime * 500.0f);
        arrowContainer.localRotation = Quaternion.RotateTowards(arrowContainer.localRotation, _rotation, Time.fixedDeltaTime * 500.0f);
    }

    float CalculateProgression()
    {
        progress = Mathf.Abs(((rune.transform.position.x - Camera.main.transform.position.x) / startPos));
        return progress;
    }

    /// <summary>
    /// Keeps a point inside the canvas half-extents minus a margin of LIMIT. The left and bottom
    /// margins are scaled by the multipliers. With a half width of 540 on level two, x stays within
    /// -110 to 440.
    /// </summary>
    private Vector2 ClampByCanvasRect(Vector2 pos)
    {
        if (pos.x < -halfCanvasWidth + LIMIT * xPosMultiplier)
            pos.x = -halfCanvasWidth + LIMIT * xPosMultiplier;

        if (pos.x >= halfCanvasWidth - LIMIT)
            pos.x = halfCanvasWidth - LIMIT;

        if (pos.y < -halfCanvasHeight + LIMIT * yPosMultiplier)
            pos.y = -halfCanvasHeight + LIMIT * yPosMultiplier;

        if (pos.y >= halfCanvasHeight - LIMIT)
            pos.y = halfCanvasHeight - LIMIT;

        return pos;
    }


    public void InitTutorial(MatchBoard matchBoard, Cell obj)
    {
        _uiCreator = Singleton<GameManager>.Instance.GameFlow.GetUICreator();

        halfCanvasWidth = _uiCreator.UIRect.sizeDelta.x / 2;
        halfCanvasHeight = _uiCreator.UIRect.sizeDelta.y / 2;

        level = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;

        if(level == Consts.TWO)
        {
            // Level two widens the left and bottom margins.
            yPosMultiplier = 3.0f;
            xPosMultiplier = 4.3f;
        }

        arrow.HideArrowForce();

        if (obj != null)
        {
            rune = obj;
            this.matchBoard = matchBoard;

            _inited = true;

            // The first tip comes 10 seconds after start.
            SetNextAlarm(10);

            // uiRunePos is only set by UpdatePosition, so this clamps whatever value the field
            // holds now.
            myRect.anchoredPosition = ClampByCanvasRect((Vector2)uiRunePos);
            transform.position = new Vector3(transform.position.x, transform.position.y, 0.0f);

            // Subscriptions are made only when a cell is given; OnDestroy removes them.
            EventManager.OnTutorialCloseNeededEvent += OnTutorialCloseNeededEvent;
            EventManager.OnTutorialNeededEvent += OnTutorialNeeded;
            EventManager.OnOpenFormNeededEvent += OnOpenFormNeededEvent;
        }
    }

    private void OnTutorialCloseNeededEvent(EventData eventData)
    {
        var id = (string)eventData.Data["id"];
        // Closing tip 38 pushes the next tip back 30 seconds. Closing tip 5 brings the arrow and
        // tip back.
        if (id == TutorialConsts.TUTORIAL_38)
        {
            SetNextAlarm(30);
        }
        if(id == TutorialConsts.TUTORIAL_5)
        {
            ShowArrow();
            ShowTutorialTip();
        }
    }

    private void OnTutorialNeeded(EventData e)
    {
        // While tip 5 is shown, the arrow is hidden.
        if ((string)e.Data["id"] == TutorialConsts.TUTORIAL_5)
            HideArrow(true);
    }

    private void OnOpenFormNeededEvent(EventData e)
    {
        if ((UIConsts.FORM_ID)e.Data["form"] == UIConsts.FORM_ID.FINISHLEVEL_WINDOW)
        {
            HideArrow(true);
        }
    }

    private void SetNextAlarm(int alarmTime)
    {
        timer = Time.time + alarmTime;
    }

    private void ShowArrow()
    {
        if (!_visible)
        {
            _visible = true;
            arrow.ShowArrow();
        }
    }

    private void HideArrow(bool destroyOnComplete)
    {
        // Hiding also closes tip 38. While this object is subscribed, that close reaches
        // OnTutorialCloseNeededEvent and pushes the alarm back 30 seconds.
        EventData eventData = new EventData("OnTutorialCloseNeededEvent");
        eventData.Data["id"] = TutorialConsts.TUTORIAL_38;

        Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(eventData);
        arrow.HideArrow(destroyOnComplete);
        _visible = false;
    }

    private void ShowTutorialTip()
    {
        // The tip is raised only while the cell is off screen. On level two it also passes an x
        // value of 370.
        if (!IsRuneVisible())
        {
            EventData eventData = new EventData("OnTutorialNeededEvent");
            eventData.Data["id"] = TutorialConsts.TUTORIAL_38;
            eventData.Data["parent"] = transform;

            if (level == Consts.TWO)
                eventData.Data["x"] = 370.0f;

            Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(eventData);
        }
        
        ShowArrow();
    }

    private bool IsRuneVisible()
    {
        // The cell counts as visible only if clamping leaves it unchanged. The margins are 100 on
        // the left, top and bottom and 50 on the right. With a half width of 540, x must be
        // between -440 and 490.
        var actual = new Vector2(Mathf.Clamp(uiRunePos.x, -halfCanvasWidth + 100.0f, halfCanvasWidth - 50.0f), Mathf.Clamp(uiRunePos.y, -halfCanvasHeight + 100.0f, halfCanvasHeight - 100.0f));

        return actual == (Vector2)uiRunePos;
    }

    private void SetVisibleRune()
    {
        if (IsRuneVisible())
        {
            _visible = true;
            return;
        }

        _visible = false;
    }
}
