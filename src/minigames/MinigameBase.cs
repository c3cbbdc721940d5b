/*
 * The base of every minigame board: the root component of a minigame's view, which
 * MiniGameUIController loads as a child of its form. ReloadFromData builds the board for a
 * difficulty level, RestartMinigame starts it again, SkipMinigame solves it. _completed is shared
 * by the board and its cells, which take no input once it is set. OnWinMinigame tells the form: it
 * shows the "completed" banner at once (not for a skip) and, once the board's last animations have
 * played, reaches the form's own OnWinMinigame, as the boards talk to their parent by SendMessage.
 */
using System.Collections;
using UnityEngine;

namespace minigames
{
    public abstract class MinigameBase : MonoBehaviour
    {
        /// <summary>
        /// Seconds between the win and the form's win, which hides the form: the banner and the
        /// boards' final animations (up to a second) play in between.
        /// </summary>
        private const float WIN_MESSAGE_DELAY = 1.5f;

        public static bool _completed;

        protected bool _skipped;

        private bool _winSent;

        public abstract void ReloadFromData(int level);

        public abstract void RestartMinigame();

        public abstract void SkipMinigame();

        /// <summary>
        /// Boards may call it again while they stay completed (the light cave does on every beam
        /// update); the form hears of one win until the board is hidden.
        /// </summary>
        protected void OnWinMinigame()
        {
            if (_winSent)
            {
                return;
            }
            _winSent = true;

            StartCoroutine(SendWin(_skipped));
            _skipped = false;
        }

        private IEnumerator SendWin(bool skipped)
        {
            if (!skipped)
            {
                transform.parent.SendMessage("CompletedNotification");
            }
            yield return new WaitForSeconds(WIN_MESSAGE_DELAY);
            transform.parent.SendMessage("OnWinMinigame");
        }

        private void OnDisable()
        {
            _winSent = false;
        }
    }
}
