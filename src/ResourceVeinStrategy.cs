/*
 * Builds resource veins from map tiles that carry a "veintype" property on the "Resource veins"
 * layer, keeps them in the board's shared ResourceVeinsData list, and drains them as chips next to
 * them are cleared. OnInit has to run before the other callbacks, because it fills _veins and
 * applies saved capacities by vein Id. OnMatch works out each vein's yield and lowers Capacity at
 * once. It then queues the popup, the depletion effect and DestroyVein on _actionWorker, which
 * only advances when Update runs. ShowPopup passes the yield to the board as a BVT_ReceiveResource
 * value and sets the shake that Update plays out on the vein's cells.
 */
using System.Collections.Generic;
using UnityEngine;
using X_UniTMX;

public class ResourceVeinStrategy : IBoardStrategy
{
    private MatchBoard _board;
    /// <summary>
    /// Same list object as MatchBoardData.ResourceVeinsData, so the save code iterates exactly
    /// these veins; a vein's index in it equals its Id.
    /// </summary>
    private List<ResourceVein> _veins;
    /// <summary>
    /// Holds the delayed actions queued by OnMatch and DestroyVein; they only advance when Update
    /// calls UpdateActions.
    /// </summary>
    private ZActionWorker _actionWorker;

    public ResourceVeinStrategy()
    {
        _veins = null;

        _actionWorker = new ZActionWorker();
    }

    public void OnUnInit()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
        _veins = _board.MatchBoardData.ResourceVeinsData;
        // Clearing restarts Ids at 0 on each init, since Ids come from the list count.
        _veins.Clear();

        // Id-to-vein lookup, used only when saved capacities are applied below.
        Dictionary<int, ResourceVein> veins = new Dictionary<int, ResourceVein>();

        foreach (var layer in board.MapData.Layers)
        {
            if (layer.NameWithoutIndex == "Resource veins")
            {
                for (int x = 0; x < layer.Tiles.Width; x++)
                {
                    for (int y = 0; y < layer.Tiles.Height; y++)
                    {
                        var tile = layer.Tiles[x, y];

                        if (tile != null && tile.HasProperty("veintype"))
                        {
                            ResourceVein vein = new ResourceVein();
                            string type = tile.GetPropertyAsString("veintype");
                            // A type string that matches none of these leaves Type at its default
                            // value.
                            if (type == "rt_gold")
                                vein.Type = ResourceType.Gold;
                            if (type == "rt_wood")
                                vein.Type = ResourceType.Wood;
                            if (type == "rt_rock")
                                vein.Type = ResourceType.Stone;

                            vein.Pos = new BoardPos(x, y);
                            // A horizontally mirrored cell object means the tile marks the vein's
                            // right edge, so the anchor shifts left to keep Pos at the left edge;
                            // e.g. with a width of 3, a flipped tile at x=10 gives Pos.x=8 and
                            // covers cells 8 to 10.
                            if (board.GetCell(x, y).CellGameObject.transform.localScale.x < 0)
                                vein.Pos.x -= MatchConsts.ResourceVeinSize.x-1;

                            for (int x1 = 0; x1 < MatchConsts.ResourceVeinSize.x; x1++)
                                for (int y1 = 0; y1 < MatchConsts.ResourceVeinSize.y; y1++)
                                {
                                    var veinCell = board.GetCell(vein.Pos.x + x1, vein.Pos.y + y1);
                                    vein.Cells.Add(veinCell);
                                }

                            vein.Capacity = MatchConsts.ResourceVeinCapacity;

                            var centralCell = board.GetCell(vein.CenterPos().x, vein.CenterPos().y);
                            if (centralCell)
                            {
                                int areaIndex = centralCell.AreaIndex;
                                // When the centre cell has area -1, the first vein cell in block
                                // order (x outer, y inner) with another area is used; if no cell
                                // has one, the vein keeps -1.
                                if (areaIndex == -1)
                                {
                                    foreach (var cell in vein.Cells)
                                    {
                                        if (cell.AreaIndex != -1)
                                        {
                                            areaIndex = cell.AreaIndex;
                                            break;
                                        }
                                    }
                                }

                                // Only areas 0 and -2 start visible; cells in any other area are
                                // hidden and their objects deactivated.
                                bool canBeVisible = areaIndex == 0 || areaIndex == -2;
                                
                                foreach (var cell in vein.Cells)
                                {
                                    cell.Visible = canBeVisible;
                                    if (cell.CellGameObject != null)
                                    {
                                        cell.CellGameObject.SetActive(canBeVisible);
                                        // A cell's AreaIndex is rewritten only when the cell has a
                                        // game object.
                                        cell.AreaIndex = areaIndex;
                                    }
                                }

                                vein.AreaIndex = areaIndex;
                                // -2 is stored on the vein as area 0, so statistics and save data
                                // count it under the first area.
                                if (areaIndex == -2)
                                    vein.AreaIndex = 0;

                            }
                            // Ids follow scan order (layers, then x, then y), and saved capacities
                            // are matched back by Id.
                            vein.Id = _veins.Count;
                            _veins.Add(vein);
                            board.MatchBoardData.BadgeStatistic.ResourceVeinsTotal++;
                            // The per-area total only counts when that area has an AreaData entry.
                            if (board.MatchBoardData.AreaData.ContainsKey(vein.AreaIndex))
                                board.MatchBoardData.AreaData[vein.AreaIndex].BadgeStatistic.ResourceVeinsTotal++;

                            veins.Add(vein.Id, vein);
                        }
                    }
                }
            }
        }

