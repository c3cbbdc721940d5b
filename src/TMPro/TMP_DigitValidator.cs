/*
 * Accepts only 0 to 9 in a TextMesh Pro input field, inserting each digit at the caret and advancing
 * the caret by one, and returns zero to reject other characters.
 */
namespace TMPro
{
    using UnityEngine;

    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom text input validation function for allowing only digits [0-9].
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                text = text.Insert(pos, ch.ToString());
                pos += 1;

                return ch;
            }

            return (char)0;
        }
    }
}
