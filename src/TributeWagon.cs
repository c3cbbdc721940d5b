/*
 * The tribute wagon in the village, set by OnSetTributeWagonStateEvent (Data["state"], a
 * WagonState) from TributeUIController: hidden while no tribute is due, standing empty while the
 * tribute's items are still missing, standing loaded once they are all collected, and driving off
 * when the tribute is sent - it rolls _driveOffset away over _driveTime seconds, then hides and
 * goes back to its place for the next tribute.
 */
using UnityEngine;

public class TributeWagon : MonoBehaviour
{
    public enum WagonState
    {
        Invisible,
        NoItems,
        WithItems,
        Drive
    }

    [SerializeField] private GameObject _wagon;
    [SerializeField] private GameObject _cargo;
    [SerializeField] private Vector3 _driveOffset = new Vector3(-8f, 0f, 0f);
    [SerializeField] private float _driveTime = 3f;

    private Vector3 _startPosition;

    private void Awake()
    {
        _startPosition = _wagon.transform.localPosition;
        EventManager.OnSetTributeWagonStateEvent += OnSetTributeWagonState;
    }

    private void OnDestroy()
    {
        EventManager.OnSetTributeWagonStateEvent -= OnSetTributeWagonState;
    }

    private void OnSetTributeWagonState(EventData e)
    {
        WagonState state = (WagonState)e.Data["state"];

        LeanTween.cancel(_wagon);
        _wagon.transform.localPosition = _startPosition;
        _wagon.SetActive(state != WagonState.Invisible);
        _cargo.SetActive(state == WagonState.WithItems || state == WagonState.Drive);

        if (state == WagonState.Drive)
        {
            LeanTween.moveLocal(_wagon, _startPosition + _driveOffset, _driveTime).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
            {
                _wagon.SetActive(false);
                _wagon.transform.localPosition = _startPosition;
            });
        }
    }
}
