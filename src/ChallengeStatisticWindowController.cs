/*
 * Shows the result of a finished challenge level and hands out badge progress. OpenForm reads the
 * current level and the board's move counts from Player, and counts the level as solved when moves
 * used do not exceed fewest moves. It then fades in check or cross icons on LeanTween delays and
 * reports the win through Player.OnWinLevel. A solve schedules TryGetRewardForBadges 1.5 s later,
 * which may pay gems and advance BadgesStage before saving. _canClose gates ButtonYesOnClick: it
 * becomes true at once after a failed attempt, but after a solve only when that save succeeds.
 * Start finds the widgets and builds the badge popup that UpdateBadgePopoup keeps current.
 */
using UnityEngine;
using UnityEngine.Events;

/*
Контроллер управляет окном статистики после прохождения челленджа.
Отвечает за логику взаимодействия с данным контроллером,
а также UI
*/
public class ChallengeStatisticWindowController : BaseUIController {
	/// <summary>
	/// These public references are all overwritten in Start by lookups under the window object.
	/// </summary>
	public GameObject ReplayButton;
	public GameObject BadgeBack;
	public TMPro.TextMeshProUGUI LevelText;
	public TMPro.TextMeshProUGUI FewestMovesText;
	public TMPro.TextMeshProUGUI MovesUsedText;
	public TMPro.TextMeshProUGUI FewestMovesCounterText;
	public TMPro.TextMeshProUGUI MovesUsedCounterText;
	public CanvasGroup GreenCheck;
	public CanvasGroup RedCross;
	public CanvasGroup TokenGreenCheck;
	public CanvasGroup TokenRedCross;
	public CanvasGroup RewardIcon;
	public PopupTrigger _popupTrigger;
	/// <summary>
	/// Blocks ButtonYesOnClick until the result has been settled and, for a solve, saved.
	/// </summary>
	private bool _canClose;

	/*
	Метод принимает в себя данные(EventData)
	перед открытием данного окна.
	Если же return false, то данное окно не будет открыто.
	Если return true, то будет открыто
	*/
	public override bool OpenForm(EventData e)
	{
		TryRescale();

		int level = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
		ReplayButton.SetActive(false);

		// Stays false when the level has no map point entry yet.
		bool badge = false;
		MapPointData pointData;
		if (Singleton<GameManager>.Instance.Player.MapPointsData
			.TryGetValue(level.ToString(), out pointData))
		{
			badge = pointData.Badge;
		}

		LevelText.text = string.Format("{0} {1}", Localer.GetText("level"), level);
		// The placeholder is filled with an empty string because the counters are shown in
		// separate texts.
		FewestMovesText.text = string.Format(Localer.GetText("FewestMoves"), "");
		MovesUsedText.text = string.Format(Localer.GetText("MovesUsed"), "");

		FewestMovesCounterText
			.text = Singleton<GameManager>.Instance.Player.MatchBoardData.FewestMoves.ToString();

		MovesUsedCounterText
			.text = Singleton<GameManager>.Instance.Player.MatchBoardData.MovesUsed.ToString();

		// Example: fewest 12 and used 12 counts as solved; used 13 does not.
		bool isSolution = Singleton<GameManager>.Instance.Player.MatchBoardData.MovesUsed <=
								    Singleton<GameManager>.Instance.Player.MatchBoardData.FewestMoves;

		// анимации галочек
		GreenCheck.alpha = 0f;
		RedCross.alpha = 0f;
		TokenGreenCheck.alpha = 0f;
		TokenRedCross.alpha = 0f;

		UnityEngine.UI.Image badge_img = BadgeBack.transform.Find("Badge").GetComponent<UnityEngine.UI.Image>();

		// The move icon fades in at 1 s, while the token and badge icons below wait until 1.5 s.
		MatchHelperTools.FadeInCanvasGroup(isSolution ? GreenCheck : RedCross, 0.3f).setDelay(1f);

		// The badge flag was read before OnWinLevel runs, so a badge held from an earlier win only
		// dims the token and reward icons and grants nothing.
		if (badge)
		{
			TokenGreenCheck.alpha = 0.5f;
			BadgeBack.transform.Find("Badge").GetComponent<CanvasGroup>().alpha = 1f;
			RewardIcon.alpha = 0.5f;
		}
		else if (isSolution)
		{
			MatchHelperTools.FadeInCanvasGroup(TokenGreenCheck, 0.3f).setDelay(1.5f);

			LeanTween.delayedCall(1f, () =>
			{
				MusicManager.playSound("collect_item");
			});

			CanvasGroup badge_group = BadgeBack.transform.Find("Badge").GetComponent<CanvasGroup>();
			badge_group.alpha = 0f;
			MatchHelperTools.FadeInCanvasGroup(badge_group, 0.3f).setDelay(1.5f);

			// The slot token is granted immediately, even though its icon fades in later.
			GiveReward();
		}
		else
		{
			MatchHelperTools.FadeInCanvasGroup(TokenRedCross, 0.3f).setDelay(1.5f);
			// A zero-duration fade hides the badge image at once.
			badge_img.CrossFadeAlpha(0f, 0f, false);
		}

		BadgeBack.SetActive(true);

		// The win is reported only when RestoreLevelNumberAfterLevelList is 0; isSolution is
		// passed along with stars and star points.
		if (Singleton<GameManager>.Instance.Player.RestoreLevelNumberAfterLevelList == 0)
		{
			Singleton<GameManager>.Instance.Player.OnWinLevel(Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString(),
									  Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.Stars,
									  isSolution,
									  Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints);
		}

		UpdateBadgePopoup();
		_canClose = false;

		if (isSolution)
		{
			// Invoke looks the method up by its string name, so renaming TryGetRewardForBadges
			// stops this call without a compile error.
			Invoke("TryGetRewardForBadges", 1.5f);
		}
		else
		{
			_canClose = true;
			ReplayButton.SetActive(true);

			// After a miss the window is closable already; the save result is only logged.
			Singleton<GameManager>.Instance.Settings.Save(
				(bool success) => { if (!success) Debug.LogError("Success=false"); }, true, false);
		}

		return true;
	}

