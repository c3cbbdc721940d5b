/*
 * Drives the window shown before a challenge level: it sets up the level details, decides whether
 * Play may be pressed, and starts the level. OpenForm acts on which keys the EventData holds.
 * "justopen" only shows the window. "play" takes a life unless "ad" is present, then starts the
 * level without showing the window. "level" fills in the number, play/resume label, fewest moves
 * and badge state. Start must have run first, because it finds the child widgets OpenForm writes
 * to. The play button either asks to abandon another saved level or starts this one, sometimes
 * after an interstitial ad.
 */
using UnityEngine;
using UnityEngine.Events;

/*
Контроллер управляет окном перед вызовом челленджа.
Отвечает за логику взаимодействия с данным контроллером,
а также UI
*/
public class ChallengePlayWindowController : BaseUIController
{
	/// <summary>
	/// Set to -1 in Start and replaced by each "level" open; the "play" path and the play button
	/// reuse whatever value was stored last.
	/// </summary>
	private int _level;
	/// <summary>
	/// Read from the "type" key; PlayLevel only changes scene when it equals "challenge".
	/// </summary>
	private string _type;
	/// <summary>
	/// Start replaces this with a new PopupTrigger on BadgeBack, but only while a badge stage
	/// remains, so it can stay null and is null-checked.
	/// </summary>
	public PopupTrigger _popupTrigger;
	private TMPro.TextMeshProUGUI _playButtonText;
	private UIButton _playButton;

	public GameObject BadgeBack { get; set; }
	public TMPro.TextMeshProUGUI LevelText { get; set; }
	public TMPro.TextMeshProUGUI LevelDescriptionText { get; set; }
	public TMPro.TextMeshProUGUI FewestMovesText { get; set; }

	/*
	Метод принимает в себя данные(EventData)
	перед открытием данного окна.
	Если же return false, то данное окно не будет открыто.
	Если return true, то будет открыто
	*/
	public override bool OpenForm(EventData e)
	{
		TryRescale();

		// Returns before any field or text is touched, so the window shows whatever the previous
		// "level" open left in it.
		if (e.Data.ContainsKey("justopen"))
			return true;

		// Relies on _level and _type from an earlier "level" open; returns false so the window
		// itself is not opened.
		if (e.Data.ContainsKey("play"))
		{
			// A life is spent only when no "ad" key is given; the lives event is marked with sign
			// "-".
			if (!e.Data.ContainsKey("ad"))
			{
				Singleton<GameManager>.Instance.Player.Lives--;

				EventData evData = new EventData("OnLivesCountChangedEvent");
				evData.Data["sign"] = "-";
				Singleton<GameManager>.Instance.EventManager.CallOnLivesCountChangedEvent(evData);
			}

			PlayLevel();
			return false;
		}

		if (e.Data.ContainsKey("level"))
		{
			_level = (int)e.Data["level"];

			// The label compares against Settings.User.SavedLevel, while the lock check below uses
			// Player.SavedLevel.
			if (Singleton<GameManager>.Instance.Settings.User.SavedLevel == _level)
				_playButtonText.text = Localer.GetText("Resume");
			else
				_playButtonText.text = Localer.GetText("Play");

			// Example: with 0 lives and saved level 5, opening level 7 greys the button and turns
			// on its popup, but opening level 5 keeps it usable so a saved level can still be
			// resumed.
			if (Singleton<GameManager>.Instance.Player.Lives <= 0 &&
				Singleton<GameManager>.Instance.Player.SavedLevel != _level)
			{
				_playButton.Disable();
				_playButton.GetComponent<CanvasGroup>().alpha = 0.5f;

				_playButton.GetComponent<PopupTrigger>().SetActive(true);
				_playButton.GetComponent<PopupTrigger>().enabled = true;
			}
			else
			{
				_playButton.Enable();
				_playButton.GetComponent<CanvasGroup>().alpha = 1f;

				_playButton.GetComponent<PopupTrigger>().SetActive(false);
				_playButton.GetComponent<PopupTrigger>().enabled = false;
			}

			_type = (string)e.Data["type"];

			LevelText.text = string.Format("{0} {1}", Localer.GetText("level"), _level);

			MatchLevelInfo info = null;
			// When the level has no entry, info stays null and FewestMovesText keeps its previous
			// text.
			Singleton<GameManager>.Instance.Settings.LevelsInfo.TryGetValue(_level, out info);

			if (info != null)
				FewestMovesText.text = string.Format(Localer.GetText("FewestMoves"), info.FewestMoves);

			BadgeBack.SetActive(true);

			// Both branches enable the badge popup; only the badge image alpha differs, 0 hiding
			// an unearned badge and 1 showing an earned one.
			if (!Singleton<GameManager>.Instance.Settings.User.MapPointsData[_level.ToString()].Badge)
			{
				if(_popupTrigger != null)
					_popupTrigger.enabled = true;

				BadgeBack.transform.Find("Badge").GetComponent<UnityEngine.UI.Image>().CrossFadeAlpha(0f, 0f, false);
			}
			else
			{
				if (_popupTrigger != null)
					_popupTrigger.enabled = true;

				BadgeBack.transform.Find("Badge").GetComponent<UnityEngine.UI.Image>().CrossFadeAlpha(1f, 0f, false);
			}

			// For any other type the description text is left as it was.
			if (_type == "challenge")
				LevelDescriptionText.text = Localer.GetText("ChallengeLevelDescription");
		}

		return true;
	}

