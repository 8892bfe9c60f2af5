/*
 * Defines the command objects exchanged with a connected camera device: a shared base that derives
 * a command identifier from its own class name, and request/response class pairs that mostly
 * differ only in payload fields. A response reaches listeners through ProcessRsp, which by default
 * calls the virtual SendMessage. Most response classes seal an override that passes their own
 * concrete type to Message.Send; classes without an override fall back to the base, which logs and
 * sends typed as HardwareCommandBase. Building an outgoing message goes through CreateMsg, which
 * by default hands off to the remote device service held by HardwareInterfaceManager. A few
 * classes also read or write values cached on the connected device, keyed by ENUM_COMMAND_DEF and
 * an index.
 */
using CoreFramework;
using System;
using System.Collections;
using UnityEngine;

namespace HardwareInterface
{
    /// <summary>
    /// Every command class in this file derives from this type, and through it from Message, which
    /// is what lets an instance be passed to Message.Send.
    /// </summary>
    public class HardwareCommandBase : Message
    {
        /// <summary>
        /// Trims a full type name with GetName and parses the result case-insensitively into
        /// ENUM_COMMAND_DEF; Enum.Parse throws ArgumentException when the trimmed name has no
        /// matching member.
        /// </summary>
        public static ENUM_COMMAND_DEF GetEnumCmdTypeName(string typename)
        {
            string name = GetName(typename);
            return (ENUM_COMMAND_DEF)Enum.Parse(typeof(ENUM_COMMAND_DEF), name, true);
        }
        /// <summary>
        /// Strips the namespace and the "_CMD" text from a type name. Example:
        /// "HardwareInterface.RSP_SET_EV_CMD" has its last dot at 17, so lastIndex is 18 and the
        /// substring of length 32 - 18 = 14 is "RSP_SET_EV_CMD", which becomes "RSP_SET_EV".
        /// </summary>
        public static string GetName(string typename)
        {
            string name = typename;
            // With no dot, LastIndexOf gives -1, so the start is 0 and the whole string is kept.
            int lastIndex = name.LastIndexOf('.') + 1;
            name = name.Substring(name.LastIndexOf('.') + 1, name.Length - lastIndex);
            // Replace removes every occurrence of "_CMD", not only a trailing one; names without
            // it, such as REQ_SET_POSTPROCESS, pass through unchanged.
            name = name.Replace("_CMD", "");

            return name;
        }

        /// <summary>
        /// Uses the runtime type, so a derived command reports its own name even when called
        /// through a HardwareCommandBase reference.
        /// </summary>
        public virtual String GetName()
        {
            return GetName(this.GetType().ToString());
        }
        /// <summary>
        /// Combines the instance GetName with the static parser, so it throws for any class whose
        /// trimmed name is not an ENUM_COMMAND_DEF member.
        /// </summary>
        public virtual ENUM_COMMAND_DEF GetEnumCmdTypeName()
        {
            return GetEnumCmdTypeName(this.GetName());
        }
        #region Send So

        /// <summary>
        /// Default message building asks the manager's current remote device service; the base
        /// RemoteServiceInterface.CreateMsg returns null, so a real message only comes from a
        /// service that overrides it.
        /// </summary>
        public virtual object CreateMsg(object rawCmd, params object[] inputparams)
        {
            return HardwareInterfaceManager.Instance.GetRemoteDeviceService().CreateMsg(rawCmd, inputparams);
        }
        /// <summary>
        /// Default handling ignores data and only notifies listeners; an override that needs the
        /// payload must store it before calling this.
        /// </summary>
        public virtual void ProcessRsp(System.Object data)
        {
            this.SendMessage();
        }
        #endregion
        #region Send To UI
        /// <summary>
        /// Fallback for classes that do not override: logs the runtime type, then sends with
        /// HardwareCommandBase as the type argument rather than the concrete type.
        /// </summary>
        protected virtual void SendMessage()
        {
            ATrace.Log("HardwareCommandBase Rsp:" + this.GetType().ToString());
            Message.Send<HardwareCommandBase>(this);
        }


