/*
 * Runs the opening of a level. For a level without a save, chips start fully transparent and fall
 * in, and only then is the board switched to normal play; a saved level switches at once. Timed
 * steps go through a ZActionWorker that advances only when Update passes it dt, so OnInit must run
 * before Update. It also fades chips out on a quick reload and raises the goal-achieved popup when
 * all level tiles are cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class StartEndSequenceStrategy : IBoardStrategy
{
  private MatchBoard _board;
  private ZActionWorker _worker;
  private bool _reloaded;

  public StartEndSequenceStrategy(bool reloaded)
  {
    _reloaded = reloaded;
  }

  public void OnUnInit()
  {
  }

  public void OnInit(MatchBoard board)
  {
    _worker = new ZActionWorker();
    _board = board;

    // A reloaded level starts its falling step with no wait instead of 1.5 seconds.
    float startTime = _reloaded ? 0f : 1.5f;
    if (!Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
    {
      SetChipsInvisible();

      _worker.AddParalelAction(new ExecuteAction(() =>
      {
        ShowChipsAsFalling();
      }, startTime)).AddAction(new ExecuteAction(() =>
      {
        InitBoardAfterStart();
      }, 1f));
    }
    else
    {
      InitBoardAfterStart();
    }

  }

  /// <summary>
  /// Reached either after the falling step or straight from OnInit; it also turns on the
  /// no-more-move check and restarts the removed-chip count at zero.
  /// </summary>
  private void InitBoardAfterStart()
  {
    _board.BoardState = GameBoardState.GBS_Normal;
    _board.MatchCore.SetCheckNoMoreMove(true);
    _board.RemovedChipsCount = 0;
  }

  public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell) { }

  public void Update(MatchBoard board, float dt)
  {
    _worker.UpdateActions(dt);
  }

  public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
  {

    if (type == BoardValueType.BVT_AllLevelTilesCleared)
    {
      EventData eventData = new EventData("OnShowGoalAchievedPopup");
      Singleton<GameManager>.Instance.EventManager.CallOnShowGoalAchievedPopup(eventData);
    }
    if (type == BoardValueType.BVT_QuickReloadLevel)
    {
      SetChipsInvisible(true);
    }

    if (type == BoardValueType.BVT_SaveLevel)
    {
    }
  }

  public void OnLevelComplete(MatchBoard board)
  {
  }

  private void ShowChipsAsFalling()
  {
    BoardRect boardRect = _board.ActiveRect;

    for (int i = 0; i < _board.BoardSize.x; i++)
    {
      for (int j = 0; j < _board.BoardSize.y; j++)
      {
        float delay = 0f;
        Cell cell = _board.GetCell(i, j);
        if (cell != null)
        {
          if (_board.IsCellInActiveRect(cell))
          {
            // Only unlocked chips in area 0 inside the active rect get a NewCellAction, built with
            // MatchConsts.NewCellOffset.y and queued on the board's own action list.
            if (cell.IsChip() && !cell.Locked && cell.AreaIndex == 0)
            {
              _board.AddParalelAction(new WaitAction(delay)).AddAction(new NewCellAction(_board, cell.ChipType, cell, MatchConsts.NewCellOffset.y, true));
              delay += 0.05f;
            }

          }
          else
          {
            // Cells outside the active rect are made visible at once if they belong to the active
            // area, or if they are unlocked and have a chip object.
            if (cell.AreaIndex == _board.MatchBoardData.ActiveArea)
            {
              cell.Locked = false;
              cell.Visible = true;
              cell.UpdateVisible(false);
            }
            else
            {
              if (!cell.Locked)
              {
                if (cell.ChipGameObject != null)
                {
                  cell.Locked = false;
                  cell.Visible = true;
                  cell.UpdateVisible(false);
                }
              }
            }
          }
        }
      }
    }
  }

  private void SetChipsInvisible(bool animated = false)
  {
    for (int j = 0; j < _board.BoardSize.y; j++)
    {
      for (int i = 0; i < _board.BoardSize.x; i++)
      {
        Cell cell = _board.GetCell(i, j);
        if (cell != null && cell.IsChip() && !cell.Locked)
        {
          // Animated hides fade alpha to 0 over 0.25 seconds with LeanTween; otherwise the
          // SpriteRenderer alpha is set to 0 immediately. Locked cells and non-chips keep their
          // look.
          if (animated)
          {
            LeanTween.alpha(cell.ChipGameObject, 0f, 0.25f);
          }
          else
          {
            SpriteRenderer spriteRenderer = cell.ChipGameObject.GetComponent<SpriteRenderer>();
            Color c = spriteRenderer.color;
            c.a = 0;
            spriteRenderer.color = c;
          }
        }
      }
    }
  }
}
