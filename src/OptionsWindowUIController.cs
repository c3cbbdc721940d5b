/*
 * Runs the options window: it finds its child controls by name, wires the sliders and toggles to
 * the settings setters, shows localized labels, and picks which buttons appear for the current
 * scene. OpenForm records the scene from the event, and Refill copies the player's values into the
 * controls. Most button handlers hide the window and raise OnOpenFormNeededEvent to open another
 * form. The redeem coroutine lowercases the promo text and does one of three things: uploads the
 * saved prefs, downloads and loads saved data while in the main menu, or checks the code against
 * GameData.RedeemData and grants the reward. Each result is shown in a confirm window whose Yes
 * callback clears the input field.
 */
using Ionic.Zlib;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Text;

public class OptionsWindowUIController : BaseUIController
{  
    /// <summary>
    /// Set only by OpenForm from the event's "scene" entry. It stays null until then, so the Refill
    /// call from Awake takes the non-match3 branch.
    /// </summary>
    private string _currentScene;
    /// <summary>
    /// Public so it can be assigned in the inspector; if it is left null, the PromoInputField
    /// getter searches for the child on first access.
    /// </summary>
    public TMP_InputField _promoInputField;
    public Button _promoRaycastBlocker;
    private Transform _buttonGetRedeem;
    private Transform _loadingImage;
    private float _refreshTimer;

    public GameObject ButtonQuit { get; set; }
    public GameObject ButtonCredits { get; set; }
    public GameObject ButtonHelp { get; set; }
    public GameObject ButtonRestart { get; set; }
    public Scrollbar ScrollbarMusic { get; set; }
    public Scrollbar ScrollbarSound { get; set; }
    public Scrollbar ScrollbarVoice { get; set; }
    public Toggle CheckboxAutoDialogs { get; set; }
    public Toggle CheckboxTutorials { get; set; }
    public Toggle CheckboxmodeSelector { get; set; }
    public TextMeshProUGUI ScrollbarMusicText { get; set; }
    public TextMeshProUGUI ScrollbarSoundText { get; set; }
    public TextMeshProUGUI ScrollbarVoiceText { get; set; }
    public TextMeshProUGUI VersionInfoText { get; set; }

    /// <summary>
    /// Looks up the "PromoInputField" child on first use and caches it, so later reads skip the
    /// search.
    /// </summary>
    public TMP_InputField PromoInputField
    {
        get
        {
            if (_promoInputField == null)
                _promoInputField = HelperFunctions.GetChildGameObject(gameObject, "PromoInputField").GetComponent<TMP_InputField>();
            return _promoInputField;
        }
    }
    
    public Button PromoRaycastBlocker
    {
        get
        {
            if (_promoRaycastBlocker == null)
                _promoRaycastBlocker = HelperFunctions.GetChildGameObject(gameObject, "PromoRaycastBlocker").GetComponent<Button>();
            return _promoRaycastBlocker;
        }
    }

    /// <summary>
    /// Searches under the input field rather than the window, so the first read also resolves
    /// PromoInputField.
    /// </summary>
    public Transform LoadingImage
    {
        get
        {
            if (_loadingImage == null)
                _loadingImage = HelperFunctions.GetChildGameObject(PromoInputField.gameObject, "LoadingImage").transform;
            return _loadingImage;
        }
    }

