/*
 * Runs a timed smashing booster: Start registers it on the game board, shows its counter and opens
 * a 15-second window, and each tap locks the tapped cell and queues a smash on a private action
 * worker 0.1 seconds later. Update advances both the clock and that worker, so queued smashes fire
 * only while the booster is still updating. SmashCell feeds the single cell into the board's
 * match, collect, score and refresh steps. End or Break closes the window, unregisters the booster
 * and hides the counter, and reports a use only when the booster was not broken.
 */
using System.Collections.Generic;
using UnityEngine;

public class MorningStar : PowerUpsBase
{
	private ZActionWorker _worker;
	private int _hitsCount;
	private bool _breaked;
	private List<Cell> _pendingCells = new List<Cell>();

	private float _time;
	private float _endTime;
	
	public MorningStar()
	{
		_worker = new ZActionWorker();
		// The hit count is the user's upgrade level for this booster plus a fixed starting count.
		_hitsCount = Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + MatchConsts.MORNING_STAR_START_HIT;
		_breaked = false;

		IsUsed = false;
	}

	public override void Update(float dt)
	{
		base.Update(dt);
		_time += dt;
		// Once the accumulated time passes 15 seconds the booster completes, and the worker's
		// pending actions are not advanced in that frame.
		if (_time > _endTime)
		{
			SetComplete();
			return;
		}
		
		_worker.UpdateActions(dt);
	}

	public override void End()
	{
		base.End();

		foreach (Cell pending in _pendingCells)
		{
			if (pending)
			{
				pending.Locked = false;
			}
		}
		_pendingCells.Clear();

		Object.FindObjectOfType<MatchCameraZoomer>().gameObject.GetComponent<MatchManager>().GetGameBoard().activePowerUps.Remove(GameData.PowerUpType.Morningstar);
		
		EventData ev = new EventData("OnMorningstarCounterHideEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnMorningstarCounterHideEvent(ev);

		// A broken booster skips the used event, so Break ends it without counting a use.
		if (!_breaked)
		{
			ev = new EventData("OnPowerUpUsedEvent");
			ev.Data["type"] = (int)_type;
			Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(ev);
		}
	}

	public bool IsUsed { get; private set; }

	public override void Start()
	{
		IsUsed = true;

		_endTime = 15;
		_time = 0;
		
		base.Start();
		Object.FindObjectOfType<MatchCameraZoomer>().gameObject.GetComponent<MatchManager>().GetGameBoard().activePowerUps.Add(GameData.PowerUpType.Morningstar);    

		EventData ev = new EventData("OnMorningstarCounterShowEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnMorningstarCounterShowEvent(ev);

		UpdateCounter();
	}

	public override bool CanRunBonus()
	{
		return true;
	}

	public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
	{
		List<Cell> cells = new List<Cell>();
		Cell cell = board.GetCell(pos.x, pos.y);
		// Crates pass CanGetCell but runes are excluded here, so the list holds zero or one cell.
		if (CanGetCell(board, cell))
		{
			if (cell.CellType != CellType.CT_Rune)
			{
				cells.Add(cell);
			}
		}

		return cells;
	}

	public static bool CanGetCell(MatchBoard board, Cell tc)
	{
		if (tc)
		{
			if ((tc.Enabled && tc.IsChip() && !tc.Locked && !tc.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove))
				|| tc.CellType == CellType.CT_Crate)
			{
				if (MatchHelperTools.IsPointInRect(tc.BoardPos,board.ActiveRect))
				{
					return true;
				}
			}
		}

		return false;
	}

	public override bool OnMouseDown(Cell cell)
	{
		// Locking stops CanGetCell from accepting this cell again during the 0.1-second delay, and
		// SmashCell unlocks it.
		cell.Locked = true;
		if (_endTime > 0)
		{
			EventData ev = new EventData("OnPlaySmashAnim");
			Singleton<GameManager>.Instance.EventManager.CallOnPlaySmashAnim(ev);
			
			System.Action endAction = delegate() { SmashCell(cell); };
			_pendingCells.Add(cell);
			_worker.AddParalelAction(new ExecuteAction(endAction, 0.1f));
            
			IsUsed = true;
		}

		return _endTime >= 0;
	}
	
	private void UpdateCounter()
	{
		EventData ev = new EventData("OnMorningstarCounterUpdateEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnMorningstarCounterUpdateEvent(ev);
	}

	public void SmashCell(Cell cell)
	{
		if (cell.TileType > TileType.TT_None && !cell.IsIce() && !cell.IsChain())
		{
			ZAction tileAction = new GetTileAction(_board, cell);
			_board.AddParalelAction(tileAction);
		}

		_board.BoardShaker.ShakeBoard(0.03f, 0.2f);

		Vector3 screenPosition = _board.ConvertPositionFromLocalToScreenSpace(cell.transform.position);

		var effect = WaveExploPostProcessing.Get(Camera.main);

		effect.StartIt((Vector2)screenPosition, 0.01f);
		
		// The particle object is destroyed one second after it is spawned.
		Object.Destroy(MatchAnimFabrik.InstantiateBoardEffect(_board, "Bulava_particle", cell.gameObject), 1);
		MusicManager.playSound("morningstar_hit");
		if (cell.IsIce())
		{
			cell.RemoveIceWithBomb = true;
		}

		cell.Locked = false;
		_pendingCells.Remove(cell);
		List<Cell> cells = new List<Cell>();
		cell.DestroyedWithBombOrPowerup = true;
		cells.Add(cell);
            
		_board.OnMatch(RefreshType.RT_None, BoardPos.Zero, cells);

		// Glowing chips go off as specials, while plain cells are collected through GetCellAction.
		if (cell.IsGlowingChip())
		{
			_board.BlowSpecialChip(cell);
		}
		else
		{
			_board.AddParalelAction(new GetCellAction(_board, cells, true));
		}

		_board.SetBoardValue(BoardValueType.BVT_CheckCrate, 0, 0, cell.BoardPos);
		_board.AddScorePoints(cell, MatchConsts.POINTS_FOR_POWERUP_PER_PIECE);       

		if (cell.IsGem())
		{
			_board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0, cell.BoardPos);
		}

		if (_endTime <= 0)
		{
			SetComplete();
		}

		// A normal board refresh is queued 0.25 seconds later, after the match and collect actions
		// have been added.
		System.Action endAction = delegate() { _board.SetMustRefresh(RefreshType.RT_Normal); };
		
		_board.AddParalelAction(new ExecuteAction(endAction, 0.25f));
	}

	public override void Break()
	{
		_breaked = true;
		SetComplete();
	}
}
