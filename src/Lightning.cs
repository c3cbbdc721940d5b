/*
 * Runs the lightning bonus, which strikes every piece in the active area that has the same chip
 * type as the target cell. Start sorts those cells from nearest to farthest and schedules a strike
 * on each, 0.03 s apart. It also spawns a BranchLightning visual that Update animates until it
 * finishes. Each strike scores the cell and fades its chip, or frees it from ice or chain. End
 * runs the board's match handling on the cells still gathered in _cells. The bonus completes once
 * _time passes _endTime, which Start sets to one second after the last scheduled strike.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lightning : PowerUpsBase
{
    private GameObject _branchPrefab;
    private GameObject _boltPrefab;
    private List<GameObject> _branchesObj;
    private float _time;

    private float _endTime;
    private ZActionWorker _worker;
    private List<Cell> _cells;

    public Lightning()
    {
        _time = 0f;

        // A default only; Start replaces it with a value based on how many cells there are.
        _endTime = 5f;
        _worker = new ZActionWorker();
        _cells = new List<Cell>();
        _branchesObj = new List<GameObject>();
    }

    public override bool OnMouseDown(Cell cell)
    {
        return false;
    }

    private void CreateBranchLightning(Vector3 pos1, Vector3 pos2)
    {
        GameObject obj = UnityEngine.Object.Instantiate<GameObject>(_branchPrefab);
        obj.GetComponent<BranchLightning>().Initialize(pos1, pos2, _boltPrefab);
        _branchesObj.Add(obj);
    }


    public override void Start()
    {
        base.Start();

        _branchPrefab = Resources.Load("Prefabs/Match3/Board/Effects/Lightning/Branch", typeof(GameObject)) as GameObject;
        _boltPrefab = Resources.Load("Prefabs/Match3/Board/Effects/Lightning/Bolt", typeof(GameObject)) as GameObject;
        MusicManager.playSound("lightning");

        var cells = GetCells(GameData.PowerUpType.Lightning, _board, _pos);

        var cellsSortedByDistanceToPos = new List<Cell>();

        cellsSortedByDistanceToPos.InsertRange(0, cells);
        // Sorts by distance from _pos, nearest first; List.Sort is not stable, so cells at the
        // same distance may come in any order.
        cellsSortedByDistanceToPos.Sort((a, b) =>
       {
           float dist1 = a.BoardPos.DistanceTo(_pos);
           float dist2 = b.BoardPos.DistanceTo(_pos);
           if (dist1 > dist2)
           {
               return 1;
           }
           if (dist1 < dist2)
           {
               return -1;
           }
           return 0;
       });

        // Strike i fires at 0.1 + 0.03·i s. With 10 cells the last fires at 0.37 s, the loop
        // leaves delay at 0.4, and _endTime becomes 1.4.
        float delay = 0.1f;
        for (int i = 0; i < cellsSortedByDistanceToPos.Count; i++)
        {
            var cell = cellsSortedByDistanceToPos[i];
            // Locked at once, so nothing else takes these cells before their strike arrives.
            cell.Locked = true;

            _worker.AddParalelAction(new ExecuteAction(() => AddCellWithLightning(cell), delay));
            delay += .03f;
        }

        _endTime = delay + 1f;

        Vector3 pos1 = cellsSortedByDistanceToPos[0].transform.position;
        Vector3 pos2 = pos1 + new Vector3(0, 6f, 0);
        CreateBranchLightning(pos1, pos2);
    }

    private void AddCellWithLightning(Cell cell)
    {

        var newLightningEffect = MatchAnimFabrik.InstantiateBoardEffect(_board, "Lightning", cell.gameObject);

        UnityEngine.Object.Destroy(newLightningEffect, 0.6f);

        // A glowing chip is set off with BlowSpecialChip and then unlocked. It never joins _cells,
        // so End does not match it again.
        if (cell.IsGlowingChip())
        {
            _board.BlowSpecialChip(cell);
            cell.Locked = false;
            return;
        }

        _cells.Add(cell);

        if (cell.TileType > TileType.TT_None
            && !cell.IsIce() && !cell.IsChain())
        {
            ZAction action = new GetTileAction(_board, cell);
            _board.AddParalelAction(action);
        }

        // Only cells outside these attribute and chip-type cases get the delayed removal step. The
        // rest stay in _cells, and stay locked until End.
        if (!cell.ChipAttributes.ContainsAttr(CellAttribute.CA_GlowingPieceX)
            && cell.ChipType != 6 && cell.ChipType != 7
            && !cell.ChipAttributes.ContainsAttr(CellAttribute.CA_GlowingPiece7))
        {
            _worker.AddParalelAction(new ExecuteAction(() => RemoveChipFromCell(cell), 0.2f));

            // Ice and chained cells leave _cells, so End does not destroy them; RemoveChipFromCell
            // frees them instead.
            if (cell.IsIce() || cell.IsChain())
            {
                _cells.Remove(cell);
            }
        }
    }

    private void RemoveChipFromCell(Cell cell)
    {
        if (cell.IsIce() || cell.IsChain())
        {
            if (cell.IsIce())
            {
                // Ice is set to 1 before the refill is queued.
                cell.Ice = 1;
            }
            cell.Locked = false;
            _board.AddAction(new GetCellAction(_board, cell, false));
        }
        else if (cell.ChipGameObject != null)
        {
            LeanTween.alpha(cell.ChipGameObject, 0f, 0.01f);
        }

        _board.SetBoardValue(BoardValueType.BVT_CheckCrate, 0, 0, cell.BoardPos);
        _board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE, false);
    }

    public override void End()
    {
        base.End();

        foreach (GameObject obj in _branchesObj)
        {
            UnityEngine.Object.Destroy(obj);
        }

        foreach (Cell cell in _cells)
        {
            cell.DestroyedWithBombOrPowerup = true;
            cell.Locked = false;
        }

        // The cells are unlocked and flagged before the power-up check and match handling are run
        // on them.
        _board.MatchCore.CheckPowerUpChips(_board, _cells);

        _board.OnMatch(RefreshType.RT_None, BoardPos.Zero, _cells);

        _board.AddAction(new GetCellAction(_board, _cells, false));

        _board.SetBoardValue(BoardValueType.BVT_EndBonus, 3, 0, BoardPos.Zero);

        _cells.Clear();
        // Goes on the board's queue, because this bonus's own _worker is no longer ticked after
        // End.
        _board.AddParalelAction(new ExecuteAction(() => _board.SetMustRefresh(RefreshType.RT_Normal), 0.25f));
    }

    public override void Update(float dt)
    {
        // Walks the list backwards, so RemoveAt does not skip the next branch.
        for (int i = _branchesObj.Count - 1; i >= 0; i--)
        {
            BranchLightning branch = _branchesObj[i].GetComponent<BranchLightning>();
            if (branch.IsComplete)
            {
                UnityEngine.Object.Destroy(_branchesObj[i]);
                _branchesObj.RemoveAt(i);
            }
            else
            {
                branch.UpdateBranch();
                branch.Draw();
            }
        }

        _worker.UpdateActions(dt);

        _time += dt;
        if (_time > _endTime)
        {
            SetComplete();
        }
    }

    public override bool CanRunBonus()
    {
        Cell cell = _board.GetCell(_pos.x, _pos.y);
        if (cell != null && cell.IsChip() && cell.TileType > TileType.TT_None && !cell.IsGem())
        {
            return true;
        }
        return false;
    }

    public override bool CanFinishBonus()
    {
        return false;
    }

    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        List<Cell> result = new List<Cell>();
        Cell cell = board.GetCell(pos.x, pos.y);
        // ActiveRect is read as an inclusive range: x..z across, y..w down.
        for (int j = (int) board.ActiveRect.y; j <= board.ActiveRect.w; j++)
        {
            for (int i = (int) board.ActiveRect.x; i <= board.ActiveRect.z; i++)
            {
                Cell cell2 = board.GetCell(i, j);
                // Matches the chip type of the cell at pos; the type argument is not used.
                if (CanGetCell(board, cell2) && cell2.ChipType == cell.ChipType)
                {
                    result.Add(cell2);
                }
            }
        }
        return result;
    }
}
