/*
 * Creates a new user profile. Awake finds the controls and wires the input field, and OpenForm
 * with Refill resets the form for either a forced or an optional creation. Every edit rechecks the
 * name against the saved users to enable the matching OK button. Pressing OK adds and selects the
 * user, stores the chosen avatar, removes the "default" profile and saves. After a successful
 * save, the village scene is loaded and, when creation is not forced, the user selection window is
 * requested.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NewUserWindowUIController : BaseUIController
{
    /// <summary>
    /// AInputField and _input both point at NewUserWindowFon/InputField; Refill sets the first, and
    /// Awake wires events on the second.
    /// </summary>
    private TMP_InputField AInputField { get; set; }
    private TMP_InputField _input { get; set; }
    private GameObject _button_ok;
    private GameObject _button_ok_force;
    private GameObject _button_cancel;
    private AvatarPicker _avatarPicker;
    private GameObject _inputButton;

    /// <summary>
    /// Forced mode hides Cancel, uses the separate force OK button and skips reopening the user
    /// selection window.
    /// </summary>
    private bool _isForce;
    private bool _caretFixed { get; set; }
    private Transform _notAvailableText;
    private TextMeshProUGUI _Placeholder;

    public override bool OpenForm(EventData e)
    {
        // The event must carry an "isforce" bool.
        _isForce = (bool)e.Data["isforce"];
        gameObject.SetActive(true);
        Refill();
        // The input button is hidden and the field is focused so typing can start at once.
        _inputButton.SetActive(false);
        AInputField.enabled = true;
        AInputField.Select();
        return true;
    }

    private void Disable()
    {
    }

    private void Enable()
    {
    }

    private void Refill()
    {
        Transform parent = transform.Find("NewUserWindowFon");
        AInputField = parent.Find("InputField").GetComponent<TMP_InputField>();

        if (_inputButton == null)
        {
            _inputButton = parent.transform.Find("InputButton").gameObject;
        }
        // Both OK buttons are hidden, then only the one for the current mode is shown, disabled
        // until a valid name is typed.
        _button_ok.SetActive(false);
        _button_ok_force.SetActive(false);

        if (_isForce)
        {
            _button_cancel.SetActive(false);
            _button_ok_force.SetActive(true);
            _button_ok_force.GetComponent<UIButton>().Disable();
        }
        else
        {
            _button_cancel.SetActive(true);
            _button_ok.SetActive(true);
            _button_ok.GetComponent<UIButton>().Disable();
        }

        _Placeholder.text = Localer.GetText("NewUserPlaceholder");

        AInputField.text = "";
        // Names longer than MapConsts.USER_NAME_MAX_LENGTH cannot be entered.
        AInputField.characterLimit = MapConsts.USER_NAME_MAX_LENGTH;
        AInputField.Select();
        _notAvailableText.GetComponent<TextMeshProUGUI>().text = Localer.GetText("NotAvailableUserName");

        _avatarPicker.ResetPicker();
    }

    private void Awake()
    {
        _button_ok = transform.Find("NewUserButtonOk").gameObject;
        _button_ok_force = transform.Find("NewUserButtonOkForce").gameObject;
        _button_cancel = transform.Find("NewUserButtonCancel").gameObject;
        _notAvailableText = transform.Find("NewUserWindowFon").Find("NotAvailableText");
        _notAvailableText.gameObject.SetActive(false);
        
        _avatarPicker = transform.Find("AvatarPicker").GetComponent<AvatarPicker>();

        _input = transform.Find("NewUserWindowFon").Find("InputField").GetComponent<TMP_InputField>();
        TMP_InputField.SubmitEvent submitEvent = new TMP_InputField.SubmitEvent();
        // New event objects replace whatever listeners the field had, so only these handlers run.
        submitEvent.AddListener(InputWindowOnEndEdit);
        _input.onEndEdit = submitEvent;
        TMP_InputField.OnChangeEvent onChangeEvent = new TMP_InputField.OnChangeEvent();
        onChangeEvent.AddListener(InputWindowOnValueChanged);
        _input.onValueChanged = onChangeEvent;
        // Update turns the placeholder on and off, and Refill gives it localized text.
        _Placeholder = _input.transform.Find("Text Area/Placeholder").GetComponent<TextMeshProUGUI>();
        _caretFixed = false;
        if (Dynamic == false)
            gameObject.SetActive(false);
    }

    private void FixCarret()
    {
        if (_caretFixed)
            return;

        Transform carretTransform = _input.transform.Find("InputField Input Caret");

        Vector3 pos = carretTransform.localPosition;
        pos.y = pos.y + 13;
        carretTransform.localPosition = pos;

        _caretFixed = true;
    }

    private void InputWindowOnEndEdit(string value)
    {
    }

    private void InputWindowOnValueChanged(string value)
    {
        // On each edit, the OK button for the current mode follows the result of the name check.
        if (IsAvailableName(value))
        {
            if (_isForce)
                _button_ok_force.GetComponent<UIButton>().Enable();
            else
                _button_ok.GetComponent<UIButton>().Enable();
        }
        else
        {
            if (_isForce)
                _button_ok_force.GetComponent<UIButton>().Disable();
            else
                _button_ok.GetComponent<UIButton>().Disable();
        }
    }

    private bool IsAvailableName(string name)
    {
        // The warning is cleared first so that it stays visible only for a name that is taken.
        _notAvailableText.gameObject.SetActive(false);

        // Empty and "default" are rejected without the warning; "default" is the profile that OK
        // removes.
        if (name == "" || name == "default") return false;

        foreach (KeyValuePair<string, UserData> entry in Singleton<GameManager>.Instance.Settings.Users)
        {
            // The comparison is exact and case-sensitive: with a user "Player1", "Player1" is
            // refused and "player1" is accepted.
            if (entry.Key == name)
            {
                _notAvailableText.gameObject.SetActive(true);
                return false;
            }
        }
        return true;
    }

    void NewUserButtonOkOnClick()
    {
        Hide();

        string name = AInputField.text;

        // ChangeUser must come before AvatarId is set, so that the avatar goes to the new profile
        // and not the previous one.
        Singleton<GameManager>.Instance.Settings.AddUser(name);

        Singleton<GameManager>.Instance.Settings.ChangeUser(name);
        Singleton<GameManager>.Instance.Settings.SetCustomCursor();
        Singleton<GameManager>.Instance.Settings.User.AvatarId = _avatarPicker.AvatarId;

        // The default profile is removed after the switch, so the profile being deleted is not the
        // current one.
        Singleton<GameManager>.Instance.Settings.RemoveUser("default");
        // The user event, the scene change and the selection window follow only a successful save;
        // a failure is only logged.
        Singleton<GameManager>.Instance.Settings.Save((success) => {
            if (success)
            {
                EventData eventData = new EventData("OnUserChangedEvent");
                Singleton<GameManager>.Instance.EventManager.CallOnUserChangedEvent(eventData);

                PlayClick();

                if (!_isForce)
                {
                    EventData newFormData = new EventData("OnOpenFormNeededEvent");
                    newFormData.Data["form"] = UIConsts.FORM_ID.USER_SELECTION_WINDOW;
                    Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(newFormData);
                }
            }
            else
            {
                Debug.LogError("Success=false");
            }
        }, true);
    }

    void NewUserButtonOkForceOnClick()
    {
        NewUserButtonOkOnClick();
    }

    void NewUserButtonCancelOnClick()
    {
        Hide();
        if (!_isForce)
        {
            EventData newFormData = new EventData("OnOpenFormNeededEvent");
            newFormData.Data["form"] = UIConsts.FORM_ID.USER_SELECTION_WINDOW;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(newFormData);
        }
    }

    public override void ReInit()
    {
        base.ReInit();
    }

    void Update()
    {
        // Runs only while this window is the active one.
        if (GameFlow.CurrentActiveWindowId != UIConsts.FORM_ID.NEW_USER_WINDOW)
            return;

        if (AInputField.text == "")
        {
            _Placeholder.enabled = true;
        }
        else
        {
            _Placeholder.enabled = false;
        }

        // Return acts like pressing whichever OK button is visible and enabled.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            if (_button_ok.activeSelf && _button_ok.GetComponent<UIButton>().IsActive())
                _button_ok.SendMessage("OnClick");
            else if (_button_ok_force.activeSelf && _button_ok_force.GetComponent<UIButton>().IsActive())
                _button_ok_force.SendMessage("OnClick");
        }
    }

    private void InputButtonOnClick()
    {
        _inputButton.SetActive(false);
        AInputField.enabled = true;
        AInputField.Select();
    }

    public void PlayClick()
    {
        // The "default" profile does not enter the village.
        if (Singleton<GameManager>.Instance.Settings.User.Name == "default") return;

        // EnterTheGameAmount counts once per cold start; clearing ColdStart keeps later calls from
        // counting again.
        if( Singleton<GameManager>.Instance.ColdStart)
        {
            Singleton<GameManager>.Instance.Player.EnterTheGameAmount++;
        }

        Singleton<GameManager>.Instance.ColdStart = false;
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.VILLAGE);
    }
}
