/*
 * Pulses a selected chip's scale until the action ends. Start finishes any hover action and resets
 * the scale, Update scales by sin(2t)/10 + 1, and End restores scale 1 and drops the cell.
 */
using UnityEngine;

/// <summary>
/// Make selected chip looks bigger in other size in time.
/// </summary>
public class DefaultSelectCellAction : ZAction
{
    private Cell _cell;
    private float _time;
	/// <summary>
	/// Create the default look for selected chip.
	/// </summary>
	/// <param name="cell"></param>
	public DefaultSelectCellAction(Cell cell)
	{
        _cell = cell;
        _time = 0;
	}

	public override void Start()
	{
        if (_cell.IsChip())
        {
            if (_cell.MouseOverAction != null)
            {
                _cell.MouseOverAction.SetComplete();
                _cell.MouseOverAction = null;
            }
            _cell.ChipGameObject.transform.localScale = Vector3.one;
        }
	}

	public override void End()
	{
        if (_cell.IsChip() && _cell.ChipGameObject != null)
		    _cell.ChipGameObject.transform.localScale = Vector3.one;

        _cell = null;
	}

    public override void Update(float dt)
    {
        _time += dt * 2.0f;

        // 10% more as a movement speed.
        float scaleValue = Mathf.Sin(_time) / 10 + 1;

        if (_cell.IsChip())
        {
            _cell.ChipGameObject.transform.localScale = new Vector3(scaleValue, scaleValue, 1);
        }
    }
}
