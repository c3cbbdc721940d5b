/*
 * Describes one scene by its forms, menu, preload scene and design resolution, starting from empty
 * defaults.
 */
using System.Collections.Generic;

public class SceneData
{
    public string Name;
    public List<FormData> Forms;
    public string Menu;
    public UIConsts.SCENE_ID PreloadSceneName;

    public int DesignResolutionWidth;
    public int DesignResolutionHeight;
    public float DesignMatchWidthOrHeight;

    public SceneData(string name)
    {
        Menu = "";
        Name = name;
        Forms = new List<FormData>();
        PreloadSceneName = UIConsts.SCENE_ID.NONE;
        DesignResolutionWidth = 0;
        DesignResolutionHeight = 0;
        DesignMatchWidthOrHeight = 1;
    }

    /// <summary>
    /// Copies each form's Id in list order. The FormData constructor never sets Id, so each entry
    /// holds whatever was assigned afterwards; for example, three forms give a three-element array.
    /// </summary>
    public UIConsts.FORM_ID[] GetFormsArray()
    {
        List<UIConsts.FORM_ID> forms = new List<UIConsts.FORM_ID>();

        foreach (FormData form in Forms)
        {
            forms.Add(form.Id);
        }

        return forms.ToArray();
    }
}
