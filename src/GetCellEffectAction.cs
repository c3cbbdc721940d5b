/*
 * Shows a copy of a cell's chip that fades out and grows to 1.4 scale over 0.3 s, then destroys
 * it. The copy is made in the constructor, so it keeps the chip type from that moment.
 */
using UnityEngine;

public class GetCellEffectAction : ZAction
{
	private float _time;

	private float _endTime;

	private Cell _cell;

	private GameObject _fakeChip;

	public GetCellEffectAction(MatchBoard board, Cell cell)
	{
		_time = 0f;
		_endTime = 0.3f;
		_cell = cell;
		_fakeChip = MatchAnimFabrik.InstantiateChipObject(_cell.ChipType, _cell.gameObject);
	}

	public override void Start()
	{
		LeanTween.alpha(_fakeChip, 0f, _endTime);
		LeanTween.scale(_fakeChip, new Vector3(1.4f, 1.4f, 1f), _endTime);
	}

	public override void End()
	{
		LeanTween.cancel(_fakeChip);
		Object.Destroy(_fakeChip);
		_fakeChip = null;
	}

	public override void Update(float dt)
	{
		_time += dt;
		// Completion waits 1% past the tween time, that is 0.303 s, so both tweens end first.
		if (_time / (_endTime * 1.01f) >= 1f)
		{
			SetComplete();
		}
	}
}
