using System.Collections.Generic;
using CoreFramework;
using HardwareInterface;
using UnityEngine;

// The messages that the views, controllers and services send each other.

public class C2C_Show_PlayerView : Message { }

public class C2C_Show_HomePageView : Message { }

// "x:ip:deviceName" of a camera read from a QR code.
public class C2C_QRCodeConnectCam : Message
{
    public string devStr;
}

public class C2C_OpenConnectionView : Simple_Msg { }

public class V2V_ShowHideSwitchBar : Bool_Base_Msg { }

public class C2C_OnFirstFrameReady : Message
{
    public int width;
    public int height;
}

public class C2C_OnHardwareError : Message
{
    public int errorCode;
}

public class C2C_OnFinishPlay : Message { }

public class C2C_OnHideWindowsSettingBG : Message { }

public class C2C_CameraIsBusy : Message { }

public class N2C_SERVICE_INIT_COMPLETE : Simple_Msg { }

public class N_Broadcast_SetOnline : Bool_Base_Msg { }

public class N_Broadcast_ChangeDeviceOrientation : Message
{
    public DeviceOrientation _Orientation;
}

public class N_Broadcast_ChangeScreenOrientation : Message
{
    public ScreenOrientation _Orientation;
}

// The files to play and the one to start with.
public class C2C_Show_Player : Message
{
    public List<RawFile> _Files;
    public int _StartIndex;
}

public class C2C_Play_File : Message
{
    public List<RawFile> _Files;
    public int _StartIndex;
}

public class N_Broadcast_DeleteRemoteFile : Message
{
    public bool _Success;
    public List<RawFile> _File;
}
