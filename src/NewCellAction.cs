/*
 * Makes a new chip appear in a cell. Start sets the chip type, rebuilds the chip object, places it
 * at the given vertical offset and records its alpha. Update slides it to the cell centre and
 * fades it to full alpha over 0.30 s. End unlocks the cell, queues a squeeze and asks the board
 * for a normal refresh. The cell stays locked for the whole animation, and the shared
 * FallCellAction.FallCount is raised in Start and lowered in End.
 */
using System.IO.IsolatedStorage;
using UnityEngine;

public class NewCellAction : ZAction
{
	private bool     _breaked;
	private float    _time;
	private float    _endTime;
	private Cell     _cell;
	private MatchBoard _board;
	private Vector3     _startPos ;
	private SpriteRenderer _spriteRend ;
	private float _startAlpha;
	private int _newChipType;
	private string _prevSortingLayer;
    private float _cellOffset;
    private bool _startPiecesAppearing;

    public NewCellAction(MatchBoard board, int newChipType, Cell cell, float cellOffset, bool startPiecesAppearing = false)
    {
        _board = board;
        _cell = cell;
        _newChipType     = newChipType;
        _endTime = 0.30f;
        _breaked = false;
        _cellOffset = cellOffset;
        _startPiecesAppearing = startPiecesAppearing;

        // A falling animation still running on this cell is broken off, so two actions do not move
        // the same chip.
        if (cell.FallingAction != null)
        {
            cell.FallingAction.Break();
            cell.FallingAction = null;
        }
    }

    public override void Start()
    {
        _time = 0;
        _cell.Locked = true;
        _cell.ChipType = _newChipType;

        _cell.UpdateChipObject();

        //For frozen chips
        if (_cell.ChipGameObject != null && _startPiecesAppearing)
        {
            // When pieces are appearing, the chip starts fully transparent, so Update fades it in
            // from alpha 0.
            var chipSpriteRender = _cell.ChipGameObject.GetComponent<SpriteRenderer>();
            if (chipSpriteRender != null)
            {
                var color = chipSpriteRender.color;
                color.a = 0;
                chipSpriteRender.color = color;
            }
        }

        if (_cell.ChipGameObject.GetComponent<SpriteRenderer>() != null)
        {
            _spriteRend = _cell.ChipGameObject.GetComponent<SpriteRenderer>();
            _cell.ChipGameObject.transform.localPosition = new Vector3(0f, _cellOffset, 0f);
            
            _startPos = _cell.ChipGameObject.transform.localPosition;
            _startAlpha = _spriteRend.color.a;
        }

        // For analytics
	    if (_board.RemovedChipsCount > 0)
	        _board.RemovedChipsCount--;

		FallCellAction.FallCount++;
    }
	public override void End()
	{
		_cell.Locked = false;

		if( _breaked == false)
			_board.AddParalelAction(new SqueezeChipAction(_board, _cell));	

		_board.SetMustRefresh (RefreshType.RT_Normal);
		FallCellAction.FallCount--;
	}
	public override void Update(float dt)
	{
		_time += dt;
		if (_time > _endTime)
			_time = _endTime;

		// Progress runs from 0 to 1 and is clamped. With a cellOffset of 0.6 and 0.1 s elapsed, a
		// is about 0.33 and the chip sits at local y 0.4.
		float a = _time/_endTime;        
        
        if(_cell.ChipGameObject)
        {
			_cell.ChipGameObject.transform.localPosition = Vector3.Lerp(_startPos, Vector3.zero, a);

			if(_spriteRend)
			{
				Color c = _spriteRend.color;
				c.a = Mathf.Lerp(_startAlpha, 1f, a);
				_spriteRend.color = c;
			}
			else if (_cell.ChipGameObject.GetComponent<SpriteRenderer>() != null)
			{
				_spriteRend = _cell.ChipGameObject.GetComponent<SpriteRenderer>();
				Color c = _spriteRend.color;
				c.a = Mathf.Lerp(_startAlpha, 1f, a);
				_spriteRend.color = c;
			}
        }
		if(_time >= _endTime)
			SetComplete();
	}
	
	public override void Break()
	{
		_breaked = true;
		SetComplete();
	}
}