    /// <summary>
    /// The order matters: every control must be found before AddPopupsTriggers and ReInit use them,
    /// and the listeners are attached before Refill assigns values. Those assignments can fire the
    /// listeners, which write the same player values back through Settings.
    /// </summary>
    private void Awake()
    {
        ClickOutside = false;

        ButtonQuit = HelperFunctions.GetChildGameObject(gameObject, "ButtonQuit");
        ButtonCredits = HelperFunctions.GetChildGameObject(gameObject, "ButtonCredits");
        ButtonHelp = HelperFunctions.GetChildGameObject(gameObject, "ButtonHelp");
        ButtonRestart = HelperFunctions.GetChildGameObject(gameObject, "ButtonRestart");
        ScrollbarMusicText = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_MusicText").GetComponent<TextMeshProUGUI>();
        ScrollbarSoundText = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_SoundText").GetComponent<TextMeshProUGUI>();
        ScrollbarVoiceText = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_VoiceText").GetComponent<TextMeshProUGUI>();
        ScrollbarMusic = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_Music").GetComponent<Scrollbar>();
        ScrollbarMusic.onValueChanged.AddListener(OnMusicValueChanged);
        ScrollbarSound = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_Sound").GetComponent<Scrollbar>();
        ScrollbarSound.onValueChanged.AddListener(OnSoundValueChanged);
        ScrollbarVoice = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_Voice").GetComponent<Scrollbar>();
        ScrollbarVoice.onValueChanged.AddListener(OnVoiceValueChanged);
        CheckboxAutoDialogs = HelperFunctions.GetChildGameObject(gameObject, "CheckBox_AutoDialogs").GetComponent<Toggle>();
        CheckboxAutoDialogs.onValueChanged.AddListener(OnAutoDialogsValueChanged);
        CheckboxTutorials = HelperFunctions.GetChildGameObject(gameObject, "CheckBox_Tutorials").GetComponent<Toggle>();
        CheckboxTutorials.onValueChanged.AddListener(OnTutorialsValueChanged);
        CheckboxmodeSelector = HelperFunctions.GetChildGameObject(gameObject, "CheckBox_ModeSelector").GetComponent<Toggle>();
        CheckboxmodeSelector.onValueChanged.AddListener(OnModeSetValueChanged);
        VersionInfoText = HelperFunctions.GetChildGameObject(gameObject, "VersionInfoText").GetComponent<TextMeshProUGUI>();
        VersionInfoText.text = Application.version;

        AddPopupsTriggers();

        ReInit();

        // The window is deactivated unless Dynamic is set, but Refill still runs below because the
        // components were already found.
        if (!Dynamic)
            gameObject.SetActive(false);

        Refill();
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void Update()
    {
        UpdateInput();
    }

    /// <summary>
    /// Expects e.Data to hold a string under "scene"; a value of another type fails the cast.
    /// Always reports success by returning true.
    /// </summary>
    public override bool OpenForm(EventData e)
    {
        _currentScene = (string)e.Data["scene"];

        TryRescale();
        Refill();

        return true;
    }

    /// <summary>
    /// Example: in scene "match3" with a non-Challenge level, Quit and Restart are shown and
    /// Credits is hidden. In any other scene only Credits is shown among the three. The Help button
    /// is never toggled here.
    /// </summary>
    private void Refill()
    {
        if (_currentScene == "match3")
        {
            ButtonQuit.SetActive(true);
            ButtonCredits.SetActive(false);
            if (GameManager.Instance.Player.MatchBoardData.LevelType != LevelType.Challenge)
            {
                ButtonRestart.SetActive(true);
            }
            else
            {
                ButtonRestart.SetActive(false);
            }
        }
        else
        {
            ButtonCredits.SetActive(true);
            ButtonQuit.SetActive(false);
            ButtonRestart.SetActive(false);
        }

        CheckboxAutoDialogs.isOn = GameManager.Instance.Player.AutoDialogs;
        CheckboxTutorials.isOn = GameManager.Instance.Player.Tutorials;
        // The checkbox shows the inverse of AlwaysMode, while OnModeSetValueChanged passes the
        // toggle value straight to SetMode.
        CheckboxmodeSelector.isOn = !GameManager.Instance.Player.AlwaysMode;
        ScrollbarMusic.value = GameManager.Instance.Player.MusicVolume;
        ScrollbarSound.value = GameManager.Instance.Player.SoundVolume;
        ScrollbarVoice.value = GameManager.Instance.Player.VoiceVolume;
    }

    #region UI callbacks

    /// <summary>
    /// Clearing TimeStop resumes game time when the window closes.
    /// </summary>
    public void ButtonCloseOnClick()
    {
        Hide();
        GameManager.Instance.Player.TimeStop = false;
    }

    public void RaycastBlockerOnClick()
    {
        ButtonCloseOnClick();
    }

    /// <summary>
    /// Hides the window first, then asks GameFlow to move to the credits scene.
    /// </summary>
    public void ButtonCreditsOnClick()
    {
        Hide();
        GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.CREDITS_SCENE);
    }

    /// <summary>
    /// Opens the help form at page 0 and passes "options" as the caller.
    /// </summary>
    public void ButtonHelpOnClick()
    {
        Hide();
        EventData showPopup = new EventData("OnOpenFormNeededEvent");
        showPopup.Data["form"] = UIConsts.FORM_ID.HELP;
        showPopup.Data["caller"] = "options";
        showPopup.Data["page"] = 0;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(showPopup);
    }

