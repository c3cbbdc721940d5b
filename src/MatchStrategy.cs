/*
 * The match rules of the board (MatchBoard.MatchCore).
 *
 * Lines: three or more equal plain chips (types 1 to MaxChipsCount) in a row or a column, among
 * cells that are enabled, visible and not locked; lines that share a cell make one match (an L or
 * a T). CheckBoard hands each match to the board: a match of four or more that holds a chip the
 * player just swapped flies to that chip (FlyCellToCenterAction, which makes chip 6 of four and 7
 * of five or more and tells the strategies itself); any other match is taken with a GetCellAction
 * and returned to the board, which tells the strategies. Each match scores, and the tiles under
 * its chips break. Glowing chips (6 and 7) do not match by colour: swapped, double-clicked or hit
 * by a blast, they blow - chip 6 a line across and a line down through its cell, chip 7 three of
 * each (GetLineAction, GetTripleLineAction).
 *
 * Gravity (Update, and CheckBoard before it looks for lines): an empty chip place takes the
 * nearest chip above it in its column, past empty places (FallCellAction); a column's top place,
 * under no chip place, gets a new random chip (NewCellAction) - except on challenge levels, whose
 * board only empties. A place waits while the place above it is busy (locked).
 *
 * While the board is still, a possible move is shown after MatchConsts.HintTime seconds, and once
 * the no-move check is on (SetCheckNoMoreMove), a board without a move (no swap that makes a line,
 * no glowing chip) sends BVT_NoMoreMove after CheckMatchTime (CheckChallengeMatchTime on challenge
 * levels).
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchStrategy : IMatchStrategy
{
    /// <summary>
    /// Points for a line of three; each chip more adds MatchConsts.POINTS_FOR_ADDITIONAL_MATCH_LENGTH.
    /// </summary>
    private const int POINTS_FOR_MATCH = 15;

    /// <summary>
    /// How long a glowing chip set off by a power-up waits for the power-up to take it before its
    /// blast starts from its place (as long as a GetCellAction of a blown chip lasts).
    /// </summary>
    private const float SPECIAL_CHIP_TAKE_TIME = 0.3f;

    private bool _checkNoMoreMove = false;
    private bool _noMoveChecked = false;
    private float _noMoveTimer = 0f;
    private float _hintTimer = 0f;
    private bool _hintShown = false;
    private List<ZAction> _hintActions = new List<ZAction>();

    //---------------------------------------------------------------- chips

    public void InitChipAsFalling(MatchBoard board, Cell cell)
    {
        if (cell != null && cell.ChipType == MatchConsts.ChipAvailableValue)
        {
            cell.ChipType = GetNextChipId(board, cell.BoardPos.x, cell.BoardPos.y, cell.AreaIndex);
            cell.UpdateChipObject();
        }
    }

    public int GetNextChip(MatchBoard board, int areaIndex)
    {
        return Random.Range(1, MatchConsts.MaxChipsCount + 1);
    }

    /// <summary>
    /// A random plain chip that makes no line with the chips around the place.
    /// </summary>
    public int GetNextChipId(MatchBoard board, int xPos, int yPos, int areaIndex)
    {
        List<int> allowed = new List<int>();
        for (int id = 1; id <= MatchConsts.MaxChipsCount; id++)
        {
            if (RunLength(board, xPos, yPos, 1, 0, id) < 3 && RunLength(board, xPos, yPos, 0, 1, id) < 3)
            {
                allowed.Add(id);
            }
        }
        if (allowed.Count == 0)
        {
            return GetNextChip(board, areaIndex);
        }
        return allowed[Random.Range(0, allowed.Count)];
    }

    /// <summary>
    /// The length of the line of chip id through (x, y) along (dx, dy), counting (x, y) as id.
    /// </summary>
    private int RunLength(MatchBoard board, int x, int y, int dx, int dy, int id)
    {
        int length = 1;
        for (int i = 1; board.GetCellId(x + dx * i, y + dy * i) == id; i++)
        {
            length++;
        }
        for (int i = 1; board.GetCellId(x - dx * i, y - dy * i) == id; i++)
        {
            length++;
        }
        return length;
    }

    //---------------------------------------------------------------- selecting and swapping

    public bool CanSelect(MatchBoard board, Cell cell)
    {
        return cell != null && cell.Enabled && !cell.Locked && cell.IsChip() && !cell.IsIce() && !cell.IsChain()
            && !cell.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove) && board.IsCellInActiveRect(cell);
    }

    public bool CanSwap(MatchBoard board, Cell cell1, Cell cell2)
    {
        if (cell1 == null || cell2 == null || cell1 == cell2)
        {
            return false;
        }
        int distance = Mathf.Abs(cell1.BoardPos.x - cell2.BoardPos.x) + Mathf.Abs(cell1.BoardPos.y - cell2.BoardPos.y);
        return distance == 1 && CanSelect(board, cell1) && CanSelect(board, cell2);
    }

    //---------------------------------------------------------------- lines

    /// <summary>
    /// The chip type a cell takes part in lines with, or 0. A test (after only chip types were
    /// swapped) looks at the chips as they will lie, locked or not.
    /// </summary>
    private int MatchType(Cell cell, bool test)
    {
        if (cell == null || !cell.Enabled || !cell.Visible || !cell.IsChip() || cell.ChipType > MatchConsts.MaxChipsCount)
        {
            return 0;
        }
        if (!test && cell.Locked)
        {
            return 0;
        }
        return cell.ChipType;
    }

    /// <summary>
    /// Every line of three or more on the board, lines that share a cell joined into one match.
    /// </summary>
    private List<List<Cell>> FindMatches(MatchBoard board, bool test)
    {
        int width = (int)board.BoardSize.x;
        int height = (int)board.BoardSize.y;
        List<List<Cell>> lines = new List<List<Cell>>();
        for (int y = 0; y < height; y++)
        {
            AddLines(board, lines, 0, y, 1, 0, width, test);
        }
        for (int x = 0; x < width; x++)
        {
            AddLines(board, lines, x, 0, 0, 1, height, test);
        }

        List<List<Cell>> matches = new List<List<Cell>>();
        foreach (List<Cell> line in lines)
        {
            List<Cell> joined = new List<Cell>(line);
            for (int i = matches.Count - 1; i >= 0; i--)
            {
                if (matches[i].Exists(joined.Contains))
                {
                    foreach (Cell cell in matches[i])
                    {
                        if (!joined.Contains(cell))
                        {
                            joined.Add(cell);
                        }
                    }
                    matches.RemoveAt(i);
                }
            }
            matches.Add(joined);
        }
        return matches;
    }

    private void AddLines(MatchBoard board, List<List<Cell>> lines, int x, int y, int dx, int dy, int count, bool test)
    {
        int i = 0;
        while (i < count)
        {
            int type = MatchType(board.GetCell(x + dx * i, y + dy * i), test);
            int end = i + 1;
            while (type > 0 && end < count && MatchType(board.GetCell(x + dx * end, y + dy * end), test) == type)
            {
                end++;
            }
            if (type > 0 && end - i >= 3)
            {
                List<Cell> line = new List<Cell>();
                for (int k = i; k < end; k++)
                {
                    line.Add(board.GetCell(x + dx * k, y + dy * k));
                }
                lines.Add(line);
            }
            i = end;
        }
    }

    public void GetMachedCells(MatchBoard board, List<Cell> aCell, bool bTestCheck = false)
    {
        foreach (List<Cell> match in FindMatches(board, bTestCheck))
        {
            aCell.AddRange(match);
        }
    }

    public void CheckBoard(MatchBoard board, List<Cell> aDelCell)
    {
        // Falls start first, so a board that is still filling is not taken for a still one.
        Fill(board);

        bool firstMatch = true;
        foreach (List<Cell> match in FindMatches(board, false))
        {
            Cell swapped = match.Find(board.JustSwapedCells.Contains);
            board.AddScorePoints(swapped != null ? swapped : match[match.Count / 2],
                POINTS_FOR_MATCH + (match.Count - 3) * MatchConsts.POINTS_FOR_ADDITIONAL_MATCH_LENGTH);
            if (match.Count == 3)
            {
                board.MatchBoardData.Match3++;
            }
            foreach (Cell cell in match)
            {
                if (cell.TileType > TileType.TT_Normal_2 && !cell.IsChain() && !cell.IsIce())
                {
                    board.AddParalelAction(new GetTileAction(board, cell));
                }
            }

            if (match.Count >= 4 && swapped != null)
            {
                board.AddParalelAction(new FlyCellToCenterAction(board, match, firstMatch));
                firstMatch = false;
            }
            else
            {
                aDelCell.AddRange(match);
                board.AddParalelAction(new GetCellAction(board, match, true));
            }
        }

        BlowSpecialChips(board, new List<Cell>(board.JustSwapedCells));

        if (board.ClearSwappedCells)
        {
            board.ClearSwappedCells = false;
            board.JustSwapedCells.Clear();
        }
    }

    //---------------------------------------------------------------- glowing chips

    private bool IsReadyToBlow(Cell cell)
    {
        return cell != null && cell.IsGlowingChip() && !cell.ChipAttributes.ContainsAttr(CellAttribute.CA_SpecialChecked);
    }

    public void BlowSpecialChips(MatchBoard board, List<Cell> aCell)
    {
        foreach (Cell cell in aCell)
        {
            if (IsReadyToBlow(cell))
            {
                BlowGlowingChip(board, cell, true);
            }
        }
    }

    /// <summary>
    /// Blows the glowing chips among cells a power-up takes; the power-up takes the chips itself.
    /// </summary>
    public bool CheckPowerUpChips(MatchBoard board, List<Cell> aCell)
    {
        bool blown = false;
        foreach (Cell cell in aCell)
        {
            if (IsReadyToBlow(cell))
            {
                BlowGlowingChip(board, cell, false);
                blown = true;
            }
        }
        return blown;
    }

    /// <summary>
    /// The chip is taken first (by a GetCellAction here, or by the caller), then the blast runs
    /// from its empty place, so the blast does not set the same chip off again.
    /// </summary>
    private void BlowGlowingChip(MatchBoard board, Cell cell, bool takeChip)
    {
        int chipType = cell.ChipType;
        cell.ChipAttributes.AddAttr(CellAttribute.CA_SpecialChecked);
        board.JustSwapedCells.Remove(cell);
        board.SetBoardValue(BoardValueType.BVT_GlowChipExplosion, chipType, 0, cell.BoardPos);

        ZAction first = takeChip ? (ZAction)new GetCellAction(board, cell) : new WaitAction(SPECIAL_CHIP_TAKE_TIME);
        board.AddParalelAction(first);
        if (chipType == (int)SpecialChipType.SCT_Amphora)
        {
            first.AddAction(new GetLineAction(board, cell, BlowLineType.Horizontal));
            first.AddAction(new GetLineAction(board, cell, BlowLineType.Vertical));
        }
        else
        {
            first.AddAction(new GetTripleLineAction(board, cell, BlowLineType.Horizontal));
            first.AddAction(new GetTripleLineAction(board, cell, BlowLineType.Vertical));
        }
    }

    public void BlowAllBombsBeforeFinish(MatchBoard board)
    {
        foreach (Cell cell in CellsInRect(board, board.ActiveRect))
        {
            if (IsReadyToBlow(cell) && !cell.Locked)
            {
                BlowGlowingChip(board, cell, true);
            }
        }
    }

    public bool IsFieldContainsBombsOrAmphoras(MatchBoard board)
    {
        return CellsInRect(board, board.ActiveRect).Exists((Cell cell) => cell.IsGlowingChip());
    }

    public bool IsFieldContainsPortalGems(MatchBoard board)
    {
        return CellsInRect(board, board.ActiveRect).Exists((Cell cell) => cell.IsGem());
    }

    private List<Cell> CellsInRect(MatchBoard board, Vector4 rect)
    {
        List<Cell> cells = new List<Cell>();
        int x1 = Mathf.Min((int)board.BoardSize.x - 1, (int)rect.z);
        int y1 = Mathf.Min((int)board.BoardSize.y - 1, (int)rect.w);
        for (int y = Mathf.Max(0, (int)rect.y); y <= y1; y++)
        {
            for (int x = Mathf.Max(0, (int)rect.x); x <= x1; x++)
            {
                Cell cell = board.GetCell(x, y);
                if (cell != null)
                {
                    cells.Add(cell);
                }
            }
        }
        return cells;
    }

    //---------------------------------------------------------------- gravity and refill

    /// <summary>
    /// A place that holds a chip when it is filled: enabled, visible, without ice or chain, on a
    /// floor a chip stands on (as Cell.WillHaveChip, locked or not).
    /// </summary>
    private bool IsChipPlace(Cell cell)
    {
        return cell != null && cell.Enabled && cell.Visible && !cell.IsIce() && !cell.IsChain()
            && (cell.TileType <= TileType.TT_Sand || cell.TileType == TileType.TT_LevelTile);
    }

    private void Fill(MatchBoard board)
    {
        if (board.BoardState == GameBoardState.GBS_Unloading)
        {
            return;
        }
        bool refill = board.MatchBoardData.LevelType != LevelType.Challenge;
        int width = (int)board.BoardSize.x;
        int height = (int)board.BoardSize.y;
        for (int x = 0; x < width; x++)
        {
            for (int y = height - 1; y >= 0; y--)
            {
                Cell target = board.GetCell(x, y);
                if (!IsChipPlace(target) || target.Locked || target.FallingIntoThisCell || target.IsChip())
                {
                    continue;
                }

                Cell source = null;
                bool wait = false;
                for (int k = y - 1; k >= 0; k--)
                {
                    Cell above = board.GetCell(x, k);
                    if (!IsChipPlace(above) || above.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove))
                    {
                        break;
                    }
                    if (above.Locked || above.FallingIntoThisCell)
                    {
                        wait = true;
                        break;
                    }
                    if (above.IsChip())
                    {
                        source = above;
                        break;
                    }
                }

                if (wait)
                {
                    continue;
                }
                if (source != null)
                {
                    board.AddParalelAction(new FallCellAction(board, source, target));
                }
                else if (refill)
                {
                    board.AddParalelAction(new NewCellAction(board, GetNextChip(board, target.AreaIndex), target, MatchConsts.NewCellOffset.y));
                }
            }
        }
    }

    //---------------------------------------------------------------- possible moves, hints, no more moves

    /// <summary>
    /// Adds every swap in rect that makes a line as two cells, one pair after another; with mark,
    /// the first pair is shown to the player.
    /// </summary>
    public void GetCanMatch(MatchBoard board, List<Cell> aCell, Vector4 rect, bool mark = false)
    {
        foreach (Cell cell in CellsInRect(board, rect))
        {
            if (!CanSelect(board, cell))
            {
                continue;
            }
            TryMove(board, aCell, cell, board.GetCell(cell.BoardPos.x + 1, cell.BoardPos.y));
            TryMove(board, aCell, cell, board.GetCell(cell.BoardPos.x, cell.BoardPos.y + 1));
        }
        if (mark && aCell.Count >= 2)
        {
            ShowHint(board, aCell[0], aCell[1]);
        }
    }

    private void TryMove(MatchBoard board, List<Cell> aCell, Cell cell1, Cell cell2)
    {
        if (!CanSwap(board, cell1, cell2))
        {
            return;
        }
        int type = cell1.ChipType;
        cell1.ChipType = cell2.ChipType;
        cell2.ChipType = type;
        bool makesLine = LineThrough(board, cell1) || LineThrough(board, cell2);
        cell2.ChipType = cell1.ChipType;
        cell1.ChipType = type;
        if (makesLine)
        {
            aCell.Add(cell1);
            aCell.Add(cell2);
        }
    }

    private bool LineThrough(MatchBoard board, Cell cell)
    {
        int type = MatchType(cell, true);
        if (type == 0)
        {
            return false;
        }
        return LineLength(board, cell.BoardPos, 1, 0, type) >= 3 || LineLength(board, cell.BoardPos, 0, 1, type) >= 3;
    }

    private int LineLength(MatchBoard board, BoardPos pos, int dx, int dy, int type)
    {
        int length = 1;
        for (int i = 1; MatchType(board.GetCell(pos.x + dx * i, pos.y + dy * i), true) == type; i++)
        {
            length++;
        }
        for (int i = 1; MatchType(board.GetCell(pos.x - dx * i, pos.y - dy * i), true) == type; i++)
        {
            length++;
        }
        return length;
    }

    private void ShowHint(MatchBoard board, Cell cell1, Cell cell2)
    {
        StopHint();
        _hintActions.Add(board.AddParalelAction(new DefaultSelectCellAction(cell1)));
        _hintActions.Add(board.AddParalelAction(new DefaultSelectCellAction(cell2)));
    }

    private void StopHint()
    {
        foreach (ZAction action in _hintActions)
        {
            action.SetComplete();
        }
        _hintActions.Clear();
    }

    public void ResetHintValue()
    {
        StopHint();
        _hintTimer = 0f;
        _hintShown = false;
    }

    public void SetCheckNoMoreMove(bool value)
    {
        _checkNoMoreMove = value;
        _noMoveTimer = 0f;
        _noMoveChecked = false;
    }

    public void NoMoreMove(MatchBoard board)
    {
        board.SetBoardValue(BoardValueType.BVT_NoMoreMove);
    }

    private bool HasMove(MatchBoard board)
    {
        List<Cell> moves = new List<Cell>();
        GetCanMatch(board, moves, board.ActiveRect, false);
        return moves.Count >= 2 || IsFieldContainsBombsOrAmphoras(board);
    }

    public void Update(MatchBoard board, float dt)
    {
        Fill(board);

        bool still = FallCellAction.FallCount == 0 && !board.MousePressed && board.RefreshType == RefreshType.RT_None
            && board.PauseType == BoardPauseType.BPT_None && board.BoardState == GameBoardState.GBS_Normal;
        if (!still)
        {
            ResetHintValue();
            _noMoveTimer = 0f;
            _noMoveChecked = false;
            return;
        }

        _hintTimer += dt;
        if (!_hintShown && _hintTimer >= MatchConsts.HintTime)
        {
            _hintShown = true;
            GetCanMatch(board, new List<Cell>(), board.ActiveRect, true);
        }

        if (_checkNoMoreMove && !_noMoveChecked)
        {
            _noMoveTimer += dt;
            float wait = board.MatchBoardData.LevelType == LevelType.Challenge ? MatchConsts.CheckChallengeMatchTime : MatchConsts.CheckMatchTime;
            if (_noMoveTimer >= wait)
            {
                _noMoveChecked = true;
                if (!HasMove(board))
                {
                    NoMoreMove(board);
                }
            }
        }
    }

    public void UnInit()
    {
        _hintActions.Clear();
        _checkNoMoreMove = false;
    }
}
