/*
 * Animates the main orthographic camera between a close view and a wider view, and pans it to a
 * board cell, keeping the board's active area, visible cells and an on-screen border frame in
 * step. Start records the starting size as both the zoom-in target and the default, derives the
 * zoom-out size and builds the border canvas, so it must run before any zoom call reads those
 * fields. Each animated zoom first tells the board that the camera moves and keeps Zooming true
 * until its tween completes. ZoomedOut changes when a zoom starts, not when it ends. The static
 * OnZoomCamera event routes outside requests to ZoomOut or ZoomIn.
 */
using System;
using static GameData;
using UnityEngine;

public class MatchCameraZoomer : MonoBehaviour
{
	public Camera GameCamera;

	/// <summary>
	/// Set in Start to 1.2 times the starting size; for example, a starting size of 5 gives 6.
	/// </summary>
	public float ZoomOutSize;

	/// <summary>
	/// Set as soon as a zoom is started, so it can read true while the tween is still running.
	/// </summary>
	public bool ZoomedOut;

	/// <summary>
	/// True from the start of an animated zoom until its completion callback runs; a forced ZoomOut
	/// never sets it.
	/// </summary>
	public bool Zooming;

	public bool PowerUpZoom;

	/// <summary>
	/// ZoomCamera's forward path always tweens from this size, not from the camera's current size.
	/// </summary>
	public float MainCameraOrthographicSizeDefault;

	private MatchManager matchManager;

	public float _zoomInSize;

	public GameObject CameraBorder;

	private RectTransform CameraFrame;

	/// <summary>
	/// Fetches the MatchManager from this GameObject on first read if none has been assigned.
	/// </summary>
	public MatchManager _matchManager
	{
		get
		{
			if (matchManager == null)
			{
				matchManager = base.gameObject.GetComponent<MatchManager>();
			}
			return matchManager;
		}
		set
		{
			matchManager = value;
		}
	}

	private void Awake()
	{
		// The event is static, so OnDestroy must unsubscribe or it would keep calling into a
		// destroyed component.
		EventManager.OnZoomCamera += OnZoomCamera;
	}

	private void OnDestroy()
	{
		EventManager.OnZoomCamera -= OnZoomCamera;
	}

	private void Start()
	{
		GameCamera = Camera.main;
		_zoomInSize = GameCamera.orthographicSize;
		ZoomOutSize = _zoomInSize * 1.2f;
		_matchManager = base.gameObject.GetComponent<MatchManager>();
		MainCameraOrthographicSizeDefault = GameCamera.orthographicSize;
		// The border canvas is created as a child of the camera object, so it moves with the
		// camera.
		CameraBorder = MatchAnimFabrik.InstantiateObjectWithName("CameraBorderCanvas", Camera.main.gameObject, true, false);
		CameraFrame = CameraBorder.transform.Find("Frame").GetComponent<RectTransform>();
		SetCameraFrame();
	}

	/// <summary>
	/// With force set, the size jumps straight to ZoomOutSize and the board notification, the
	/// active area recalculation and the frame resize are all skipped.
	/// </summary>
	public void ZoomOut(bool force = false)
	{
		if (!force)
		{
			_matchManager.GetGameBoard().SetBoardValue(BoardValueType.BVT_CameraMoves);
			Zooming = true;
			LeanTween.value(base.gameObject, GameCamera.orthographicSize, ZoomOutSize, 1f).setEase(LeanTweenType.easeInOutSine).setOnUpdate(delegate(float size)
			{
				GameCamera.orthographicSize = size;
			})
				.setOnComplete((Action)delegate
				{
					Zooming = false;
					// The extender uses the same 1.2 factor as ZoomOutSize, and the area is
					// recalculated only once the final size is reached.
					_matchManager.GetGameBoard().ActiveRectExtender = 1.2f;
					_matchManager.GetGameBoard().RecalcActiveArea();
					_matchManager.GetGameBoard().SetCellsVisibleOnMap();
					SetCameraFrame();
				});
		}
		else
		{
			GameCamera.orthographicSize = ZoomOutSize;
		}
		ZoomedOut = true;
	}