    // Restart the game
    public void ButtonRestartOnClick()
    {
        // Only opens a confirm window of type "confirm_restart" with an empty parameter; the
        // restart itself is not carried out here.
        Hide();
        EventData restart = new EventData("OnOpenFormNeededEvent");

        restart.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        restart.Data["type"] = "confirm_restart";

        restart.Data["parameter"] = "";

        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(restart);
    }

    /// <summary>
    /// Same as restart but with type "confirm_quit"; the local variable keeps the name restart.
    /// </summary>
    public void ButtonQuitOnClick()
    {
        Hide();
        EventData restart = new EventData("OnOpenFormNeededEvent");

        restart.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        restart.Data["type"] = "confirm_quit";

        restart.Data["parameter"] = "";

        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(restart);
    }

    /// <summary>
    /// Runs as a coroutine on this MonoBehaviour, so Unity stops it if the window's GameObject is
    /// deactivated while it waits.
    /// </summary>
    public void ButtonRedeemOnClick()
    {
        StartCoroutine(GetPromoRedeem());
    }

    #endregion

    #region Settings handlers

    /// <summary>
    /// Scrollbar values range from 0 to 1 and are passed to Settings unchanged.
    /// </summary>
    private void OnMusicValueChanged(float value)
    {
        GameManager.Instance.Settings.SetMusicVolume(value);
    }

    private void OnSoundValueChanged(float value)
    {
        GameManager.Instance.Settings.SetSoundVolume(value);
    }

    private void OnVoiceValueChanged(float value)
    {
        GameManager.Instance.Settings.SetVoiceVolume(value);
    }

    private void OnAutoDialogsValueChanged(bool value)
    {
        GameManager.Instance.Settings.SetAutoDialogs(value);
    }

    private void OnTutorialsValueChanged(bool value)
    {
        GameManager.Instance.Settings.SetTutorials(value);
    }

    private void OnModeSetValueChanged(bool value)
    {
        GameManager.Instance.Settings.SetMode(value);
    }

    #endregion

    /// <summary>
    /// Loads one popup prefab and shares it among three PopupTrigger components. Each trigger is
    /// added to a toggle's "Label" child, parented to this window, and given its own text id.
    /// </summary>
    private void AddPopupsTriggers()
    {
        UnityEngine.Object popupPrefab = Resources.Load("Prefabs/UI/options_window/AutosizedPopup");
        Transform parent = transform;

        PopupTrigger autoDialogsPopup = CheckboxAutoDialogs.transform.Find("Label").gameObject.AddComponent<PopupTrigger>();
        autoDialogsPopup.SetPopupPrefab(popupPrefab);
        autoDialogsPopup.SetParentForPopup(parent);
        autoDialogsPopup.SetTextId("AutoDialogsPopup");

        PopupTrigger tutorialsPopup = CheckboxTutorials.transform.Find("Label").gameObject.AddComponent<PopupTrigger>();
        tutorialsPopup.SetPopupPrefab(popupPrefab);
        tutorialsPopup.SetParentForPopup(parent);
        tutorialsPopup.SetTextId("TutorialsPopup");

        PopupTrigger tooltipPopup = CheckboxmodeSelector.transform.Find("Label").gameObject.AddComponent<PopupTrigger>();
        tooltipPopup.SetPopupPrefab(popupPrefab);
        tooltipPopup.SetParentForPopup(parent);
        tooltipPopup.SetTextId("CheckboxmodeSelectorPopup");
    }

