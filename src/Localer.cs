/*
 * The game's texts by key. Init reads the table from the Resources text asset Data/Localization
 * (<localization><text key="...">text</text>...</localization>) and raises
 * OnLocalizationLoadedEvent; GetText gives the text of a key, or the key itself where the table
 * has no entry. The table is read on first use when Init has not run yet.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static class Localer
{
    private const string TABLE_PATH = "Data/Localization";

    private static Dictionary<string, string> _texts;

    public static void Init()
    {
        _texts = new Dictionary<string, string>();

        TextAsset table = Resources.Load<TextAsset>(TABLE_PATH);
        if (table == null)
        {
            Debug.LogWarning("Localer: no " + TABLE_PATH + ", keys are shown as they are");
        }
        else
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(table.text);
            foreach (XmlNode node in document.GetElementsByTagName("text"))
                _texts[node.Attributes["key"].Value] = node.InnerText;
        }

        GameManager manager = Singleton<GameManager>.Instance;
        if (manager.EventManager != null)
            manager.EventManager.CallOnLocalizationLoadedEvent(new EventData("OnLocalizationLoadedEvent"));
    }

    public static string GetText(string key)
    {
        if (_texts == null)
            Init();

        string text;
        if (key != null && _texts.TryGetValue(key, out text))
            return text;
        return key;
    }
}