        #endregion

    }
//REQ
public class REQ_AUTO_TAKE_PHOTO_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_AUTO_TAKE_PHOTO_CMD : HardwareInterface.HardwareCommandBase
{
    /// <summary>
    /// Payload fields are public and filled in by whatever code builds the response before it is
    /// sent.
    /// </summary>
    public bool _break;
    public bool _Success;
    public int _Sec;

    /// <summary>
    /// Sealed, so further subclasses cannot change the type argument this response is sent under;
    /// the same pattern repeats in the response classes below.
    /// </summary>
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_AUTO_TAKE_PHOTO_CMD>(this);

    }
}
//REQ
public class REQ_CAPTURE_STATE_CMD : HardwareInterface.HardwareCommandBase
{

}
//RSP
public class RSP_CAPTURE_STATE_CMD : HardwareInterface.HardwareCommandBase
{
    /// <summary>
    /// A separate type from RSP_SET_PHOTO_MODE_CMD.CAPTURESTATE, which starts with NULL, so PHOTO
    /// is 0 here but 2 there.
    /// </summary>
    public enum CAPTURESTATE
    {
        PHOTO,
        VEDIO,
    }

    public CAPTURESTATE _State;
    public bool _Success;

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_CAPTURE_STATE_CMD>(this);

    }
}
//REQ
public class REQ_CONTINUOUS_CAPTURE_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_CONTINUOUS_CAPTURE_CMD : HardwareInterface.HardwareCommandBase
{
    public bool _break;
    public bool _Success;
    public int _Count;

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_CONTINUOUS_CAPTURE_CMD>(this);

    }
}
//REQ
public class REQ_GET_PROFESSIONAL_CMD : HardwareInterface.HardwareCommandBase
{

}
//RSP
public class RSP_GET_PROFESSIONAL_CMD : HardwareInterface.HardwareCommandBase
{
    public bool _Success;

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_GET_PROFESSIONAL_CMD>(this);

    }
}
//REQ
public class REQ_GET_STABLE_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_GET_STABLE_CMD : HardwareInterface.HardwareCommandBase
{
    public bool _Success;
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_GET_STABLE_CMD>(this);

    }
}
//REQ
public class REQ_MOTION_TAKE_PHOTO_FINISH_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_MOTION_TAKE_PHOTO_FINISH_CMD : HardwareInterface.HardwareCommandBase
{
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_MOTION_TAKE_PHOTO_FINISH_CMD>(this);

    }
}
//REQ
public class REQ_NOTION_TAKE_PHOTO_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_NOTION_TAKE_PHOTO_CMD : HardwareInterface.HardwareCommandBase
{

    public bool _break;
    public bool _Success;
    public int _Count;
    //add
    public int _Index;
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_NOTION_TAKE_PHOTO_CMD>(this);

    }
}
//REQ
public class REQ_SET_DISTANCE_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_SET_DISTANCE_CMD : HardwareInterface.HardwareCommandBase
{
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SET_DISTANCE_CMD>(this);

    }
}
//REQ
public class REQ_SET_EV_CMD : HardwareInterface.HardwareCommandBase
{

}
//RSP
public class RSP_SET_EV_CMD : HardwareInterface.HardwareCommandBase
{

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SET_EV_CMD>(this);

    }
}
//REQ
public class REQ_SET_EVTIME_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_SET_EVTIME_CMD : HardwareInterface.HardwareCommandBase
{

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SET_EVTIME_CMD>(this);

    }
}
//REQ
public class REQ_SET_HDR_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_SET_HDR_CMD : HardwareInterface.HardwareCommandBase
{

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SET_HDR_CMD>(this);

    }
}
//REQ
public class REQ_SET_ISO_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_SET_ISO_CMD : HardwareInterface.HardwareCommandBase
{

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SET_ISO_CMD>(this);

    }
}
//REQ
public class REQ_SET_OPTICALFLOW_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_SET_OPTICALFLOW_CMD : HardwareInterface.HardwareCommandBase
{

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SET_OPTICALFLOW_CMD>(this);

    }
}
//REQ
public class REQ_SET_PHOTO_MODE_CMD : HardwareInterface.HardwareCommandBase
{

}
//RSP
public class RSP_SET_PHOTO_MODE_CMD : HardwareInterface.HardwareCommandBase
{
    /// <summary>
    /// Static, so one flag is shared by every instance and keeps its value between responses; it
    /// starts true.
    /// </summary>
    public static bool _Done = true;
    /// <summary>
    /// Member order sets the values: NULL is 0, VIDEO is 1, PHOTO is 2.
    /// </summary>
    public enum CAPTURESTATE
    {
        NULL,
        VIDEO,
        PHOTO,
    }
    public ECONNTECTSTATE _State;



