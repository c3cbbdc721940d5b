/*
 * Drives the game's main menu. Awake subscribes to user-change and login-window-closed events and
 * OnDestroy removes the same handlers. Start localizes the buttons through ReInit, then, for the
 * placeholder "default" user, schedules the new-user window. Play, Options and Exit are ignored
 * until a real user exists. Forms are opened by raising OnOpenFormNeededEvent with a FORM_ID, and
 * scheduled opens go through Invoke by method name, so renaming OpenNewUserWindow silently breaks
 * them.
 */
using UnityEngine;
using TMPro;

public class MainMenuUIController : BaseUIController
{
    #region UI METHODS
    // ALL your methods should have following signature: public void MethodNameOnClick(){}

    public GameObject UserButton;
    /// <summary>
    /// Multi-touch is switched on for as long as this menu lives and switched off again in
    /// OnDestroy.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        EventManager.OnUserChangedEvent += OnUserChanged;
        EventManager.OnMainLoginTypeWindowClosed += OnMainLoginTypeWindowClosed;
        Input.multiTouchEnabled = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.OnUserChangedEvent -= OnUserChanged;
        EventManager.OnMainLoginTypeWindowClosed -= OnMainLoginTypeWindowClosed;
        Input.multiTouchEnabled = false;
    }

    /// <summary>
    /// Any result other than "FB" reopens the new-user window after half a second, so a user is
    /// still prompted to create a profile.
    /// </summary>
    void OnMainLoginTypeWindowClosed(EventData e)
    {
        var result = (string)e.Data["Result"];
        if (result != "FB")
            Invoke("OpenNewUserWindow", 0.5f);
    }

    protected void OnUserChanged(EventData e)
    {
        UpdateUserButton();
    }

    /// <summary>
    /// Hides the user button while the name is "default". Otherwise it fills the "WelcomeUser"
    /// format with the name. UserButton is looked up in ReInit, so this must run after ReInit.
    /// </summary>
    private void UpdateUserButton()
    {
        var userName = Singleton<GameManager>.Instance.Settings.User.Name;
        if (userName == "default")
        {
            UserButton.SetActive(false);
        }
        else
        {
            UserButton.SetActive(true);
            var buttonText = UserButton.transform.Find("Text").GetComponent<TextMeshProUGUI>();
            buttonText.text = string.Format(Localer.GetText("WelcomeUser"), userName);
        }
    }

    public void UserButtonOnClick()
    {
    }

    /// <summary>
    /// ReInit runs before UpdateUserButton because ReInit assigns UserButton.
    /// </summary>
    void Start()
    {
        MusicManager.playCrossfade("Track_menu", 2, 2);
        ReInit();

        if (Singleton<GameManager>.Instance.Settings.User.Name == "default")
        {
            Invoke("OpenNewUserWindow", 1);
        }

        UpdateUserButton();

        // Settings are saved on every later return to the menu. On the first start the save is
        // skipped and the flag is cleared, so the next visit saves.
        if (Singleton<GameManager>.Instance.MainMenuFirstStart == false)
        {
            Singleton<GameManager>.Instance.Settings.Save(delegate (bool success)
            {
                if (!success)
                {
                    Debug.LogError("Success=false");
                }
            });
        }
        else
        {
            Singleton<GameManager>.Instance.MainMenuFirstStart = false;
        }
    }

    void OpenLoginTypeWindow()
    {
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.CONNECTFACEBOOK_WINDOW;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    void OpenNewUserWindow()
    {
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.NEW_USER_WINDOW;
        e.Data["isforce"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    /// <summary>
    /// Returns early until GameManager and its Settings exist, then records the current touch count
    /// each frame.
    /// </summary>
    void Update()
    {
        if (Singleton<GameManager>.Instance == null)
        {
            return;
        }

        if (Singleton<GameManager>.Instance.Settings == null)
        {
            return;
        }

        _prevTouchCount = Input.touchCount;
    }

    private int _prevTouchCount;

    public void ButtonFacebookOnClick()
    {

    }

    /// <summary>
    /// EnterTheGameAmount only grows on the first Play after a cold start. ColdStart is then
    /// cleared, so later plays in the same session are not counted.
    /// </summary>
    public void ButtonPlayOnClick()
    {
        if (Singleton<GameManager>.Instance.Settings.User.Name == "default")
        {
            return;
        }

        if (Singleton<GameManager>.Instance.ColdStart)
        {
            Singleton<GameManager>.Instance.Player.EnterTheGameAmount++;
        }
        Singleton<GameManager>.Instance.ColdStart = false;
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.VILLAGE);
    }

    public void ButtonOptionsOnClick()
    {
        if (Singleton<GameManager>.Instance.Settings.User.Name == "default")
        {
            return;
        }

        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
        e.Data["scene"] = "mainmenu";
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    public void ButtonMoreGamesOnClick()
    {
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.MORE_GAMES;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    public void ButtonExitOnClick()
    {
        if (Singleton<GameManager>.Instance.Settings.User.Name == "default")
        {
            return;
        }

        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.USER_SELECTION_WINDOW;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    /// <summary>
    /// Opens the new-user window after 0.1 s and refreshes the user button for the reset settings.
    /// </summary>
    public void ButtonResetSettingsOnClick()
    {
        Singleton<GameManager>.Instance.Settings.ResetSettings();
        Invoke("OpenNewUserWindow", 0.1f);
        UpdateUserButton();
    }
    #endregion

    #region ANIMATION
    GameObject _btnResetSettings;

    public override void Show()
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
    }

    public override void Hide()
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
    }

    /// <summary>
    /// Localizes the three main buttons, with ButtonExit labelled "Profiles". It hides the
    /// reset-settings button and binds UserButton from the child named "UserButton".
    /// </summary>
    public override void ReInit()
    {
        base.ReInit();

        var ButtonPlayGO = HelperFunctions.GetChildGameObject(gameObject, "ButtonPlay");
        ButtonPlayGO.GetComponent<UIButton>().Label = Localer.GetText("play");

        var ButtonOptionsGO = HelperFunctions.GetChildGameObject(gameObject, "ButtonOptions");
        ButtonOptionsGO.GetComponent<UIButton>().Label = Localer.GetText("options");

        var ButtonScoresGO = HelperFunctions.GetChildGameObject(gameObject, "ButtonExit");
        ButtonScoresGO.GetComponent<UIButton>().Label = Localer.GetText("Profiles");

        _btnResetSettings = HelperFunctions.GetChildGameObject(gameObject, "ButtonResetSettings");

        UserButton = transform.Find("UserButton").gameObject;

        _btnResetSettings.SetActive(false);
    }

    private void UpdateFBLogo()
    {
    }
    #endregion
}
