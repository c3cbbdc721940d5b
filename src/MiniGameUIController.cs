/*
 * Hosts one puzzle minigame inside a form. OpenForm pauses the player's clock and reads the
 * minigame name and the obstacle or chest id from the event. LoadGame then instantiates the
 * matching prefab from an asset bundle and gives it a difficulty. The instructions panel starts
 * open and is dismissed by the first click in Update. The skip confirmation with gems and the
 * rewarded ad both end in OnWinMinigame. The flags isInstructionsWindow, skipWindow and isHiding
 * are shared by tween callbacks and click handlers so that a panel is not tweened twice at once,
 * and OnHided unloads the bundle named after the current minigame type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MiniGameUIController : BaseUIController
{
    /// <summary>
    /// Type of the loaded minigame. LoadGame compares it with the new name to decide whether the
    /// existing instance can be reused, and OnHided builds the bundle name from it.
    /// </summary>
    EMinigameType MinigameType = EMinigameType.None;

    minigames.MinigameBase _minigame;
    GameObject _minigameObj;

    List<string> _minigames;

    string _name;
    /// <summary>
    /// Id of the obstacle or chest being unlocked; OnWinMinigame sends it back in the unlock or
    /// chest event.
    /// </summary>
    int _id;

    /// <summary>
    /// Local position the instructions panel slides to while it fades and shrinks away.
    /// </summary>
    Vector3 instructionsHide = new Vector3(-420, -350, 0);
    GameObject instructionsWindow;
    MinigamesButtonsScript buttons;
    RectTransform notification1;
    RectTransform skipConfirmWindow;
    /// <summary>
    /// True while the instructions panel is open and a click may close it.
    /// </summary>
    bool isInstructionsWindow = false;
    bool skipWindow = false;
    /// <summary>
    /// True while a panel tween is running; the click handlers ignore input until the tween's
    /// completion callback clears it.
    /// </summary>
    bool isHiding = false;

    /// <summary>
    /// Level-scaled price, worked out in LoadGame.
    /// </summary>
    int skipPrice;
    Vector2 localCursor;
    /// <summary>
    /// Base skip price; ButtonGemsSkipOnClick checks for and removes exactly this many gems.
    /// </summary>
    const int SKIP_PRICE = 5;

    public override bool OpenForm(EventData e)
    {
        // Stops the player's timer while the minigame is open; closing or winning sets it back to
        // false.
        Singleton<GameManager>.Instance.Player.TimeStop = true;

        buttons = transform.Find("Buttons").GetComponent<MinigamesButtonsScript>();

        instructionsWindow = buttons.instructionsWindow.gameObject;
        notification1 = buttons.notificationAnim1;
        notification1.gameObject.SetActive(false);
        skipConfirmWindow = buttons.skipWindow;
        skipConfirmWindow.gameObject.SetActive(false);

        _name = (string)e.Data["type"];
        // If both keys are present, obstacleId is used. If neither is present, _id keeps its value
        // from the previous opening.
        if (e.Data.ContainsKey("obstacleId"))
        {
            _id = (int)e.Data["obstacleId"];
        }
        else if (e.Data.ContainsKey("chestId"))
        {
            _id = (int)e.Data["chestId"];
        }
        // LoadGame is started without being awaited, so the lines below can run before the prefab
        // exists.
        LoadGame(_name);

        // Only in timed mode, and only until tutorial 27 has been shown, is the tutorial
        // requested, after a two-second delay.
        if (Singleton<GameManager>.Instance.Player.TimedMode && !Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_27))
        {
            LeanTween.delayedCall(2, () =>
            {
                ShowTutor27();
            });
        }

        TryRescale();

        // A "skip" key in the event opens the skip confirmation straight away.
        if (e.Data.ContainsKey("skip"))
        {
            ButtonSkipOnClick();
        }

        return true;
    }

    private void ShowTutor27()
    {
        EventData tutorData = new EventData("OnTutorialNeededEvent");
        tutorData.Data["id"] = TutorialConsts.TUTORIAL_27;
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(tutorData);
    }

    protected override void OnHided()
    {
        base.OnHided();

        // Bundle names are the enum name plus "minigame", so MoveWater unloads
        // "MoveWaterminigame".
        Singleton<BundlesManager>.Instance.UnloadBundle(MinigameType.ToString() + "minigame");
    }

    async Task LoadGame(string name)
    {
        // An instance of a different type is destroyed. An instance of the same type is kept and
        // only reloaded with new data below.
        if (_minigameObj != null && MinigameType != GetMiniGame(name))
        {
            _minigame = null;
            Destroy(_minigameObj);
            _minigameObj = null;
        }

        MinigameType = GetMiniGame(name);

        if (_minigameObj == null)
        {
            // The bundle and the asset share one name, e.g. "Glyphsminigame" for the gate.
            _minigameObj = Instantiate(await Singleton<BundlesManager>.Instance.LoadAsset<GameObject>(MinigameType.ToString() + "minigame", MinigameType.ToString() + "minigame"), Vector3.zero, Quaternion.identity);
            _minigameObj.transform.SetParent(transform, false);
            // Index 1 places the minigame right after the first child, so children that come later
            // draw over it.
            _minigameObj.transform.SetSiblingIndex(1);
            _minigameObj.transform.localPosition = Vector3.zero;
            _minigameObj.transform.localScale = Vector3.one;
        }

        isHiding = false;
        // Each load starts with the instructions shown, so the next click in Update hides them.
        isInstructionsWindow = true;
        skipWindow = false;

        // The key uses the raw name, e.g. "Instructions_gate".
        string lName = Localer.GetText("Instructions_" + name);
        instructionsWindow.transform.Find("Text").gameObject.GetComponent<TextMeshProUGUI>().text = lName;

        _minigame = _minigameObj.GetComponent<minigames.MinigameBase>();
        // The chest puzzle gets the three-button layout without skip; every other minigame gets
        // four buttons.
        if (name == "treasure_chest")
        {
            MakeThreebuttons();
        }
        else
        {
            MakeFourbuttons();
        }

        // Example: level 7 gives 7 * 5 = 35.
        skipPrice = Singleton<GameManager>.Instance.Player.CurrentLevelNumber * SKIP_PRICE;

        int difficulty = Singleton<GameManager>.Instance.Player.MinigamesProgress[MinigameType];
        // Progress above 8 is replaced by a random level from 1 to 8, because Random.Range with
        // ints excludes the upper bound.
        if (difficulty > 8)
        {
            difficulty = Random.Range(1, 9);
        }
        _minigame.ReloadFromData(difficulty);
    }

    void InstructionsShow(bool hide)
    {
        // Hiding slides, fades and shrinks the panel over 0.4 s and deactivates it at the end.
        // Showing reactivates it first so the tweens are visible.
        if (hide)
        {
            LeanTween.moveLocal(instructionsWindow, instructionsHide, 0.4f);
            LeanTween.alpha(instructionsWindow, 0f, 0.4f);
            LeanTween.scale(instructionsWindow, Vector3.zero, 0.4f).setOnComplete(
                () =>
                {
                    instructionsWindow.SetActive(false);
                    isHiding = false;
                });
        } else
        {
            instructionsWindow.SetActive(true);
            LeanTween.moveLocal(instructionsWindow, Vector3.one, 0.4f);
            LeanTween.alpha(instructionsWindow, 1f, 0.4f);
            LeanTween.scale(instructionsWindow, Vector3.one, 0.4f).setOnComplete(
                () =>
                {
                    isInstructionsWindow = true;
                    isHiding = false;
                });
        }
    }

    void ButtonCloseOnClick()
    {
        // Resumes the player's timer before the form closes.
        Singleton<GameManager>.Instance.Player.TimeStop = false;
        Hide();
    }

    void ButtonResetOnClick()
    {
        _minigame.RestartMinigame();
    }

    /// <summary>
    /// Maps the name from the event to a minigame type. Woodbridge and waterfall share
    /// BridgeBuilder, and any unknown name gives None.
    /// </summary>
    public EMinigameType GetMiniGame(string name)
    {
        EMinigameType type = EMinigameType.None;
        if (name == "watermill")
        {
            type = EMinigameType.MoveWater;
        }
        else if (name == "gate")
        {
            type = EMinigameType.Glyphs;
        }
        else if (name == "river")
        {
            type = EMinigameType.WirePuzzle;
        }
        else if (name == "cave")
        {
            type = EMinigameType.LightCave;
        }
        else if ((name == "woodbridge") || (name == "waterfall"))
        {
            type = EMinigameType.BridgeBuilder;
        }
        else if (name == "castle")
        {
            type = EMinigameType.Castle;
        }
        else if (name == "treasure_chest")
        {
            type = EMinigameType.LockPicking;
        }
        return type;
    }

    void ButtonSkipOnClick()
    {
        ConfirmSkipShow(false);
    }

    void ButtonGemsSkipOnClick()
    {
        // With fewer than 5 gems, the form closes and the shop opens, carrying the minigame name.
        if (Singleton<GameManager>.Instance.Settings.User.GetGemsCount() < SKIP_PRICE)
        {
            Hide();
            EventData data = new EventData("OnOpenFormNeededEvent");
            data.Data["form"] = UIConsts.FORM_ID.SHOP;
            data.Data["minigame"] = true;
            data.Data["minigameName"] = _name;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(data);
        }
        else
        {
            // With enough gems, the confirmation closes, 5 gems are removed, the spend is logged
            // and the minigame counts as won.
            ConfirmSkipShow(true);

            Singleton<GameManager>.Instance.Settings.User.RemoveGems(SKIP_PRICE);
            MelvedexAnalyticsWrapper.SimpleProgression("gems_skip_minigame");

            OnWinMinigame();
        }
    }

    void ButtonWatchAdOnClick()
    {
        // The minigame is won only when the callback reports true; otherwise the form stays as it
        // is.
        Singleton<MelvedexAdsManager>.Instance.ShowRewardedAd((result) => {
            if (result)
            {
                OnWinMinigame();
            }
        }, 5);
    }

    void ConfirmSkipShow(bool hide)
    {
        if (hide)
        {
            if (skipConfirmWindow == null)
            {
                Debug.Log("skipConfirmWindow is null");
            }
            LeanTween.alpha(skipConfirmWindow, 0f, 0.4f);
            // Clearing skipWindow on completion makes SkipExitOnClick ignore clicks until the
            // window is opened again.
            LeanTween.scale(skipConfirmWindow, Vector3.zero, 0.4f).setOnComplete(() => {
                skipConfirmWindow.gameObject.SetActive(false);
                isHiding = false;
                skipWindow = false;
            });
        }
        else
        {
            // Setting zero scale before activation lets the window grow from nothing instead of
            // flashing at full size.
            skipConfirmWindow.localScale = new Vector3(0f, 0f, 0f);
            skipConfirmWindow.gameObject.SetActive(true);
            LeanTween.alpha(skipConfirmWindow, 1f, 0.4f);
            LeanTween.scale(skipConfirmWindow, Vector3.one, 0.4f).setOnComplete(() => {
                isInstructionsWindow = true;
                isHiding = false;
                skipWindow = true;
            });
        }
    }

    void Update()
    {
        // A left click while the instructions are open and no tween is running starts the hide.
        // isHiding then blocks further clicks until the tween ends.
        if (isInstructionsWindow && Input.GetMouseButtonDown(0) && !isHiding)
        {
            InstructionsShow(hide: true);
            isInstructionsWindow = false;
            isHiding = true;
        }
    }

    void OnWinMinigame()
    {
        Hide();
        Singleton<GameManager>.Instance.Player.TimeStop = false;
        // Marks this minigame type completed with a value of 1.
        Singleton<GameManager>.Instance.Player.MakeTheMinigameCompleted(MinigameType, 1);

        // For obstacles, the unlock event waits for the form's hide tween and asks for no
        // animation. Chests get their key event at once, flagged as a puzzle.
        if (_name != "treasure_chest")
        {
            LeanTween.delayedCall(UIConsts.HIDE_TWEEN_TIME, () =>
                {
                    EventData obstacleData = new EventData("OnPlayObstacleUnlockAnimEvent");
                    obstacleData.Data["obstacleId"] = _id;
                    obstacleData.Data["obstacleName"] = _name;
                    obstacleData.Data["noAnim"] = true;
                    Singleton<GameManager>.Instance.EventManager.CallOnPlayObstacleUnlockAnimEvent(obstacleData);
                });

        }
        else
        {
            EventData cheastData = new EventData("OnChestKeyUsedEvent");
            cheastData.Data["chestId"] = _id;
            cheastData.Data["puzzle"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnChestKeyUsedEvent(cheastData);
        }
    }

    void SkipExitOnClick()
    {
        // Acts only once the confirmation has fully opened and no tween is running.
        if (skipWindow && !isHiding)
        {
            ConfirmSkipShow(true);
            isHiding = true;
        }
    }

    void ButtonInstructionsOnClick()
    {
        if (!isHiding)
        {
            isHiding = true;
            InstructionsShow(false);
        }
    }

    /// <summary>
    /// Pops the label to 0.8 scale in 0.3 s, then grows it to full size over 1.25 s and hides it,
    /// about 1.55 s in all.
    /// </summary>
    void Completed(RectTransform obj)
    {
        obj.gameObject.SetActive(true);
        obj.GetComponent<TextMeshProUGUI>().text = Localer.GetText("WinMinigame");
        obj.localScale = Vector3.zero;
        LeanTween.scale(obj.gameObject, new Vector3(0.8f, 0.8f, 0.8f), 0.3f).
            setOnComplete(() =>
            {
                LeanTween.scale(obj.gameObject, Vector3.one, 1.25f).setOnComplete(() =>
                {
                    obj.gameObject.SetActive(false);
                });
            });
    }

    void OutOfMoves()
    {
        OutOf(notification1);
    }
    void CompletedNotification()
    {
        Completed(notification1);
    }

    /// <summary>
    /// Same two-stage pop as Completed, but with the lose text, and the second stage overshoots to
    /// 1.5 scale.
    /// </summary>
    void OutOf(RectTransform obj)
    {
        obj.gameObject.SetActive(true);
        obj.GetComponent<TextMeshProUGUI>().text = Localer.GetText("LoseMinigame");
        obj.localScale = Vector3.zero;
        LeanTween.scale(obj.gameObject, new Vector3(0.8f, 0.8f, 0.8f), 0.3f).
            setOnComplete(() =>
            {
                LeanTween.scale(obj.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.25f).setOnComplete(() =>
                {
                    obj.gameObject.SetActive(false);
                });
            });
    }

    /// <summary>
    /// Spreads instructions, reset and close 300 units apart at y -400 and hides skip.
    /// </summary>
    void MakeThreebuttons()
    {
        RectTransform instBut = buttons.buttonInstructions;
        RectTransform resBut = buttons.buttonReset;
        RectTransform skipBut = buttons.buttonSkip;
        RectTransform closeBut = buttons.buttonClose;
        instBut.localPosition = new Vector3(-300, -400, 0);
        resBut.localPosition = new Vector3(0, -400, 0);
        skipBut.gameObject.SetActive(false);
        closeBut.localPosition = new Vector3(300, -400, 0);
    }

    // The form is used again for the next minigame: the layout the chest's puzzle changed goes back.
    void MakeFourbuttons()
    {
        buttons.buttonInstructions.localPosition = new Vector3(-450, -400, 0);
        buttons.buttonReset.localPosition = new Vector3(-150, -400, 0);
        buttons.buttonSkip.gameObject.SetActive(true);
        buttons.buttonClose.localPosition = new Vector3(450, -400, 0);
    }

    public override void ReInit()
    {
        base.ReInit();
    }
}
