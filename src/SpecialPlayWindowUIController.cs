using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static UIConsts;

/// <summary>
/// класс, управляющий окном с исследованием пещеры.
/// </summary>

public class SpecialPlayWindowUIController : BaseUIController
{
	/// <summary>
	/// номер уровня
	/// </summary>
	int _level;

	public GameObject BadgeBack { get; set; }

	public TextMeshProUGUI LevelText { get; set; }

	public TextMeshProUGUI LevelDescriptionText { get; set; }

	public PopupTrigger _popupTrigger;



	private GameObject _iconCave;

	private UIButton _playButton;

	private TextMeshProUGUI _playButtonText;


	/// <summary>
	/// инициализация окна
	/// </summary>
	/// <param name="e"></param>
	public override bool OpenForm(EventData e)
	{
		// пересчитываем размер окна для поддержки более вытянутых экранов
		TryRescale();

		if (e.Data.ContainsKey("justopen")) { return true; }

		if (e.Data.ContainsKey("play"))
		{
			if (!e.Data.ContainsKey("ad"))
			{
				//уменьшаем количество жизней
				GameManager.Instance.Player.Lives--;
				///вызываем событие об изменении количество жизней
				EventData ed = new EventData("OnLivesCountChangedEvent");
				ed.Data["sign"] = "-";
				GameManager.Instance.EventManager.CallOnLivesCountChangedEvent(ed);

				//запускаем игру
				PlayLevel();

				return false;
			}
			else
			{
				return false;
			}

		}

		if (e.Data.ContainsKey("level"))
		{
			//устанавливаем номер уровня
			_level = (int)e.Data["level"];

			//смотрим имя кнопки, если текущий уровень - сохраненный, то выводим "продолжить"
			if (GameManager.Instance.Settings.User.SavedLevel == this._level)
			{
				_playButtonText.text = Localer.GetText("Resume");
			}
			else
			{
				_playButtonText.text = Localer.GetText("Play");
			}

			// проверка на количество жизней
			if (GameManager.Instance.Player.Lives <= 0 && GameManager.Instance.Player.SavedLevel != this._level)
			{
				this._playButton.Disable();
				this._playButton.gameObject.GetComponent<CanvasGroup>().alpha = 0.5f;

				this._playButton.GetComponent<PopupTrigger>().SetActive(true);
				this._playButton.GetComponent<PopupTrigger>().enabled = true;
			}
			else
			{
				this._playButton.Enable();
				this._playButton.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;

				this._playButton.GetComponent<PopupTrigger>().SetActive(false);
				this._playButton.GetComponent<PopupTrigger>().enabled = false;
			}
			
			// проставляем данные о номере уровня
			LevelText.text = string.Format("{0} {1}", Localer.GetText("level"), this._level);

			//открываем бейдж
			BadgeBack.SetActive(true);
			if(_popupTrigger != null)
			{
				_popupTrigger.enabled = true;
			}

			//если бейдж на уровне не получен, то скрываем его
			MapPointData MPD = null;
			GameManager.Instance.Settings.User.MapPointsData.TryGetValue(_level.ToString(), out MPD);
			if (MPD!=null && !(MPD.Badge))
			{
				BadgeBack.transform.Find("Badge").GetComponent<Image>().CrossFadeAlpha(0.0f, 0.00f, false);
			}
			else
			{
				BadgeBack.transform.Find("Badge").GetComponent<Image>().CrossFadeAlpha(1.0f, 0.00f, false);
			}

			LevelDescriptionText.text = Localer.GetText("CaveLevelDescription");
			_iconCave.SetActive(true);
		}

		return true;
	}

