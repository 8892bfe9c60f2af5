/*
 * Camera commands work in request and reply pairs that share state through PiPlayerCmd. A setting
 * request records the value it sends in mSent before sending, and only a reply in state "done"
 * copies that value into the connected device's store, so a refused setting leaves the stored
 * value as it was. The connect reply starts the heartbeat coroutine only when the manager turns
 * from offline to online, and the heartbeat stops once the manager goes offline. Downloads leave
 * the command path: the request hands the file to the download tool with the reply command as
 * listener, and its callbacks update the file's locations before each broadcast.
 */
using CoreFramework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The PiPlayer device's commands: RegisterAllCmdClass takes the command classes of the namespace
// HardwareInterface.<_DeviceManifacture>. Each REQ builds an OSC camera command and sends it through
// OSCApiUtility (returning null, as REQ_TIME_TAKE_VIDEO_CMD does); each RSP reads the camera's reply,
// keeps it as parameter 0, updates the device value store and broadcasts itself.
namespace HardwareInterface.PiPlayer
{
    /// <summary>
    /// mSent holds one value per command, so a second request sent before the first reply arrives
    /// replaces the value that reply will store.
    /// </summary>
    static class PiPlayerCmd
    {
        // The value each setting command last sent, stored by its reply.
        public static readonly Dictionary<ENUM_COMMAND_DEF, string> mSent = new Dictionary<ENUM_COMMAND_DEF, string>();
        /// <summary>
        /// Seconds between keepalives; the first one goes out one interval after the heartbeat
        /// starts, not at once.
        /// </summary>
        public const float HEART_INTERVAL = 1f;

        static HardwareInterfaceManager Manager { get { return MonoSingleton<HardwareInterfaceManager>.Instance; } }

        // The value the caller gives (the settings menu passes the chosen value), else the stored one.
        public static string Value(ENUM_COMMAND_DEF cmd, object[] inputparams)
        {
            // Only a string in the first slot is taken as given. A null or empty array, a null
            // first element or a non-string argument all fall back to the stored value.
            string given = inputparams != null && inputparams.Length > 0 ? inputparams[0] as string : null;
            return given ?? Manager.GetConnectDevice().GetValueByCmd<string>(cmd);
        }

        public static void Send<T>(T msg)
        {
            // Every request here except the video delay one goes out through this call to
            // OSCApiUtility.
            OSCAPI.OSCApiUtility.mInstance.SendCommandExecute<T>(msg);
        }

        public static object SetResolution(ENUM_COMMAND_DEF cmd, string type, OSCAPI.Camera._setResolution.EType etype, object[] inputparams)
        {
            OSCAPI.Camera._setResolution msg = new OSCAPI.Camera._setResolution();
            msg.parameters = new OSCAPI.Camera._setResolution.Parameters();
            msg.parameters.type = type;
            // The value is recorded in mSent in the same step it is put in the message, so the
            // reply stores exactly what was sent.
            msg.parameters.resolution = mSent[cmd] = Value(cmd, inputparams);
            // etype is assigned through the type name, so it is held by the _setResolution type
            // rather than by this message.
            OSCAPI.Camera._setResolution.etype = etype;
            Send(msg);
            return null;
        }

        public static object SetDelay(ENUM_COMMAND_DEF cmd, string type, OSCAPI.Camera._setDelay.EType etype, object[] inputparams)
        {
            string value = mSent[cmd] = Value(cmd, inputparams);
            int delay;
            // On text that is not a whole number, TryParse leaves delay at 0. So "abc" sends a
            // delay of 0 while mSent still keeps "abc" for the reply to store, and "5" sends 5.
            int.TryParse(value, out delay);
            OSCAPI.Camera._setDelay msg = new OSCAPI.Camera._setDelay();
            msg.parameters = new OSCAPI.Camera._setDelay.Parameters();
            msg.parameters.type = type;
            msg.parameters.delay = delay;
            OSCAPI.Camera._setDelay.etype = etype;
            Send(msg);
            return null;
        }

