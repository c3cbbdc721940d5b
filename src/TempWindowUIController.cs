/*
 * Holds a window whose Start disables the PopupTrigger on its MapButtonHome child; the home button
 * goes to the main menu scene, and Show only snaps it to the stop position.
 */
using UnityEngine;

public class TempWindowUIController : BaseUIController
{
    GameObject _homeButton; 
    void Start()
    {
        _homeButton = transform.Find("MapButtonHome").gameObject;
        _homeButton.transform.GetComponent<PopupTrigger>().enabled = false;        
    }

    public void MapButtonHomeOnClick()
    {
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
    }

    public override void Show()
    {
        gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
    }
}
