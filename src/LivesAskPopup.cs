/*
 * A pop-up asking for lives that fades in and out through its CanvasGroup using LeanTween.
 * InitPopup must run first to find LiveButton, whose CountText shows the player's feathers, white
 * when there are some and red at zero. The show methods set IsShowing, refresh the count and text,
 * block raycasts and arm a 0.05-second delay. After that delay, Update closes the pop-up on any
 * left-button release while the pointer is not over it. HideForce and ShowForce skip the fade.
 */
using UnityEngine;

public class LivesAskPopup : MonoBehaviour
{
    private const float SHOW_HIDE_SPEED = 0.2f;

    private Transform _button;

    private bool _isOver;
    private bool _canClose;

    public bool IsShowing { get; set; }

    public void InitPopup()
    {
        _button = transform.Find("LiveButton");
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
        transform.localScale = new Vector3(1, 1, 1);
        LeanTween.cancel(gameObject);

        IsShowing = true;

        UpdateButton();

        transform.GetComponent<CanvasGroup>().alpha = 1;
        transform.GetComponent<CanvasGroup>().blocksRaycasts = true;

        ReInit();

        // The delay keeps the release of the click that opened the pop-up from being read by
        // Update as a click outside it.
        _canClose = false;
        Invoke("SetCanClose",0.05f);
    }

    public void ShowPopup()
    {
        if (IsShowing)
            return;

        transform.localScale = new Vector3(1, 1, 1);
        LeanTween.cancel(gameObject);

        IsShowing = true;

        UpdateButton();

        transform.GetComponent<CanvasGroup>().blocksRaycasts = true;
        // Fade time scales with the distance left to travel; from alpha 0.5 it takes 0.1 s instead
        // of 0.2 s, so a reversed fade keeps the same speed.
        float time = SHOW_HIDE_SPEED * (1f - gameObject.GetComponent<CanvasGroup>().alpha);
        LeanTween.value(gameObject, gameObject.GetComponent<CanvasGroup>().alpha, 1, time).setOnUpdate((float val) => {
            gameObject.GetComponent<CanvasGroup>().alpha = val;
        });

        ReInit();

        // Drops any pending SetCanClose before arming a new one.
        CancelInvoke();

        _canClose = false;
        Invoke("SetCanClose", 0.05f);
    }

    public void HidePopup()
    {
        LeanTween.cancel(gameObject);
        IsShowing = false;
        // A pending SetCanClose is cancelled. _canClose keeps its value, but Update ignores it
        // while IsShowing is false.
        CancelInvoke();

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

    public void LiveButtonOnClick()
    {
        HidePopup();
    }

    public void ReInit()
    {
        transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text =
            Localer.GetText("LivesAskPopupText");
    }

    /// <summary>
    /// _isOver stops clicks inside the pop-up from closing it in Update.
    /// </summary>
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

        // Any left-button release closes the pop-up once the guards above pass, including a
        // release over other interface elements.
        if (Input.GetMouseButtonUp(0))
        {
            HidePopup();
        }
    }
}