        // A done reply of a setting stores the value its request sent, which tells the listeners.
        public static T Reply<T>(HardwareCommandBase rsp, object data, ENUM_COMMAND_DEF setting = ENUM_COMMAND_DEF.NONE) where T : OSCAPI.Camera.RspCommand
        {
            // data is either the reply object already or its text, which is deserialized into T.
            T msg = data as T ?? OSCAPI.OSCApiUtility.mInstance.Deserialize<T>(data as string);
            // The reply is attached as parameter 0 before its state is checked, so listeners get
            // it on failure too.
            rsp.AddParam<T>(msg, 0);
            string value;
            // Storing needs all of these: a reply, state "done", a setting other than NONE and a
            // value recorded by its request. Session, keepalive, list, delete and preview replies
            // pass no setting and never store.
            if (msg != null && msg.state == "done" && setting != ENUM_COMMAND_DEF.NONE && mSent.TryGetValue(setting, out value))
            {
                Manager.GetConnectDevice().SetValueByCmd(setting, value);
            }
            return msg;
        }

        // While online, a heartbeat keeps the camera's session.
        public static IEnumerator Heartbeat()
        {
            while (Manager.IsOnline())
            {
                yield return new WaitForSeconds(HEART_INTERVAL);
                // Online is checked again after the wait, so no keepalive goes out if the device
                // went offline meanwhile; the loop then ends at its next test.
                if (Manager.IsOnline())
                {
                    Manager.Req_Command(ENUM_COMMAND_DEF.REQ_CONNECT_KEEPALIVE);
                }
            }
        }
    }

    // Session
    public class REQ_CONNECT_DEVICE_CMD : HardwareInterface.REQ_CONNECT_DEVICE_CMD
    {
        public override object CreateMsg(object rawCmd, params object[] inputparams)
        {
            OSCAPI.Camera.startSession msg = new OSCAPI.Camera.startSession();
            msg.parameters = new OSCAPI.Camera.startSession.Parameters();
            PiPlayerCmd.Send(msg);
            return null;
        }
    }

    public class RSP_CONNECT_DEVICE_CMD : HardwareInterface.RSP_CONNECT_DEVICE_CMD
    {
        public override void ProcessRsp(object data)
        {
            OSCAPI.Camera.startSession msg = PiPlayerCmd.Reply<OSCAPI.Camera.startSession>(this, data);
            // Only a done reply carrying results counts as connected; any other reply, including a
            // missing one, sets the failed state.
            if (msg != null && msg.state == "done" && msg.results != null)
            {
                // The session id, firmware version and channel are taken from the reply before the
                // device is marked online.
                OSCAPI.OSCApiUtility._CurrentSessionID = msg.results.sessionId;
                HardwareInterface.PIPlayer.PiPlayerService service = HardwareInterface.PIPlayer.PiPlayerService.mInstance;
                service.SetFirmwareVersion(msg.results.firmwareVersion);
                service.SetChannel(msg.results.channel);
                // Online is read before it is set, so a connect reply that arrives while already
                // online does not start a second heartbeat beside the running one.
                bool wasOnline = MonoSingleton<HardwareInterfaceManager>.Instance.IsOnline();
                MonoSingleton<HardwareInterfaceManager>.Instance.SetOnline(true);
                if (!wasOnline)
                {
                    service.StartCoroutine(PiPlayerCmd.Heartbeat());
                }
                _State = ECONNTECTSTATE.ECS_SUCCESS;
            }
            else
            {
                _State = ECONNTECTSTATE.ECS_FAILED;
            }
            // The base call comes after _State is set, so its handling sees the outcome.
            base.ProcessRsp(data);
        }
    }

    public class REQ_CONNECT_KEEPALIVE_CMD : HardwareInterface.REQ_CONNECT_KEEPALIVE_CMD
    {
        public override object CreateMsg(object rawCmd, params object[] inputparams)
        {
            // Sent by the heartbeat through Req_Command once per HEART_INTERVAL while online; the
            // reply is only attached and broadcast.
            PiPlayerCmd.Send(new OSCAPI.Camera._getHeart());
            return null;
        }
    }