    /// <summary>
    /// Nested separately in this class, RSP_SET_PHOTO_QUALITY_CMD and RSP_CONNECT_DEVICE_CMD, so
    /// the three same-named enums are distinct types; moving a value between them needs a cast,
    /// which maps by member order.
    /// </summary>
    public enum ECONNTECTSTATE
    {



        NUll,
        ECS_SUCCESS,
        ECS_FAILED,
        ECS_OFF_LINE,
        ECS_TIMEOUT_RECONNECT_RESP,
        GET_IQPARAM_RESP,
    }
    public CAPTURESTATE _CaptureState;
    /// <summary>
    /// Replaces the default handling: it updates the device's cached mode values first and then
    /// notifies listeners, ignoring data.
    /// </summary>
    public override void ProcessRsp(System.Object data)
    {

        // Records photo mode as active (1) and video and RTSP modes as inactive (0) before
        // SendMessage, so a listener that reads these cached values sees the new mode.
        HardwareInterfaceManager.Instance.GetConnectDevice().SetValueByCmd(ENUM_COMMAND_DEF.REQ_SET_PHOTO_MODE, 1);
        HardwareInterfaceManager.Instance.GetConnectDevice().SetValueByCmd(ENUM_COMMAND_DEF.REQ_SET_VIDEO_MODE, 0);
        HardwareInterfaceManager.Instance.GetConnectDevice().SetValueByCmd(ENUM_COMMAND_DEF.REQ_SET_RTSP_MODE, 0);
        // Calls SendMessage directly, which has the same effect as base.ProcessRsp since the base
        // only does this.
        SendMessage();
    }
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SET_PHOTO_MODE_CMD>(this);

    }
}
//REQ
public class REQ_SET_PHOTO_QUALITY_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_SET_PHOTO_QUALITY_CMD : HardwareInterface.HardwareCommandBase
{
    public enum ECONNTECTSTATE
    {
        NUll,
        ECS_SUCCESS,
        ECS_FAILED,
        ECS_OFF_LINE,
        ECS_TIMEOUT_RECONNECT_RESP,
        GET_IQPARAM_RESP,
    }
    public ECONNTECTSTATE _State;
    public bool _Success;
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SET_PHOTO_QUALITY_CMD>(this);

    }
}
//REQ
public class REQ_SET_POSTPROCESS : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_SET_POSTPROCESS : HardwareInterface.HardwareCommandBase
{

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SET_POSTPROCESS>(this);

    }
}
//REQ
public class REQ_SET_RECORD_FISHEYE : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_SET_RECORD_FISHEYE : HardwareInterface.HardwareCommandBase
{

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SET_RECORD_FISHEYE>(this);

    }
}
//REQ
public class REQ_SET_STABLE_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_SET_STABLE_CMD : HardwareInterface.HardwareCommandBase
{

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SET_STABLE_CMD>(this);

    }
}
//REQ
public class REQ_SET_WB_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_SET_WB_CMD : HardwareInterface.HardwareCommandBase
{

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SET_WB_CMD>(this);

    }
}

//REQ
public class REQ_LIVE_STOP : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_LIVE_STOP : HardwareInterface.HardwareCommandBase
{

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_LIVE_STOP>(this);

    }
}
//REQ
public class REQ_TAKE_PHOTO_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_TAKE_PHOTO_CMD : HardwareInterface.HardwareCommandBase
{
    public bool _Success;
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_TAKE_PHOTO_CMD>(this);

    }
}

