/*
 * Serves as the shared base for boosters, which run as board actions. Create builds the concrete
 * booster for a type, wires in the board, position and type, and returns null when the booster
 * refuses to run or the board is paused. Boosters that report CanFinishBonus are also tracked in a
 * static list, which FinishRunPowerUps force-completes and End removes from. Start records each
 * use in the board's history and board values. The static cursor helpers send set and remove
 * events, and the morning star hides and then restores the original cursor.
 */
using System.Collections.Generic;

public class PowerUpsBase : ZAction
{
	public PowerUpsBase()
	{
		_timer = 0;
	}

	public GameData.PowerUpType GetPowerUpType()
	{
		return _type;
	}

	public static PowerUpsBase Create(GameData.PowerUpType type, BoardPos pos, MatchBoard board)
	{
		// Types without a case leave powerUp null, and null is returned unchanged.
		PowerUpsBase powerUp = null;

		if (type == GameData.PowerUpType.Bomb)
		{
			powerUp = new Bomb();
		}
		else if (type == GameData.PowerUpType.Lightning)
		{
			powerUp = new Lightning();
		}
		else if (type == GameData.PowerUpType.Tornado)
		{
			powerUp = new Tornado();
		}
		else if (type == GameData.PowerUpType.Morningstar)
		{
			powerUp = new MorningStar();
		}
		else if (type == GameData.PowerUpType.Boots)
		{
			powerUp = new Boots();
		}
		else if (type == GameData.PowerUpType.Zoom)
		{
			powerUp = new Zoom();
		}
		else if (type == GameData.PowerUpType.Wind)
		{
			powerUp = new Wind();
		}

		if (powerUp != null)
		{
			powerUp._board = board;
			powerUp._pos = pos;
			powerUp._type = type;
			// The fields are assigned first, so CanRunBonus overrides already see the board,
			// position and type.
			if (!powerUp.CanRunBonus() || board.PauseType != BoardPauseType.BPT_None)
			{
				return null;
			}

			if (powerUp.CanFinishBonus())
			{
				_powerUps.Add(powerUp);
			}
		}

		return powerUp;
	}

	public override void Start()
	{
		if (_board != null)
		{
			_board.MatchBoardData.UsedPowerupsHistory.Add(_type);
			_board.SetBoardValue(BoardValueType.BVT_PowerUpUsed, (int)_type, 0, BoardPos.Zero);
		}
	}

	public override void End()
	{
		_powerUps.Remove(this);
	}

	public override void Update(float dt)
	{
	}

	public virtual bool CanRunBonus()
	{
		return true;
	}

	public virtual bool CanFinishBonus()
	{
		// This defaults to false, so only boosters that override it join the static list used by
		// FinishRunPowerUps.
		return false;
	}

	public virtual bool OnMouseDown(Cell cell)
	{
		return false;
	}

	public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
	{
		return null;
	}

	public static void FinishRunPowerUps()
	{
		foreach (PowerUpsBase powerUp in _powerUps)
		{
			if (!powerUp.IsComplete())
			{
				powerUp.SetComplete();
			}
		}
	}

	public static bool CanGetCell(MatchBoard board, Cell tc)
	{
		// A cell qualifies only if it exists, is an enabled, unlocked chip that is allowed to
		// move, and lies in the board's active rectangle.
		if (tc && tc.Enabled && tc.IsChip() && !tc.Locked && !tc.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove) && board.IsCellInActiveRect(tc))
		{
			return true;
		}

		return false;
	}

	public static void DetachPowerUpCursor(GameData.PowerUpType type)
	{
		EventData cursorEv = new EventData("OnRemoveMatch3Cursor");
		cursorEv.Data["cursor"] = type.ToString();

		if (type == GameData.PowerUpType.Morningstar)
		{
			cursorEv.Data["show_original"] = true;
		}

		Singleton<GameManager>.Instance.EventManager.CallOnRemoveMatch3Cursor(cursorEv);
	}

	public static void AttachPowerUpCursor(GameData.PowerUpType type, bool stuckedCursor)
	{
		EventData cursorEv = new EventData("OnSetMatch3Cursor");
		cursorEv.Data["cursor"] = type.ToString();
		cursorEv.Data["powerup"] = true;
		cursorEv.Data["stucked"] = stuckedCursor;

		if (type == GameData.PowerUpType.Morningstar)
		{
			cursorEv.Data["hide_original"] = true;
		}

		Singleton<GameManager>.Instance.EventManager.CallOnSetMatch3Cursor(cursorEv);
	}

	protected void InitTimerAndIcon(float time)
	{
		// Stores one second more than requested, so a time of 5 gives a timer of 6.
		_timer = time + 1;
	}

	protected float _timer;
	protected GameData.PowerUpType _type;
	protected BoardPos _pos;
	protected MatchBoard _board;
	protected static List<PowerUpsBase> _powerUps = new List<PowerUpsBase>();
}
