/*
 * A cell of the invisible painting board: the field cells (InvisiblePaintingFieldSlot) and the
 * number cells that hold the clues left of the rows and above the columns
 * (InvisiblePaintingDigitSlot). The board reads Checked (painted by the player), CorrectChecked
 * (painted in the picture) and a number cell's Number; each kind of cell shows them its own way.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace minigames
{
    public class InvisiblePaintingSlot : MonoBehaviour
    {
        public Image Back;

        [HideInInspector]
        public bool Checked;
        [HideInInspector]
        public bool CorrectChecked;

        public int Number { get; protected set; }

        public virtual void InitSlot(bool isChecked, int x, int y)
        {
            CorrectChecked = isChecked;
            Checked = false;
        }

        public virtual bool IsCorrect()
        {
            return Checked == CorrectChecked;
        }

        public virtual void Hide()
        {
        }

        public virtual void SetNumber(int number)
        {
            Number = number;
        }

        /// <summary>
        /// sprites is the board's set for the line's state (not enough, too many, correct), one
        /// sprite a number.
        /// </summary>
        public virtual void UpdateNumber(List<Sprite> sprites, bool isCorrect)
        {
        }
    }
}
