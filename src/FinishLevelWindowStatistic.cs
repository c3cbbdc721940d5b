/*
 * Fills the finish-level statistics panel with the treasure-chest and ground-tile progress of the
 * player's current match board, each written as "done/total".
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishLevelWindowStatistic : MonoBehaviour
{
    public Text TreasureChestsCounterText;
    public Text TilesClearedCounter;
    public Text GoldCounter;
    public Text WoodCounter;
    public Text StoneCounter;
    public Text MapExplored;

    public void InitData()
    {
        var matchBoardData = Singleton<GameManager>.Instance.Player.MatchBoardData;

        // Each counter reads as collected over total. For example, 3 chests opened of 5 shows
        // "3/5".
        TreasureChestsCounterText.text = string.Format("{0}/{1}", matchBoardData.BadgeStatistic.TrasureChestsOpened, matchBoardData.BadgeStatistic.TrasureChestsTotal);
        TilesClearedCounter.text = string.Format("{0}/{1}", matchBoardData.BadgeStatistic.GroundTilesCollected, matchBoardData.BadgeStatistic.GroundTilesTotal);
    }
}