//REQ
public class REQ_TAKE_PIC_SOUND_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_TAKE_PIC_SOUND_CMD : HardwareInterface.HardwareCommandBase
{
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_TAKE_PIC_SOUND_CMD>(this);

    }
}
//REQ
public class REQ_TIME_TAKE_PHOTO_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_TIME_TAKE_PHOTO_CMD : HardwareInterface.HardwareCommandBase
{
    public bool _break;
    public bool _Success;
    public int _Sec;
    public int _Index;//add
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_TIME_TAKE_PHOTO_CMD>(this);

    }
}
//REQ
public class REQ_TIME_TAKE_VIDEO_CMD : HardwareInterface.HardwareCommandBase
{

    /// <summary>
    /// Sends the delayed-video command itself instead of building a message for the caller.
    /// </summary>
    public override object CreateMsg(object rawCmd, params object[] inputparams)

    {


        // Reads the delay stored on the connected device for REQ_TIME_TAKE_VIDEO at index 0, as a
        // string.
        string _sTime = HardwareInterfaceManager.Instance.GetConnectDevice().GetValueByCmd<string>(ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO, 0);
        int time = 0;
        // Convert.ToInt32 returns 0 for a null string and throws on text that is not a whole
        // number; on a throw the error is logged and the delay stays 0. Example: "10" gives a
        // delay of 10.
        try
        {
            time = System.Convert.ToInt32(_sTime);
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
        OSCAPI.Camera._setDelay msgparam = new OSCAPI.Camera._setDelay();
        msgparam.parameters = new OSCAPI.Camera._setDelay.Parameters();
        msgparam.parameters.type = "video";
        msgparam.parameters.delay = time;
        // etype is a static member of _setDelay, so this setting is shared by every _setDelay
        // message; it is set before sending.
        OSCAPI.Camera._setDelay.etype = OSCAPI.Camera._setDelay.EType.ET_VIDEO;
        OSCAPI.OSCApiUtility.mInstance.SendCommandExecute<OSCAPI.Camera._setDelay>(msgparam);

        // Returns null because the command has already gone out above, so the caller gets no
        // message object to send.
        return null;
    }
}
//RSP
public class RSP_TIME_TAKE_VIDEO_CMD : HardwareInterface.HardwareCommandBase
{
    /// <summary>
    /// A null payload ends here without notifying listeners.
    /// </summary>
    public override void ProcessRsp(System.Object data)
    {
        if (data != null)
        {
            if (data != null)
            {
                // data as string gives null when the payload is not a string; the text is
                // deserialized into a _setDelay reply.
                OSCAPI.Camera._setDelay msgdata = OSCAPI.OSCApiUtility.mInstance.Deserialize<OSCAPI.Camera._setDelay>(data as string);
                if (msgdata.state == "done")
                {
                    ATrace.Log("RSP_TIME_TAKE_PHOTO_CMD done");
                }
                // Stores the parsed reply as parameter 0 on this instance so listeners can read
                // it, then base.ProcessRsp calls SendMessage.
                this.AddParam<OSCAPI.Camera._setDelay>(msgdata, 0);
                base.ProcessRsp(msgdata);
            }
        }
    }
    /// <summary>
    /// Not sealed, unlike the other responses, so a derived class can still change how this
    /// response is sent.
    /// </summary>
    protected override void SendMessage()
    {
        Message.Send<RSP_TIME_TAKE_VIDEO_CMD>(this);
    }
}
//REQ
public class REQ_CONNECT_DEVICE_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_CONNECT_DEVICE_CMD : HardwareInterface.HardwareCommandBase
{

    public enum ECONNTECTSTATE
    {
        NUll,
        ECS_SUCCESS,
        ECS_FAILED,
        ECS_OFF_LINE,
        ECS_TIMEOUT_RECONNECT_RESP,
        GET_IQPARAM_RESP,
    }
    /// <summary>
    /// Uses this class's own nested ECONNTECTSTATE type.
    /// </summary>
    public ECONNTECTSTATE _State;
    public string _Reason;
    public byte[] data;//add
    public object rawMSG;//add
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_CONNECT_DEVICE_CMD>(this);

    }
}
//REQ
public class REQ_CONNECT_KEEPALIVE_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_CONNECT_KEEPALIVE_CMD : HardwareInterface.HardwareCommandBase
{

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_CONNECT_KEEPALIVE_CMD>(this);

    }
}
//REQ
public class REQ_DEVICE_CHECKKEY_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_DEVICE_CHECKKEY_CMD : HardwareInterface.HardwareCommandBase
{

}
//REQ
public class REQ_DISCONNECT_DEVICE_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_DISCONNECT_DEVICE_CMD : HardwareInterface.HardwareCommandBase
{
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_DISCONNECT_DEVICE_CMD>(this);

    }
}
//REQ
public class REQ_NET_CONNECT_STATE_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_NET_CONNECT_STATE_CMD : HardwareInterface.HardwareCommandBase
{
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_NET_CONNECT_STATE_CMD>(this);

    }
}
//REQ
public class REQ_SEARCH_DEVICE_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_SEARCH_DEVICE_CMD : HardwareInterface.HardwareCommandBase
{

