/*
 * Asks the player for a review: two buttons open the external links held in Consts and set the
 * player's review_game_window flag before closing, and "No" only closes.
 */
using UnityEngine;
using LineX.EventController;

public class ReviewGameWindowUIController : BaseUIController
{

    public override bool OpenForm(EventData e)
    {
        return true;
    }

    public override void Hide()
    {
        base.Hide();
    }

    private void ButtonReviewOnClick()
    {
        // The flag is set before the link opens; the "No" button leaves it unset.
        Singleton<GameManager>.Instance.Player.review_game_window = true;
        Application.OpenURL(Consts.MELDAZO_FEEDBACK_URL);
        Hide();
    }

    private void ButtonNoOnClick()
    {
        Hide();
    }

    private void ButtonFeedbackOnClick()
    {
        Singleton<GameManager>.Instance.Player.review_game_window = true;
        Application.OpenURL(Consts.MELDAZO_SUPPROT_EMAIL);
        Hide();
    }
}
