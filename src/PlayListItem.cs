/*
 * A leaderboard row showing the avatar, name, place and points of one LeaderboardData entry.
 * InitItem binds the row to an entry and records its UniqueId. InitItemDynamic later finds that id
 * in a rebuilt list to refresh the place, and for other players' rows the points, so a row keeps
 * its identity while the list reorders. The stored place is what LeaderBoardList sorts rows by.
 * The invite and envelope buttons hide the enclosing window when the leaderboard is the active
 * form, and invite also requests the friend selection form for this row's name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//данный скрипт висит на листайтеме
public class PlayListItem : MonoBehaviour
{
    /// <summary>
    /// Set only by InitItem. InitItemDynamic uses it to find this row's entry.
    /// </summary>
    public int UniqueId { get; set; }
    private LeaderboardData _data;
    public string FacebookId
    {
        get { return _facebookId; }
        set { _facebookId = value; }
    }
    private string _facebookId;
    public Image Avatar;
    public Image Highlight;
    public Sprite DarkHighlight;
    public Text NameText;
    public Text PlaceText;
    public Text PointsText;
    public GameObject EnvelopeButton;
    public GameObject InviteButton;
    private bool _isUser = false;

    /// <summary>
    /// Rank from the entry's Place. GetPlace returns it for sorting.
    /// </summary>
    private int _place;

    private CanvasGroup _canvasGroup;
    void Awake()
    {
        _canvasGroup = gameObject.GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Indexed by AvatarId, so it needs a sprite for every id in use, including 5, 6 and 7.
    /// </summary>
    public List<Sprite> Avatars;
    private string _currentDisplayedID;

    /// <summary>
    /// The lives event is handled only while the row is enabled.
    /// </summary>
    void OnEnable()
    {
        EventManager.OnLivesCountChangedEvent += OnLivesCountChanged;
    }

    void OnDisable()
    {
        EventManager.OnLivesCountChangedEvent -= OnLivesCountChanged;
    }
    
    void OnLivesCountChanged(EventData eData)
    {
        if (EnvelopeButton != null)
            RefreshEnvelopeButton();
    }

    public bool IsUser()
    {
        return _isUser;
    }

    public virtual void InitItem(LeaderboardData data, int place)
    {
        _data = data;
        UniqueId = _data.UniqueId;
        // AvatarId must be a valid index into Avatars.
        Avatar.sprite = Avatars[_data.AvatarId];
        NameText.text = _data.Name;
        _place = _data.Place;
        PlaceText.text = _data.Place.ToString();
        PointsText.text = _data.Points.ToString();
        _isUser = _data.IsPlayer;

        RefreshEnvelopeButton();
    }

    private void RefreshEnvelopeButton()
    {
    }

    /// <summary>
    /// When state is false, the row is dimmed to 40% alpha and made non-interactive. A missing
    /// CanvasGroup is only logged.
    /// </summary>
    public void SetVisible(bool state)
    {
        if (_canvasGroup != null)
        {
            _canvasGroup.alpha = state ? 1.0f : 0.4f;
            _canvasGroup.interactable = state;
        }
        else
        {
            Debug.Log("CanvasGroup not found. GameObject="+gameObject.name);
        }
    }

    public int GetPlace()
    {
        return _place;
    }

    /// <summary>
    /// A linear search by UniqueId. If no entry matches, the row stays unchanged. The user's own
    /// points are not touched here. Points of -1 show the localized invite text.
    /// </summary>
    public virtual void InitItemDynamic(List<LeaderboardData> datas)
    {
        for (int i = 0; i < datas.Count; i++)
        {
            if (UniqueId == datas[i].UniqueId)
            {
                _place = datas[i].Place;
                PlaceText.text = datas[i].Place.ToString();

                if (!_isUser)
                {
                    if (datas[i].Points == -1)
                    {
                        PointsText.text = Localer.GetText("Invite");
                    }
                    else
                    {
                        PointsText.text = datas[i].Points.ToString();
                    }
                }
                break;
            }
        }
    }

    public void SetPointsTextForce(int points)
    {
        // Parses the points on display and replaces them only with a higher score. Shown 1200 and
        // score 1500 gives 1500, while a score of 900 leaves it.
        if (_isUser && int.Parse(PointsText.text) < points && PointsText != null)
        {
            PointsText.text = points.ToString();
        }
    }

    /// <summary>
    /// Clears the name and points, shows only the place and hides the highlight.
    /// </summary>
    public virtual void DisableItem(int place)
    {
        NameText.text = "";
        PlaceText.text = place.ToString();
        PointsText.text = "";
        Highlight.gameObject.SetActive(false);
    }

    /// <summary>
    /// The highlight shows only on the user's row. needRepaint repaints the row white either way,
    /// and the envelope button is then refreshed.
    /// </summary>
    public void UpdateHighlight(int heartsCount, bool needRepaint = false)
    {
        if (_isUser)
        {
            Highlight.gameObject.SetActive(true);
            if (needRepaint)
                PaintWhite();
        }
        else
        {
            Highlight.gameObject.SetActive(false);
            if(needRepaint)
                PaintWhite();
        }

        UpdateEnvelope(heartsCount);
    }

    public void InviteButtonOnClick()
    {
        // SendMessage goes to the row's grandparent, so that object must have a Hide method.
        if (GameFlow.CurrentActiveWindowId == UIConsts.FORM_ID.LEADERBOARD)
            transform.parent.parent.SendMessage("Hide"); //выключается окно (плей/лидерборд)

        //открытие окна приглашений в лайфстилере
        EventData e = new EventData("OnOpenFormNeededEvent");
        // The open form request carries the form id, the invite mode and the name on this row as
        // the preselected user.
        e.Data["form"] = UIConsts.FORM_ID.SELECTFRIENDS_WINDOW;
        e.Data["WindowMode"] = SelectFriendsUIController.WindowMode.SendInvite;
        e.Data["PreselectedUser"] = NameText.text;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }
    
    
    public void EnvelopeButtonOnClick()
    {
        if (GameFlow.CurrentActiveWindowId == UIConsts.FORM_ID.LEADERBOARD)
            transform.parent.parent.SendMessage("Hide"); //выключается окно (плей/лидерборд)
    }
    
    public void UpdateEnvelope(int heartsCount)
    {
        EnvelopeButton.SetActive(false);
    }

    void PaintBlack()
    {
        NameText.color = Color.black;
        PlaceText.color = Color.black;
        PointsText.color = Color.black;
    }

    /// <summary>
    /// Also swaps the highlight sprite to DarkHighlight. Nothing here switches it back.
    /// </summary>
    void PaintWhite()
    {
        NameText.color = Color.white;
        PlaceText.color = Color.white;
        PointsText.color = Color.white;
        Highlight.sprite = DarkHighlight;
    }
}

/// <summary>
/// A value type, so code that changes an element in a list must copy it, edit it and write it back.
/// </summary>
public struct LeaderboardData
{
    public string Name;
    public int UniqueId;
    public int Points;
    public int AvatarId;
    /// <summary>
    /// 1-based rank set by MovePlayerUp, and 0 until then.
    /// </summary>
    public int Place;
    public bool IsPlayer;
}
