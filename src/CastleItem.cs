/*
 * Animates one castle puzzle item with LeanTween: AGroup alpha marks selection, GoldGroup and
 * DarkGroup alphas fade between highlighted, dimmed and normal looks, and the object slides to the
 * slot's item offset. CastleSlot.SetItem calls Unselect and ToNormalForce before placing an item,
 * so every placement starts from the normal look.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DuloGames.UI;
using com.solmedor.Utils;
using UnityEngine.SceneManagement;

public class CastleItem : MonoBehaviour
{
    private const float UNHIGHLIGHT_ALPHA = 0.5f;
    /// <summary>
    /// Seconds for a full 0-to-1 fade; each fade scales it by the alpha distance still left to
    /// cover.
    /// </summary>
    private const float HIGHLIGHTING_TIME = 0.2f;
    private const float SELECTION_ALPHA = 0.5f;
    private const float MOVE_TIME = 0.2f;
    public GameObject AGameObject;
    public RectTransform ATransform;
    public CanvasGroup AGroup;
    public CanvasGroup GoldGroup;
    public CanvasGroup DarkGroup;
    public int Id;
    
    public void Select()
    {
        // Cancelling all tweens on AGameObject also stops a running MoveToCenter slide wherever
        // the item is at that moment.
        LeanTween.cancel(AGameObject);
        AGroup.alpha = SELECTION_ALPHA;
    }

    public void Unselect()
    {
        LeanTween.cancel(AGameObject);
        AGroup.alpha = 1.0f;
    }

    public void MoveToCenter()
    {
        LeanTween.moveLocal(AGameObject, new Vector3(CastleSlot.ITEM_X_IN_SLOT, 0.0f, 0.0f), MOVE_TIME);
    }

    public void Highlight()
    {
        LeanTween.cancel(GoldGroup.gameObject);
        LeanTween.cancel(DarkGroup.gameObject);
        // Scaling by the remaining distance keeps the fade speed the same from any start: gold at
        // 0.4 reaches 1 in (1 - 0.4) * 0.2 = 0.12 s.
        LeanTween.
            value(GoldGroup.gameObject, GoldGroup.alpha, 1.0f, (1.0f - GoldGroup.alpha) * HIGHLIGHTING_TIME).
            setOnUpdate((float val) => { GoldGroup.alpha = val; });
        LeanTween.
            value(DarkGroup.gameObject, DarkGroup.alpha, 1.0f, (1.0f - DarkGroup.alpha) * HIGHLIGHTING_TIME).
            setOnUpdate((float val) => { DarkGroup.alpha = val; });
    }

    public void Unhighlight()
    {
        LeanTween.cancel(GoldGroup.gameObject);
        LeanTween.cancel(DarkGroup.gameObject);
        LeanTween.
            value(GoldGroup.gameObject, GoldGroup.alpha, 0.0f, GoldGroup.alpha * HIGHLIGHTING_TIME).
            setOnUpdate((float val) => {
                GoldGroup.alpha = val;
            });
        // Abs is needed because the dark group can start above or below 0.5; from 1 the fade takes
        // 0.5 * 0.2 = 0.1 s.
        LeanTween.
            value(DarkGroup.gameObject, DarkGroup.alpha, UNHIGHLIGHT_ALPHA, Mathf.Abs(UNHIGHLIGHT_ALPHA - DarkGroup.alpha) * HIGHLIGHTING_TIME).
            setOnUpdate((float val) => {
                DarkGroup.alpha = val;
            });
    }

    public void ToNormal()
    {

        LeanTween.cancel(GoldGroup.gameObject);
        LeanTween.cancel(DarkGroup.gameObject);
        LeanTween.
            value(GoldGroup.gameObject, GoldGroup.alpha, 0.0f, GoldGroup.alpha * HIGHLIGHTING_TIME).
            setOnUpdate((float val) => { GoldGroup.alpha = val; });
        LeanTween.
            value(DarkGroup.gameObject, DarkGroup.alpha, 1.0f, (1.0f - DarkGroup.alpha) * HIGHLIGHTING_TIME).
            setOnUpdate((float val) => { DarkGroup.alpha = val; });
    }

    public void ToNormalForce()
    {
        // Sets the normal look at once with no tween, as SetItem needs when it places an item.
        GoldGroup.alpha = 0.0f;
        DarkGroup.alpha = 1.0f;
    }

}
