/*
 * Switches a tab between its selected and normal look. Selecting moves the tab last among its
 * siblings so it draws on top of the others, while normal moves it first; both resize the image to
 * its sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopTab : MonoBehaviour
{

    public Sprite NormalSprite;
    public Sprite SelectedSprite;

    public Image BackImage;


    public void SetSelectedState()
    {
        transform.SetAsLastSibling();
        BackImage.sprite = SelectedSprite;
        BackImage.SetNativeSize();
    }

    public void SetNormalState()
    {
        transform.SetAsFirstSibling();
        BackImage.sprite = NormalSprite;
        BackImage.SetNativeSize();
    }

}
