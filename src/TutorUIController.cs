/*
 * The tutor form: an overlay over the scene's UI that shows the hints Tutorials asks for. A hint
 * (view Prefabs/UI/tutor/TutorHint) holds the hint's text (the localized text of its item's
 * Name, or of its id; "{ct}" reads as the word for a tap, "{0}" as the request's name), an
 * optional arrow and a close button; it stands beside the object it points at (on the side its
 * item's Align names, above by default), or at its place, and follows the object while both
 * live. It closes on its button, on any click when its item says so, and with its object when
 * asked to; it is hidden while Tutorials is paused. The form is shown while it holds hints and
 * takes no clicks itself.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorUIController : BaseUIController
{
    private const string HINT_VIEW = "Prefabs/UI/tutor/TutorHint";
    private const float FADE_TIME = 0.25f;
    private const float ARROW_GAP = 40f;
    private const float CLICK_GUARD_TIME = 0.5f;

    private readonly Dictionary<Tutorials.ShownTutorial, float> _shownTimes = new Dictionary<Tutorials.ShownTutorial, float>();

    private void Start()
    {
        if (!Dynamic)
            Refresh();
    }

    public override void Show()
    {
        gameObject.SetActive(true);
        Active = true;
    }

    public override void Hide()
    {
        Active = false;
        gameObject.SetActive(false);
    }

    public void ShowTutorial(Tutorials.ShownTutorial shown)
    {
        Show();

        Transform parent = shown.Parent != null ? shown.Parent : transform;
        GameObject hint = Instantiate(Resources.Load<GameObject>(HINT_VIEW), parent, false);
        hint.name = "TutorHint_" + shown.Id;
        shown.Hint = hint;
        _shownTimes[shown] = Time.unscaledTime;

        string key = string.IsNullOrEmpty(shown.Item.Name) ? shown.Id : shown.Item.Name;
        string text = Localer.GetText(key).Replace("{ct}", Localer.GetText("tap"));
        if (shown.Name != null)
            text = text.Replace("{0}", shown.Name);
        hint.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = text;

        Transform close = hint.transform.Find("ButtonClose");
        if (close != null)
            close.GetComponent<Button>().onClick.AddListener(() => Tutorials.Instance.Close(shown.Id, false));

        SetArrow(shown);
        Place(shown);

        CanvasGroup group = hint.GetComponent<CanvasGroup>();
        group.alpha = 0f;
        Helpers.FadeInCanvasGroup(hint, group, FADE_TIME, true).setDelay(shown.Item.Delay);

        Refresh();
    }

    public void RemoveHint(Tutorials.ShownTutorial shown)
    {
        _shownTimes.Remove(shown);
        if (shown.Hint != null)
            Destroy(shown.Hint);
        shown.Hint = null;
        Refresh();
    }

    /// <summary>
    /// Shows the form while it holds hints and Tutorials is not paused; hints placed elsewhere
    /// hide with it.
    /// </summary>
    public void Refresh()
    {
        bool paused = Tutorials.Instance.Paused;
        bool any = false;
        foreach (Tutorials.ShownTutorial shown in Tutorials.Instance.CurrentTutorials)
        {
            if (shown.Form != this)
                continue;
            any = true;
            if (shown.Hint != null)
                shown.Hint.SetActive(!paused);
        }

        if (any && !paused)
            Show();
        else
            Hide();
    }

    private void Update()
    {
        bool click = Input.GetMouseButtonDown(0);
        foreach (Tutorials.ShownTutorial shown in new List<Tutorials.ShownTutorial>(Tutorials.Instance.CurrentTutorials))
        {
            if (shown.Form != this)
                continue;

            if (shown.Hint == null)
            {
                // Its parent took it away.
                Tutorials.Instance.Close(shown.Id, true);
            }
            else if (shown.DestroyWithObject && shown.HasTarget && shown.Target == null)
            {
                Tutorials.Instance.Close(shown.Id, false);
            }
            else if (click && shown.Item.CloseOnAnyClick && Time.unscaledTime - _shownTimes[shown] > CLICK_GUARD_TIME + shown.Item.Delay)
            {
                Tutorials.Instance.Close(shown.Id, false);
            }
            else
            {
                Place(shown);
            }
        }
    }

    private void Place(Tutorials.ShownTutorial shown)
    {
        if (shown.HasTarget && shown.Target == null)
            return;
        RectTransform hint = (RectTransform)shown.Hint.transform;
        RectTransform parent = hint.parent as RectTransform;

        Vector2 position = shown.Position;
        if (shown.Target != null && parent != null)
            position = LocalPointOf(shown.Target, parent) + AlignDirection(shown.Item.Align) * ArrowDistance(hint, shown.Item.Align);
        position += shown.Offset + shown.Item.Offset;

        if (!shown.Item.IgnoreClamp && parent == myRect)
        {
            Vector2 room = (parent.rect.size - hint.rect.size) / 2f;
            position.x = Mathf.Clamp(position.x, -room.x, room.x);
            position.y = Mathf.Clamp(position.y, -room.y, room.y);
        }
        hint.localPosition = new Vector3(position.x, position.y, 0f);
    }

    /// <summary>
    /// The arrow sits on the hint's edge that faces the object and points at it (the art points
    /// down); the item's Rotation, when set, turns it instead.
    /// </summary>
    private void SetArrow(Tutorials.ShownTutorial shown)
    {
        Transform arrow = shown.Hint.transform.Find("Arrow");
        if (arrow == null)
            return;
        bool visible = shown.Item.IsArrow && shown.Target != null;
        arrow.gameObject.SetActive(visible);
        if (!visible)
            return;

        RectTransform hint = (RectTransform)shown.Hint.transform;
        Vector2 toTarget = -AlignDirection(shown.Item.Align);
        arrow.localPosition = new Vector3(toTarget.x * hint.rect.width / 2f, toTarget.y * hint.rect.height / 2f, 0f);
        float angle = shown.Item.Rotation >= 0 ? shown.Item.Rotation : Mathf.Atan2(toTarget.y, toTarget.x) * Mathf.Rad2Deg + 90f;
        arrow.localEulerAngles = new Vector3(0f, 0f, angle);
    }

    private static Vector2 AlignDirection(string align)
    {
        switch (align)
        {
            case "left": return Vector2.left;
            case "right": return Vector2.right;
            case "bottom": return Vector2.down;
            default: return Vector2.up;
        }
    }

    private static float ArrowDistance(RectTransform hint, string align)
    {
        bool sideways = align == "left" || align == "right";
        return (sideways ? hint.rect.width : hint.rect.height) / 2f + ARROW_GAP;
    }

    /// <summary>
    /// Where the object stands in the rect's local space: a UI object through its canvas' camera,
    /// any other through the main camera.
    /// </summary>
    private static Vector2 LocalPointOf(GameObject target, RectTransform rect)
    {
        Canvas targetCanvas = target.GetComponentInParent<Canvas>();
        Vector2 screen;
        if (target.transform is RectTransform && targetCanvas != null)
            screen = RectTransformUtility.WorldToScreenPoint(CanvasCamera(targetCanvas), target.transform.position);
        else if (Camera.main != null)
            screen = Camera.main.WorldToScreenPoint(target.transform.position);
        else
            screen = target.transform.position;

        Canvas rectCanvas = rect.GetComponentInParent<Canvas>();
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screen, rectCanvas == null ? null : CanvasCamera(rectCanvas), out local);
        return local;
    }

    private static Camera CanvasCamera(Canvas canvas)
    {
        Canvas root = canvas.rootCanvas;
        return root.renderMode == RenderMode.ScreenSpaceOverlay ? null : root.worldCamera;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Tutorials.Instance.OnFormDestroyed(this);
    }
}