        // A saved capacity replaces the full one; a vein saved at zero gets its depleted look
        // right away without DestroyVein, so totals, score and events are not added again.
        if (GameManager.Instance.Player.IsCurrentLevelSaved())
        {
            foreach (var savedVein in GameManager.Instance.Player.SavedActiveLevelData.BoardData.OpenedResourceVeins)
            {
                ResourceVein vein = veins[savedVein.Id];
                vein.Capacity = savedVein.Capacity;

                if (vein.IsEmpty())
                    SwapVeinFixedTexture(vein);
            }
        }
    }

    /// <summary>
    /// Linear search of every vein's cells by BoardPos; returns null for a null cell or for a cell
    /// that lies outside every vein.
    /// </summary>
    private ResourceVein GetResourceVeinByCell(Cell cellToTest)
    {
        if (cellToTest)
        {
            foreach (var vein in _veins)
            {
                foreach (var cell in vein.Cells)
                {
                    if (cell.BoardPos == cellToTest.BoardPos)
                    {
                        return vein;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// For each non-empty vein, every cleared cell next to it yields 3 resources (4 with the
    /// Extractor), a flying particle and 2 score points; a cell that touches several vein cells
    /// still counts once.
    /// </summary>
    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
        for (int i = 0; i < _veins.Count; i++)
        {
            var vein = _veins[i];
            if (vein.IsEmpty())
                continue;

            int countToAdd = 0;
            foreach (var cell in aDellCell)
            {
                if (IsCellConnectedToVein(vein, cell))
                {
                    if (!vein.IsEmpty())
                    {
                        countToAdd += 3;
                        if (GameManager.Instance.Player.Extractor)
                            countToAdd += 1; // Extractor bonus;

                        GameObject go = MatchAnimFabrik.InstantiateObjectWithName("VeinFlyingParticle", _board.EffectsContainer);
                        go.transform.position = cell.transform.position;

                        // The particle flies to the cell one column right of the centre in 0.4 s,
                        // the same delay the popup waits.
                        var blackholeCell = _board.GetCell(vein.CenterPos() + new BoardPos(1, 0));
                        if (blackholeCell)
                            LeanTween.move(go, blackholeCell.transform.position, 0.4f).setDestroyOnComplete(true);

                        board.AddScorePoints(cell, 2, true);
                    }
                }
            }

            if (countToAdd > 0)
            {
                // Clamped to what remains; e.g. two adjacent cleared cells with the Extractor give
                // 8, so a vein with 5 left yields 5 and becomes empty.
                if (countToAdd > vein.Capacity)
                    countToAdd = vein.Capacity;

                // vein and countToAdd are declared inside the loop body, so each queued lambda
                // keeps its own vein and amount.
                _actionWorker.AddParalelAction(new ExecuteAction(() =>
                {
                    ShowPopup(countToAdd, vein);
                }, 0.4f));

                // Capacity drops now rather than when the popup fires, so another match before
                // then already sees the lower amount.
                vein.Capacity -= countToAdd;

                if (vein.IsEmpty())
                {
                    // The effect and the destruction both run 1 s later, after the popup at 0.4 s.
                    _actionWorker.AddParalelAction(new ExecuteAction(() =>
                    {
                        PlayDestroyParticle(vein);
                    }, 1f));
                    _actionWorker.AddParalelAction(new ExecuteAction(() =>
                    {
                        DestroyVein(vein);
                    }, 1f));
                }
            }
        }
    }
	
    /// <summary>
    /// Records the depletion in the totals and in the current level's map point data, swaps the
    /// cells to their fixed look, awards 50 points and schedules a normal board refresh 2 s later.
    /// </summary>
    private void DestroyVein(ResourceVein vein)
    {
        _board.MatchBoardData.BadgeStatistic.ResourceVeinsDepleted++;
        if (_board.MatchBoardData.AreaData.ContainsKey(vein.AreaIndex))
            _board.MatchBoardData.AreaData[vein.AreaIndex].BadgeStatistic.ResourceVeinsDepleted++;
        SwapVeinFixedTexture(vein);
        Cell centerCell = _board.GetCell(vein.CenterPos());
        
        Vector3 displayPosition = _board.ConvertPositionFromLocalToScreenSpace(centerCell.transform.position);
        EventData eData = new EventData("OnResourceVeinDepleted");
        // x is shifted right by half a cell from the centre cell's screen position.
        eData.Data["x"] = displayPosition.x + MatchConsts.HALF_CELL_SIZE.x;
        eData.Data["y"] = displayPosition.y;
        GameManager.Instance.EventManager.CallOnResourceVeinDepleted(eData);

        _board.AddScorePoints(centerCell, 50, false);
        _board.UpdateBoardStatistic();

        // The centre cell's unique id identifies the vein across plays of the level; ShowPopup
        // halves the yield of veins listed here.
        int id = centerCell.GetUniqueId();
        MapPointData mpdata = null;
        if (GameManager.Instance.Player.MapPointsData.TryGetValue(GameManager.Instance.Player.CurrentLevelNumber.ToString(), out mpdata))
        {
            // The check keeps the list free of duplicates when the vein is depleted again on a
            // later play.
            if (!mpdata.DepletedResourceVeins.Contains(id))
                mpdata.DepletedResourceVeins.Add(id);
        }

        _actionWorker.AddParalelAction(new ExecuteAction(() =>
        {
            _board.SetMustRefresh(RefreshType.RT_Normal);
        }, 2.0f));

        DailyQuestManager.OnDailyQuestEvent(DailyQuestType.Clear_X_ResourceVeins, 1);
    }

    /// <summary>
    /// Hides each cell's normal object and shows its fixed one, copying the normal object's scale
    /// so a mirrored vein stays mirrored.
    /// </summary>
    private void SwapVeinFixedTexture(ResourceVein vein)
    {
        foreach (var cell in vein.Cells)
        {
            if (cell.CellGameObject != null)
                cell.CellGameObject.SetActive(false);
            if (cell.FixedCellGameObject != null)
            {
                cell.FixedCellGameObject.SetActive(true);
                if (cell.CellGameObject != null)
                    cell.FixedCellGameObject.transform.localScale = cell.CellGameObject.transform.localScale;
            }
        }
    }

    private void PlayDestroyParticle(ResourceVein vein)
    {
        MusicManager.playSound("resource_vein_deplete");
        GameObject go = MatchAnimFabrik.InstantiateBoardEffect(_board, "VeinDepleted", _board.EffectsContainer);
        go.transform.position = _board.GetCell(vein.CenterPos()).transform.position;
        GameObject.Destroy(go, 1.5f);
    }

    private void ShowPopup(int countToAdd, ResourceVein vein)
    {
        int amount = countToAdd;
        var cell = _board.GetCell(vein.CenterPos());
        int id = cell.GetUniqueId();
        MapPointData mpdata = null;
        if (GameManager.Instance.Player.MapPointsData.TryGetValue(GameManager.Instance.Player.CurrentLevelNumber.ToString(), out mpdata))
        {
            // A vein already depleted on an earlier play of this level gives half, by integer
            // division: 3 becomes 1, 4 becomes 2.
            if (mpdata.DepletedResourceVeins.Contains(id))
                amount /= 2;
        }
        MusicManager.playSound("resource_vein_match");

        Vector3 displayPosition = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);
        EventData eData = new EventData("OnResourceVeinGiveResource");
        eData.Data["type"] = (int)vein.Type;
        eData.Data["amount"] = amount;
        eData.Data["x"] = displayPosition.x;
        eData.Data["y"] = displayPosition.y;
        GameManager.Instance.EventManager.CallOnResourceVeinGiveResource(eData);

        // The shake uses the full, unhalved amount: 3 gives strength 1 and 4 gives about 1.33,
        // played out by Update over 0.3 s.
        vein.ShakeStrength = countToAdd * 1f / 3f;
        vein.ShakeTime = 0.3f;

        // ResourcesStrategy.OnSetValue handles BVT_ReceiveResource by calling ReceiveResource,
        // here with the vein type as id and the possibly halved amount.
        _board.SetBoardValue(BoardValueType.BVT_ReceiveResource, (int)vein.Type, amount, BoardPos.Zero);
    }

    /// <summary>
    /// True only when the cell is one step left, right, up or down from a vein cell that lacks
    /// CA_RV_Accessible; diagonal or same-position cells and accessible vein cells do not count.
    /// </summary>
    private bool IsCellConnectedToVein(ResourceVein vein, Cell cell)
    {
        foreach (var veinCell in vein.Cells)
        {
            if (!veinCell.TileAttributes.ContainsAttr(CellAttribute.CA_RV_Accessible))
            {
                BoardPos xdiff = veinCell.BoardPos - cell.BoardPos;
                if ((Mathf.Abs(xdiff.x) == 1 && Mathf.Abs(xdiff.y) == 0) || (Mathf.Abs(xdiff.y) == 1 && Mathf.Abs(xdiff.x) == 0))
                    return true;
            }
        }
        return false;
    }

    public void Update(MatchBoard board, float dt)
    {
        foreach (var vein in _veins)
        {
            if (vein.ShakeTime > 0)
            {
                Vector3 randomOffset = new Vector3();
                // Each axis gets a random offset within plus or minus ShakeStrength/100, e.g. up
                // to 0.01 for strength 1.
                randomOffset.x = Random.Range(-vein.ShakeStrength, vein.ShakeStrength) / 100f;
                randomOffset.y = Random.Range(-vein.ShakeStrength, vein.ShakeStrength) / 100f;

                vein.ShakeTime -= dt;
                // When the time runs out the offset becomes zero, so the last write puts the cells
                // back at their local origin.
                if (vein.ShakeTime < 0)
                {
                    vein.ShakeTime = 0;
                    vein.ShakeStrength = 0;
                    randomOffset = Vector3.zero;
                }

                foreach (var cell in vein.Cells)
                {
                    if (cell.CellGameObject != null)
                        cell.CellGameObject.transform.localPosition = randomOffset;
                }
            }
        }

        _actionWorker.UpdateActions(dt);
    }

    /// <summary>
    /// Cheat path that empties the vein holding the given cell at once, without the delays and the
    /// popup that OnMatch uses.
    /// </summary>
    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_DepleteVeinByCheat)
        {
            Cell cellToTest = board.GetCell(boardPos);
            ResourceVein vein = GetResourceVeinByCell(cellToTest);

            if (vein != null && !vein.IsEmpty())
            {
                vein.Capacity = 0;

                PlayDestroyParticle(vein);
                DestroyVein(vein);
            }
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
