/*
 * Slides in the current level's leaderboard and keeps it in step with the player's star points.
 * OpenForm caches the match board data and point count and initialises the list. Update then polls
 * StarPoints every frame and calls Refill only when the value differs from the cached one.
 */
using UnityEngine;

public class LeaderboardUIController : BaseUIController
{
	private LeaderBoardList _leaderBoard;

	private MatchBoardData _data;

	private int _points;

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		// Returns false without reinitialising when the form is already active.
		if (base.Active)
		{
			return false;
		}
		int currentLevelNumber = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
		_data = Singleton<GameManager>.Instance.Player.MatchBoardData;
		// Seeding _points here keeps Update from refilling the list on the first frame.
		_points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
		_leaderBoard.Init(currentLevelNumber, _data.Scores.StarPointsNeeded[2], true, true);
		// Active becomes true only half a second later, through Invoke.
		Invoke("SetActiveUI", 0.5f);
		return true;
	}

	private void SetActiveUI()
	{
		base.Active = true;
	}

	private void Start()
	{
		ReInit();
		base.ClickOutside = true;
		_leaderBoard = base.transform.Find("LeaderBoardList").GetComponent<LeaderBoardList>();
		_leaderBoard.SetNeedRepaint();
		gameObject.SetActive(false);
	}

	private void Update()
	{
		UpdateInput();
		if (_points != Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints)
		{
			_points = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
			_leaderBoard.Refill(true);
		}
	}

	public override void Show()
	{
		Reset();
		// The slide sound plays 0.1 seconds after the tween is set up.
		Invoke("PlaySound", 0.1f);
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
		LeanTween.value(gameObject, UIConsts.START_POSITION, UIConsts.STOP_POSITION, UIConsts.SHOW_TWEEN_TIME).setEase(UIConsts.SHOW_EASE).setDelay(UIConsts.SHOW_DELAY_TIME)
			.setOnUpdate(delegate(Vector3 val)
			{
				gameObject.GetComponent<RectTransform>().anchoredPosition3D = val;
			}, null);
	}

	private void PlaySound()
	{
		MusicManager.playSound("menu_slide_in");
	}
}
