/*
 * A clickable slot that holds one CastleItem at a fixed offset and reports clicks through
 * SendMessage to an ancestor chosen by _cascadeLevel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DuloGames.UI;
using com.solmedor.Utils;
using UnityEngine.SceneManagement;

public class CastleSlot : MonoBehaviour
{
    public const float ITEM_X_IN_SLOT = 32f;
    public GameObject AGameObject;
    public RectTransform ATransform;

    /// <summary>
    /// Number of parent hops for the click target: 1 reaches the slot's parent, and 3 reaches the
    /// parent's grandparent.
    /// </summary>
    public int _cascadeLevel = 1;

    public CastleItem Item;

    public int X, Y;

    private Button _btn;

    private void Awake()
    {
        _btn = GetComponent<Button>();
        _btn.onClick.AddListener(() => { OnClick(); });
        Navigation n = _btn.navigation;
        n.mode = Navigation.Mode.None;
        _btn.navigation = n;
    }

    private void OnClick()
    {
        Transform item = this.transform.parent;
        if (_cascadeLevel > 1)
        {
            for (int i = 1; i < _cascadeLevel; ++i)
            {
                item = item.parent;
            }
        }

        // SendMessage calls OnSlotClicked on every script of that ancestor and, with its default
        // options, logs an error if none of them has it.
        item.SendMessage("OnSlotClicked", this);
    }

    public void SetItem(CastleItem item, bool force)
    {
        Item = item;
        Item.Unselect();
        Item.ToNormalForce();
        Item.AGameObject.SetActive(true);
        if (force)
        {
            Item.ATransform.SetParent(ATransform, false);
            Item.ATransform.anchoredPosition = new Vector3(ITEM_X_IN_SLOT, 0.0f, 0.0f);
        }
        else
        {
            // Keeping the world position lets MoveToCenter animate from where the item was,
            // instead of jumping to the slot.
            Item.ATransform.SetParent(ATransform, true);
            Item.MoveToCenter();
        }
    }
}
