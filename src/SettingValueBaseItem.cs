/*
 * One selectable value row inside a setting submenu, or the switch on a switch row. SetData stores
 * its label key, the value it stands for and the parent SettingItemData. Refresh reads the live
 * value for that setting and passes it to SetValue, which subclasses override to show it. A click
 * writes the row's value through the setting's command and then sends it as a request.
 */
using HardwareInterface;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingValueBaseItem : MonoBehaviour
{
    public LocalizedText _Title;
    public Button _MainBtn;
    protected string _RepresentativeValue;
    protected SettingItemBase.SettingItemData _ParentData;
    protected virtual void Start()
    {
        Refresh();
        CoreFramework.Message.AddListener<CmdValueChangeMsg>(OnCmdValueChange);
    }

    protected virtual void OnDestroy()
    {
        CoreFramework.Message.RemoveListener<CmdValueChangeMsg>(OnCmdValueChange);
    }

    protected virtual void SetValue(string value)
    {
    }

    public virtual void Refresh()
    {
        //进入页面时，会刷新该选项picker，同时去对应获取value之后，赋值picker
        if (_ParentData == null)
            return;

        // App and device commands are both tried. When both are set, SetValue runs twice and the
        // device value is applied last.
        if (_ParentData._AppSettingCmd != ENUM_APPSETTINGCMD.NONE)
        {
            string value = PISettingCmdParser.GetAppCmdValue(_ParentData);
            if (value == null)
            {
                if (_ParentData._ValueList.Count > 0)
                {
                    value = _ParentData._ValueList[0];
                }
            }

            SetValue(value);
        }

        if (_ParentData._DeviceOperationCmd != ENUM_COMMAND_DEF.NONE)
        {
            String value = MonoSingleton<HardwareInterfaceManager>.Instance.GetConnectDevice().GetValueByCmd<String>(_ParentData._DeviceOperationCmd);
            // A null reading falls back to the first allowed value, e.g. ["off","on"] gives "off".
            if (value == null)
            {
                if(_ParentData._ValueList.Count > 0)
                {
                    value = _ParentData._ValueList[0];
                }
            }

            SetValue(value);
        }
    }

    /// <summary>
    /// Expects this order: label key string, value string, SettingItemData. Fewer than three items,
    /// or other types, throw.
    /// </summary>
    public virtual void SetData(params object[] objs)
    {
        _Title.SetLocalizationName((string)objs[0]);
        _RepresentativeValue = (string)objs[1];
        _ParentData = (SettingItemBase.SettingItemData)objs[2];
    }

    protected virtual void OnEnable()
    {
        Refresh();
        _MainBtn.onClick.AddListener(OnMainClick);
    }

    protected virtual void OnDisable()
    {
        _MainBtn.onClick.RemoveListener(OnMainClick);
    }


    public virtual void OnMainClick()
    {
        SetRepresentativeValue();
        // App-command rows return after DoAppCmd, so Req_Command is sent only for device-command
        // rows.
        if (_ParentData._AppSettingCmd != ENUM_APPSETTINGCMD.NONE)
        {
            PISettingCmdParser.DoAppCmd(_ParentData, _RepresentativeValue);
            return;
        }

        if (_ParentData._DeviceOperationCmd != ENUM_COMMAND_DEF.NONE)
        {
            MonoSingleton<HardwareInterfaceManager>.Instance.Req_Command(_ParentData._DeviceOperationCmd, _RepresentativeValue);
        }
    }

    public virtual void SetRepresentativeValue(string value = null)
    {
        string valueToSet = _RepresentativeValue;
        // A null or empty argument keeps the row's stored value.
        if (!string.IsNullOrEmpty(value))
        {
            valueToSet = value;
        }

        if (_ParentData._AppSettingCmd != ENUM_APPSETTINGCMD.NONE)
        {
            MonoSingleton<HardwareInterfaceManager>.Instance.GetConnectDevice().SetValueByCmd(_ParentData._AppSettingCmd, valueToSet);
        }

        // Both writes happen when both commands are set, unlike OnMainClick's early return.
        if (_ParentData._DeviceOperationCmd != ENUM_COMMAND_DEF.NONE)
        {
            MonoSingleton<HardwareInterfaceManager>.Instance.GetConnectDevice().SetValueByCmd(_ParentData._DeviceOperationCmd, valueToSet);
        }   
    }

    protected virtual void OnCmdValueChange(CmdValueChangeMsg msg)
    {
        Refresh();
    }
}