	void GiveReward()
	{
		Singleton<GameManager>.Instance.Player.SlotTokens++;
	}

	void Start()
	{
		transform.localScale = Vector3.one;

		Transform window = transform.Find("ChallengeStatisticWindowFon");
		LevelText = window.Find("LevelText").GetComponent<TMPro.TextMeshProUGUI>();
		FewestMovesText = window.Find("FewestMovesText").GetComponent<TMPro.TextMeshProUGUI>();
		FewestMovesCounterText = window.Find("FewestMovesCounterText").GetComponent<TMPro.TextMeshProUGUI>();
		MovesUsedText = window.Find("MovesUsedText").GetComponent<TMPro.TextMeshProUGUI>();
		MovesUsedCounterText = window.Find("MovesUsedCounterText").GetComponent<TMPro.TextMeshProUGUI>();
		GreenCheck = window.Find("MovesCheck").GetComponent<CanvasGroup>();
		RedCross = window.Find("MovesCross").GetComponent<CanvasGroup>();
		TokenGreenCheck = window.Find("TokenCheck").GetComponent<CanvasGroup>();
		TokenRedCross = window.Find("TokenCross").GetComponent<CanvasGroup>();
		RewardIcon = window.Find("RewardIcon").GetComponent<CanvasGroup>();

		ReplayButton = transform.Find("ChallengeStatisticRestartButton").gameObject;

		BadgeBack = window.Find("BadgeBack").gameObject;

#region InitBadgePopup
		// Same guard as in the play window, but here the popup is enabled straight away.
		if (Singleton<GameManager>.Instance.GameData.XMLbadgesData
			.Count > Singleton<GameManager>.Instance.Settings.User.BadgesStage)
		{
			Object prefab = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
			Transform parent = transform;
			_popupTrigger = BadgeBack.AddComponent<PopupTrigger>();
			_popupTrigger.SetPopupPrefab(prefab);
			_popupTrigger.SetParentForPopup(parent);
			_popupTrigger.SetTextId("badge_rules_challenge");
			_popupTrigger.enabled = true;

			UpdateBadgePopoup();
		}
#endregion


		gameObject.SetActive(false);
	}

	//Метод переинициализации данного окна
	public override void ReInit()
	{
		base.ReInit();
	}

