/*
 * Supplies the default behavior of a remote device service, which device-specific services extend
 * by overriding its virtual members. Most defaults do little: Send only logs, lookups return null,
 * false or ENUM_COMMAND_DEF.NONE, and the status and lifecycle hooks are empty. The defaults that
 * act route through HardwareInterfaceManager to request video stream start or stop, reset the
 * thumbnail response held by the current remote service, or get a thumbnail path from the local
 * service.
 */
using UnityEngine;
using CoreFramework;

namespace HardwareInterface
{
    public class RemoteServiceInterface : ServiceBase
    {
        protected bool _bFirstInit = true;

        /// <summary>
        /// Also names the folder InitConfig loads localization from, so the base value gives
        /// "Xml/Hardware/Series/Base/localization".
        /// </summary>
        [HideInInspector]
        public virtual string _DeviceManifacture
        {
            get
            {
                return "Base";
            }
        }
        public virtual bool _NeedServerVersionAutoUpdate
        {
            get
            {
                return false;
            }
        }

        public virtual string _VersionType
        {
            get
            {

                return "Base";
            }
        }


        public virtual void Send(ENUM_COMMAND_DEF cmd, params object[] inputparams)
        {

            // Matches keepalive by enum name and leaves it out of the log; every other command is
            // logged. No command is actually transmitted in this base.
            if (cmd.ToString() != "REQ_CONNECT_KEEPALIVE")
            {
                Debug.LogFormat("RemoteServiceInterface Send Cmd: <color=#0F8DA7FF> {0} </color>", cmd);
            }
        }

        /// <summary>
        /// Returning null means ResetThumbnailProcess finds nothing to reset unless the active
        /// service overrides this.
        /// </summary>
        public virtual T GetCmd<T>() where T : HardwareCommandBase
        {
            return null;
        }



        public virtual ENUM_COMMAND_DEF GetCmdByDefCmdString(string s)
        {

            return ENUM_COMMAND_DEF.NONE;
        }
        public virtual ENUM_COMMAND_DEF GetCmdByRawCmdString(string s)
        {
            return ENUM_COMMAND_DEF.NONE;
        }
        public virtual void  StartVideoStream()
        {
            // Goes through the manager's Req_Command, so a service that handles
            // REQ_START_VIDEO_STREAM there receives it without overriding this method.
            HardwareInterfaceManager.Instance.Req_Command( ENUM_COMMAND_DEF.REQ_START_VIDEO_STREAM );

        }

        public virtual void StopVideoStream()
        {
            HardwareInterfaceManager.Instance.Req_Command( ENUM_COMMAND_DEF.REQ_STOP_VIDEO_STREAM );
        }



        public virtual string GetPhotoParam(string filePathName)
        {
            Debug.LogWarning("NotImplementedException");
            return null;
        }
        public virtual string GetVideoParam(string filePathName)
        {
            Debug.LogWarning("NotImplementedException");
            return null;
        }
        public virtual bool ContainsCmd(ENUM_COMMAND_DEF cmd)
        {
            return false;
        }

        protected virtual void InitConfig()
        {
            LocalizationConfig.Instance.Init("Xml/Hardware/Series/" + _DeviceManifacture + "/localization");
        }

        protected virtual void InitDecoder()
        {
            DecoderManager.Instance.Init();
        }
        public virtual void ResetThumbnailProcess()

        {
            // Asks the manager's current remote service, which need not be this instance, for the
            // thumbnail response.
            var cmd = HardwareInterfaceManager.Instance.GetRemoteDeviceService().GetCmd<RSP_GET_THUMBNAIL_CMD>();
            if (cmd != null)
            {
                cmd.Reset();
            }
        }
        public virtual void SetSeriviceWorkingStatus(bool isOffline)
        {

        }

        public virtual void SetCheckingSeriviceWorkingStatus(bool isChecking)
        {
        }

        public virtual void SetDefaultPortraitOrientation()
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
        public virtual void SetFileCreateTime(RawFile file)
        {
            // Sets every component to 1; services that know the real time override this.
            file.setCreateTime(1, 1, 1, 1, 1, 1);

        }
        //RawFile包含ThumbnailFullPath和Url两种方式的缩略图文件.
        public virtual void SetLocalThumbFullPathNameByFileName(RawFile file)
        {
            // Adds ".jpg" to the name returned by getFileNameNoEx, then asks the local device
            // service for the full thumbnail path under that name.
            string localFileName = HardwareInterfaceManager.getFileNameNoEx(file.getName()) + ".jpg";
            string localThumbFileFullPathName = HardwareInterfaceManager.Instance.GetLocalDeviceService().GetThumbPath(localFileName);
            file.setThumbLocal(localThumbFileFullPathName);
        }
        public virtual object CreateMsg(object rawCmd, params object[] inputparams)
        {
            return null;
        }
        public virtual void SwitchToSceneEntity()
        {
            // Loads the scene by name, so a scene called "AppMain_PI" must be in the build's scene
            // list.
            UnityEngine.SceneManagement.SceneManager.LoadScene("AppMain_PI");
        }

        public virtual void OnServiceInitComplete()
        {

        }
        public virtual void OnUILoadComplete()
        {

        }
    }
}
