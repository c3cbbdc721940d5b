/*
 * A floating "+count" popup with an item sprite. StartAnimation fills it in and starts a coroutine
 * that raises it for one second, fades it out over half a second and destroys it.
 */
using TMPro;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class ResourcePotPopup : MonoBehaviour
{

    public TextMeshProUGUI CounterText;
	public Image PotImage;

    void Start()
    {

    }

    public void StartAnimation(string itemName, int count)
    {
        string potImageFullName = string.Format("{0}.png", itemName);

		Sprite sprite = Singleton<GameManager>.Instance.PrefabsCache.GetItemSprite(itemName);
		PotImage.sprite = sprite;
		PotImage.preserveAspect = true;
		CounterText.text = string.Format("+{0}", count);

		StartCoroutine(StartPopupAnimationCoroutine());
    }

    IEnumerator StartPopupAnimationCoroutine()
    {
        // Both tweens move to fixed local Y values: the popup to 50, and its text to 100 within
        // it.
        LeanTween.moveLocalY(gameObject, 50, 1).setEase(LeanTweenType.easeInOutSine);
        LeanTween.moveLocalY(CounterText.gameObject, 100, 1).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(1f);

        CanvasGroup canvasGroup = gameObject.GetComponent<CanvasGroup>();
        LeanTween.value(
            gameObject,
            1f,
            0f,
            .5f)
        .setOnUpdate((float val) =>
        {
            canvasGroup.alpha = val;
        });

          // Destroy is delayed by 1 s, which lets the 0.5 s fade finish, so the popup lasts about
          // two seconds.
          Destroy(gameObject, 1f);
    }

}
