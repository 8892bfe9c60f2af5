/*
 * Runs the home screen that starts playback of a chosen local photo or video file, a typed stream
 * URL or a built-in sample stream. Every per-resolution UI list is indexed 0, 1 and 2 for the _1K,
 * _2K and _4K screen types, and the type cached in Awake picks which element each method touches.
 * Button clicks, Ctrl hotkeys polled in Update and a static native file-path callback lead to
 * PlayerFile or to MultiFisheyePlayer.Play. The photo, video and stream paths each set
 * PiPlayerService's URL and type, send C2C_Show_PlayerView and start the waiting view.
 * AppMain.mIsIgnoreHotkey is shared state: panels set it while open, clear it on close, and Update
 * skips hotkeys while it is set.
 */
using UnityEngine;
using UnityEngine.UI;
using SFB;
using System.Collections.Generic;
using System.Collections;
using AOT;
using CoreFramework;
using HardwareInterface;
using HardwareInterface.PIPlayer;

public class HomePageView : UIView
{
    /// <summary>
    /// Holds one object per screen type (index 0 = _1K, 1 = _2K, 2 = _4K); InitHomePageUI activates
    /// only the one matching mCurrentScreenType. The lists below follow the same index order.
    /// </summary>
    public List<GameObject> mAppInfoObjList;
    public List<GameObject> mMainControllerObjList;
    /// <summary>
    /// Paired by index with mIconSpriteList; InitHomePageUI copies the first three sprites onto the
    /// first three images.
    /// </summary>
    public List<Image> mIconImageList;
    public List<Sprite> mIconSpriteList;
    public Button mOpenFileBtn;
    public Button mOpenRtmpInputBtn;
    public Button mOpenRecodeBtn;
    public Button mCloseRtmpInputViewBtn;
    public Button mRtmpStartBtn;
    public Button mCloseRecodeViewBtn;
    public Button m8KSampleBtn;
    public Button m4KSampleBtn;

    /// <summary>
    /// Stream URL input panels per screen type; Update treats any of them being active in the
    /// hierarchy as a reason to ignore hotkeys.
    /// </summary>
    public List<GameObject> mRtmpInputObj;
    public List<GameObject> mRecodeViewObj;
    public List<InputField> mRtmpUrlField;
    public List<LocalizedText> mVersionText;
    public List<LocalizedText> mRtmpUrlTipText;
    public List<InputField>  mUIDText;

    public List<Text> mOpenFileTip;
    public List<Text> mOpenRtmpInputViewTip;
    public List<Text> mOpenRecodeViewTip;
    public List<GameObject> mVersionTip;
    public List<GameObject> mVersionUpdateBtn;

    /// <summary>
    /// Three settings panels, one per screen type, each toggled by its own OnShowSetting variant;
    /// only mSettingBtn[0] gets a listener in OnEnable.
    /// </summary>
    public GameObject[] mSettingViewObj;
    public Button[] mSettingBtn;

    /// <summary>
    /// Read once in Awake, so a later change in AppMain is not seen by this view; a value other
    /// than _1K, _2K or _4K makes every per-type branch below do nothing.
    /// </summary>
    private AppMain.SCREENTYPE mCurrentScreenType;

    private string mFilePathStr;
    private string mUrlStr;
    /// <summary>
    /// Static because it is written by the static native callback FilePathResultHandler; Update
    /// copies it into mFilePathStr on the next frame.
    /// </summary>
    private static string mFilePathStr_mac;
    /// <summary>
    /// Set by FilePathResultHandler and cleared by Update, which plays the file once per time the
    /// flag is raised.
    /// </summary>
    private static bool isGetFilePath_mac;
    /// <summary>
    /// True only between ShowUpdatView and the next frame in which HasNewVersion sees no update, so
    /// just that hotkey hold is released.
    /// </summary>
    private bool mIsCheckingVersion;

    /// <summary>
    /// 图片格式
    /// </summary>
    const string PHOTO = "jpg/jpeg/png";
    /// <summary>
    /// 视频格式
    /// </summary>
    const string VIDEO = "mp4/mov/mkv/m4v";

