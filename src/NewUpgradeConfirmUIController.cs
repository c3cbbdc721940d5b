/*
 * Shows a confirmation popup for a newly granted upgrade bonus and closes it on a click or touch
 * inside its own rect. ShowPopUp fills in the localized name, the description formatted with the
 * amount, and the icon, then activates and shows the panel. Closing clears the upgrades panel's
 * newUpgradeWindow flag. When the upgrade progress count is 3 or 7 and the player's
 * review_game_window flag is false, it also requests the review game form two seconds later.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewUpgradeConfirmUIController : BaseUIController
{
    [SerializeField]
    private TextMeshProUGUI _bonusName;
    [SerializeField]
    private TextMeshProUGUI _bonusDescription;
    [SerializeField]
    private Image _bonusIcon;

    [SerializeField]
    private void Update()
    {
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(myRect, Input.mousePosition, GameManager.Instance.GameFlow.GetUICamera()))
            {
                FindObjectOfType<UpgradesPanelUIController>().newUpgradeWindow = false;
                Hide();
                if (GameManager.Instance.Settings.GetUpgradeProgressCount() == 3 
                    || GameManager.Instance.Settings.GetUpgradeProgressCount() == 7)
                {
                    if (!GameManager.Instance.Player.review_game_window)
                    {
                        LeanTween.delayedCall(2, () =>
                        {
                            EventData ob = new EventData("OnOpenFormNeededEvent");
                            ob.Data["form"] = UIConsts.FORM_ID.REVIEW_GAME_WINDOW;
                            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(ob);
                        });
                    }
                        
                }
                
            }
        }
    }
    
    public void ShowPopUp(string bonusName, Sprite icon, int amount)
    {
        _bonusName.text = Localer.GetText("UpgradesBonuses." + bonusName);
        // The localized description is a format string whose {0} placeholder receives amount.
        _bonusDescription.text = string.Format(Localer.GetText("UpgradeBonusDescr." + bonusName), amount);
        _bonusIcon.sprite = icon;
        gameObject.SetActive(true);
        Show();
    }
}
