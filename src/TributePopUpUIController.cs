/*
 * Shows the tribute popup: the required items with their done state, the reward, and a send button
 * shown once every item is collected. Reinit picks the tribute to display and rebuilds the rows.
 * When the current tribute's UpgradeName is "empty", it uses the next entry of the tribute table,
 * indexed by the player's tribute count; otherwise it uses the player's current tribute. Show
 * refreshes the send button before activating, and a press outside the popup hides it with a short
 * alpha fade.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TributePopUpUIController : MonoBehaviour
{
    [SerializeField]
    private Transform RequiredItemsContainer;
    [SerializeField]
    private GameObject RequiredItemPrefab;
    [SerializeField]
    private Button _sendButton;
    [SerializeField]
    private TextMeshProUGUI _sendButtonText;
    [SerializeField]
    private GameObject _rewarContainer;

    private List<TributeRequiredItemUIController> _items;
    [SerializeField]
    private Image _rewardImage;
    [SerializeField]
    private TextMeshProUGUI _rewardValue;
    [SerializeField]
    private Sprite[] _iconSprites;

    private RectTransform _rectTransform;
    private RectTransform MyRectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = gameObject.GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
        set { _rectTransform = value; }
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
        {
            HideIfClickedOutside();
        }
    }

    public void Reinit()
    {
        ClearList();

        TributeElement currentTribute = new TributeElement();

        // The "empty" case shows a new-upgrade label as the reward; otherwise the label shows the
        // numeric reward and the icon becomes the second sprite.
        if(GameManager.Instance.Player.currentTribute.UpgradeName == "empty")
        {
            currentTribute = GameManager.Instance.GameData.TributesData.TributeItems[GameManager.Instance.Player.TributesCount];
            _rewardValue.text = Localer.GetText("UI.NewUpgrade");
        }
        else
        {
            currentTribute = GameManager.Instance.Player.currentTribute;
            _rewardImage.sprite = _iconSprites[1];
            _rewardValue.text = currentTribute.Reward.ToString();
        }

            
        foreach (TributeItem tributeItem in currentTribute.RequiredItems)
        {
            int itemsCount = GameManager.Instance.Player.GetItemsCount(tributeItem.Name);
            string strLine = Localer.GetText(tributeItem.Name);
            if (tributeItem.Amount > 1)
            {
                // The owned count is capped at the required amount, e.g. 7 owned of 5 shows
                // "(5/5)"; amounts of 1 get no suffix.
                strLine += string.Format(" ({0}/{1})", Mathf.Min(itemsCount,tributeItem.Amount), tributeItem.Amount);
            }
            AddItem(strLine, itemsCount >= tributeItem.Amount);
        }
    }


    private void ClearList()
    {
        foreach (Transform child in RequiredItemsContainer)
        {
            Destroy(child.gameObject);
        }

        _items = new List<TributeRequiredItemUIController>();
    }

    public void AddItem(string txt, bool state)
    {
        TributeRequiredItemUIController newItem = Instantiate(RequiredItemPrefab, RequiredItemsContainer, false).GetComponent<TributeRequiredItemUIController>();
        newItem.Init(txt, state);
        _items.Add(newItem);
    }

    public void RefreshSendButton()
    {
        // Visibility comes from Settings.IsAllItemsCollected, not from the rows built here. While
        // the player has the named quest active, the button shows but is disabled, with alternate
        // text and tutorial 37.
        bool state = GameManager.Instance.Settings.IsAllItemsCollected();
        _sendButton.gameObject.SetActive(state);
        if (state)
        {
            if (!GameManager.Instance.Player.CurrentQuests.Contains("QUESTS.TitleText_9"))
            {
                _sendButton.interactable = true;
                _sendButtonText.text = Localer.GetText("UI.SendTribute");

            }
            else
            {
                ShowTutorial_37();
                _sendButton.interactable = false;
                _sendButtonText.text = Localer.GetText("UI.SendTributeAlternate");
            }
        }
    }
    /// <summary>
    /// Requests tutorial 37 on the send button only if the player has not seen it yet.
    /// </summary>
    public void ShowTutorial_37()
    {
        //tutorial 37 begin
        if (!GameManager.Instance.Player.IsTutorialShowed(TutorialConsts.TUTORIAL_37))
        {
            EventData data = new EventData("OnTutorialNeededEvent");
            data.Data["id"] = TutorialConsts.TUTORIAL_37;
            data.Data["obj"] = _sendButton.gameObject;
            GameManager.Instance.EventManager.CallOnTutorialNeededEvent(data);
        }
    }

    private void HideIfClickedOutside()
    {
        if (!RectTransformUtility.RectangleContainsScreenPoint(MyRectTransform, Input.mousePosition, GameManager.Instance.GameFlow.GetUICamera()))
        {
            Hide();
        }
    }

    /// <summary>
    /// Closes tutorial 37 first, then fades the CanvasGroup to 0 over half the hide time and
    /// deactivates; without a CanvasGroup it deactivates at once.
    /// </summary>
    public void Hide()
    {
        //tutorial 37 close
        EventData closeData = new EventData("OnTutorialCloseNeededEvent");
        closeData.Data["id"] = TutorialConsts.TUTORIAL_37;
        GameManager.Instance.EventManager.CallOnTutorialCloseNeededEvent(closeData);

        CanvasGroup cg = gameObject.GetComponent<CanvasGroup>();
        if (cg != null)
        {
            LeanTween.value(gameObject, cg.alpha, 0f, UIConsts.HIDE_TWEEN_TIME / 2)
            .setOnUpdate((float val) =>
            {
                cg.alpha = val;
            })
            .setOnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        RefreshSendButton();

        // Alpha is reset to 1 because a faded Hide leaves the CanvasGroup at 0; unlike Hide, this
        // line requires a CanvasGroup.
        gameObject.GetComponent<CanvasGroup>().alpha = 1;
        gameObject.SetActive(true);
    }

    private void EnableRewardContainer(bool state = true)
    {
        // The container is switched only when its active state differs from the requested one.
        if (state && _rewarContainer.activeSelf != state)
        {
            _rewarContainer.SetActive(true);
        }
        else if (!state && _rewarContainer.activeSelf != state)
        {
            _rewarContainer.SetActive(false);
        }
    }
}
