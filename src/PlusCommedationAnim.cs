/*
 * Floats the container up to local y 110 over 4.5 s while fading it in. At 3.3 s it fades out over
 * 0.5 s, and the object is destroyed 0.6 s later.
 */
using UnityEngine;

public class PlusCommedationAnim : MonoBehaviour {

    public GameObject AContainer;
    public void PlayAnimation()
    {
        LeanTween.moveLocalY(AContainer, 110f, 4.5f);
        CanvasGroup CG = AContainer.GetComponent<CanvasGroup>();
        CG.alpha = 0;
        Helpers.FadeInCanvasGroup(AContainer, CG, 0.2f, true); 

      
        // Invoke looks Hide up by name, so renaming that method breaks the call.
        Invoke("Hide", 3.3f);
    }

    void Hide()
    {
        
        CanvasGroup CG = AContainer.GetComponent<CanvasGroup>();
        Helpers.FadeOutCanvasGroup(AContainer, CG, 0.5f, false); 
        Destroy(gameObject, 0.6f);
    }
}
