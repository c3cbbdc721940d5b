/*
 * Shows the revive choices after a lost level and reports the player's pick to the game manager as
 * events. OpenForm decides which of the free revive button, the paid revive button or the locked
 * notice is visible, and colours the gem price. The retry button's look and clickability follow
 * the player's lives, refreshed on open and on every lives-changed event while the window is
 * enabled. Revive clicks hide the window first and send their command only after the show tween
 * time; retry and exit clear the saved level and change scene.
 */
using UnityEngine;

public class ResurrectWindowUIController : BaseUIController
{
    /// <summary>
    /// Found once in Awake by child name, so renaming these children in the scene breaks the
    /// lookup.
    /// </summary>
    private GameObject _resurrectButton;
    private GameObject _buyResurrectButton;
    private GameObject _lockedInfoText;

    protected override void Awake()
    {
        _resurrectButton = transform.Find("ResurrectButton").gameObject;
        _buyResurrectButton = transform.Find("BuyResurrectButton").gameObject;
        _lockedInfoText = transform.Find("ResurrectLockedInfo").gameObject;
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so only an enabled window reacts to lives changes.
        EventManager.OnLivesCountChangedEvent += OnLivesCountChangedEvent;
    }

    private void OnDisable()
    {
        EventManager.OnLivesCountChangedEvent -= OnLivesCountChangedEvent;
    }

    private void OnLivesCountChangedEvent(EventData eData)
    {
        RefreshRetryButton();
    }

    private void Start()
    {
        gameObject.SetActive(false);
    }

    public override bool OpenForm(EventData e)
    {
        TryRescale();
        // A boots state above zero means revive is unlocked; at zero the locked notice replaces
        // both buttons.
        if (Singleton<GameManager>.Instance.Settings.User.PowerUpsState[GameData.PowerUpType.Boots] > 0)
        {
            // With boots unlocked, an owned boot shows the free button and none shows the paid
            // one, never both.
            bool available = Singleton<GameManager>.Instance.Settings.User.PowerUpCounter[GameData.PowerUpType.Boots] > 0;
            _resurrectButton.SetActive(available);
            _buyResurrectButton.SetActive(!available);
            if (!available)
            {
                // The comparison is strict: with a cost of 50, 30 gems turns the price red while
                // exactly 50 keeps it white.
                if (Singleton<GameManager>.Instance.Player.GetGemsCount() < Singleton<GameManager>.Instance.GameData.XMLPowerUpData[GameData.PowerUpType.Boots].GemsCosts)
                {
                    _buyResurrectButton.transform.Find("BootsPriceText").GetComponent<TMPro.TextMeshProUGUI>().color = Color.red;
                }
                else
                {
                    _buyResurrectButton.transform.Find("BootsPriceText").GetComponent<TMPro.TextMeshProUGUI>().color = Color.white;
                }
            }
            _lockedInfoText.SetActive(false);
        }
        else
        {
            _resurrectButton.SetActive(false);
            _buyResurrectButton.SetActive(false);
            _lockedInfoText.SetActive(true);
        }
        RefreshRetryButton();
        return true;
    }

    private void RefreshRetryButton()
    {
        // Looked up on every refresh; a missing button, CanvasGroup or Button component is simply
        // skipped.
        var root = transform.Find("RetryButton");
        if (root != null)
        {
            var cg = root.GetComponent<CanvasGroup>();
            var button = root.GetComponent<UnityEngine.UI.Button>();
            // At zero lives the button fades to 0.4 alpha and stops taking clicks.
            bool hasLives = Singleton<GameManager>.Instance.Player.Lives > 0;
            if (cg != null) { cg.alpha = hasLives ? 1f : 0.4f; }
            if (button != null) { button.interactable = hasLives; }
        }
    }

    public void ResurrectButtonOnClick()
    {
        Hide();
        // The delay lets the hide tween play before the command is sent; nameof keeps the invoked
        // name in step with the method.
        Invoke(nameof(ResurrectButtonOnClickHandler), UIConsts.SHOW_TWEEN_TIME);
    }

    public void ResurrectButtonOnClickHandler()
    {
        EventData eventData = new EventData("OnEventFromResurrectWindowEvent");
        eventData.Data["command"] = "resurrect";
        Singleton<GameManager>.Instance.EventManager.CallOnEventFromResurrectWindowEvent(eventData);
    }

    public void BuyResurrectButtonOnClick()
    {
        Hide();
        Invoke(nameof(BuyResurrectButtonOnClickHandler), UIConsts.SHOW_TWEEN_TIME);
    }

    public void BuyResurrectButtonOnClickHandler()
    {
        EventData eventData = new EventData("OnEventFromResurrectWindowEvent");
        eventData.Data["command"] = "buyresurrect";
        // Gems are checked again at click time, and when they are still short the event carries
        // resurrect_patch set to true.
        if (Singleton<GameManager>.Instance.Player.GetGemsCount() <
            Singleton<GameManager>.Instance.GameData.XMLPowerUpData[GameData.PowerUpType.Boots].GemsCosts)
        {
            eventData.Data["resurrect_patch"] = true;
        }
        Singleton<GameManager>.Instance.EventManager.CallOnEventFromResurrectWindowEvent(eventData);
    }

    private void UseLife()
    {
        EventData eventData = new EventData("OnEventFromResurrectWindowEvent");
        eventData.Data["command"] = "exitorretry_resurrect";
        Singleton<GameManager>.Instance.EventManager.CallOnEventFromResurrectWindowEvent(eventData);

        if (Singleton<GameManager>.Instance.Settings.User.Lives > 0)
        {
            Singleton<GameManager>.Instance.Settings.User.Lives--;
            EventData eData = new EventData("OnLivesCountChangedEvent");
            eData.Data["sign"] = "-";
            Singleton<GameManager>.Instance.EventManager.CallOnLivesCountChangedEvent(eData);
        }
    }

    public void RetryButtonOnClick()
    {
        Singleton<GameManager>.Instance.Settings.User.ClearSavedLevel();
        // The static target is set before the transition starts.
        GameFlow.SceneToTransit = UIConsts.SCENE_ID.MATCH3;
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MATCH3);
    }

    public void ExitButtonOnClick()
    {
        Singleton<GameManager>.Instance.Settings.User.ClearSavedLevel();
        // The village is recorded as the destination while the transition goes to the empty scene.
        GameFlow.SceneToTransit = UIConsts.SCENE_ID.VILLAGE;
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.EMPTY_SCENE);
    }
}
