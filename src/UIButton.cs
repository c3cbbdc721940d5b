/*
 * A button of a form. A click (the Button's onClick, or SendMessage("OnClick")) reaches the
 * `<button name>OnClick` method of the nearest object above it that has one, usually the form, as
 * MainMenuUIController's comment says. Clicks closer together than
 * UIConsts.ANTI_MULTI_CKLICK_TIMEOUT count once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Label writes to the first TMP_Text among the children, inactive ones included, and falls back to
/// a legacy Text. Enable and Disable set a flag that gates OnClick and also the Button's
/// interactable state. OnClick climbs from this object through its parents and sends the handler
/// message at the first object where another behaviour declares that method.
/// </summary>
public class UIButton : MonoBehaviour
{
    /// <summary>
    /// Starting far in the past lets the first click through whatever unscaledTime is at start, as
    /// long as the timeout is shorter.
    /// </summary>
    private float _lastClickTime = -100f;
    private bool _enabled = true;

    public string Label
    {
        set
        {
            TMP_Text tmp = GetComponentInChildren<TMP_Text>(true);
            if (tmp != null)
            {
                tmp.text = value;
                return;
            }
            Text text = GetComponentInChildren<Text>(true);
            if (text != null)
                text.text = value;
        }
    }

    private void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null)
            button.onClick.AddListener(OnClick);
    }

    public void Enable()
    {
        SetEnabled(true);
    }

    public void Disable()
    {
        SetEnabled(false);
    }

    private void SetEnabled(bool value)
    {
        _enabled = value;
        Button button = GetComponent<Button>();
        if (button != null)
            button.interactable = value && UIConsts.ENABLED_INTERACTABLE;
    }

    public bool IsActive()
    {
        return _enabled;
    }

    public void OnClick()
    {
        // Unscaled time keeps the timeout working while time scale is zero. With a 0.5 s timeout,
        // clicks at 10.0 and 10.3 count once.
        if (!_enabled || Time.unscaledTime - _lastClickTime < UIConsts.ANTI_MULTI_CKLICK_TIMEOUT)
            return;
        _lastClickTime = Time.unscaledTime;

        string handler = gameObject.name + "OnClick";
        for (Transform t = transform; t != null; t = t.parent)
        {
            foreach (MonoBehaviour behaviour in t.GetComponents<MonoBehaviour>())
            {
                if (behaviour != this && HasMethod(behaviour.GetType(), handler))
                {
                    // SendMessage calls the handler on every component of that object that has it,
                    // not only the one found.
                    t.gameObject.SendMessage(handler, SendMessageOptions.DontRequireReceiver);
                    return;
                }
            }
        }
        Debug.LogWarning("No " + handler + " above " + gameObject.name);
    }

    private static bool HasMethod(System.Type type, string name)
    {
        const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
            | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
        // DeclaredOnly at each level finds private methods of base classes too; the climb stops
        // before MonoBehaviour.
        for (System.Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (System.Reflection.MethodInfo m in t.GetMethods(flags))
                if (m.Name == name)
                    return true;
        return false;
    }
}
