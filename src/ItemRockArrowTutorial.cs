/*
 * Points an arrow at a rock item on the match-3 board after a run of moves with no rock destroyed,
 * once a rune is in view. InitTutorial supplies the board, rock items and rune. Update then keeps
 * this object 120 units above the first remaining item and starts counting moves when the rune is
 * inside the visible canvas area. At ten moves the arrow and a TUTORIAL_39 tip appear. Closing
 * that tip, a TUTORIAL_5 request or a destroyed rock item resets the count. OnDestroy removes the
 * event subscriptions made in InitTutorial.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemRockArrowTutorial : MonoBehaviour
{
    /// <summary>
    /// Moves counted after activation before the arrow appears.
    /// </summary>
    private int maxMissedMatch = 10;
    [SerializeField]
    private ArrowScript arrow;
    [SerializeField]
    private Transform arrowContainer;
    private List<Cell> itemsRock;
    /// <summary>
    /// Applied to the arrow container at init as a half turn around z.
    /// </summary>
    private float _preferredRotation = -180f;
    private Cell currentItem;
    private Cell rune;
    private MatchBoard matchBoard;
    private int matchCounter;

    private bool _inited;
    private bool _activated;
    private bool _visible;
    private UICreator _uiCreator;
    private float halfCanvasWidth;
    private float halfCanvasHeight;

    private Quaternion _rotation;
    private Vector3 uiItemPos;
    private Vector3 uiRunePos;

    private RectTransform _rectTransform;

    /// <summary>
    /// Fetches and caches the RectTransform on first read.
    /// </summary>
    public RectTransform myRect {
        get { return 
            (_rectTransform == null) ? 
                _rectTransform = gameObject.GetComponent<RectTransform>() : 
                _rectTransform;
        }
        set { _rectTransform = value; }
    }

    private void OnDestroy()
    {
        EventManager.OnTutorialCloseNeededEvent -= OnTutorialCloseNeededEvent;
        EventManager.OnTutorialNeededEvent -= OnTutorialNeeded;
        EventManager.OnDestroyItemRock -= OnDestroyItemRock;
        EventManager.OnMoveUsedEvent -= OnMoveUsedEvent;
    }
    //-----------------------------------------------------------------
    private void Update()
    {
        if (_inited == false)
        {
            return;
        }

        // Nothing to track once every rock item is gone or no rune was given.
        if (itemsRock == null || itemsRock.Count == 0 || null == rune)
        {
            return;
        }

        UpdatePosition();
        if (_activated == false)
        {
            // Activation here does not require TUTORIAL_5, unlike the path in MoveUsed.
            if (IsRuneVisible())
            {
                _activated = true;
                matchCounter = 0;
            }
        }
    }


    //-----------------------------------------------------------------
    public void InitTutorial(MatchBoard matchBoard, List<Cell> items, Cell rune)
    {
        _uiCreator = Singleton<GameManager>.Instance.GameFlow.GetUICreator();
        halfCanvasWidth = _uiCreator.UIRect.sizeDelta.x / 2f;
        halfCanvasHeight = _uiCreator.UIRect.sizeDelta.y / 2f;

        itemsRock = items;
        this.matchBoard = matchBoard;
        this.rune = rune;
        arrow.HideArrowForce();

        EventManager.OnTutorialCloseNeededEvent += OnTutorialCloseNeededEvent;
        EventManager.OnTutorialNeededEvent += OnTutorialNeeded;
        EventManager.OnDestroyItemRock += OnDestroyItemRock;
        EventManager.OnMoveUsedEvent += OnMoveUsedEvent;
        
        SetTarget();

        arrowContainer.localRotation = Quaternion.Euler(0, 0, _preferredRotation);

        _inited = true;
        _activated = false;
    }
    //-----------------------------------------------------------------
    void OnTutorialCloseNeededEvent(EventData eventData)
    {
        // Closing the tip hides the arrow and restarts the count, so the arrow returns only after
        // another ten moves.
        var id = (string)eventData.Data["id"];
        if (id == TutorialConsts.TUTORIAL_39)
        {
            matchCounter = 0;
            HideArrow(false);
        }
    }
    //-----------------------------------------------------------------
    void OnTutorialNeeded(EventData e)
    {
        var id = (string)e.Data["id"];
        if (id == TutorialConsts.TUTORIAL_5)
        {
            matchCounter = 0;
        }
    }
    //-----------------------------------------------------------------
    void OnDestroyItemRock(EventData e)
    {
        var rockItem = (Cell)e.Data["itemrock"];
        // itemsRock is the list passed to InitTutorial, not a copy, so this removal also changes
        // the caller's list.
        if (itemsRock.Contains(rockItem))
        {
            itemsRock.Remove(rockItem);
        }

        if(itemsRock.Count > 0)
        {
            HideArrow(false);
            HideTutorialTip();
            SetTarget();
        }
        else
        {
            // With no items left the arrow is hidden with its destroy flag, and Update returns
            // early from then on.
            HideArrow(true);
            HideTutorialTip();
        }
        matchCounter = 0;
    }
    //-----------------------------------------------------------------
    void OnMoveUsedEvent(EventData e)
    {
        MoveUsed();
    }
    //-----------------------------------------------------------------
    private void UpdatePosition()
    {
        if (currentItem != null)
        {
            uiItemPos = _uiCreator.ConvertBoardPositionToScreenSpace(currentItem.transform.position);
            // Places this object 120 units above the item; the rune position is only cached for
            // IsRuneVisible.
            myRect.anchoredPosition3D = new Vector3(uiItemPos.x, uiItemPos.y + 120f, 0f);
        }
        if (rune != null)
        {
            uiRunePos = _uiCreator.ConvertBoardPositionToScreenSpace(rune.transform.position);
        }
    }
    //-----------------------------------------------------------------
    private void SetTarget()
    {
        if (itemsRock != null && itemsRock.Count > 0)
        {
            currentItem = itemsRock[0];
        }
    }
    //-----------------------------------------------------------------
    public void MoveUsed()
    {
        if (_activated)
        {
            matchCounter++;
            // The count is not reset on reaching the limit, so each later move repeats these
            // calls; ShowArrow does nothing while already visible, but the tip is requested again.
            if (matchCounter >= maxMissedMatch)
            {
                SetTarget();
                ShowArrow();
                // The tip is skipped when ShowArrow declined because a ScrollingBoardTutorial
                // exists.
                if (_visible == true)
                {
                    ShowTutorialTip();
                }
            }
        }
        else
        {
            // Before activation, each move tests the rune using the position cached by the last
            // Update.
            if (IsRuneVisible() && Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_5))
            {
                matchCounter = 0;
                SetTarget();
                _activated = true;
            }
        }
    }
    //-----------------------------------------------------------------
    private void ShowArrow()
    {
        if (_visible == false && FindObjectOfType<ScrollingBoardTutorial>() == null)
        {
            _visible = true;
            arrow.ShowArrow();
        }
    }
    //-----------------------------------------------------------------
    private void HideArrow(bool destroyOnComplete)
    {
        // true hides through the arrow's HideArrow with destruction requested; false hides at once
        // with HideArrowForce.
        if (destroyOnComplete == true)
        {
            arrow.HideArrow(destroyOnComplete);
        }
        else
        {
            arrow.HideArrowForce();
        }
        _visible = false;
    }
    //-----------------------------------------------------------------
    private void ShowTutorialTip()
    {
        EventData evt = new EventData("OnTutorialNeededEvent");
        evt.Data["id"] = TutorialConsts.TUTORIAL_39;
        evt.Data["parent"] = transform;
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(evt);
    }
    //-----------------------------------------------------------------
    private void HideTutorialTip()
    {
        EventData e = new EventData("OnTutorialCloseNeededEvent");
        e.Data["id"] = TutorialConsts.TUTORIAL_39;
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(e);
    }
    //-----------------------------------------------------------------
    private bool IsRuneVisible()
    {
        // Inside means within the canvas minus 100 units left, bottom and top and 50 right, tested
        // by whether clamping changes the cached rune position.
        var position = new Vector2(
            Mathf.Clamp(uiRunePos.x, -halfCanvasWidth + 100f, halfCanvasWidth - 50f),
            Mathf.Clamp(uiRunePos.y, -halfCanvasHeight + 100f, halfCanvasHeight - 100f));

        return position == (Vector2)uiRunePos;
    }
}