    public class RSP_CONNECT_KEEPALIVE_CMD : HardwareInterface.RSP_CONNECT_KEEPALIVE_CMD
    {
        public override void ProcessRsp(object data)
        {
            PiPlayerCmd.Reply<OSCAPI.Camera._getHeart>(this, data);
            base.ProcessRsp(data);
        }
    }

    // Settings: photo, video and fisheye-video resolution
    public class REQ_SET_PHOTO_QUALITY_CMD : HardwareInterface.REQ_SET_PHOTO_QUALITY_CMD
    {
        public override object CreateMsg(object rawCmd, params object[] inputparams)
        {
            return PiPlayerCmd.SetResolution(ENUM_COMMAND_DEF.REQ_SET_PHOTO_QUALITY, "photo", OSCAPI.Camera._setResolution.EType.ET_PHOTO, inputparams);
        }
    }

    public class RSP_SET_PHOTO_QUALITY_CMD : HardwareInterface.RSP_SET_PHOTO_QUALITY_CMD
    {
        public override void ProcessRsp(object data)
        {
            OSCAPI.Camera._setResolution msg = PiPlayerCmd.Reply<OSCAPI.Camera._setResolution>(this, data, ENUM_COMMAND_DEF.REQ_SET_PHOTO_QUALITY);
            // Of the replies here, only photo quality and photo delay set _Success, and both set
            // it true only for a done reply.
            _Success = msg != null && msg.state == "done";
            base.ProcessRsp(data);
        }
    }

    public class REQ_SET_RECORDER_QUALITY_CMD : HardwareInterface.REQ_SET_RECORDER_QUALITY_CMD
    {
        public override object CreateMsg(object rawCmd, params object[] inputparams)
        {
            return PiPlayerCmd.SetResolution(ENUM_COMMAND_DEF.REQ_SET_RECORDER_QUALITY, "video", OSCAPI.Camera._setResolution.EType.ET_VIDEO, inputparams);
        }
    }

    public class RSP_SET_RECORDER_QUALITY_CMD : HardwareInterface.RSP_SET_RECORDER_QUALITY_CMD
    {
        public override void ProcessRsp(object data)
        {
            PiPlayerCmd.Reply<OSCAPI.Camera._setResolution>(this, data, ENUM_COMMAND_DEF.REQ_SET_RECORDER_QUALITY);
            base.ProcessRsp(data);
        }
    }

    public class REQ_SET_RECORDER_FEYE_QUALITY_CMD : HardwareCommandBase
    {
        public override object CreateMsg(object rawCmd, params object[] inputparams)
        {
            return PiPlayerCmd.SetResolution(ENUM_COMMAND_DEF.REQ_SET_RECORDER_FEYE_QUALITY, "video_feye", OSCAPI.Camera._setResolution.EType.ET_VIDEO_FEYE, inputparams);
        }
    }

    public class RSP_SET_RECORDER_FEYE_QUALITY_CMD : HardwareCommandBase
    {
        public override void ProcessRsp(object data)
        {
            PiPlayerCmd.Reply<OSCAPI.Camera._setResolution>(this, data, ENUM_COMMAND_DEF.REQ_SET_RECORDER_FEYE_QUALITY);
            base.ProcessRsp(data);
        }

        /// <summary>
        /// The fisheye and street-view commands derive from HardwareCommandBase, so each reply
        /// overrides SendMessage to broadcast itself under its own type.
        /// </summary>
        protected sealed override void SendMessage()
        {
            Message.Send<RSP_SET_RECORDER_FEYE_QUALITY_CMD>(this);
        }
    }

    // Settings: time-take delays for photo, video, fisheye video and street view
    public class REQ_TIME_TAKE_PHOTO_CMD : HardwareInterface.REQ_TIME_TAKE_PHOTO_CMD
    {
        public override object CreateMsg(object rawCmd, params object[] inputparams)
        {
            return PiPlayerCmd.SetDelay(ENUM_COMMAND_DEF.REQ_TIME_TAKE_PHOTO, "photo", OSCAPI.Camera._setDelay.EType.ET_PHOTO, inputparams);
        }
    }

