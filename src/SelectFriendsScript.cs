/*
 * Drives a window where the player picks friends to receive something. Awake finds the child
 * controls by fixed path names, show() sets the title and send label for the window mode, and each
 * row's checkbox change comes back through OnItemStateChanged, which enforces the selection limit
 * and keeps the select-all toggle in step. Sending gathers the names of active, checked rows. In
 * SendLife mode a coroutine can open a confirmation form and wait until OnDialogClosed clears
 * _inCoroutineMode, and while that flag is set, close and send clicks are ignored. Editing the
 * search field unticks select-all and calls Refill, which destroys every row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SelectFriendsScript : MonoBehaviour
{
    public GameObject m_friendElementPrefab;
    
    public SelectFriendsUIController.WindowMode m_WindowMode;
    public bool m_ShowAllFriends;

    public SelectFriendsUIController m_Parent;
    public string NoFriendsMessage;

    public bool m_DefaultSelection;
    /// <summary>
    /// A value of -1 means no limit. A value of 1 makes the rows act like radio buttons: exactly
    /// one stays checked.
    /// </summary>
    public int m_MaxSelectionCount = -1;

    public GameData.ItemType m_ArtifactType;
    public int m_MaxItemsInList = 20;
    public string PreselectedUser;

    public GameObject m_RaycastBlocker;

    /// <summary>
    /// Enabled when a send starts so the window's controls stop taking input; OnEnable switches it
    /// off each time the window opens.
    /// </summary>
    Image _myUIElementsBlocker;

    ScrollRect _scrollView;
    List<FriendElementController> _friendElements;
    Transform _gridLayout;
    InputField _inputField;
    Toggle _toggleSelectAll;
    TextMeshProUGUI _title;
    TextMeshProUGUI _buttonSendLabel;
    /// <summary>
    /// True from the start of SendLifeWithConfirmation until OnDialogClosed; both button handlers
    /// return early while it is set.
    /// </summary>
    bool _inCoroutineMode;
    Coroutine _coroutineSendLife;
    GameObject _noFriendsPanel;
    Transform _STickets;
    bool _firstRefill;

    void Awake()
    {
        _friendElements = new List<FriendElementController>();
        m_ArtifactType = GameData.ItemType.None;

        _scrollView = transform.Find("AllScrollView").GetComponent<ScrollRect>();
        _scrollView.verticalScrollbar.gameObject.AddComponent<FixScrollbarSize>();

        _gridLayout = _scrollView.content.transform;
        _inputField = transform.Find("InputField").GetComponent<InputField>(); ;
        _inputField.onValueChanged.AddListener(InputWindowOnValueChanged);
        _toggleSelectAll = transform.Find("CheckBox_SelectAll").GetComponent<Toggle>();

        _title = transform.Find("Title").GetComponent<TextMeshProUGUI>();
        _buttonSendLabel = transform.Find("ButtonSend/Label").GetComponent<TextMeshProUGUI>();
        
        // Overwrites the public field with the child found by name, so any value assigned in the
        // inspector is replaced.
        m_RaycastBlocker = transform.Find("RaycastBlocker").gameObject;
        _myUIElementsBlocker = transform.Find("MyUIElementBlocker").GetComponent<Image>();

        _noFriendsPanel = transform.Find("NoFriendsPanel").gameObject;

        _STickets = transform.Find("STickets");
    }

    private void OnEnable()
    {
        _myUIElementsBlocker.enabled = false;
        _firstRefill = true;
    }

    private void OnDestroy()
    {
        if (_coroutineSendLife != null)
        {
            StopCoroutine(_coroutineSendLife);
        }
    }

    public void ButtonCloseOnClick()
    {
        // Resolves the controller from the transform parent on first use when it was not assigned.
        if (m_Parent == null)
        {
            m_Parent = gameObject.transform.parent.GetComponent<SelectFriendsUIController>();
        }

        // While a confirmation dialog is pending, closing is left to the coroutine, which hides
        // the window once the dialog closes.
        if (_inCoroutineMode)
        {
            return;
        }

        m_Parent.Hide();
    }

    public void UpdateTickets()
    {
        // Shows the user's trade ticket count. The ticket panel is visible only in SendArtifact
        // mode.
        _STickets.Find("Text").GetComponent<TextMeshProUGUI>().text = Singleton<GameManager>.Instance.Settings.User.TradeTickets.ToString();
        _STickets.gameObject.SetActive(m_WindowMode == SelectFriendsUIController.WindowMode.SendArtifact);
    }

    public void ButtonSendOnClick()
    {
        if (_inCoroutineMode)
            return;

        // SelectedItemsCount returns -1 for an empty list, so this return only happens when rows
        // exist but none is checked.
        if (SelectedItemsCount() == 0)
            return;

        List<string> receivers = new List<string>();
        // Only rows that are active and checked are counted, and each receiver is identified by
        // the row's displayed name text.
        for (int i = 0; i < _friendElements.Count; i++)
        {
            if (_friendElements[i].gameObject.activeSelf == true && _friendElements[i].CheckBox.isOn == true)
            {
                receivers.Add(_friendElements[i].FriendName.text);
            }
        }

        if (receivers.Count > 0)
        {
            _myUIElementsBlocker.enabled = true;

        // When a limit is set and there are more receivers than it allows, the click ends here
        // without sending or hiding.
        if (m_MaxSelectionCount != -1 && m_MaxSelectionCount < receivers.Count)
                return;

            switch (m_WindowMode)
        {
            case SelectFriendsUIController.WindowMode.SendLife:
                bool giveLifes = false;
                    List<string> showOnceUsers = new List<string>();
                    for (int i = 0; i < receivers.Count; i++)
                    {
                    }

                    if (giveLifes)
                    _coroutineSendLife = StartCoroutine(SendLifeWithConfirmation(showOnceUsers));

                break;
            case SelectFriendsUIController.WindowMode.AskLife:
                break;
            case SelectFriendsUIController.WindowMode.SendInvite:
                break;
            default:
                Debug.Log("Unknown window mode.");
                break;
        }

        
        // If SendLife started the confirmation coroutine, hiding waits for the dialog to close;
        // otherwise the window hides at once.
        if (_inCoroutineMode)
            return;

        m_Parent.Hide();
    }
    }

    /// <summary>
    /// Sets the busy flag before raising the open-form event, so clicks are blocked from the first
    /// frame. It passes this transform as the callback, polls once per frame until OnDialogClosed
    /// clears the flag, and only then hides the window.
    /// </summary>
    IEnumerator SendLifeWithConfirmation(List<string> receivers)
    {
        _inCoroutineMode = true;

        EventData eventOpen = new EventData("OnOpenFormNeededEvent");
        eventOpen.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        eventOpen.Data["type"] = "information_dialog";
        eventOpen.Data["parameter"] = Localer.GetText("FB_AlreadyRecevedFreeLife");
        eventOpen.Data["callback"] = transform;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventOpen);

        while (_inCoroutineMode)
        {
            yield return null;
        }

        m_Parent.Hide();
    }

    /// <summary>
    /// Clearing the flag ends the polling loop in SendLifeWithConfirmation on its next frame.
    /// </summary>
    public void OnDialogClosed()
    {
        _inCoroutineMode = false;
    }

    void InputWindowOnValueChanged(string value)
    {
        // The list is about to be rebuilt, so select-all is unticked first.
        if (_toggleSelectAll.isOn)
        {
            _toggleSelectAll.isOn = false;
        }
        Refill();
    }

    /// <summary>
    /// With a limit of 1, checking a row unchecks all the others, and unchecking the last checked
    /// row re-checks it. With a larger limit, a check beyond it is undone. For example, with a
    /// limit of 3, checking a fourth row gives a count of 4, which is greater than 3, so that row
    /// is unchecked again.
    /// </summary>
    public void OnItemStateChanged(FriendElementController sender, bool state)
    {
     
        if (state)
        {
            if (m_MaxSelectionCount == 1)
            {
                    // max possible is one, so we need to disable others
                    for (int i = 0; i < _friendElements.Count; i++)
                    {
                        if (_friendElements[i] != sender)
                        {
                            _friendElements[i].CheckBox.isOn = false;
                        }
                    }
            }

            if (m_MaxSelectionCount != -1 && SelectedItemsCount() > m_MaxSelectionCount)
            {
                sender.CheckBox.isOn = false;
            }
        }
        else
        {
            if (m_MaxSelectionCount == 1 && SelectedItemsCount() == 0)
            { 
                sender.CheckBox.isOn = true;
            }
        }

        // Select-all mirrors the rows: it turns off when any row is unchecked and on when every
        // row is checked.
        if (_toggleSelectAll.isOn && SelectedItemsCount() != _friendElements.Count)
        {
            _toggleSelectAll.isOn = false;
        }

        if (SelectedItemsCount() == _friendElements.Count)
        {
            _toggleSelectAll.isOn = true;
        }
    }

    public void Refill()
    {
        if (m_friendElementPrefab == null)
        {
            // When no prefab is assigned, it is loaded from Resources.
            m_friendElementPrefab = Resources.Load<GameObject>("Prefabs/UI/select_friends_window/FriendElement");
        }

        // Destroys every row object and starts a new empty list, so counts and selections start
        // from nothing.
        for (int i = 0; i < _friendElements.Count; i++)
        {
            DestroyObject(_friendElements[i].gameObject);
        }

        _friendElements = new List<FriendElementController>();

        _firstRefill = false;
    }

    /// <summary>
    /// Shows the list controls and hides the no-friends panel, or the reverse. The ticket panel
    /// follows the same state whatever the mode.
    /// </summary>
    void SetActiveControlls(bool state)
    {
        _inputField.gameObject.SetActive(state);
        _scrollView.gameObject.SetActive(state);
        SetActiveSelectAllControll(state);

        _buttonSendLabel.transform.parent.gameObject.SetActive(state);
        _STickets.gameObject.SetActive(state);

        _noFriendsPanel.SetActive(!state);
    }

    void SetActiveSelectAllControll(bool state)
    {
        transform.Find("CheckBox_SelectAll").gameObject.SetActive(state);
    }

    /// <summary>
    /// Flips the toggle. Turning it off clears every row. With no limit, every row is checked. With
    /// a limit, rows are cleared and then the first min(limit, count) rows are checked; for
    /// example, a limit of 5 with 12 rows checks rows 0 to 4.
    /// </summary>
    public void SelectAllOnClick()
    {
        _toggleSelectAll.isOn = !_toggleSelectAll.isOn;

        if (_toggleSelectAll.isOn == false)
        {
            DeselectAll();
            return;
        }

        if (m_MaxSelectionCount == -1)
        {
            for (int i = 0; i < _friendElements.Count; i++)
            {
                _friendElements[i].CheckBox.isOn = true;
            }
        }
        else
        {
            DeselectAll();
            for (int i = 0; i < Mathf.Min(m_MaxSelectionCount, _friendElements.Count); i++)
            {
                _friendElements[i].CheckBox.isOn = true;
            }
        }
        // Forced back on because the per-row handler turns select-all off while not every row is
        // checked.
        _toggleSelectAll.isOn = true;
    }
 
    /// <summary>
    /// Resets the search text and sets only the select-all toggle, not the rows, to
    /// m_DefaultSelection. It then picks localized title and button texts by mode; an unknown mode
    /// falls back to the literal title "Title".
    /// </summary>
    public void show()
    {
        _inputField.text = "";
        _toggleSelectAll.isOn = m_DefaultSelection;

        switch (m_WindowMode)
        {
            case SelectFriendsUIController.WindowMode.AskLife:
                {    _title.text = Localer.GetText("askLiveTitle"); 
                _buttonSendLabel.text = Localer.GetText("SendRequest");
                }
                break;
            case SelectFriendsUIController.WindowMode.SendArtifact:
                {   _title.text = Localer.GetText("giveGiftTitle"); 
                _buttonSendLabel.text = Localer.GetText("SendArtifactButton");
                }
                break;
            case SelectFriendsUIController.WindowMode.SendInvite:
                { _title.text =  Localer.GetText("InviteTitle"); 
                _buttonSendLabel.text =  Localer.GetText("SendInvite");
                }
                break;
            case SelectFriendsUIController.WindowMode.SendLife:
                {
                 _title.text = Localer.GetText("SendLifeTitle"); 
                _buttonSendLabel.text = Localer.GetText("SendLifeButton");
                }
                break;
            default:
                {
                _title.text = "Title"; 
                _buttonSendLabel.text = Localer.GetText("SendRequest");
                Debug.Log("Unknown window mode");
                }
                break;
        }

    }

    private int SelectedItemsCount()
    {
        // The count starts at -1 when there are no rows, so an empty list never yields 0.
        int count = _friendElements.Count > 0 ? 0 : -1;
        for (int i = 0; i < _friendElements.Count; i++)
        {
            if (_friendElements[i].CheckBox.isOn)
                count++;
        }
        return count;
    }

    void DeselectAll()
    {
        for (int i = 0; i < _friendElements.Count; i++)
        {
            _friendElements[i].CheckBox.isOn = false;
        }
    }
}
