/*
 * Runs the credits screen: it scrolls AText up through the view and cross-fades between two images
 * every five seconds. When the scroll finishes, or on a mouse click, it goes back to the main
 * menu. InitCredits must be called first. It locks input for half a second, resets the image pair
 * and starts the scroll 0.1 s later. Locked blocks clicks early on, and it also makes sure the
 * scene transition runs only once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CreditsScript : MonoBehaviour
{    
    /// <summary>
    /// True while ImageA is the visible image of the cross-fade pair, and false while ImageB is.
    /// </summary>
    public bool IsCurrentA { get; set; }
    public bool Locked { get; set; }
    public List<Sprite> AvailableSprites;
    public TextMeshProUGUI AText;
    public Image ImageA;
    public Image ImageB;
    public int CurrentImage { get; set; }

    public virtual void InitCredits()
    {
        Locked = true;
        Invoke("Unlock", 0.5f);
        IsCurrentA = true;
        CurrentImage = 0;
        Helpers.SetAlpha(ImageB.gameObject, 0f);        
        ImageB.sprite = AvailableSprites[CurrentImage];
        ImageA.sprite = AvailableSprites[CurrentImage];

        Invoke("StartText", 0.1f);
    }

    private void StartText()
    {
        // The start position puts the text's centre half its height below the bottom edge of the
        // design resolution, so the whole block begins below the view. The target adds the text
        // height plus the screen height, so the block ends fully above the view. The scroll moves
        // 60 units per second; a text 1200 high takes 20 s.
        float height = AText.transform.GetComponent<RectTransform>().sizeDelta.y;
        var h = -(height / 2f) - (UIConsts.DESIGN_RESOLUTION.y / 2f);
        var startPos = new Vector3(0, h, 0);
        AText.transform.localPosition = startPos;

        var resetPos = new Vector3(0, h + height + UIConsts.DESIGN_RESOLUTION.y, 0);
        float time = height / 60;
        LeanTween.moveLocal(AText.gameObject, resetPos, time);
        // The close is timed to the end of the scroll, and the first image change comes 5 s in.
        Invoke("CloseCredits", time);
        Invoke("ChangeImage", 5f);
    }

    private void Unlock()
    {
        Locked = false;
    }

    protected virtual void UpdateInput()
    {
        if (Input.GetMouseButtonUp(0))
            CloseCredits();
    }

    /// <summary>
    /// Does nothing while Locked, which covers the first half second and any second call after the
    /// transition has started.
    /// </summary>
    private void CloseCredits()
    {
        if (!Locked)
        {
            Locked = true;
            Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
        }
    }

    /// <summary>
    /// The index cycles through AvailableSprites. The hidden image gets the next sprite and fades
    /// in over one second while the visible one fades out. The roles then swap and the method
    /// schedules itself again 5 s later.
    /// </summary>
    private void ChangeImage()
    {
        LeanTween.cancel(ImageA.gameObject);
        LeanTween.cancel(ImageB.gameObject);
        CurrentImage++;
        if (CurrentImage >= AvailableSprites.Count)
        {
            CurrentImage = 0;
        }

        if (!IsCurrentA)
        {
            ImageA.sprite = AvailableSprites[CurrentImage];
            ImageA.CrossFadeAlpha(1f, 1f, false);
            ImageB.CrossFadeAlpha(0f, 1f, false);
        }
        else
        {
            ImageB.sprite = AvailableSprites[CurrentImage];
            ImageB.CrossFadeAlpha(1f, 1f, false);
            ImageA.CrossFadeAlpha(0f, 1f, false);
        }

        IsCurrentA = !IsCurrentA;
        Invoke("ChangeImage", 5f);
    }

    void Update()
    {
        // Clicks are polled only once Unlock has run.
        if (!Locked)
        {
            UpdateInput();
        }
    }
}
