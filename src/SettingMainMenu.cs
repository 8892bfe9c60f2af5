/*
 * Top-level settings page. On Start it instantiates one row per SettingItemData, into a main list
 * with bars and an extra list without bars, and keeps the rows for later visibility changes and
 * Clear. Each enable sets the switch bar, hides the panorama view, sets the title and back button,
 * and reapplies a shared table that shows or hides rows by device command. Back runs a hook, hides
 * the page, or asks to quit the app. PISettingCmdParser forwards value writes to the connected
 * device.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ImageChangeHelper;
using HardwareInterface;
using CoreFramework;

public class SettingMainMenu : SettingBaseMenu
{
    public bool _NeedBottomSwitch;

    public string _TitleLocalizationText;

    public List<SettingItemBase.SettingItemData> _Settings;

    public Transform _OtherContentTrans;
    public List<SettingItemBase.SettingItemData> _OtherSettings;

    public bool _CanBack;
    public System.Action _OnBackAction;

    public VerticalLayoutGroup _ViewportVerticalLayoutGroup;

    private List<SettingItemBase> _ItemList = new List<SettingItemBase>();
    /// <summary>
    /// Static, so every main menu shares it. The key is a device command and the value is the
    /// active state given to rows with that command. Commands missing from it leave their rows
    /// unchanged.
    /// </summary>
    [HideInInspector] public static Dictionary<ENUM_COMMAND_DEF, bool> _ShowHideItemDic = new Dictionary<ENUM_COMMAND_DEF, bool>();
    /// <summary>
    /// True until the first visibility check has waited a frame.
    /// </summary>
    private bool _firstCheck = true;

    protected override void Start()
    {
        CreateItems();
    }
    protected override void OnEnable()
    {
        if (_NeedBottomSwitch)
        {
            Bool_Base_Msg.Send<V2V_ShowHideSwitchBar>(true);
        }
        else
        {
            Bool_Base_Msg.Send<V2V_ShowHideSwitchBar>(false);
        }
        MonoSingleton<PIPanoView>.Instance.Hide();
        _Title.SetLocalizationName(_TitleLocalizationText);
        // On first enable OnEnable comes before Start, so the row list is still empty; the
        // coroutine's first wait lets Start fill it.
        StartCoroutine(CheckShowHideItem());
        base.OnEnable();
        if (_CanBack)
        {
            _BackBtn.gameObject.SetActive(true);
        }
        else
        {
            _BackBtn.gameObject.SetActive(false);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }
    protected override void OnBack()
    {
        // If a hook is set, it runs. A back-enabled page then hides itself. The quit prompt
        // appears only when neither applies, e.g. _CanBack false with a hook set just runs the
        // hook.
        if (_OnBackAction != null)
        {

            _OnBackAction.Invoke();
        }

        if (_CanBack)
        {
            this.gameObject.SetActive(false);
        }

        if (!_CanBack && _OnBackAction == null)
        {
            // No quit prompt is shown while the waiting view is showing.
            if (PIWaitingView.mInstance.IsWaitingView())
            {
                return;
            }
            PIChoiceMessageView.mInstance.Show("file_tip_title", "app_quit", () =>
            {
                // An app-level quit hook replaces the default shutdown of Deinit followed by
                // Application.Quit.
                if (MonoSingleton<AppMain>.Instance._OnQuitAction != null)
                {
                    MonoSingleton<AppMain>.Instance._OnQuitAction.Invoke();
                    return;
                }

                MonoSingleton<HardwareInterfaceManager>.Instance.Deinit();
                Application.Quit();
            }, null, "app_ok_btn", "app_cancel_btn");
        }
    }

    private void CreateItems()
    {
        for (int i = 0; i < _Settings.Count; i++)
        {
            var item = _Settings[i];
            GameObject itemObj = GameObject.Instantiate(item._Prefab);
            itemObj.transform.SetParent(_MainContentTrans);
            itemObj.transform.localScale = Vector3.one;

            // SetData comes after Instantiate, so the row's OnEnable may already have run without
            // data; its Start will find the data set.
            SettingItemBase comp = itemObj.GetComponent<SettingItemBase>();
            comp.SetData(item);
            comp._BaseMenu = this;

            // Bars go only between main rows, so n settings give n - 1 bars; extra rows get none.
            if (i < _Settings.Count - 1)
            {
                GameObject bar = Instantiate(_BarPrefab);
                bar.transform.SetParent(_MainContentTrans);
                bar.transform.localScale = Vector3.one;
            }

            _ItemList.Add(comp);
        }

        for (int i = 0; i < _OtherSettings.Count; i++)
        {
            var item = _OtherSettings[i];
            GameObject itemObj = GameObject.Instantiate(item._Prefab);
            itemObj.transform.SetParent(_OtherContentTrans);
            itemObj.transform.localScale = Vector3.one;

            SettingItemBase comp = itemObj.GetComponent<SettingItemBase>();
            comp.SetData(item);
            comp._BaseMenu = this;

            _ItemList.Add(comp);
        }

        StartCoroutine(DelayUpdate());
    }

    IEnumerator DelayUpdate()
    {
        // Waits to end of frame so all new rows are in the hierarchy. Then it disables and
        // re-enables the layout group twice, which marks its layout for rebuild.
        yield return new WaitForEndOfFrame();
        if (_ViewportVerticalLayoutGroup)
        {
            _ViewportVerticalLayoutGroup.enabled = false;
            _ViewportVerticalLayoutGroup.enabled = true;
            _ViewportVerticalLayoutGroup.enabled = false;
            _ViewportVerticalLayoutGroup.enabled = true;
        }
    }

    IEnumerator CheckShowHideItem()
    {
        if (_firstCheck)
        {
            yield return new WaitForEndOfFrame();
            _firstCheck = false;
        }

        // Every key is checked against every row, so rows sharing a command all get the same
        // state.
        if (_ShowHideItemDic.Count != 0)
        {
            foreach (var kv in _ShowHideItemDic)
            {
                foreach (SettingItemBase item in _ItemList)
                {
                    if (item._Data._DeviceOperationCmd == kv.Key)
                    {
                        item.gameObject.SetActive(kv.Value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Searches main settings before extra ones and returns the first entry with the command, or
    /// null when none matches.
    /// </summary>
    public SettingItemBase.SettingItemData GetSettingItemData(ENUM_COMMAND_DEF cmd)
    {
        if (_Settings.Count > 0)
        {
            foreach (var item in _Settings)
            {
                if (item._DeviceOperationCmd == cmd)
                {
                    return item;
                }
            }
        }
        if (_OtherSettings.Count > 0)
        {
            foreach (var item in _OtherSettings)
            {
                if (item._DeviceOperationCmd == cmd)
                {
                    return item;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Lets each row destroy a submenu it opened.
    /// </summary>
    public void Clear()
    {
        foreach (SettingItemBase item in _ItemList)
        {
            item.Clear();
        }
    }
}

public static class PISettingCmdParser
{
    public static bool DoAppCmd(SettingItemBase.SettingItemData settingitemdata, string value)
    {
        try
        {
            ENUM_APPSETTINGCMD appCmd = settingitemdata._AppSettingCmd;
            if (settingitemdata == null)
            {
                return false;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
        return false;
    }

    public static void DoAppCmdInit(SettingItemBase.SettingItemData settingitemdata, string value)
    {
        try
        {
            ENUM_APPSETTINGCMD appCmd = settingitemdata._AppSettingCmd;
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    public static string GetAppCmdValue(SettingItemBase.SettingItemData settingitemdata)
    {
        ENUM_APPSETTINGCMD appCmd = settingitemdata._AppSettingCmd;
        return "";
    }

    /// <summary>
    /// Does nothing when no device is connected or the manager is offline; otherwise forwards the
    /// int value.
    /// </summary>
    public static void SetValueByCmd(ENUM_COMMAND_DEF cmd, int value, object param = null)
    {
        if (MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService().GetConnectedDevice() == null || !MonoSingleton<HardwareInterfaceManager>.Instance.IsOnline())
        {
            return;
        }
        MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService().GetConnectedDevice().SetValueByCmd(cmd, value, param);
    }

    /// <summary>
    /// String form of SetValueByCmd, with the same early return when there is no device or the
    /// manager is offline.
    /// </summary>
    public static void SetSValueByCmd(ENUM_COMMAND_DEF cmd, string value, object param = null)
    {
        if (MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService().GetConnectedDevice() == null || !MonoSingleton<HardwareInterfaceManager>.Instance.IsOnline())
        {
            return;
        }
        MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService().GetConnectedDevice().SetValueByCmd(cmd, value, param);
    }
}
