/*
 * Accepts only 0 to 9 in a TextMesh Pro input field, advancing the caret by one per digit and
 * returning zero to reject other characters.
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
                pos += 1;

                return ch;
            }

            return (char)0;
        }
    }
}