	//Кнопка для продолжения игры
	public void ButtonYesOnClick()
	{
		if (!_canClose)
			return;

		StatisticStrategy.LeadOnToNextLevel();

		if (!Consts.SWITCH_MUSIC_IN_START)
			MusicManager.PlayMapTrack();

		// The static SceneToTransit is set to the same village scene that is then transited to.
		GameFlow.SceneToTransit = UIConsts.SCENE_ID.VILLAGE;

		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.VILLAGE);
	}

	//Кнопка перезапуска уровня
	public void ChallengeStatisticRestartButtonOnClick()
	{
		Hide();
		// The restart event fires after UIConsts.HIDE_TWEEN_TIME, once Hide has had that long to
		// run.
		Invoke("RestartLevel", UIConsts.HIDE_TWEEN_TIME);
	}

	void RestartLevel()
	{
		EventData evData = new EventData("OnQuickRestartLevelPressed");
		Singleton<GameManager>.Instance.EventManager.CallOnQuickRestartLevelPressed(evData);
	}

	void TryGetRewardForBadges()
	{
		// Example: with 3 entries and stage 3, every goal is done and only a save follows; at
		// stage 1 with entry (5, 100) and 6 badges, 100 gems are added, the stage becomes 2, and
		// the animation starts 0.5 s later.
		int curStage = Singleton<GameManager>.Instance.Settings.User.BadgesStage;

		if (curStage >= Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count)
		{
			UpdateBadgePopoup();
			Singleton<GameManager>.Instance.Settings.Save(
				(bool success) =>
				{
					if (success)
						_canClose = true;
					else
						Debug.LogError("Success=false");
				}, true, false);
			return;
		}

		Vector2 c = Singleton<GameManager>.Instance.GameData.XMLbadgesData[curStage];
		int needBadges = (int)c.x;
		int goldReward = (int)c.y;

		if (Singleton<GameManager>.Instance.Settings.User.Badges >= needBadges)
		{
			LeanTween.delayedCall(0.5f, () =>
			{
				BadgeCompleteAnimation(goldReward);
			});

			// Gems and stage are updated immediately; only the animation waits.
			Singleton<GameManager>.Instance.Settings.User.AddGemsWithoutMessage(goldReward);
			Singleton<GameManager>.Instance.Settings.User.BadgesStage = curStage + 1;
		}

		UpdateBadgePopoup();
		Singleton<GameManager>.Instance.Settings.Save(
			(bool success) =>
			{
				if (success)
					_canClose = true;
				else
					Debug.LogError("Success=false");
			}, true, false);
	}

	void BadgeCompleteAnimation(int amount)
	{
		// The prefab is parented without keeping world position, then moved onto the badge's world
		// position.
		GameObject newPart = Instantiate(
			   (GameObject)Resources.Load("Prefabs/UI/statistic_window/BadgeCompleteAnimation", typeof(GameObject)),
		       transform.position, transform.rotation
		);
		newPart.transform.SetParent(transform, false);
		newPart.transform.position = BadgeBack.transform.position;
		newPart.GetComponent<BadgeCompleteAnimation>().PlayAnimation(amount);

		Singleton<GameManager>.Instance.Settings.User.AddGems(0);
	}

	void UpdateBadgePopoup()
	{
		// Returns without changes when no popup exists or every badge stage is finished, so the
		// popup keeps its last text.
		if (_popupTrigger == null)
			return;

		if (Singleton<GameManager>.Instance.Settings.User.BadgesStage >=
			Singleton<GameManager>.Instance.GameData.XMLbadgesData.Count)
			return;

		Transform popupWindow = _popupTrigger.GetPopupScript().transform;
		popupWindow.Find("CountText").GetComponent<TMPro.TextMeshProUGUI>()
			.text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();

		string text = Localer.GetText("BadgesNeeded");

		Vector2 badge = Singleton<GameManager>.Instance.GameData
			.XMLbadgesData[Singleton<GameManager>.Instance.Settings.User.BadgesStage];
		int needBadges = (int)badge.x;
		int reward = (int)badge.y;

		text = text.Replace("{0}", needBadges.ToString());
		popupWindow.Find("NeededText").GetComponent<TMPro.TextMeshProUGUI>().text = text;
		popupWindow.Find("RewardAmount").GetComponent<TMPro.TextMeshProUGUI>().text = reward.ToString();
	}
}