    /// <summary>
    /// Looked up from DecoderManager on each access rather than cached, so it follows whichever
    /// decoder StartVideoFileDecoder made current.
    /// </summary>
    public PlayerDecoderBase _PlayerDecoder
    {
        get
        {
            return MonoSingleton<DecoderManager>.Instance.GetCurrentPlayerDecoder();
        }
    }

    /// <summary>
    /// Uses an 'as' cast, so it yields null whenever the current decoder is not a PhotoDecoder;
    /// PlayerFile starts the photo decoder before reading it.
    /// </summary>
    private PhotoDecoder _PhotoDecoder
    {
        get
        {
            return MonoSingleton<DecoderManager>.Instance.GetCurrentDecoder() as PhotoDecoder;
        }
    }

    protected override void Awake()
    {
        // Resets the stored "LinkID" preference to 0 each time this view wakes, before the base
        // view runs its own setup.
        PlayerPrefs.SetInt("LinkID", 0);
        base.Awake();
        mCurrentScreenType = MonoSingleton<AppMain>.Instance.mCurrentScreenType;
        InitHomePageUI();
        // Registered here and removed in OnDestroy, so the version labels follow language changes
        // for the whole life of the view, even while it is disabled.
        Message.AddListener<N_Broadcast_ChangeLanguage>(OnLanguageChanged);

    }

    private void InitHomePageUI()
    {
        // All three settings panels start hidden whatever the screen type, matching the false
        // hotkey hold that OnShowSetting derives from their state.
        mSettingViewObj[0].SetActive(false);
        mSettingViewObj[1].SetActive(false);
        mSettingViewObj[2].SetActive(false);
        
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
            mAppInfoObjList[0].SetActive(true);
            mAppInfoObjList[1].SetActive(false);
            mAppInfoObjList[2].SetActive(false);

            mMainControllerObjList[0].SetActive(true);
            mMainControllerObjList[1].SetActive(false);
            mMainControllerObjList[2].SetActive(false);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {

            mAppInfoObjList[0].SetActive(false);
            mAppInfoObjList[1].SetActive(true);
            mAppInfoObjList[2].SetActive(false);

            mMainControllerObjList[0].SetActive(false);
            mMainControllerObjList[1].SetActive(true);
            mMainControllerObjList[2].SetActive(false);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._4K) {

            mAppInfoObjList[0].SetActive(false);
            mAppInfoObjList[1].SetActive(false);
            mAppInfoObjList[2].SetActive(true);

            mMainControllerObjList[0].SetActive(false);
            mMainControllerObjList[1].SetActive(false);
            mMainControllerObjList[2].SetActive(true);
        }

        // Icons are set for all three layouts, not only the active one, so the assignment does not
        // depend on the screen type.
        mIconImageList[0].sprite = mIconSpriteList[0];
        mIconImageList[1].sprite = mIconSpriteList[1];
        mIconImageList[2].sprite = mIconSpriteList[2];
    }

