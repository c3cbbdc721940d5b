/*
 * Lets the shop point one ScrollRect at different content. Init stores the owning
 * ShopUIController, and SetContent replaces the RectTransform that the ScrollRect moves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopScrollRect : MonoBehaviour , IBeginDragHandler, IEndDragHandler
{
    ShopUIController _shopUIController;
    public GameObject ItemsMaskObject;
    public ScrollRect AScrollRect;

    public void Init(ShopUIController suc)
    {
        _shopUIController = suc;
    }

    public void SetContent(RectTransform cont)
    {
        AScrollRect.content = cont;
    }

    public void OnBeginDrag(PointerEventData data)
    {
    }

    public void OnEndDrag(PointerEventData data)
    {
    }

    public void ScrollViewOnValueChanged(Vector2 pos)
    {
    }
}
