/*
 * Blows a whole row or column outward from a starting cell. Start blows the starting cell at once,
 * spawns two line effects, and walks up to 20 cells in each direction, scheduling each hit on an
 * inner worker with a delay that grows with distance. Each blow either sets off a glowing chip or
 * queues the cell's removal, scoring, tile and gem handling, and a panned pop sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetLineAction : ZAction
{
	private MatchBoard _board;

	private Cell _startingCell;

	private ZActionWorker _worker;

	private BlowLineType _lineType;

	private bool _playPanSounds;

	public GetLineAction(MatchBoard board, Cell startingCell, BlowLineType lineType, bool playPanSounds = true)
	{
		_board = board;
		_startingCell = startingCell;
		_worker = new ZActionWorker();
		_lineType = lineType;
		_playPanSounds = playPanSounds;
	}

	public override void Start()
	{
		BlowChip(_startingCell);
		BoardPos boardPos = _startingCell.BoardPos;
		if (_lineType == BlowLineType.Horizontal)
		{
			Object.Destroy(MatchAnimFabrik.InstantiateBoardEffect(_board, "ComboBlowH", _startingCell.gameObject), 2f);
			GameObject gameObject = MatchAnimFabrik.InstantiateBoardEffect(_board, "ComboBlowH", _startingCell.gameObject);
			gameObject.transform.Rotate(Vector3.down, 180f);
			Object.Destroy(gameObject, 2f);
		}
		else
		{
			Object.Destroy(MatchAnimFabrik.InstantiateBoardEffect(_board, "ComboBlowV", _startingCell.gameObject), 2f);
			GameObject gameObject2 = MatchAnimFabrik.InstantiateBoardEffect(_board, "ComboBlowV", _startingCell.gameObject);
			gameObject2.transform.Rotate(Vector3.left, 180f);
			Object.Destroy(gameObject2, 2f);
		}
		for (int i = 1; i <= 20; i++)
		{
			// The delay is index/20, so the fifth cell gets 0.25 and the twentieth gets 1. The
			// walk stops at the first cell that GetNextCell rejects.
			Cell cell = _board.GetCell(boardPos + new BoardPos((_lineType == BlowLineType.Horizontal) ? i : 0, (_lineType == BlowLineType.Vertical) ? i : 0));
			if (!GetNextCell(cell, i))
			{
				break;
			}
		}
		for (int j = 1; j <= 20; j++)
		{
			Cell cell2 = _board.GetCell(boardPos - new BoardPos((_lineType == BlowLineType.Horizontal) ? j : 0, (_lineType == BlowLineType.Vertical) ? j : 0));
			if (!GetNextCell(cell2, j))
			{
				break;
			}
		}
	}

	private bool GetNextCell(Cell cell, int index)
	{
		// A cell continues the line if it is a non-border cell that holds or will hold a chip, a
		// blocker, a tile strictly between TT_Normal_2 and TT_Crate, or TT_LevelTile. A null cell
		// ends the walk.
		if (cell != null && ((!cell.IsBorder() && (cell.IsChip() || cell.WillHaveChip())) || (cell.IsBlocker() || ((cell.TileType > TileType.TT_Normal_2 && cell.TileType < TileType.TT_Crate) || cell.TileType == TileType.TT_LevelTile))))
		{
			// A rune keeps the walk going but is not blown itself.
			if (cell.CellType != CellType.CT_Rune)
			{
				_worker.AddParalelAction(new ExecuteAction(delegate
				{
					BlowChip(cell);
				}, index / 20f));
			}
			return true;
		}
		return false;
	}

	private void BlowChip(Cell cell)
	{
		if (cell.IsGlowingChip())
		{
			_board.JustSwapedCells.Remove(cell);
			_board.BlowSpecialChip(cell);
			return;
		}
		// This flag gives the GetCellAction below its 0.3 s duration, and the ice flag makes it
		// strip all of the ice at once.
		cell.ChipAttributes.AddAttr(CellAttribute.CA_SpecialChecked);
		if (cell.IsIce())
		{
			cell.RemoveIceWithBomb = true;
		}
		List<Cell> cells = new List<Cell>();
		cells.Add(cell);
		_board.AddParalelAction(new GetCellAction(_board, cell)).AddAction(new ExecuteAction(delegate
		{
			_board.OnMatch(RefreshType.RT_None, BoardPos.Zero, cells);
		}));
		_board.AddScorePoints(cell, MatchConsts.POINTS_FOR_BOMBAMPHORA_PER_PIECE);
		if (cell.TileType > TileType.TT_Normal_2 && !cell.IsChain() && !cell.IsIce())
		{
			_board.AddParalelAction(new GetTileAction(_board, cell));
		}
		if (cell.IsGem())
		{
			_board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0f, cell.BoardPos);
		}
		if (_playPanSounds)
		{
			BoardPos boardPos = cell.BoardPos - _startingCell.BoardPos;
			int num = (_lineType == BlowLineType.Horizontal) ? boardPos.x : boardPos.y;
			GameObject gameObject = new GameObject();
			gameObject.transform.SetParent(cell.transform);
			AudioSource audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.loop = false;
			// The pan is 0.1 per cell of offset, so three cells left of the start gives -0.3.
			// Unity clamps panStereo to [-1, 1], so ten or more cells away sounds fully to one
			// side.
			audioSource.panStereo = num * 0.1f;
			audioSource.clip = MusicManager.getSoundClip("piece_pop");
			audioSource.Play();
			audioSource.volume = Singleton<GameManager>.Instance.Player.SoundVolume;
			Object.Destroy(gameObject, 1f);
		}
	}

	public override void End()
	{
	}

	public override void Update(float dt)
	{
		_worker.UpdateActions(dt);
		if (_worker.GetAAction().Count == 0)
		{
			SetComplete();
		}
	}
}