    /// <summary>
    /// Reapplies the localized labels, hides the promo blocker and spinner, and sets the restart
    /// button's state from the player's lives. Example: with Lives 0 the button becomes
    /// non-interactable at alpha 0.5; with Lives 3 it becomes interactable at alpha 1.
    /// </summary>
    public override void ReInit()
    {
        base.ReInit();

        ButtonCredits.GetComponent<UIButton>().Label = Localer.GetText("Credits");
        ButtonQuit.GetComponent<UIButton>().Label = Localer.GetText("Quit");
        ButtonHelp.GetComponent<UIButton>().Label = Localer.GetText("Help");
        ScrollbarMusicText.text = Localer.GetText("MusicVolume");
        ScrollbarSoundText.text = Localer.GetText("SoundVolume");
        ScrollbarVoiceText.text = Localer.GetText("VoiceVolume");
        CheckboxAutoDialogs.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = Localer.GetText("AutoDialogs");
        CheckboxTutorials.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = Localer.GetText("Tutorials");
        CheckboxmodeSelector.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = Localer.GetText("CheckboxmodeSelector");
        // The blocker is made non-interactable and hidden until a redeem request shows it.
        PromoRaycastBlocker.interactable = false;
        PromoRaycastBlocker.gameObject.SetActive(false);
        LoadingImage.gameObject.SetActive(false);

        // if user doesnt have a restart, the restart button is greyed out
        if (GameManager.Instance.Player.Lives <= 0)
        {
            // Assumes ButtonRestart carries both a Button and a CanvasGroup component.
            ButtonRestart.GetComponent<Button>().interactable = false;
            ButtonRestart.GetComponent<CanvasGroup>().alpha = 0.5f;
            return;
        }
        else// if normal then not greyed out
        {
            ButtonRestart.GetComponent<Button>().interactable = true;
            ButtonRestart.GetComponent<CanvasGroup>().alpha = 1;
        }
    }

    #region Redeem

