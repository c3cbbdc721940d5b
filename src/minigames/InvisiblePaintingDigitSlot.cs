/*
 * A number cell of the invisible painting board: one clue of a row or a column. Number 0 is the
 * padding before a line's clues and shows nothing; any other number shows its sprite from the set
 * the board picks for the line's state. At the end of the game the cell fades out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace minigames
{
    public class InvisiblePaintingDigitSlot : InvisiblePaintingSlot
    {
        private const float HIDE_TIME = 0.3f;

        public Image Digit;

        public override void SetNumber(int number)
        {
            base.SetNumber(number);

            LeanTween.cancel(gameObject);
            SetAlpha(1f);
            Digit.enabled = Number > 0;
        }

        public override void UpdateNumber(List<Sprite> sprites, bool isCorrect)
        {
            if (Number > 0)
            {
                Digit.sprite = sprites[Number];
            }
        }

        public override void Hide()
        {
            LeanTween.value(gameObject, 1f, 0f, HIDE_TIME)
                .setOnUpdate((float val) =>
                {
                    SetAlpha(val);
                });
        }

        private void SetAlpha(float alpha)
        {
            Digit.color = new Color(Digit.color.r, Digit.color.g, Digit.color.b, alpha);
            Back.color = new Color(Back.color.r, Back.color.g, Back.color.b, alpha);
        }
    }
}
