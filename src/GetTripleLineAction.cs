/*
 * Fires three parallel line blasts in the same direction: one from the starting cell, flagged
 * true, and one from each neighbour across the line, flagged false. All three are queued on the
 * board, not on this action's own worker.
 */
using UnityEngine;
using System.Timers;

public class GetTripleLineAction : ZAction
{
    private MatchBoard _board;
    private Cell _startingCell;
    private ZActionWorker _worker;
    private BlowLineType _lineType;

    public GetTripleLineAction(MatchBoard board, Cell startingCell, BlowLineType lineType)
    {
        _board = board;
        _startingCell = startingCell;
        _worker = new ZActionWorker();
        _lineType = lineType;
    }

    public override void Start()
    {
        _board.AddParalelAction(new GetLineAction(_board, _startingCell, _lineType, true));

        //Get the stairs
        BoardPos pos = _startingCell.BoardPos;
        // Horizontal lines take their neighbours at an offset of (0, 1) and vertical lines at (1,
        // 0). A neighbour that is missing or is a border cell starts no line.
        BoardPos addPos = new BoardPos(0, 1);
        if (_lineType == BlowLineType.Vertical)
            addPos = new BoardPos(1, 0);

        Cell nextCell = _board.GetCell(addPos * (-1) + pos);
        if (CouldStartLineFromCell(nextCell))
        {
            _board.AddParalelAction(new GetLineAction(_board, nextCell, _lineType, false));
        }

        nextCell = _board.GetCell(addPos + pos);
        if (CouldStartLineFromCell(nextCell))
        {
            _board.AddParalelAction(new GetLineAction(_board, nextCell, _lineType, false));
        }
    }

    private bool CouldStartLineFromCell(Cell cell)
    {
        return cell != null && !cell.IsBorder();
    }

    public override void End()
    {
    }

    public override void Update(float dt)
    {
        // Completes as soon as the private worker's action list is empty.
        _worker.UpdateActions(dt);
        if (_worker.GetAAction().Count == 0)
        {
            SetComplete();
        }
    }
}
