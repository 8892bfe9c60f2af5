/*
 * Base row of a settings list. It holds one SettingItemData entry and shows that entry's title,
 * remark and icon, plus the localized text for the setting's current value. It refreshes that text
 * on enable and whenever a CmdValueChangeMsg arrives. The creator must call SetData before Start,
 * because Start reads the data without a check. Subclasses override OnMainClick to react to the
 * row's button, and Refresh to change how the value text is built. Submenus also read
 * GetDataValue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HardwareInterface;

public class SettingItemBase : MonoBehaviour
{
    [HideInInspector] public SettingItemData _Data;

    public Image _Icon;
    public LocalizedText _Title;

    public LocalizedText _Desc;
    public LocalizedText _Remark;
    public Button _MainBtn;

    [HideInInspector] public SettingBaseMenu _BaseMenu;

    protected virtual void Start()
    {
        _Title.SetLocalizationName(_Data._TitleLocalizationText);

        if (_Remark)
        {
            _Remark.SetLocalizationName(_Data._RemarkLocalizationText);
        }

        _Icon.sprite = _Data._IconSprite;
        CoreFramework.Message.AddListener<CmdValueChangeMsg>(OnCmdValueChange);
        Refresh();
    }

    protected virtual void OnDestroy()
    {
        CoreFramework.Message.RemoveListener<CmdValueChangeMsg>(OnCmdValueChange);
    }

    protected virtual void OnEnable()
    {
        // When the prefab is active, this runs during Instantiate, before SetData. That is why
        // Refresh returns early on null data.
        Refresh();
        _MainBtn.onClick.AddListener(OnMainClick);
    }

    protected virtual void OnDisable()
    {
        _MainBtn.onClick.RemoveListener(OnMainClick);
    }

    protected virtual void OnMainClick()
    {

    }

    public void SetData(SettingItemData data)
    {
        _Data = data;
    }

    public SettingItemData GetData()
    {
        return _Data;
    }

    protected virtual void OnCmdValueChange(CmdValueChangeMsg msg)
    {
        Refresh();
    }

    protected virtual void Refresh()
    {
        if (_Data == null)
            return;

        var value = GetDataValue();
        if (_Desc)
        {
            _Desc.SetLocalizationName(_Data.GetValueLocalizationTextByValue(value));
        }
    }

    public string GetDataValue()
    {
        string value = "";
        // The device command takes precedence over the app command. A null reading falls back to
        // the first entry, e.g. list ["on","off"] gives "on".
        if (_Data._DeviceOperationCmd != ENUM_COMMAND_DEF.NONE)
        {
            value = MonoSingleton<HardwareInterfaceManager>.Instance.GetConnectDevice().GetValueByCmd<string>(_Data._DeviceOperationCmd);
        }
        else if (_Data._AppSettingCmd != ENUM_APPSETTINGCMD.NONE)
        {
            value = PISettingCmdParser.GetAppCmdValue(_Data);
        }

        if (value == null && _Data._ValueList.Count > 0)
        {
            value = _Data._ValueList[0];
        }
        return value;
    }

    [Serializable]
    public class SettingItemData
    {
        public GameObject _Prefab;
        public string _TitleLocalizationText = "";
        public string _RemarkLocalizationText = "";
        public ENUM_COMMAND_DEF _DeviceOperationCmd;
        public ENUM_APPSETTINGCMD _AppSettingCmd;

        public List<string> _ValueLocalizationTextList;
        public List<string> _ValueList;
        public List<GameObject> _ValuePrefabList;
        public Sprite _IconSprite;

        /// <summary>
        /// Looks up by position in the parallel lists, so the value at index i maps to the label at
        /// index i. The first match wins, and an unknown value gives an empty key.
        /// </summary>
        public string GetValueLocalizationTextByValue(string value)
        {
            for (int i = 0; i < _ValueList.Count; i++)
            {
                if (_ValueList[i] == value)
                {

                    return _ValueLocalizationTextList[i];
                }
            }
            return "";
        }
    }

    public virtual void Clear()
    {

    }
}
