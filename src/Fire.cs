/*
 * Runs the fire bonus as a wave-by-wave flood over the board. Start burns the chosen cell and
 * makes it the first frontier, and every FIRE_SPREAD_SPEED seconds TryToSpreadFire burns the
 * frontier's unlocked four-way neighbours that CouldBurnCell accepts, then finishes the old
 * frontier cells. BurnCell locks each cell it touches, which keeps later waves off it, and it
 * stores that cell's fire effect for FinishFireOnCell to stop and remove. Update must tick _worker
 * every frame or no wave runs. GetCells uses a recursive flood fill that follows the same rule to
 * list the affected cells without changing the board.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Fire : PowerUpsBase
{
    /// <summary>
    /// Stays -1 when the start cell holds no chip, and then only crates and ice can catch fire.
    /// </summary>
    private int _dropedChipType;
    private ZActionWorker _worker = new ZActionWorker();
    /// <summary>
    /// The current frontier: cells burned in the last wave, which spread again and are then
    /// finished.
    /// </summary>
    private List<Cell> _newlySpreadedCells = new List<Cell>();
    private Dictionary<Cell, GameObject> _fireEffects = new Dictionary<Cell, GameObject>();

    /// <summary>
    /// Seconds between waves; BurnCell also derives its tint and ash timings from it.
    /// </summary>
    float FIRE_SPREAD_SPEED = 0.4f;

    public Fire()
    {
        _dropedChipType = -1;
    }

    public override void Start()
    {
        base.Start();

        var startCell = _board.GetCell(_pos.x, _pos.y);
        if (startCell == null)
        {
            return;
        }

        // The start cell's chip type becomes the colour the fire may spread through.
        if (startCell.IsChip())
        {
            _dropedChipType = startCell.ChipType;
        }

        BurnCell(null, startCell);

        _newlySpreadedCells.Add(startCell);
        ScheduleFireSpreadCheck();
    }

    private void ScheduleFireSpreadCheck()
    {
        ExecuteAction action = new ExecuteAction(() => TryToSpreadFire(), FIRE_SPREAD_SPEED);
        _worker.AddParalelAction(action);
    }

    public override void End()
    {
        base.End();
    }

    private void BurnCell(Cell fromCell, Cell toCell)
    {
        if (fromCell == null)
            MusicManager.playSound("fire_powerup_start");
        else
            MusicManager.playSound("fire_powerup_extend");

        // A locked cell fails CouldBurnCell, so neither this wave nor later ones will burn it
        // again.
        toCell.Locked = true;

        // Instantiate new burn effect
        GameObject obj = MatchAnimFabrik.InstantiateBoardEffect(_board, "FireAnimation", toCell.gameObject);
        // Only the first effect made for a cell is stored, and FinishFireOnCell removes only that
        // one.
        if (!_fireEffects.ContainsKey(toCell))
        {
            _fireEffects[toCell] = obj;
        }

        // With 0.4 this is a 0.2 s darkening, and the ash below appears 0.1 s after the burn
        // starts.
        float duration = FIRE_SPREAD_SPEED - .2f;
        GameObject objToBurn = null;
        // A chip under ice gets no tint; a crate tints its blocker object.
        if (toCell.IsChip() && !toCell.IsIce())
        {
            objToBurn = toCell.ChipGameObject;
        }
        else if (toCell.TileType == TileType.TT_Crate)
        {
            objToBurn = toCell.BlockerGameObject;
        }

        if (toCell.IsGem())
        {
            _board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0, toCell.BoardPos);
        }

        LeanTween.color(objToBurn, new Color(0.2f, 0.2f, 0.2f), duration);
        if (_worker != null)
        {
            // Create black "ash" on top of burn effect, so first one might fade away
            _worker.AddParalelAction(new ExecuteAction(() => CreateBlackDust(toCell, objToBurn), duration - .1f));
        }
    }

    private void CreateBlackDust(Cell cell, GameObject objToBurn)
    {
        LeanTween.alpha(objToBurn, 0, 0.2f);

        var ashEffect = MatchAnimFabrik.InstantiateBoardEffect(_board, "Ash", cell.gameObject);
        UnityEngine.Object.Destroy(ashEffect, 1f);
        _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE, false);
    }

    /// <summary>
    /// Depth-first fill over the four neighbours plus the cell itself, the (0,0) offset included. A
    /// unique id goes into the set before the recursion step, so each cell is listed and entered at
    /// most once. Locking cells plays no part here, so the fill only previews the fire.
    /// </summary>
    private static void SpreadFireFromCellTest(Cell startCell, MatchBoard board, List<Cell> aCell, HashSet<int> aCellUniqueIds, Cell cell)
    {
        int droppedChipType = -1;
        if (startCell.IsChip())
        {
            droppedChipType = startCell.ChipType;
        }
        BoardPos boardPos = cell.BoardPos;
        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                if ((i != j || (i == 0 && j == 0)) && (i == 0 || j == 0))
                {
                    Cell cell2 = board.GetCell(boardPos + new BoardPos(i, j));
                    if (cell2 == null)
                        continue;
                    int uniqueId = cell2.GetUniqueId();
                    if (CouldBurnCell(cell2, droppedChipType) && !aCellUniqueIds.Contains(uniqueId))
                    {
                        aCell.Add(cell2);
                        aCellUniqueIds.Add(uniqueId);
                        SpreadFireFromCellTest(startCell, board, aCell, aCellUniqueIds, cell2);
                    }
                }
            }
        }
    }

    private void TryToSpreadFire()
    {
        var foundCellsToSpread = new List<Cell>();

        foreach (Cell circledCell in _newlySpreadedCells)
        {
            BoardPos validatedBoardPos = circledCell.BoardPos;
            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    // Picks only (0,-1), (-1,0), (1,0) and (0,1); the diagonals and the cell
                    // itself are skipped.
                    if (i != j && (i == 0 || j == 0))
                    {
                        var nextCell = _board.GetCell(validatedBoardPos + new BoardPos(i, j));
                        bool couldBurnCell = nextCell != null && CouldBurnCell(nextCell, _dropedChipType);

                        // Checks both lists, so a cell reached from two frontier cells in the same
                        // wave burns only once.
                        if (couldBurnCell && !foundCellsToSpread.Contains(nextCell) && !_newlySpreadedCells.Contains(nextCell))
                        {
                            foundCellsToSpread.Add(nextCell);
                            BurnCell(circledCell, nextCell);
                        }
                    }
                }
            }

            // Each frontier cell is finished after its neighbours have been checked. Its fire
            // effect is there because BurnCell stored it, and the dictionary lookup needs that
            // entry.
            FinishFireOnCell(circledCell);
        }

        // When a wave finds nothing new, the bonus completes right away, with no further delay.
        if (foundCellsToSpread.Count > 0)
        {
            _newlySpreadedCells.Clear();
            _newlySpreadedCells.InsertRange(0, foundCellsToSpread);

            //Continue spreading fire
            ScheduleFireSpreadCheck();
        }
        else
        {
            SetComplete();
        }
    }

    private void StopFireEffectInGameObject(GameObject obj)
    {
        ParticleSystem effect= obj.GetComponent<ParticleSystem>();
        if(effect!=null)
        {
            // Turning off looping lets the system stop emitting, though the object is destroyed
            // just after.
            effect.loop = false;
        }
    }

    private void FinishFireOnCell(Cell cell)
    {
        GameObject fireEffect = _fireEffects[cell];
        StopFireEffectInGameObject(fireEffect);

        //stop inner emitters
        foreach(Transform tr in fireEffect.transform)
        {
            StopFireEffectInGameObject(tr.gameObject);
        }

        UnityEngine.Object.Destroy(fireEffect);
        _fireEffects.Remove(cell);

        // Ice cells are instead flagged to lose their ice and are unlocked.
        if (cell.TileType > TileType.TT_None
            && !cell.IsIce() && !cell.IsChain())
        {
            ZAction action = new GetTileAction(_board, cell);
            _board.AddParalelAction(action);
        }

        if (cell.IsIce())
        {
            cell.RemoveIceWithBomb = true;
            cell.Locked = false;
        }

        cell.DestroyedWithBombOrPowerup = true;

        List<Cell> destroyedCells = new List<Cell>(new Cell[] { cell });

        // The single burned cell goes through the board's normal match handling, then its refill
        // is queued.
        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, destroyedCells);

        _board.AddParalelAction(new GetCellAction(_board, cell, false));
        _board.SetMustRefresh(RefreshType.RT_Normal);
    }

    private static bool CouldBurnCell(Cell cell, int dropedChipType)
    {
        // A cell may burn only while unlocked; crates and ice always qualify. Example: with a
        // dropped type of 2, an unlocked, unchained chip of type 2 also qualifies.
        bool valid =
            (!cell.Locked
            && ((cell.TileType == TileType.TT_Crate)
            || cell.IsIce()));

        if (dropedChipType >= 0)
        {
            valid = valid || (dropedChipType == cell.ChipType && !cell.IsChain() && !cell.Locked);
        }

        return valid;
    }

    public override void Update(float dt)
    {
        base.Update(dt);

        _worker.UpdateActions(dt);
    }

    public override bool CanRunBonus()
    {
        return true;
    }

    public override bool CanFinishBonus()
    {
        return false;
    }

    /// <summary>
    /// The type argument is not used; the result comes from the flood fill alone.
    /// </summary>
    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        var result = new List<Cell>();
        var uniqueIds = new HashSet<int>();
        var cell = board.GetCell(pos);
        SpreadFireFromCellTest(cell, board, result, uniqueIds, cell);

        Debug.Log("Fire: " + result.Count);
        return result;
    }

    public static bool CanGetCell(MatchBoard board, Cell tc)
    {
        // The implicit bool test on tc turns away a null or destroyed Cell. A cell is accepted if
        // it is an enabled, unchained chip, a crate cell with a crate tile, or ice, and if it lies
        // inside the board's active rect.
        if (tc && !tc.Locked)
        {
            if ((tc.Enabled && tc.IsChip() && !tc.Locked && !tc.IsChain())
                 || ((tc.CellType == CellType.CT_Crate
                 && tc.TileType == TileType.TT_Crate)
                 || tc.IsIce()))
            {
                if (MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
