/*
 * On enable, flags the file system view for refresh, shows the bottom switch bar, hides the
 * panorama view and clears the app's back stack.
 */
using CoreFramework;
using DeviceListManager;
using HardwareInterface;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public class PISettingSystemView :UIView
{
    protected override void OnEnable()
    {
        MonoSingleton<HardwareInterfaceManager>.Instance._IsRefreshFileSystermView = true;
        Bool_Base_Msg.Send<V2V_ShowHideSwitchBar>(true);
        MonoSingleton<PIPanoView>.Instance.Hide();
        MonoSingleton<AppMain>.Instance.ClearOnBackStack();
    }
}
