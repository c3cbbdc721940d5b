/*
 * Turns HighlightImage on when the pointer enters a button and off when it leaves.
 */
using UnityEngine;

public class ButtonsHighlight : MonoBehaviour
{
    public GameObject HighlightImage;

    public void OnEnterButton()
    {
        HighlightImage.SetActive(true);
    }

    public void OnLeaveButton()
    {
        HighlightImage.SetActive(false);
    }
}
