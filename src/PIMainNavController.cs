/*
 * Listens for navigation messages, switching PIMainNavView between the player and home views and
 * turning a scanned device string into a camera connection. OnConnectCammer records the selected
 * device and decides whether it matches the camera already addressed by the OSC URL. It then sends
 * the message that OnOpenConnectionView handles to point the OSC API at that device and request a
 * connection. Handlers are registered in OnEnable and removed in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CoreFramework;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using static OSCAPI.Camera.searchDevice;
using HardwareInterface;

/// <summary>
/// 主页面控制器
/// </summary>
public class PIMainNavController : Controller
{
    private Results _Rsp = new Results();
    /// <summary>
    /// Keeps the address found on an earlier call when the OSC URL is empty or has no match; null
    /// until the first match.
    /// </summary>
    private string devIP;

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        //播放文件
        Message.AddListener<C2C_Show_Player>(OnPlayFile);
        //显示播放界面
        Message.AddListener<C2C_Show_PlayerView>(OnShowPlayerView);
        //显示主页面
        Message.AddListener<C2C_Show_HomePageView>(OnShowHomePageView);
        //扫码连接相机
        Message.AddListener<C2C_QRCodeConnectCam>(OnConnectCammer);
        Message.AddListener<C2C_OpenConnectionView>(OnOpenConnectionView);
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        //播放文件
        Message.RemoveListener<C2C_Show_Player>(OnPlayFile);
        //显示播放界面
        Message.RemoveListener<C2C_Show_PlayerView>(OnShowPlayerView);
        //显示主页面
        Message.RemoveListener<C2C_Show_HomePageView>(OnShowHomePageView);
        //扫码连接相机
        Message.RemoveListener<C2C_QRCodeConnectCam>(OnConnectCammer);
        Message.RemoveListener<C2C_OpenConnectionView>(OnOpenConnectionView);
    }

    private void OnPlayFile(C2C_Show_Player msg)
    {
        StartCoroutine(ShowPlayer(msg));
    }

    private void OnShowPlayerView(C2C_Show_PlayerView msg)
    {
        ViewInstance<PIMainNavView>().ShowOneView<PlayerView>();
    }

    private void OnShowHomePageView(C2C_Show_HomePageView msg)
    {
        ViewInstance<PIMainNavView>().ShowOneView<HomePageView>();
    }

    private void OnConnectCammer(C2C_QRCodeConnectCam msg)
    {
        if (!OSCAPI.OSCApiUtility.mInstance._URL.IsNullOrEmpty())
        {
            Match match = Regex.Match(OSCAPI.OSCApiUtility.mInstance._URL, @"\d{1,3}.\d{1,3}.\d{1,3}.\d{1,3}");
            if (match.Success)
            {
                devIP = match.Value;
            }
            else
            {
                Debug.LogError("Failed to get ip");
            }
        }
        string[] dataArr = msg.devStr.Split(':');
        _Rsp.ip = dataArr[1];
        _Rsp.deviceName = dataArr[2];
        // Set before C2C_OpenConnectionView is sent because OnOpenConnectionView reads the ip from
        // here.
        PI8895Network.mInstance._SelectedDevice = _Rsp;
        if (devIP == _Rsp.ip)
        {
            MonoSingleton<HardwareInterfaceManager>.Instance._IsSameDevice = true;
        }
        else
        {
            MonoSingleton<HardwareInterfaceManager>.Instance._IsSameDevice = false;
        }
        Simple_Msg.Send<C2C_OpenConnectionView>();
        Bool_Base_Msg.Send<V2V_ShowHideSwitchBar>(true);
        MonoSingleton<HardwareInterfaceManager>.Instance._IsRQCodeConnectCammer = true;
    }

    // Address the selected camera and ask it for a session.
    private void OnOpenConnectionView(C2C_OpenConnectionView msg)
    {
        OSCAPI.OSCApiUtility.mInstance.SetUrl(PI8895Network.mInstance._SelectedDevice.ip);
        MonoSingleton<HardwareInterfaceManager>.Instance.Req_Command(ENUM_COMMAND_DEF.REQ_CONNECT_DEVICE);
    }

    public bool IsCorrectIP(string ip)
    {
        return System.Text.RegularExpressions.Regex.IsMatch(ip, @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$");
    }

    IEnumerator ShowPlayer(C2C_Show_Player msg)
    {
        // Waits one frame before switching views and another before sending the play request, so
        // the newly shown PlayerView has a frame to become active first.
        yield return 0;
        ViewInstance<PIMainNavView>().ShowOneView<PlayerView>();
        yield return 0;
        Message.Send<C2C_Play_File>(new C2C_Play_File()
        {
            _Files = msg._Files,
            _StartIndex = msg._StartIndex
        });
    }
}
