/*
 * Plays local panoramic photos and videos or network streams chosen by dropped files or link
 * callbacks, turns camera JSON replies into OSCType packets, and gathers error logs into a zip for
 * upload. Init hooks the Unity log and listens for the service-init message, whose handler uploads
 * any leftover crash folder; InitDecoder registers the decoders with DecoderManager and installs
 * the Windows drop hook. Drops arrive at OnOpenFiles directly, or through static native callbacks
 * that Update polls, and both routes feed PlayerFile or UpdateCompareFile, which choose a decoder
 * by extension. Those methods share mPlayerFileUrl, mCompareFileUrl, playerType and mIsDragFile,
 * and Deinit removes what Init subscribed.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using HardwareInterface.OSCA;
using Ookii.Dialogs;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using System.Linq;
using AOT;

namespace HardwareInterface
{
    namespace PIPlayer
    {
        //相机服务
        public class PiPlayerService : RemoteDeviceServiceBase<HardwareInterface.OSCA.OSCType, IOMsg>
        {
            /// <summary>
            /// Channel name read by GetChannel; SetChannel puts it back to "base" whenever it is
            /// given a null or empty string, so it is never left empty.
            /// </summary>
            private string _Channel = "base";

            /// <summary>
            /// Static handle assigned in Awake; if more than one instance wakes, the last one to
            /// run Awake is the one stored here.
            /// </summary>
            public static PiPlayerService mInstance;
            /// <summary>
            /// Not cached: each read asks DecoderManager for its current player decoder, so a read
            /// taken after StartVideoFileDecoder sees whatever the manager reports at that moment,
            /// not the decoder seen before the switch.
            /// </summary>
            public PlayerDecoderBase _PlayerDecoder
            {
                get
                {
                    return MonoSingleton<DecoderManager>.Instance.GetCurrentPlayerDecoder();
                }
            }

            /// <summary>
            /// Composite number built by SetFirmwareVersion from a dotted version string, or 3.0
            /// when no string is given.
            /// </summary>
            private float _FirmwareVersion;
            /// <summary>
            /// Kind of content PlayerFile last started; drop and link handling compare it with
            /// TYPE_RTMP to decide whether a stream must be stopped first or whether a drop only
            /// records its path.
            /// </summary>
            public PlayerFileType playerType = PlayerFileType.None;
            public PlayerFileType lastPlayType = PlayerFileType.None;

            /// <summary>
            /// Read fresh on every use and cast with "as", so it is null whenever the manager's
            /// current decoder is not a PhotoDecoder; PlayerFile reads it again after
            /// StartPhotoFileDecoder before calling Load.
            /// </summary>
            PhotoDecoder _PhotoDecoder
            {
                get
                {
                    return MonoSingleton<DecoderManager>.Instance.GetCurrentDecoder() as PhotoDecoder;
                }
            }

            /// <summary>
            /// Path or URL of the content in the main view; drop handlers set it only when
            /// PlayerFile or UpdateCompareFile returns true, except in the stream and compare-right
            /// cases, which record it without loading.
            /// </summary>
            public string mPlayerFileUrl;
            /// <summary>
            /// Second file in compare mode: set by right-half drops and by UpdateCompareFile when
            /// it is handed a video; nothing here loads it.
            /// </summary>
            public string mCompareFileUrl;
            /// <summary>
            /// Raised by every drop route; PlayerFile clears it when a dropped path is not
            /// recognised, and the link branch of Update clears it because a link is not a drop.
            /// </summary>
            public bool mIsDragFile = false;
            public bool mIsPreOrNextFile = false;
            public bool mIsInitDrag = false;
            /// <summary>
            /// When true, a drop is sorted by horizontal position: the left half replaces the main
            /// photo, the right half only records mCompareFileUrl.
            /// </summary>
            public bool mIsCompareMode = false;
            /// <summary>
            /// Set when a link URL arrives in Update; nothing in this class resets it.
            /// </summary>
            public bool mIsReflow = false;

            /// <summary>
            /// Matched with string.Contains against the extension, so any extension that is a
            /// substring of these slash-joined lists counts, for example "jpeg" or "mkv".
            /// </summary>
            private const string PHOTO = "jpg/jpeg/png";
            private const string VIDEO = "mp4/mov/mkv/m4v";

            public float mPatrolSpeed = 1f;
            /// <summary>
            /// TYPE_RTMP is used by PlayerFile for every network scheme it accepts (rtmp, rtmps,
            /// rtsp, http and https), not only rtmp.
            /// </summary>
            public enum PlayerFileType
            {
                None,
                TYPE_PHOTO,
                TYPE_VIDEO,
                TYPE_RTMP
            }

            /// <summary>
            /// Same string that OnUILoadComplete passes to SetConnectDevice as the connected
            /// device.
            /// </summary>
            public override string _DeviceManifacture
            {
                get
                {
                    return "PiPlayer";
                }
            }
            public override bool _NeedServerVersionAutoUpdate
            {
                get
                {
                    return false;
                }
            }
            public override string _VersionType
            {
                get
                {
                    return "webside";
                }
            }


            /// <summary>
            /// Handle of the view-size retry coroutine; InitDragWHChange stops and clears it once
            /// updateViewSize reports success.
            /// </summary>
            private Coroutine mInitDragCoroutine = null;
            /// <summary>
            /// 拖拽文件 
            /// </summary> 

            //mac
            //图片或视频播放
            static string mFilePathStr_mac;
            /// <summary>
            /// Static because the native callbacks that raise these flags are static
            /// MonoPInvokeCallback methods; Update polls the flags and clears them, so the handling
            /// itself runs inside Update.
            /// </summary>
            static bool isDragFile_mac = false;
            static bool isLinkUrl_mac = false;
            /// <summary>
            /// Start at -1 so the first size MacAddDragEvent sees always differs and gets recorded.
            /// </summary>
            private int mLastWidth = -1;
            private int mLastHeight = -1;

            //WIN拖拽播放
            B83.Win32.UnityDragAndDropHook hook;
            /// <summary>
            /// 崩溃log
            /// 获取unity打印信息，并在文件输出
            /// </summary>
            ZipUtility.ZipCallback cb;
            // 消息队列
            private static Queue<string> mList;
            // 时间
            private static string mLogTime;
            // 缓存log信息
            private static string tempLog;
            /// <summary>
            /// Formatted from the clock on every read, to the second, and used as the file name for
            /// the crash text written in UploadLogFile.
            /// </summary>
            private string mLogName
            {
                get
                {
                    return DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
                }
            }
            /// <summary>
            /// Filled by CheckCrasheFile; OnSuccess deletes this folder recursively once the server
            /// reports status 0.
            /// </summary>
            private string mCrashePath;
            /// <summary>
            /// Copied from Screen.width and Screen.height at the start of every Update, then
            /// compared with mLastWidth and mLastHeight.
            /// </summary>
            private int mWidth;
            private int mHeight;
            /// <summary>
            /// Raised by HandleMessage for asserts, errors and exceptions; OnApplicationQuit reads
            /// it to decide whether a crash report is built.
            /// </summary>
            private static bool mIsCrashe = false;

            /// <summary>
            /// Publishes this instance through mInstance before Init or any other callback can be
            /// reached through it.
            /// </summary>
            void Awake()
            {
                mInstance = this;

            }

            /// <summary>
            /// The queue is created before HandleMessage is attached, so entries logged from then
            /// on are kept; messages logged before Init are not captured. The init-complete
            /// listener is added after base.Init.
            /// </summary>
            public override void Init()
            {
                mList = new Queue<string>();
                Application.logMessageReceived += HandleMessage;
                base.Init();
                CoreFramework.Message.AddListener<N2C_SERVICE_INIT_COMPLETE>(OnServiceInitComplete);
            }
            
            /// <summary>
            /// Registers "PiPlayer" with the local device service as the connected device, with the
            /// two other arguments left empty.
            /// </summary>
            public override void OnUILoadComplete()
            {
                base.OnUILoadComplete();
                MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService().SetConnectDevice("PiPlayer", "", "");

            }


            /// <summary>
            /// InitDecoder already sets mIsInitDrag, so drag setup runs here only when InitDecoder
            /// has not run; the crash-folder check then runs on every init-complete message.
            /// </summary>
            private void OnServiceInitComplete(N2C_SERVICE_INIT_COMPLETE msg)
            {
                if (!mIsInitDrag)
                {
                    MacInintDrag();
                }
                CheckCrasheFile();
            }


            /// <summary>
            /// 检查闪退文件
            /// </summary>
            void CheckCrasheFile()
            {
                // Looks for a crash folder derived from persistentDataPath, zips it to
                // CrashLog.zip in persistentDataPath and uploads it; OnSuccess or OnFail gets the
                // server reply.
                string[] pathSegments = Application.persistentDataPath.Split('/');
                // Keeps the first four path segments of persistentDataPath and appends a fixed
                // Temp folder. For example, "C:/Users/user/AppData/LocalLow/..." gives
                // "C:/Users/user/AppData/Local/Temp/Pellaria/PiPlayer/Crashes". A path with fewer
                // than four segments throws IndexOutOfRangeException.
                mCrashePath = pathSegments[0] + "/" + pathSegments[1] + "/" + pathSegments[2] + "/" + pathSegments[3] + "/" + "Local/Temp/Pellaria/PiPlayer/Crashes";

                // The folder is removed only by OnSuccess on status 0, so after a failed upload it
                // stays on disk and a later CheckCrasheFile call zips and sends it again.
                if (Directory.Exists(mCrashePath))
                {
                    string[] tempArray = { mCrashePath };
                    Debug.Log("ToZip Success:" + ZipUtility.Zip(tempArray, Application.persistentDataPath + "/CrashLog.zip", null, cb));
                    HttpUpdateHelper.mInstance.OnUploadLogFile(Application.persistentDataPath + "/CrashLog.zip", OnSuccess, OnFail);
                }
                else
                {
                    Debug.Log("CheckCrashFile crashPath No Exists");
                }
            }


            /// <summary>
            /// Handles the upload reply for a leftover crash folder. An empty reply is ignored;
            /// otherwise the JSON is decoded into a Hashtable and "status" is turned into a string
            /// and then an int, so {"status":0} gives "0", then 0, and the folder is deleted. A
            /// reply that is not a JSON object makes the cast return null and the indexing throw; a
            /// non-numeric status throws from ToInt32.
            /// </summary>
            void OnSuccess(string rsp)
            {
                if (rsp == "")
                {
                    return;
                }
                Debug.Log(rsp);
                Hashtable jsonHashTable = null;
                jsonHashTable = MiniJSON.jsonDecode(rsp) as Hashtable;
                string status = Convert.ToString(jsonHashTable["status"]);
                string msg = Convert.ToString(jsonHashTable["message"]);

                if (Convert.ToInt32(status) == 0)
                {
                    Directory.Delete(mCrashePath, true);
                }
            }
            /// <summary>
            /// Failure only logs the message; the crash folder is kept for a later attempt.
            /// </summary>
            void OnFail(string e)
            {
                Debug.Log(e);
            }


            /// <summary>
            /// Hands DecoderManager six decoder slots (two null, three PiMediaPlayerCtrl, one
            /// PhotoDecoder), then installs the Win32 drop hook and routes dropped files to
            /// OnOpenFiles.
            /// </summary>
            protected override void InitDecoder()
            {
                MonoSingleton<DecoderManager>.Instance.Init(null, null, new PiMediaPlayerCtrl(), new PiMediaPlayerCtrl(), new PhotoDecoder(), new PiMediaPlayerCtrl());
                hook = new B83.Win32.UnityDragAndDropHook();
                hook.InstallHook();
                hook.OnDroppedFiles += OnOpenFiles;
                // Marks drag as set up so OnServiceInitComplete does not run its own setup again.
                mIsInitDrag = true;
            }

            /// <summary>
            /// Creates a new drop hook and wires it the same way as InitDecoder; pairs with
            /// DeInitDragAndDrop to switch dropping back on.
            /// </summary>
            public void InitDragAndDrop()
            {
                hook = new B83.Win32.UnityDragAndDropHook();
                hook.InstallHook();
                hook.OnDroppedFiles += OnOpenFiles;
                mIsInitDrag = true;

                MacInintDrag();
            }

            void MacInintDrag()
            {
            }

            /// <summary>
            /// Needs a hook created by InitDecoder or InitDragAndDrop first; with none, hook is
            /// null and UninstallHook throws. OnDestroy calls this method.
            /// </summary>
            public void DeInitDragAndDrop()
            {
                mIsInitDrag = false;
                hook.UninstallHook();
            }

            /// <summary>
            /// Coroutine that reports the screen size to UNJniDecoder.updateViewSize with
            /// resultHandler as its callback. It waits for the end of the frame first, and on
            /// failure retries every two seconds until a call succeeds; on success it sets
            /// mIsInitDrag and stops mInitDragCoroutine if one is stored.
            /// </summary>
            IEnumerator InitDragWHChange()
            {
                yield return new WaitForEndOfFrame();
                ATrace.Log("InitDragWHChange");
                UNJniDecoder.ResultHandler rh = resultHandler;
                bool re = UNJniDecoder.updateViewSize(Screen.width, Screen.height, rh);
                print("updateViewSize:" + re);
                if (re)
                {
                    mIsInitDrag = true;
                    if (mInitDragCoroutine != null)
                    {
                        StopCoroutine(mInitDragCoroutine);
                        mInitDragCoroutine = null;
                    }
                }
                // Skipped entirely when the first call succeeded; otherwise each pass reads the
                // current Screen size again, so a window resized between tries is reported with
                // its new dimensions.
                while (!re)
                {
                    yield return new WaitForSeconds(2.0f);
                    UNJniDecoder.ResultHandler rh2 = resultHandler;
                    Debug.Log("updateViewSize Screen width:" + Screen.width + "Screen height" + Screen.height);
                    re = UNJniDecoder.updateViewSize(Screen.width, Screen.height, rh2);
                    print("updateViewSize111:" + re);

                    if (re)
                    {
                        mIsInitDrag = true;
                        if (mInitDragCoroutine != null)
                        {
                            StopCoroutine(mInitDragCoroutine);
                            mInitDragCoroutine = null;
                        }
                        yield break;
                    }
                }
            }

            /// <summary>
            /// Native callback for a dropped path. It first clears mFilePathStr_mac, then stores a
            /// non-empty result and raises isDragFile_mac for Update; an empty result leaves the
            /// path cleared and the flag untouched.
            /// </summary>
            [MonoPInvokeCallback(typeof(UNJniDecoder.ResultHandler))]
            static void resultHandler(string resultStr)
            {
                mFilePathStr_mac = "";
                ATrace.Log("HomePageView resultHandler:" + resultStr);
                if (!resultStr.IsNullOrEmpty())
                {
                    isDragFile_mac = true;
                    mFilePathStr_mac = resultStr;
                }
            }

            /// <summary>
            /// Native callback for an opened link. It drops the first 11 characters of the result
            /// and keeps the rest only when more than 8 characters remain. A result shorter than 11
            /// characters makes Remove throw.
            /// </summary>
            [MonoPInvokeCallback(typeof(UNJniDecoder.GetOtherLinkUrlResultHandler))]
            static void LinkUrlResultHandler(string resultStr)
            {
                mFilePathStr_mac = "";
                print("LinkUrlResultHandler:" + resultStr);
                if (!resultStr.IsNullOrEmpty())
                {
                    string value = resultStr.Remove(0, 11);
                    if (value.Length > 8)
                    {
                        //逃避bug rtsp 中的 s 被 URLScheme 转化为大写
                        value = value.Substring(0, 5).ToLower() + value.Remove(0, 5);

                        string frontValue = value.Substring(0, 8);
                        if (!frontValue.Contains("://"))
                        {
                            string compValue = frontValue.Substring(0, 5);
                            if (compValue == "rtmps" || compValue == "https")
                            {
                                value = value.Insert(5, ":");
                            }
                            else
                            {
                                value = value.Insert(4, ":");
                            }
                        }
                        // The flag is raised only on this path, so a short result clears
                        // mFilePathStr_mac without triggering playback in Update.
                        isLinkUrl_mac = true;
                        mFilePathStr_mac = value;

                    }
                }
            }

            /// <summary>
            /// Windows drop-hook handler. In compare mode a drop left of half the screen width goes
            /// to UpdateCompareFile and becomes the main URL only if that returns true; a drop on
            /// the right only records mCompareFileUrl. Otherwise, when no stream is playing the
            /// path goes to PlayerFile; while a stream plays, the path is only recorded and nothing
            /// is loaded.
            /// </summary>
            public void OnOpenFiles(string filePath, B83.Win32.POINT aPos)
            {
                ATrace.Log("Win OnOpenFiles filePath:" + filePath + " ######aPos:" + aPos.ToString());

                if (mIsCompareMode)		//对比模式下拖拽
                {
                    // Screen.width / 2 is integer division: at 1921 pixels the split falls at 960.
                    if (aPos.x < (Screen.width / 2))
                    {
                        if (UpdateCompareFile(filePath))
                        {
                            mPlayerFileUrl = filePath;
                        }
                    }
                    else
                    {
                        mCompareFileUrl = filePath;
                    }
                    mIsDragFile = true;
                }
                else
                {
                    mIsDragFile = true;
                    if (GetPlayerType() != PlayerFileType.TYPE_RTMP) //拖拽播放图片或视频
                    {
                        
                        if (PlayerFile(filePath))
                        {
                            mPlayerFileUrl = filePath;
                        }
                    }
                    else
                    {
                        mPlayerFileUrl = filePath;
                    }
                }
            }

            /// <summary>
            /// Removes the drop hook when the component is destroyed; this relies on hook having
            /// been created first.
            /// </summary>
            void OnDestroy()
            {
                DeInitDragAndDrop();
            }

            public void SetChannel(string channel)
            {
                if(string.IsNullOrEmpty(channel))
                {
                    _Channel = "base";
                }
                else
                {
                    _Channel = channel;
                }
            }

            /// <summary>
            /// Records the current screen size only when it differs from the last one it stored;
            /// with an unchanged size it returns at once.
            /// </summary>
            void MacAddDragEvent()
            {
                if (mWidth == mLastWidth
                    && mHeight == mLastHeight)
                {
                    return;
                }
                mLastWidth = mWidth;
                mLastHeight = mHeight;
            }

            /// <summary>
            /// Each frame refreshes the screen size, then handles a pending native drop and then a
            /// pending link. Each flag is cleared before its handling, so a load that fails is not
            /// tried again on the next frame.
            /// </summary>
            void Update()
            {

                mWidth = Screen.width;
                mHeight = Screen.height;

                MacAddDragEvent();

                if (isDragFile_mac)		//单播放模式下拖拽
                {
                    mIsDragFile = true;
                    isDragFile_mac = false;
                    if (mIsCompareMode)		//对比模式下拖拽
                    {
                        // Compare mode here uses Input.mousePosition.x, in screen pixels, instead
                        // of a drop position, compared with the same half-width split as
                        // OnOpenFiles.
                        if( Input.mousePosition.x < ( Screen.width / 2 ) )
                        {
                            if ( UpdateCompareFile( mFilePathStr_mac ) )
                            {
                                mPlayerFileUrl = mFilePathStr_mac;
                            }
                        }
                        else
                        {
                            mCompareFileUrl = mFilePathStr_mac;
                        }
                    }
                    else
                    {
                        if (GetPlayerType() != PlayerFileType.TYPE_RTMP) //拖拽播放图片或视频
                        {

                            if (PlayerFile(mFilePathStr_mac))
                            {
                                mPlayerFileUrl = mFilePathStr_mac;
                            }
                        }
                        else
                        {
                            mPlayerFileUrl = mFilePathStr_mac;
                        }
                    }
                }

                // A link is not a drop, so mIsDragFile is cleared; an open choice dialog is hidden
                // first. With no stream playing, PlayerFile runs at once; while a stream plays,
                // OnReflow stops it before the new URL is played.
                if (isLinkUrl_mac)
                {
                    mIsReflow = true;
                    isLinkUrl_mac = false;
                    mIsDragFile = false;
                    if (PIChoiceMessageView.mInstance.isActiveAndEnabled)
                    {
                        PIChoiceMessageView.mInstance.gameObject.SetActive(false);
                        MacInintDrag();
                    }

                    if (GetPlayerType() != PlayerFileType.TYPE_RTMP) //拖拽播放图片或视频
                    {

                        if (PlayerFile(mFilePathStr_mac))
                        {
                            mPlayerFileUrl = mFilePathStr_mac;
                        }
                    }
                    else
                    {
                        StartCoroutine(OnReflow());
                    }
                }
            }

            /// <summary>
            /// Stores the URL before stopping the receiver stream, so mPlayerFileUrl holds it even
            /// if the later PlayerFile call fails. The path is read again after the one-second
            /// wait, so a newer callback during that second changes what gets played.
            /// </summary>
            IEnumerator OnReflow()
            {
                mPlayerFileUrl = mFilePathStr_mac;
                MultiFisheyePlayer.StopReceiverStream();
                yield return new WaitForSeconds(1f);

                if (PlayerFile(mFilePathStr_mac))
                {
                    mPlayerFileUrl = mFilePathStr_mac;
                }
            }

            public string GetChannel()
            {
                return _Channel;
            }

            public PlayerFileType GetPlayerType()
            {
                return playerType;
            }

            /// <summary>
            /// Null or empty gives 3.0. Otherwise the value is major + minor/10 + patch/100:
            /// "2.1.5" gives 2 + 0.1 + 0.05 = 2.15. A minor of 10 or more spills into the next unit
            /// ("1.12.0" gives 2.2, like "2.2.0"), and fewer than three parts make the splits
            /// indexing throw; nothing here catches it.
            /// </summary>
            public void SetFirmwareVersion(string version)
            {
                if (string.IsNullOrEmpty(version))
                {
                    _FirmwareVersion = 3.0f;
                }
                else
                {
                    string[] splits = version.Split('.');
                    _FirmwareVersion = Convert.ToSingle(splits[0]) + Convert.ToSingle(splits[1]) / 10 + Convert.ToSingle(splits[2]) / 100; 
                }
            }

            public float GetFirmwareVersion()
            {
                return _FirmwareVersion;
            }
            /// <summary>
            /// Reverses Init: detaches the log handler, runs base.Deinit, removes the init-complete
            /// listener. The queued log entries in mList stay.
            /// </summary>
            public override void Deinit()
            {
                Application.logMessageReceived -= HandleMessage;
                base.Deinit();
                CoreFramework.Message.RemoveListener<N2C_SERVICE_INIT_COMPLETE>(OnServiceInitComplete);
            }


            /// <summary>
            /// 播放本地模式 或者 分享模式
            /// </summary> 直接播放 2018.07.31
            public bool PlayerFile(string mFilePath)
            {
                // Starts playback chosen by the lower-cased extension: photos and videos first
                // shut down both current decoders, then start the matching one, show the player
                // view and a waiting text, and load the path. Other strings are treated as network
                // URLs. Returns true only when a load or stream was started; null or empty input
                // returns false and shows no dialog.
                ATrace.Log("PlayerFile:" + mFilePath);
                if (!mFilePath.IsNullOrEmpty())
                {
                    string extension = HardwareInterfaceManager.getExtensionName(mFilePath.ToLower());
                    if (PHOTO.Contains(extension))
                    {
                        if (!_PhotoDecoder.IsNull())
                        {
                            _PhotoDecoder.Deinit();
                        }
                        if (!_PlayerDecoder.IsNull())
                        {
                            _PlayerDecoder.Deinit();
                        }
                        playerType = PlayerFileType.TYPE_PHOTO;

                        // The decoder is started before the Load call below, and _PhotoDecoder is
                        // read again at that point, so Load goes to whichever decoder the manager
                        // reports as current after the start.
                        MonoSingleton<DecoderManager>.Instance.StartPhotoFileDecoder();
                        CoreFramework.Message.Send<C2C_Show_PlayerView>(new C2C_Show_PlayerView());

                        PIWaitingView.mInstance.StartWaitAddText(10000f, Singleton<LocalizationConfig>.Instance.GetStringByName("open_loading"), null);
                        MonoSingleton<PIPanoView>.Instance.Show();

                        _PhotoDecoder.Load(mFilePath, true);
                        return true;
                    }
                    else if (VIDEO.Contains(extension))
                    {
                        if (!_PhotoDecoder.IsNull())
                        {
                            _PhotoDecoder.Deinit();
                        }
                        if (!_PlayerDecoder.IsNull())
                        {
                            _PlayerDecoder.Deinit();
                        }
                        // Only the video branch sets mPlayerFileUrl itself; for photos the callers
                        // set it when true is returned.
                        mPlayerFileUrl = mFilePath;
                        playerType = PlayerFileType.TYPE_VIDEO;
                        MonoSingleton<DecoderManager>.Instance.SetCurrentVideoFileHardware(true);
                        MonoSingleton<DecoderManager>.Instance.StartVideoFileDecoder();
                        CoreFramework.Message.Send<C2C_Show_PlayerView>(new C2C_Show_PlayerView());

                        PIWaitingView.mInstance.StartWaitAddText(10000f, Singleton<LocalizationConfig>.Instance.GetStringByName("open_loading"), null);
                        MonoSingleton<PIPanoView>.Instance.Show();
                        _PlayerDecoder.Load("file://" + mFilePath, true);

                        return true;
                    }
                    else
                    {
	                    string tagStr = mFilePath.Substring(0, 5);
	                    string valueStr = mFilePath.Remove(0, 5);

	                    mFilePath = tagStr.ToLower() + valueStr;
                        if (mFilePath.Contains("rtmp://") || mFilePath.Contains("rtmps://") || mFilePath.Contains("rtsp://") || mFilePath.Contains("http://") || mFilePath.Contains("https://"))
                        {
                            mPlayerFileUrl = mFilePath;
                            playerType = PlayerFileType.TYPE_RTMP;

                            MultiFisheyePlayer.Play(mFilePath, 3000, false);
                            CoreFramework.Message.Send<C2C_Show_PlayerView>(new C2C_Show_PlayerView());
                            // Only the stream branch gives the waiting view a timeout callback;
                            // OnTimeOut reports error code 10003.
                            PIWaitingView.mInstance.StartWaitAddText(15f, Singleton<LocalizationConfig>.Instance.GetStringByName("open_loading"), OnTimeOut);
                            MonoSingleton<PiPanoView_8k>.Instance.Show();
                            return true;
                        }
                        else
                        {
                            // An unrecognised path ends the drop state and shows the failure
                            // dialog, then the method returns false.
                            if (mIsDragFile)
                            {
                                mIsDragFile = false;
                            }
                            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", null);
                        }
                        return false;
                    }
                }
                return false;
            }

            /// <summary>
            /// 播放超时回调
            /// </summary>
            /// <param name="obj">Object.</param>
            void OnTimeOut( object obj )
            {
                // Sends C2C_OnHardwareError with code 10003 when the stream waiting view in
                // PlayerFile runs out.
                CoreFramework.Message.Send < C2C_OnHardwareError > ( new C2C_OnHardwareError { errorCode = 10003 } );
            }
            /// <summary>
            /// Replaces the left-hand content in compare mode. A photo is loaded only while a photo
            /// is already playing (photo decoder restarted, true returned); otherwise the failure
            /// dialog shows. A video is only stored as mCompareFileUrl and returns false, so
            /// callers do not touch mPlayerFileUrl. Any other path shows the dialog and returns
            /// false; null or empty returns false silently.
            /// </summary>
            public bool UpdateCompareFile(string mFilePath)
            {
                if (!mFilePath.IsNullOrEmpty())
                {
                    string extension = HardwareInterfaceManager.getExtensionName(mFilePath.ToLower());
                    // 图片更改方式
                    if (PHOTO.Contains(extension))
                    {
                        if (playerType == PlayerFileType.TYPE_PHOTO)
                        {
                            if (!_PhotoDecoder.IsNull())
                            {
                                _PhotoDecoder.Deinit();
                            }

                            MonoSingleton<DecoderManager>.Instance.StartPhotoFileDecoder();

                            PIWaitingView.mInstance.StartWaitAddText(10000f, Singleton<LocalizationConfig>.Instance.GetStringByName("open_loading"), null);
                            MonoSingleton<PIPanoView>.Instance.Show();

                            _PhotoDecoder.Load(mFilePath, true);
                            return true;
                        }
                        else
                        {
                            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", null);
                        }
                        return false;
                    }
                    else if (VIDEO.Contains(extension))
                    {
                        mCompareFileUrl = mFilePath;
                        return false;
                    }
                    else
                    {
                        PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", null);
                        return false;
                    }
                }
                return false;
            }

            /// <summary>
            /// Stops decoding through DecoderManager, whichever decoder is current.
            /// </summary>
            public override void StopVideoStream()
            {
                MonoSingleton<DecoderManager>.Instance.StopDecoder();
            }

            /// <summary>
            /// Decodes one camera JSON reply and dispatches it to ProcessPackage by command name,
            /// or reacts to its error code. Every exception raised while decoding or dispatching,
            /// including those thrown inside ProcessPackage, is caught and logged at the end, so
            /// one bad reply does not stop later ones.
            /// </summary>
            public void OnReciveHttpData(string json)
            {
                // Heartbeat replies are left out of this log line; every reply is still decoded
                // below.
                if (!json.Contains("camera._getHeart"))
                {
                    Debug.LogFormat("OnReciveHttpData: <color=#5CCE46FF> {0} </color>", json);
                }
                try
                {
                    OSCAPI.Camera.RspCommand cmd = OSCAPI.OSCApiUtility.mInstance.Deserialize<OSCAPI.Camera.RspCommand>(json);

                    if (cmd.errors == null
                        || string.IsNullOrEmpty(cmd.errors.code))
                    {

                        // The command name becomes an OSCType-style name: "camera.takePicture"
                        // turns into "rsptakePicture" and "camera._setDelay" into "rsp_setDelay".
                        string reqType = cmd.name.Replace("camera.", "rsp");

                        // 如果没有 创建 session 则不响应 组包
                        if (reqType != "rsp_getHeart"
                            && reqType != "rspstartSession"
                            && global::OSCAPI.OSCApiUtility._CurrentSessionID == null)
                            return;

                        // Each of the following command names serves several settings. The static
                        // etype stored on the matching request class picks the specific OSCType;
                        // when etype matches none of the listed values, the reply is dropped
                        // without being processed.
                        if (reqType == "rsp_setResolution")
                        {
                            if (OSCAPI.Camera._setResolution.etype == OSCAPI.Camera._setResolution.EType.ET_PHOTO)
                            {
                                ProcessPackage(OSCType.rspSetPhotoResolution, json);
                            }
                            else if (OSCAPI.Camera._setResolution.etype == OSCAPI.Camera._setResolution.EType.ET_VIDEO)
                            {
                                ProcessPackage(OSCType.rspSetVideoResolution, json);
                            }
                            else if (OSCAPI.Camera._setResolution.etype == OSCAPI.Camera._setResolution.EType.ET_VIDEO_FEYE)
                            {
                                ProcessPackage(OSCType.rspSetVideoFeyeResolution, json);
                            }
                        }
                        else if (reqType == "rsp_setDelay")
                        {
                            if (OSCAPI.Camera._setDelay.etype == OSCAPI.Camera._setDelay.EType.ET_PHOTO)
                            {
                                ProcessPackage(OSCType.rsp_SetPhotoDelay, json);
                            }
                            else if (OSCAPI.Camera._setDelay.etype == OSCAPI.Camera._setDelay.EType.ET_VIDEO)
                            {
                                ProcessPackage(OSCType.rsp_SetVideoDelay, json);
                            }
                            else if (OSCAPI.Camera._setDelay.etype == OSCAPI.Camera._setDelay.EType.ET_VIDEO_FEYE)
                            {
                                ProcessPackage(OSCType.rsp_SetVideoFeyeDelay, json);
                            }
                            else if (OSCAPI.Camera._setDelay.etype == OSCAPI.Camera._setDelay.EType.ET_VIDEO_STREET)
                            {
                                ProcessPackage(OSCType.rsp_SetVideoStreetDelay, json);
                            }
                        }
                        else if (reqType == "rsp_setPhotoArgs")
                        {
                            if (OSCAPI.Camera._setPhotoArgs.etype == OSCAPI.Camera._setPhotoArgs.EType.ET_GYROSCOPE)
                            {
                                ProcessPackage(OSCType.rsp_setPhotoArgsGyroscope, json);
                            }
                            else if (OSCAPI.Camera._setPhotoArgs.etype == OSCAPI.Camera._setPhotoArgs.EType.ET_FLOW)
                            {
                                ProcessPackage(OSCType.rsp_setPhotoArgsFlow, json);
                            }
                            else if (OSCAPI.Camera._setPhotoArgs.etype == OSCAPI.Camera._setPhotoArgs.EType.ET_HDR)
                            {
                                ProcessPackage(OSCType.rsp_setPhotoArgsHdr, json);
                            }
                        }
                        else if (reqType == "rsp_setProfessional")
                        {
                            if (OSCAPI.Camera._setProfessional.etype == OSCAPI.Camera._setProfessional.EType.ET_ISO)
                            {
                                ProcessPackage(OSCType.rsp_setProfessionalIso, json);
                            }
                            else if (OSCAPI.Camera._setProfessional.etype == OSCAPI.Camera._setProfessional.EType.ET_EV)
                            {
                                ProcessPackage(OSCType.rsp_setProfessionalEv, json);
                            }
                        }
                        else if (reqType == "rsp_setProfessionalEx")
                        {
                            if (OSCAPI.Camera._setProfessionalEx.etype == OSCAPI.Camera._setProfessionalEx.EType.ET_ISO)
                            {
                                ProcessPackage(OSCType.rsp_setProfessionalIso, json);
                            }
                            else if (OSCAPI.Camera._setProfessionalEx.etype == OSCAPI.Camera._setProfessionalEx.EType.ET_EV)
                            {
                                ProcessPackage(OSCType.rsp_setProfessionalEv, json);
                            }
                            else if (OSCAPI.Camera._setProfessionalEx.etype == OSCAPI.Camera._setProfessionalEx.EType.ET_DISTANCE)
                            {
                                ProcessPackage(OSCType.rsp_setProfessionalDistance, json);
                            }
                            else if (OSCAPI.Camera._setProfessionalEx.etype == OSCAPI.Camera._setProfessionalEx.EType.ET_EVTIME)
                            {
                                ProcessPackage(OSCType.rsp_setProfessionalEvTime, json);
                            }
                            else if (OSCAPI.Camera._setProfessionalEx.etype == OSCAPI.Camera._setProfessionalEx.EType.ET_WB)
                            {
                                ProcessPackage(OSCType.rsp_setProfessionalWb, json);
                            }
                        }
                        else
                        {
                            // Enum.Parse is case-sensitive, so the converted name must equal an
                            // OSCType member exactly; an unknown name throws ArgumentException,
                            // which the catch below logs.
                            OSCType eType = (OSCType)Enum.Parse(typeof(OSCType), reqType);
                            ProcessPackage(eType, json);
                        }
                    }
                    else
                    {

                        string type = cmd.name.Replace("camera.", "rsp");
                        // Session errors take the device offline only if it is still online,
                        // cancelling any download first, so repeated replies do not repeat the
                        // teardown.
                        if (cmd.errors.code == global::Error.ERROR_CODE_SESSION_NULL ||
                            cmd.errors.code == global::Error.ERROR_CODE_SESSION_TIME_OUT)
                        {
                            if (MonoSingleton<HardwareInterfaceManager>.Instance.IsOnline())
                            {
                                ATrace.Log("OnReciveHttpData:" + cmd.errors.code);
                                UNDLTool.getInstance().CancelDownload();
                                MonoSingleton<HardwareInterfaceManager>.Instance.SetOnline(false, true);
                            }
                        }
                        else if (cmd.errors.code == global::Error.ERROR_CODE_CAMERA_BUSY)
                        {
                            // The busy dialog appears only for a startSession reply and needs
                            // PI8895Network's selected device for its name; every busy reply then
                            // sets the device offline.
                            if (cmd.name.Replace("camera.", "rsp") == "rspstartSession")
                            {
                                string name = PI8895Network.mInstance._SelectedDevice.deviceName;
                                object[] param = { name };
                                PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "connect_target_tips_connect_failed_busy", null, "app_ok_btn", param);
                            }

                            ATrace.Log("OnReciveHttpData:" + cmd.errors.code);
                            MonoSingleton<HardwareInterfaceManager>.Instance.SetOnline(false, true);
                        }
                        else if (cmd.errors.code == global::Error.ERROR_CODE_CAMERA_IN_EXCLUSIVE_USE)
                        {
                            //相机忙：拍照、录像、Beam
                            CoreFramework.Message.Send<C2C_CameraIsBusy>(new C2C_CameraIsBusy());
                        }
                        else if (cmd.errors.code == global::Error.ERROR_CODE_UNKNOWN_COMMAND)
                        {
                            // Marks the device as old firmware, closes the waiting view and shows
                            // the old-version dialog.
                            MonoSingleton<HardwareInterfaceManager>.Instance._IsOldVersion = true;
                            PIWaitingView.mInstance.StopWait();
                            ATrace.Log("ERROR_CODE_UNKNOWN_COMMAND:" + cmd.errors.message);
                            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "capture_pilot_old_version", null);
                        }
                        else
                        {
                            ATrace.Log("OnReciveHttpData:" + cmd.errors.code);
                        }
                    }
                }
                catch (Exception e)
                {
                    ATrace.Log("OnReciveHttpData Parse Error:" + e.ToString());
                }
            }



            /// <summary>
            /// UDP results go straight to ProcessPackage with no session check and no JSON
            /// decoding.
            /// </summary>
            public void OnReciveUDPData(OSCType type, System.Object result)
            {
                ProcessPackage(type, result);
            }

            /// <summary>
            /// Pairs each generic command ID with an OSCType, then calls FillEnumRawDic after the
            /// last pair. Several commands share one request type, so replies are told apart by the
            /// rsp_ type that OnReciveHttpData picks from etype; RSP_GET_CONFIG is paired with
            /// seven types and RSP_SET_PHOTO_MODE with two, and how repeated keys are kept depends
            /// on AddPair.
            /// </summary>
            protected override void InitMapCmd2Raw()
            {
                AddPair(ENUM_COMMAND_DEF.REQ_SEARCH_DEVICE, OSCType.reqSearchDevice);
                AddPair(ENUM_COMMAND_DEF.RSP_SEARCH_DEVICE, OSCType.rspSearchDevice);

                AddPair(ENUM_COMMAND_DEF.REQ_CONNECT_DEVICE, OSCType.reqstartSession);
                AddPair(ENUM_COMMAND_DEF.RSP_CONNECT_DEVICE, OSCType.rspstartSession);

                AddPair(ENUM_COMMAND_DEF.REQ_CONNECT_KEEPALIVE, OSCType.req_getHeart);
                AddPair(ENUM_COMMAND_DEF.RSP_CONNECT_KEEPALIVE, OSCType.rsp_getHeart);

                AddPair(ENUM_COMMAND_DEF.REQ_DISCONNECT_DEVICE, OSCType.reqcloseSession);
                AddPair(ENUM_COMMAND_DEF.RSP_DISCONNECT_DEVICE, OSCType.rspcloseSession);

                AddPair(ENUM_COMMAND_DEF.REQ_SEND_RTMP_URL, OSCType.reqsendRtmpUrl);
                AddPair(ENUM_COMMAND_DEF.RSP_SEND_RTMP_URL, OSCType.rspsendRtmpUrl);

                AddPair(ENUM_COMMAND_DEF.REQ_TAKE_PHOTO, OSCType.reqtakePicture);
                AddPair(ENUM_COMMAND_DEF.RSP_TAKE_PHOTO, OSCType.rsptakePicture);

                AddPair(ENUM_COMMAND_DEF.REQ_RECORD_START, OSCType.reqstartCapture);
                AddPair(ENUM_COMMAND_DEF.RSP_RECORD_START, OSCType.rspstartCapture);

                AddPair(ENUM_COMMAND_DEF.REQ_RECORD_STOP, OSCType.reqstopCapture);
                AddPair(ENUM_COMMAND_DEF.RSP_RECORD_STOP, OSCType.rspstopCapture);

                AddPair(ENUM_COMMAND_DEF.REQ_START_VIDEO_STREAM, OSCType.req_startPreview);
                AddPair(ENUM_COMMAND_DEF.RSP_START_VIDEO_STREAM, OSCType.rsp_startPreview);

                AddPair(ENUM_COMMAND_DEF.REQ_STOP_VIDEO_STREAM, OSCType.req_stopPreview);
                AddPair(ENUM_COMMAND_DEF.RSP_STOP_VIDEO_STREAM, OSCType.rsp_stopPreview);

                AddPair(ENUM_COMMAND_DEF.REQ_GET_FILE_LIST, OSCType.reqlistFiles);
                AddPair(ENUM_COMMAND_DEF.RSP_GET_FILE_LIST, OSCType.rsplistFiles);

                AddPair(ENUM_COMMAND_DEF.REQ_DELETE_FILE, OSCType.reqdelete);
                AddPair(ENUM_COMMAND_DEF.RSP_DELETE_FILE, OSCType.rspdelete);

                AddPair(ENUM_COMMAND_DEF.REQ_REQUEST_FILE, OSCType.reqgetImage);
                AddPair(ENUM_COMMAND_DEF.RSP_REQUEST_FILE, OSCType.rspgetImage);

                AddPair(ENUM_COMMAND_DEF.REQ_GET_CONFIG, OSCType.reqgetOptions);
                AddPair(ENUM_COMMAND_DEF.RSP_GET_CONFIG, OSCType.rspgetOptions);

                AddPair(ENUM_COMMAND_DEF.REQ_FACTORY_RESET, OSCType.reqreset);
                AddPair(ENUM_COMMAND_DEF.RSP_FACTORY_RESET, OSCType.rspreset);

                AddPair(ENUM_COMMAND_DEF.REQ_GET_LATEST_FILE, OSCType.reqLatestFile);
                AddPair(ENUM_COMMAND_DEF.RSP_GET_LATEST_FILE, OSCType.rspLatestFile);

                AddPair(ENUM_COMMAND_DEF.REQ_GET_THUMBNAIL, OSCType.reqGetThumbnail);
                AddPair(ENUM_COMMAND_DEF.RSP_GET_THUMBNAIL, OSCType.rspGetThumbnail);


                AddPair(ENUM_COMMAND_DEF.REQ_SET_PHOTO_QUALITY, OSCType.reqSetPhotoResolution);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_PHOTO_QUALITY, OSCType.rspSetPhotoResolution);
                AddPair(ENUM_COMMAND_DEF.REQ_SET_RECORDER_QUALITY, OSCType.reqSetVideoResolution);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_RECORDER_QUALITY, OSCType.rspSetVideoResolution);
                AddPair(ENUM_COMMAND_DEF.REQ_SET_RECORDER_FEYE_QUALITY, OSCType.reqSetVideoFeyeResolution);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_RECORDER_FEYE_QUALITY, OSCType.rspSetVideoFeyeResolution);
                AddPair(ENUM_COMMAND_DEF.RSP_GET_CONFIG, OSCType.rsp_getResolution);

                AddPair(ENUM_COMMAND_DEF.RSP_GET_CONFIG, OSCType.rsp_getDelay);
                AddPair(ENUM_COMMAND_DEF.RSP_GET_CONFIG, OSCType.rsp_getProcess);
                AddPair(ENUM_COMMAND_DEF.RSP_GET_CONFIG, OSCType.rsp_getSaveFish);
                AddPair(ENUM_COMMAND_DEF.RSP_GET_CONFIG, OSCType.rsp_getPhotoArgs);
                AddPair(ENUM_COMMAND_DEF.RSP_GET_CONFIG, OSCType.rsp_getProfessional);

                // All four timed-capture commands send req_setDelay; their replies are split into
                // photo, video, fisheye and street by _setDelay.etype.
                AddPair(ENUM_COMMAND_DEF.REQ_TIME_TAKE_PHOTO, OSCType.req_setDelay);
                AddPair(ENUM_COMMAND_DEF.RSP_TIME_TAKE_PHOTO, OSCType.rsp_SetPhotoDelay);
                AddPair(ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO, OSCType.req_setDelay);
                AddPair(ENUM_COMMAND_DEF.RSP_TIME_TAKE_VIDEO, OSCType.rsp_SetVideoDelay);
                AddPair(ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO_FEYE, OSCType.req_setDelay);
                AddPair(ENUM_COMMAND_DEF.RSP_TIME_TAKE_VIDEO_FEYE, OSCType.rsp_SetVideoFeyeDelay);
                AddPair(ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO_STREET, OSCType.req_setDelay);
                AddPair(ENUM_COMMAND_DEF.RSP_TIME_TAKE_VIDEO_STREET, OSCType.rsp_SetVideoStreetDelay);
                AddPair(ENUM_COMMAND_DEF.REQ_SET_POSTPROCESS, OSCType.req_setProcess);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_POSTPROCESS, OSCType.rsp_setProcess);
                AddPair(ENUM_COMMAND_DEF.REQ_SET_RECORD_FISHEYE, OSCType.req_setSaveFish);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_RECORD_FISHEYE, OSCType.rsp_setSaveFish);
                AddPair(ENUM_COMMAND_DEF.REQ_SET_PHOTO_MODE, OSCType.req_changeResolution);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_PHOTO_MODE, OSCType.rsp_changeResolution);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_PHOTO_MODE, OSCType.rsp_changeResolutionEx);
                // Optical flow, stabilisation and HDR all send req_setPhotoArgs; replies are split
                // by _setPhotoArgs.etype.
                AddPair(ENUM_COMMAND_DEF.REQ_SET_OPTICALFLOW, OSCType.req_setPhotoArgs);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_OPTICALFLOW, OSCType.rsp_setPhotoArgsFlow);
                AddPair(ENUM_COMMAND_DEF.REQ_SET_STABLE, OSCType.req_setPhotoArgs);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_STABLE, OSCType.rsp_setPhotoArgsGyroscope);
                AddPair(ENUM_COMMAND_DEF.REQ_SET_HDR, OSCType.req_setPhotoArgs);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_HDR, OSCType.rsp_setPhotoArgsHdr);
                // ISO, EV, exposure time, distance and white balance all send req_setProfessional,
                // five commands in all; replies are split by etype on _setProfessional or
                // _setProfessionalEx.
                AddPair(ENUM_COMMAND_DEF.REQ_SET_ISO, OSCType.req_setProfessional);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_ISO, OSCType.rsp_setProfessionalIso);
                AddPair(ENUM_COMMAND_DEF.REQ_SET_EV, OSCType.req_setProfessional);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_EV, OSCType.rsp_setProfessionalEv);
                AddPair(ENUM_COMMAND_DEF.REQ_SET_EVTIME, OSCType.req_setProfessional);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_EVTIME, OSCType.rsp_setProfessionalEvTime);
                AddPair(ENUM_COMMAND_DEF.REQ_GET_PROFESSIONAL, OSCType.req_getProfessionalEx);
                AddPair(ENUM_COMMAND_DEF.RSP_GET_PROFESSIONAL, OSCType.rsp_getProfessionalEx);
                AddPair(ENUM_COMMAND_DEF.REQ_SET_DISTANCE, OSCType.req_setProfessional);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_DISTANCE, OSCType.rsp_setProfessionalDistance);

                AddPair(ENUM_COMMAND_DEF.REQ_SET_WB, OSCType.req_setProfessional);
                AddPair(ENUM_COMMAND_DEF.RSP_SET_WB, OSCType.rsp_setProfessionalWb);

                AddPair(ENUM_COMMAND_DEF.REQ_GET_STABLE, OSCType.req_getStable);
                AddPair(ENUM_COMMAND_DEF.RSP_GET_STABLE, OSCType.rsp_getStable);
                FillEnumRawDic();
            }


            /// <summary>
            /// Reads the create time from fixed positions in the file name: two-digit year (plus
            /// 2000), month and day in characters 0 to 5, one skipped character, then hour, minute
            /// and second in characters 7 to 12. A name too short or not numeric there throws, the
            /// error is logged, and no create time is set.
            /// </summary>
            public override void SetFileCreateTime(RawFile file)
            {
                try
                {
                    string str = file.getName();
                    int nYear = Convert.ToInt32(str.Substring(0, 2)) + 2000;

                    int nMonth = Convert.ToInt32(str.Substring(2, 2));
                    int nDay = Convert.ToInt32(str.Substring(4, 2));

                    int nHour = Convert.ToInt32(str.Substring(7, 2));
                    int nMin = Convert.ToInt32(str.Substring(9, 2));
                    int nSec = Convert.ToInt32(str.Substring(11, 2));

                    file.setCreateTime(nYear, nMonth, nDay, nHour, nMin, nSec);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }

            /// <summary>
            /// The thumbnail path is built by the local device service from the file name with
            /// ".jpg" appended to it.
            /// </summary>
            public override void SetLocalThumbFullPathNameByFileName(RawFile file)
            {
                string path = MonoSingleton<HardwareInterfaceManager>.Instance.GetLocalDeviceService().GetThumbPath(
                    HardwareInterfaceManager.getFileNameNoEx(file.getName()) + ".jpg"
                );

                file.setThumbLocal(path);
            }

            /// <summary>
            /// Loads the scene by name, so a scene called "AppMain_PiPlayer" must be included in
            /// the build.
            /// </summary>
            public override void SwitchToSceneEntity()
            {
                SceneManager.LoadScene("AppMain_PiPlayer");
            }

            public override void SetDefaultPortraitOrientation()
            {
            }


            /// <summary>
            /// Static hook on Application.logMessageReceived. Asserts and errors are stored with
            /// time and stack and flag a crash; exceptions also carry the graphics device name;
            /// every other type is stored as a short "Default" line with no time or stack and does
            /// not flag a crash. Entries pile up in mList until UploadLogFile drains them.
            /// </summary>
            private static void HandleMessage(string logString, string stackTrace, LogType type)
            {
                if (string.IsNullOrEmpty(logString) && string.IsNullOrEmpty(stackTrace))
                {
                    return;
                }

                // The trace Unity passed in is kept; the stack captured here stands in only when it is empty.
                if (string.IsNullOrEmpty(stackTrace))
                {
                    stackTrace = StackTraceUtility.ExtractStackTrace();
                }

                mLogTime = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
                switch (type)
                {
                    case LogType.Assert:
                        tempLog = string.Format("[{0}]Assert: {1}\nstack trace: {2}\n", mLogTime, logString, stackTrace);
                        mIsCrashe = true;
                        break;
                    case LogType.Error:
                        tempLog = string.Format("[{0}]Error: {1}\nstack trace: {2}\n", mLogTime, logString, stackTrace);
                        mIsCrashe = true;
                        break;
                    case LogType.Exception:
                        // tempLog briefly holds the graphics device line, which the next Format
                        // call nests as the Device field.
                        tempLog = string.Format("ngraphicsDeviceName: {0}", SystemInfo.graphicsDeviceName);

                        tempLog = string.Format("[{0}]Device: {1}\nException: {2}\nstack trace: {3}\n", mLogTime, tempLog, logString, stackTrace);
                        mIsCrashe = true;
                        break;
                    default:
                        tempLog = string.Format("Default: {0}\n", logString);

                        break;
                }
                // The null check on mList drops messages that arrive before Init has created the
                // queue.
                if (!string.IsNullOrEmpty(tempLog) && mList != null)
                {
                    mList.Enqueue(tempLog);
                }
            }

            /// <summary>
            /// A report is built at quit only if an assert, error or exception was logged; the flag
            /// is cleared before the upload starts.
            /// </summary>
            void OnApplicationQuit()
            {
                if (mIsCrashe)
                {
                    Debug.Log("UploadLogFile");
                    mIsCrashe = false;
                    UploadLogFile();
                }
            }

            /// <summary>
            /// 崩溃报告
            /// </summary>
            void UploadLogFile()
            {
                // Drains the queued log entries into one string, writes them to a timestamped text
                // file in a freshly emptied CrashLog folder, copies Player.log from
                // persistentDataPath beside it, zips the folder to CrashLog.zip and uploads it.
                // File.Copy throws if Player.log does not exist there.
                string str = "";
                // The count is read once before the loop, so exactly the entries queued at that
                // moment are dequeued.
                for (int i = 0, length = mList.Count; i < length; i++)
                {
                    str += mList.Dequeue();
                }


                string logsDirPath = Application.persistentDataPath + "/CrashLog";

                if (!Directory.Exists(logsDirPath))
                {
                    Directory.CreateDirectory(logsDirPath);
                }
                else
                {
                    // An existing folder is deleted and recreated so the zip holds only this run's
                    // text file and Player.log.
                    Directory.Delete(logsDirPath, true);
                    Directory.CreateDirectory(logsDirPath);
                }

                StreamWriter logFile = new StreamWriter(Path.Combine(logsDirPath, mLogName + ".txt"));
                logFile.Write(str);
                logFile.Dispose();

                string player = Application.persistentDataPath + "/Player.log";

                string playerDestFile = logsDirPath + "/Player.log";

                File.Copy(player, playerDestFile, true);


                string[] tempArray = { logsDirPath };
                Debug.Log("ToZip Success:" + ZipUtility.Zip(tempArray, Application.persistentDataPath + "/CrashLog.zip", null, cb));

                HttpUpdateHelper.mInstance.OnUploadLogFile(Application.persistentDataPath + "/CrashLog.zip", OnSuccessCB, OnFailCB);
            }
            /// <summary>
            /// Parses the reply like OnSuccess, but status 0 only logs "Success"; nothing is
            /// deleted, so the CrashLog folder stays until the next UploadLogFile empties it.
            /// </summary>
            void OnSuccessCB(string rsp)
            {
                if (rsp == "")
                {
                    return;
                }
                Debug.Log(rsp);
                Hashtable jsonHashTable = null;
                jsonHashTable = MiniJSON.jsonDecode(rsp) as Hashtable;
                string status = Convert.ToString(jsonHashTable["status"]);
                string msg = Convert.ToString(jsonHashTable["message"]);
                if (Convert.ToInt32(status) == 0)
                {
                    Debug.Log("Success");
                }
            }
            void OnFailCB(string e)
            {
                Debug.Log(e);
            }

            void OnApplicationFocus(bool focus)
            {
            }

        }

    }

}
