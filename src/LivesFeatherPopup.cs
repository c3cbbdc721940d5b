/*
 * A lives pop-up with the same fade, raycast blocking and close-on-outside-click logic as the ask
 * pop-up. Its FeatherButton spends one feather to refill lives, or opens the shop when none are
 * left. InitPopup must run before any show call, because UpdateButton reads the button found
 * there. State is shared through IsShowing, _canClose and _isOver, which Update checks every
 * frame.
 */
using UnityEngine;

public class LivesFeatherPopup : MonoBehaviour
{
    private const float SHOW_HIDE_SPEED = 0.2f;

    private Transform _button;

    private bool _isOver;
    private bool _canClose;

    public bool IsShowing { get; set; }

    public void InitPopup()
    {
        _button = transform.Find("FeatherButton");
    }

    private void UpdateButton()
    {
        int feathersCount = Singleton<GameManager>.Instance.Settings.User.Feathers;
        _button.Find("CountText").GetComponent<TMPro.TextMeshProUGUI>().text = feathersCount.ToString();

        if (feathersCount > 0)
        {
            _button.Find("CountText").GetComponent<TMPro.TextMeshProUGUI>().color = Color.white;
        }
        else
        {
            _button.Find("CountText").GetComponent<TMPro.TextMeshProUGUI>().color = Color.red;
        }
    }
    
    public void HideForce()
    {
        LeanTween.cancel(gameObject);

        IsShowing = false;
        transform.GetComponent<CanvasGroup>().alpha = 0;
        transform.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void ShowForce()
    {
        transform.localScale = new Vector3(1,1,1);
        LeanTween.cancel(gameObject);

        IsShowing = true;

        UpdateButton();
        
        transform.GetComponent<CanvasGroup>().alpha = 1;
        transform.GetComponent<CanvasGroup>().blocksRaycasts = true;

        ReInit();

        _canClose = false;
        Invoke("SetCanClose", 0.05f);
    }

    public void ShowPopup()
    {
        // Unlike in the ask pop-up, the close delay is re-armed before the IsShowing check, so
        // calling this on an open pop-up still blocks closing for another 0.05 s.
        CancelInvoke();
        _canClose = false;
        Invoke("SetCanClose", 0.05f);

        if (IsShowing)
            return;

        transform.localScale = new Vector3(1, 1, 1);
        LeanTween.cancel(gameObject);

        IsShowing = true;

        UpdateButton();

        transform.GetComponent<CanvasGroup>().blocksRaycasts = true;
        // Duration is proportional to the alpha still to gain; a fully hidden pop-up takes the
        // full 0.2 s.
        float time = SHOW_HIDE_SPEED * (1f - gameObject.GetComponent<CanvasGroup>().alpha);
        LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 1, time).setOnUpdate((float val) => {
            gameObject.GetComponent<CanvasGroup>().alpha = val;
        });

        ReInit();
    }

    public void HidePopup()
    {
        LeanTween.cancel(gameObject);
        CancelInvoke();
        IsShowing = false;

        transform.GetComponent<CanvasGroup>().blocksRaycasts = false;
        float time = SHOW_HIDE_SPEED * (gameObject.GetComponent<CanvasGroup>().alpha);
        LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 0, time).setOnUpdate((float val) => {
            gameObject.GetComponent<CanvasGroup>().alpha = val;
        });
    }

    void SetCanClose()
    {
        _canClose = true;
    }

    /// <summary>
    /// Hides the pop-up first in both branches. With feathers, it removes one and sets Lives to
    /// MAX_LIVES_COUNT whatever the current lives, so 3 feathers become 2. It then raises the
    /// lives-changed event and plays the feather effect.
    /// </summary>
    public void FeatherButtonOnClick()
    {
        HidePopup();

        // The check is <= 0, so a zero or negative count sends the player to the shop instead of
        // spending.
        if (Singleton<GameManager>.Instance.Settings.User.Feathers <= 0)
        {
            EventData openShopEvt = new EventData("OnOpenFormNeededEvent");
            openShopEvt.Data["form"] = UIConsts.FORM_ID.SHOP;
            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(openShopEvt);
        } else
        {
            Singleton<GameManager>.Instance.Settings.User.Feathers--;
            Singleton<GameManager>.Instance.Settings.User.Lives = Consts.MAX_LIVES_COUNT;

            Singleton<GameManager>.Instance.EventManager.CallOnLivesCountChangedEvent(null);

            GameObject phoenixFeatherEffectPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/Map/PhoenixFeatherEffect"));
            // The effect is parented two levels up, centred at scale one, and moved to last
            // sibling so it draws above its siblings.
            phoenixFeatherEffectPrefab.transform.SetParent(transform.parent.parent, false);
            phoenixFeatherEffectPrefab.transform.localScale = Vector3.one;
            phoenixFeatherEffectPrefab.transform.localPosition = new Vector3(0, 0, 0);
            phoenixFeatherEffectPrefab.transform.SetAsLastSibling();
            // Toggling the object off and on runs its disable and enable callbacks again once it
            // is placed.
            phoenixFeatherEffectPrefab.SetActive(false);
            phoenixFeatherEffectPrefab.SetActive(true);
        }
    }

    public void ReInit()
    {
        transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text =
            Localer.GetText("LivesFeatherPopupText");
    }

    private void OnEnterPopup()
    {
        _isOver = true;
    }

    private void OnExitPopup()
    {
        _isOver = false;
    }

    void Update()
    {
        if (IsShowing == false)
            return;

        if (_canClose == false)
            return;

        if (_isOver)
            return;

        // Closes on a left-button release only after the 0.05 s delay and while the pointer is
        // outside the pop-up.
        if (Input.GetMouseButtonUp(0))
        {
            HidePopup();
        }
    }
}
