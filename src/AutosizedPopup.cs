/*
 * A tooltip pop-up whose background fits its text: SetText sizes the pop-up to the text plus a
 * margin (at most _maxWidth wide), ShowPopup and HidePopup fade it in and out through its
 * CanvasGroup, HidePopupForce hides it at once. DirectionX/DirectionY say on which side of its
 * trigger it opens (1 right/up, -1 left/down, 0 centred), ExtraDX/ExtraDY push it further by that
 * share of its own size. It never takes clicks or the pointer.
 */
using TMPro;
using UnityEngine;

public class AutosizedPopup : MonoBehaviour
{
    private const float FADE_TIME = 0.2f;

    public int DirectionX = 0;
    public int DirectionY = 1;
    public float ExtraDX;
    public float ExtraDY;

    [SerializeField] private Vector2 _margin = new Vector2(40f, 30f);
    [SerializeField] private float _minWidth = 120f;
    [SerializeField] private float _maxWidth = 520f;

    private CanvasGroup _group;
    private TextMeshProUGUI _text;

    /// <summary>
    /// The pop-up's label: its child "Text", or else the first TextMeshPro text under it.
    /// </summary>
    public TextMeshProUGUI Text
    {
        get
        {
            if (_text == null)
            {
                Transform label = transform.Find("Text");
                _text = label != null ? label.GetComponent<TextMeshProUGUI>() : null;
                if (_text == null)
                    _text = GetComponentInChildren<TextMeshProUGUI>(true);
            }
            return _text;
        }
    }

    private CanvasGroup Group
    {
        get
        {
            if (_group == null)
            {
                _group = GetComponent<CanvasGroup>();
                if (_group == null)
                    _group = gameObject.AddComponent<CanvasGroup>();
            }
            return _group;
        }
    }

    private void Awake()
    {
        Group.blocksRaycasts = false;
        Group.interactable = false;
    }

    public void SetText(string text)
    {
        Text.text = text;

        RectTransform rect = transform as RectTransform;
        if (rect != null)
            rect.sizeDelta = new Vector2(
                Mathf.Clamp(Text.preferredWidth + _margin.x, _minWidth, _maxWidth),
                Text.preferredHeight + _margin.y);
    }

    public void ShowPopup()
    {
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        LeanTween.cancel(gameObject);
        Helpers.FadeInCanvasGroup(gameObject, Group, FADE_TIME, true);
    }

    public void HidePopup()
    {
        if (!gameObject.activeInHierarchy)
        {
            HidePopupForce();
            return;
        }
        LeanTween.cancel(gameObject);
        Helpers.FadeOutCanvasGroup(gameObject, Group, FADE_TIME, true);
    }

    public void HidePopupForce()
    {
        LeanTween.cancel(gameObject);
        Group.alpha = 0f;
    }
}
