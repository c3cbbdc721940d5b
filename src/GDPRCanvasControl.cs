/*
 * Shows a panel and opens two localized links on request. On acceptance it hides the panel and
 * passes true to the callback stored by Show, so Show must run first.
 */
using System;
using UnityEngine;

public class GDPRCanvasControl : MonoBehaviour
{
    [SerializeField] private GameObject GDPRObject;

    private Action<bool> _callback;

    public void Show(Action<bool> callback)
    {
        GDPRObject.SetActive(true);
        _callback = callback;
    }

    public void ButtonTOSOnClick()
    {
        Application.OpenURL(Localer.GetText("UI.GDPR.LinkTOS"));
    }

    public void ButtonPPOnClick()
    {
        Application.OpenURL(Localer.GetText("UI.GDPR.LinkPP"));
    }

    public void AcceptOnClick()
    {
        GDPRObject.SetActive(false);
        _callback.Invoke(true);
    }
}