    /// <summary>
    /// Picks one of three branches from the lowercased input: an exact upload code, a download
    /// prefix followed by '=', or anything else treated as a promo code.
    /// </summary>
    IEnumerator GetPromoRedeem()
    {
        // Lowercasing makes matching case-insensitive; the RedeemData codes are lowercased at
        // comparison time, and redeemed codes are stored in this lowercased form.
        string code = PromoInputField.text.ToLower();

        if (code == "vznsr105")//upload
        {
            // Create a form object for sending the saved data to the server
            WWWForm form = new WWWForm();
            // Reads the prefs string stored under APP_NAME, converts it to ASCII bytes, and posts
            // it as "filedata" together with the player's name.
            byte[] bytes = Encoding.ASCII.GetBytes(PlayerPrefs.GetString(Consts.APP_NAME));
            form.AddField("username", GameManager.Instance.Player.Name);
            form.AddBinaryData("filedata", bytes);
            WWW download = new WWW("http://www.game-stats.example/rf_f2p_stat/poststat.php?", form);
            // Wait until the upload is done
            yield return download;

            // A success message appears only when there is no error; a failed upload shows
            // nothing. The request is disposed in both cases.
            if (download.error == null)
            {
                ShowConfirmRedeemMessage("UploadSuccess");
            }
            download.Dispose();
        }
        else if (code.StartsWith("zzzsr105="))//download
        {
            // This branch does nothing outside the main menu scene.
            if (GameManager.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAINMENU)
            {
                // Example: "prefix=abc" splits into ["prefix", "abc"], so sep[1] is "abc" and
                // forms the file name. Text after a second '=' is dropped.
                string [] sep = code.Split('=');
                if (sep.Length > 1)
                {
                    string url = "http://www.game-stats.example/runefall_stat/files/" + sep[1] + ".die";
                    WWW download = new WWW(url);
                    // Obtain the file and wait until it has been downloaded
                    yield return download;
                    if (download.error == null)
                    {
                        // savedata
                        if (!string.IsNullOrEmpty(download.text))
                        {
                            string json = download.text;
                            StandaloneSavedData savedData = null;
                            string decompressedJson = null;
                            try
                            {
                                // The downloaded text is expected to be compressed; it is
                                // decompressed and then parsed. Any exception is logged and leaves
                                // savedData null, which ends the coroutine below.
                                decompressedJson = GZipHelper.Decompress(json);
                                savedData = JsonUtility.FromJson<StandaloneSavedData>(decompressedJson);
                            }
                            catch (System.Exception e)
                            {
                                Debug.Log("SETTING: "+"Error parsing local saved settings object.\n" + e.Message);
                            }
                            if (savedData == null)
                            {
                                download.Dispose();
                                yield break;
                            }
                            // Stores the downloaded text, still compressed, under the same
                            // APP_NAME key that the upload branch reads.
                            PlayerPrefs.SetString(Consts.APP_NAME, json);
                            // The decompressed JSON is passed by ref, so LoadSettingsFromSavedData
                            // may replace it.
                            GameManager.Instance.Settings.LoadSettingsFromSavedData(savedData, ref decompressedJson);
                            // save player's data
                            GameManager.Instance.Settings.Save((success) =>
                            {
                                if (success)
                                {
                                    // update user interface
                                    EventData data = new EventData("OnUserChangedEvent");
                                    GameManager.Instance.EventManager.CallOnUserChangedEvent(data);
                                }
                                else
                                {
                                    Debug.LogError("Success=false");
                                }
                            }, true, false);

                            // Shown right after Save is called, without waiting for the save
                            // callback's result.
                            ShowConfirmRedeemMessage("UploadSuccess");
                        }
                    }
                    download.Dispose();
                }
            }
        }
        else
        {
            // Creates the list on first use so the Contains and Add calls below never see null.
            if (GameManager.Instance.Player.RedeemedCodes == null)
            {
                GameManager.Instance.Player.RedeemedCodes = new List<string>();
            }

            // Only an initial value; it is used solely when a match sets resultInt to 1, which
            // reassigns it. RedeemData must still contain at least one entry, even for empty
            // input.
            var redeem = GameManager.Instance.GameData.RedeemData[0];
            if (!string.IsNullOrEmpty(code))
            {
                Vector3 axis = new Vector3(0, 0, 1);
                float speed = -100;

                // Waits one frame before showing the spinner and blocker.
                yield return null;

                PromoRaycastBlocker.gameObject.SetActive(true);
                LoadingImage.gameObject.SetActive(true);
                // The fake wait lasts 1 to 2.5 seconds, turning the spinner -100 degrees per
                // second around the z axis while the blocker covers the input.
                float waitTimer = Time.time + Random.Range(1f, 2.5f);
                while (Time.time < waitTimer)
                {
                    LoadingImage.Rotate(axis, Time.deltaTime * speed);
                    yield return null;
                }
                LoadingImage.gameObject.SetActive(false);
                PromoRaycastBlocker.gameObject.SetActive(false);

                // -1 means the code is unknown, 0 means it was already redeemed, and 1 means it
                // can be granted. The first entry whose code matches decides the result.
                int resultInt = -1;
                foreach (var item in GameManager.Instance.GameData.RedeemData)
                {
                    if (item.Code.ToLower() == code)
                    {
                        if (GameManager.Instance.Player.RedeemedCodes.Contains(code)) // player has redeemed this item, stop searching
                        {
                            resultInt = 0;
                            break;
                        }
                        else //player can redeem this item
                        {
                            redeem = item;
                            resultInt = 1;
                            break;
                        }
                    }
                }

                if (resultInt == -1) //unknown promo
                {
                    ShowConfirmRedeemMessage("PromocodeIncorrect");
                }
                else if (resultInt == 0) //promo already used
                {
                    ShowConfirmRedeemMessage("PromocodeRedeemed");
                }
                else if (resultInt == 1) //apply promo and store info
                {
                    // Adds redeem.Amount gems and turns ads off when Ads equals 1. The code is
                    // recorded before saving, so redeeming it again hits the "already redeemed"
                    // case.
                    GameManager.Instance.Settings.User.AddGems(redeem.Amount);
                    if (redeem.Ads == 1) GameManager.Instance.Player.ShowAds = false;
                    GameManager.Instance.Player.RedeemedCodes.Add(code);
                    GameManager.Instance.Settings.Save((success) =>
                    {
                        if (!success) Debug.LogError("Success=false");
                    }, true, false);

                    MelvedexAnalyticsWrapper.RedeemCodeUsed(code);
                    ShowConfirmRedeemMessage("PromocodeSuccess");
                }
                else
                {
                    Debug.Log("Unknown resultcode = " + resultInt);
                }
            }
            else
            {
                // Empty input only yields a frame; no message is shown.
                yield return null;
            }
        }

        yield return null;
    }

    /// <summary>
    /// messageText is a localization key. The Yes callback clears the promo field, so the input
    /// resets once the player dismisses the message.
    /// </summary>
    private void ShowConfirmRedeemMessage(string messageText)
    {
        EventData showMessage = new EventData("OnOpenFormNeededEvent");

        showMessage.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        showMessage.Data["type"] = "information_dialog";
        showMessage.Data["parameter"] = Localer.GetText(messageText);
        showMessage.Data["callbackYes"] = new UnityAction(() => { PromoInputField.text = ""; });

        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(showMessage);
    }

    #endregion
}
