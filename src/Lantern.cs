/*
 * Keeps the lantern only on cave levels and stays subscribed to the final cave animation event
 * while it exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class Lantern : MonoBehaviour
{
    private GameObject _lanternFader;

    private void Awake()
    {
        EventManager.OnPlayFinalCaveAnimation += OnPlayFinalCaveAnimation;
    }

    private void OnDestroy()
    {
        EventManager.OnPlayFinalCaveAnimation -= OnPlayFinalCaveAnimation;
    }

    // Use this for initialization
    void Start()
    {
        _lanternFader = null;

        // Destroying the object also runs OnDestroy, which drops the subscription.
        if (Singleton<GameManager>.Instance.Player.MatchBoardData.LevelType != LevelType.Cave)
        {
            Destroy(gameObject);
        }
    }

    private void OnPlayFinalCaveAnimation(EventData e)
    {
    }
}
