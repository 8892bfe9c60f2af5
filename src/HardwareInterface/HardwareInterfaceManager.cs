/*
 * Manages one active remote device service, picked by name from the child objects, and a local
 * device service on the same object. It routes commands to the remote side and keeps local files,
 * cache copies and thumbnails in step when files are deleted. Init activates only the child named
 * after DeviceServiceSelector.CurrentDeviceServiceName, then initialises both services;
 * SwitchHardware deinitialises, toggles the children and calls Init again. RawDevice keeps a
 * static value store keyed by command name, and every write to it broadcasts a CmdValueChangeMsg.
 * Static helpers cover paths, sizes and copying.
 */
using CameraHandle;
using CoreFramework;
using OSCAPI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HardwareInterface
{
    public   class HardwareInterfaceManager : MonoSingleton<HardwareInterfaceManager>
    {
        /// <summary>
        /// Every RemoteServiceInterface under this object, inactive ones included, gathered once in
        /// Start; SwitchHardware toggles these by GameObject name.
        /// </summary>
        RemoteServiceInterface[] _RomoteDeviceServiceArr;
        /// <summary>
        /// The remote service currently in use, assigned by Init; Deinit, ReInit, ReDeinit,
        /// Req_Command and SwitchToSceneEntity all use it, so Init must have run first.
        /// </summary>
        RemoteServiceInterface _RemoteDeviceService;

        /// <summary>
        /// Taken from this GameObject itself, not from a child; it holds the online flag, the file
        /// records, the latest file and the cache paths.
        /// </summary>
        LocalDeviceServiceBase _LocalDeviceService;
        public bool _IsRefreshFileSystermView = true;
        public bool _IsSameDevice = false;
        public bool _IsScanToWatchLive = false;  //remote camera;
        public bool _IsRQCodeConnectCammer=false;
        public bool _IsVRMode = false;
        public bool _IsOldVersion = false;
        void Start()
        {
            // Paired with the RemoveListener call in OnDestroy, so the handler is not left
            // registered after this object is destroyed.
            Message.AddListener<RSP_DELETE_FILE_CMD>(OnRemoteFileDeleteCallback);

            // Passing true includes inactive children, which matters because Init deactivates all
            // but one of them.
            _RomoteDeviceServiceArr = GetComponentsInChildren<RemoteServiceInterface>(true);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Message.RemoveListener<RSP_DELETE_FILE_CMD>(OnRemoteFileDeleteCallback);
        }
        public void Init()
        {
            // Every child is deactivated first. GetComponentInChildren below skips inactive
            // children, so it can then resolve only to the service on the one child re-enabled
            // next.
            for (int childIndex = 0; childIndex < transform.childCount; childIndex++)
            {
                transform.GetChild(childIndex).gameObject.SetActive(false);
            }
            // The child name is the selector's value with "Service" appended, so a selector value
            // of "Cam" needs a child named "CamService".
            transform.Find(DeviceServiceSelector.CurrentDeviceServiceName + "Service").gameObject.SetActive(true);

            _RemoteDeviceService = GetComponentInChildren<RemoteServiceInterface>();
            _RemoteDeviceService.Init();
            _LocalDeviceService = GetComponent<LocalDeviceServiceBase>();

            _LocalDeviceService.Init();
        }

        public void Deinit()
        {
            _RemoteDeviceService.Deinit();
            _LocalDeviceService.Deinit();
        }
        public void ReInit()
        {
            _RemoteDeviceService.ReInit();
        }
        public void ReDeinit()
        {
            _RemoteDeviceService.ReDeinit();

        }
        /// <summary>
        /// Returns early when the named service is already current. Otherwise it deinitialises the
        /// current one, toggles the array by name and calls Init. Init then re-selects the active
        /// child from DeviceServiceSelector.CurrentDeviceServiceName, so the selector's value
        /// decides which child stays active.
        /// </summary>
        public void SwitchHardware(string name)
        {
            if (_RemoteDeviceService && _RemoteDeviceService.gameObject.name == name)
            {
                return;
            }
            if (_RemoteDeviceService)
            {
                Deinit();
            }
            foreach (RemoteServiceInterface item in _RomoteDeviceServiceArr)
            {
                if (item.gameObject.name == name)
                {
                    item.gameObject.SetActive(true);
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }

            Init();
        }

        /// <summary>
        /// Every outgoing command resets _IsOldVersion to false before the arguments are passed
        /// unchanged to the active remote service.
        /// </summary>
        public void Req_Command(ENUM_COMMAND_DEF cmd, params object[] arr)
        {
            _IsOldVersion = false;
            _RemoteDeviceService.Send(cmd, arr);
        }
        public void Req_Record_Quality()
        {
        }
        public void Req_Record_Quality(int x, int y)
        {
        }

        public RemoteServiceInterface GetRemoteDeviceService()
        {
            return _RemoteDeviceService;
        }
        public LocalDeviceServiceBase GetLocalDeviceService()
        {
            return _LocalDeviceService;
        }

        public bool IsOnline()
        {

            // Reports offline both when there is no local service and when its _IsOnline flag is
            // false.
            if (_LocalDeviceService == null || !_LocalDeviceService._IsOnline)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Only updates the flag when a local service exists. N_Broadcast_SetOnline is sent only on
        /// going offline with showconnectview true; going online broadcasts nothing.
        /// </summary>
        public void SetOnline(bool isOnline, bool showconnectview = true)
        {
            if (_LocalDeviceService)
            {

                _LocalDeviceService._IsOnline = isOnline;
                Debug.LogFormat("SetOnline:{0}", isOnline);
                if (isOnline==false&& showconnectview)
                {
                  
                    Bool_Base_Msg.Send<N_Broadcast_SetOnline>(isOnline);
                }
            }
        }

        public RawDevice GetConnectDevice()
        {
            return _LocalDeviceService.GetConnectedDevice();
        }



        /// <summary>
        /// Coroutine: yields one frame at a time while the selector name is empty, then asks the
        /// remote service to switch to the scene entity.
        /// </summary>
        public IEnumerator SwitchToSceneEntity()
        {
            while (DeviceServiceSelector.CurrentDeviceServiceName == "")
            {
                yield return 0;
            }

            _RemoteDeviceService.SwitchToSceneEntity();
        }

        public static string getClipboardText()
        {
            return GUIUtility.systemCopyBuffer.Trim();
        }

        /// <summary>
        /// Maps 0 to 1 and every other value to 0, so 1 gives 0 and 5 also gives 0.
        /// </summary>
        public static int getOppValue(int value)
        {
            if (value == 0)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// 检查文件夹
        /// </summary>
        public static void checkDir(string filePath)
        {
            if (filePath == null)
            {
                Debug.LogError("checkDir() filePath == null!");
            }

            // Directory.CreateDirectory also creates any missing parent folders along the path.
            if (!System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.CreateDirectory(filePath);
            }
        }

        /// <summary>
        /// Returns the text after the last dot, so "a.tar.gz" gives "gz". Null or empty input gives
        /// "". A name with no dot, or one ending in a dot such as "name.", is returned whole.
        /// </summary>
        public static string getExtensionName(string filename)
        {
            if (!string.IsNullOrEmpty(filename) && filename.Length > 0)
            {
                int dotIndex = filename.LastIndexOf('.');
                if (dotIndex > -1 && dotIndex < (filename.Length - 1))
                {
                    return filename.Substring(dotIndex + 1);
                }
            }
            else
            {
                return "";
            }
            return filename;
        }
        /// <summary>
        /// var path :string -> C:/Users/Administrator/Videos/VIDEO_0056.mp4
        /// return VIDEO_0056
        /// </summary>
        public static string getFileNameNoExFromPath(string filename)
        {
            if (filename != null && filename.Length > 0)
            {
                filename = filename.Replace("\\", "/");
                int lastSlashIndex = filename.LastIndexOf('/');
                int dotIndex = filename.LastIndexOf('.');
                if (dotIndex > -1 && dotIndex < (filename.Length))
                {
                    return filename.Substring(lastSlashIndex + 1, dotIndex - lastSlashIndex - 1);
                }
            }
            return filename;
        }
        /// <summary>
        /// vat path:string - > VIDEO_0056.mp4
        /// return VIDEO_0056
        /// </summary>
        public static string getFileNameNoEx(string filename)
        {
            if (filename != null && filename.Length > 0)
            {
                int dotIndex = filename.LastIndexOf('.');
                if (dotIndex > -1 && dotIndex < (filename.Length))
                {
                    return filename.Substring(0, dotIndex);
                }
            }
            return filename;
        }

        /// <summary>
        /// Splits on both separator kinds and keeps the last piece, so "dir\sub/x.jpg" gives
        /// "x.jpg", and a path ending in a separator gives "".
        /// </summary>
        public static string getFileNameFromAllPath(string allpath)
        {
            if (allpath != null && allpath.Length > 0)
            {
                string[] pathParts = allpath.Split('\\', '/');
                return pathParts[pathParts.Length - 1];


            }
            return allpath;

        }

        /// <summary>
        /// Bytes are divided by 1024 twice and rounded to two decimals, so 1572864 becomes 1.5 and
        /// the result is "1.5M".
        /// </summary>
        public static string getFileSizeInByte2M(long size)
        {
            return (Mathf.Round(((float)size / 1024 / 1024) * 100) / 100) + "M";
        }
        public static float getFileSizeInByte2M_ReturnF(long size)
        {
            return (Mathf.Round(((float)size / 1024 / 1024) * 100) / 100);
        }
        /// <summary>
        /// Same rounding, scaled to gigabytes: 2684354560 bytes gives 2.5, returned as "2.5G".
        /// </summary>
        public static string getFileSizeInByte2G(long size)
        {
            return (Mathf.Round(((float)size / 1024 / 1024 / 1024) * 100) / 100) + "G";
        }
        /// <summary>
        /// Produces exactly the same text as getFileSizeInByte2G.
        /// </summary>
        public static string FormatFileSize(long size)
        {
            return (Mathf.Round(((float)size / 1024 / 1024 / 1024) * 100) / 100) + "G";
        }
        /// <summary>
        /// Returns the rounded gigabyte figure as a number without a unit, so 2684354560 gives 2.5.
        /// </summary>
        public static float LongToFloat(long size)
        {
            return (Mathf.Round(((float)size / 1024 / 1024 / 1024) * 100) / 100);
        }




        /// <summary>
        /// Returns false when the source is absent or File.Copy throws, with the exception logged;
        /// otherwise true.
        /// </summary>
        public static bool copyFile(string from, string to)
        {
            if (System.IO.File.Exists(from) == false)
            {
                Debug.LogError(from + " can't find!");
                return false;
            }
            System.IO.FileInfo file = new System.IO.FileInfo(to);
            if (file.Exists)
            { //存在文件便删除后建立，相当于覆盖
                file.Delete();
            }

            if (!file.Directory.Exists)
            {//父目录不存在，便必须先建立父目录（conent）
                file.Directory.Create();
            }
            try
            {
                // File.Copy is called without the overwrite flag, so the earlier delete of an
                // existing target is what lets this replace it.
                System.IO.File.Copy(from, to);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Local copies are deleted first, then one delete request for the whole list goes to the
        /// device, including files that exist only locally. Success is broadcast at once with the
        /// full list; the reply handler later broadcasts again with the files the device confirmed.
        /// </summary>
        public void DeleteFiles(List<RawFile> files)
        {
            foreach (RawFile file in files)
            {
                if (file.ExistInLocation(RawFile.LocationFlags.Local))
                {
                    DeleteLocalFile(file);
                }
            }
            DeleteRemoteFiles(files);
            Message.Send<N_Broadcast_DeleteRemoteFile>(new N_Broadcast_DeleteRemoteFile() { _Success = true, _File = files });
        }

        /// <summary>
        /// Deletes the file at its recorded location and its cache copy, drops the Local flag from
        /// the record, and may delete the thumbnail.
        /// </summary>
        public void DeleteLocalFile(RawFile file)
        {
            System.IO.FileInfo localFileInfo = new System.IO.FileInfo(file.getLocation());
            if (localFileInfo.Exists)
            {
                localFileInfo.Delete();
            }
            else
            {
                ATrace.LogError(localFileInfo.FullName + " file not exist!");
            }
            // The cache path is built from the bare file name alone, so any folders in the
            // recorded location play no part in it.
            string fileChcheName = MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService().GetCachePath(System.IO.Path.GetFileName(file.getLocation()));
            System.IO.FileInfo cacheFileInfo = null;
            if (System.IO.File.Exists(fileChcheName))
            {
                cacheFileInfo = new System.IO.FileInfo(fileChcheName);
                if (cacheFileInfo.Exists)
                {
                    cacheFileInfo.Delete();
                }
                else
                {
                    ATrace.Log(cacheFileInfo.FullName + "file in cache not exist!");
                }
            }
            else
            {
                Debug.LogWarningFormat("Not found file in the cache:{0}", fileChcheName);
            }

            GetLocalDeviceService().RemoveFileLocation(RawFile.LocationFlags.Local, file);
            // The thumbnail is deleted only when, after the Local flag is removed, the record
            // lacks either the Remote or the Local location.
            if (!file.ExistInLocation(RawFile.LocationFlags.Remote) || !file.ExistInLocation(RawFile.LocationFlags.Local))
            {
                System.IO.FileInfo thumbFileInfo = new System.IO.FileInfo(file.getThumbLocal());
                if (thumbFileInfo.Exists)
                {
                    thumbFileInfo.Delete();
                }
                else
                {
                    ATrace.LogError(thumbFileInfo.FullName + " file not exist!");
                }
            }
        }

        public void DeleteRemoteFiles(List<RawFile> files)
        {
            // The whole list goes as a single command argument, so the remote service receives one
            // request rather than one per file.
            MonoSingleton<HardwareInterfaceManager>.Instance.Req_Command(ENUM_COMMAND_DEF.REQ_DELETE_FILE, files);
        }

        /// <summary>
        /// Does nothing for null or for files already held locally; DownloadCurFile below requests
        /// even a file that is already local.
        /// </summary>
        public void DownloadSpecifiedFile(RawFile file)
        {
            if (file == null || file.ExistInLocation(RawFile.LocationFlags.Local))
            {
                return;
            }
            Req_Command(ENUM_COMMAND_DEF.REQ_REQUEST_FILE, file);
        }




        public void DownloadCurFile(RawFile file)
        {
            if (file == null)
            {
                return;
            }
            Req_Command(ENUM_COMMAND_DEF.REQ_REQUEST_FILE, file);
        }
        #region Msg Callback
        /// <summary>
        /// Handles the device's delete reply. Each returned URL is matched to a record by bare file
        /// name; any local copy is deleted and both location flags are cleared. Missing records are
        /// then purged, a new latest file is chosen, and the matched files are broadcast.
        /// </summary>
        private void OnRemoteFileDeleteCallback(RSP_DELETE_FILE_CMD msg)
        {
            List<RawFile> rslt = new List<RawFile>();
            // The first parameter of the reply is read as an OSC camera delete result; a null
            // results field means no file is processed.
            OSCAPI.Camera.delete ret = msg.GetParam<OSCAPI.Camera.delete>(0);
            ATrace.Log("OnDeleteFileRsp Deleted:" + (ret.results != null ? ret.results.fileUrls.Length : 0));
            if (ret.results != null && ret.results.fileUrls.Length > 0)
            {
                foreach (string url in ret.results.fileUrls)
                {
                    RawFile file = MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService().GetFile(System.IO.Path.GetFileName(url));
                    if (file.ExistInLocation(RawFile.LocationFlags.Local))
                    {
                        MonoSingleton<HardwareInterfaceManager>.Instance.DeleteLocalFile(file);
                    }

                    MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService().RemoveFileLocation(RawFile.LocationFlags.Local | RawFile.LocationFlags.Remote, file);
                    rslt.Add(file);
                }
            }
            GetLocalDeviceService().ClearNotExist();
            // The latest file becomes the first remaining photo or video held locally or remotely,
            // or null when none remain, so a freshly deleted latest file is not shown afterwards.
            List<RawFile> filters = GetLocalDeviceService().GetFiles(RawFile.LocationFlags.Local | RawFile.LocationFlags.Remote, RawFile.FileType.TYPE_PHOTO | RawFile.FileType.TYPE_VIDEO);
            if (filters.Count == 0)
            {
                MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService()._LatestFile = null;
            }
            else
            {
                MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService()._LatestFile = filters[0];
            }
            Message.Send<N_Broadcast_DeleteRemoteFile>(new N_Broadcast_DeleteRemoteFile() { _Success = true, _File = rslt });
        }
        #endregion


    }

    /// <summary>
    /// Holds device and app setting values keyed by command name, read and written through typed
    /// getters and setters.
    /// </summary>
    [Serializable]
    public class RawDevice
    {
        /// <summary>
        /// Static, so every RawDevice instance reads and writes the same store.
        /// </summary>
        static Dictionary<string, object> _DataStoreDictionary = new Dictionary<string, object>();

        public RawDevice()
        {

        }

        /// <summary>
        /// True when the active remote service supports the command or a value has been stored
        /// under its key; needs the manager's remote service to be set.
        /// </summary>
        public bool ContainsCmd(ENUM_COMMAND_DEF cmd)
        {
            if (MonoSingleton<HardwareInterfaceManager>.Instance.GetRemoteDeviceService().ContainsCmd(cmd))
            {
                return true;
            }

            string key = GetKey(cmd);

            return _DataStoreDictionary.ContainsKey(key);
        }
        //remote invork local function
        public bool ContainsCmd(ENUM_APPSETTINGCMD cmd)
        {

            string key = GetKey(cmd);

            return _DataStoreDictionary.ContainsKey(key);
        }
        /// <summary>
        /// A missing key or a stored value of another type yields default(T).
        /// </summary>
        public T GetValueByCmd<T>(ENUM_COMMAND_DEF cmd, int index = 0)
        {
            string key = GetKey(cmd);
            if (_DataStoreDictionary.ContainsKey(key))
            {
                T t;
                try
                {
                    // For value types this cast is an unboxing, which needs the exact stored type:
                    // a stored int 5 read as long throws, is caught, and gives 0.
                    t = (T)_DataStoreDictionary[key];

                }
                catch
                {
                    t = default(T);
                }

                return t;
            }
            else
            {
                return default(T);
            }
        }
        public T GetValueByCmd<T>(ENUM_APPSETTINGCMD cmd, int index = 0)
        {
  
            string key = GetKey(cmd);
            if (_DataStoreDictionary.ContainsKey(key))
            {
                T t;
                try
                {
                    t = (T)_DataStoreDictionary[key];

                }
                catch
                {
                    t = default(T);
                }

                return t;
            }
            else
            {
                return default(T);
            }
        }
        /// <summary>
        /// Always overwrites and broadcasts, even when the new value equals the old one.
        /// </summary>
        public void SetValueByCmd(ENUM_COMMAND_DEF cmd, object value,object param=null)
        {
            string key = GetKey(cmd);
            _DataStoreDictionary[key] = value;

            CmdValueChangeMsg.Send(cmd, value);

        }

        //remote invork local function
        public void SetValueByCmd(ENUM_APPSETTINGCMD cmd, object value, object param = null)
        {
            string key = GetKey(cmd);
            _DataStoreDictionary[key] = value;

            CmdValueChangeMsg.Send(cmd, value);

        }

        /// <summary>
        /// "REQ_" and "RSP_" are removed wherever they appear, so REQ_DELETE_FILE and
        /// RSP_DELETE_FILE share the key "DELETE_FILE". An app setting whose name equals that
        /// stripped text also uses the same key.
        /// </summary>
        private string GetKey(ENUM_COMMAND_DEF cmd)
        {
          return  cmd.ToString().Replace("REQ_", "").Replace("RSP_", "");
        }

        private string GetKey(ENUM_APPSETTINGCMD cmd)
        {
            return cmd.ToString();
        }


        public static void LogDataStore()
        {
            foreach (KeyValuePair<string, object> item in _DataStoreDictionary)
            {
                Debug.LogFormat("UI data:key = {0},value = {1}", item.Key, item.Value);
            }
        }
    }

    /// <summary>
    /// Carries either an app setting command or a device command with its new value; whichever enum
    /// the static Send overload does not set keeps its default.
    /// </summary>
    public class CmdValueChangeMsg : CoreFramework.Message
    {
        public ENUM_APPSETTINGCMD _AppCmd;
        public ENUM_COMMAND_DEF _DeviceCmd;
        public object _Value;

        /// <summary>
        /// Broadcasts this instance with whatever fields are already set on it.
        /// </summary>
        public virtual void SendMsg(ENUM_APPSETTINGCMD cmd)
        {
            Message.Send<CmdValueChangeMsg>(this);

        }

        public static  void Send(ENUM_APPSETTINGCMD cmd,object value)
        {
            CmdValueChangeMsg msg = new CmdValueChangeMsg();
            msg._AppCmd = cmd;
            msg._Value = value;
           
            Message.Send<CmdValueChangeMsg>(msg);
        }
        public static void Send(ENUM_COMMAND_DEF cmd, object value)
        {
            CmdValueChangeMsg msg = new CmdValueChangeMsg();
            msg._DeviceCmd = cmd;
            msg._Value = value;

            Message.Send<CmdValueChangeMsg>(msg);
        }
    }
}
