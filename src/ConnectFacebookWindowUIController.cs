/*
 * Runs the login-type choice window. It listens for the result of a social-network login, shows an
 * error text on failure, and on success or on guest play raises MainLoginTypeWindowClosed with
 * "FB" or "Guest" before hiding.
 */
using UnityEngine;

public class ConnectFacebookWindowUIController : BaseUIController
{
	protected override void Awake()
	{
		base.Awake();
		// Subscribed in Awake and removed in OnDestroy, so the handler lives exactly as long as
		// the object.
		EventManager.OnFacebookLoginClosed += OnFacebookLoginClosed;
		// Non-dynamic instances start inactive until OpenForm activates them.
		if (!Dynamic)
		{
			base.gameObject.SetActive(false);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		EventManager.OnFacebookLoginClosed -= OnFacebookLoginClosed;
	}

	private GameObject GetErrorText()
	{
		return base.gameObject.transform.Find("ConnectFacebookWindow").Find("ErrorText").gameObject;
	}

	private void OnFacebookLoginClosed(EventData e)
	{
		// Only the exact string "Fail" counts as failure. Any other Result hides the error and
		// closes with "FB". A non-string Result makes the cast throw.
		if ((string)e.Data["Result"] == "Fail")
		{
			GetErrorText().SetActive(value: true);
			return;
		}
		GetErrorText().SetActive(value: false);
		HideWithResult("FB");
	}

	public override bool OpenForm(EventData e)
	{
		base.gameObject.SetActive(value: true);
		return true;
	}

	public override void Show()
	{
		base.Show();
	}

	public void PlayFacebookOnClick()
	{
		// With no network, asks the form system through the shared event bus for an information
		// dialog showing a localized message.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			EventData eventData = new EventData("OnOpenFormNeededEvent");
			eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
			eventData.Data["type"] = "information_dialog";
			eventData.Data["parameter"] = Localer.GetText("FB_NoConnection");
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
		}
		else
		{
			// The sign-in answers here: never signed in.
			EventData loginData = new EventData("OnFacebookLoginClosed");
			loginData.Data["Result"] = "Fail";
			Singleton<GameManager>.Instance.EventManager.CallOnFacebookLoginClosed(loginData);
		}
	}

	public void PlayGuestOnClick()
	{
		HideWithResult("Guest");
	}

	private void HideWithResult(string result)
	{
		// Listeners read Result to learn which path was chosen; the event is raised before Hide
		// runs.
		EventData eventData = new EventData("MainLoginTypeWindowClosed");
		eventData.Data["Result"] = result;
		Singleton<GameManager>.Instance.EventManager.CallOnMainLoginTypeWindowClosed(eventData);
		Hide();
	}
}
