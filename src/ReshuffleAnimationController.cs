/*
 * Shows the reshuffle text for two seconds and then hides it: Show starts a coroutine that calls
 * base.Show, waits, and calls Hide.
 */
using System.Collections;
using UnityEngine;
using LineX.EventController;

public class ReshuffleAnimationController : BaseUIController
{
    public override bool OpenForm(EventData e)
    {
        TryRescale();
        return true;
    }

    private void Enable()
    {

    }

    private void Disable()
    {

    }

    public override void Show()
    {
        StartCoroutine(AnimateReshuffleText());
    }

    private IEnumerator AnimateReshuffleText()
    {
        // base.Show runs inside the coroutine, so showing and the timed hide stay one sequence.
        base.Show();
        yield return new WaitForSeconds(2);
        Hide();
    }

    private void Start()
    {
        ReInit();
        // ReInit runs first, then the object is deactivated so it starts hidden.
        gameObject.SetActive(false);
    }

    public override void ReInit()
    {
        base.ReInit();
    }
}
