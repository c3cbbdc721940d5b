/*
 * Formats digits typed into a TextMesh Pro field as a phone number of the form (555) 555-5555.
 * Non-digits are rejected by returning zero. A digit is appended to the end of the text together
 * with any bracket, space or dash due at that length. pos is then set to the new text length,
 * whatever the caret was before.
 */
using UnityEngine;

namespace TMPro
{
    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
		// Custom text input validation function for allowing only the ### - ###-#### phone number format..
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");

            // Limit input to digits only. To be formatted as (555) 555-5555
            if (ch < '0' || ch > '9')
                return (char)0;

            int length = text.Length;

            // We don't want to insert the character right away but instead inject it into the text.
            for (int i = 0; i < length + 1; i++)
            {
                switch (i)
                {
                    // Example: from empty text, typing 5 gives "(5" with pos 2. At length 3, case
                    // 3 gives "(555) " with pos 6. At length 8, case 8 gives "(555) 555-" with pos
                    // 10.
                    case 0:
                        if (i == length) text = "(" + ch;
                        pos = 2;
                        break;
                    case 1:
                        if (i == length) text = text + ch;
                        pos = 2;
                        break;
                    case 2:
                        if (i == length) text = text + ch;
                        pos = 3;
                        break;
                    case 3:
                        if (i == length) text = text + ch + ") ";
                        pos = 6;
                        break;
                    // Cases 4, 5 and 9 cover text that stops just before a separator, adding the
                    // missing bracket, space or dash ahead of the digit.
                    case 4:
                        if (i == length) text = text + ") " + ch;
                        pos = 7;
                        break;
                    case 5:
                        if (i == length) text = text + " " + ch;
                        pos = 7;
                        break;
                    case 6:
                        if (i == length) text = text + ch;
                        pos = 7;
                        break;
                    case 7:
                        if (i == length) text = text + ch;
                        pos = 8;
                        break;
                    case 8:
                        if (i == length) text = text + ch + "-";
                        pos = 10;
                        break;
                    case 9:
                        if (i == length) text = text + "-" + ch;
                        pos = 11;
                        break;
                    case 10:
                        if (i == length) text = text + ch;
                        pos = 11;
                        break;
                    case 11:
                        if (i == length) text = text + ch;
                        pos = 12;
                        break;
                    case 12:
                        if (i == length) text = text + ch;
                        pos = 13;
                        break;
                    // At length 14 or more, case 13 only sets pos to 14 and no case appends, so
                    // the text stays unchanged yet the digit is still returned.
                    case 13:
                        if (i == length) text = text + ch;
                        pos = 14;
                        break;
                }
            }

            return ch;      // Return the character
        }
    }
}
