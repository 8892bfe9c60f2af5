using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The device series' app settings (theme colours and fonts for TemplateColorFont), read from a
/// Resources XML file: &lt;appinfo&gt;&lt;item key="ETC_NONE"&gt;0xffffffff&lt;/item&gt;...&lt;/appinfo&gt;
/// </summary>
public class AppInfoConfig : Singleton<AppInfoConfig>
{
    public const string DEFAULT_PATH = "Xml/Hardware/Series/PiPlayer/appinfo";

    private Dictionary<string, string> mValues;

    public void Init(string path)
    {
        mValues = new Dictionary<string, string>();
        XmlElement root = LoadXmlResource(path, "AppInfoConfig");
        if (root == null)
            return;
        foreach (XmlNode node in root.SelectNodes("item"))
        {
            XmlAttribute key = node.Attributes["key"];
            if (key != null)
                mValues[key.Value] = node.InnerText.Trim();
        }
    }

    /// <summary>The root element of a Resources XML file, or null (logged) when it is absent or malformed.</summary>
    public static XmlElement LoadXmlResource(string path, string owner)
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        if (asset == null)
        {
            Debug.LogError(owner + ": no resource " + path);
            return null;
        }
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(asset.text);
            return doc.DocumentElement;
        }
        catch (XmlException e)
        {
            Debug.LogError(owner + ": " + path + ": " + e.Message);
            return null;
        }
    }

    /// <summary>The value for key, or "" when absent. Loads the PiPlayer file if Init was not called.</summary>
    public string GetValueByKey(string key)
    {
        if (mValues == null)
            Init(DEFAULT_PATH);
        string value;
        return key != null && mValues.TryGetValue(key, out value) ? value : "";
    }
}
