/*
 * Controls a match-screen menu bar: an options button that raises an open-form event, a restart
 * button with a 1.5 s cooldown, and a level-select button shown only while cheats are enabled.
 * ReInit looks up the child buttons, anchors the home button to the top-left corner and starts the
 * restart cooldown; Start calls ReInit. Update then keeps the level-select button's visibility in
 * step with MatchCheats.IsCheatEnabled every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeMainMenuWindowUIController : BaseUIController
{
    private GameObject _intro;
    private GameObject _homeButton;
    private GameObject _levelSelectButton;
    private Button _restartButton;
	private void Start()
	{
		ReInit();
		
		gameObject.AddComponent<CanvasGroup>();
		if (Consts.SWITCH_MUSIC_IN_START) {
			MusicManager.PlayMatch3Tracks();
		}
	}

	public void ButtonMenuOnClick()
    {
	    // The form id and scene name travel in the event data to whoever handles
	    // OnOpenFormNeededEvent.
	    var e = new EventData("OnOpenFormNeededEvent");
	    e.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
	    e.Data["scene"] = "match3";
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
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
	/// Repeated calls queue more re-enables, and the earliest one fires first, so the cooldown is
	/// measured from the first call.
	/// </summary>
	public void BlockRestartButton()
	{
		_restartButton.interactable = false;
		Invoke(nameof(EnableRestartButton), 1.5f);
	}
	
	/// <summary>
	/// The cooldown starts right after the event is raised, so rapid taps cannot raise it again
	/// within 1.5 s.
	/// </summary>
	private void RestartCLButtonOnClick()
	{
		var e = new EventData("OnQuickRestartLevelPressed");
		Singleton<GameManager>.Instance.EventManager.CallOnQuickRestartLevelPressed(e);
		BlockRestartButton();
	}

	private void EnableRestartButton()
	{
		_restartButton.interactable = true;
	}
	
	public override void ReInit()
	{
		base.ReInit();

		// Hidden here; Update shows it again on the next frame if cheats are enabled.
		var levelSelect = transform.Find("ButtonSelectLevel").gameObject;
		_levelSelectButton = levelSelect;
		_levelSelectButton.SetActive(false);

		_homeButton = transform.Find("ButtonMenu").gameObject;
		var homeButtonRectTransform = _homeButton.GetComponent<RectTransform>();
		// The anchors go to the top-left corner. The offset is one button width plus 10 to the
		// right and half its height plus 10 down, so a 100 by 80 button sits at (110, -50).
		if (_homeButton != null && homeButtonRectTransform != null)
		{
			homeButtonRectTransform.anchorMin = Vector2.up;
			homeButtonRectTransform.anchorMax = Vector2.up;
			homeButtonRectTransform.anchoredPosition = new Vector2(homeButtonRectTransform.rect.width + 10f, -(homeButtonRectTransform.rect.height / 2f + 10f));
		}

		_restartButton = transform.Find("RestartCLButton").gameObject.GetComponent<Button>();
		// Every ReInit, including the one from Start, leaves the restart button locked for 1.5 s.
		BlockRestartButton();
	}

	public void ButtonSelectLevelOnClick()
	{
		Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
	}

	protected override void Awake()
    {
	    base.Awake();
	    // Cleared until ReInit assigns it, so Update skips the toggle before then.
	    _levelSelectButton = null;
    }

	protected override void OnDestroy()
	{	
	    base.OnDestroy();
	}

    private void Update()
    {
	    // Each branch runs only when the button's state differs from the cheat flag, so SetActive
	    // is called only when the flag changes.
	    if (MatchCheats.IsCheatEnabled && _levelSelectButton != null && !_levelSelectButton.activeSelf)
	    {
		    _levelSelectButton.SetActive(true);
	    }
	    if (!MatchCheats.IsCheatEnabled && _levelSelectButton != null && _levelSelectButton.activeSelf)
	    {
		    _levelSelectButton.SetActive(false);
	    }
    }
}
