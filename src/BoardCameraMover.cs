/*
 * Pans the board camera toward where a match happened. A static OnBoardCameraMove event either
 * toggles a hold flag or passes the board, last cell and cell count to MoveBoard, which turns that
 * cell's distance from the board centre into an impulse. FixedUpdate decays the impulse each fixed
 * step, and Update adds it to regPoint, scaled by frame time, moving the camera there until the
 * impulse is tiny. The subscription lasts from Awake to OnDestroy.
 */
using System;
using UnityEngine;

public class BoardCameraMover : MonoBehaviour 
{
    private MatchBoard _board;
	private Vector2 m_boardCellCenter;
	private int cellCount;
	private BoardPos boardPos;

	private bool move = false;
	
	private Vector2 regPoint;
	private Vector2 _currVelocity;
	private Vector2 _deltaImpulse;
	
	private float m_speedScale = 1.18f;
	private Vector2 m_dPos     = Vector2.zero;
    private float smoothTime = 0.7f;
    private float maxSpeed = 3f;
    private readonly float maxDistance = 0.002f;
	
	private const float StartParts = 25.0f;
	private const float StartStep  = 0.95f;
	
	private float _parts = 30f;
	private float _step  = 0.975f;

    private bool donotMove = false;
	
	void Awake()
	{
		EventManager.OnBoardCameraMove += OnBoardCameraMove;

		move = false;
	}

	void OnDestroy()
	{
		EventManager.OnBoardCameraMove -= OnBoardCameraMove;
	}

	void OnBoardCameraMove(EventData eData)
    {
        // A MoveCameraThrowHole entry sets or clears the hold flag and stops any running pan.
        // Releasing the hold restarts panning from the camera's current position.
        if (eData.Data.ContainsKey("MoveCameraThrowHole"))
        {
            donotMove = (bool)eData.Data["MoveCameraThrowHole"];

            // Make sure animation will stop if camera is moving.
            move = false;

            if (!donotMove)
            {
                regPoint = transform.position;
                m_dPos = regPoint;
                return;
            }
        }
        else
        {
            _board = (MatchBoard)eData.Data["board"];
            boardPos = (BoardPos)eData.Data["boardPos"];
            cellCount = (int)eData.Data["cellCount"];
            MoveBoard(_board, boardPos, cellCount);
        }
    }
	
	public void MoveBoard(MatchBoard board, BoardPos lastCell, int chipCount) {

        if (donotMove)
        {
            return;
        }
        
        if (regPoint == Vector2.zero)
        {
            regPoint = transform.position;
        }

        _board = board;

        UpdateBoardCenter(board);

		// Offsets are in cells from the board centre, with y scaled by 1.77. Magnitudes of 4 or
		// more grow by 1.25 and keep their sign: x = 4 becomes 5, while x = -2 stays -2 because
		// the cast truncates 2.5 to 2.
		int x = (int)(m_boardCellCenter.x + 1 - lastCell.x);
		int y = (int)((m_boardCellCenter.y - lastCell.y) * 1.77);
		
		if (x != 0)
			x = (int) Mathf.Max(1,Mathf.Abs(x) * 1.25f) * x / Mathf.Abs(x);
		
		if (y != 0)
			y = (int) Mathf.Max(1,Mathf.Abs(y) * 1.25f) * y / Mathf.Abs(y);

        chipCount = Mathf.Min(5, chipCount);
		float sx = x / 5f;
		float sy = y / 5f;

		// The camera moves opposite the cell horizontally and with it vertically, each axis
		// clamped to ±5 before the level's speed multiplier. For example, x = 5 gives -1.18 before
		// the multiplier.
		Vector2 delta = new Vector2 (
			Mathf.Clamp(- sx * m_speedScale,-5f,5f) * Singleton<GameManager>.Instance.Player.MatchBoardData.BoardMoveAdditionalSpeed,
			Mathf.Clamp(   sy * m_speedScale,-5f,5f) * Singleton<GameManager>.Instance.Player.MatchBoardData.BoardMoveAdditionalSpeed);
		
		ReCalculateParameters(Mathf.Max(Math.Abs(delta.x), Math.Abs(delta.y)));
		
		// Impulses add up across calls, so a new match during a pan bends the current motion
		// rather than restarting it.
		_deltaImpulse += delta / _parts;
		m_dPos = (Vector2)_board.GetBoardPos() * 0.01f + delta;
		move = true;
	}
	
	private void FixedUpdate()
	{
		if (move)
		{
			 _deltaImpulse *= _step;
		}
	}
	
	private float timer = 0;
	void Update()
	{
		if (move && _board != null && _board.Zoommer.Zooming == false)
		{
			if (_board != null)
			{
				if (_board.MatchBoardData.IsChestWorks || !move)
					return;

				// Scaling by deltaTime/fixedDeltaTime ties the speed to fixed steps, which is
				// where the impulse decays. Motion pauses while the board zooms or while
				// IsChestWorks is set.
				float mult = Time.deltaTime/Time.fixedDeltaTime;
				regPoint += _deltaImpulse *mult;
				timer += Time.deltaTime;
				// The pan ends once the impulse falls to 0.002 or less.
				if (_deltaImpulse.magnitude <= maxDistance)
					StopMoving();
			}
			if (regPoint != Vector2.zero)
			{
				transform.position = new Vector3(regPoint.x, regPoint.y, MatchConsts.CAMERA_Z);
			}
		}
	}

	private void StopMoving()
	{
		timer = 0;
		move = false;
		UpdateBoardCenter(_board);
		_deltaImpulse = Vector3.zero;
	}

	int round_float(double x)
	{
		// Rounds half away from zero: 2.5 gives 3 and -2.5 gives -3.
		if (x >= 0)
     		return (int)(x + 0.5);
	
		return (int)(x - 0.5);
	}

	private void UpdateBoardCenter(MatchBoard board)
	{
		Vector2 boardPos = (Vector2)board.GetBoardPos();
		float cellSize = MatchConsts.CELL_SIZE.x;
		// The board position is turned into whole cells, with y negated and truncation toward
		// zero. The active area and visible cells are then recalculated for the new position.
		m_boardCellCenter = new Vector2((int)(boardPos.x / cellSize), (int)(-boardPos.y / cellSize));
		board.RecalcActiveArea();
		board.SetCellsVisibleOnMap();
	}
 
	/// <summary>
	/// Bigger pans get more parts and slower decay. A delta of 1.18 gives k 2.36, parts 27.36 and a
	/// step of about 0.962, with step capped at 0.98; at 0.5 or less the defaults of 30 and 0.975
	/// apply.
	/// </summary>
	private void ReCalculateParameters(float delta)
	{
		// +1 step per 0.5
		float defParts = StartParts;
		float defStep  = StartStep;
		if (delta > 0.5f)
		{
			float k = delta / 0.5f;

			defParts += k;
			defStep += k * 0.005f;
			defStep = Mathf.Clamp(defStep, StartStep, 0.98f);

			_parts = defParts;
			_step = defStep;
		}
		else
		{
			_parts = 30f;
			_step = 0.975f;
		}
	}
}
