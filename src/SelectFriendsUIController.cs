/*
 * Shows a child friend-selection dialog in one of several modes and passes it settings read from
 * the opening event's data. OpenForm copies the mode, the selection limit, the artifact type, the
 * preselected user and the empty-list message into the dialog, with a default for each missing
 * key. Show refills and shows the dialog before the base show runs. The dialog's raycast blocker
 * stays off while opening and after hiding, and is turned on only in OnShowed.
 */
using UnityEngine;

public class SelectFriendsUIController : BaseUIController
{
    /// <summary>
    /// None is the mode OpenForm falls back to when the event data has no "WindowMode" key.
    /// </summary>
    public enum WindowMode
    {
        None = 0,
        AskLife,
        SendLife,
        AskArtifact,
        SendArtifact,
        SendInvite
    }

    private SelectFriendsScript _selectFriendsWindow;
    private SelectFriendsUIController.WindowMode _windowMode;
    private RectTransform _rectTransform;

    private void Awake()
    {
        base.Awake();

        // Needs a child named "SelectFriendsDialog" carrying SelectFriendsScript. m_Parent gives
        // the dialog a reference back to this controller.
        _selectFriendsWindow = transform.Find("SelectFriendsDialog").gameObject.GetComponent<SelectFriendsScript>();
        _selectFriendsWindow.m_Parent = this;

        _rectTransform = GetComponent<RectTransform>();

        // Non-dynamic instances start inactive until OpenForm activates them.
        if (!Dynamic)
            gameObject.SetActive(false);
    }

    public override bool OpenForm(EventData e)
    {
        TryRescale();

        gameObject.SetActive(true);

        if (e.Data.ContainsKey("WindowMode"))
        {
            // The stored value is cast straight to WindowMode, so a value of an unrelated type
            // such as a string makes the cast throw.
            _windowMode = (SelectFriendsUIController.WindowMode)e.Data["WindowMode"];
            _selectFriendsWindow.m_WindowMode = _windowMode;

            // Only SendArtifact shows all friends. Every other mode, and the missing-key branch,
            // sets this to false.
            if (_windowMode == SelectFriendsUIController.WindowMode.SendArtifact)
                _selectFriendsWindow.m_ShowAllFriends = true;
            else
                _selectFriendsWindow.m_ShowAllFriends = false;
        }
        else
        {
            _windowMode = SelectFriendsUIController.WindowMode.None;
            _selectFriendsWindow.m_WindowMode = _windowMode;
            _selectFriendsWindow.m_ShowAllFriends = false;
            Debug.Log("WindowMode=None");
        }

        // Without "MaxSelect" the limit is 5. With it, the value must unbox to int.
        _selectFriendsWindow.m_MaxSelectionCount = e.Data.ContainsKey("MaxSelect") ? _selectFriendsWindow.m_MaxSelectionCount = (int)e.Data["MaxSelect"] : 5;
        _selectFriendsWindow.m_ArtifactType = e.Data.ContainsKey("ArtifactType") ? (GameData.ItemType)e.Data["ArtifactType"] : GameData.ItemType.None;

        // Missing keys give empty strings rather than null, so the dialog always receives a string
        // here and in NoFriendsMessage.
        _selectFriendsWindow.PreselectedUser = e.Data.ContainsKey("PreselectedUser") ? _selectFriendsWindow.PreselectedUser = (string)e.Data["PreselectedUser"] : "";
        _selectFriendsWindow.NoFriendsMessage = e.Data.ContainsKey("NoFriendsMessage") ? (string)e.Data["NoFriendsMessage"] : "";

        // The blocker is off during opening and is turned on only after the show completes, in
        // OnShowed.
        _selectFriendsWindow.m_RaycastBlocker.SetActive(false);

        return true;
    }

    public override void Show()
    {
        // The dialog refills and shows before base.Show runs the controller's own show logic.
        _selectFriendsWindow.Refill();
        _selectFriendsWindow.show();

        base.Show();
    }

    protected override void OnShowed()
    {
        base.OnShowed();

        // Moving to the last sibling makes Unity draw this form above the other children of its
        // parent.
        _rectTransform.SetAsLastSibling();
        _selectFriendsWindow.m_RaycastBlocker.SetActive(true);
    }

    protected override void OnHided()
    {
        base.OnHided();

        _selectFriendsWindow.m_RaycastBlocker.SetActive(false);
    }
}
