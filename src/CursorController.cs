/*
 * Draws a custom cursor on a UI canvas. Start creates a "Cursor" container under this object with
 * an inactive sunburst rod inside it, then subscribes to cursor events. Each frame Update moves
 * the container to the mouse, converted to canvas coordinates, unless the cursor is stuck. While
 * stuck, only update events that carry positions move it. Set and remove events add or destroy
 * named cursor prefabs inside the container, and the smash event swings the latest one.
 */
using UnityEngine;
using UnityEngine.UI;

public class CursorController : MonoBehaviour
{
    private GameObject _cursorContainer;
    private GameObject _cursor;
    private GameObject _dowsonRod;
    private CanvasGroup _dowsonRodCanvas;
    private Canvas _canvas;
    /// <summary>
    /// Screen-space offset added to the mouse position; set to one cell height upward for power-up
    /// cursors, zero otherwise.
    /// </summary>
    private Vector3 _cursorDelta;
    /// <summary>
    /// When true, Update stops following the mouse and the container keeps the last position it was
    /// given.
    /// </summary>
    private bool _cursorStucked;

    private void Start()
    {
        _cursorStucked = false;
        _cursorDelta = Vector3.zero;

        // Looks from the parent upward, so the canvas may sit on the parent itself or on any
        // ancestor.
        _canvas = transform.parent.GetComponentInParent<Canvas>();
        _cursor = null;
        _cursorContainer = new GameObject();
        _cursorContainer.name = "Cursor";
        _cursorContainer.transform.SetParent(transform, false);

        GameObject pref = Resources.Load("Prefabs/Effects/Sunburst/SunburstCursor", typeof(GameObject)) as GameObject;
        _dowsonRod = Instantiate(pref);
        _dowsonRod.transform.SetParent(_cursorContainer.transform, false);
        _dowsonRodCanvas = _dowsonRod.GetComponent<CanvasGroup>();
        _dowsonRod.SetActive(false);

        EventManager.OnSetMatch3Cursor += OnSetMatch3Cursor;
        EventManager.OnRemoveMatch3Cursor += OnRemoveMatch3Cursor;
        EventManager.OnPlaySmashAnim += OnPlaySmashAnim;

        EventManager.OnDownsonRodEvent += OnDownsonRodEvent;
        EventManager.OnChangeCursorSystemCustom += OnChangeCursorSystemCustom;
        EventManager.OnUpdateMatch3Cursor += OnUpdateMatch3Cursor;
        // Applies the default rod scale and offset once at start, as if a non-custom cursor event
        // had arrived.
        EventData e = new EventData("");
        e.Data["custom"] = false;
        OnChangeCursorSystemCustom(e);
    }

    private void OnDestroy()
    {
        EventManager.OnUpdateMatch3Cursor -= OnUpdateMatch3Cursor;
        EventManager.OnPlaySmashAnim -= OnPlaySmashAnim;
        EventManager.OnSetMatch3Cursor -= OnSetMatch3Cursor;
        EventManager.OnRemoveMatch3Cursor -= OnRemoveMatch3Cursor;
        EventManager.OnDownsonRodEvent -= OnDownsonRodEvent;
        EventManager.OnChangeCursorSystemCustom -= OnChangeCursorSystemCustom;
    }

    private void OnChangeCursorSystemCustom(EventData data)
    {
        // A non-custom cursor gets a 0.6-scale rod at (7, -15); a custom one gets full scale at
        // (23, -38).
        if ((bool)data.Data["custom"] == false)
        {
            _dowsonRod.transform.localScale = new Vector3(0.6f, 0.6f, 1);
            _dowsonRod.transform.localPosition = new Vector3(7, -15, 0f);
        }
        else
        {
            _dowsonRod.transform.localScale = new Vector3(1f, 1f, 1);
            _dowsonRod.transform.localPosition = new Vector3(23, -38, 0f);
        }
    }

    private void OnDownsonRodEvent(EventData e)
    {
        object alpha;
        // Fades from the current alpha to the requested one over 0.1 s, after cancelling any fade
        // still running.
        if (e.Data.TryGetValue("alpha",out alpha))
        {
            float dRodAlpha = (float)alpha;
            LeanTween.cancel(_dowsonRod);
            LeanTween.value(_dowsonRod, _dowsonRodCanvas.alpha, dRodAlpha, 0.1f).setOnUpdate((float val) =>
            {
                _dowsonRodCanvas.alpha = val;
            });
        }
        if (e.Data.ContainsKey("disable"))
        {
            _dowsonRod.SetActive(false);
        }
        // Checked after "disable", so an event carrying both keys leaves the rod active.
        if(e.Data.ContainsKey("enable"))
        {
            _dowsonRod.SetActive(true);
        }
    }