    public enum ESEARCHSTATE
    {
        NULL,
        ECS_SEARCHING_DEVICE,
        ECS_FIND_DEVICE,
    }
    public ESEARCHSTATE _State;
    public object rawMSG;//add
    /// <summary>
    /// Empty here; a derived class can override it to act on the raw message of a found device.
    /// </summary>
    protected virtual void OnFindDevice(object rawiomsg)
    {


    }
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SEARCH_DEVICE_CMD>(this);

    }
}
//REQ
public class REQ_SENDGPS_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_SENDGPS_CMD : HardwareInterface.HardwareCommandBase
{

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SENDGPS_CMD>(this);

    }
}

//REQ
public class REQ_LOSTVIDEOPACK_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_LOSTVIDEOPACK_CMD : HardwareInterface.HardwareCommandBase
{

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_LOSTVIDEOPACK_CMD>(this);

    }
}
//REQ
public class REQ_RECORD_TO_FULL_DISK_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_RECORD_TO_FULL_DISK_CMD : HardwareInterface.HardwareCommandBase
{

    protected sealed override void SendMessage()
    {
        Message.Send<RSP_RECORD_TO_FULL_DISK_CMD>(this);

    }
}

//REQ
public class REQ_CHECK_TF_CARD_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_CHECK_TF_CARD_CMD : HardwareInterface.HardwareCommandBase
{
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_CHECK_TF_CARD_CMD>(this);

    }

    /// <summary>
    /// Reads the Hashtable cached on the connected device for REQ_CHECK_TF_CARD at index 0 and
    /// returns its "remain" entry. Example: an entry of "2048" returns 2048.
    /// </summary>
    public virtual long GetRemain()
    {
        try
        {

            Hashtable hash = HardwareInterfaceManager.Instance.GetConnectDevice().GetValueByCmd<Hashtable>(ENUM_COMMAND_DEF.REQ_CHECK_TF_CARD, 0);
            if (hash != null)
            {
                // A missing key yields null, which Convert.ToInt32 turns into 0; a non-numeric
                // value or one outside the int range throws and is caught below.
                return System.Convert.ToInt32(hash["remain"]);
            }
            return 0;
        }
        catch
        {
            // Any exception in the lookup or conversion returns 0, so 0 does not distinguish a
            // real zero from a failed read.
            return 0;
        }

    }
    /// <summary>
    /// Same lookup and the same 0 results on failure as GetRemain, reading the "total" entry
    /// instead.
    /// </summary>
    public virtual long GetTotal()
    {
        try
        {
            Hashtable hash = HardwareInterfaceManager.Instance.GetConnectDevice().GetValueByCmd<Hashtable>(ENUM_COMMAND_DEF.REQ_CHECK_TF_CARD, 0);
            if (hash != null)
            {
                return System.Convert.ToInt32(hash["total"]);
            }
            return 0;
        }
        catch
        {
            return 0;
        }

    }
}
//REQ
public class REQ_DELETE_FILE_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_DELETE_FILE_CMD : HardwareInterface.HardwareCommandBase
{
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_DELETE_FILE_CMD>(this);

    }
}
//REQ
public class REQ_DELETE_FILE_TF_FULL_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_DELETE_FILE_TF_FULL_CMD : HardwareInterface.HardwareCommandBase
{
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_DELETE_FILE_TF_FULL_CMD>(this);

    }
}
//REQ
public class REQ_FORMAT_TF_CARD_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_FORMAT_TF_CARD_CMD : HardwareInterface.HardwareCommandBase
{
    public bool _Success;
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_FORMAT_TF_CARD_CMD>(this);

    }
}
//REQ
public class REQ_GET_FILE_LIST_CMD : HardwareInterface.HardwareCommandBase
{

}

