/*
 * Animates two chips trading places and commits the swap. The constructor and Start clear any
 * hover offset and lock both cells, and Update moves each chip along the line between the two
 * cells with an easing that overshoots. End unlocks both cells and, for a real swap, exchanges the
 * chips; it then requests a player refresh. With back set, the chips reach each other's cell and
 * return, taking twice as long and leaving the chips unswapped. FallCellAction.FallCount is raised
 * in Start and lowered in End.
 */
using UnityEngine;

/// <summary>
/// Movement of the chips.
/// </summary>
class CCellSwapAction : ZAction
{
	private bool _back;
	private Cell _cell1;
	private Cell _cell2;
	private MatchBoard _board;
	private float _swapTime;
	private float _time;
	private float _endTime;
	private bool  _swapingBack;


	public CCellSwapAction(MatchBoard board, Cell cell1, Cell cell2, bool back,bool checkAfterSwap = true)
	{
		_cell1 = cell1;
		_cell2 = cell2;
		_board = board;
		_back  = back;
		_endTime = 0.3f;
		_time    = 0;
		_swapingBack = false;

		// clear prev offset, it it was
		_cell1.ChipGameObject.transform.localPosition = Vector3.zero;
		_cell2.ChipGameObject.transform.localPosition = Vector3.zero;

    }

    private void FinishOverAction(Cell cell)
    {
        if (cell.MouseOverAction != null)
        {
            cell.MouseOverAction.SetComplete();
            cell.MouseOverAction = null;
        }
        cell.ChipGameObject.transform.localPosition = Vector3.zero;
    }

    public override void Start()
	{
		FallCellAction.FallCount++;
        FinishOverAction(_cell1);
        FinishOverAction(_cell2);

        _cell1.Locked = true;
		_cell2.Locked = true;

		// Inverts the easing so a chip that is already offset would start part-way; part is that
		// offset as a fraction of the distance between the cells. Both offsets were just zeroed,
		// so part and _time start at 0 here.
		float lineLenght = Vector2.Distance(_cell1.GetScreenPosition(), _cell2.GetScreenPosition());
		float lenghtToMove = Vector2.Distance(_cell1.ChipGameObject.transform.localPosition * 100f, Vector2.zero);
		float part = lenghtToMove / lineLenght;		
        
		float _sinScale = _back ? 1.9f : 2.2f;
		float v = Mathf.Asin(part / (1.0f / Mathf.Sin(_sinScale))) / _sinScale;
		_time = _endTime * v;
	}

	public override void End()
	{
		FallCellAction.FallCount--;

		_cell1.Locked = false;
		_cell2.Locked = false;
		
		if( _back == false)
		{
            // If some chip is on top of Glowing chip after cell swap. RefreshGlowingChips will not check the cells of this chip.
            // Remove this chip from JustSwapedCells and add Glowing chip to JustSwapedCells to check all the mathes.
            if (_cell1.IsGlowingChip() && !_cell2.IsGlowingChip())
            {
                _board.JustSwapedCells.Remove(_cell1);
                _board.JustSwapedCells.Add(_cell2);
            }
            else if (_cell2.IsGlowingChip() && !_cell1.IsGlowingChip())
            {
                _board.JustSwapedCells.Remove(_cell2);
                _board.JustSwapedCells.Add(_cell1);
            }

			_cell1.SwapChip(_cell2);
            _board.ResetCascadeCounter();

			// A gem check is requested only when one of the swapped chips is a gem.
			if (_cell1.IsGem() || _cell2.IsGem ())
			{
				_board.SetBoardValue (BoardValueType.BVT_CheckGems);
			}
		}
		// The refresh and ClearSwappedCells are set for back swaps too.
		_board.SetMustRefresh (RefreshType.RT_Humman);

        // Let the Glowing chips to get into matches.
        _board.ClearSwappedCells = true;
    }

	public override void Update(float dt)
	{
		_time += dt;
		float a = _time / _endTime;
		if (a >= 1f)
		{
			a = 1f;
			// A real swap ends after one 0.3 s pass. A back swap restarts the clock once and runs
			// the pass in reverse.
			if(_swapingBack == true ||  _back == false)
				SetComplete();
			else
			{
				_time = 0f;
				a = 0f;
				_swapingBack = true;
			}
		}

		float _sinScale = _back ? 1.9f : 2.2f;
		// The eased value sin(a·s)/sin(s) is 1 at a = 1 but peaks above it. With s = 2.2 the peak
		// is about 1.24 near a = 0.71, so the chip overshoots and settles back; with s = 1.9 for
		// back swaps the peak is about 1.06.
		a = 1.0f / Mathf.Sin(_sinScale) * Mathf.Sin(a * _sinScale);
		if (_swapingBack)
			a = 1 - a;

		float x = _cell1.GetScreenPosition().x*a + _cell2.GetScreenPosition().x*(1-a);
		float y = _cell1.GetScreenPosition().y*a + _cell2.GetScreenPosition().y*(1-a);
		// The offset of cell2's chip is (cell1 − cell2)·a in screen units, divided by 100 and with
		// y negated to become a local offset. At a = 1 it sits on cell1, and cell1's chip mirrors
		// it.
		Vector3 pos =  (new Vector2(x,y) - _cell2.GetScreenPosition()) / 100f;
		pos.y*=(-1);
		_cell2.ChipGameObject.transform.localPosition = pos;
		
		x = 	   _cell2.GetScreenPosition().x*a + _cell1.GetScreenPosition().x*(1-a);
		y = 	   _cell2.GetScreenPosition().y*a + _cell1.GetScreenPosition().y*(1-a);		
		pos =  (new Vector2(x,y) - _cell1.GetScreenPosition()) / 100f;
		pos.y*=(-1);
		_cell1.ChipGameObject.transform.localPosition = pos;
	}

}
