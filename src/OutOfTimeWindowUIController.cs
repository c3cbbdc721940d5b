/*
 * Shows the out-of-time or out-of-moves window when a level's limit runs out and lets the player
 * continue or leave. OpenForm picks and instantiates a window prefab, then fills its texts and
 * buttons. The private properties find child widgets in that prefab on first use and cache them.
 * The continue buttons (gems, rewarded ad, refill item) add minutes in timed mode or moves
 * otherwise, update the player counters and restart the clock. Retry and quit reset the level,
 * save, and change scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class OutOfTimeWindowUIController : BaseUIController
{
	UserData player { get { return GameManager.Instance.Player; } }

	/// <summary>
	/// Set in OpenForm from the ResurrectCost vector: x is minutes, y is moves, z is the gem price.
	/// The int casts drop any fraction, so 2.5 becomes 2.
	/// </summary>
	int _minutes;
	int _moves;
	int _cost;
	GameObject _prefab;

	private TextMeshProUGUI _windowTtitle;

	TextMeshProUGUI windowTtitle
	{
		// Each widget property needs _prefab, so OpenForm must run before Show or any click
		// handler. A child that is not found stays null and is searched for again on the next
		// access.
		get
		{
			if (_windowTtitle == null)
			{
				_windowTtitle = _prefab.transform.Find("WindowTitle")?.GetComponent<TextMeshProUGUI>();
			}

			return _windowTtitle;
		}
	}

	private TextMeshProUGUI _resurrectCost;

	TextMeshProUGUI resurrectCost
	{
		get
		{
			if (_resurrectCost == null)
			{
				_resurrectCost = _prefab.transform.Find("ButtonRessurect/Cost")?.GetComponent<TextMeshProUGUI>();
			}

			return _resurrectCost;
		}
	}



	private TextMeshProUGUI _resurrectDescription;

	TextMeshProUGUI resurrectionDescription
	{
		get
		{
			if (_resurrectDescription == null)
			{
				_resurrectDescription = _prefab.transform.Find("ButtonRessurect/DescriptionText")?.GetComponent<TextMeshProUGUI>();
			}

			return _resurrectDescription;
		}
	}

	private TextMeshProUGUI watchAddMinutes;

	TextMeshProUGUI watchAddMinutesText
	{
		get
		{
			if (watchAddMinutes == null)
			{
				watchAddMinutes = _prefab.transform.Find("ButtonWatchAd/Text2")?.GetComponent<TextMeshProUGUI>();
			}

			return watchAddMinutes;
		}
	}

	private TextMeshProUGUI _resurrectText;

	TextMeshProUGUI resurrectText
	{
		get
		{
			if (_resurrectText == null)
			{
				_resurrectText = _prefab.transform.Find("ButtonRessurect/Text")?.GetComponent<TextMeshProUGUI>();
			}

			return _resurrectText;
		}
	}

	private TextMeshProUGUI _descriptionText;

	TextMeshProUGUI descriptionText
	{
		get
		{
			if (_descriptionText == null)
			{
				_descriptionText = _prefab.transform.Find("DescriptionText")?.GetComponent<TextMeshProUGUI>();
			}

			return _descriptionText;
		}
	}

	private Button _buttonRessurect;

	Button buttonRessurect
	{
		get
		{
			if (_buttonRessurect == null)
			{
				_buttonRessurect = _prefab.transform.Find("ButtonRessurect")?.GetComponent<Button>();
			}
			return _buttonRessurect;
		}
	}

	private Button _buttonWatchAd;

	Button buttonWatchAd
	{
		get
		{
			if (_buttonWatchAd == null)
			{
				_buttonWatchAd = _prefab.transform.Find("ButtonWatchAd")?.GetComponent<Button>();
			}

			return _buttonWatchAd;
		}
	}

	private Button _buttonUseRefill;

	Button buttonUseRefill
	{
		get
		{
			if (_buttonUseRefill == null)
			{
				_buttonUseRefill = _prefab.transform.Find("ButtonRefill")?.GetComponent<Button>();
			}

			return _buttonUseRefill;
		}
	}

	public override bool OpenForm(EventData e)
	{
		var passedByTime = new TimeSpan(player.lastRessurectDateTicks);
		var now = new TimeSpan(DateTime.Now.Ticks);

		_minutes = (int)GameManager.Instance.GameData.ResurrectCost.x;
		_moves = (int)GameManager.Instance.GameData.ResurrectCost.y;
		_cost = (int)GameManager.Instance.GameData.ResurrectCost.z;
		// After a first resurrection the second-chance prefab is used and its description is
		// filled in; otherwise the ad prefab is used and only its ad reward label is set.
		if (player.Resurrections > 0) {
			_prefab = Instantiate(GameManager.Instance.PrefabsCache.GetPrefab("OutOfTime_Second"), transform);
			SetTheState();
		}
		else {
			_prefab = Instantiate(GameManager.Instance.PrefabsCache.GetPrefab("OutOfTime_AD"), transform);
			SetWatchAddTextGP();
		}

		resurrectCost.text = _cost.ToString();
		LocalizeText(resurrectionDescription, player.TimedMode ? _minutes : _moves);
		UpdateRefillButton();

		if (!Enhance.IsRewardedAdReady("NEUTRAL"))
		{
			buttonWatchAd.interactable = false;
		}
		else
		{
			buttonWatchAd.interactable = true;
		}
		
		// Opening the window back from the shop passes "fromShop", so the sound plays only the
		// first time.
		if (!e.Data.ContainsKey("fromShop"))
		{
			MusicManager.playSound("ran_out_of_moves");
		}

		player.OutOfTime = true;
		
		return true;
	}

	public override void Show()
	{
		base.Show();
		// Freezes the level clock while the window is open; each successful continue path sets it
		// back to false.
		GameManager.Instance.Player.TimeStop = true;
		windowTtitle.text = player.TimedMode ? Localer.GetText("OutOfTime_title_timed") : Localer.GetText("OutOfTime_title_moves");
	}

	public override void Hide()
	{
		base.Hide();
	}

	void ButtonRetryOnClick()
	{
		ResetLevelAndTransitToScene(UIConsts.SCENE_ID.MATCH3);
	}

	void ButtonQuitOnClick()
	{
		ResetLevelAndTransitToScene(UIConsts.SCENE_ID.VILLAGE);
	}

	/// <summary>
	/// Shared by retry and quit: commits resources, clears per-level progress and counters, and
	/// records a level fail only when the player never resurrected. The scene changes only after
	/// the settings save reports success; on failure the player stays on this window.
	/// </summary>
	void ResetLevelAndTransitToScene(UIConsts.SCENE_ID sceneToTransit)
	{
		player.TimeEnded = false;
		
		var eData = new EventData("OnCommitResourcesEvent");
		GameManager.Instance.EventManager.CallOnCommitResourcesEvent(eData);

		player.ClearSavedLevel();
		player.RestartCounter += 1;
		player.Attempts += 1;
		player.ResurrectionsWithAds = 0;
		player.StartLevelTime = 0;
		player.SavedTimeForLevel = 0;
		player.ObstacleItems.Clear();

		if (player.Resurrections == 0) {
			MelvedexAnalyticsWrapper.LevelFail(player.CurrentLevelNumber);
		}

		GameManager.Instance.Settings.Save(success => {
			if (success) {
				GameFlow.SceneToTransit = sceneToTransit;
				GameManager.Instance.GameFlow.TransitToScene(sceneToTransit);
			}
			else {
				Debug.LogError("Success=false");
			}
		});
	}

	void ButtonRessurectOnClick()
	{
		Hide();

		// With too few gems the window closes and the shop opens, tagged "outoftime" so it knows
		// where it came from.
		if (player.GetGemsCount() >= _cost)
		{
			player.TimeEnded = false;
			player.RemoveGems(_cost);
			player.MatchBoardData.ButtonResurrect = true;

			if (player.TimedMode)
			{
				AddMinutes(_minutes);
			}
			else
			{
				AddMoves(_moves);
			}

			player.Resurrections++;
			player.ResurrectionsWithGems++;

			// The first two gem continues send one analytics event and the third onward sends the
			// "again" event.
			if (player.ResurrectionsWithGems > 2)
			{
				MelvedexAnalyticsWrapper.SimpleProgression("gems_extend_level_time_again");
			}
			else
			{
				MelvedexAnalyticsWrapper.SimpleProgression("gems_extend_level_time");
			}

			GameManager.Instance.Player.TimeStop = false;
		}
		else
		{
			Hide();
			EventData e = new EventData("OnOpenFormNeededEvent");
			e.Data["form"] = UIConsts.FORM_ID.SHOP;
			e.Data["fromScreen"] = "outoftime";
			GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
		}
	}

	void ContinueGame()
	{
		var e = new EventData("OnEventFromResurrectWindowEvent");
		e.Data["command"] = "resurrect";
		GameManager.Instance.EventManager.CallOnEventFromResurrectWindowEvent(e);
	}

	void ButtonWatchAdOnClick()
	{
		// The timestamp and TimeEnded are set before the ad plays, so they change even if the ad
		// fails. The reward itself is given only when the callback reports success.
		player.lastRessurectDateTicks = DateTime.Now.Ticks;
		player.TimeEnded = false;
		Singleton<MelvedexAdsManager>.Instance.ShowRewardedAd(success => {

			if (success) 	{
				player.MatchBoardData.ButtonWatchAd = true;

				player.Resurrections++;
				player.Attempts++;

				// AdsReward reads ResurrectionsWithAds before it is incremented below, so the
				// first ad gives the first tier, e.g. 3 minutes, and the next gives 2.
				if (player.TimedMode)
				{
					AddMinutesForAdd();
				}
				else
				{
					AddMovesForAdd();
				}
				player.ResurrectionsWithAds += 1;
				Hide();
				GameManager.Instance.Player.TimeStop = false;
			}

		}, 1);
	}

	/// <summary>
	/// Gives the same amount as a gem continue but uses up one refill_timer item instead of gems.
	/// </summary>
	void ButtonRefillOnClick()
	{
		if (player.TimedMode)
		{
			AddMinutes(_minutes);
		}
		else
		{
			AddMoves(_moves);
		}
		
		player.RemoveItem(GameData.ItemType.refill_timer);
		
		player.TimeEnded = false;
		player.MatchBoardData.ButtonResurrect = true;
		player.Resurrections++;

		UpdateRefillButton();
		
		Hide();
		GameManager.Instance.Player.TimeStop = false;
	}

	/// <summary>
	/// The event takes seconds, e.g. 1.5 minutes becomes 90. Unlike AddMoves, this path does not
	/// raise the resurrect command.
	/// </summary>
	void AddMinutes(float min)
	{
		player.AmountOfAditionalLevelTimes += min;
		EventData e = new EventData("OnModeSelect");
		e.Data["sec"] = min * 60;
		GameManager.Instance.EventManager.CallOnModeSelect(e);
	}

	/// <summary>
	/// Adds the moves to both the running total and the live board count, announces the change,
	/// then asks the game to resume through ContinueGame.
	/// </summary>
	void AddMoves(int moves)
	{
		player.AmountOfAditionalLevelMoves += moves;
		player.MatchBoardData.MoveCount += moves;
		GameManager.Instance.EventManager.CallOnChangeMovesEvent(new EventData("OnChangeMovesEvent"));
		ContinueGame();
	}

	void ButtonMapOnClick()
	{
	}

	void AddMinutesForAdd()
	{
		var tempMins = AdsReward();
		AddMinutes(tempMins);
	}

	void AddMovesForAdd()
	{
		int moves = (int) AdsReward();
		
		AddMoves(moves);
	}

	void SetTheState()
	{

		// The ad hint is added only when an ad is ready and fewer than two ad continues were used.
		// The base text depends on state: remaining obstacles come first, then the opened eye-ball
		// map, then the default.
		if (player.MatchBoardData != null)
		{
			string text = "";
			var watchAdsMoveTime = 3f;
			// Also writes the ad button label; the returned reward is the number shown in the
			// hint.
			watchAdsMoveTime = SetWatchAddTextGP();
			if (Enhance.IsRewardedAdReady("NEUTRAL") && player.ResurrectionsWithAds < 2)
			{
				text = string.Format(Localer.GetText("OutOfTime_Description_text_watch"), watchAdsMoveTime.ToString());
			}

			if (player.MatchBoardData.ObstacleItemsRemained.Count > 0)
			{
				descriptionText.text = Localer.GetText("OutOfTime_Description_text_3") + " " + text;
			}
			else
			if (player.EyeBallMapOpened)
			{
				descriptionText.text = Localer.GetText("OutOfTime_Description_text_2") + text;
			}
			else
			{
				descriptionText.text = Localer.GetText("OutOfTime_Description_text_1") + text;
			}

			UpdateRefillButton();
		}
		else
		{
			Debug.Log("Matchmanager Is null in outoftimewidow");
		}
	}

	void UpdateRefillButton()
	{
		// Only some prefabs have a refill button, so a missing one is skipped. The button works
		// only while the player owns at least one refill item, and its counter label shows how
		// many.
		if (buttonUseRefill != null)
		{
			int refillCount = player.GetItemsCount(GameData.ItemType.refill_timer); 
					
			var label = buttonUseRefill.transform.Find("DescriptionText")?.GetComponent<TextMeshProUGUI>();
			
			var counter = buttonUseRefill.transform.Find("RefillCounter")?.GetComponent<TextMeshProUGUI>();

			LocalizeText(label, player.TimedMode ? _minutes : _moves);
			buttonUseRefill.interactable = refillCount > 0;
			
			if (counter != null)
			{
				counter.text = refillCount.ToString();
			}
		}
	}

	float SetWatchAddTextGP() {
		float num = AdsReward();
		LocalizeText(watchAddMinutesText, num);
		return num;
	}

	/// <summary>
	/// Ad reward by ads already watched this level: 0 gives 3 minutes or 60 moves, 1 gives 2 or 40,
	/// and 2 or more gives 1.5 or 30.
	/// </summary>
	float AdsReward()
	{
		int num2 = player.ResurrectionsWithAds;
		float num3;
		if (num2 == 0)
		{
			num3 = player.TimedMode ? 3 : 60;
		}
		else if (num2 == 1)
		{
			num3 = player.TimedMode ? 2 : 40;
		}
		else
		{
			num3 = player.TimedMode ? 1.5f : 30f;
		}

		return num3;
	}

	/// <summary>
	/// Puts the amount into the localized minutes or moves template for the current mode; a null
	/// target is ignored.
	/// </summary>
	void LocalizeText(TextMeshProUGUI textObj, float amount)
	{
		if (textObj != null)
		{
			if (player.TimedMode)
			{
				textObj.text = string.Format(Localer.GetText("OutOfTime_5min"), amount);
			}
			else
			{
				textObj.text = string.Format(Localer.GetText("OutOfTime_addMoves"), amount);
			}
		}
	}
}
