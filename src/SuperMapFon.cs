/*
 * Fills the stats panel of the full-screen super map window: level number, elapsed timer, jump
 * button or jump meter, bonus goal and collection counts. UpdateStatsList lays rows out by hand,
 * starting y at 50 and raising it after each visible row, each row holding a caption at x 0 and
 * its count at x 230. The order upward is bonus goal, map explored, the optional counts, the
 * Optional caption, runes, then the Required caption. Rows whose total is zero are hidden and take
 * no space. Start initialises the jump meter once before it is shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class SuperMapFon : MonoBehaviour
{
    /// <summary>
    /// Step between ordinary stat rows; DY2 is the larger step used after the bonus goal and
    /// Optional caption.
    /// </summary>
    const float DY = 32f;
    const float DY2 = 50f;
    const float COUNT_TEXTS_X = 230f;

    public RawImage AImage;
    public TextMeshProUGUI LevelText;
    public GameObject RequiredCaption;
    public GameObject RunesCaption;
    public GameObject TilesCaption;
    public GameObject CratesCaption;
    public GameObject TreasureChestsCaption;
    public GameObject ResourceVeinsCaption;
    public GameObject HiddenItemsCaption;
    public GameObject MapExploredCaption;
    public GameObject BonusGoalCaption;
    public GameObject OptionalCaption;
    public GameObject JumpGroup;
    public GameObject BonusGoalCheckmark;
    public GameObject JumpMeterBoardFullScreen;

    public TextMeshProUGUI RunesCount;
    public TextMeshProUGUI TilesCount;
    public TextMeshProUGUI CratesCount;
    public TextMeshProUGUI TreasureChestsCount;
    public TextMeshProUGUI ResourceVeinsCount;
    public TextMeshProUGUI HiddenItemsCount;
    public TextMeshProUGUI MapExploredCount;
    public TextMeshProUGUI BonusGoalText;
    public TextMeshProUGUI Timer;

    MatchManager match;

    private void Start()
    {
        JumpMeterBoardFullScreen.GetComponent<JumpMeterMap>().Init();
    }

    public void UpdateStatsList()
    {
        LevelText.text = Localer.GetText("SMB_Level") + Singleton<GameManager>.Instance.Player.CurrentLevelNumber;

        float y = 0f;
        MatchBoardData data = Singleton<GameManager>.Instance.Player.MatchBoardData;
        bool hasJump = Singleton<GameManager>.Instance.Player.Sunburst;
        bool anyOptionalStatValid = false;

        // StartLevelTime is taken as whole seconds: 3725 shows 1:02:05 and 125 shows 02:05.
        System.TimeSpan t = new System.TimeSpan(0, 0, Singleton<GameManager>.Instance.Player.StartLevelTime);
        if (t.Hours > 0)
            Timer.text = string.Format("{0}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);
        else
            Timer.text = string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);

        // With the jump available the jump button group shows; otherwise the full-screen jump
        // meter is shown and refreshed.
        if (hasJump)
        {
            JumpGroup.SetActive(true);
            JumpMeterBoardFullScreen.SetActive(false);
        }
        else
        {
            JumpGroup.SetActive(false);
            JumpMeterBoardFullScreen.SetActive(true);
            JumpMeterBoardFullScreen.GetComponent<JumpMeterMap>().ShowJumpMeter();
        }

        match = FindObjectOfType<MatchManager>();
        // Starting offset, so the first row sits at y 50.
        y += DY2;

        // An empty bonus goal hides its caption, text and checkmark and adds no row height.
        if (string.IsNullOrEmpty(match.GetGameBoard().BonusGoalText))
        {
            BonusGoalCaption.SetActive(false);
            BonusGoalText.gameObject.SetActive(false);
            BonusGoalCheckmark.SetActive(false);
        }
        else
        {
            BonusGoalCheckmark.SetActive(false);
            BonusGoalCaption.transform.localPosition = new Vector3(0, y, 0);
            BonusGoalText.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
            BonusGoalCaption.SetActive(true);
            BonusGoalText.gameObject.SetActive(true);
            BonusGoalText.text = match.GetGameBoard().BonusGoalText;
            if (Singleton<GameManager>.Instance.Player.MatchBoardData.BadgeStatistic.BonusGoal == true)
            {
                BonusGoalCheckmark.SetActive(true);
                // Checkmark sits at x 200, a quarter row (8 units) above the bonus goal baseline.
                BonusGoalCheckmark.transform.localPosition = new Vector3(200, y + (DY / 4), 0);
            }
            y += DY2;
        }

        MapExploredCount.gameObject.SetActive(true);
        MapExploredCaption.SetActive(true);
        
        // Map explored is shown in every case, as a percentage.
        MapExploredCount.text = data.BadgeStatistic.MapExplored + " %";
        MapExploredCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
        MapExploredCaption.transform.localPosition = new Vector3(0, y, 0);
        y += DY;

        // Already true here, so the Optional caption that follows is shown even when every
        // optional count is hidden.
        anyOptionalStatValid = true;

        // Each optional count follows the same pattern: shown as collected/total at the current y
        // when its total is positive, otherwise hidden without advancing y.
        if (data.BadgeStatistic.TotalItems > 0)
        {
            HiddenItemsCount.gameObject.SetActive(true);
            HiddenItemsCaption.SetActive(true);
            HiddenItemsCount.text = data.BadgeStatistic.CollectedItems + "/" + data.BadgeStatistic.TotalItems;
            HiddenItemsCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
            HiddenItemsCaption.transform.localPosition = new Vector3(0, y, 0);
            y += DY;
            anyOptionalStatValid = true;
        }
        else
        {
            HiddenItemsCount.gameObject.SetActive(false);
            HiddenItemsCaption.SetActive(false);
        }

        if (data.BadgeStatistic.ResourceVeinsTotal > 0)
        {
            ResourceVeinsCount.gameObject.SetActive(true);
            ResourceVeinsCaption.SetActive(true);

            ResourceVeinsCount.text = data.BadgeStatistic.ResourceVeinsDepleted + "/" + data.BadgeStatistic.ResourceVeinsTotal;
            ResourceVeinsCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
            ResourceVeinsCaption.transform.localPosition = new Vector3(0, y, 0);
            y += DY;
            anyOptionalStatValid = true;
        }
        else
        {
            ResourceVeinsCount.gameObject.SetActive(false);
            ResourceVeinsCaption.SetActive(false);
        }

        if (data.BadgeStatistic.TrasureChestsTotal > 0)
        {
            TreasureChestsCount.gameObject.SetActive(true);
            TreasureChestsCaption.SetActive(true);

            TreasureChestsCount.text = data.BadgeStatistic.TrasureChestsOpened + "/" + data.BadgeStatistic.TrasureChestsTotal;
            TreasureChestsCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
            TreasureChestsCaption.transform.localPosition = new Vector3(0, y, 0);
            y += DY;
            anyOptionalStatValid = true;
        }
        else
        {
            TreasureChestsCount.gameObject.SetActive(false);
            TreasureChestsCaption.SetActive(false);
        }

        if (data.BadgeStatistic.TotalCrates > 0)
        {
            CratesCount.gameObject.SetActive(true);
            CratesCaption.SetActive(true);

            CratesCount.text = data.BadgeStatistic.ClearedCrates + "/" + data.BadgeStatistic.TotalCrates;
            CratesCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
            CratesCaption.transform.localPosition = new Vector3(0, y, 0);
            y += DY;
            anyOptionalStatValid = true;
        }
        else
        {
            CratesCount.gameObject.SetActive(false);
            CratesCaption.SetActive(false);
        }

        if (data.BadgeStatistic.GroundTilesTotal > 0)
        {
            TilesCount.gameObject.SetActive(true);
            TilesCaption.SetActive(true);

            TilesCount.text = data.BadgeStatistic.GroundTilesCollected + "/" + data.BadgeStatistic.GroundTilesTotal;
            TilesCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
            TilesCaption.transform.localPosition = new Vector3(0, y, 0);
            y += DY;
            anyOptionalStatValid = true;
        }
        else
        {
            TilesCount.gameObject.SetActive(false);
            TilesCaption.SetActive(false);
        }

        // Printed above the optional rows, since y has grown past them.
        if (anyOptionalStatValid)
        {
            OptionalCaption.SetActive(true);
            OptionalCaption.transform.localPosition = new Vector3(0, y, 0);
            y += DY2;
        }
        else
        {
            OptionalCaption.SetActive(false);
        }

        RunesCount.gameObject.SetActive(true);
        RunesCaption.SetActive(true);

        // Runes are always listed, in the required section above the Optional caption.
        RunesCount.text = data.BadgeStatistic.ItemsInStonesCollected + "/" + data.BadgeStatistic.ItemsInStonesTotal;
        RunesCount.transform.localPosition = new Vector3(COUNT_TEXTS_X, y, 0);
        RunesCaption.transform.localPosition = new Vector3(0, y, 0);
        y += DY;

        RequiredCaption.SetActive(true);
        // Top row of the panel; y is not advanced further.
        RequiredCaption.transform.localPosition = new Vector3(0, y, 0);
    }
}
