/*
 * Lists the JSON node kinds, numbered 1 to 7 plus Custom at 0xFF, and the Compact and Indent text
 * output modes.
 */
namespace SimpleJSON
{
    public enum JSONNodeType
    {
        Array = 1,
        Object = 2,
        String = 3,
        Number = 4,
        NullValue = 5,
        Boolean = 6,
        None = 7,
        Custom = 0xFF,
    };

    public enum JSONTextMode
    {
        Compact,
        Indent
    };
}
