/*
 * Handles the village menu buttons: switching to the main menu scene, opening the inventory form
 * while closing tutorial 16, and toggling the panels in or out through global events chosen by the
 * SlideInOutRectTransform state. While the panels are out, Update treats any press or touch as a
 * toggle back in unless ignoreMouseClick is set.
 */
using UnityEngine;

public class VillageMenuUIController : BaseUIController {

	SlideInOutRectTransform _slideInOut;

	/// <summary>
	/// When true, presses while the panels are slid out do not bring them back.
	/// </summary>
	public bool ignoreMouseClick = false;

	// Use this for initialization
	void Start () {
		//Сохраняем сюда ссылку на анимацию
		_slideInOut = gameObject.GetComponent <SlideInOutRectTransform>();
	}

	public void ButtonMenuOnClick(){
		Singleton<GameManager>.Instance.GameFlow.TransitToScene( UIConsts.SCENE_ID.MAINMENU );
	}

	public void ButtonInventoryOnClick(){
		EventData eData = new EventData("OnOpenFormNeededEvent");
		eData.Data ["form"] = UIConsts.FORM_ID.INVENTORY;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eData);

		// Opening the inventory also dismisses tutorial 16.
		EventData eData1 = new EventData ("OnTutorialCloseNeededEvent");
		eData1.Data ["id"] = TutorialConsts.TUTORIAL_16;
		Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent (eData1);
	}

	public void ButtonEyeBallOnClick(){
		if (Singleton<GameManager>.Instance.GameFlow.IsSomeWindow ()) {
			return;
		}

		// Without a SlideInOutRectTransform on this object the button does nothing.
		if (_slideInOut != null) {

			if( _slideInOut.SlidedOut )
			{
				Singleton<GameManager>.Instance.EventManager.CallOnSlideInPanelsEvent(null);
			}
			else
			{
				Singleton<GameManager>.Instance.EventManager.CallOnSlideOutPanelsEvent(null);
			}
		}
	}

	void Update()
	{
		if (_slideInOut != null && _slideInOut.SlidedOut && !ignoreMouseClick ) {
			// A held button also counts, so this fires every frame until SlidedOut clears.
			if( Input.touchCount > 0 || Input.GetMouseButton( 0 ) )
			{
				ButtonEyeBallOnClick();
			}
		}
	}

}