    public class RSP_TIME_TAKE_PHOTO_CMD : HardwareInterface.RSP_TIME_TAKE_PHOTO_CMD
    {
        public override void ProcessRsp(object data)
        {
            OSCAPI.Camera._setDelay msg = PiPlayerCmd.Reply<OSCAPI.Camera._setDelay>(this, data, ENUM_COMMAND_DEF.REQ_TIME_TAKE_PHOTO);
            _Success = msg != null && msg.state == "done";
            base.ProcessRsp(data);
        }
    }

    // The video delay's request is the device-independent one, which sends the stored value.
    public class REQ_TIME_TAKE_VIDEO_CMD : HardwareInterface.REQ_TIME_TAKE_VIDEO_CMD
    {
        public override object CreateMsg(object rawCmd, params object[] inputparams)
        {
            // Null inputs make mSent hold the device's stored delay even when the caller passes a
            // value, so a done reply writes back the stored value.
            PiPlayerCmd.mSent[ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO] = PiPlayerCmd.Value(ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO, null);
            return base.CreateMsg(rawCmd, inputparams);
        }
    }

    public class RSP_TIME_TAKE_VIDEO_CMD : HardwareInterface.RSP_TIME_TAKE_VIDEO_CMD
    {
        public override void ProcessRsp(object data)
        {
            PiPlayerCmd.Reply<OSCAPI.Camera._setDelay>(this, data, ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO);
            base.ProcessRsp(data);
        }
    }

    public class REQ_TIME_TAKE_VIDEO_FEYE_CMD : HardwareCommandBase
    {
        public override object CreateMsg(object rawCmd, params object[] inputparams)
        {
            return PiPlayerCmd.SetDelay(ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO_FEYE, "video_feye", OSCAPI.Camera._setDelay.EType.ET_VIDEO_FEYE, inputparams);
        }
    }

    public class RSP_TIME_TAKE_VIDEO_FEYE_CMD : HardwareCommandBase
    {
        public override void ProcessRsp(object data)
        {
            PiPlayerCmd.Reply<OSCAPI.Camera._setDelay>(this, data, ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO_FEYE);
            base.ProcessRsp(data);
        }

        /// <summary>
        /// Broadcasts under this reply's own type, as the fisheye quality reply does.
        /// </summary>
        protected sealed override void SendMessage()
        {
            Message.Send<RSP_TIME_TAKE_VIDEO_FEYE_CMD>(this);
        }
    }

    public class REQ_TIME_TAKE_VIDEO_STREET_CMD : HardwareCommandBase
    {
        public override object CreateMsg(object rawCmd, params object[] inputparams)
        {
            return PiPlayerCmd.SetDelay(ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO_STREET, "video_street_view", OSCAPI.Camera._setDelay.EType.ET_VIDEO_STREET, inputparams);
        }
    }

    public class RSP_TIME_TAKE_VIDEO_STREET_CMD : HardwareCommandBase
    {
        public override void ProcessRsp(object data)
        {
            PiPlayerCmd.Reply<OSCAPI.Camera._setDelay>(this, data, ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO_STREET);
            base.ProcessRsp(data);
        }

        /// <summary>
        /// Broadcasts under this reply's own type, as the fisheye quality reply does.
        /// </summary>
        protected sealed override void SendMessage()
        {
            Message.Send<RSP_TIME_TAKE_VIDEO_STREET_CMD>(this);
        }
    }

    // Files: the camera's list, delete, and the download of one file into the media folder
    public class REQ_GET_FILE_LIST_CMD : HardwareInterface.REQ_GET_FILE_LIST_CMD
    {
        public override object CreateMsg(object rawCmd, params object[] inputparams)
        {
            OSCAPI.Camera.listFiles msg = new OSCAPI.Camera.listFiles();
            msg.parameters = new OSCAPI.Camera.listFiles.Parameters();
            // Asks for all file types, at most 1000 entries in one request.
            msg.parameters.fileType = "all";
            msg.parameters.entryCount = 1000;
            PiPlayerCmd.Send(msg);
            return null;
        }
    }

