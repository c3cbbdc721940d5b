/*
 * Shows the end-of-game message panel and fades it in and out. Start picks the text from the
 * player's tutorial flags and then fades the panel in. A click on the message fades its image in
 * before hiding it, and a click on the background fades the whole panel out. Show and Hide fade
 * through the CanvasGroup when one exists, and otherwise just toggle the object.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LastQuestUIController : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _messageText;
    [SerializeField] private Image _messageImage;
    [SerializeField] private GameObject lastQuest;
    private bool lastquest;

    private CanvasGroup cg;

    private RectTransform _messageRectTransform;
    private RectTransform _lastQuestTransform;
    /// <summary>
    /// Looks up the RectTransform on first access and caches it.
    /// </summary>
    private RectTransform messageRectTransform
    {
        get
        {
            if (_messageRectTransform == null)
            {
                _messageRectTransform = gameObject.GetComponent<RectTransform>();
            }

            return _messageRectTransform;
        }
        set
        {
            _messageRectTransform = value;
        }
    }

    private RectTransform lastQuestTransform
    {
        get
        {
            if (_lastQuestTransform == null)
            {
                _lastQuestTransform = lastQuest.GetComponent<RectTransform>();
            }

            return _lastQuestTransform;
        }
        set
        {
            _lastQuestTransform = value;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        lastquest = false;
        cg = gameObject.GetComponent<CanvasGroup>();
        // The first branch handles players who have not yet seen "Outro". Players who have seen it
        // but not "AfterOutroMessage" get that text with lastQuest hidden, and any other
        // combination only logs a message.
        if (!GameManager.Instance.Player.IsTutorialShowed("Outro"))
        {
            _messageText.text = Localer.GetText("FinalMessage2");
            GameManager.Instance.Player.SetTutorialShowed("FinalMessage");
        }
        else if (!GameManager.Instance.Player.IsTutorialShowed("AfterOutroMessage"))
        {
                _messageText.text = Localer.GetText("AfterOutroMessage");
                lastQuest.SetActive(false);
        }
        else
        {
            Debug.Log("Wrong end of game statement");
        }
        Show();
    }

    private void MessageOnClick()
    {
        // Tweens the image alpha from its current value up to 1 over half of HIDE_TWEEN_TIME, then
        // forces alpha to 1 and deactivates the image. The whole panel closes only once "Outro"
        // has been shown.
        LeanTween.value(_messageImage.gameObject, 
            _messageImage.color.a, 1.0f, UIConsts.HIDE_TWEEN_TIME / 2.0f)
            .setOnUpdate((float val) =>
            {
                var tc = _messageImage.color;
                tc.a = val;
                _messageImage.color = tc;
            }).setOnComplete(() =>
            {
                var tc = _messageImage.color;
                tc.a = 1.0f;
                _messageImage.color = tc;
                _messageImage.gameObject.SetActive(false);
                if (GameManager.Instance.Player.IsTutorialShowed("Outro"))
                {
                    Hide();
                }
            });
    }

    private void BackgroundOnClick()
    {
        Hide();
    }

    public void Show()
    {
        if (cg != null)
        {
            cg.alpha = 0.0f;
            // Alpha starts at 0, so the tween always runs a full fade from 0 to 1.
            LeanTween.value(gameObject, cg.alpha, 1.0f, UIConsts.HIDE_TWEEN_TIME / 2.0f).setOnUpdate((float val) =>
            {
                cg.alpha = val;
            });
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        if (cg != null)
        {
            LeanTween.value(gameObject, cg.alpha, 0.0f, UIConsts.HIDE_TWEEN_TIME / 2.0f).setOnUpdate((float val) =>
            {
                cg.alpha = val;
            })
                .setOnComplete(() =>
                {
                    // The object is deactivated only after the fade finishes, so the fade stays
                    // visible.
                    gameObject.SetActive(false);
                });
        }
        else
            gameObject.SetActive(false);

    }

    public void ShowGameCompletedMessage()
    {
        _messageText.text = Localer.GetText("FinalMessage2");
    }
}
