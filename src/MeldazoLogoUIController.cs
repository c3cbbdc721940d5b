/*
 * Opens the Facebook and Instagram pages stored in Consts through Application.OpenURL when the
 * matching buttons are clicked.
 */
using UnityEngine;

public class MeldazoLogoUIController : MonoBehaviour
{
    void Start()
    {
    }

    public void FacebookButtonOnClick()
    {
        Application.OpenURL(Consts.FACEBOOK_URL);
    }

    public void InstagramButtonOnClick()
    {
        Application.OpenURL(Consts.INSTAGRAM_URL);
    }
}
