using UnityEngine;
using UnityEngine.Events;

/*
Контроллер управляет окном подтверждения чего либо.
Отвечает за логику взаимодействия с данным контроллером,
а также UI
*/
public class ConfirmWindowBigUIController : BaseUIController
{
	private string _pCaption;
	private string _pTextYes;
	private string _pTextNo;
	private UnityAction _callbackYes;
	private UnityAction _callbackNo;
	private UIButton _buttonYes;
	private UIButton _buttonNo;
	private TMPro.TextMeshProUGUI _caption;

	/*
	Метод принимает в себя данные(EventData)
	перед открытием данного окна.
	Если же return false, то данное окно не будет открыто.
	Если return true, то будет открыто
	*/
	public override bool OpenForm(EventData e)
	{
		TryRescale();

		_pCaption		  = (string)e.Data["caption"];
		_pTextYes		  = e.Data.ContainsKey("textYes") ? (string)e.Data["textYes"] : "";
		_pTextNo		  = e.Data.ContainsKey("textNo") ? (string)e.Data["textNo"] : "";
		_callbackYes	  = e.Data.ContainsKey("callbackYes") ? (UnityAction)e.Data["callbackYes"] : null;
		_callbackNo		  = e.Data.ContainsKey("callbackNo") ? (UnityAction)e.Data["callbackNo"] : null;

		ReInit();

		return true;
	}

	void Start()
	{
		_buttonYes = transform.Find("ButtonBigYes").GetComponent<UIButton>();
		_buttonNo = transform.Find("ButtonBigNo").GetComponent<UIButton>();
		_caption = transform.Find("ConfirmWindowBigFon/CaptionText").GetComponent<TMPro.TextMeshProUGUI>();

		gameObject.SetActive(false);
	}

	//Метод переинициализации данного окна
	public override void ReInit()
	{
		base.ReInit();

		_caption.text = _pCaption;

		if (string.IsNullOrEmpty(_pTextYes))
		{
			_buttonYes.gameObject.SetActive(false);
		}
		else
		{
			_buttonYes.gameObject.SetActive(true);
			_buttonYes.Label = _pTextYes;
		}

		if (string.IsNullOrEmpty(_pTextNo))
		{
			_buttonNo.gameObject.SetActive(false);
		}
		else
		{
			_buttonNo.gameObject.SetActive(true);
			_buttonNo.Label = _pTextNo;
		}
	}

	//Кнопка подтвержения
	void ButtonBigYesOnClick()
	{
		Hide();

		if (_callbackYes != null)
			_callbackYes();
	}

	//Кнопка подтвержения
	void RaycastBlockerOnClick()
	{
		ButtonBigYesOnClick();
	}

	//Кнопка крестик
	void ButtonBigNoOnClick()
	{
		Hide();

		if (_callbackNo != null)
			_callbackNo();
	}
}
