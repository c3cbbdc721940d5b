/// <summary>
/// Describes one screen form by its name, type and dynamic flag; Id is assigned after construction.
/// </summary>
public class FormData
{
    public UIConsts.FORM_ID Id;
    public string Name;
    public int Type;
    public bool Dynamic;

    public FormData(string name, int type, bool dynamic = false)
    {
        Name = name;
        Type = type;
        Dynamic = dynamic;
    }
}