    private void OnPlaySmashAnim(EventData e)
    {
        if (_cursor != null)
        {
            // Swings to 350° on Z and then back to 270°, 0.08 s each; nothing happens when no
            // cursor is set.
            LeanTween.rotateZ(_cursor, 350f, 0.08f).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
            {
                LeanTween.rotateZ(_cursor, 270, 0.08f).setEase(LeanTweenType.easeInOutSine);
            });
        }
    }

    private void OnUpdateMatch3Cursor(EventData e)
    {
        if (e.Data.ContainsKey("stucked"))
        {
            _cursorStucked = (bool)e.Data["stucked"];
        }
        if (e.Data.ContainsKey("posX"))
        {
            // A "posX" entry must come with "posY", and both must be boxed floats.
            _cursorContainer.transform.localPosition = new Vector3((float)e.Data["posX"], (float)e.Data["posY"], 0);
        }
    }

    private void OnSetMatch3Cursor(EventData e)
    {
        string cursor = e.Data["cursor"].ToString();
        // The prefab is loaded from Resources by the name passed in the event.
        GameObject pref = Resources.Load("Prefabs/UI/match_3_cursors/" + cursor, typeof(GameObject)) as GameObject;

        // Each call adds a new instance, and `_cursor` refers only to the latest; earlier ones
        // stay until removed by name.
        _cursor = Instantiate(pref, pref.transform.position, pref.transform.rotation);
        _cursor.transform.SetParent(_cursorContainer.transform, false);
        // Last sibling draws above the rod and other children of the container.
        _cursor.transform.SetAsLastSibling();
        // The instance is named after the prefab key so that OnRemoveMatch3Cursor can find it with
        // transform.Find.
        _cursor.name = cursor;
        if (e.Data.ContainsKey("powerup"))
        {
            _cursorDelta = new Vector3(0f, MatchConsts.CELL_SIZE.y, 0f);
            Vector3 s = _cursor.transform.localScale;
            // Scales inversely with camera zoom plus 0.1, uniformly in X and Y, e.g. a camera
            // zoomed out to twice the default size gives 0.5 + 0.1 = 0.6.
            s.y = BoardCameraScaler.DEFAULT_CAMERA_SIZE / Camera.main.orthographicSize;
            s.y += 0.1f;
            s.x = s.y;

            _cursor.transform.localScale = s;

            // Power-up events must also carry a boxed bool "stucked", or the cast throws.
            if ((bool)e.Data["stucked"])
                _cursorStucked = true;
            else
                _cursorStucked = false;
        }
        else
        {
            _cursorDelta = Vector3.zero;
        }

        if (e.Data.ContainsKey("hide_original"))
        {
            // Clears the custom hardware cursor and hides the system pointer while the prefab
            // cursor is shown.
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            Cursor.visible = false;
        }
    }

    private void OnRemoveMatch3Cursor(EventData e)
    {
        if (e.Data.ContainsKey("cursor"))
        {
            string cursor = e.Data["cursor"].ToString();
            // Find with a plain name searches only direct children of the container; if several
            // share the name, only the first found is destroyed.
            Transform t = _cursorContainer.transform.Find(cursor);
            if (t != null)
            {
                GameObject obj = t.gameObject;
                if (obj != null)
                    Destroy(obj);
            }

            if (e.Data.ContainsKey("show_original"))
            {
                Cursor.visible = true;
            }
        }

        // Cleared even when no name was given, so the smash animation stops targeting any
        // instance.
        _cursor = null; 
    }

    public void AttachToCursor(GameObject obj)
    {
        // SetParent keeps the object's world position, so it joins the container without jumping.
        obj.transform.SetParent(_cursorContainer.transform);
    }

    private void SetCursorPosition(Vector3 mousePos)
    {
        // Converts the screen point to viewport 0 to 1, then to canvas size, then shifts by the
        // pivot. E.g. a 1920×1080 canvas with pivot (0.5, 0.5) maps viewport (0.75, 0.5) to (480,
        // 0). The Vector2 conversion drops the mouse's z.
        Vector2 pos = mousePos + _cursorDelta;
        Vector3 screenPoint = _canvas.worldCamera.ScreenToViewportPoint(pos);
        RectTransform canvasRectTransform = _canvas.GetComponent<RectTransform>();
        screenPoint.x *= canvasRectTransform.sizeDelta.x;
        screenPoint.y *= canvasRectTransform.sizeDelta.y;
        screenPoint.x -= (canvasRectTransform.sizeDelta.x * canvasRectTransform.pivot.x);
        screenPoint.y -= (canvasRectTransform.sizeDelta.y * canvasRectTransform.pivot.y);
        screenPoint.z = 10;
        _cursorContainer.transform.localPosition = screenPoint;
    }

    void Update()
    {
        // While stuck, the position comes only from OnUpdateMatch3Cursor events.
        if (!_cursorStucked)
            SetCursorPosition(Input.mousePosition);
    }
}
