/*
 * Runs a scrolling picker over the locally stored player profiles, where selecting a name,
 * deleting or adding a profile is decided before the window closes. Each opening calls Refill,
 * which reloads the names, restores the scroll position saved in settings and calls
 * UpdateScrollList. UpdateScrollList maps the scroll value to the first visible name and writes
 * four names into four reused slot objects. A click on a list item only changes _currentUser. The
 * actual profile switch and the saved scroll position are applied when the window closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using TMPro;

public class UserSelectionWindowUIController : BaseUIController
{
    /// <summary>
    /// Slot i sits at y = START_Y - ITEMS_DY * i, so the four slots lie at 95, 53, 11 and -31 in
    /// local units.
    /// </summary>
    private const int LIST_SIZE = 4;
    private const float START_X = 0f;
    private const float START_Y = 95f;
    private const float ITEMS_DY = 42f;

    GameObject _button_delete = null;
    GameObject _button_addnew = null;
    RectTransform _button_AddNewRectTransform = null;

    public Scrollbar Scroll { get; set; }

    List<string> _usersNames = null;
    string _currentUser = null;
    List<GameObject> _scrollItems = null;

    public override bool OpenForm(EventData e)
    {
        TryRescale();

        Refill();

        return true;
    }

    void OnScrollValueChanged(float value)
    {
        UpdateScrollList();
    }

    void Refill()
    {
        ReInit();

        _currentUser = GameManager.Instance.Settings.User.Name;

        _usersNames.Clear();

        List<string> tmp = new List<string>();

        foreach (KeyValuePair<string, UserData> pair in GameManager.Instance.Settings.Users)
        {
            tmp.Add(pair.Key);
        }

        // Copying backwards puts the key that the settings enumerate last at the top of the list.
        for (int i = tmp.Count - 1; i >= 0; i--)
        {
            _usersNames.Add(tmp[i]);
        }

        SetCurrentItemNormStart();
    }

    void SetCurrentItemNormStart()
    {
        // Four or fewer names all fit on screen, so the scrollbar is hidden and pinned at 0.
        if (_usersNames.Count < LIST_SIZE + 1)
        {
            Scroll.value = 0f;
            Scroll.gameObject.SetActive(false);
        }
        else
        {
            Scroll.gameObject.SetActive(true);

            // Определить, какой предмет был последним выбран
            Vector2 storedData = GameManager.Instance.Settings.UserSelectionNorm;
            // UserSelectionNorm holds the user count at the time of saving in x and the scroll
            // value in y.
            if ((int)storedData.x == _usersNames.Count)
            {
                // Список пользователей не менялся
                Scroll.value = storedData.y;
            }
            else
            {
                if (storedData.x == 0)
                {
                    Scroll.value = 0f;
                }
                else
                {
                    // A changed count rescales the value proportionally: a saved (5, 0.4) with 6
                    // users now gives 0.4 * 6 / 5 = 0.48. A saved count of 0 skips the division.
                    Scroll.value = storedData.y * _usersNames.Count / storedData.x;
                }

                // Storing the new count lets the next opening with the same count reuse the value
                // directly.
                GameManager.Instance.Settings.UserSelectionNorm = new Vector2(_usersNames.Count, Scroll.value); ;
            }

        }

        UpdateScrollList();
    }


    /// <summary>
    /// Returns the index of the first visible name using a step of 1 / (cnt - 4 + 0.5). With 6
    /// users the step is 0.4, so 0.48 gives 1 (names 1 to 4) and 1.0 gives 2 (the last four). A
    /// value of 0 returns 0 directly, which also covers short lists, whose scrollbar stays at 0.
    /// </summary>
    int NormToItemNumber(float norm)
    {
        if (norm == 0f)
        {
            return 0;
        }

        int cnt = _usersNames.Count;

        float itemMapDy = (1f / (cnt - LIST_SIZE + 0.5f));
        return (int)(norm / itemMapDy);
    }

    /// <summary>
    /// Names on the first page map to 0, and names among the last four are shifted back by 4 - dy.
    /// With cnt = 6 and item = 5, dy is 1, so item becomes 2 and the result is 2 * 0.4 = 0.8.
    /// </summary>
    float ItemNumberToNorm(int item)
    {
        int cnt = _usersNames.Count;

        if (item < LIST_SIZE)
        {
            return 0f;
        }

        int dy = cnt - item;
        if (dy < LIST_SIZE)
        {
            item -= (LIST_SIZE - dy);
        }


        float itemMapDy = (1f / (cnt - LIST_SIZE + 0.5f));

        return item * itemMapDy;
    }

    void Awake()
    {
        _button_delete = transform.Find("ButtonDelete").gameObject;
        _button_addnew = transform.Find("ButtonAddNew").gameObject;
        _button_AddNewRectTransform = _button_addnew.GetComponent<RectTransform>();

        Scroll = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_Users").GetComponent<Scrollbar>();
        Scroll.onValueChanged.AddListener(OnScrollValueChanged);



        _scrollItems = new List<GameObject>();

        // The four slots are built once and then reused. Their names Item_0 to Item_3 match the
        // Item_NOnClick handlers.
        for (int i = 0; i < LIST_SIZE; i++)
        {
            GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/UI/user_selection_window/UserListItem"));

            go.transform.SetParent(transform);
            go.transform.localPosition = new Vector3(START_X, START_Y - ITEMS_DY * i, 0.1f);
            go.transform.localScale = Vector3.one;
            go.name = "Item_" + i;

            _scrollItems.Add(go);
        }

        _usersNames = new List<string>();
        _currentUser = "";

        if (!Dynamic)
        {
            gameObject.SetActive(false);
        }

    }

    void UpdateScrollList()
    {
        int start = NormToItemNumber(Scroll.value);

        for (int i = 0; i < LIST_SIZE; i++)
        {
            // Slots past the end of the list are hidden. With 2 users, slots 2 and 3 are
            // deactivated.
            if (start >= _usersNames.Count)
            {
                _scrollItems[i].SetActive(false);
            }
            else
            {
                _scrollItems[i].SetActive(true);
                _scrollItems[i].transform.Find("Text").GetComponent<TextMeshProUGUI>().text = _usersNames[start];
            }

            start++;
        }

        // The highlight is redone after the texts change, because the selected name may have moved
        // to another slot or scrolled out of view.
        SelectItem(_currentUser);

        // Update Add button position
        UpdateAddButtonPosition();
    }

    void UpdateAddButtonPosition()
    {
        Vector2 addPos = new Vector2(START_X, START_Y);

        // The Add button goes one step below the last visible slot: 2 users give 95 - 84 = 11, and
        // 4 or more give 95 - 168 = -73.
        addPos.y -= (_usersNames.Count > LIST_SIZE) ? (LIST_SIZE * ITEMS_DY) : (_usersNames.Count * ITEMS_DY);

        _button_AddNewRectTransform.anchoredPosition = addPos;
    }

    void ButtonCloseOnClick()
    {
        Hide();

        // По закрытию попапа сохраняем позицию
        GameManager.Instance.Settings.UserSelectionNorm = new Vector2(_usersNames.Count, Scroll.value);

        // The profile switch and its event fire only here, and only when the selection differs
        // from the active user.
        if (_currentUser != GameManager.Instance.Settings.User.Name)
        {
            GameManager.Instance.Settings.ChangeUser(_currentUser);
            EventData ed = new EventData("OnUserChangedEvent");
            GameManager.Instance.EventManager.CallOnUserChangedEvent(ed);
        }
    }

    void ButtonDeleteOnClick()
    {
        Hide();

        EventData e = new EventData("OnOpenFormNeededEvent");

        e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        e.Data["type"] = "delete_user";
        // This passes the highlighted name, which may differ from the active user because
        // switching happens only on close.
        e.Data["parameter"] = _currentUser;

        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    void ButtonAddNewOnClick()
    {
        Hide();

        EventData e = new EventData("OnOpenFormNeededEvent");

        e.Data["form"] = UIConsts.FORM_ID.NEW_USER_WINDOW;
        e.Data["isforce"] = false;

        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    void Item_0OnClick()
    {
        SelectItem(0);
    }

    void Item_1OnClick()
    {
        SelectItem(1);
    }

    void Item_2OnClick()
    {
        SelectItem(2);
    }

    void Item_3OnClick()
    {
        SelectItem(3);
    }


    /// <summary>
    /// Reads the name from the slot's text. Re-clicking the selected slot returns early. Otherwise
    /// every slot is dimmed to 50% alpha and made clickable, and the chosen slot gets full alpha
    /// and is made non-interactable.
    /// </summary>
    void SelectItem(int number)
    {
        GameObject go = _scrollItems[number];

        string newUser = go.transform.Find("Text").GetComponent<TextMeshProUGUI>().text;

        if (_currentUser == newUser)
        {
            return;
        }

        for (int i = 0; i < LIST_SIZE; i++)
        {
            TextMeshProUGUI tmpg = _scrollItems[i].transform.Find("Text").GetComponent<TextMeshProUGUI>();
            _scrollItems[i].GetComponent<Button>().interactable = true;
            tmpg.color = new Color(1f, 1f, 1f, 0.5f);
        }

        _currentUser = newUser;

        go.GetComponent<Button>().interactable = false;
        go.transform.Find("Text").GetComponent<TextMeshProUGUI>().color = new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>
    /// After dimming every slot, this highlights the first slot whose text equals the name. If that
    /// user has scrolled out of view, no slot is highlighted and _currentUser keeps its value.
    /// </summary>
    void SelectItem(string newUser)
    {
        for (int i = 0; i < LIST_SIZE; i++)
        {
            TextMeshProUGUI tmpg = _scrollItems[i].transform.Find("Text").GetComponent<TextMeshProUGUI>();
            _scrollItems[i].GetComponent<Button>().interactable = true;
            tmpg.color = new Color(1f, 1f, 1f, 0.5f);
        }


        for (int i = 0; i < LIST_SIZE; i++)
        {
            GameObject go = _scrollItems[i];
            TextMeshProUGUI tmpg = go.transform.Find("Text").GetComponent<TextMeshProUGUI>();
            if (tmpg.text == newUser)
            {
                _currentUser = newUser;
                go.GetComponent<Button>().interactable = false;

                tmpg.color = new Color(1f, 1f, 1f, 1f);
                return;
            }
        }

    }

    public override void ReInit()
    {
        base.ReInit();

        // Refill calls this on every opening, so the button captions follow the current language.
        _button_addnew.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Localer.GetText("AddNewPlayer");
        _button_delete.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Localer.GetText("Delete");
    }
}
