/*
 * Shows the compass only when the player owns the compass upgrade, and exposes a lazily cached
 * RectTransform.
 */
using UnityEngine;

public class MiniMapController : MonoBehaviour {

    public GameObject compas;

    private RectTransform _rectTransform;
    /// <summary>
    /// Fetches the component on first read and reuses it afterward.
    /// </summary>
    private RectTransform myRect
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = gameObject.GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
        set
        {
            _rectTransform = value;
        }
    }
    void Start () {

        compas.SetActive(Singleton<GameManager>.Instance.Player.UpgradeCompass);
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