//RSP
public class RSP_GET_FILE_LIST_CMD : HardwareInterface.HardwareCommandBase
{
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_GET_FILE_LIST_CMD>(this);

    }
}
//REQ
public class REQ_GET_LATEST_FILE_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_GET_LATEST_FILE_CMD : HardwareInterface.HardwareCommandBase
{
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_GET_LATEST_FILE_CMD>(this);

    }
}

//REQ
public class REQ_GET_THUMBNAIL_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_GET_THUMBNAIL_CMD : HardwareInterface.HardwareCommandBase
{
    /// <summary>
    /// _Listener and _File travel with the response for listeners to use; Reset below is empty in
    /// this class and is what RemoteServiceInterface.ResetThumbnailProcess calls.
    /// </summary>
    public ThumbnailListener _Listener;
    public RawFile _File;
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_GET_THUMBNAIL_CMD>(this);

    }
    //重置文件下载结果属性，否则可能影响后面操作
    public virtual void Reset()
    {

    }
}
//REQ
public class REQ_INSERT_TF_CARD_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_INSERT_TF_CARD_CMD : HardwareInterface.HardwareCommandBase
{
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_INSERT_TF_CARD_CMD>(this);

    }
}
//REQ
public class REQ_REMOVE_TF_CARD_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_REMOVE_TF_CARD_CMD : HardwareInterface.HardwareCommandBase
{
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_REMOVE_TF_CARD_CMD>(this);

    }
}

//REQ
public class REQ_REQUEST_FILE_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_REQUEST_FILE_CMD : HardwareInterface.HardwareCommandBase
{
    /// <summary>
    /// TAG_DOWNLOAD_SUCCESS is pinned to 0 and the rest follow in order, so
    /// TAG_DOWNLOAD_WAITING_START is 6; inserting a member shifts every value after it.
    /// </summary>
    public enum ENUM_DOWNLOAD_STATE
    {
        TAG_DOWNLOAD_SUCCESS = 0,   //成功      
        TAG_DOWNLOAD_CANCEL,       //取消     
        TAG_DOWNLOAD_FAIL,          //失败   
        TAG_DOWNLOAD_START,         //开始      
        TAG_DOWNLOAD_PROGRESS,      //进度    
        TAG_DOWNLOAD_SUCCESS_ALL,   //全部成功
        TAG_DOWNLOAD_WAITING_START, //等待开始
    };
    /// <summary>
    /// _State, _File and _Progress describe one download update.
    /// </summary>
    public ENUM_DOWNLOAD_STATE _State;
    public RawFile _File;
    public float _Progress;
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_REQUEST_FILE_CMD>(this);

    }
    //重置文件下载结果属性，否则可能影响后面操作
    public virtual void Reset()
    {

    }
}

//REQ
public class REQ_SEND_RTMP_URL_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_SEND_RTMP_URL_CMD : HardwareInterface.HardwareCommandBase
{
    public bool _Success;
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_SEND_RTMP_URL_CMD>(this);

    }
}


//REQ
public class REQ_RECORD_ON_OFF_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_RECORD_ON_OFF_CMD : HardwareInterface.HardwareCommandBase
{
    public bool _Success;
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_RECORD_ON_OFF_CMD>(this);

    }
}

//REQ
public class REQ_RECORD_START_CMD : HardwareInterface.HardwareCommandBase
{
}
//RSP
public class RSP_RECORD_START_CMD : HardwareInterface.HardwareCommandBase
{
    /// <summary>
    /// The meaning of each _Code value is set by the code that fills this response.
    /// </summary>
    public int _Code;
    protected sealed override void SendMessage()
    {
        Message.Send<RSP_RECORD_START_CMD>(this);

    }
}



// REQ
public class REQ_RECORD_STATUS_CMD : HardwareInterface.HardwareCommandBase
{
}
}
