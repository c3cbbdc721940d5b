/*
 * Shows one inventory item as an icon, a count label and a hover pop-up with the item's localized
 * description. InitSlot must run first, because it finds the Icon and Text children and the
 * PopupTrigger that the other methods use. AddPopUp then creates the pop-up once and hands it to
 * the trigger. RefillSlot sets the type, sprite and count, hides the pop-up, decides whether the
 * count label shows and rewrites the pop-up text through ReInit. Refill item counts are read from
 * the GameManager player rather than passed in.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InventorySlot : MonoBehaviour
{
    private const float SHOW_HIDE_SPEED = 0.2f;

    public TextMeshProUGUI Text
    {
        get;
        set;
    }

    public Image Icon
    {
        get;
        set;
    }

    public GameObject InventoryPopupPrefab;

    public GameObject Popup
    {
        get;
        set;
    }

    public PopupTrigger Trigger;

    protected GameData.ItemType _type;

    public GameData.ItemType ItemType
    {
        get
        {
            return _type;
        }
    }

    private Transform Canvas
    {
        get
        {
            return transform.root.Find("/UICanvas");
        }
    }
    
    public GameData.ItemType Type
    {
        get
        {
            return _type;
        }
    }

    /// <summary>
    /// Looks up the root-level "/UICanvas" object on each access and converts the slot's world
    /// position into its local space. Returns Vector3.zero when no such object exists.
    /// </summary>
    public Vector3 InverseTransformPoint()
    {
        Vector3 point;
        if (Canvas != null)
        {
            point = Canvas.InverseTransformPoint(transform.position);
        }
        else
        {
            point = Vector3.zero;
        }
        return point;
    }

    public void InitSlot()
    {
        Icon = transform.Find("Icon").GetComponent<Image>();
        Text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        
        _type = GameData.ItemType.None;

        Trigger = GetComponent<PopupTrigger>();
    }

    public void AddPopUp()
    {
        if (Popup == null)
        {
            // The pop-up is placed three levels up the hierarchy at local origin and hidden at
            // once. Later calls do nothing while Popup is set, so the trigger is wired only once.
            Popup = Instantiate(InventoryPopupPrefab, transform.parent.parent.parent, false);
            Popup.transform.localPosition = Vector3.zero;
            Popup.GetComponent<AutosizedPopup>().HidePopupForce();

            Trigger.SetPopupPrefab(InventoryPopupPrefab);
            Trigger.SetPopup(Popup);

            Trigger.SetActive(true);
            Trigger.enabled = true;
        }
    }
    
    public GameData.ItemType GetItemType()
    {
        return _type;
    }

    public void SetItemType(string type)
    {
        // Only the two refill types show their count here, read from the player's data. For other
        // types the label is left unchanged.
        _type = GameData.GetInventoryItemFromString(type);

        if (_type == GameData.ItemType.refill_powerup ||
            _type == GameData.ItemType.refill_timer)
        {
            Text.text = Singleton<GameManager>.Instance.Player.GetItemsCount(_type).ToString();
            Text.gameObject.SetActive(true);
        }
    }

    public void RefreshCounter()
    {
        Text.text = Singleton<GameManager>.Instance.Player.GetItemsCount(_type).ToString();
    }

    public void RefillSlot(GameData.ItemType atype, int count, Sprite sprite)
    {
        _type = atype;
        // Cancels any running pop-up tween and zeroes its alpha, so the old item's description is
        // not visible while the slot changes.
        HidePopupForce();

        if (_type == GameData.ItemType.None)
        {
            Icon.gameObject.SetActive(false);
            Trigger.SetActive(false);
        }
        else
        {
            Icon.gameObject.SetActive(true);
            Icon.sprite = sprite;
            Text.text = count.ToString();
            Trigger.SetActive(true);
        }

        // An empty slot never shows the count. A refill type always shows it. Any other item shows
        // it only above one, so a single ordinary item shows no "1".
        SetTextActive(count);

        ReInit();
    }

    public void SetTextActive(int count )
    {
        if( _type == GameData.ItemType.None )
        {
            Text.gameObject.SetActive(false);
        }
        else
        {
            Text.gameObject.SetActive( count > 1 || _type == GameData.ItemType.refill_powerup || _type == GameData.ItemType.refill_timer );
        }
    }

    public void SetSpriteColor(Color color)
    {
        Icon.color = color;
    }

    private void HidePopupForce()
    {
        if(Popup != null)
        {
            LeanTween.cancel(Popup);
            Popup.GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    private void ReInit()
    {
        if (Popup != null)
        {
            AutosizedPopup pupTr = Popup.GetComponent<AutosizedPopup>();

            if (_type != GameData.ItemType.None)
            {
                GameData.ItemGroup group = GameData.GetGroupByType( _type );

                if (group != GameData.ItemGroup.None)
                {
                    // The pop-up text is the localized item name. When the item belongs to a
                    // group, a second line is added from the localized key "Cat_" plus the group
                    // name.
                    pupTr.SetText(Localer.GetText(_type.ToString()) + "\n" + Localer.GetText("Cat_" + group));
                } else
                {
                    pupTr.SetText(Localer.GetText(_type.ToString()));
                }
            }
            else
            {
                pupTr.SetText("");
            }
        }
    }
}
