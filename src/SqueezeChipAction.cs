/*
 * Plays a short squash-and-stretch bounce on a landed chip. It registers itself as the cell's
 * FallingAction so that GetCellAction can break it. Update reshapes the chip for 0.2 s, and End
 * restores its scale and position unless it was broken.
 */
using System;
using UnityEngine;

public class SqueezeChipAction : ZAction
{
	private float _time;

	private float _endTime;

	private float _pos;

	private float _prevOffset;

	private Cell _cell1;

	private MatchBoard _board;

	private bool _breaked;

	public SqueezeChipAction(MatchBoard board, Cell cell1)
	{
		_time = 0f;
		_endTime = 0.2f;
		_cell1 = cell1;
		_board = board;
		_cell1.FallingAction = this;
		_breaked = false;
	}

	public override void End()
	{
		_cell1.FallingAction = null;
		if (_cell1.ChipGameObject != null && !_breaked)
		{
			_cell1.ChipGameObject.transform.localScale = Vector3.one;
			_cell1.ChipGameObject.transform.localPosition = Vector3.zero;
		}
		_board.SetMustRefresh(RefreshType.RT_Normal);
	}

	public override void Update(float dt)
	{
		if (_cell1.ChipGameObject == null)
		{
			Break();
			return;
		}
		_time += dt;
		float num = _time / _endTime;
		if (num >= 1f)
		{
			num = 1f;
			SetComplete();
		}
		float num2 = 2f;
		// sin(2t)/sin 2 overshoots to about 1.1 near t = 0.79 and then settles at 1.
		num = 1f / Mathf.Sin(num2) * Mathf.Sin(num * num2);
		// The factor makes num3 equal 1 at num = 0, giving scale (1, 1). At num = 0.5 the y scale
		// is about 0.84 and the x scale about 1.08.
		float num3 = 0.24145299f * (Mathf.Cos((float)Math.PI * 2f * num) + (float)Math.PI);
		num3 = 1f - num3;
		num3 /= 3f;
		num3 = 1f - num3;
		_cell1.ChipGameObject.transform.localScale = new Vector2(1f + (1f - num3) / 2f, num3);
		// The chip moves down by half the height it lost, so for a centred sprite its bottom edge
		// stays put while it squashes.
		float num4 = MatchConsts.CELL_SIZE.y - MatchConsts.CELL_SIZE.y * _cell1.ChipGameObject.transform.localScale.y;
		num4 /= 2f;
		Vector3 localPosition = new Vector3(0f, (0f - num4) / 100f, 0f);
		_cell1.ChipGameObject.transform.localPosition = localPosition;
	}

	public override void Break()
	{
		_breaked = true;
		SetComplete();
	}
}