    public class RSP_GET_FILE_LIST_CMD : HardwareInterface.RSP_GET_FILE_LIST_CMD
    {
        public override void ProcessRsp(object data)
        {
            OSCAPI.Camera.listFiles msg = PiPlayerCmd.Reply<OSCAPI.Camera.listFiles>(this, data);
            if (msg != null && msg.state == "done" && msg.results != null && msg.results.entries != null)
            {
                // Each entry of a done reply is passed to RawFile.AddsFile2RawFile; a reply that
                // is not done or has no entries adds nothing.
                foreach (OSCAPI.Camera.listFiles.Results.Entry entry in msg.results.entries)
                {
                    RawFile.AddsFile2RawFile(entry);
                }
            }
            base.ProcessRsp(data);
        }
    }

    public class REQ_DELETE_FILE_CMD : HardwareInterface.REQ_DELETE_FILE_CMD
    {
        public override object CreateMsg(object rawCmd, params object[] inputparams)
        {
            // inputparams[0] must be a List<RawFile>; files not present on the camera are left
            // out.
            List<RawFile> files = inputparams[0] as List<RawFile>;
            string[] urls = files.Where(f => f.ExistInLocation(RawFile.LocationFlags.Remote)).Select(f => f.getUrlRaw()).ToArray();
            // When none of the files is on the camera, no delete message is sent.
            if (urls.Length > 0)
            {
                OSCAPI.Camera.delete msg = new OSCAPI.Camera.delete();
                msg.parameters = new OSCAPI.Camera.delete.Parameters();
                msg.parameters.fileUrls = urls;
                PiPlayerCmd.Send(msg);
            }
            return null;
        }
    }

    public class RSP_DELETE_FILE_CMD : HardwareInterface.RSP_DELETE_FILE_CMD
    {
        public override void ProcessRsp(object data)
        {
            // A delete reply is only attached and broadcast; the file list is not changed here.
            PiPlayerCmd.Reply<OSCAPI.Camera.delete>(this, data);
            base.ProcessRsp(data);
        }
    }

    // The camera serves its files over plain HTTP: the download queue fetches them, and RSP_REQUEST_FILE
    // reports each step of the download.
    public class REQ_REQUEST_FILE_CMD : HardwareInterface.REQ_REQUEST_FILE_CMD
    {
        public override object CreateMsg(object rawCmd, params object[] inputparams)
        {
            RawFile file = (RawFile)inputparams[0];
            // The reply command is taken from the remote service and given to the download tool as
            // its listener, so each download step runs its Report.
            RSP_REQUEST_FILE_CMD rsp = MonoSingleton<HardwareInterfaceManager>.Instance.GetRemoteDeviceService().GetCmd<HardwareInterface.RSP_REQUEST_FILE_CMD>() as RSP_REQUEST_FILE_CMD;
            // The trailing slash is trimmed from the media path, so "/media/" becomes "/media".
            string dir = MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService().GetMediaPath().TrimEnd('/');
            // Transfer is added before the download starts; Report removes it on every state other
            // than start and progress.
            file.AddLocation(RawFile.LocationFlags.Transfer);
            UNDLTool.getInstance().downloadFile(new UNDLFile(file.getName(), file.getUrl(), dir, file.getSize(), file), rsp);
            return null;
        }
    }

