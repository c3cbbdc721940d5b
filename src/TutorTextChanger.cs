/*
 * Sets this object's TextMeshPro label at Start to the localized text for TextId, with "{ct}"
 * replaced by the localized "tap".
 */
using UnityEngine;

using TMPro;


public class TutorTextChanger : MonoBehaviour
{
    public string TextId;

    private void Start()
    {
        var textStr = Localer.GetText(TextId);
        textStr = textStr.Replace("{ct}", Localer.GetText("tap"));
        transform.GetComponent<TextMeshProUGUI>().text = textStr;
    }
}
