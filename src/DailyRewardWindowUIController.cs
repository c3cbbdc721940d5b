/*
 * Builds a 5 by 6 grid of daily reward slots from the player's reward table and shows how many
 * days remain in the cycle. ReInit destroys any existing slots, lays out fresh ones and refreshes
 * the caption. Start rescales the window and runs ReInit once. Hiding the window clears the
 * player's TimeStop flag.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class DailyRewardWindowUIController : BaseUIController
{
    /// <summary>
    /// Rows times columns (30) is both the slot count and the cycle length that UpdateCaptionsInfo
    /// counts down from.
    /// </summary>
    public static int SLOTS_ROWS = 5;
    public static int SLOTS_COLS = 6;
    const float SLOTS_DX = 126f;
    const float SLOTS_DY = 88f;
    const float SLOTS_START_X = -317f;
    const float SLOTS_START_Y = 170f;

    [SerializeField] Transform _slotsContainer;
    [SerializeField] GameObject _slotPrefab;
    [SerializeField] TextMeshProUGUI _ResetInfoText;

    List<DailyRewardsSlot> _slots;
    
    public override bool OpenForm(EventData e)
    {
        return true;
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnHided()
    {
        base.OnHided();

        Singleton<GameManager>.Instance.Player.TimeStop = false;
    }

    void Start()
    {
        NeedRescale = true;
        TryRescale();

        transform.position = -UIConsts.START_POSITION * 2f;
        ReInit();
    }

    public void ButtonCloseOnClick()
    {
        Hide();
    }

    public override void ReInit()
    {
        base.ReInit();

        ClearSlots();
        CreateSlots();

        UpdateCaptionsInfo();
    }

    private void UpdateCaptionsInfo()
    {
        // With 30 slots, a realDayCount of 28 gives 2 and the plural text key, and 29 gives 1 and
        // the singular key. A count of 30 or more leaves the caption empty.
        int daysLeft = SLOTS_ROWS*SLOTS_COLS - Singleton<GameManager>.Instance.Player.realDayCount;
        if (daysLeft > 0)
        {
            _ResetInfoText.text = string.Format(Localer.GetText("UI.DR_DaysLeft_" + (daysLeft > 1 ? "plural" : "singular")), daysLeft.ToString());
        }
        else
        {
            _ResetInfoText.text = "";
        }
    }

    private void ClearSlots()
    {
        // The list is created lazily, so the first ReInit can clear it before any slots exist.
        if (_slots == null)
        {
            _slots = new List<DailyRewardsSlot>();
        }

        if (_slots.Count > 0)
        {
            for (int i = 0; i < _slots.Count; i++)
            {
                Destroy(_slots[i].gameObject);
            }

            _slots.Clear();
        }
    }

    private void CreateSlots()
    {
        _slotsContainer.transform.localPosition = new Vector3(SLOTS_START_X, SLOTS_START_Y, 0);

        int index;
        int row;
        int col;
        for (row = 0; row < SLOTS_ROWS; row++)
        {
            for (col = 0; col < SLOTS_COLS; col++)
            {
                // Slot numbers start at 1. For example, row 2 and column 3 give 2*6+4 = 16, which
                // reads DailyRewardsTable[15] and is placed at local (378, -176).
                index = row * SLOTS_COLS + (col + 1);

                GameObject slotItem = Instantiate(_slotPrefab, _slotsContainer, false);
                slotItem.name = "DailyRewardsSlot_" + index.ToString();

                slotItem.transform.localPosition = new Vector3(SLOTS_DX * col, -(row * SLOTS_DY), 0);
                DailyRewardsSlot itemUI = slotItem.GetComponent<DailyRewardsSlot>();
                itemUI.InitSlot(this, Singleton<GameManager>.Instance.Player.DailyRewardsTable[index - 1]);
                _slots.Add(itemUI);
            }
        }
    }
}   
