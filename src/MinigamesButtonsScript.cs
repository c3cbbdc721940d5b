/*
 * Holds the parts of the minigame form that MiniGameUIController works with: the instructions
 * window (its "Text" child shows the game's instructions), the banner for a win or a loss, the
 * skip confirmation window and the four buttons under the board.
 */
using UnityEngine;

public class MinigamesButtonsScript : MonoBehaviour
{
    public RectTransform instructionsWindow;
    public RectTransform notificationAnim1;
    public RectTransform skipWindow;
    public RectTransform buttonInstructions;
    public RectTransform buttonReset;
    public RectTransform buttonSkip;
    public RectTransform buttonClose;
}
