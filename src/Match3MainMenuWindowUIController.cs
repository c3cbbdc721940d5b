/*
 * Runs the HUD overlay of a match-3 level. ReInit writes the level caption, adds a
 * CursorController, requests a camera zoom-out and then either asks for the mode window or starts
 * the timer and the start-level animation. When a mode is later chosen, OnModeSelect starts the
 * same pair. Collection events spawn tweened icons: generic items float up with a sunburst and a
 * caption, while runes and maps fly to the rune bar or the map. A floating item flagged for
 * tutorial 22 is kept alive and handed to the tutorial through an event, and OnNeedTutor22Event
 * destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class Match3MainMenuWindowUIController : BaseUIController
{
	#region UI METHODS

	private GameObject _sunburstPrefab;

	private GameObject _itemNamePrefab;

	private GameObject _levelSelectButton;

	private GameObject _runeContainer;

	/// <summary>
	/// Looked up lazily from the child "RuneBar" on first access and cached afterwards.
	/// </summary>
	private GameObject runeContainer
	{
		get
		{
			if (_runeContainer == null)
			{
				_runeContainer = transform.Find("RuneBar").gameObject;
			}

			return _runeContainer;
		}

		set { _runeContainer = value; }
	}

	/// <summary>
	/// Matches the sunburst's own timeline: it grows for 1 s, then fades and shrinks from 1.5 s to
	/// 2 s.
	/// </summary>
	public static float COLLECT_ANIMATION_TIME = 2f;

	public static float MIN_ITEM_POSITION_TO_FLY = 70f;

	// ALL your methods should have following signature: public void MethodNameOnClick(){}


	protected override void Awake()
	{
		base.Awake();
		EventManager.OnItemCollectedShowAnimaion += OnItemCollectedShowAnimaion;
		EventManager.OnObstacleItemCollectedEvent += OnObstacleItemCollectedEvent;
		EventManager.OnChronicleRuneCollectEvent += OnChronicleRuneCollectEvent;
		EventManager.OnMapCollectEvent += OnMapCollectEvent;
		EventManager.OnBonusGoalShowAnim += ShownBonusGoalAnim;
		EventManager.OnModeSelect += OnModeSelect;
		_levelSelectButton = null;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		EventManager.OnNeedTutor22Event -= OnNeedTutor22Event;
		EventManager.OnItemCollectedShowAnimaion -= OnItemCollectedShowAnimaion;
		EventManager.OnObstacleItemCollectedEvent -= OnObstacleItemCollectedEvent;
		EventManager.OnChronicleRuneCollectEvent -= OnChronicleRuneCollectEvent;
		EventManager.OnMapCollectEvent -= OnMapCollectEvent;
		EventManager.OnBonusGoalShowAnim -= ShownBonusGoalAnim;
		EventManager.OnModeSelect -= OnModeSelect;
	}

	void Start()
	{
		ReInit();

		_sunburstPrefab = Resources.Load("Prefabs/Effects/Sunburst/SunburstMatch3", typeof(GameObject)) as GameObject;
		_itemNamePrefab = Resources.Load("Prefabs/Match3/Board/Effects/CollectingItemCaption", typeof(GameObject)) as GameObject;

		if(Consts.SWITCH_MUSIC_IN_START) MusicManager.PlayMatch3Tracks();

		// Subscribed here rather than in Awake, yet OnDestroy still removes it together with the
		// others.
		EventManager.OnNeedTutor22Event += OnNeedTutor22Event;


		// Set after ReInit has already run. Levels 1 and 2 give true, and runes then read as
		// "MysteriousArt" in the collect caption.
		myst = Singleton<GameManager>.Instance.Player.CurrentLevelNumber < 3;
	}

	public override void Show()
	{
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
	}

	public override void Hide()
	{
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
	}

	/// <summary>
	/// The mode window opens, with player time stopped, only when AlwaysMode is off, no time is
	/// saved for the level and time has not ended. In every other case the timer and start
	/// animation start at once.
	/// </summary>
	public void InitDataForModeWindow()
	{
		if (!Singleton<GameManager>.Instance.Player.AlwaysMode && Singleton<GameManager>.Instance.Player.SavedTimeForLevel == 0 && !Singleton<GameManager>.Instance.Player.TimeEnded)
		{
			Singleton<GameManager>.Instance.Player.TimeStop = true;
			EventData e = new EventData("OnOpenFormNeededEvent");
			e.Data["form"] = UIConsts.FORM_ID.MODE_WINDOW;
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
		}
		else
		{
			CreateTimer();
			ShowStartLevelAnim();
		}
	}

	/// <summary>
	/// Spawns the timer at (130, -50) and slides it to (0, -50) after a 0.2 s delay.
	/// </summary>
	private void CreateTimer()
	{
		var timerGO = MatchAnimFabrik.InstantiateObjectWithName("Timer", gameObject);
		timerGO.transform.SetAsLastSibling();
		timerGO.transform.localScale = Vector3.one;
		Vector2 startPos=new Vector2(130f, -50f);
		timerGO.GetComponent<RectTransform>().anchoredPosition=startPos;
		timerGO.GetComponent<TimerController>()?.SlideToPosition(new Vector2(0f, -50F)).setDelay(0.2f);
	}
				
	private void ShowStartLevelAnim()
	{
		var startLevelAnimObj = MatchAnimFabrik.InstantiateObjectWithName("StartLevelAnim", gameObject);
		startLevelAnimObj.transform.SetAsLastSibling();
		startLevelAnimObj.transform.localScale = Vector3.one;

		// On level 7, until "Tutorial_sparkles" is marked shown, the glow-cells hint appears 6 s
		// later and fades in over 0.5 s.
		if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 7 && Singleton<GameManager>.Instance.Player.IsTutorialShowed("Tutorial_sparkles") == false)
		{
			LeanTween.delayedCall(6, () => {
				var go = MatchAnimFabrik.InstantiateObjectWithName("GlowCellsTutor", gameObject, false);
				go.transform.localPosition = Vector3.zero;
				var canv = go.GetComponent<CanvasGroup>();
				canv.alpha = 0;
				LeanTween.value(go, 0F, 1F, 0.5F).setOnUpdate((float val)=>{
					canv.alpha = val;
				});
			});
		}
	}

	/// <summary>
	/// Waits UIConsts.HIDE_TWEEN_TIME before showing the timer and start animation. Events without
	/// a "mode" key are ignored.
	/// </summary>
	void OnModeSelect(EventData e)
	{
		if (e.Data.ContainsKey("mode"))
		{
			LeanTween.delayedCall(UIConsts.HIDE_TWEEN_TIME, () =>
			{
				CreateTimer();
				ShowStartLevelAnim();
			});
		}
	}
	

	/// <summary>
	/// Finds the hint by its "(Clone)" name, fades it out over 0.5 s, destroys it when the fade
	/// ends and marks the tutorial shown.
	/// </summary>
	void MessageGlowTutorOnClick()
	{
		var t = transform.Find("GlowCellsTutor(Clone)");
		var canv = t.GetComponent<CanvasGroup>();
		LeanTween.value(t.gameObject, 1F, 0F, 0.5F).setOnUpdate((float val) =>
		{
			canv.alpha = val;
		}).setDestroyOnComplete(true);

		Singleton<GameManager>.Instance.Player.SetTutorialShowed("Tutorial_sparkles");
	}

	public void ButtonMenuOnClick()
	{
		EventData e = new EventData("OnOpenFormNeededEvent");
		e.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
		e.Data["scene"] = "match3";
		Singleton<GameManager>.Instance.Player.TimeStop = true;

		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
	}

	public void ButtonSelectLevelOnClick()
	{
		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
	}

	/// <summary>
	/// Expects float "x" and "y", an ItemType "item", a bool "moveup" and an int "count". The
	/// position is shifted by this object's local position into its own frame. A "tutor22" key
	/// keeps the container and caption alive instead of letting them fade and be destroyed.
	/// </summary>
	void OnItemCollectedShowAnimaion(EventData e)
	{
		Vector3 initialPos = new Vector3((float) e.Data["x"], (float) e.Data["y"], 0);
		initialPos -= transform.localPosition;
		var itemType = (GameData.ItemType) e.Data["item"];
		var moveUp = (bool) e.Data["moveup"];
		int amount = (int) e.Data["count"];
		bool destroyOnComplete = true;
		if (e.Data.ContainsKey("tutor22"))
			destroyOnComplete = false;

		string itemName = GameData.GetStringFromInventoryItem(itemType);

		GameObject itemContainer = new GameObject();
		itemContainer.name = "FloatingIcon_" + itemName;
		itemContainer.transform.SetParent(gameObject.transform, false);
		RectTransform rectItemContainer = itemContainer.AddComponent<RectTransform>();
		rectItemContainer.pivot = new Vector2(0.5f, 0.5f);
		rectItemContainer.anchorMin = new Vector2(0.5f, 0.5f);
		rectItemContainer.anchorMax = new Vector2(0.5f, 0.5f);
		rectItemContainer.sizeDelta = Vector2.zero;
		rectItemContainer.anchoredPosition = initialPos;
		rectItemContainer.transform.localScale = Vector3.one;

		CanvasGroup itemGroup = itemContainer.AddComponent<CanvasGroup>();
		itemGroup.alpha = 0;
		itemGroup.blocksRaycasts = false;

		GameObject sunburst = Instantiate(_sunburstPrefab, Vector3.zero, Quaternion.identity);
		sunburst.transform.SetParent(itemContainer.transform, false);
		sunburst.transform.localScale = Vector3.zero;

		CanvasGroup canvasGroupSunburst = sunburst.GetComponent<CanvasGroup>();

		LeanTween.scale(sunburst, Vector3.one, 1);
		LeanTween.value(sunburst, 1F, 0F, 0.5F).setDelay(1.5F).setOnUpdate((float val) =>
		{
			canvasGroupSunburst.alpha = val;
		});
		LeanTween.scale(sunburst, Vector3.zero, 0.5F).setDelay(1.5F);

		GameObject itemName_GO = Instantiate(_itemNamePrefab, Vector3.zero, Quaternion.identity);
		itemName_GO.transform.SetParent(itemContainer.transform, false);

		string itemNameText = "";

		// For example, with myst on, a "CronicleRune…" item reads "MysteriousArt". Any "Insta…"
		// item reads "InstaCharge".
		if(myst && itemName.StartsWith("CronicleRune"))
			itemNameText = Localer.GetText("MysteriousArt");
		else
			if(itemName.StartsWith("Insta"))
				itemNameText = Localer.GetText("InstaCharge");
			else
				itemNameText = Localer.GetText(itemName);

		// A count above 1 replaces the text chosen above with the "_plural" key and a number
		// prefix. A count of 3 gives "3 " followed by the plural text.
		if (amount > 1)
		{
			itemNameText = Localer.GetText(itemName + "_plural");
			itemNameText = string.Format("{0} {1}", amount, itemNameText);
		}

		TextMeshProUGUI itemNameTextGO = itemName_GO.transform.Find("Text").GetComponent<TextMeshProUGUI>();
		itemNameTextGO.text = itemNameText;

		if (destroyOnComplete)
		{
			CanvasGroup canvasGroupItemName = itemName_GO.GetComponent<CanvasGroup>();
			LeanTween.value(itemName_GO, 1F, 0F, 0.5F).setDelay(1.5F).setOnUpdate((float val) =>
			{
				canvasGroupItemName.alpha = val;
			});
		}

		GameObject animinationItem = addTreasureImage(Vector3.zero, itemName);
		animinationItem.transform.SetParent(itemContainer.transform, false);

		Vector3 vectrorOnTop = initialPos + new Vector3(0, MIN_ITEM_POSITION_TO_FLY, 0);
		LeanTween.value(itemContainer, 0F, 1F, 0.5F).setOnUpdate((float val) =>
		{
			itemGroup.alpha = val;
		});
		// Without moveUp the container tweens to its own current y. It stays in place, yet the
		// tween still ends after COLLECT_ANIMATION_TIME and can destroy it.
		if (moveUp)
			LeanTween.moveLocalY(itemContainer, vectrorOnTop.y, COLLECT_ANIMATION_TIME).setDestroyOnComplete(destroyOnComplete);
		else
			LeanTween.moveLocalY(itemContainer, itemContainer.transform.localPosition.y, COLLECT_ANIMATION_TIME).setDestroyOnComplete(destroyOnComplete);

		// The kept container is stored in instaTutor22 and passed to tutorial 22 if that tutorial
		// hasn't been shown.
		if(!destroyOnComplete)
		{
			instaTutor22 = itemContainer;
			if(!Singleton<GameManager>.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_22))
				ShowTutor22(initialPos);
		}
	}

	void OnObstacleItemCollectedEvent(EventData e)
	{
	}

	/// <summary>
	/// Targets the rune dock's next free slot, offset by the dock's local position, and shrinks the
	/// icon to 0.6.
	/// </summary>
	void OnChronicleRuneCollectEvent(EventData e)
	{
		RuneDock runeDock = runeContainer.GetComponent<RuneDock>();
		Vector3 stop = runeDock.transform.localPosition + runeDock.GetNextSlotPosition();
		CollectItem(e, stop, new Vector3(0.6f, 0.6f, 0.6f), .2f);
	}

	/// <summary>
	/// Converts the map mask's world position into UICanvas local space to get the flight target,
	/// then grows the icon to 2x.
	/// </summary>
	void OnMapCollectEvent(EventData e)
	{
		string itemName = (string) e.Data["itemName"];
		Transform canvas = transform.root.Find("/UICanvas");
		Transform destination = transform.root.Find("/UICanvas/match_3_main_menu/Map/SuperMap/Mask");
		Vector3 stop = canvas.InverseTransformPoint(destination.position);
		CollectItem(e, stop, new Vector3(2, 2, 0), 1.0f);
	}

	/// <summary>
	/// The flight starts after EFFECTS_FLY_OBSTACLE_DELAY_TIME and lasts
	/// EFFECTS_FLY_OBSTACLE_TWEEN_TIME. The 0.5 s fade and the scale both wait only
	/// EFFECTS_FLY_OBSTACLE_TWEEN_TIME. When the scale ends, the icon is detached and destroyed.
	/// </summary>
	void CollectItem(EventData e, Vector3 stopPos, Vector3 scale, float scaleTime)
	{
		Vector3 initialPos = new Vector3((float) e.Data["x"], (float) e.Data["y"], 0);
		string itemName = (string) e.Data["itemName"];
		GameObject currentTreasureImage = addTreasureImage(initialPos, itemName);
		Image iconImage = currentTreasureImage.GetComponent<Image>();
		RectTransform rt = currentTreasureImage.GetComponent<RectTransform>();
		Action<Vector3> move = v => { rt.anchoredPosition3D = v; };
		Action<float> fade = v =>
		{
			Color newColor = iconImage.color;
			newColor.a = v;
			iconImage.color = newColor;
		};
		LeanTween.value(currentTreasureImage, initialPos, stopPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setEase(LeanTweenType.easeInOutCubic).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME).setOnUpdate(move);
		LeanTween.value(currentTreasureImage, 1F, 0F, 0.5F).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setOnUpdate(fade);
		Action doAtEnd = delegate()
		{
			currentTreasureImage.transform.SetParent(null);
			Destroy(currentTreasureImage);
		};
		LeanTween.scale(currentTreasureImage, scale, scaleTime).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).setOnComplete(doAtEnd);
	}

	/// <summary>
	/// Builds a 100x100 centre-anchored icon under this object with a non-blocking CanvasGroup. The
	/// sprite comes from MatchAnimFabrik and the aspect ratio is preserved. Callers own the
	/// returned object and must destroy it.
	/// </summary>
	private GameObject addTreasureImage(Vector3 pos, string itemName)
	{
		GameObject iconTreasure = new GameObject
		{
			name = "_iconTreasure"
		};
		CanvasGroup itemGroup = iconTreasure.AddComponent<CanvasGroup>();
		itemGroup.alpha = 1;
		itemGroup.blocksRaycasts = false;
		iconTreasure.transform.parent = gameObject.transform;
		RectTransform rectIconTreasure = iconTreasure.AddComponent<RectTransform>();
		Image image = iconTreasure.AddComponent<Image>();
		image.sprite = MatchAnimFabrik.InstantiateInventoryItemSprite(itemName);
		rectIconTreasure.anchoredPosition3D = new Vector3(0f, 0f, 0f);
		rectIconTreasure.pivot = new Vector2(0.5f, 0.5f);
		rectIconTreasure.anchorMin = new Vector2(0.5f, 0.5f);
		rectIconTreasure.anchorMax = new Vector2(0.5f, 0.5f);
		rectIconTreasure.sizeDelta = new Vector2(100, 100f);
		rectIconTreasure.anchoredPosition3D = pos;
		image.preserveAspect = true;
		image.transform.localScale = new Vector3(1f, 1f, 1f);
		return iconTreasure;
	}
	#endregion

	#region ANIMATION

	public override void ReInit()
	{
		base.ReInit();

		var LevelName = HelperFunctions.GetChildGameObject(gameObject, "LevelNameFlag");

		TextMeshProUGUI levelText = HelperFunctions.GetChildGameObject(LevelName, "Text").GetComponent<TextMeshProUGUI>();
		levelText.text = string.Format("{0} {1}", Localer.GetText("levelBig"), Singleton<GameManager>.Instance.Player.CurrentLevelNumber);


		GameObject cursorController = new GameObject()
		{
			name = typeof(CursorController).Name
		};
		cursorController.AddComponent<CursorController>();
		cursorController.transform.SetParent(gameObject.transform, false);

		// Отзуммировали камеру
		EventData eData=new EventData("OnZoomCamera");
		eData.Data["zoomOut"]=true;
		Singleton<GameManager>.Instance.EventManager.CallOnZoomCamera(eData);

		// Levels above Consts.TWO go through the mode-window check. Lower levels show only the
		// start animation, with no timer.
		if(Singleton<GameManager>.Instance.Player.CurrentLevelNumber > Consts.TWO)
			InitDataForModeWindow();
		else
			ShowStartLevelAnim();

		// The cheat panel stays hidden unless MatchCheats.IsCheatEnabled.
		_levelSelectButton = HelperFunctions.GetChildGameObject(gameObject, "CheatPanel");
		_levelSelectButton.SetActive(false);

		if (MatchCheats.IsCheatEnabled)
		{
			_levelSelectButton.SetActive(true);
		}
	}

	/// <summary>
	/// BroadcastMessage calls "Disable" on every component of this object and its children, then
	/// the base deactivation runs.
	/// </summary>
	public void DisableMenu()
	{
		BroadcastMessage("Disable");
		OnDeactivate();
	}

	/// <summary>
	/// Mirrors DisableMenu with "Enable" followed by the base activation.
	/// </summary>
	public void EnableMenu()
	{
		BroadcastMessage("Enable");
		OnActivate();
	}
	#endregion

	#region Tutorials
	private bool myst;

	[SerializeField] private GameObject BoardMap;

	private GameObject instaTutor22;
	/// <summary>
	/// The bool cast uses Unity's object test, which is false for both null and already-destroyed
	/// objects.
	/// </summary>
	void OnNeedTutor22Event(EventData e)
	{
		if((bool)instaTutor22)
		{
			Destroy(instaTutor22);
		}
	}
		
	private void ShowTutor22(Vector3 pos)
	{
		EventData e = new EventData("OnTutorialNeededEvent");
		e.Data["id"] = TutorialConsts.TUTORIAL_22;
		e.Data["x"] = pos.x;
		e.Data["y"] = pos.y;
		e.Data["obj"] = instaTutor22;
		Singleton<GameManager>.Instance.EventManager.CallOnTutorialNeededEvent(e);
	}
	#endregion

	private void ShownBonusGoalAnim(EventData eData)
	{
		// A "hiddenAreaAnim" key selects "HiddenAreaFound". Any other event shows
		// "BonusGoalCompleted".
		string text = Localer.GetText(eData.Data.ContainsKey("hiddenAreaAnim") ? "HiddenAreaFound" : "BonusGoalCompleted");

		var bCGO = MatchAnimFabrik.InstantiateObjectWithName("BigTextConfirm", gameObject);

		if (bCGO != null)
		{
			var c = bCGO.GetComponent<BigTextConfirm>();
			c?.ShowMessage(text);
		}

		bCGO.transform.SetAsLastSibling();
		bCGO.transform.localScale = new Vector3(0.8f, 0.8f, 0f);
	}
}