    public class RSP_REQUEST_FILE_CMD : HardwareInterface.RSP_REQUEST_FILE_CMD, UNDLToolCallbackListener
    {
        void Report(string name, ENUM_DOWNLOAD_STATE state, float progress = 0)
        {
            LocalDeviceServiceBase local = MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService();
            // The file is looked up again by name in the local service. A name it does not know
            // leaves _File null and the locations untouched, while the step is still processed.
            _File = local.GetFile(name);
            _State = state;
            _Progress = progress;
            // Start and progress keep Transfer; success, success-all, failure and cancel remove
            // it. Only a single-file success sets the local path and adds the Local location.
            if (_File != null && state != ENUM_DOWNLOAD_STATE.TAG_DOWNLOAD_START && state != ENUM_DOWNLOAD_STATE.TAG_DOWNLOAD_PROGRESS)
            {
                _File.RemoveLocation(RawFile.LocationFlags.Transfer);
                if (state == ENUM_DOWNLOAD_STATE.TAG_DOWNLOAD_SUCCESS)
                {
                    _File.setLocation(local.GetMediaPath(name));
                    local.AddFileLocation(RawFile.LocationFlags.Local, _File);
                }
            }
            // ProcessRsp runs for every step, each progress update included, with the file name as
            // data.
            ProcessRsp(name);
        }

        public void downloadStartRtn(string name) { Report(name, ENUM_DOWNLOAD_STATE.TAG_DOWNLOAD_START); }
        public void downloadProgressRtn(string name, float progress) { Report(name, ENUM_DOWNLOAD_STATE.TAG_DOWNLOAD_PROGRESS, progress); }
        public void downloadSuccessRtn(string name) { Report(name, ENUM_DOWNLOAD_STATE.TAG_DOWNLOAD_SUCCESS, 1); }
        /// <summary>
        /// Reported like a success, but because only TAG_DOWNLOAD_SUCCESS sets the local path, it
        /// only clears Transfer.
        /// </summary>
        public void downloadallSuccess(string name) { Report(name, ENUM_DOWNLOAD_STATE.TAG_DOWNLOAD_SUCCESS_ALL, 1); }
        /// <summary>
        /// The error text is dropped; an exception is reported as a plain failure too.
        /// </summary>
        public void downloadFailRtn(string name, string error) { Report(name, ENUM_DOWNLOAD_STATE.TAG_DOWNLOAD_FAIL); }
        public void downloadCancelRtn(string name) { Report(name, ENUM_DOWNLOAD_STATE.TAG_DOWNLOAD_CANCEL); }
        public void downloadExceptionRtn(string name) { Report(name, ENUM_DOWNLOAD_STATE.TAG_DOWNLOAD_FAIL); }
    }

    // Video stream (the camera's preview) start and stop
    public class REQ_START_VIDEO_STREAM_CMD : HardwareInterface.REQ_START_VIDEO_STREAM_CMD
    {
        public override object CreateMsg(object rawCmd, params object[] inputparams)
        {
            OSCAPI.Camera._startPreview msg = new OSCAPI.Camera._startPreview();
            msg.parameters = new OSCAPI.Camera._startPreview.Parameters();
            PiPlayerCmd.Send(msg);
            return null;
        }
    }

    public class RSP_START_VIDEO_STREAM_CMD : HardwareInterface.RSP_START_VIDEO_STREAM_CMD
    {
        public override void ProcessRsp(object data)
        {
            // The preview replies are only attached and broadcast; neither changes any state here.
            PiPlayerCmd.Reply<OSCAPI.Camera._startPreview>(this, data);
            base.ProcessRsp(data);
        }
    }

    public class REQ_STOP_VIDEO_STREAM_CMD : HardwareInterface.REQ_STOP_VIDEO_STREAM_CMD
    {
        public override object CreateMsg(object rawCmd, params object[] inputparams)
        {
            OSCAPI.Camera._stopPreview msg = new OSCAPI.Camera._stopPreview();
            msg.parameters = new OSCAPI.Camera._stopPreview.Parameters();
            PiPlayerCmd.Send(msg);
            return null;
        }
    }

    public class RSP_STOP_VIDEO_STREAM_CMD : HardwareInterface.RSP_STOP_VIDEO_STREAM_CMD
    {
        public override void ProcessRsp(object data)
        {
            PiPlayerCmd.Reply<OSCAPI.Camera._stopPreview>(this, data);
            base.ProcessRsp(data);
        }
    }
}
