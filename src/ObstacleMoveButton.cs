/*
 * Shows the move button next to an obstacle when the show event arrives, fading it in and clamping
 * it inside the canvas, and turns clicks into a move request for the last obstacle id. The hide
 * event fades the button out, parks it at STARTING_POSITION and deactivates it. While no obstacle
 * is offered, _lastShownObstacleId is -1 and clicks do nothing. A player flag for the last level's
 * win blocks both showing and clicking.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls the GUI move button on the gameboard, which moves an obstacle to the given location.
/// </summary>
public class ObstacleMoveButton : MonoBehaviour
{
    private const float HIDE_SHOW_BUTTON_TIME = .2f;
    private static Vector3 STARTING_POSITION = new Vector3(0, UIConsts.DESIGN_RESOLUTION.y);
    /// <summary>
    /// Margins kept between the button's anchored position and the canvas edges.
    /// </summary>
    private float uiY = 200f;
    private float uiX = 250f;

    private Image _image;
    private int _lastShownObstacleId;

    private Canvas _canva;
    private RectTransform _rectTransform;

    private void Awake()
    {
        EventManager.OnShowObstacleMoveButtonEvent += OnShowObstacleMoveButtonEvent;
        EventManager.OnHideObstacleMoveButtonEvent += OnHideObstacleMoveButtonEvent;
    }

    private void OnDestroy()
    {
        EventManager.OnShowObstacleMoveButtonEvent -= OnShowObstacleMoveButtonEvent;
        EventManager.OnHideObstacleMoveButtonEvent -= OnHideObstacleMoveButtonEvent;
    }

    /// <summary>
    /// Uses _image, _canva and _rectTransform, which Start assigns.
    /// </summary>
    private void OnShowObstacleMoveButtonEvent(EventData e)
    {
        if (Singleton<GameManager>.Instance.Player.LastLevelWinTrigger) return;

        gameObject.SetActive(true);
        Vector3 pos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
        _lastShownObstacleId = (int)e.Data["obstacleId"];

        ClampPositionIntoScreen(pos);

        Color color = _image.color;
        // Cancelling stops a hide fade still in progress, whose completion would otherwise
        // deactivate the button again.
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, color.a, 1f, HIDE_SHOW_BUTTON_TIME)
            .setOnUpdate(delegate (float val)
            {
                color.a = val;
                _image.color = color;
            }
        );
    }

    /// <summary>
    /// Move button's click listener.
    /// </summary>
    public void OnButtonClicked()
    {
        if (Singleton<GameManager>.Instance.Player.LastLevelWinTrigger) return;

        if (_lastShownObstacleId >= 0)
        {
            EventData e = new EventData("OnObstacleMoveButtonClickedEvent");
            e.Data["obstacleId"] = _lastShownObstacleId;
            Singleton<GameManager>.Instance.EventManager.CallOnObstacleMoveButtonClickedEvent(e);
        }
    }

    private void OnHideObstacleMoveButtonEvent(EventData e)
    {
        Color color = _image.color;
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, color.a, 0f, HIDE_SHOW_BUTTON_TIME)
            .setOnUpdate(delegate (float val)
            {
                color.a = val;
                _image.color = color;
            }
        )
            .setOnComplete(delegate ()
            {
                transform.localPosition = STARTING_POSITION;
                gameObject.SetActive(false);
            }
        );

        // Cleared at once, so a click during the fade-out sends nothing.
        _lastShownObstacleId = -1;
    }

    /// <summary>
    /// Keeps the button within half the canvas size minus the margins. On a 1080x1920 canvas the
    /// half size is 540x960, so y is limited to ±760 and x to ±290.
    /// </summary>
    private void ClampPositionIntoScreen(Vector3 pos)
    {
        _rectTransform.anchoredPosition3D = pos;
        Vector2 size = _canva.GetComponent<RectTransform>().sizeDelta / 2;
        if(_rectTransform.anchoredPosition3D.y > size.y - uiY)
        {
            pos.y = size.y - uiY;
        }
        if (_rectTransform.anchoredPosition3D.y < -size.y + uiY)
        {
            pos.y = -size.y + uiY;
        }
        if (_rectTransform.anchoredPosition3D.x > size.x - uiX)
        {
            pos.x = size.x - uiX;
        }
        if (_rectTransform.anchoredPosition3D.x < -size.x + uiX)
        {
            pos.x = -size.x + uiX;
        }

        _rectTransform.anchoredPosition3D = pos;
    }

    private void Start()
    {
        transform.localPosition = STARTING_POSITION;
        _image = GetComponent<Image>();
        Color c = _image.color;
        c.a = 0f;
        _image.color = c;
        _lastShownObstacleId = -1;

        _canva = GetComponentInParent<Canvas>(); // could be saved into a static, but not neccesary
        _rectTransform = GetComponent<RectTransform>();
    }
}
