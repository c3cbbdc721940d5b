/*
 * Merges a matched chain into one special chip. Start picks the swapped cell as the centre, strips
 * a level from iced or chained cells, reports the match, and flies copies of the chips to the
 * centre while clearing the originals. Update unlocks the emptied cells partway through the 0.8 s
 * run. End destroys the copies and calls createGlowingPiece with the chain size. If the chain has
 * no swapped cell, the action completes at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlyCellToCenterAction : ZAction
{
	private int _chainSize;

	private float _time;

	private float _endTime;

	private List<Cell> _cells;

	private MatchBoard _board;

	private Cell _centerMatchCell;

	private List<GameObject> _flyingNodes;

	private bool _cellsUnlocked;

	private bool _isFirstMatch;

	public FlyCellToCenterAction(MatchBoard board, List<Cell> aCells, bool firstMatch)
	{
		_cells = aCells;
		_time = 0f;
		_endTime = 0.8f;
		_board = board;
		_centerMatchCell = null;
		_flyingNodes = new List<GameObject>();
		_cellsUnlocked = false;
		_isFirstMatch = firstMatch;
	}

	public override void Start()
	{
		foreach (Cell cell in _cells)
		{
			// The first cell found in the board's JustSwapedCells becomes the centre. A chain that
			// contains no such cell gets no centre.
			if (_board.JustSwapedCells.Contains(cell))
			{
				_centerMatchCell = cell;
				break;
			}
		}
		// The size is taken before covered cells are dropped, so a five-cell chain with one cell
		// that stays chained still counts as five.
		_chainSize = _cells.Count;
		// The loop iterates over a copy because covered cells are removed from _cells inside it.
		List<Cell> list = new List<Cell>();
		list.AddRange(_cells);
		foreach (Cell item in list)
		{
			if (item.IsIce() || item.IsChain())
			{
				if (item.IsChain())
				{
					item.Chain--;
					item.UpdateChainObject(_board);
				}
				else if (item.IsIce())
				{
					item.Ice--;
					item.UpdateIceObject(_board);
				}
				_board.SetBoardValue(BoardValueType.BVT_CheckCrate, item.ChipType, 0f, item.BoardPos);
				// A cell with a level of ice or chain left keeps its chip and is skipped by the
				// fly and clear steps. Every cell, covered or not, is removed from
				// JustSwapedCells.
				if (item.Chain >= 1 || item.Ice >= 1)
				{
					_cells.Remove(item);
				}
			}
			_board.JustSwapedCells.Remove(item);
		}
		if ((bool)_centerMatchCell)
		{
			BoardPos boardPos = _centerMatchCell.BoardPos;
			_board.OnMatch(RefreshType.RT_Humman, boardPos, _cells);
			foreach (Cell cell in _cells)
			{
				cell.Locked = true;
				if (cell.IsChip())
				{
					GameObject gameObject = MatchAnimFabrik.InstantiateChipObject(cell.ChipType, cell.gameObject);
					gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "TopEffects";
					_board.SetBoardValue(BoardValueType.BVT_ChipGet, cell.ChipType, 0f, cell.BoardPos);
					_flyingNodes.Add(gameObject);
					Vector3 localPosition = _centerMatchCell.gameObject.transform.position - cell.gameObject.transform.position;
					// Both motions last 0.01 s less than the action, so they finish before End
					// destroys the copies.
					LeanTween.moveLocal(gameObject, localPosition, (_endTime - 0.01f)).setEase(LeanTweenType.easeInOutBack);
					// Random.Range with int bounds excludes the upper bound, so the path is
					// ChipGlowingMove1 or ChipGlowingMove2.
					List<Vector3> spline = Singleton<GameManager>.Instance.GameData.XMLSplineData[$"ChipGlowingMove{Random.Range(1, 3)}"];
					MoveSplineAction item2 = new MoveSplineAction(gameObject, spline, gameObject.transform.localPosition, localPosition, (_endTime - 0.01f));
					_board.AddParalelAction(item2);
				}
			}
			foreach (Cell cell2 in _cells)
			{
				if (cell2 != _centerMatchCell)
				{
					cell2.ChipType = 0;
					cell2.UpdateChipObject();
					_board.RemovedChipsCount++;
				}
			}
			_board.SetMustRefresh(RefreshType.RT_Normal);
		}
		else
		{
			SetComplete();
		}
		// This runs on both branches, which matches the unconditional decrement in End.
		FallCellAction.FallCount++;
	}

	public override void End()
	{
		if ((bool)_centerMatchCell)
		{
			_centerMatchCell.Locked = false;
			foreach (GameObject flyingNode in _flyingNodes)
			{
				Object.Destroy(flyingNode);
			}
			createGlowingPiece(_board, _centerMatchCell, _chainSize);
			_cells.Clear();
			_board.SetMustRefresh(RefreshType.RT_Normal);
		}
		FallCellAction.FallCount--;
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
		// With the 0.8 s duration this fires after 0.24 s. The centre stays locked until End.
		if (num > 0.3f && !_cellsUnlocked)
		{
			foreach (Cell cell in _cells)
			{
				if (cell != _centerMatchCell)
				{
					cell.Locked = false;
				}
			}
			_cellsUnlocked = true;
		}
	}

	public static void createGlowingPiece(MatchBoard _board, Cell cell, int size)
	{
		bool flag = false;
		MusicManager.playSound("bomb_amphora_create");
		Object.Destroy(MatchAnimFabrik.InstantiateBoardEffect(_board, "BombAmphoreCreated", cell.gameObject), 3f);
		// Size 4 yields ChipType 6, and any size of 5 or more yields ChipType 7. Smaller sizes
		// keep the chip and only play the sound and the creation effect.
		if (size == 4)
		{
			cell.ChipType = 6;
			cell.UpdateChipObject();
			flag = true;
			if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed(TutorialConsts.TUTORIAL_4))
			{
				EventData eventData = new EventData("OnTutorialNeededEvent");
				eventData.Data["id"] = TutorialConsts.TUTORIAL_4;
				eventData.Data["obj"] = cell.ChipGameObject;
				eventData.Data["destroyWithObject"] = true;
				Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(eventData);
			}
			DailyQuestManager.OnDailyQuestEvent(DailyQuestType.Create_X_Match4, 1);
		}
		else if (size >= 5)
		{
			cell.ChipType = 7;
			cell.UpdateChipObject();
			flag = true;
			Singleton<GameManager>.Instance.Player.BombsCreated++;
			// This fires only on exactly the 25th bomb, so later bombs don't repeat the event.
			if (Singleton<GameManager>.Instance.Player.BombsCreated == 25)
			{
				MelvedexAnalyticsWrapper.Enhance_25_Bombs();
			}
			if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed(TutorialConsts.TUTORIAL_4))
			{
				EventData eventData2 = new EventData("OnTutorialNeededEvent");
				eventData2.Data["id"] = TutorialConsts.TUTORIAL_4;
				eventData2.Data["obj"] = cell.ChipGameObject;
				eventData2.Data["destroyWithObject"] = true;
				Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(eventData2);
			}
			DailyQuestManager.OnDailyQuestEvent(DailyQuestType.Create_X_Match5, 1);
		}
		// Counters exist only for sizes 4 to 7. A chain of 8 or more still becomes ChipType 7 but
		// increments none of them.
		if (size == 4)
		{
			_board.MatchBoardData.Match4++;
		}
		if (size == 5)
		{
			_board.MatchBoardData.Match5++;
		}
		if (size == 6)
		{
			_board.MatchBoardData.Match6++;
		}
		if (size == 7)
		{
			_board.MatchBoardData.Match7++;
		}
		if (flag)
		{
			MatchAnimFabrik.InstantiateBoardEffect(_board, "SpecialChipIdleEffect", cell.ChipGameObject);
		}
	}
}
