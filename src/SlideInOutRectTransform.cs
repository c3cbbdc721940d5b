/*
 * Moves or fades a UI element out and back in response to global slide-out and slide-in events. It
 * remembers the position and alpha from before sliding out so that sliding in can restore them.
 * The _slidedOut flag gates both directions: slide-out acts only when it is false, and slide-in
 * only when it is true. A slide-out event carrying a "force" key jumps straight to
 * _slideOutPosition with no tween.
 */
using UnityEngine;

public class SlideInOutRectTransform : MonoBehaviour
{
    private enum SlideType
    {
        /// <summary>
        /// With None, neither tween branch runs, so only the flag changes.
        /// </summary>
        None = -1,
        Slide,
        Fade,
        SlideAndFade
    }

    [SerializeField]
    private SlideInOutRectTransform.SlideType _slideType;
    [SerializeField]
    private Vector2 _slideOutPosition;

    private bool _slidedOut;
    private Vector2 _beforeSlideOutPosition;
    private float _beforeSlideInOutAlpha;

    private RectTransform _rectTransform;
    private CanvasGroup _canvasGroup;

    /// <summary>
    /// Looks the component up on first use and caches it. The CanvasGroup getter can return null
    /// when none exists, which disables fading.
    /// </summary>
    private RectTransform myRect
    {
        get
        {
            if (_rectTransform == null)
                _rectTransform = gameObject.GetComponent<RectTransform>();
            return _rectTransform;
        }
        set
        {
            _rectTransform = value;
        }
    }

    private CanvasGroup myCanvasGroup
    {
        get
        {
            if (_canvasGroup == null)
                _canvasGroup = gameObject.GetComponent<CanvasGroup>();
            return _canvasGroup;
        }
        set
        {
            _canvasGroup = value;
        }
    }

    protected virtual void Awake()
    {
        // Subscribed for the object's whole lifetime and removed in OnDestroy, because the events
        // are static.
        EventManager.OnSlideInPanelsEvent += OnSlideInPanelsEvent;
        EventManager.OnSlideOutPanelsEvent += OnSlideOutPanelsEvent;
    }

    protected virtual void OnDestroy()
    {
        EventManager.OnSlideInPanelsEvent -= OnSlideInPanelsEvent;
        EventManager.OnSlideOutPanelsEvent -= OnSlideOutPanelsEvent;
    }

    private void OnSlideInPanelsEvent(EventData ob = null)
    {
        if (_slidedOut)
            SlideIn();
    }

    private void OnSlideOutPanelsEvent(EventData ob = null)
    {
        if (ob != null && ob.Data.ContainsKey("force"))
        {
            // The position and alpha are saved only if the element is not already out. A second
            // forced slide-out would otherwise record the out position as the one to return to.
            // The forced path ignores _slideType and leaves alpha unchanged.
            if (!_slidedOut)
            {
                _beforeSlideOutPosition = myRect.anchoredPosition;
                if (myCanvasGroup != null)
                    _beforeSlideInOutAlpha = myCanvasGroup.alpha;
            }
            myRect.anchoredPosition = _slideOutPosition;
            _slidedOut = true;
        }
        else
        {
            if (!_slidedOut)
                SlideOut();
        }
    }

    public bool SlidedOut
    {
        get
        {
            return _slidedOut;
        }
    }

    private void SlideIn()
    {
        _slidedOut = false;
        // Cancels tweens still running on this object, such as an unfinished slide-out, so they do
        // not fight the slide-in.
        LeanTween.cancel(gameObject);
        if (_slideType == SlideType.Slide || _slideType == SlideType.SlideAndFade)
        {
            if (myRect != null)
            {
                LeanTween.move(myRect, _beforeSlideOutPosition, UIConsts.SHOW_TWEEN_TIME);
            }
        }
        if (_slideType == SlideType.Fade || _slideType == SlideType.SlideAndFade)
        {
            if (myCanvasGroup != null)
            {
                // Fades from the current alpha back to the saved one, and sets it exactly on
                // completion.
                LeanTween.value(this.gameObject, myCanvasGroup.alpha, _beforeSlideInOutAlpha, UIConsts.SHOW_TWEEN_TIME).
                                setOnUpdate<float>((float val) =>
                                {
                                    myCanvasGroup.alpha = val;
                                }).setOnComplete(() =>
                                {
                                    myCanvasGroup.alpha = _beforeSlideInOutAlpha;
                                });
            }
        }
    }

    private void SlideOut()
    {
        if (!_slidedOut)
        {
            // The flag is set before the tweens start, so repeated slide-out events during the
            // tween are ignored.
            _slidedOut = true;
            if (_slideType == SlideType.Slide || _slideType == SlideType.SlideAndFade)
            {
                if (myRect != null)
                {
                    _beforeSlideOutPosition = myRect.anchoredPosition;
                    LeanTween.move(myRect, _slideOutPosition, UIConsts.HIDE_TWEEN_TIME).setOnComplete(() =>
                        {
                            _slidedOut = true;
                        });
                }
            }
            if (_slideType == SlideType.Fade || _slideType == SlideType.SlideAndFade)
            {
                if (myCanvasGroup != null)
                {
                    _beforeSlideInOutAlpha = myCanvasGroup.alpha;

                    // The fade-out uses SHOW_TWEEN_TIME, while the move uses HIDE_TWEEN_TIME.
                    LeanTween.value(gameObject, _beforeSlideInOutAlpha, 0f, UIConsts.SHOW_TWEEN_TIME).
                          setOnUpdate<float>((float val) =>
                          {
                              myCanvasGroup.alpha = val;
                          }).setOnComplete(() =>
                          {
                              myCanvasGroup.alpha = 0f;
                              _slidedOut = true;
                          });
                }
            }
        }
    }
}
