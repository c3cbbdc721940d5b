/*
 * Plays a one-shot feather effect that scales and fades in with a sound, fades out after 2.5
 * seconds, and then destroys itself.
 */
using UnityEngine;

public class PhoenixFeatherEffect :MonoBehaviour
{
    public CanvasGroup Group;

    void Start()
    {
        gameObject.name = "PhoenixFeatherEffect";
        transform.localScale = new Vector3(0,0,1);
        LeanTween.scale(gameObject.gameObject, new Vector3(1, 1, 1), 0.5f);
        Group.alpha = 0;
        Helpers.FadeInCanvasGroup(gameObject, Group, 0.4f);
        Invoke("HideEffect", 2.5f);
        MusicManager.playSound("phoenix_feather_use");
    }

    private void HideEffect()
    {
        Helpers.FadeOutCanvasGroup(gameObject, Group, 0.5f);
        // The 0.6-second delay lets the 0.5-second fade finish first.
        Destroy(gameObject.gameObject, 0.6f);
    }
}
