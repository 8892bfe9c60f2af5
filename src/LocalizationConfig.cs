using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Sent when the language the UI shows changes (and once after LocalizationConfig.Init).
/// </summary>
public class N_Broadcast_ChangeLanguage : CoreFramework.Message { }

/// <summary>
/// The UI strings in Chinese and English, read from a Resources XML file:
/// &lt;localization&gt;&lt;string name="key"&gt;&lt;zh&gt;..&lt;/zh&gt;&lt;en&gt;..&lt;/en&gt;&lt;/string&gt;...&lt;/localization&gt;
/// </summary>
public class LocalizationConfig : Singleton<LocalizationConfig>
{
    public const string DEFAULT_PATH = "Xml/Hardware/Series/PiPlayer/localization";
    // PlayerPrefs key of the chosen language, the one the settings panel writes.
    public const string PREFS_KEY = "languageToggleIndex";
    public const int LANGUAGE_SYSTEM = 999;
    public const int LANGUAGE_CHINESE = 0;

    private Dictionary<string, string[]> mStrings;      // key -> { zh, en }

    /// <summary>Loads the strings from Resources/&lt;resourcesPath&gt;.xml and tells the UI to refresh.</summary>
    public void Init(string resourcesPath)
    {
        Load(resourcesPath);
        CoreFramework.Message.Send(new N_Broadcast_ChangeLanguage());
    }

    private void Load(string resourcesPath)
    {
        mStrings = new Dictionary<string, string[]>();
        XmlElement root = AppInfoConfig.LoadXmlResource(resourcesPath, "LocalizationConfig");
        if (root == null)
            return;
        foreach (XmlNode node in root.SelectNodes("string"))
        {
            XmlAttribute name = node.Attributes["name"];
            if (name == null)
                continue;
            XmlNode zh = node.SelectSingleNode("zh");
            XmlNode en = node.SelectSingleNode("en");
            mStrings[name.Value] = new string[] { zh != null ? zh.InnerText : null, en != null ? en.InnerText : null };
        }
    }

    /// <summary>The string for key in the current language; the key itself when it is unknown.</summary>
    public string GetStringByName(string key)
    {
        if (string.IsNullOrEmpty(key))
            return "";
        if (mStrings == null)
            Load(DEFAULT_PATH);
        string[] texts;
        if (!mStrings.TryGetValue(key, out texts))
            return key;
        int first = IsChinese() ? 0 : 1;
        return texts[first] ?? texts[1 - first] ?? key;
    }

    /// <summary>999 (or any value outside 0..100) = follow the system, 0 = Chinese, 1 = English.</summary>
    public int GetLanguage()
    {
        return PlayerPrefs.GetInt(PREFS_KEY, LANGUAGE_SYSTEM);
    }

    public void SetLanguage(int language)
    {
        bool wasChinese = IsChinese();
        PlayerPrefs.SetInt(PREFS_KEY, language);
        PlayerPrefs.Save();
        if (wasChinese != IsChinese())
            CoreFramework.Message.Send(new N_Broadcast_ChangeLanguage());
    }

    /// <summary>Whether the strings shown now are the Chinese ones.</summary>
    public bool IsChinese()
    {
        int language = GetLanguage();
        if (language < 0 || language > 100)
        {
            SystemLanguage system = Application.systemLanguage;
            return system == SystemLanguage.Chinese || system == SystemLanguage.ChineseSimplified || system == SystemLanguage.ChineseTraditional;
        }
        return language == LANGUAGE_CHINESE;
    }
}
