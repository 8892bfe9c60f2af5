using System;
using CoreFramework;
using UnityEngine.UI;

/// <summary>
/// A Text that shows a localization key's string and shows it again in the new language on
/// N_Broadcast_ChangeLanguage. Setting .text directly drops the key, so that text stays.
/// </summary>
public class LocalizedText : Text
{
    private string mKey;
    private object[] mArgs;

    public override string text
    {
        get { return base.text; }
        set
        {
            mKey = null;
            mArgs = null;
            base.text = value;
        }
    }

    /// <summary>Shows string.Format(GetStringByName(key), args); an unknown key is shown as is.</summary>
    public void SetLocalizationName(string key, params object[] args)
    {
        mKey = key;
        mArgs = args;
        Apply();
    }

    private void Apply()
    {
        if (mKey == null)
            return;
        string str = Singleton<LocalizationConfig>.Instance.GetStringByName(mKey);
        if (mArgs != null && mArgs.Length > 0)
        {
            try
            {
                str = string.Format(str, mArgs);
            }
            catch (FormatException)
            {
                // Show the string unformatted.
            }
        }
        base.text = str;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Message.AddListener<N_Broadcast_ChangeLanguage>(OnLanguageChanged);
        // The language may have changed while this was disabled.
        Apply();
    }

    protected override void OnDisable()
    {
        Message.RemoveListener<N_Broadcast_ChangeLanguage>(OnLanguageChanged);
        base.OnDisable();
    }

    private void OnLanguageChanged(N_Broadcast_ChangeLanguage msg)
    {
        Apply();
    }
}