	void Start()
	{
		transform.localScale = Vector3.one;
		// -1 marks "no level chosen yet" until OpenForm receives "level".
		_level = -1;

		Transform window = transform.Find("ChallengePlayWindowFon");

		LevelText = window.Find("LevelText").GetComponent<TMPro.TextMeshProUGUI>();
		LevelDescriptionText = window.Find("LevelDescriptionText").GetComponent<TMPro.TextMeshProUGUI>();
		FewestMovesText = window.Find("FewestMovesText").GetComponent<TMPro.TextMeshProUGUI>();
		transform.Find("ButtonSendAll").gameObject.SetActive(false);
		transform.Find("HeartIcon").gameObject.SetActive(false);
		BadgeBack = window.Find("BadgeBack").gameObject;

#region InitBadgePopup
		// The popup is only built while BadgesStage indexes a valid XMLbadgesData entry, i.e. a
		// next badge goal exists.
		if (Singleton<GameManager>.Instance.GameData.XMLbadgesData
			.Count > Singleton<GameManager>.Instance.Settings.User.BadgesStage)
		{
			Object prefab = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
			Transform parent = transform;
			_popupTrigger = BadgeBack.AddComponent<PopupTrigger>();
			_popupTrigger.SetPopupPrefab(prefab);
			_popupTrigger.SetParentForPopup(parent);
			_popupTrigger.SetTextId("badge_rules_challenge");
			_popupTrigger.enabled = false;

			Transform popupWindow = _popupTrigger.GetPopupScript().transform;

			popupWindow.Find("CountText").GetComponent<TMPro.TextMeshProUGUI>()
				.text = Singleton<GameManager>.Instance.Settings.User.Badges.ToString();

			string text = Localer.GetText("BadgesNeeded");

			// Each entry packs badges needed in x and the reward in y; the int casts drop any
			// fraction.
			Vector2 badge = Singleton<GameManager>.Instance.GameData.
				XMLbadgesData[Singleton<GameManager>.Instance.Settings.User.BadgesStage];
			int needBadges = (int)badge.x;
			int reward = (int)badge.y;

			// The placeholder is replaced by hand instead of using string.Format.
			text = text.Replace("{0}", needBadges.ToString());
			popupWindow.Find("NeededText").GetComponent<TMPro.TextMeshProUGUI>().text = text;
			popupWindow.Find("RewardAmount").GetComponent<TMPro.TextMeshProUGUI>().text = reward.ToString();
        }
#endregion
		
		Transform playButton = transform.Find("PlayWindowPlayButton");
		_playButton = playButton.GetComponent<UIButton>();
		_playButtonText = playButton.Find("Text").GetComponent<TMPro.TextMeshProUGUI>();

		// The play button's own popup starts off; OpenForm switches it on only when the button is
		// locked.
		PopupTrigger playButtonPopupTrigger = _playButton.GetComponent<PopupTrigger>();
		playButtonPopupTrigger.SetActive(false);
		playButtonPopupTrigger.enabled = false;

		// Non-dynamic windows start hidden and wait for OpenForm.
		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}

	//Кнопка закрытия данного окна
	public void StatisticWindowCloseButtonOnClick()
	{
		Hide();
	}

	//Кнопка начала игры
	public void PlayWindowPlayButtonOnClick()
	{
		// Example: saved level 4 and chosen level 9 hides this window and opens the confirm window
		// with "confirm_abandon"; saved level 0 or 9 goes straight to TryPlayLevel.
		if (Singleton<GameManager>.Instance.Settings.User.SavedLevel > 0 &&
			Singleton<GameManager>.Instance.Settings.User.SavedLevel != _level)
		{
			Hide();
			EventData evData = new EventData("OnOpenFormNeededEvent");
			evData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
			evData.Data["type"] = "confirm_abandon";
			evData.Data["parameter"] = "challenge";
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(evData);
		}
		else
		{
			TryPlayLevel();
		}
	}

#region StartLevel
	/*
	Метод пробует начать игру на определенном уровне.
	Если рекламу можно показать - она включается,
	и уровень начинается после нее.
	В других случаях уровень начинается сразу
	*/
	void TryPlayLevel()
	{
		// With an ad, PlayLevel runs later from HandleShowResult, the callback of the
		// interstitial.
		if (CouldShowAd())
		{
			Singleton<MelvedexAdsManager>.Instance.ShowInterstitial(HandleShowResult);
			return;
		}

		PlayLevel();
	}

	void HandleShowResult()
	{
		PlayLevel();
	}

	/*
	Метод проверяет, можно ли показывать рекламу вобще
	При этом учитывает, включена ли реклама у игрока,
	номер текущего уровня, а также готов ли SDK рекламы
	*/
	bool CouldShowAd()
	{
		if (!Singleton<GameManager>.Instance.Settings.User.ShowAds)
			return false;

		// Example: current level number 6 gives 6 % 3 == 0, so an ad is shown if the SDK reports
		// ready; 7 never shows one.
		return Singleton<GameManager>.Instance.Player.CurrentLevelNumber % 3 == 0
			&& Singleton<MelvedexAdsManager>.Instance.IsReady();
	}

	//Метод начинает уровень
	void PlayLevel()
	{
		// Stored before the scene change so the next scene can read which level to load.
		Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber = _level;

		if (!Consts.SWITCH_MUSIC_IN_START)
		{
			MusicManager.PlayMatch3Tracks();
		}

		if (_type == "challenge")
			Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3_CHALLANGE);
	}
#endregion

	//Метод переинициализации данного окна
	public override void ReInit()
	{
		// Adds nothing beyond the base reinitialisation.
		base.ReInit();
	}
}
