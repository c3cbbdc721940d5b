/*
 * The confirm window: a question or a message with Yes/No or OK. OpenForm takes Data["type"],
 * Data["parameter"] and the optional callbacks callbackYes, callbackNo and callback (a UnityAction
 * run on any answer, or a Transform told OnDialogClosed). The types:
 *  - information_dialog: the parameter as a message with OK (callbackYes);
 *  - confirmation_dialog, watch_AD: the parameter as a question, Yes/No run the callbacks;
 *  - delete_user: deletes the profile named by the parameter on Yes and saves; another profile
 *    becomes current when it was the current one ("default" when none is left, and the new-user
 *    window opens); otherwise the profile list opens again;
 *  - confirm_abandon: Yes drops the saved level and starts the chosen one from its play window
 *    (parameter "cave" for the special play window), No goes back to that window;
 *  - confirm_adforpowerup: Yes shows a rewarded ad that gives a power-up refill, then (as on No)
 *    the level starts;
 *  - confirm_restart: Yes spends a life and restarts the level at once;
 *  - confirm_quit: Yes saves the level in play and goes back to the village.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class ConfirmWindowUIController : BaseUIController
{
    private string _type;
    private string _parameter;
    private UnityAction _callbackYes;
    private UnityAction _callbackNo;
    private object _callback;

    private TextMeshProUGUI _caption;
    private GameObject _buttonYes;
    private GameObject _buttonNo;
    private GameObject _buttonOk;

    protected override void Awake()
    {
        base.Awake();
        _caption = transform.Find("ConfirmWindowFon/CaptionText").GetComponent<TextMeshProUGUI>();
        _buttonYes = transform.Find("ButtonYes").gameObject;
        _buttonNo = transform.Find("ButtonNo").gameObject;
        _buttonOk = transform.Find("ButtonOk").gameObject;
    }

    private void Start()
    {
        if (!Dynamic && !Active)
            gameObject.SetActive(false);
    }

    private void Update()
    {
        UpdateInput();
    }

    public override bool OpenForm(EventData e)
    {
        TryRescale();

        _type = e.Data.ContainsKey("type") ? (string)e.Data["type"] : "information_dialog";
        _parameter = e.Data.ContainsKey("parameter") ? (string)e.Data["parameter"] : "";
        _callbackYes = e.Data.ContainsKey("callbackYes") ? (UnityAction)e.Data["callbackYes"] : null;
        _callbackNo = e.Data.ContainsKey("callbackNo") ? (UnityAction)e.Data["callbackNo"] : null;
        _callback = e.Data.ContainsKey("callback") ? e.Data["callback"] : null;

        ReInit();
        return true;
    }

    public override void ReInit()
    {
        base.ReInit();

        bool information = _type == "information_dialog";
        _buttonOk.SetActive(information);
        _buttonYes.SetActive(!information);
        _buttonNo.SetActive(!information);
        _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ok");
        _buttonYes.GetComponent<UIButton>().Label = Localer.GetText("yes");
        _buttonNo.GetComponent<UIButton>().Label = Localer.GetText("no");

        switch (_type)
        {
            case "delete_user":
                _caption.text = string.Format(Localer.GetText("ConfirmDeleteUser"), _parameter);
                break;
            case "confirm_abandon":
                _caption.text = Localer.GetText("ConfirmAbandon");
                break;
            case "confirm_adforpowerup":
                _caption.text = Localer.GetText("ConfirmAdForPowerUp");
                break;
            case "confirm_restart":
                _caption.text = Localer.GetText("ConfirmRestart");
                break;
            case "confirm_quit":
                _caption.text = Localer.GetText("ConfirmQuit");
                break;
            default:
                _caption.text = _parameter;
                break;
        }
    }

    void ButtonOkOnClick()
    {
        Answer(true);
    }

    void ButtonYesOnClick()
    {
        Answer(true);
    }

    void ButtonNoOnClick()
    {
        Answer(false);
    }

    /// <summary>
    /// A click beside the window answers as OK for a message and as No for a question.
    /// </summary>
    void RaycastBlockerOnClick()
    {
        Answer(_type == "information_dialog");
    }

    private void Answer(bool yes)
    {
        if (_isHiding)
            return;
        Hide();

        switch (_type)
        {
            case "delete_user":
                if (yes)
                    DeleteUser(_parameter);
                else
                    OpenWindow(UIConsts.FORM_ID.USER_SELECTION_WINDOW);
                break;
            case "confirm_abandon":
                if (yes)
                    AbandonSavedLevel();
                else
                    OpenPlayWindow("justopen");
                break;
            case "confirm_adforpowerup":
                if (yes)
                    WatchAdForPowerUp();
                else
                    OpenPlayWindow("play");
                break;
            case "confirm_restart":
                Singleton<GameManager>.Instance.Player.TimeStop = false;
                if (yes)
                    RestartLevel();
                break;
            case "confirm_quit":
                Singleton<GameManager>.Instance.Player.TimeStop = false;
                if (yes)
                    QuitLevel();
                break;
            default:
                if (yes && _callbackYes != null)
                    _callbackYes();
                if (!yes && _callbackNo != null)
                    _callbackNo();
                break;
        }

        if (_callback is UnityAction)
            ((UnityAction)_callback)();
        else if (_callback is Transform && (Transform)_callback != null)
            ((Transform)_callback).SendMessage("OnDialogClosed", SendMessageOptions.DontRequireReceiver);
    }

    private void DeleteUser(string name)
    {
        ZPlayerSettings settings = Singleton<GameManager>.Instance.Settings;
        settings.RemoveUser(name);
        if (settings.User.Name == name)
        {
            if (settings.Users.Count == 0)
                settings.AddUser("default");
            foreach (KeyValuePair<string, UserData> user in settings.Users)
            {
                settings.ChangeUser(user.Key);
                break;
            }
        }

        settings.Save(success =>
        {
            if (!success)
                Debug.LogError("Success=false");
        });
        Singleton<GameManager>.Instance.EventManager.CallOnUserChangedEvent(new EventData("OnUserChangedEvent"));

        if (settings.User.Name == "default")
        {
            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = UIConsts.FORM_ID.NEW_USER_WINDOW;
            e.Data["isforce"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
        }
        else
        {
            OpenWindow(UIConsts.FORM_ID.USER_SELECTION_WINDOW);
        }
    }

    private void AbandonSavedLevel()
    {
        Singleton<GameManager>.Instance.Player.ClearSavedLevel();
        Singleton<GameManager>.Instance.Settings.Save(success =>
        {
            if (!success)
                Debug.LogError("Success=false");
        });
        OpenPlayWindow("play");
    }

    private void WatchAdForPowerUp()
    {
        Singleton<MelvedexAdsManager>.Instance.ShowRewardedAd(result =>
        {
            if (result)
                Singleton<GameManager>.Instance.Player.AddItem(GameData.ItemType.refill_powerup);
            OpenPlayWindow("play");
        }, (int)RewardLocation.Pre_Level);
    }

    private void RestartLevel()
    {
        UserData player = Singleton<GameManager>.Instance.Player;
        player.Lives--;
        EventData lives = new EventData("OnLivesCountChangedEvent");
        lives.Data["sign"] = "-";
        Singleton<GameManager>.Instance.EventManager.CallOnLivesCountChangedEvent(lives);

        player.ClearSavedLevel();
        player.RestartCounter += 1;
        player.Attempts += 1;
        Singleton<GameManager>.Instance.EventManager.CallOnQuickRestartLevelPressed(new EventData("OnQuickRestartLevelPressed"));
    }

    private void QuitLevel()
    {
        Singleton<GameManager>.Instance.EventManager.CallOnNeedSaveLevelEvent(new EventData("OnNeedSaveLevelEvent"));
        Singleton<GameManager>.Instance.Settings.Save(success =>
        {
            if (success)
            {
                GameFlow.SceneToTransit = UIConsts.SCENE_ID.VILLAGE;
                Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.VILLAGE);
            }
            else
            {
                Debug.LogError("Success=false");
            }
        });
    }

    /// <summary>
    /// Opens the play window the level was chosen in ("cave" levels have their own) with the key
    /// that tells it what to do: "play" starts the level, "justopen" shows it again.
    /// </summary>
    private void OpenPlayWindow(string key)
    {
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = _parameter == "cave" ? UIConsts.FORM_ID.SPECIAL_PLAY_WINDOW : UIConsts.FORM_ID.PLAY_WINDOW;
        e.Data[key] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    private static void OpenWindow(UIConsts.FORM_ID form)
    {
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = form;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }
}
