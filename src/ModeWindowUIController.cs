/*
 * Lets the player pick a play mode. The checkbox mirrors and writes the user's AlwaysMode setting.
 * The timed and moves buttons set the player's TimedMode, send an OnModeSelect event and close the
 * window, which also restarts the player's timer.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ModeWindowUIController : BaseUIController
{
    private Toggle _checkBox;
    public Toggle CheckboxmodeSelector
    {
        // Looks the toggle up by child name on first use and caches it.
        get
        {
            if (_checkBox == null)
            {
                _checkBox = HelperFunctions.GetChildGameObject(gameObject, "Checkbox_ModeSelector").GetComponent<Toggle>();
            }
            return _checkBox;
        }
    }

    public override bool OpenForm(EventData e)
    {
        CheckboxmodeSelector.isOn = Singleton<GameManager>.Instance.Player.AlwaysMode;
        // Removing the listener before adding it keeps a single subscription when the form is
        // opened again.
        CheckboxmodeSelector.onValueChanged.RemoveListener(OnModeSetValueChanged);
        CheckboxmodeSelector.onValueChanged.AddListener(OnModeSetValueChanged);
        return true;
    }

    public void TimedButtonOnClick()
    {
        Singleton<GameManager>.Instance.Player.TimedMode = true;
        SendModeSignalToMatch3Controller();
        Hide();
    }

    public void MovesButtonOnClick()
    {
        Singleton<GameManager>.Instance.Player.TimedMode = false;
        SendModeSignalToMatch3Controller();
        Hide();
    }

    public override void Hide()
    {
        base.Hide();
        // Every close, from either button, clears TimeStop.
        Singleton<GameManager>.Instance.Player.TimeStop = false;
    }

    private void SendModeSignalToMatch3Controller()
    {
        EventData eventData = new EventData("OnModeSelect");
        eventData.Data["mode"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnModeSelect(eventData);
    }

    private void OnModeSetValueChanged(bool value)
    {
        Singleton<GameManager>.Instance.Settings.User.AlwaysMode = value;
    }

    void Update()
    {
    }
}