    protected override void Start()
    {
        // Subscribed in Start and removed in OnDestroy; the handler only logs the received
        // parameter string.
        MultiFisheyePlayer.onReveiveParams += OnReveiveParams;
        base.Start();
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
            mRtmpUrlTipText[0].gameObject.SetActive(false);
            // Shows the device's unique identifier in the active layout's read-only style field;
            // the URL error tip starts hidden.
            mUIDText[0].text = SystemInfo.deviceUniqueIdentifier;
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {
            mRtmpUrlTipText[1].gameObject.SetActive(false);
            mUIDText[1].text = SystemInfo.deviceUniqueIdentifier;
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._4K) {
            mRtmpUrlTipText[2].gameObject.SetActive(false);
            mUIDText[2].text = SystemInfo.deviceUniqueIdentifier;
        }

        // Both panorama views are hidden on entering the home page; PlayerFile and the stream
        // starters show the one they need.
        MonoSingleton<PIPanoView>.Instance.Hide();
        MonoSingleton<PiPanoView_8k>.Instance.Hide();

        if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
            // Labels show the shortcuts that Update polls: Ctrl+O opens a file, Ctrl+L the URL
            // panel, Ctrl+R the recording panel.
            mOpenFileTip[0].text = "Ctrl+O";
            mOpenRtmpInputViewTip[0].text = "Ctrl+L";
            mOpenRecodeViewTip[0].text = "Ctrl+R";
        } else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {
            mOpenFileTip[1].text = "Ctrl+O";
            mOpenRtmpInputViewTip[1].text = "Ctrl+L";
            mOpenRecodeViewTip[1].text = "Ctrl+R";
        } else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
        {
            mOpenFileTip[2].text = "Ctrl+O";
            mOpenRtmpInputViewTip[2].text = "Ctrl+L";
            mOpenRecodeViewTip[2].text = "Ctrl+R";
        }
    }

    private void OnReveiveParams(string paramStr)
    {
        Debug.Log(paramStr);
    }


    /// <summary>
    /// Removes both subscriptions made in Awake and Start so the static event and message bus keep
    /// no reference to a destroyed view.
    /// </summary>
    protected override void OnDestroy()
    {
        MultiFisheyePlayer.onReveiveParams -= OnReveiveParams;
        Message.RemoveListener<N_Broadcast_ChangeLanguage>(OnLanguageChanged);
    }

    /// <summary>
    /// Writes all three layouts' version labels, not just the active one, as the localized
    /// "app_version" string, a space and Application.version; the message content is not read.
    /// </summary>
    private void OnLanguageChanged(N_Broadcast_ChangeLanguage msg)
    {
        mVersionText[0].text = Singleton<LocalizationConfig>.Instance.GetStringByName("app_version") + " " + Application.version;
        mVersionText[1].text = Singleton<LocalizationConfig>.Instance.GetStringByName("app_version") + " " + Application.version;
        mVersionText[2].text = Singleton<LocalizationConfig>.Instance.GetStringByName("app_version") + " " + Application.version;
    }

    /// <summary>
    /// Every listener added here is removed in OnDisable; without that pairing each re-enable would
    /// add another copy and one click would fire its handler several times.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        mOpenFileBtn.onClick.AddListener(OnOpenFileDir);
        mOpenRecodeBtn.onClick.AddListener(OnOpenRecode);
        mOpenRtmpInputBtn.onClick.AddListener(OnOpenRtmpInputView);
        mRtmpUrlField[0].onEndEdit.AddListener(OnEndEdit);
        mRtmpUrlField[1].onEndEdit.AddListener(OnEndEdit);
        mRtmpUrlField[2].onEndEdit.AddListener(OnEndEdit);
        mCloseRtmpInputViewBtn.onClick.AddListener(OnCloseRtmpInputView);
        mRtmpStartBtn.onClick.AddListener(OnRtmpStart);
        mCloseRecodeViewBtn.onClick.AddListener(OnCloseRecodeView);

        m8KSampleBtn.onClick.AddListener(On8KSample);
        m4KSampleBtn.onClick.AddListener(On4KSample);
        mSettingBtn[0].onClick.AddListener(OnShowSetting);

        // mIsSucessedLiving is consumed once: when set, each active URL panel refreshes its list
        // and field through the delayed coroutine, then the flag is cleared so the next enable
        // takes the immediate branch.
        if (MonoSingleton<AppMain>.Instance.mIsSucessedLiving) {

            foreach (GameObject gameObject in mRtmpInputObj) {
                if (gameObject.activeSelf) {
                    // The coroutine runs on TimerManager rather than on this view, so it keeps its
                    // own host object while this view's enable state changes.
                    MonoSingleton<TimerManager>.Instance.StartCoroutine(DelayUpdateUrlField());
                }   
            }

            MonoSingleton<AppMain>.Instance.mIsSucessedLiving = false;
        } else {
            
            foreach (GameObject gameObject in mRtmpInputObj) {
                if (gameObject.activeSelf) {
                    if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
                         // Restores the last saved stream URL; when no "filePath" preference
                         // exists, mUrlStr is used as the default, which may still be null early
                         // in the view's life.
                         mRtmpUrlField[0].text = PlayerPrefs.GetString("filePath", mUrlStr);
                    }
                    else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {
                         mRtmpUrlField[1].text = PlayerPrefs.GetString("filePath", mUrlStr);
                    } else if (mCurrentScreenType == AppMain.SCREENTYPE._4K) {
                         mRtmpUrlField[2].text = PlayerPrefs.GetString("filePath", mUrlStr);
                    }
                    // Refills the saved link list with true as the second argument, whereas the
                    // delayed and panel-opening paths pass false.
                    RtmpLinkListView.mInstance.FillListView(MonoSingleton<PiToolsManager>.Instance.ReadLinkData(), true);
                }
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        mOpenFileBtn.onClick.RemoveListener(OnOpenFileDir);
        mOpenRecodeBtn.onClick.RemoveListener(OnOpenRecode);
        mOpenRtmpInputBtn.onClick.RemoveListener(OnOpenRtmpInputView);
        mRtmpUrlField[0].onEndEdit.RemoveListener(OnEndEdit);
        mRtmpUrlField[1].onEndEdit.RemoveListener(OnEndEdit);
        mRtmpUrlField[2].onEndEdit.RemoveListener(OnEndEdit);
        mCloseRtmpInputViewBtn.onClick.RemoveListener(OnCloseRtmpInputView);
        mRtmpStartBtn.onClick.RemoveListener(OnRtmpStart);
        mCloseRecodeViewBtn.onClick.RemoveListener(OnCloseRecodeView);

        m8KSampleBtn.onClick.RemoveListener(On8KSample);
        m4KSampleBtn.onClick.RemoveListener(On4KSample);
        mSettingBtn[0].onClick.RemoveListener(OnShowSetting);
    }

    /// <summary>
    /// Fills the link list first and writes the saved URL into the active layout's field 0.1 s
    /// later, so the field is set after the list fill rather than in the same frame.
    /// </summary>
    IEnumerator DelayUpdateUrlField()
    {
        RtmpLinkListView.mInstance.FillListView(MonoSingleton<PiToolsManager>.Instance.ReadLinkData(), false);

        yield return new WaitForSeconds(0.1f);
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
             mRtmpUrlField[0].text = PlayerPrefs.GetString("filePath", mUrlStr);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {
             mRtmpUrlField[1].text = PlayerPrefs.GetString("filePath", mUrlStr);
        } else if (mCurrentScreenType == AppMain.SCREENTYPE._4K) {
                mRtmpUrlField[2].text = PlayerPrefs.GetString("filePath", mUrlStr);
        }
    }

    /// <summary>
    /// Runs per frame: first hands over a path from the native callback, then refreshes the version
    /// widgets, then polls the Ctrl hotkeys.
    /// </summary>
    void Update()
    {
        // The native callback only raises a flag; playback starts here on the next Update, on the
        // main thread where Unity objects may be touched.
        if (isGetFilePath_mac) {
            isGetFilePath_mac = false;
            mFilePathStr = mFilePathStr_mac;
            PiPlayerService.mInstance.mPlayerFileUrl = mFilePathStr;
            PlayerFile(mFilePathStr);
        }
        // Called every frame with ServerVersionCheck's current flag, so the version widgets track
        // that flag without any event.
        HasNewVersion(ServerVersionCheck.mInstance.mIsUpdate);
        // Hotkeys are ignored while the choice dialog is active, while any URL input panel is
        // active in the hierarchy, or while AppMain.mIsIgnoreHotkey is set by an open panel or a
        // version check.
        if (!PIChoiceMessageView.mInstance.isActiveAndEnabled && 
            mRtmpInputObj[0].activeInHierarchy == false &&
            mRtmpInputObj[1].activeInHierarchy == false && mRtmpInputObj[2].activeInHierarchy == false &&
            MonoSingleton<AppMain>.Instance.mIsIgnoreHotkey == false) {
            // Either Control key may be held; GetKeyDown is true only in the frame the letter goes
            // down, so holding Ctrl+O opens one file dialog, not one per frame.
            if ((Input.GetKey(KeyCode.RightControl) && Input.GetKeyDown(KeyCode.O)) || (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.O))) {
                OnOpenFileDir();
            }
            if ((Input.GetKey(KeyCode.RightControl) && Input.GetKeyDown(KeyCode.L)) || (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.L))) {
                OnOpenRtmpInputView();
            }
            if ((Input.GetKey(KeyCode.RightControl) && Input.GetKeyDown(KeyCode.R)) || (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.R))) {
                OnOpenRecode();
            }
            
        }
    }

    /// <summary>
    /// Blocks hotkeys and marks the check as ours before asking for the server version;
    /// HasNewVersion releases the block once the update flag reads false.
    /// </summary>
    public void ShowUpdatView()
    {
        MonoSingleton<AppMain>.Instance.mIsIgnoreHotkey = true;
        mIsCheckingVersion = true;
        ServerVersionCheck.mInstance.RequestServerVersion(true);
    }

    /// <summary>
    /// Shows the update button carrying the server version string when an update exists, otherwise
    /// shows the plain version tip; only the active layout's pair changes.
    /// </summary>
    private void HasNewVersion(bool hasNewVersion)
    {
        if (hasNewVersion) {
            if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
                mVersionTip[0].SetActive(false);
                mVersionUpdateBtn[0].SetActive(true);
                mVersionUpdateBtn[0].GetComponentInChildren<LocalizedText>().SetLocalizationName("update_new_version_btn", ServerVersionCheck.mInstance.mVersion);
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {
                mVersionTip[1].SetActive(false);
                mVersionUpdateBtn[1].SetActive(true);
                mVersionUpdateBtn[1].GetComponentInChildren<LocalizedText>().SetLocalizationName("update_new_version_btn", ServerVersionCheck.mInstance.mVersion);
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._4K) {
                mVersionTip[2].SetActive(false);
                mVersionUpdateBtn[2].SetActive(true);
                mVersionUpdateBtn[2].GetComponentInChildren<LocalizedText>().SetLocalizationName("update_new_version_btn", ServerVersionCheck.mInstance.mVersion);
            }
        } else {
            // Only the hold that ShowUpdatView set is released; the open panels keep theirs.
            if (mIsCheckingVersion) {
                mIsCheckingVersion = false;
                MonoSingleton<AppMain>.Instance.mIsIgnoreHotkey = false;
            }
            if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
                mVersionTip[0].SetActive(true);
                mVersionUpdateBtn[0].SetActive(false);
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {
                mVersionTip[1].SetActive(true);
                mVersionUpdateBtn[1].SetActive(false);
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._4K) {
                mVersionTip[2].SetActive(true);
                mVersionUpdateBtn[2].SetActive(false);
            }
        }
    }

    public void OnCompany()
    {
        Application.OpenURL("https://www.panovendor.example/");
    }

    /// <summary>
    /// Opens a single-selection file dialog asynchronously; the callback passes the chosen paths to
    /// WriteResult.
    /// </summary>
    public void OnOpenFileDir()
    {
        ATrace.Log("OnOpenFileDir");
        StandaloneFileBrowser.OpenFilePanelAsync("Open File", "", "", false, (string[] paths)=>{
            WriteResult(paths);
        });
    }

    /// <summary>
    /// The attribute lets native code call this static method under ahead-of-time compilation,
    /// which is why it cannot touch instance state and stores the result in static fields instead.
    /// </summary>
    [MonoPInvokeCallback(typeof(UNJniDecoder.GetSystemFilePathResultHandler))]
    private static void FilePathResultHandler(string resultStr)
    {
        // The stored path is cleared first, so a null or empty result leaves it empty and does not
        // raise the flag.
        mFilePathStr_mac = "";
        Debug.Log("FilePathResultHandler resultHandler:" + resultStr);
        if (!resultStr.IsNullOrEmpty()) {
            if (resultStr.Contains("file://")) {
                resultStr = resultStr.Remove(0, 7);
            }
            isGetFilePath_mac = true;
            mFilePathStr_mac = resultStr;
        }
    }

    /// <summary>
    /// An empty array returns early and leaves mFilePathStr as it was; otherwise the paths are
    /// joined with no separator, which with single selection is just the one path.
    /// </summary>
    public void WriteResult(string[] paths)
    {
        if (paths.Length == 0) {
            return;
        }
        mFilePathStr = "";
        foreach (var p in paths)
        {
            mFilePathStr += p;
        }
        if (!mFilePathStr.IsNullOrEmpty()) {
            PiPlayerService.mInstance.mPlayerFileUrl = mFilePathStr;
            PlayerFile(mFilePathStr);
        }
    }

    /// <summary>
    /// Chooses the photo or video path from the lower-cased extension; anything else shows the
    /// "open_failed_unknow" confirm dialog and changes no player state.
    /// </summary>
    void PlayerFile(string filePath)
    {
        ATrace.Log("PlayerFile:" + filePath);

        if (!filePath.IsNullOrEmpty()) {
            string _extensionName = HardwareInterfaceManager.getExtensionName(filePath.ToLower());
         
            // A substring test against the slash-separated list, so "png" or "jpeg" matches PHOTO
            // and "mov" matches VIDEO.
            if (PHOTO.Contains(_extensionName)) {
                PiPlayerService.mInstance.playerType = PiPlayerService.PlayerFileType.TYPE_PHOTO;
                // The photo decoder must be started before _PhotoDecoder is read, because that
                // property casts whatever decoder is current at the time.
                MonoSingleton<DecoderManager>.Instance.StartPhotoFileDecoder();
                Message.Send<C2C_Show_PlayerView>(new C2C_Show_PlayerView());
                PIWaitingView.mInstance.StartWaitAddText(10000, Singleton<LocalizationConfig>.Instance.GetStringByName("open_loading"));
                MonoSingleton<PIPanoView>.Instance.Show();
                _PhotoDecoder.Load(filePath, true);
            } else if (VIDEO.Contains(_extensionName)) {
                PiPlayerService.mInstance.playerType = PiPlayerService.PlayerFileType.TYPE_VIDEO;
                // Hardware video decoding is selected before the decoder starts, and
                // _PlayerDecoder is read only afterward so it returns the newly started decoder.
                MonoSingleton<DecoderManager>.Instance.SetCurrentVideoFileHardware(true);
                MonoSingleton<DecoderManager>.Instance.StartVideoFileDecoder();
                Message.Send<C2C_Show_PlayerView>(new C2C_Show_PlayerView());
                PIWaitingView.mInstance.StartWaitAddText(10000, Singleton<LocalizationConfig>.Instance.GetStringByName("open_loading"));
                MonoSingleton<PIPanoView>.Instance.Show();
                _PlayerDecoder.Load("file://" + filePath, true);
            } else {
                PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", null, "app_ok_btn", null);
            }
        }
    }

    /// <summary>
    /// Sets the hotkey hold, shows only the active layout's URL panel, refills the link list and
    /// restores the last saved URL; OnCloseRtmpInputView releases the hold.
    /// </summary>
    public void OnOpenRtmpInputView()
    {
        MonoSingleton<AppMain>.Instance.mIsIgnoreHotkey = true;
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
            mRtmpInputObj[0].gameObject.SetActive(true);
            mRtmpInputObj[1].gameObject.SetActive(false);
            mRtmpInputObj[2].gameObject.SetActive(false);
            RtmpLinkListView.mInstance.FillListView(MonoSingleton<PiToolsManager>.Instance.ReadLinkData(), false);
            mRtmpUrlField[0].text = PlayerPrefs.GetString("filePath", mUrlStr);
        } else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {
            mRtmpInputObj[0].gameObject.SetActive(false);
            mRtmpInputObj[1].gameObject.SetActive(true);
            mRtmpInputObj[2].gameObject.SetActive(false);
            RtmpLinkListView.mInstance.FillListView(MonoSingleton<PiToolsManager>.Instance.ReadLinkData(), false);
            mRtmpUrlField[1].text = PlayerPrefs.GetString("filePath", mUrlStr);
        } else if (mCurrentScreenType == AppMain.SCREENTYPE._4K) {
            mRtmpInputObj[0].gameObject.SetActive(false);
            mRtmpInputObj[1].gameObject.SetActive(false);
            mRtmpInputObj[2].gameObject.SetActive(true);
            RtmpLinkListView.mInstance.FillListView(MonoSingleton<PiToolsManager>.Instance.ReadLinkData(), false);
            mRtmpUrlField[2].text = PlayerPrefs.GetString("filePath", mUrlStr);
        }
    }

    /// <summary>
    /// Sets the hotkey hold and shows only the active layout's recording panel; OnCloseRecodeView
    /// releases the hold.
    /// </summary>
    public void OnOpenRecode()
    {
        MonoSingleton<AppMain>.Instance.mIsIgnoreHotkey = true;
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
            mRecodeViewObj[0].gameObject.SetActive(true);
            mRecodeViewObj[1].gameObject.SetActive(false);
            mRecodeViewObj[2].gameObject.SetActive(false);
        } else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {
            mRecodeViewObj[0].gameObject.SetActive(false);
            mRecodeViewObj[1].gameObject.SetActive(true);
            mRecodeViewObj[2].gameObject.SetActive(false);
        } else if (mCurrentScreenType == AppMain.SCREENTYPE._4K) {
            mRecodeViewObj[0].gameObject.SetActive(false);
            mRecodeViewObj[1].gameObject.SetActive(false);
            mRecodeViewObj[2].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The edited text is not read; ending an edit just hides the format error tip so a retyped URL
    /// starts clean.
    /// </summary>
    public void OnEndEdit(string url)
    {
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
            mRtmpUrlTipText[0].gameObject.SetActive(false);
        } else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {
            mRtmpUrlTipText[1].gameObject.SetActive(false);
        } else if (mCurrentScreenType == AppMain.SCREENTYPE._4K) {
            mRtmpUrlTipText[2].gameObject.SetActive(false);
        }
    }
        
    /// <summary>
    /// Clears the hotkey hold outright, so it also releases any hold set by another source at that
    /// moment, and hides only the active layout's panel and error tip.
    /// </summary>
    public void OnCloseRtmpInputView()
    {
        MonoSingleton<AppMain>.Instance.mIsIgnoreHotkey = false;
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
            mRtmpUrlTipText[0].gameObject.SetActive(false);
            mRtmpInputObj[0].gameObject.SetActive(false);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {
            mRtmpUrlTipText[1].gameObject.SetActive(false);
            mRtmpInputObj[1].gameObject.SetActive(false);
        } else if (mCurrentScreenType == AppMain.SCREENTYPE._4K) {
            mRtmpUrlTipText[2].gameObject.SetActive(false);
            mRtmpInputObj[2].gameObject.SetActive(false);
        }
    }

    public void OnCloseRecodeView()
    {
        MonoSingleton<AppMain>.Instance.mIsIgnoreHotkey = false;
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
            mRecodeViewObj[0].gameObject.SetActive(false);
        } else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {
            mRecodeViewObj[1].gameObject.SetActive(false);
        } else if (mCurrentScreenType == AppMain.SCREENTYPE._4K) {
            mRecodeViewObj[2].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays a fixed sample stream through the same steps OnRtmpStart uses, but clears
    /// AppMain.mIsSaveUrl and does not write the URL to the "filePath" preference.
    /// </summary>
    public void On8KSample()
    {
        MonoSingleton<AppMain>.Instance.mIsSaveUrl = false;
        mUrlStr = "rtmp://r2.weizan.cn/v/1989469900_255003869525265232";
        PiPlayerService.mInstance.mPlayerFileUrl = mUrlStr;
        PiPlayerService.mInstance.playerType = PiPlayerService.PlayerFileType.TYPE_RTMP;
        Message.Send<C2C_Show_PlayerView>(new C2C_Show_PlayerView());
        PIWaitingView.mInstance.StartWaitAddText(10000, Singleton<LocalizationConfig>.Instance.GetStringByName("open_loading"));
        MultiFisheyePlayer.Play(mUrlStr, 3000, false);
        MonoSingleton<PiPanoView_8k>.Instance.Show();
    }

    public void On4KSample()
    {
        MonoSingleton<AppMain>.Instance.mIsSaveUrl = false;
        mUrlStr = "rtmp://r2.weizan.cn/v/1989469900_742176404960735318";
        PiPlayerService.mInstance.mPlayerFileUrl = mUrlStr;
        PiPlayerService.mInstance.playerType = PiPlayerService.PlayerFileType.TYPE_RTMP;
        Message.Send<C2C_Show_PlayerView>(new C2C_Show_PlayerView());
        PIWaitingView.mInstance.StartWaitAddText(10000, Singleton<LocalizationConfig>.Instance.GetStringByName("open_loading"));
        MultiFisheyePlayer.Play(mUrlStr, 3000, false);
        MonoSingleton<PiPanoView_8k>.Instance.Show();
    }

    /// <summary>
    /// Toggles the first settings panel and makes the hotkey hold equal its new visibility: opening
    /// sets the hold, closing clears it.
    /// </summary>
    public void OnShowSetting()
    {
        mSettingViewObj[0].SetActive(!mSettingViewObj[0].activeSelf);
        MonoSingleton<AppMain>.Instance.mIsIgnoreHotkey = mSettingViewObj[0].activeSelf;
    }

    public void OnShowSetting_2k()
    {
        mSettingViewObj[1].SetActive(!mSettingViewObj[1].activeSelf);
        MonoSingleton<AppMain>.Instance.mIsIgnoreHotkey = mSettingViewObj[1].activeSelf;
    }

    public void OnShowSetting_4k()
    {
        mSettingViewObj[2].SetActive(!mSettingViewObj[2].activeSelf);
        MonoSingleton<AppMain>.Instance.mIsIgnoreHotkey = mSettingViewObj[2].activeSelf;
    }

    public void OnRtmpStart()
    {
        // With no network the generic open-failed dialog is shown; only carrier data or local area
        // network reachability goes on to read the URL.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", null, "app_ok_btn", null);
        } else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ||
                    Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {

            if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
                mUrlStr = mRtmpUrlField[0].text;
            } else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {
                mUrlStr = mRtmpUrlField[1].text;
            } else if (mCurrentScreenType == AppMain.SCREENTYPE._4K) {
                mUrlStr = mRtmpUrlField[2].text;
            }

            mUrlStr = System.Text.RegularExpressions.Regex.Replace(mUrlStr, @"\s", "");

            if (!string.IsNullOrEmpty(mUrlStr) && mUrlStr.Length > 5)
            {
                string Schema = mUrlStr.Substring(0, 5);
                string Address = mUrlStr.Remove(0, 5);
                mUrlStr = Schema.ToLower() + Address;
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
                mRtmpUrlTipText[0].gameObject.SetActive(true);
                mRtmpUrlTipText[0].text = Singleton<LocalizationConfig>.Instance.GetStringByName("open_url_format_error");
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {
                mRtmpUrlTipText[1].gameObject.SetActive(true);
                mRtmpUrlTipText[1].text = Singleton<LocalizationConfig>.Instance.GetStringByName("open_url_format_error");
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._4K) {
                mRtmpUrlTipText[2].gameObject.SetActive(true);
                mRtmpUrlTipText[2].text = Singleton<LocalizationConfig>.Instance.GetStringByName("open_url_format_error");
            }

            // A URL containing one of the five scheme markers is saved to the "filePath"
            // preference and flushed to disk before playback, so the URL panel can restore it; the
            // markers are matched anywhere in the text.
            if (mUrlStr.Contains("rtmp://") || mUrlStr.Contains("rtmps://") || mUrlStr.Contains("rtsp://") || 
                mUrlStr.Contains("http://") || mUrlStr.Contains("https://")) {
                PlayerPrefs.SetString("filePath", mUrlStr);
                PlayerPrefs.Save();

                PiPlayerService.mInstance.mPlayerFileUrl = mUrlStr;
                PiPlayerService.mInstance.playerType = PiPlayerService.PlayerFileType.TYPE_RTMP;
                Message.Send<C2C_Show_PlayerView>(new C2C_Show_PlayerView());
                PIWaitingView.mInstance.StartWaitAddText(10000, Singleton<LocalizationConfig>.Instance.GetStringByName("open_loading"));
                MultiFisheyePlayer.Play(mUrlStr, 3000, false);
                // Stream playback always uses the 8k panorama view, unlike file playback, which
                // uses PIPanoView.
                MonoSingleton<PiPanoView_8k>.Instance.Show();
            } else {
                // Input without a recognised scheme marker shows the localized format error in the
                // active layout and starts nothing.
                if (mCurrentScreenType == AppMain.SCREENTYPE._1K) {
                    mRtmpUrlTipText[0].gameObject.SetActive(true);
                    mRtmpUrlTipText[0].text = Singleton<LocalizationConfig>.Instance.GetStringByName("open_url_format_error");
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._2K) {
                    mRtmpUrlTipText[1].gameObject.SetActive(true);
                    mRtmpUrlTipText[1].text = Singleton<LocalizationConfig>.Instance.GetStringByName("open_url_format_error");
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._4K) {
                    mRtmpUrlTipText[2].gameObject.SetActive(true);
                    mRtmpUrlTipText[2].text = Singleton<LocalizationConfig>.Instance.GetStringByName("open_url_format_error");
                }
            }
        }
    }
}