	/// <summary>
	/// Unlike ZoomOut, this restores ActiveArea from PrevArea and recalculates visible cells on
	/// every tween update, not just at the end.
	/// </summary>
	public void ZoomIn(bool update = false)
	{
		_matchManager.GetGameBoard().SetBoardValue(BoardValueType.BVT_CameraMoves);
		Zooming = true;
		LeanTween.value(base.gameObject, GameCamera.orthographicSize, _zoomInSize, 1f).setEase(LeanTweenType.easeInOutSine).setOnUpdate(delegate(float size)
		{
			GameCamera.orthographicSize = size;
			_matchManager.GetGameBoard().ActiveRectExtender = 1f;
			_matchManager.GetGameBoard().MatchBoardData.ActiveArea = _matchManager.GetGameBoard().MatchBoardData.PrevArea;
			_matchManager.GetGameBoard().RecalcActiveArea();
			_matchManager.GetGameBoard().SetCellsVisibleOnMap();
		})
			.setOnComplete((Action)delegate
			{
				// When update is set, the board is told through OnStopUpdateBoard, with update set
				// to true, once the zoom-in finishes.
				if (update)
				{
					EventData eventData = new EventData("OnStopUpdateBoard");
					eventData.Data["update"] = true;
					GameManager.Instance.EventManager.CallOnStopUpdateBoard(eventData);
				}
				Zooming = false;
				SetCameraFrame();
			});
		ZoomedOut = false;
	}

	/// <summary>
	/// The frame is 2 × size × aspect × 10 wide and 2 × size × 10 high; at 1920×1080 with size 5
	/// that gives about 177.8 by 100. It reads the live camera size, so it is called after each
	/// tween completes.
	/// </summary>
	public void SetCameraFrame()
	{
		float num = Screen.width / (float)Screen.height;
		float num2 = Camera.main.orthographicSize * 2f;
		CameraFrame.sizeDelta = new Vector3(num2 * num * 10f, num2 * 10f, 0f);
	}

