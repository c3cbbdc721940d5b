/*
 * Sends OnMatchSwapEvent with two chip types for each human-made match. A match of over three
 * cells reported at BoardPos.Zero sends nothing and stores its first chip type for the next match
 * to use.
 */
using System.Collections.Generic;

public class SignalsStrategy : IBoardStrategy
{
  /// <summary>
  /// -1 means nothing is stored; each read of a stored type resets it to -1.
  /// </summary>
  private int _firstGlowPieceSequenceType;

  public SignalsStrategy()
  {
    _firstGlowPieceSequenceType = -1;
  }

  public void OnUnInit()
  {
  }

  public void OnInit(MatchBoard board)
  {
  }

  public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
  {
    if (type == RefreshType.RT_Humman && aDellCell.Count > 0 && !board.MatchHandled)
    {
      int typeA = aDellCell[0].ChipType;

      int typeB = -1;

      // typeA is the type at lastCell when that cell is in the list, else the first cell's type.
      foreach (Cell cell in aDellCell)
      {
        if (cell.BoardPos == lastCell)
        {
          typeA = cell.ChipType;
        }
      }

      // typeB stays -1 when every cell shares typeA.
      foreach (Cell cell in aDellCell)
      {
        if (cell.ChipType != typeA)
        {
          typeB = cell.ChipType;
          break;
        }
      }

      if (aDellCell.Count > 3)
      {
        if (lastCell == BoardPos.Zero)
        {
          _firstGlowPieceSequenceType = aDellCell[0].ChipType;
          return;
        }

        if (_firstGlowPieceSequenceType == -1)
        {
          CallOnMatchSwapEvent(typeA, typeB);
        }
        else
        {
          CallOnMatchSwapEvent(_firstGlowPieceSequenceType, aDellCell[0].ChipType);
        }

        _firstGlowPieceSequenceType = -1;
        return;
      }

      // A stored type replaces typeB here; a three-cell match of type 2 after a stored 5 sends (2,
      // 5).
      if (_firstGlowPieceSequenceType != -1)
      {
        typeB = _firstGlowPieceSequenceType;
        _firstGlowPieceSequenceType = -1;
      }

      CallOnMatchSwapEvent(typeA, typeB);
    }
  }

  private void CallOnMatchSwapEvent(int type1, int type2)
  {
    EventData eventData = new EventData("OnMatchSwapEvent");
    eventData.Data["typeA"] = type1;
    eventData.Data["typeB"] = type2;
    Singleton<GameManager>.Instance.EventManager.CallOnMatchSwapEvent(eventData);
  }

  public void Update(MatchBoard board, float dt)
  {
  }

  public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
  {
    if (type == BoardValueType.BVT_SaveLevel)
    {
    }
  }

  public void OnLevelComplete(MatchBoard board)
  {
  }
}