	private void Start()
	{
		this.transform.localScale = Vector3.one;

		this._level = -1;

		Transform TempColContainer = this.transform.Find("SpecialPlayWindowFon");
		this.LevelText = TempColContainer.Find("LevelText").GetComponent<TextMeshProUGUI>();
		this.LevelDescriptionText = TempColContainer.Find("LevelDescriptionText").GetComponent<TextMeshProUGUI>();

		this._iconCave = TempColContainer.Find("Icon1").gameObject;

		this.transform.Find("ButtonSendAll").gameObject.SetActive(false);
		this.transform.Find("HeartIcon").gameObject.SetActive(false);

		this.BadgeBack = TempColContainer.Find("BadgeBack").gameObject;
		
		//инициализация всплывающего окна о бейдже
		if (GameManager.Instance.GameData.XMLbadgesData.Count > GameManager.Instance.Settings.User.BadgesStage)
		{
			UnityEngine.Object PopupPrefab = Resources.Load("Prefabs/UI/play_window/PlayWindowBadgePopup");
			Transform ClientPopupParent = this.transform;

			_popupTrigger = this.BadgeBack.AddComponent<PopupTrigger>();
			_popupTrigger.SetPopupPrefab(PopupPrefab);

			_popupTrigger.SetParentForPopup(ClientPopupParent);

			_popupTrigger.SetTextId("badge_rules_cave");
			_popupTrigger.enabled = false;


			Transform TempContainer = _popupTrigger.GetPopupScript().transform;
			TempContainer.Find("CountText").GetComponent<TextMeshProUGUI>().text = GameManager.Instance.Settings.User.Badges.ToString();

			string NeedStr = Localer.GetText("BadgesNeeded");

			Vector2 NeedData = GameManager.Instance.GameData.XMLbadgesData[GameManager.Instance.Settings.User.BadgesStage];
			int NeedBadgeAmount = (int)NeedData.x;
			int BadgeReward = (int)NeedData.y;
			NeedStr = NeedStr.Replace("{0}", NeedBadgeAmount.ToString());
			TempContainer.Find("NeededText").GetComponent<TextMeshProUGUI>().text = NeedStr;
			TempContainer.Find("RewardAmount").GetComponent<TextMeshProUGUI>().text = BadgeReward.ToString();
		}

		//подбираем кнопку запуска уровня
		Transform TempPlayButtonTransform = this.transform.Find("PlayWindowPlayButton");
		this._playButton = TempPlayButtonTransform.GetComponent<UIButton>();
		this._playButtonText = TempPlayButtonTransform.Find("Text").GetComponent<TextMeshProUGUI>();
		PopupTrigger _popupTriggerPlayBtn = this._playButton.GetComponent<PopupTrigger>();
		_popupTriggerPlayBtn.SetActive(false);
		_popupTriggerPlayBtn.enabled = false;

		//если окно статично, то выключаем его
		if (!this.Dynamic)
		{
			this.gameObject.SetActive(false);
		}
	}

	//вызывается кнопкой выход из окна
	public void StatisticWindowCloseButtonOnClick()
	{
		this.Hide();
	}

	//вызывается кнопкой запуска уровня подземелья
	public void PlayWindowPlayButtonOnClick()
	{
		//если у нас есть сохранка, отличная от открытых уровней
		if (GameManager.Instance.Settings.User.SavedLevel > 0 && GameManager.Instance.Settings.User.SavedLevel != this._level)
		{
			//закрываем это окно
			this.Hide();

			//отображаем окно с подтверждением
			EventData eventData = new EventData("OnOpenFormNeededEvent");
			eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
			eventData.Data["type"] = "confirm_abandon";
			eventData.Data["parameter"] = "cave";
			GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
		}
		else
		{
			TryPlayLevel();
		}
	}

	private void TryPlayLevel()
	{
		//если имеем возможность показать рекламу, то показываем её перед запуском,
		//т.к. в пещере врублена реклама
		if (CouldShowAd())
		{
			Singleton<MelvedexAdsManager>.Instance.ShowInterstitial(HandleShowResult);
			return;
		}
		PlayLevel();
	}

	/// <summary>
	/// обработка завершения показа рекламы
	/// </summary>
	void HandleShowResult()
	{
		PlayLevel();
	}

	/// <summary>
	/// определяет, можем ли мы показать рекламу
	/// </summary>
	/// <returns></returns>
	private bool CouldShowAd()
	{
		//если по какой-то причине выключено показывание рекламы, то запуск будет привычный
		if (!Singleton<GameManager>.Instance.Settings.User.ShowAds)
		{
			return false;
		}

		return Singleton<GameManager>.Instance.Player.CurrentLevelNumber % 3 == 0
			&& Singleton<MelvedexAdsManager>.Instance.IsReady();
	}

	/// <summary>
	/// непосредственный запуск уровня
	/// </summary>
	private void PlayLevel()
	{
	}

	public override void ReInit()
	{
		base.ReInit();
	}

}
