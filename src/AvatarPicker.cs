/*
 * A carousel picker that steps through Sprites in a loop, sliding the new avatar in on ImageA
 * while ImageB carries the old one out. ResetPicker snaps back to index 0 with no animation. The
 * left and right handlers share one slide sequence, and _canSlide lets only one slide run at a
 * time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AvatarPicker : MonoBehaviour
{
    private const float SLIDE_SPEED = 0.2f;
    
    public float AvatarSize;
    public int AvatarId;
    public Image ImageA;
    public Image ImageB;

    /// <summary>
    /// Cleared when a slide starts and set again when ImageB's tween completes or the picker is
    /// reset, so clicks during a slide are ignored.
    /// </summary>
    private bool _canSlide;
    
    public List<Sprite> Sprites;

    public void ResetPicker()
    {
        SetAvatarForce(0);
    }

    /// <summary>
    /// Stops any running tweens, parks ImageB off to the lower left and centres ImageA showing
    /// Sprites[id], then unlocks sliding.
    /// </summary>
    private void SetAvatarForce(int id)
    {
        AvatarId = id;

        LeanTween.cancel(ImageA.gameObject);
        LeanTween.cancel(ImageB.gameObject);

        ImageB.transform.localPosition = new Vector3(-AvatarSize, -AvatarSize, 0);
        ImageA.transform.localPosition = Vector3.zero;

        ImageA.sprite = Sprites[AvatarId];

        _canSlide = true;
    }

    public void ToLeftOnClick()
    {
        if (!_canSlide)
            return;
        _canSlide = false;
        
        // Wraps below zero to the last sprite; with 4 sprites, id 0 becomes 3.
        AvatarId--;
        if(AvatarId<0)
        {
            AvatarId = Sprites.Count - 1;
        }

        // ImageB takes the old sprite at the centre, and ImageA starts one AvatarSize to the right
        // with the new sprite; both then move left together.
        ImageB.sprite = ImageA.sprite;
        ImageB.transform.localPosition = Vector3.zero;

        ImageA.sprite = Sprites[AvatarId];
        ImageA.transform.localPosition = new Vector3(AvatarSize, 0, 0);

        LeanTween.moveLocalX(ImageA.gameObject, 0, SLIDE_SPEED);
        LeanTween.moveLocalX(ImageB.gameObject, -AvatarSize, SLIDE_SPEED).setOnComplete(() =>
        {
            _canSlide = true;
        });
    }

    public void ToRightOnClick()
    {
        if (!_canSlide)
            return;
        _canSlide = false;
        
        AvatarId++;
        // Wraps past the end to 0; with 4 sprites, id 3 becomes 0.
        if (AvatarId >= Sprites.Count)
        {
            AvatarId = 0;
        }
        
        ImageB.sprite = ImageA.sprite;
        ImageB.transform.localPosition = Vector3.zero;

        ImageA.sprite = Sprites[AvatarId];
        ImageA.transform.localPosition = new Vector3(-AvatarSize, 0, 0);

        LeanTween.moveLocalX(ImageA.gameObject, 0, SLIDE_SPEED);
        LeanTween.moveLocalX(ImageB.gameObject, AvatarSize, SLIDE_SPEED).setOnComplete(() =>
        {
            _canSlide = true;
        });
    }
}
