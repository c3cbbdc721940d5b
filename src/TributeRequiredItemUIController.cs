/*
 * Displays one required-item row: it sets the label and, when the item is done, shows the image 10
 * units past the text's preferred width. State exposes the done flag that IsComplete reads.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TributeRequiredItemUIController : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _label;
    [SerializeField]
    private Image _image;

    private bool _state;
    public bool State
    {
        get
        {
            return _state;
        }
    }

    public void Init(string txt, bool state)
    {
        _state = state;
        _image.enabled = _state;
        _label.text = txt;
        if(_state)
        {
            _image.rectTransform.anchoredPosition = new Vector2(_label.preferredWidth + 10, 0);
        }
    }
}
