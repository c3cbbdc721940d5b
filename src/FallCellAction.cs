/*
 * Animates one chip dropping from a source cell into a target cell. Start moves the chip into the
 * target at once, draws it back at the source's offset, and marks the target as locked and being
 * fallen into. Update eases that offset to zero over FALL_TIME. End restores the sprite layer,
 * unlocks the target, queues a squeeze bounce for non-gem chips and asks the board to refresh.
 */
using System;
using UnityEngine;

public class FallCellAction : ZAction
{
	private float _time;

	private float _endTime;

	private MatchBoard _board;

	private Cell _cellTo;

	private Cell _cellFrom;

	public static float FALL_TIME = 0.3f;

	/// <summary>
	/// Static counter shared with the fly and get actions: each one increments it in Start and
	/// decrements it in End, so it counts those actions still running.
	/// </summary>
	public static int FallCount = 0;

	private bool _breaked;

	private Vector2 _offset;

	private string _prevSortingLayer;

	public FallCellAction(MatchBoard board, Cell cell1, Cell cell2)
	{
		_cellFrom = cell1;
		_cellTo = cell2;
		_time = 0f;
		_endTime = FALL_TIME;
		_board = board;
		_breaked = false;
	}

	public override void Start()
	{
		// SwapChip must run first so that the target owns the chip object that is offset below.
		_cellTo.SwapChip(_cellFrom);
		// Example: a source at screen (0, 200) and a target at (0, 100) give (0, 1), and the y
		// flip below turns it into (0, -1).
		_offset = (_cellFrom.GetScreenPosition() - _cellTo.GetScreenPosition()) / 100f;
		_offset.y *= -1f;
		_cellTo.ChipGameObject.transform.localPosition = _offset;
		_cellFrom.ChipType = 0;
		_cellFrom.UpdateChipObject();
		_cellTo.Locked = true;
		_cellTo.FallingIntoThisCell = true;
		FallCount++;
		SpriteRenderer component = _cellTo.ChipGameObject.GetComponent<SpriteRenderer>();
		_prevSortingLayer = component.sortingLayerName;
		component.sortingLayerName = Consts.SORTING_LAYER_NEWFALLINGCHIPS;
	}

	public override void End()
	{
		if (_cellTo != null)
		{
			if (_cellTo.ChipGameObject != null)
			{
				_cellTo.ChipGameObject.GetComponent<SpriteRenderer>().sortingLayerName = _prevSortingLayer;
			}
			_cellTo.Locked = false;
			_cellTo.FallingIntoThisCell = false;
			if (!_breaked && !_cellTo.IsGem() && _board.BoardState != GameBoardState.GBS_Unloading)
			{
				_board.AddParalelAction(new SqueezeChipAction(_board, _cellTo));
			}
			if (_cellTo.IsGem())
			{
				_board.SetBoardValue(BoardValueType.BVT_CheckGems);
			}
			int areaIndex = _cellTo.AreaIndex;
			int activeArea = _board.MatchBoardData.ActiveArea;
			_cellTo = null;
			_cellFrom = null;
			_board.SetMustRefresh(RefreshType.RT_Normal);
		}
		FallCount--;
	}

	public override void Update(float dt)
	{
		_time += dt;
		float num = _time / _endTime;
		if (num >= 1f)
		{
			num = 1f;
			SetComplete();
		}
		// Equals 1 - cos(t·π/2). At t = 0.5 this is about 0.29, so the chip speeds up as it falls
		// and reaches the target only at t = 1.
		num = Mathf.Sin(num * ((float)Math.PI / 2f) - (float)Math.PI / 2f) + 1f;
		if (_cellTo != null && _cellTo.ChipGameObject != null)
		{
			_cellTo.ChipGameObject.transform.localPosition = _offset * (1f - num);
		}
	}

	public override void Break()
	{
	}
}
