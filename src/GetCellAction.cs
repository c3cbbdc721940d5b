/*
 * Removes the chips of one or more cells. Start sorts the cells: iced or chained ones lose a level
 * and are kept rather than cleared, gems are skipped, and glowing chips are noted. The rest are
 * locked, any running squeeze on them is broken, and they get a pop effect. The clearing itself is
 * deferred to an inner worker that Update runs. End unlocks the cells, may ask for a removed
 * glowing piece to be recreated, and refreshes unless SetCouldRefresh(false) was called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GetCellAction : ZAction
{
	private float _time;

	private float _endTime;

	private List<Cell> _cells;

	private List<Cell> _glowingChipsAmphora;

	private List<Cell> _glowingChipBomb;

	private bool _couldRefresh;

	private MatchBoard _board;

	private bool _showEffect;

	private List<Cell> _lockedCells;

	private ZActionWorker _worker;

    private void Init()
    {
		_worker = new ZActionWorker();
		_time = 0f;
		// The default lifetime is 0.01 s, so the action usually completes on its first Update.
		_endTime = 0.01f;
		_cells = new List<Cell>();
		_glowingChipsAmphora = new List<Cell>();
		_glowingChipBomb = new List<Cell>();
		_couldRefresh = true;
		_board = null;
		_showEffect = true;
		_lockedCells = new List<Cell>();
	}
	
	public GetCellAction(MatchBoard board, Cell cell, bool showEffect = true)
	{
        Init();

		_board = board;
		_cells.Add(cell);
		_showEffect = showEffect;
		// A plain cell flagged CA_SpecialChecked, which GetLineAction sets before blowing a cell,
		// gets 0.3 s instead.
		if (!cell.IsGem() && !cell.IsIce() && !cell.IsChain() && cell.ChipAttributes.ContainsAttr(CellAttribute.CA_SpecialChecked))
		{
			_endTime = 0.3f;
		}
	}

	public void SetDuration(float duration)
	{
		_endTime = duration;
	}

	public GetCellAction(MatchBoard board, List<Cell> aCell, bool showEffect)
	{
        Init();

		_board = board;
		_cells.AddRange(aCell);
		_showEffect = showEffect;
	}

	private void TryRemoveOneLevelOfChain(Cell cell)
	{
		if (cell.IsChain())
		{
			cell.Chain--;
			cell.UpdateChainObject(_board);
		}
	}

	private void TryRemoveOneLevelOfIce(Cell cell)
	{
		if (cell.IsIce())
		{
			cell.Ice--;
			// A cell flagged for bomb removal loses all of its ice at once rather than one level.
			if (cell.RemoveIceWithBomb)
			{
				cell.RemoveIceWithBomb = false;
				cell.Ice = 0;
			}
			cell.UpdateIceObject(_board);
		}
	}

	private void RemoveChipObjects()
	{
		foreach (Cell cell in _cells)
		{
			_board.RemovedChipsCount++;
			cell.ChipType = 0;
			cell.UpdateChipObject();
		}
	}

	public override void Start()
	{
		List<Cell> list = new List<Cell>();
		list.AddRange(_cells);
		foreach (Cell item in list)
		{
			_board.JustSwapedCells.Remove(item);
			// The reset happens after the constructor has already read the special-check flag to
			// choose the duration.
			item.ChipAttributes.Reset();
			if (item.IsIce() && item.RemoveIceWithBomb)
			{
				item.RemoveIceWithBomb = false;
				item.Ice = 0;
				item.UpdateIceObject(_board);
				_cells.Remove(item);
				item.DestroyedWithBombOrPowerup = false;
			}
			if (item.IsIce() || item.IsChain())
			{
				// Only unlocked covered cells are stripped and moved to _lockedCells. A locked
				// covered cell stays in _cells and has its chip cleared like any other.
				if (!item.Locked)
				{
					TryRemoveOneLevelOfChain(item);
					TryRemoveOneLevelOfIce(item);
					_cells.Remove(item);
					item.DestroyedWithBombOrPowerup = false;
					_lockedCells.Add(item);
					item.Locked = true;
				}
			}
			if (item.IsGem())
			{
				_cells.Remove(item);
				item.DestroyedWithBombOrPowerup = false;
			}
			if (item.IsGlowingChip())
			{
				if (item.ChipType == 6)
				{
					_glowingChipsAmphora.Add(item);
				}
				else if (item.ChipType == 7)
				{
					_glowingChipBomb.Add(item);
				}
			}
		}
		foreach (Cell cell in _cells)
		{
			cell.Locked = true;
			if (cell.FallingAction != null)
			{
				// Breaking a running SqueezeChipAction makes it complete without restoring the
				// chip's scale and position.
				cell.FallingAction.Break();
			}
			if (cell.IsChip())
			{
				_board.SetBoardValue(BoardValueType.BVT_ChipGet, cell.ChipType, 0f, cell.BoardPos);
				if (_showEffect)
				{
					_board.AddParalelAction(new GetCellEffectAction(_board, cell));
				}
			}
		}
		// The clearing is queued rather than run here, so it happens during the first Update.
		_worker.AddParalelAction(new ExecuteAction(delegate
		{
			RemoveChipObjects();
		}));
		FallCellAction.FallCount++;
	}

	public override void End()
	{
		foreach (Cell item in _cells)
		{
			if (!item.FallingIntoThisCell)
			{
				item.Locked = false;
				// A removed bomb (type 7) passes size 5 and an amphora (type 6) passes size 4, the
				// sizes createGlowingPiece maps to those types. Clearing the list after the first
				// hit allows at most one roll per type.
				if (Singleton<GameManager>.Instance.Player.Spawner && _glowingChipBomb.Contains(item))
				{
					if (HelperFunctions.GetEventWithChance(Consts.CHANCE_OF_GLOWINGPIECE))
					{
						_board.SetBoardValue(BoardValueType.BVT_RecreateGlowingPiece, 5, 0f, item.BoardPos);
					}
					_glowingChipBomb.Clear();
				}
				else if (Singleton<GameManager>.Instance.Player.Spawner && _glowingChipsAmphora.Contains(item))
				{
					if (HelperFunctions.GetEventWithChance(Consts.CHANCE_OF_GLOWINGPIECE))
					{
						_board.SetBoardValue(BoardValueType.BVT_RecreateGlowingPiece, 4, 0f, item.BoardPos);
					}
					_glowingChipsAmphora.Clear();
				}
			}
			item.DestroyedWithBombOrPowerup = false;
		}
		foreach (Cell lockedCell in _lockedCells)
		{
			if (!lockedCell.FallingIntoThisCell)
			{
				lockedCell.Locked = false;
			}
			lockedCell.DestroyedWithBombOrPowerup = false;
		}
		if (_couldRefresh)
		{
			_board.SetMustRefresh(RefreshType.RT_Normal);
		}
		_cells.Clear();
		FallCellAction.FallCount--;
	}

	public override void Update(float dt)
	{
		_worker.UpdateActions(dt);
		_time += dt;
		if (_time / _endTime >= 1f)
		{
			SetComplete();
		}
	}

	public void SetCouldRefresh(bool refresh)
	{
		_couldRefresh = refresh;
	}
}
