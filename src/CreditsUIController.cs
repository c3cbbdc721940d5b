/*
 * Runs the credits screen. It fits the shared canvas scaler to the screen's aspect ratio and then
 * starts the credits content. It shows and hides by moving its RectTransform between two fixed
 * positions rather than by toggling active state.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsUIController : BaseUIController
{
	private void Start()
	{
		RescaleUI();
		ReInit();
		base.transform.Find("Credits").GetComponent<CreditsScript>().InitCredits();
	}

	private void RescaleUI()
	{
		CanvasScaler component = base.transform.root.Find("/UICanvas").GetComponent<CanvasScaler>();
		// A screen narrower than the design aspect ratio gets matchWidthOrHeight 1 (scale by
		// height); any other screen gets 0 (scale by width).
		if (Screen.width / (float)Screen.height < UIConsts.DESIGN_RESOLUTION.x / UIConsts.DESIGN_RESOLUTION.y)
		{
			component.matchWidthOrHeight = 1f;
		}
		else
		{
			component.matchWidthOrHeight = 0f;
		}
	}

	public override void Show()
	{
		GameObject.Find("UICanvas").GetComponent<Canvas>().pixelPerfect = false;
		base.gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
	}

	public override void Hide()
	{
		base.gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
		GameObject.Find("UICanvas").GetComponent<Canvas>().pixelPerfect = false;
	}

	public override void ReInit()
	{
		base.ReInit();
	}
}
