/*
 * Runs a one-time bomb power-up tutorial on the match-3 board as a guarded state machine. Init
 * copies the board's rock items as runes and starts a polling coroutine. Once the bomb is charged
 * and a rune sits inside the visible canvas area, it pauses other tutorials and shows a dialog
 * with an arrow at the bomb button. Outside code reports bomb activation, use or cancellation
 * through the public setters. Use opens a reward confirmation, then a second dialog, and hiding
 * the power-up buy window moves on to follow-up tutorials. The state changes only inside SetState.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class BombUsageTutorial : MonoBehaviour
{
    /// <summary>
    /// Order matters: WaitForActions keeps scanning only while the state compares below runeFound,
    /// which covers notInited, inited and runeNotFound.
    /// </summary>
    enum States
    {
        notInited,
        inited,
        runeNotFound,
        runeFound,
        firstDialogShow,
        bombActivated,
        firstDialogHide,
        hintOnRuneCellShow,
        bombNotUsed,
        bombUsed,
        hintOnRuneCellHide,
        secondDialogShow,
        showTutorials,
        finished
    }
    private MatchBoard _matchBoard;
    private Match3MainMenuWindowUIController _mainMenuController;
    private PowerUpsDock _powerUpsDock;
    /// <summary>
    /// Separate list built at Init; CheckRunes prunes entries that are null or have lost their rock
    /// object, leaving the board's own collection untouched.
    /// </summary>
    private List<Cell> _runes;
    /// <summary>
    /// The rune that triggered the tutorial; ShowTutorHintOnCell and ShowArrowToRune target it.
    /// </summary>
    private Cell _visibleRune;
    
    private UICreator _uiCreator;
    /// <summary>
    /// Half the UI canvas size, used by IsRuneVisible to bound an area measured from the canvas
    /// centre.
    /// </summary>
    private float _halfCanvasWidth;
    private float _halfCanvasHeight;

    /// <summary>
    /// Arrow pointing at the bomb button, created once and reused by both dialogs.
    /// </summary>
    private ArrowScript _arrow;
    private ArrowScript _arrowToRune;
    private GameObject _firstDialog;
    private GameObject _secondDialog;
    private GameObject _effectHint;
    
    private States _currentState = States.notInited;
    //-----------------------------------------------------------------
    private IEnumerator WaitForActions()
    {
        // Six-second grace period before the first scan.
        yield return new WaitForSeconds(6f);
        
        var delay = new WaitForSeconds(0.1f);
        while (_currentState != States.finished)
        {
            if (_currentState < States.runeFound)
            {
                CheckRunes();
            }
            yield return delay;
        }
        // Reached only after the finished state is set; recording the flag makes Init skip the
        // tutorial from then on.
        Singleton<GameManager>.Instance.Player.SetTutorialShowed(TutorialConsts.TUTORIAL_42);
        yield return null;
    }
    //-----------------------------------------------------------------
    public void Init()
    {
        // Proceeds only if neither TUTORIAL_42 nor TUTORIAL_42_1 is recorded; otherwise no state,
        // event subscription or coroutine is created.
        if (Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_42) == false)
        {
            if (Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_42_1) == false)
            {
                _matchBoard = FindObjectOfType<MatchManager>().GetGameBoard();
                _runes = new List<Cell>();
                _uiCreator = Singleton<GameManager>.Instance.GameFlow.GetUICreator();
                
                _powerUpsDock = FindObjectOfType<PowerUpsDock>();
                _mainMenuController = FindObjectOfType<Match3MainMenuWindowUIController>();
                _halfCanvasWidth = _uiCreator.UIRect.sizeDelta.x / 2f;
                _halfCanvasHeight = _uiCreator.UIRect.sizeDelta.y / 2f;
                
                foreach(var rune in _matchBoard.itemsInRock)
                {
                    _runes.Add(rune);
                }
                SetState(States.inited);
                
                // This subscription is what moves the flow past the second dialog; see
                // OnHideWindowEvent.
                EventManager.OnHideWindowEvent += OnHideWindowEvent;
                
                StartCoroutine(WaitForActions());
            }
            else
            {
                Debug.Log("Bomb used before Tutorial42");
            }
        }
        else
        {
            Debug.Log("Tutorial42 already showed");
        }
    }
    //-----------------------------------------------------------------
    void OnHideWindowEvent(EventData e)
    {
        // Runs for every hidden window but acts only for the power-up buy form, and SetState
        // ignores it unless the second dialog is showing.
        if ((UIConsts.FORM_ID)e.Data["form"] == UIConsts.FORM_ID.POWERUP_BUY)
        {
            SetState(States.showTutorials);
        }
    }
    //-----------------------------------------------------------------
    private void CheckRunes()
    {
        if (_currentState == States.notInited)
        {
            return;
        }
        // Drops a previously found rune that has left the visible area; SetState has no case for
        // runeNotFound, so that call only logs and the state is unchanged.
        if (_visibleRune != null)
        {
            if (IsRuneVisible(_visibleRune) == false)
            {
                _visibleRune = null;
                SetState(States.runeNotFound);
                return;
            }
        }

        // Takes the first visible rune while the bomb is ready. Each removal breaks out of the
        // loop, so at most one stale rune is pruned per poll and the scan continues on the next
        // tick without indexing past the shortened list.
        for (var i = 0; i < _runes.Count; i++)
        {
            if (_runes[i] != null)
            {
                if (_runes[i].ItemInRockGameObject != null)
                {
                    // IsBombReady is checked first, so no rune is found until the bomb is charged,
                    // however many are on screen.
                    if ((IsBombReady() && IsRuneVisible(_runes[i])))
                    {
                        _visibleRune = _runes[i];
                        SetState(States.runeFound);
                        break;
                    }
                }
                else
                {
                    _runes.RemoveAt(i);
                    Debug.Log("Rune removed:index=" + i);
                    break;
                }

            }
            else
            {
                _runes.RemoveAt(i);
                Debug.Log("Rune removed:index=" + i);
                break;
            }
        }
    }
    //-----------------------------------------------------------------
    private bool IsBombReady()
    {
        // Ready means the bomb power-up state equals 1 and its meter is exactly full at 1f.
        return Singleton<GameManager>.Instance.Player.PowerUpsState[GameData.PowerUpType.Bomb] == 1
                   && Singleton<GameManager>.Instance.Player.PowerUpMeter[GameData.PowerUpType.Bomb] == 1f;
    }
    //-----------------------------------------------------------------
    private void SetState(States state)
    {
        // Each case applies its transition only when the current state is an allowed predecessor;
        // otherwise the request is dropped. Requests for notInited, runeNotFound, firstDialogHide,
        // hintOnRuneCellShow and hintOnRuneCellHide reach the default case and only log.
        switch (state)
        {
            case States.inited:
                if (_currentState == States.notInited)
                {
                    _currentState = state;
                }
                else
                {
                    break;
                }
                break;
            case States.runeFound:
                if (_currentState == States.inited)
                {
                    // State is stored before the nested call because firstDialogShow accepts only
                    // runeFound or bombNotUsed; reversed, the request would be rejected and the
                    // flow would stop at runeFound with no dialog.
                    _currentState = state;
                    SetState(States.firstDialogShow);
                }
                else
                {
                    break;
                }
                break;
            case States.firstDialogShow:
                if (_currentState == States.runeFound || _currentState == States.bombNotUsed)
                {
                    // Pauses the general tutorial system while this one owns the screen; it is
                    // unpaused only in the showTutorials transition.
                    Tutorials.Instance.Paused = true;
                    ShowFirstDialog();
                    _currentState = state;
                }
                else
                {
                    break;
                }
                break;
            case States.bombActivated:
                if (_currentState == States.firstDialogShow)
                {
                    HideFirstDialog();
                    // Swaps the dialog for a looping outline on the rune's cell plus an arrow
                    // pointing at it.
                    ShowTutorHintOnCell(_matchBoard, _visibleRune);
                    ShowArrowToRune();
                    _currentState = state;
                }
                else
                {
                    break;
                }
                break;
            case States.bombNotUsed:
                if (_currentState == States.bombActivated)
                {
                    // As with runeFound, the state is stored first so the nested firstDialogShow
                    // request is accepted and the first dialog appears again for another attempt.
                    _currentState = state;
                    HideTutorHintOnCell();
                    HideArrowToRune();
                    SetState(States.firstDialogShow);
                }
                else
                {
                    Debug.Log("Ignore set new state to " + state);
                    break;
                }
                break;
            case States.bombUsed:
                if (_currentState == States.bombActivated)
                {
                    Debug.Log("Bomb used");
                    HideTutorHintOnCell();
                    HideArrowToRune();
                    // The popup's yes callback, GetReward, is the only route onward to
                    // secondDialogShow.
                    ShowPopUp();
                    _currentState = state;
                }
                else
                {
                    break;
                }
                break;
            case States.secondDialogShow:
                if (_currentState == States.bombUsed)
                {
                    ShowSecondDialog();
                    _currentState = state;
                }
                else
                {
                    break;
                }
                break;
            case States.showTutorials:
                if (_currentState == States.secondDialogShow)
                {
                    HideSecondDialog();
                    // Releases the pause set when the first dialog appeared.
                    Tutorials.Instance.Paused = false;
                    TryShowTutorial10();
                    _currentState = state;
                }
                else
                {
                    break;
                }
                break;
            case States.finished:
                if (_currentState == States.showTutorials)
                {
                    _currentState = state;
                }
                else
                {
                    break;
                }
                break;
            default:
                Debug.Log("State=" + state);
                break;
        }
    }
    //-----------------------------------------------------------------
    private void ShowPopUp()
    {
        // Requests the large confirmation window through the event manager with the localized
        // caption and GetReward as the yes action.
        EventData param = new EventData("OnOpenFormNeededEvent");
        param.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW_BIG;
        param.Data["caption"] = Localer.GetText("Tutorial_42_1");
        param.Data["callbackYes"] = new UnityEngine.Events.UnityAction(GetReward);
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(param);
    }
    //-----------------------------------------------------------------
    private void GetReward()
    {
        // Grants 8 gems, then waits HIDE_TWEEN_TIME before the second dialog; ignoring time scale
        // keeps the delay running even when the game's time scale is zero.
        Singleton<GameManager>.Instance.Settings.User.AddGems(8);
        LeanTween.delayedCall(UIConsts.HIDE_TWEEN_TIME, () => { SetState(States.secondDialogShow); }).setIgnoreTimeScale(true);
    }
    //-----------------------------------------------------------------
    private void ShowArrowToBomb(Vector2 position)
    {
        // Created lazily under the power-ups dock; later calls only move and show it.
        if (_arrow == null)
        {
             _arrow = CreateArrow(_powerUpsDock.gameObject);
        }
        _arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(position.x, position.y, 0f);
        _arrow.ShowArrow();
    }
    //-----------------------------------------------------------------
    private void ShowArrowToRune()
    {
        if (_arrowToRune == null)
        {
            // Parented to the dock's parent rather than the dock, and set to point left-to-right
            // once at creation.
            _arrowToRune = CreateArrow(_powerUpsDock.transform.parent.gameObject);
            _arrowToRune.SetFromLeftToRight();
        }
        var runePos = _uiCreator.ConvertBoardPositionToScreenSpace(_visibleRune.transform.position);
        // Sits 50 units left of the rune: a rune at (200, -300) puts the arrow at (150, -300).
        _arrowToRune.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(runePos.x - 50f, runePos.y, 0f);
        _arrowToRune.ShowArrow();
    }
    //-----------------------------------------------------------------
    private void HideArrowToRune()
    {
        if (_arrowToRune != null)
        {
            _arrowToRune.HideArrow(false);
        }
    }
    //-----------------------------------------------------------------
    private void ShowFirstDialog()
    {
        // The main menu stays disabled through the whole flow and is re-enabled only in
        // HideSecondDialog.
        _mainMenuController.DisableMenu();
        
        Singleton<GameManager>.Instance.Player.TimeStop = true;

        // Keeps the bomb button pressable while the menu is disabled.
        _powerUpsDock.SetButtonInteractable(GameData.PowerUpType.Bomb);
        var bombPosition = _powerUpsDock.GetPowerupPosition(GameData.PowerUpType.Bomb);
        // Arrow goes 50 units right of the bomb button; the second dialog uses 70.
        bombPosition.x += 50f;
        ShowArrowToBomb(bombPosition);
        
        if (_firstDialog == null)
        {
            // Both dialogs use the same prefab; hiding Text_2 here and Text_1 in the second dialog
            // picks the message. Alpha 0 makes the fade-in start from invisible.
            _firstDialog = MatchAnimFabrik.InstantiateObjectWithName("BombUsageTutorialWindow", transform.parent.gameObject, false, false);
            _firstDialog.GetComponent<CanvasGroup>().alpha = 0f;
            _firstDialog.transform.Find("Text_2").gameObject.SetActive(false);
        }
        Helpers.FadeInCanvasGroup(_firstDialog, _firstDialog.GetComponent<CanvasGroup>(), 0.1f, true);
    }
    //-----------------------------------------------------------------
    private void HideFirstDialog()
    {
        // Clears the TimeStop flag set when the dialog appeared; the menu remains disabled.
        Singleton<GameManager>.Instance.Player.TimeStop = false;
        // _arrow exists here because bombActivated is accepted only from firstDialogShow, which
        // ShowFirstDialog precedes.
        _arrow.HideArrow(false);
        Helpers.FadeOutCanvasGroup(_firstDialog, _firstDialog.GetComponent<CanvasGroup>(), 0.1f, false);
    }
    //-----------------------------------------------------------------
    private void ShowSecondDialog()
    {
        // TimeStop is set again here and cleared in HideSecondDialog.
        Singleton<GameManager>.Instance.Player.TimeStop = true;
        
        var bombPosition = _powerUpsDock.GetPowerupPosition(GameData.PowerUpType.Bomb);
        bombPosition.x += 70f;
        ShowArrowToBomb(bombPosition);
        
        if (_secondDialog == null)
        {
            _secondDialog = MatchAnimFabrik.InstantiateObjectWithName("BombUsageTutorialWindow", transform.parent.gameObject, false, false);
            _secondDialog.GetComponent<CanvasGroup>().alpha = 0f;
            _secondDialog.transform.Find("Text_1").gameObject.SetActive(false);
        }
        Helpers.FadeInCanvasGroup(_secondDialog, _secondDialog.GetComponent<CanvasGroup>(), 0.1f, true);
    }
    //-----------------------------------------------------------------
    private void HideSecondDialog()
    {
        Singleton<GameManager>.Instance.Player.TimeStop = false;
        _mainMenuController.EnableMenu();
        _arrow.HideArrow(false);
        Helpers.FadeOutCanvasGroup(_secondDialog, _secondDialog.GetComponent<CanvasGroup>(), 0.1f, false);
    }
    //-----------------------------------------------------------------
    private ArrowScript CreateArrow(GameObject parent)
    {
        // Hidden immediately so each caller decides when to show it.
        var arrow = MatchAnimFabrik.InstantiateObjectWithName("FreePowerupArrowNew", parent, false, false);
        arrow.transform.localScale = Vector3.one;
        var arrowScript = arrow.GetComponent<ArrowScript>();
        arrowScript.HideArrowForce();
        return arrowScript;
    }
    //-----------------------------------------------------------------
    private void ShowTutorHintOnCell(MatchBoard board, Cell cell)
    {
        if (_effectHint == null)
        {
            _effectHint = MatchAnimFabrik.InstantiateBoardEffect(board, "BaseTile_1_outline", cell.gameObject);
            // Looping is forced on the root and every direct child particle system so the outline
            // persists until HideTutorHintOnCell destroys it.
            _effectHint.GetComponent<ParticleSystem>().loop = true;
            foreach (Transform tr in _effectHint.transform)
            {
                var ps = tr.GetComponent<ParticleSystem>();
                if (ps)
                {
                    ps.loop = true;
                }
            }
        }
    }
    //-----------------------------------------------------------------
    private void HideTutorHintOnCell()
    {
        if (_effectHint != null)
        {
            // The field keeps its reference, but Unity's null comparison treats a destroyed object
            // as null once destruction completes, so the next ShowTutorHintOnCell builds a fresh
            // effect.
            Destroy(_effectHint);
        }
    }
    //-----------------------------------------------------------------
    private void TryShowTutorial10()
    {
        // Tutorial 10 is requested, anchored on the bomb button, only if it is still pending and
        // tutorial 9 has been shown.
        if (Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_10) == false 
            && Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_9))
        {
            EventData param = new EventData("OnTutorialNeededEvent");
            param.Data["id"] = TutorialConsts.TUTORIAL_10;
            param.Data["obj"] = _powerUpsDock.getPowerupButton(GameData.PowerUpType.Bomb).gameObject;
            Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(param);
        }
        if (Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_19) == false)
        {
            // The coroutine waits several moves before requesting tutorial 19, then finishes the
            // flow.
            StartCoroutine(WaitAndShowTutotial19());
        }
        else
        {
            SetState(States.finished);
        }
    }
    //-----------------------------------------------------------------
    IEnumerator WaitAndShowTutotial19()
    {
        var delay = new WaitForSeconds(0.1f);
        // Target is five moves from now: with 12 moves used, the request fires once MovesUsed
        // reaches 17.
        var movesCount = Singleton<GameManager>.Instance.Player.MatchBoardData.MovesUsed + 5;
        while (Singleton<GameManager>.Instance.Player.MatchBoardData.MovesUsed < movesCount)
        {
            yield return delay;
        }
        EventData param = new EventData("OnTutorialNeededEvent");
        param.Data["id"] = TutorialConsts.TUTORIAL_19;
        // Finds the level name flag by absolute scene path to anchor the tutorial 19 tip.
        Transform mapMarker = Singleton<GameManager>.Instance.GameFlow.GetUICreator().transform.root.Find("/UICanvas/match_3_main_menu/Map/LevelNameFlag");
        param.Data["obj"] = mapMarker.gameObject;
        Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(param);
        // By now the state is showTutorials, so this is accepted and lets WaitForActions exit and
        // record TUTORIAL_42.
        SetState(States.finished);
    }
    //-----------------------------------------------------------------
    private bool IsRuneVisible(Cell rune)
    {
        // Visible means the canvas position lies inside the canvas shrunk by 100 units on the
        // left, bottom and top and 50 on the right; clamping leaves inside points unchanged. On a
        // 1080-wide canvas x may run from -440 to 490, so x = 500 is clamped and counts as hidden.
        var screenPos = _uiCreator.ConvertBoardPositionToScreenSpace(rune.transform.position);
        var position = new Vector2(Mathf.Clamp(screenPos.x, -_halfCanvasWidth + 100f, _halfCanvasWidth - 50f)
                    , Mathf.Clamp(screenPos.y, -_halfCanvasHeight + 100f, _halfCanvasHeight - 100f));
        return position == (Vector2)screenPos;
    }
    //-----------------------------------------------------------------
    public void SetBombActivated()
    {
        // Accepted only while the first dialog is showing.
        SetState(States.bombActivated);
    }
    //-----------------------------------------------------------------
    public void SetBombUsed()
    {
        // Accepted only from bombActivated; leads to the reward popup.
        SetState(States.bombUsed);
    }
    //-----------------------------------------------------------------
    public void SetBombUnused()
    {
        // Accepted only from bombActivated; hides the rune hint and shows the first dialog again.
        SetState(States.bombNotUsed);
    }
    //-----------------------------------------------------------------
}
