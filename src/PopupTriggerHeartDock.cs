/*
 * Extends the popup trigger with a second, vertical popup, built from a prefab the first time it
 * is needed. ShowPopup uses the vertical popup while the player has fewer than the maximum lives
 * and the base popup otherwise. HidePopup closes both, since either one may be the open one.
 */
using UnityEngine;

public class PopupTriggerHeartDock :PopupTrigger
{
    public UnityEngine.Object PopupPrefabVertical;
    public GameObject PopupVertical;
    public string TextIdVertical;
    protected override void ShowPopup()
    {
        // Sets the hover state before any popup is touched.
        _isOver = true;
        CheckPopupVertical();
        DontUpdatepos = false;
        if(Singleton<GameManager>.Instance.Player.Lives<Consts.MAX_LIVES_COUNT)
            PopupVertical.GetComponent<AutosizedPopup>().ShowPopup();
        else
            Popup.GetComponent<AutosizedPopup>().ShowPopup();
    }
    
    /// <summary>
    /// Creates the vertical popup only once and reuses it afterwards.
    /// </summary>
    private void CheckPopupVertical()
    {
        if (PopupVertical == null)
        {
            PopupVertical = (GameObject) Instantiate(PopupPrefabVertical);
            if (_parentForPopup != null)
            {
                // With false the prefab keeps its local layout under the given parent.
                PopupVertical.transform.SetParent(_parentForPopup, false);
            }
            else
            {
                Transform currParent = transform;
                // Walks up ParentForPopupCascade levels: 2 gives the grandparent, and 0 keeps the
                // trigger itself.
                for (int i = 0; i < ParentForPopupCascade; i++)
                {
                    currParent = currParent.parent;
                }
                PopupVertical.transform.SetParent(currParent);
            }
            if (CanvasLayer != "")
            {
                // An override-sorting canvas lets the popup draw in the named layer, above its
                // parents.
                Canvas canvas = PopupVertical.AddComponent<Canvas>();
                canvas.overrideSorting = true;
                canvas.sortingLayerName = CanvasLayer;
                canvas.sortingOrder = CanvasSortingOrder;
            }
            PopupVertical.transform.SetAsLastSibling();
            // Forced hidden right away so that it only appears when ShowPopup is called.
            PopupVertical.GetComponent<AutosizedPopup>().HidePopupForce();
            PopupVertical.GetComponent<AutosizedPopup>().SetText(Localer.GetText(TextIdVertical));
        }
    }

    public override void HidePopup()
    {
        _isOver = false;
        CheckPopupVertical();
        DontUpdatepos = false;
        PopupVertical.GetComponent<AutosizedPopup>().HidePopup();
        Popup.GetComponent<AutosizedPopup>().HidePopup();
    }
    
}
