/*
 * Moves a marker along a vertical meter on cave levels. Each event gives a fraction from 0 to 1,
 * which is turned into a local Y between StartMarkerY and EndMarkerY. The "MoveToBotoom" key
 * instead sends the marker to BottomCavePositionY over 3 s. Start polls every 0.5 s for
 * initialized board data, and on other level types the meter destroys itself.
 */
using UnityEngine;

public class CaveMeter : MonoBehaviour
{
    public float StartMarkerY;
    public float EndMarkerY;
    public float BottomCavePositionY;
    public GameObject Marker;

    void Awake()
    {
        EventManager.OnCaveMarkerPositionChangedEvent += OnCaveMarkerPositionChangedEvent;
    }

    private void OnDestroy()
    {
        EventManager.OnCaveMarkerPositionChangedEvent -= OnCaveMarkerPositionChangedEvent;
    }
    private void OnCaveMarkerPositionChangedEvent(EventData e)
    {
        // The bottom move takes priority; "Position" and "Animated" are not read in that case.
        if (e.Data.ContainsKey("MoveToBotoom"))
        {
            LeanTween.cancel(Marker);
            LeanTween.moveLocalY(Marker, BottomCavePositionY, 3f);
            return;
        }
        // Both entries must hold a boxed float and a boxed bool, or the casts throw.
        float percentFinish = (float)e.Data["Position"];
        bool animated = (bool)e.Data["Animated"];
        UpdatePosition(percentFinish, animated);
    }

    private void TryInit()
    {
        if ((GameManager.Instance.Player.MatchBoardData != null) && (GameManager.Instance.Player.MatchBoardData.Initialized))
            Init();
        else
            Invoke("TryInit", 0.5f);
    }

    private void Init()
    {
        if (GameManager.Instance.Player.MatchBoardData.LevelType != LevelType.Cave)
        {
            Destroy(gameObject);
            return;
        }
        UpdatePosition(0f, false);
    }

    // Use this for initialization
    void Start()
    {
        TryInit();
    }

    private void UpdatePosition(float percent, bool animated)
    {
        Vector3 markerPos = Marker.transform.localPosition;
        // Lerp clamps the fraction to 0 to 1, e.g. 0.25 between 100 and 500 gives 200.
        markerPos.y = Mathf.Lerp(StartMarkerY, EndMarkerY, percent);
        // Cancelling first stops an older move from fighting the new one. The non-animated case
        // still uses a 0.01 s tween rather than setting the position directly.
        LeanTween.cancel(Marker);
        LeanTween.moveLocalY(Marker, markerPos.y, animated ? 1.0f : 0.01f);
    }
}