	/// <summary>
	/// Targets the cell's position rounded to two decimals at z -5. The forward path widens from
	/// the default size over 0.5 s and starts a 1.2 s pan after 0.3 s. The back path returns to the
	/// default size over 0.8 s while panning at the same time. Both switch the board to the cell's
	/// area when the pan ends.
	/// </summary>
	public void ZoomCamera(BoardPos pos, bool back = false, bool obstacle = false)
	{
		Zooming = true;
		Cell cell = _matchManager.GetGameBoard().GetCell(pos);
		Vector3 finalPos = cell.transform.position;
		_matchManager.GetGameBoard().SetBoardValue(BoardValueType.BVT_CameraMoves);
		// Rounds to hundredths: 3.14159 becomes 314.159, which rounds to 314, giving 3.14.
		float num = (Mathf.Round(finalPos.x * 100f) / 100f);
		finalPos.x = num;
		float num2 = (Mathf.Round(finalPos.y * 100f) / 100f);
		finalPos.y = num2;
		finalPos.z = -5f;
		// Both paths send this event with true at the start, but only the back path sends it again
		// with false when it ends.
		EventData eventData = new EventData("OnBoardCameraMove");
		eventData.Data["MoveCameraThrowHole"] = true;
		GameManager.Instance.EventManager.CallOnBoardCameraMove(eventData);
		if (!back)
		{
			LeanTween.value(Camera.main.gameObject, MainCameraOrthographicSizeDefault, ZoomOutSize, 0.5f).setEase(LeanTweenType.easeInOutQuad).setOnUpdate(delegate(float val)
			{
				Camera.main.orthographicSize = val;
			});
			LeanTween.delayedCall(0.3f, (Action)delegate
			{
				LeanTween.value(Camera.main.gameObject, Camera.main.transform.position, finalPos, 1.2f).setEase(LeanTweenType.easeInOutQuad).setOnUpdate(delegate(Vector3 val)
				{
					Camera.main.transform.position = val;
				}).setOnComplete((Action)delegate
				{
					Zooming = false;
					_matchManager.GetGameBoard().ActiveRectExtender = 1.2f;
					// The current area is saved to PrevArea before it is overwritten, which lets
					// ZoomIn restore it later.
					_matchManager.GetGameBoard().MatchBoardData.PrevArea = _matchManager.GetGameBoard().MatchBoardData.ActiveArea;
					_matchManager.GetGameBoard().MatchBoardData.ActiveArea = cell.AreaIndex;
					_matchManager.GetGameBoard().RecalcActiveArea();
					_matchManager.GetGameBoard().SetCellsVisibleOnMap();
					SetCameraFrame();
				});
				ZoomedOut = true;
			});
		}
		else
		{
			LeanTween.value(Camera.main.gameObject, Camera.main.orthographicSize, MainCameraOrthographicSizeDefault, 0.8f).setEase(LeanTweenType.easeInOutQuad).setOnUpdate(delegate(float val)
			{
				Camera.main.orthographicSize = val;
			});
			LeanTween.value(Camera.main.gameObject, Camera.main.transform.position, finalPos, 1.2f).setEase(LeanTweenType.easeInOutQuad).setOnUpdate(delegate(Vector3 val)
			{
				Camera.main.transform.position = val;
			})
				.setOnComplete((Action)delegate
				{
					_matchManager.GetGameBoard().ActiveRectExtender = 1f;
					_matchManager.GetGameBoard().MatchBoardData.PrevArea = _matchManager.GetGameBoard().MatchBoardData.ActiveArea;
					_matchManager.GetGameBoard().MatchBoardData.ActiveArea = cell.AreaIndex;
					_matchManager.GetGameBoard().RecalcActiveArea();
					_matchManager.GetGameBoard().SetCellsVisibleOnMap();
					EventData eventData2 = new EventData("OnBoardCameraMove");
					eventData2.Data["MoveCameraThrowHole"] = false;
					GameManager.Instance.EventManager.CallOnBoardCameraMove(eventData2);
					SetCameraFrame();
					Zooming = false;
					TryToShowTutor35();
				});
			ZoomedOut = false;
		}
	}

	private void TryToShowTutor35()
	{
		// Runs only on level Consts.FIVE and only while TUTORIAL_35 has not been shown; it points
		// the tutorial and an arrow at the level name flag.
		if (GameManager.Instance.Player.CurrentLevelNumber == Consts.FIVE && !GameManager.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_35))
		{
			EventData eventData = new EventData("OnTutorialNeededEvent");
			eventData.Data["id"] = TutorialConsts.TUTORIAL_35;
			Transform obj = GameManager.Instance.GameFlow.GetUICreator().transform.root.Find("/UICanvas/match_3_main_menu/Map/LevelNameFlag");
			eventData.Data["obj"] = obj.gameObject;
			GameManager.Instance.EventManager.CallOnTutorialNeededEvent(eventData);
			GameObject gameObject = MatchAnimFabrik.InstantiateObjectWithName("YellowArrowPrefabTutorial", GameManager.Instance.GameFlow.GetUICreator().CurrentCanvas.gameObject, false, false);
			if ((bool)gameObject)
			{
				ArrowScript component = gameObject.GetComponent<ArrowScript>();
				component.gameObject.name = "arrow_Tutor19";
				component.transform.localPosition = new Vector3(0f, 0f, -1f);
				// The arrow is attached to the flag at an offset of (30, 32).
				component.AttachToObject(obj.gameObject, new Vector2(30f, 32f), 1);
			}
		}
	}

	private void OnZoomCamera(EventData e)
	{
		// Only the presence of the zoomOut key matters, not its value. With it the zoom-out is
		// instant; without it the zoom-in is animated and triggers a board update.
		if (e.Data.ContainsKey("zoomOut"))
		{
			ZoomOut(true);
		}
		else
		{
			ZoomIn(true);
		}
	}
}
