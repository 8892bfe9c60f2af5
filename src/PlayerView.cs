/*
 * Drives the on-screen controls of a player that shows photos, local videos and live RTMP streams
 * on a panorama view, fitting every control to one of three screen sizes (_1K, _2K, _4K) that pick
 * entry 0, 1 or 2 of each per-size list. Awake wires button, slider and message handlers, which
 * OnDestroy removes; OnEnable starts the delayed InitPlayerUI layout. Update then polls shared
 * PiPlayerService flags each frame, refreshes fps and progress, auto-hides the controls and
 * watches the live stream's state. Many layout moves are relative offsets with matching undo steps
 * elsewhere, and failures end in ConfirmBack's return to the home page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using AOT;
using CoreFramework;
using DG.Tweening;
using HardwareInterface;
using HardwareInterface.PIPlayer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

/// <summary>
/// Awake stores each new instance in the static mInstance, so the static always points at the most
/// recently awakened PlayerView.
/// </summary>
public class PlayerView : UIView
{
    //屏幕类型
    private AppMain.SCREENTYPE mCurrentScreenType;
    public Image mControllerViewBg;
    public Image mQuitMaskBg;
    public Image mMacTitleMask;
    /// <summary>
    /// Background sprites for the controller bar: InitPlayUI uses entry 0 on _2K and entry 1 on
    /// _4K, while _1K keeps the sprite set in the scene.
    /// </summary>
    public List<Sprite> mViewBgList;
    public GameObject mUIObj;
    public GameObject mSoundObj;
    public GameObject mProcessObj;
    public GameObject mCommonObj;
    public GameObject mPhotoOperationObj;
    public GameObject mGridObj;
    public GameObject mGridHorItem;
    public GameObject mGridVerItem;
    public GameObject mCompareModeBG;
    public GameObject mCornerObj;
    public GameObject mCompassParentObj;
    public GameObject mPreOrNextObj;
    /// <summary>
    /// Like the other per-size lists below, this is indexed 0 for _1K, 1 for _2K and 2 for _4K. The
    /// list needs an entry at the index of the size in use, and Awake touches all three entries of
    /// mInfoViewObj and mSettingViewObj whatever the size.
    /// </summary>
    public List<GameObject> mCompassObj;
    /// <summary>
    /// Retry markers per screen size, shown by ShowOrHideRetryObj while the live player reports
    /// that it is trying to replay.
    /// </summary>
    public List<GameObject> mRetryObj;
    /// <summary>
    /// Prev/next containers per screen size; InitPlayUI keeps only the one for _2K or _4K active
    /// and leaves the scene state for _1K.
    /// </summary>
    public List<GameObject> mPreOrNextObjList;
    public List<GameObject> mInfoViewObj;
    public List<PlayerSetting> mSettingViewObj;
    public List<PhotoInfoView> mPhotoInfoViewObj;
    public List<VideoInfoView> mVideoInfoViewObj;
    public List<LiveInfoView> mLiveInfoViewObj;
    public Text mFileName;
    public Text mFpsText;
    public Text mCompareFileName;
    public Toggle mSoundToggle;
    public Slider mSoundSlider;
    public Slider mProgress;
    public Slider mBufferProgress;
    public Text mEndTime;
    public Text mCurrentTime;
    public MultiStateButton mPlayPauseButton;
    public MultiStateButton mCompareBtn;
    public MultiStateButton mFlipHorizontalBtn;
    public MultiStateButton mFlipVerctialBtn;
    public MultiStateButton mPatrolBtn;
    public MultiStateButton mGridBtn;
    public MultiStateButton mSettingBtn;
    public MultiStateButton mInfoBtn;
    public Button mRotateBtn;
    public Button mStopPlayBtn;
    /// <summary>
    /// Only entry 0 of mPreBtn and mNextBtn gets a click listener in Awake, while Update sets the
    /// visibility of the entry that matches the current screen size.
    /// </summary>
    public List<Button> mPreBtn;
    public List<Button> mNextBtn;
    public MultiStateButton mViewModeBtn;
    public MultiStateButton mFullScreenBtn;
    /// <summary>
    /// Last state passed to OnFullScreen; ConfirmBack reads it to reset the full-screen button
    /// before leaving.
    /// </summary>
    protected bool mIsFullScreen = false;
    /// <summary>
    /// Set by OnFinishPlay. While it is true, Update stops writing the progress bar and current
    /// time, and OnPlayOrPause(0) seeks back to 0 before playing. A user seek clears it.
    /// </summary>
    private bool mIsFinish;
    /// <summary>
    /// Latches the first accepted PLAYING state of a live stream, so the success steps in Update
    /// (stop the wait, restore audio, save the URL) run once per stream.
    /// </summary>
    private bool mLivingSuccessed;
    /// <summary>
    /// Time of the last frame that did not count toward live success; Update accepts the stream
    /// only after it has stayed PLAYING for more than one second past this time.
    /// </summary>
    private float mDelayTime;
    /// <summary>
    /// HidePlayerCtrl sets this false once the controls have timed out and back to true on every
    /// frame before the timeout.
    /// </summary>
    private bool mIsAutoHiddenTitle = true;     //是否自动隐藏播放和控制面板

    /// <summary>
    /// Start of the current one-second window for the live decode-rate count.
    /// </summary>
    private float mLastRefreshFpsTime;
    [HideInInspector]
    public int mDecodeFps;
    /// <summary>
    /// Live decode counter value at the start of the current window; the next window subtracts it
    /// to get that window's count.
    /// </summary>
    private int mLastDecodeCount;
    private int mRenderFps;
    private int mRenderCount;
    /// <summary>
    /// Live stream URL recorded by InitPlayerUI. OnCancleOpenFile writes it back into the service
    /// when the user declines to open a dropped file, and OnDisable clears it.
    /// </summary>
    private string mLastUrl;

    public static PlayerView mInstance;
    [HideInInspector]
    public bool mKeepWindows = false;       //是否恢复上次窗口大小
    /// <summary>
    /// Screen position of the last press on empty space; UIController compares it with the release
    /// to tell a click from a drag.
    /// </summary>
    private Vector3 mMouseButtonDownPos;            //拖动
    /// <summary>
    /// Auto-hide timer built by InitPlayerUI from the AutoHideUITime preference. While it is null,
    /// HidePlayerCtrl does nothing and the cursor is not touched on clicks.
    /// </summary>
    private CrudeElapsedTimer _ClickTimer;          //定时器
    /// <summary>
    /// Mouse position from the previous frame, used by MouseHasMoved.
    /// </summary>
    private Vector3 _PreMousePosition;              //隐藏UI鼠标位置

    /// <summary>
    /// OpenCompareFile tests a lower-cased extension with Contains against this slash-joined text,
    /// so "png" is found as a substring.
    /// </summary>
    private const string PHOTO = "jpg/jpeg/png";
    private const string VIDEO = "mp4/mov/mkv/m4v";
    /// <summary>
    /// Compare image owned by this view; LoadByIO destroys the previous texture before storing a
    /// new one.
    /// </summary>
    private Texture2D _CurrentTexture;
    /// <summary>
    /// Fetched from DecoderManager on every access, so two reads in the same method can return
    /// different objects, or null.
    /// </summary>
    public PlayerDecoderBase _PlayerDecoder
    {
        get { return DecoderManager.Instance.GetCurrentPlayerDecoder(); }
    }
    /// <summary>
    /// Null whenever the current decoder is not a PhotoDecoder, because of the as cast.
    /// </summary>
    private PhotoDecoder _PhotoDecoder
    {
        get { return DecoderManager.Instance.GetCurrentDecoder() as PhotoDecoder; }
    }

    /// <summary>
    /// Set by OnOpenFile while switching from a live stream to a dropped file. While it is true,
    /// OnChangeMode(0) does not show the compass. A loaded photo, a first video frame and a reflow
    /// clear it.
    /// </summary>
    private bool mIsFromStream;
    /// <summary>
    /// True while the compass is shown and its offset has been added to the fps text and file name.
    /// OnShowOrHideCompass checks it so the shift is applied once per show and removed once per
    /// hide.
    /// </summary>
    private bool mIsShowCompass;

    protected override void Awake()
    {
        mInstance = this;
        Debug.Log("PlayerView Awake");
        mCurrentScreenType = AppMain.Instance.mCurrentScreenType;
        // Exactly one of the three info and settings panels stays active. For example, on _2K
        // entries 0 and 2 are hidden. Any size other than _1K or _2K falls into the else and keeps
        // entry 2.
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
        {
            mInfoViewObj[1].SetActive(false);
            mInfoViewObj[2].SetActive(false);
            mSettingViewObj[1].gameObject.SetActive(false);
            mSettingViewObj[2].gameObject.SetActive(false);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
        {
            mInfoViewObj[0].SetActive(false);
            mInfoViewObj[2].SetActive(false);
            mSettingViewObj[0].gameObject.SetActive(false);
            mSettingViewObj[2].gameObject.SetActive(false);
        }
        else
        {
            mInfoViewObj[0].SetActive(false);
            mInfoViewObj[1].SetActive(false);
            mSettingViewObj[0].gameObject.SetActive(false);
            mSettingViewObj[1].gameObject.SetActive(false);
        }
        
        // Every subscription here has a matching removal in OnDestroy. Keep the two lists in step
        // so that no handler outlives the view.
        Message.AddListener<C2C_OnFirstFrameReady>(OnFirstFrameReady);
        Message.AddListener<C2C_OnHardwareError>(OnHardwareError);
        Message.AddListener<C2C_OnFinishPlay>(OnFinishPlay);
        mRotateBtn.onClick.AddListener(OnRotate);
        mStopPlayBtn.onClick.AddListener(OnStopPlay);
        mPreBtn[0].onClick.AddListener(OnPlayPreFile);
        mNextBtn[0].onClick.AddListener(OnPlayNextFile);
        mProgress.onValueChanged.AddListener(OnProgressChanged);
        mSoundSlider.onValueChanged.AddListener(OnSliderValueChanged);
        mSoundToggle.onValueChanged.AddListener(OnToggleValueChanged);

        // MultiStateButton passes its new state as an int, and each handler below switches on 0
        // and 1 only.
        mFullScreenBtn._OnClick += OnFullScreen;
        mCompareBtn._OnClick += OnCampare;
        mFlipHorizontalBtn._OnClick += OnFlipHorizontal;
        mFlipVerctialBtn._OnClick += OnFlipVerctial;
        mPatrolBtn._OnClick += OnPatrol;
        mGridBtn._OnClick += OnGrid;
        mSettingBtn._OnClick += OnSettingView;
        mInfoBtn._OnClick += OnInfoView;
        mViewModeBtn._OnClick += OnChangeMode;
        mPlayPauseButton._OnClick += OnPlayOrPause;
        // Grid lines are sized from the screen resolution at this moment and built once per
        // instance; the grid then stays hidden until OnGrid(1).
        CreatGridItem();
        mGridObj.gameObject.SetActive(false);
        base.Awake();

        // Runs once per Awake. The offsets it applies are relative to the current positions, so a
        // second call would move everything again.
        InitPlayUI();
    }

    //初始化UI位置
    private void InitPlayUI()
    {
        // One-time layout for the screen size. _1K keeps the scene layout, _2K scales the groups
        // by 1.5 and _4K by 2, and both shift elements by fixed amounts added to their current
        // local positions.
        switch (AppMain.Instance.mCurrentScreenType)
        {
            case AppMain.SCREENTYPE._1K:
                {
                    break;
                }
            case AppMain.SCREENTYPE._2K:
                {
                    // On _2K, for example, the bar grows to 900x90 and moves up 35 units together
                    // with mUIObj, so the scaled controls stay inside it.
                    mControllerViewBg.rectTransform.sizeDelta = new Vector2(900,90);
                    mControllerViewBg.transform.localPosition = new Vector3(mControllerViewBg.transform.localPosition.x, mControllerViewBg.transform.localPosition.y + 35, mControllerViewBg.transform.localPosition.z);
                    mControllerViewBg.sprite = mViewBgList[0];
                    mUIObj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    mUIObj.transform.localPosition = new Vector3(mUIObj.transform.localPosition.x, mUIObj.transform.localPosition.y + 35, mUIObj.transform.localPosition.z);
                    mFpsText.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    mFpsText.transform.localPosition = new Vector3(mFpsText.transform.localPosition.x + 60, mFpsText.transform.localPosition.y-45, mFpsText.transform.localPosition.z);
                    mFileName.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    mFileName.transform.localPosition = new Vector3(mFileName.transform.localPosition.x + 260, mFileName.transform.localPosition.y-10, mFileName.transform.localPosition.z);
                    mCompareFileName.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    mCompareFileName.transform.localPosition = new Vector3(mCompareFileName.transform.localPosition.x + 160, mCompareFileName.transform.localPosition.y - 10, mCompareFileName.transform.localPosition.z);
                    mCommonObj.transform.localPosition = new Vector3(mCommonObj.transform.localPosition.x - 150, mCommonObj.transform.localPosition.y, mCommonObj.transform.localPosition.z);

                    mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x+150, mSoundObj.transform.localPosition.y-17, mSoundObj.transform.localPosition.z);
                    mPlayPauseButton.transform.localPosition = new Vector3(mPlayPauseButton.transform.localPosition.x+150, mPlayPauseButton.transform.localPosition.y, mPlayPauseButton.transform.localPosition.z);
                    mProcessObj.transform.localPosition = new Vector3(mProcessObj.transform.localPosition.x+150, mProcessObj.transform.localPosition.y, mProcessObj.transform.localPosition.z);
                    mCornerObj.gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    mCornerObj.gameObject.transform.localPosition = new Vector3(mCornerObj.gameObject.transform.localPosition.x-25, mCornerObj.gameObject.transform.localPosition.y-15, mCornerObj.gameObject.transform.localPosition.z);
                    mCompareModeBG.GetComponentInChildren<Text>().rectTransform.sizeDelta = new Vector2(340, 140);
                    mCompareModeBG.GetComponentInChildren<Text>().fontSize = 36;

                    // Only the _2K prev/next container stays visible; the matching mPreBtn and
                    // mNextBtn entry 1 is then shown or hidden by Update.
                    mPreOrNextObjList[0].SetActive(false);
                    mPreOrNextObjList[1].SetActive(true);
                    mPreOrNextObjList[2].SetActive(false);
                    break;
                }
            case AppMain.SCREENTYPE._4K:
                {
                    mControllerViewBg.rectTransform.sizeDelta = new Vector2(1200, 120);
                    mControllerViewBg.transform.localPosition = new Vector3(mControllerViewBg.transform.localPosition.x, mControllerViewBg.transform.localPosition.y+70, mControllerViewBg.transform.localPosition.z);
                    mControllerViewBg.sprite = mViewBgList[1];
                    mUIObj.transform.localScale = new Vector3(2, 2, 2);
                    mUIObj.transform.localPosition = new Vector3(mUIObj.transform.localPosition.x, mUIObj.transform.localPosition.y + 70, mUIObj.transform.localPosition.z);
                    mFpsText.rectTransform.sizeDelta = new Vector2(400, 56);
                    mFpsText.GetComponent<Text>().fontSize = 40;
                    mFpsText.transform.localPosition = new Vector3(mFpsText.transform.localPosition.x + 120, mFpsText.transform.localPosition.y-40, mFpsText.transform.localPosition.z);
                    mFileName.rectTransform.sizeDelta = new Vector2(1400, 56);
                    mFileName.GetComponent<Text>().fontSize = 40;
                    mFileName.transform.localPosition = new Vector3(mFileName.transform.localPosition.x+215, mFileName.transform.localPosition.y - 25, mFileName.transform.localPosition.z);
                    mCompareFileName.rectTransform.sizeDelta = new Vector2(1400, 56);
                    mCompareFileName.GetComponent<Text>().fontSize = 40;
                    mCompareFileName.transform.localPosition = new Vector3(mCompareFileName.transform.localPosition.x+415, mCompareFileName.transform.localPosition.y - 25, mCompareFileName.transform.localPosition.z);
                    mCommonObj.transform.localPosition = new Vector3(mCommonObj.transform.localPosition.x - 300, mCommonObj.transform.localPosition.y, mCommonObj.transform.localPosition.z);

                    mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x + 300, mSoundObj.transform.localPosition.y-36, mSoundObj.transform.localPosition.z);
                    mPlayPauseButton.transform.localPosition = new Vector3(mPlayPauseButton.transform.localPosition.x + 305, mPlayPauseButton.transform.localPosition.y, mPlayPauseButton.transform.localPosition.z);
                    mProcessObj.transform.localPosition = new Vector3(mProcessObj.transform.localPosition.x + 300, mProcessObj.transform.localPosition.y, mProcessObj.transform.localPosition.z);
                    mCornerObj.gameObject.transform.localScale = new Vector3(2, 2, 2);
                    mCornerObj.gameObject.transform.localPosition = new Vector3(mCornerObj.gameObject.transform.localPosition.x-50, mCornerObj.gameObject.transform.localPosition.y-30, mCornerObj.gameObject.transform.localPosition.z);
                    mCompareModeBG.GetComponentInChildren<Text>().rectTransform.sizeDelta = new Vector2(510, 180);
                    mCompareModeBG.GetComponentInChildren<Text>().fontSize = 46;
                    // On _4K the time labels get a smaller scale, box and font, offsetting the 2x
                    // scale of their parent group.
                    mCurrentTime.gameObject.transform.localScale = new Vector3(0.5f, 0.7f, 0.5f);
                    mCurrentTime.rectTransform.sizeDelta = new Vector2(66, 37);
                    mCurrentTime.GetComponent<Text>().fontSize = 24;
                    mEndTime.gameObject.transform.localScale = new Vector3(0.5f, 0.7f, 0.5f);
                    mEndTime.rectTransform.sizeDelta = new Vector2(66, 37);
                    mEndTime.GetComponent<Text>().fontSize = 24;
                    mPreOrNextObjList[0].SetActive(false);
                    mPreOrNextObjList[1].SetActive(false);
                    mPreOrNextObjList[2].SetActive(true);
                    break;
                }
        }
    }
    protected override void Start()
    {
        base.Start();
    }
    protected override void OnDestroy()
    {
        // Mirrors the subscriptions made in Awake, one for one, before the base class tears down.
        Message.RemoveListener<C2C_OnFirstFrameReady>(OnFirstFrameReady);
        Message.RemoveListener<C2C_OnHardwareError>(OnHardwareError);
        Message.RemoveListener<C2C_OnFinishPlay>(OnFinishPlay);
        mRotateBtn.onClick.RemoveListener(OnRotate);
        mStopPlayBtn.onClick.RemoveListener(OnStopPlay);
        mPreBtn[0].onClick.RemoveListener(OnPlayPreFile);
        mNextBtn[0].onClick.RemoveListener(OnPlayNextFile);
        mProgress.onValueChanged.RemoveListener(OnProgressChanged);
        mSoundSlider.onValueChanged.RemoveListener(OnSliderValueChanged);
        mSoundToggle.onValueChanged.RemoveListener(OnToggleValueChanged);

        mFullScreenBtn._OnClick -= OnFullScreen;
        mCompareBtn._OnClick -= OnCampare;
        mFlipHorizontalBtn._OnClick -= OnFlipHorizontal;
        mFlipVerctialBtn._OnClick -= OnFlipVerctial;
        mPatrolBtn._OnClick -= OnPatrol;
        mGridBtn._OnClick -= OnGrid;
        mSettingBtn._OnClick -= OnSettingView;
        mInfoBtn._OnClick -= OnInfoView;
        mViewModeBtn._OnClick -= OnChangeMode;
        mPlayPauseButton._OnClick -= OnPlayOrPause;
        mGridObj.gameObject.SetActive(false);
        base.OnDestroy();
    }
    protected override void OnEnable()
    {
        //有时候出现这个黑块，mQuitMaskBg 
        mQuitMaskBg.gameObject.SetActive(false);
        // Both pano views return to the sphere-asteroid mesh on every enable, so a raw-plane mode
        // from an earlier session does not carry over. InitPlayerUI checks both modes later when
        // it decides whether to show the patrol button.
        PiPanoView_8k.Instance.EnablePanoMode(PiPanoView_8k.EPANOMESHMODE.EPM_SPHEREASTEROID);
        PIPanoView.Instance.EnablePanoMode(PIPanoView.EPANOMESHMODE.EPM_SPHEREASTEROID);
        base.OnEnable();
        StartCoroutine(InitPlayerUI());
        // Records the type now, before InitPlayerUI's delayed body runs.
        PiPlayerService.mInstance.lastPlayType = PiPlayerService.mInstance.GetPlayerType();
    }
    /// <summary>
    /// Lays out the control bar for the current player type after a 0.1 s wait. It first sets
    /// mCommonObj's y to 0 and then applies a type-specific relative shift (photo -10, video +5,
    /// live -10), so repeated runs end at the same y. It also rebuilds the auto-hide timer, sizes
    /// the bar by screen size and type, and shows the overlay again. Update, OnOpenFile and
    /// DeayleInit start it too after a file or mode change.
    /// </summary>
    private IEnumerator InitPlayerUI()
    {
        //延时，防止是照片模式，从视频模式进入图片模式显示的问题
        yield return new WaitForSeconds(0.1f);
        mCommonObj.transform.localPosition = new Vector3(mCommonObj.transform.localPosition.x, 0, mCommonObj.transform.localPosition.z);
        Debug.Log("AutoHideUITime:" + PlayerPrefs.GetInt("AutoHideUITime", 3));
        // The timeout in seconds comes from the AutoHideUITime preference, with a default of 3. A
        // new timer replaces the old one, so any time already counted toward hiding is dropped.
        _ClickTimer = new CrudeElapsedTimer(PlayerPrefs.GetInt("AutoHideUITime", 3));
        // Photos need no playback controls: sound, play/pause, progress and fps are hidden, and
        // only photos offer the compare button.
        if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_PHOTO)
        {
            switch (mCurrentScreenType)
            {
                case AppMain.SCREENTYPE._1K:
                    {
                        mControllerViewBg.rectTransform.sizeDelta = new Vector2(600, 60);
                        mUIObj.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(600, 60);
                        break;
                    }
                case AppMain.SCREENTYPE._2K:
                    {
                        mControllerViewBg.rectTransform.sizeDelta = new Vector2(900, 90);
                        mUIObj.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(900, 90);
                        break;
                    }
                case AppMain.SCREENTYPE._4K:
                    {
                        mControllerViewBg.rectTransform.sizeDelta = new Vector2(1200, 120);
                        mUIObj.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(1200, 120);
                        break;
                    }
            }
            mCompareBtn.gameObject.SetActive(true);
            mFpsText.gameObject.SetActive(false);
            mSoundObj.gameObject.SetActive(false);
            mPlayPauseButton.gameObject.SetActive(false);
            mProcessObj.SetActive(false);
            // The name shown is the file part of the full path, passed with a width of 900 and the
            // text component that will display it.
            mFileName.text = PiToolsManager.Instance.StripLengthWithSuffix(
                    HardwareInterfaceManager.getFileNameFromAllPath(PiPlayerService.mInstance.mPlayerFileUrl), 900, mFileName);
            mCommonObj.transform.localPosition = new Vector3(mCommonObj.transform.localPosition.x, mCommonObj.transform.localPosition.y - 10, mCommonObj.transform.localPosition.z);
        }
        else if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_VIDEO)
        {
            switch (AppMain.Instance.mCurrentScreenType)
            {
                case AppMain.SCREENTYPE._1K:
                    {
                        mControllerViewBg.rectTransform.sizeDelta = new Vector2(600, 70);
                        mUIObj.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(600, 70);
                        break;
                    }
                case AppMain.SCREENTYPE._2K:
                    {
                        mControllerViewBg.rectTransform.sizeDelta = new Vector2(900, 105);
                        mUIObj.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(900, 105);
                        break;
                    }
                case AppMain.SCREENTYPE._4K:
                    {
                        mControllerViewBg.rectTransform.sizeDelta = new Vector2(1200, 140);
                        mUIObj.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(1200, 140);
                        break;
                    }
            }

            mCompareBtn.gameObject.SetActive(false);
            mSoundObj.gameObject.SetActive(true);
            mPlayPauseButton.gameObject.SetActive(true);
            mProcessObj.SetActive(true);
            mCommonObj.transform.localPosition = new Vector3(mCommonObj.transform.localPosition.x, mCommonObj.transform.localPosition.y + 5, mCommonObj.transform.localPosition.z);
            mFileName.text = PiToolsManager.Instance.StripLengthWithSuffix(
                    HardwareInterfaceManager.getFileNameFromAllPath(PiPlayerService.mInstance.mPlayerFileUrl), 900, mFileName);
        }
        else if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
        {
            mSoundObj.gameObject.SetActive(true);
            switch (AppMain.Instance.mCurrentScreenType)
            {
                case AppMain.SCREENTYPE._1K:
                    {
                        mControllerViewBg.rectTransform.sizeDelta = new Vector2(600, 60);
                        mUIObj.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(600, 60);
                        mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x-50, mSoundObj.transform.localPosition.y-12, mSoundObj.transform.localPosition.z);
                        break;
                    }
                case AppMain.SCREENTYPE._2K:
                    {
                        mControllerViewBg.rectTransform.sizeDelta = new Vector2(900, 90);
                        mUIObj.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(900, 90);
                        mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x - 40, mSoundObj.transform.localPosition.y - 10, mSoundObj.transform.localPosition.z);
                        break;
                    }
                case AppMain.SCREENTYPE._4K:
                    {
                        mControllerViewBg.rectTransform.sizeDelta = new Vector2(1200, 120);
                        mUIObj.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(1200, 120);
                        mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x - 50, mSoundObj.transform.localPosition.y - 6, mSoundObj.transform.localPosition.z);
                        break;
                    }
            }

            mCompareBtn.gameObject.SetActive(false);
            mPlayPauseButton.gameObject.SetActive(false);
            mProcessObj.SetActive(false);
            mCommonObj.transform.localPosition = new Vector3(mCommonObj.transform.localPosition.x, mCommonObj.transform.localPosition.y - 10, mCommonObj.transform.localPosition.z);
            mFileName.text = PiToolsManager.Instance.StripLengthWithSuffix(PiPlayerService.mInstance.mPlayerFileUrl, 900, mFileName);
            mLastUrl = PiPlayerService.mInstance.mPlayerFileUrl;
        }
        // Shows every overlay part again, including parts that auto-hide had switched off before
        // the switch.
        mControllerViewBg.gameObject.SetActive(true);
        mUIObj.SetActive(true);
        mFileName.gameObject.SetActive(true);
        mCornerObj.SetActive(true);
        mCompassParentObj.SetActive(true);
        mPreOrNextObj.SetActive(true);
        if (PiPlayerService.mInstance.mIsCompareMode)
        {
            mCompareFileName.gameObject.SetActive(true);
        }

        if (PiPlayerService.mInstance.GetPlayerType() != PiPlayerService.PlayerFileType.TYPE_PHOTO)
            mFpsText.gameObject.SetActive(true);


        // Patrol is offered only when neither pano view is in raw-plane mode; otherwise the patrol
        // and rotate buttons keep their current visibility.
        if (PIPanoView.Instance._CurrentMode != PIPanoView.EPANOMESHMODE.EPM_RAWPLANE
            && PiPanoView_8k.Instance._CurrentMode != PiPanoView_8k.EPANOMESHMODE.EPM_RAWPLANE)
        {
            mPatrolBtn.gameObject.SetActive(true);
            mRotateBtn.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Resets the per-session flags and closes the grid, compare mode, panels and patrol through
    /// their own handlers, so the pano views are reset too. It then reverses the layout offsets
    /// that InitPlayerUI added for live or photo and clears both player types in the service.
    /// </summary>
    protected override void OnDisable()
    {
        mLastUrl = "";
        mIsFinish = false;
        mIsFullScreen = false;
        mLivingSuccessed = false;
        _ClickTimer = null;
        mKeepWindows = false;
        mIsFromStream = false;
        mIsShowCompass = false;

        // The flip buttons are reset directly without calling the flip handlers, so the pano
        // views' flip state is left as it is.
        AppMain.Instance.mHorizontalFlip = false;
        mFlipHorizontalBtn.SetState(0);
        mFlipVerctialBtn.SetState(0);

        if (mGridObj.activeSelf)
            OnGrid(0);

        if (PiPlayerService.mInstance.mIsCompareMode)
            OnCampare(0);

        if (mInfoBtn.GetCurrentState() != 0)
            OnInfoView(0);

        if (mSettingBtn.GetCurrentState() != 0)
            OnSettingView(0);

        if (mPatrolBtn.GetCurrentState() != 0)
            OnPatrol(0);

        mViewModeBtn.SetState(0);

        // Undoes InitPlayerUI's relative -10 on mCommonObj for photo and live and, for live, the
        // per-size sound offset, so the next session starts from the base layout.
        if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP
            || PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_PHOTO)
        {
            if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
            {
                switch (AppMain.Instance.mCurrentScreenType)
                {
                    case AppMain.SCREENTYPE._1K:
                        {
                            mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x + 50, mSoundObj.transform.localPosition.y + 12, mSoundObj.transform.localPosition.z);
                            break;
                        }
                    case AppMain.SCREENTYPE._2K:
                        {
                            mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x + 40, mSoundObj.transform.localPosition.y + 10, mSoundObj.transform.localPosition.z);
                            break;
                        }
                    case AppMain.SCREENTYPE._4K:
                        {
                            mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x + 50, mSoundObj.transform.localPosition.y + 6, mSoundObj.transform.localPosition.z);
                            break;
                        }
                }
            }
            mCommonObj.transform.localPosition = new Vector3(mCommonObj.transform.localPosition.x, mCommonObj.transform.localPosition.y + 10, mCommonObj.transform.localPosition.z);
        }

        base.OnDisable();
        // Runs after base.OnDisable; GetPlayerType afterwards reflects None until a new file sets
        // the type.
        PiPlayerService.mInstance.playerType = PiPlayerService.PlayerFileType.None;
        PiPlayerService.mInstance.lastPlayType = PiPlayerService.PlayerFileType.None;
    }

    /// <summary>
    /// Per-frame loop, in this order: keyboard shortcuts, prev/next visibility, a pending reflow, a
    /// dropped file, click and auto-hide handling, video fps and progress, a finished photo load,
    /// and finally polling of the live stream's state and errors.
    /// </summary>
    void Update()
    {
        // Space toggles playback for video only: it pauses when the decoder reports playing and
        // plays otherwise.
        if (Input.GetKeyDown(KeyCode.Space)
            && PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_VIDEO)
        {
            if (_PlayerDecoder.IsPlaying())
            {
                OnPlayOrPause(1);
            }
            else
            {
                OnPlayOrPause(0);
            }
        }
        // Escape only leaves full screen when the window is currently full screen; OnFullScreen(0)
        // still calls the window tool's FullScreen.
        if (Input.GetKeyDown(KeyCode.Escape) && Screen.fullScreen)
        {
            OnFullScreen(0);
        }
        // Prev/next visibility follows the playlist controller's mExistPreFile and mExistNextFile
        // every frame, and both buttons are forced off for live streams.
        if (PiPlayerService.mInstance.GetPlayerType() != PiPlayerService.PlayerFileType.TYPE_RTMP)
        {
            switch (mCurrentScreenType)
            {
                case AppMain.SCREENTYPE._1K:
                    {
                        mPreBtn[0].gameObject.SetActive(ControllerInstance<MediaPlayerController>().mExistPreFile);
                        mNextBtn[0].gameObject.SetActive(ControllerInstance<MediaPlayerController>().mExistNextFile);
                        break;
                    }
                case AppMain.SCREENTYPE._2K:
                    {
                        mPreBtn[1].gameObject.SetActive(ControllerInstance<MediaPlayerController>().mExistPreFile);
                        mNextBtn[1].gameObject.SetActive(ControllerInstance<MediaPlayerController>().mExistNextFile);
                        break;
                    }
                case AppMain.SCREENTYPE._4K:
                    {
                        mPreBtn[2].gameObject.SetActive(ControllerInstance<MediaPlayerController>().mExistPreFile);
                        mNextBtn[2].gameObject.SetActive(ControllerInstance<MediaPlayerController>().mExistNextFile);
                        break;
                    }
            }
        }
        else
        {
            switch (mCurrentScreenType)
            {
                case AppMain.SCREENTYPE._1K:
                    {
                        mPreBtn[0].gameObject.SetActive(false);
                        mNextBtn[0].gameObject.SetActive(false);
                        break;
                    }
                case AppMain.SCREENTYPE._2K:
                    {
                        mPreBtn[1].gameObject.SetActive(false);
                        mNextBtn[1].gameObject.SetActive(false);
                        break;
                    }
                case AppMain.SCREENTYPE._4K:
                    {
                        mPreBtn[2].gameObject.SetActive(false);
                        mNextBtn[2].gameObject.SetActive(false);
                        break;
                    }
            }
        }

        #region 切换模式UI变化
        // The reflow flag is cleared first, so this block runs once per request. It tears down
        // both decoders, hides the pano view and returns to panorama mode. It then resets the
        // flips when the previous type was video or photo, closes the panels, undoes the old
        // type's layout offsets and restarts InitPlayerUI.
        if (PiPlayerService.mInstance.mIsReflow)
        {
            PiPlayerService.mInstance.mIsReflow = false;
            if (_PhotoDecoder != null)
            {
                _PhotoDecoder.Deinit();
                PIPanoView.Instance.Hide();
                OnChangeMode(0);
            }
            if (_PlayerDecoder != null)
            {
                _PlayerDecoder.Deinit();
                PIPanoView.Instance.Hide();
                OnChangeMode(0);
            }
            if (PiPlayerService.mInstance.lastPlayType == PiPlayerService.PlayerFileType.TYPE_VIDEO
                || PiPlayerService.mInstance.lastPlayType == PiPlayerService.PlayerFileType.TYPE_PHOTO)
            {
                if (mFlipHorizontalBtn.GetCurrentState() != 0)
                {
                    mFlipHorizontalBtn.SetState(0);
                    AppMain.Instance.mHorizontalFlip = false;
                }

                if (mFlipVerctialBtn.GetCurrentState() != 0)
                {
                    mFlipVerctialBtn.SetState(0);
                }
            }
            mIsFullScreen = false;
            mLivingSuccessed = false;
            _ClickTimer = null;
            mIsFromStream = false;
            if (mGridObj.activeSelf)
                OnGrid(0);

            if (PiPlayerService.mInstance.mIsCompareMode)
                OnCampare(0);

            if (mInfoBtn.GetCurrentState() != 0)
                OnInfoView(0);

            if (mSettingBtn.GetCurrentState() != 0)
                OnSettingView(0);
            // In panorama mode the compass that OnChangeMode(0) may have just shown is hidden
            // again; it returns when the new photo, first video frame or live stream is ready.
            if (mViewModeBtn._CurrentState == 0)
            {
                OnShowOrHideCompass(false);
            }
            Debug.Log("mIsReflow lastPlayType:" + PiPlayerService.mInstance.lastPlayType);
            // mCommonObj gets +10 when the new type is live or photo. The sound offset is undone
            // only when the last type was live, because only the live layout moved it.
            if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP
                || PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_PHOTO)
            {
                if (PiPlayerService.mInstance.lastPlayType == PiPlayerService.PlayerFileType.TYPE_RTMP)
                {
                    switch (AppMain.Instance.mCurrentScreenType)
                    {
                        case AppMain.SCREENTYPE._1K:
                            {
                                mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x + 50, mSoundObj.transform.localPosition.y + 12, mSoundObj.transform.localPosition.z);
                                break;
                            }
                        case AppMain.SCREENTYPE._2K:
                            {
                                mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x + 40, mSoundObj.transform.localPosition.y + 10, mSoundObj.transform.localPosition.z);
                                break;
                            }
                        case AppMain.SCREENTYPE._4K:
                            {
                                mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x + 50, mSoundObj.transform.localPosition.y + 6, mSoundObj.transform.localPosition.z);
                                break;
                            }
                    }
                }
                mCommonObj.transform.localPosition = new Vector3(mCommonObj.transform.localPosition.x, mCommonObj.transform.localPosition.y + 10, mCommonObj.transform.localPosition.z);
            }
            StartCoroutine(InitPlayerUI());
        }
        #endregion
        #region 切换文件UI变化
        // A dropped file is handled differently outside compare mode. During a live stream the
        // user is asked first (OnOpenFile or OnCancleOpenFile); otherwise the controls are reset
        // and the layout rebuilt at once.
        if (!PiPlayerService.mInstance.mIsCompareMode)
        {
            if (PiPlayerService.mInstance.mIsDragFile)
            {
                PiPlayerService.mInstance.mIsDragFile = false;
                if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
                {
                    PIChoiceMessageView.mInstance.Show("file_tip_title", "open_file_in_live_msg", OnOpenFile, OnCancleOpenFile,
                    "open_file_in_live", "app_cancel_btn");
                }
                else
                {
                    if (mFullScreenBtn.GetCurrentState() != 0)
                        OnFullScreen(0);

                    if (mInfoBtn.GetCurrentState() != 0)
                        OnInfoView(0);

                    if (mSettingBtn.GetCurrentState() != 0)
                        OnSettingView(0);
                    mPlayPauseButton.SetState(0);
                    mCompareBtn.SetState(0);
                    if (mFlipHorizontalBtn.GetCurrentState() != 0)
                        OnFlipHorizontal(0);
                    if (mFlipVerctialBtn.GetCurrentState() != 0)
                        OnFlipVerctial(0);
                    OnGrid(0);
                    // Undoes the -10 that the photo layout gave mCommonObj before InitPlayerUI
                    // lays out the new type.
                    if (PiPlayerService.mInstance.lastPlayType == PiPlayerService.PlayerFileType.TYPE_PHOTO)
                    {
                        mCommonObj.transform.localPosition = new Vector3(mCommonObj.transform.localPosition.x, mCommonObj.transform.localPosition.y + 10, mCommonObj.transform.localPosition.z);
                    }
                    StartCoroutine(InitPlayerUI());
                    // This runs right after the coroutine starts, before its 0.1 s wait ends, so
                    // it sees the file name's visibility from before the switch. The fps text is
                    // hidden to match when the controls were auto-hidden.
                    if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_VIDEO)
                    {
                        if (!mFileName.gameObject.activeSelf)
                        {
                            mFpsText.gameObject.SetActive(false);
                        }
                    }
                }
                // Runs for live streams too, before the user has answered the question, so
                // lastPlayType already reflects the current type.
                PiPlayerService.mInstance.lastPlayType = PiPlayerService.mInstance.GetPlayerType();
            }
        }
        else
        {
            // In compare mode a dropped file is opened as the compare file. The main name is
            // shortened to width 480, as in OnCampare(1), and OpenCompareFile runs when the
            // service holds a compare URL.
            if (PiPlayerService.mInstance.mIsDragFile)
            {
                if (mFullScreenBtn.GetCurrentState() != 0)
                    OnFullScreen(0);

                if (mInfoBtn.GetCurrentState() != 0)
                    OnInfoView(0);

                if (mSettingBtn.GetCurrentState() != 0)
                    OnSettingView(0);
                PiPlayerService.mInstance.mIsDragFile = false;
                if (mFlipHorizontalBtn.GetCurrentState() != 0)
                    OnFlipHorizontal(0);
                if (mFlipVerctialBtn.GetCurrentState() != 0)
                    OnFlipVerctial(0);
                OnGrid(0);
                mFileName.text = PiToolsManager.Instance.StripLengthWithSuffix(
                    HardwareInterfaceManager.getFileNameFromAllPath(PiPlayerService.mInstance.mPlayerFileUrl), 480, mFileName);

                if (PiPlayerService.mInstance.mCompareFileUrl != null)
                    OpenCompareFile(PiPlayerService.mInstance.mCompareFileUrl);
            }
        }
        #endregion

        UIController();
        // Video fps text shows width*height and the decoder's reported frame rate once the first
        // frame is ready.
        if (_PlayerDecoder != null && _PlayerDecoder._FirstFrameReady)
        {
            mFpsText.text = string.Format("{0}*{1}  {2}fps", _PlayerDecoder.GetWidth(), _PlayerDecoder.GetHight(),
                _PlayerDecoder.mDecodeFramerate);

            if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_VIDEO)
            {
                // After a finish, progress and current time stay frozen so that OnFinishPlay's
                // full bar and end time are not overwritten; the duration is still refreshed.
                if (!mIsFinish)
                    SetProgressValue(_PlayerDecoder.GetSeekBarValue());
                if (!mIsFinish)
                    mCurrentTime.text = StringForTimeMin(_PlayerDecoder.mVideoCurrentTime);
                mEndTime.text = StringForTimeMin(_PlayerDecoder.VideoDuration);
            }
        }

        // _SuccessLoad is a one-shot flag cleared here, so this block runs once per loaded photo.
        // A photo opened directly builds the playlist from its folder (the text before the last
        // '/' or '\\', e.g. "C:/pics/a.jpg" gives "C:/pics"); a photo reached by prev/next only
        // closes the panels and updates the name.
        if (_PhotoDecoder != null && _PhotoDecoder._SuccessLoad)
        {
            mKeepWindows = true;
            _PhotoDecoder._SuccessLoad = false;
            OnShowOrHideCompass(true);
            CompassInfo.mInstace.mMeshAngle = 0;
            mIsFromStream = false;
            PIWaitingView.mInstance.StopWait();
            string photofileurl = PiPlayerService.mInstance.mPlayerFileUrl;

            // Saves the photo's path under the current LinkID preference.
            PiToolsManager.Instance.SaveLinkData(PlayerPrefs.GetInt("LinkID", 0), photofileurl);
            if (!PiPlayerService.mInstance.mIsPreOrNextFile)
            {
                PIPanoView.Instance.FlipY(false);
                PIPanoView.Instance.UpdatePositionRaw();
                string filedir = photofileurl.Substring(0, photofileurl.LastIndexOfAny(new char[] { '/', '\\' }));
                ControllerInstance<MediaPlayerController>().InitPlayPhotoList(filedir, photofileurl);
            }
            else
            {
                PiPlayerService.mInstance.mIsPreOrNextFile = false;
                PIPanoView.Instance.FlipY(false);
                PIPanoView.Instance.UpdatePositionRaw();
                if (mInfoBtn.GetCurrentState() != 0)
                    OnInfoView(0);
                if (mSettingBtn.GetCurrentState() != 0)
                    OnSettingView(0);
                mFileName.text = PiToolsManager.Instance.StripLengthWithSuffix(HardwareInterfaceManager.getFileNameFromAllPath(PiPlayerService.mInstance.mPlayerFileUrl),900, mFileName);
            }
        }

        if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
        {
            MultiFisheyePlayer.State state;
            MultiFisheyePlayer.Error error;
            // Live state and error are read every frame, together with the decode counters used
            // for the fps text.
            MultiFisheyePlayer.GetState(out state, out error);

            int rtmpCount, decodedAudioCount, decodeCount;
            MultiFisheyePlayer.GetDebugInfo(out rtmpCount, out decodeCount, out decodedAudioCount);

            // Live success needs the stream to stay PLAYING for over a second. Each frame that is
            // not a fresh PLAYING frame moves mDelayTime to now: after a non-PLAYING frame at
            // t=5.0, success is taken on the first PLAYING frame after t=6.0.
            if (state == MultiFisheyePlayer.State.PLAYING && !mLivingSuccessed)
            {
                if (Time.time - mDelayTime > 1)
                {
                    mDelayTime = Time.time;

                    AppMain.Instance.mIsSucessedLiving = true;
                    mLivingSuccessed = true;
                    PIWaitingView.mInstance.StopWait();
                    DelaySetWindowsSizeFun();
                    PiPlayerService.mInstance.lastPlayType = PiPlayerService.PlayerFileType.TYPE_RTMP;
                    PiPanoView_8k.Instance.OnResetRotation();
                    mKeepWindows = true;
                    OnShowOrHideCompass(true);
                    CompassInfo.mInstace.mMeshAngle = 0;
                    //播放成功，保存url
                    if (AppMain.Instance.mIsSaveUrl)
                        PiToolsManager.Instance.SaveLinkData(PlayerPrefs.GetInt("LinkID", 0),
                            PiPlayerService.mInstance.mPlayerFileUrl);

                    //声道设置
                    if (PlayerPrefs.GetInt("toggleValue", 1) == 0)
                    {
                        mSoundSlider.value = PlayerPrefs.GetFloat("SoundValue", 1);
                        mSoundToggle.isOn = true;
                        MultiFisheyePlayer.mAudioSource.volume = 0;
                    }
                    else
                    {
                        var value = PlayerPrefs.GetFloat("SoundValue", 1);
                        MultiFisheyePlayer.mAudioSource.volume = value;
                        mSoundSlider.value = value;
                        mSoundToggle.isOn = false;
                    }
                }
            }
            else
            {
                mDelayTime = Time.time;
            }
            if (Time.time - mLastRefreshFpsTime > 1f)
            {
                mLastRefreshFpsTime = Time.time;
                // In FISHEYE mode the counter grows four times per frame, so a rise from 1000 to
                // 1120 in one window shows 30 fps; integer division drops remainders.
                if (MultiFisheyePlayer.GetVideoStitchMode() == MultiFisheyePlayer.VideoStitchMode.FISHEYE)
                {
                    //半球面显示帧率为实际的1/4。半球面双鱼眼视频一帧调用了4次RaiseFrameAvailable，可以触发4次开始解码
                    mDecodeFps = (decodeCount - mLastDecodeCount) / 4;
                }
                else
                {
                    mDecodeFps = decodeCount - mLastDecodeCount;
                }
                // Saving the counter starts the next one-second window from this value.
                mLastDecodeCount = decodeCount;
            }
            if (mFpsText)
            {
                // mDecodeFps is an int, so the F2 format always prints ".00".
                mFpsText.text = string.Format("{0}*{1} {2:F2}fps", MultiFisheyePlayer.mWidth, MultiFisheyePlayer.mHeight, mDecodeFps);
            }

            // End of stream triggers a replay instead of an error message.
            if (error == MultiFisheyePlayer.Error.RTMP_ERROR_STREAM_END)
            {
                MultiFisheyePlayer.Replay();
            }

            // While no replay is being tried, the retry marker is hidden, and any error other than
            // NONE or end of stream stops the stream and shows a message keyed to the error kind.
            // Each message's confirm leads to ConfirmBack and the home page.
            if (MultiFisheyePlayer.mIsTryReplay == false)
            {
                ShowOrHideRetryObj(false);
                if (error != MultiFisheyePlayer.Error.NONE &&
                    error != MultiFisheyePlayer.Error.RTMP_ERROR_STREAM_END)
                {
                    Debug.Log("GetState Error:" + error);
                    PiPlayerService.mInstance.lastPlayType = PiPlayerService.PlayerFileType.TYPE_RTMP;
                    MultiFisheyePlayer.StopReceiverStream();
                    PIWaitingView.mInstance.StopWait();
                    if (error == MultiFisheyePlayer.Error.RTMP_ERROR_DNS_NOT_REACHABLE ||
                        error == MultiFisheyePlayer.Error.RTMP_ERROR_SOCKET_CONNECT_FAIL)
                    {
                        PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_connect", ConfirmBack);
                    }
                    else if (error == MultiFisheyePlayer.Error.RTMP_ERROR_SOCKS_NEGOTIATION_FAIL)
                    {
                        PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_invalild_server", ConfirmBack);
                    }
                    else if (error == MultiFisheyePlayer.Error.RTMP_ERROR_CONNECTION_LOST ||
                        error == MultiFisheyePlayer.Error.RTMP_ERROR_OPEN_CONNECT_STREAM)
                    {
                        PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_server_no_data", ConfirmBack);
                    }
                    else
                    {
                        PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", ConfirmBack);
                    }
                }
            }
            else
            {
                ShowOrHideRetryObj(true);
            }
            // mIsFlipY is a one-shot request from the live player; the camera flip is applied once
            // and the flag cleared.
            if (MultiFisheyePlayer.mIsFlipY)
            {
                MeshController.Instance.FlipCamera(MultiFisheyePlayer.mIsFlipYValue);
                MultiFisheyePlayer.mIsFlipY = false;
            }
        }
    }

    /// <summary>
    /// Shows or hides the retry marker for the current screen size; hiding checks activeSelf first
    /// because Update calls this every frame.
    /// </summary>
    private void ShowOrHideRetryObj(bool show)
    {
        switch (AppMain.Instance.mCurrentScreenType)
        {
            case AppMain.SCREENTYPE._1K:
                {
                    if (show)
                    {
                        mRetryObj[0].SetActive(true);
                    }
                    else
                    {
                        if (mRetryObj[0].activeSelf)
                            mRetryObj[0].SetActive(false);
                    }

                    break;
                }
            case AppMain.SCREENTYPE._2K:
                {
                    if (show)
                    {
                        mRetryObj[1].SetActive(true);
                    }
                    else
                    {
                        if (mRetryObj[1].activeSelf)
                            mRetryObj[1].SetActive(false);
                    }
                    break;
                }
            case AppMain.SCREENTYPE._4K:
                {
                    if (show)
                    {
                        mRetryObj[2].SetActive(true);
                    }
                    else
                    {
                        if (mRetryObj[2].activeSelf)
                            mRetryObj[2].SetActive(false);
                    }

                    break;
                }
        }
    }
    //窗口恢复正常
    void DelaySetWindowsSizeFun()
    {
        // Does nothing in full screen. The default sizes are 1280x720, 1920x1080 on _2K and
        // 2880x1620 on _4K, and apply only when PlayerWidth and PlayerHeight were never saved.
        // With mKeepWindows set, the current size is applied again in windowed mode.
        if (Screen.fullScreen)
            return;

        int defaultWidth = 1280;
        int defaultHeight = 720;
        if (AppMain.Instance.mCurrentScreenType == AppMain.SCREENTYPE._2K)
        {
            defaultWidth = 1920;
            defaultHeight = 1080;
        }
        if (AppMain.Instance.mCurrentScreenType == AppMain.SCREENTYPE._4K)
        {
            defaultWidth = 2880;
            defaultHeight = 1620;
        }
        if (mKeepWindows)
        {
            Screen.SetResolution(Screen.width, Screen.height, false);
        }
        else
        {
            Screen.SetResolution(PlayerPrefs.GetInt("PlayerWidth", defaultWidth), PlayerPrefs.GetInt("PlayerHeight", defaultHeight), false);
        }
    }
    /// <summary>
    /// Runs when the user agrees to open a dropped file during a live stream. It resets the
    /// controls and undoes the live layout offsets, then stops both decoders and the stream. It
    /// returns to panorama mode without the compass and asks the service to play the file; on
    /// failure DelayShowFailedMsg puts the live offsets back.
    /// </summary>
    private void OnOpenFile()
    {
        if (mFullScreenBtn.GetCurrentState() != 0)
            OnFullScreen(0);

        if (mInfoBtn.GetCurrentState() != 0)
            OnInfoView(0);

        if (mSettingBtn.GetCurrentState() != 0)
            OnSettingView(0);
        mPlayPauseButton.SetState(0);
        mCompareBtn.SetState(0);
        if (mFlipHorizontalBtn.GetCurrentState() != 0)
            OnFlipHorizontal(0);
        if (mFlipVerctialBtn.GetCurrentState() != 0)
            OnFlipVerctial(0);
        OnGrid(0);

        // Set before OnChangeMode(0) so that call does not show the compass for the stream being
        // left.
        mIsFromStream = true;

        switch (AppMain.Instance.mCurrentScreenType)
        {
            case AppMain.SCREENTYPE._1K: 
                {
                    mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x + 50, mSoundObj.transform.localPosition.y + 12, mSoundObj.transform.localPosition.z);
                    break;
                }
            case AppMain.SCREENTYPE._2K:
                {
                    mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x + 40, mSoundObj.transform.localPosition.y + 10, mSoundObj.transform.localPosition.z);
                    break;
                }
            case AppMain.SCREENTYPE._4K:
                {
                    mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x + 50, mSoundObj.transform.localPosition.y + 6, mSoundObj.transform.localPosition.z);
                    break;
                }
        }
        mCommonObj.transform.localPosition = new Vector3(mCommonObj.transform.localPosition.x, mCommonObj.transform.localPosition.y + 10, mCommonObj.transform.localPosition.z);

        if (_PhotoDecoder != null)
        {
            _PhotoDecoder.Deinit();
        }
        if (_PlayerDecoder != null)
        {
            _PlayerDecoder.Deinit();
        }
        MultiFisheyePlayer.StopReceiverStream();
        PiPanoView_8k.Instance.Hide();
        if (mViewModeBtn._CurrentState == 0)
        {
            OnShowOrHideCompass(false);
        }
        OnChangeMode(0);
        // PlayerFile's boolean result picks the success path (layout rebuild) or the failure path
        // (delayed error message).
        if (PiPlayerService.mInstance.PlayerFile(PiPlayerService.mInstance.mPlayerFileUrl))
        {
            ShowOrHideRetryObj(false);
            StartCoroutine(InitPlayerUI());
            if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_VIDEO)
            {
                if (!mFileName.gameObject.activeSelf)
                {
                    mFpsText.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            Debug.Log("open_file_failed_msg");
            StartCoroutine(DelayShowFailedMsg());
        }
        //保存上一次的类型
        PiPlayerService.mInstance.lastPlayType = PiPlayerService.mInstance.GetPlayerType();
    }
    /// <summary>
    /// After 0.3 s it reapplies the live sound and mCommonObj offsets that OnOpenFile removed, so
    /// the layout matches the stream again, then shows the error whose confirm returns home.
    /// </summary>
    private IEnumerator DelayShowFailedMsg()
    {
        yield return new WaitForSeconds(0.3f);

        switch (AppMain.Instance.mCurrentScreenType)
        {
            case AppMain.SCREENTYPE._1K:
                {
                    mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x - 50, mSoundObj.transform.localPosition.y - 12, mSoundObj.transform.localPosition.z);
                    break;
                }
            case AppMain.SCREENTYPE._2K:
                {
                    mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x - 40, mSoundObj.transform.localPosition.y - 10, mSoundObj.transform.localPosition.z);
                    break;
                }
            case AppMain.SCREENTYPE._4K:
                {
                    mSoundObj.transform.localPosition = new Vector3(mSoundObj.transform.localPosition.x - 50, mSoundObj.transform.localPosition.y - 6, mSoundObj.transform.localPosition.z);
                    break;
                }
        }
        mCommonObj.transform.localPosition = new Vector3(mCommonObj.transform.localPosition.x, mCommonObj.transform.localPosition.y - 10, mCommonObj.transform.localPosition.z);
        PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", ConfirmBack);
    }
    private void OnCancleOpenFile()
    {
        // Puts the live stream's URL back into the service so it no longer points at the declined
        // file.
        PiPlayerService.mInstance.mPlayerFileUrl = mLastUrl;
    }

    private void UIController()
    {
        // A press on empty space, not over any UI object, first closes an open info or settings
        // panel; only with both panels closed does it wake the controls and record the press
        // position.
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject() && !EventSystem.current.IsPointerOverGameObject(0))
        {
            if (mInfoBtn.GetCurrentState() != 0)
                OnInfoView(0);
            else if (mSettingBtn.GetCurrentState() != 0)
                OnSettingView(0);
            else
            {
                if (_ClickTimer != null)
                {
                    Cursor.visible = true;
                    _ClickTimer.Reset();
                }

                mMouseButtonDownPos = Input.mousePosition;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (_ClickTimer != null)
            {
                Cursor.visible = true;
                _ClickTimer.Reset();
            }
            // A release while a toggle is still pending cancels it, so two releases within 0.05 s
            // leave the controls as they were. A release that moved less than 10 pixels (squared
            // distance under 100) off the UI schedules a toggle.
            if (IsInvoking("ToggleControlUI"))
                CancelInvoke("ToggleControlUI");
            else if (!EventSystem.current.IsPointerOverGameObject(0))
            {
                if ((Input.mousePosition - mMouseButtonDownPos).sqrMagnitude < 100)
                {
                    Invoke("ToggleControlUI", 0.05f);
                }
            }

            mMouseButtonDownPos = Vector3.zero;
        }
        // Any mouse movement inside the window restarts the auto-hide countdown and shows the
        // cursor.
        if (MouseHasMoved())
        {
            if (_ClickTimer != null)
            {
                Cursor.visible = true;
                _ClickTimer.Reset();
            }
        }
        // Called every frame, after the resets above, so a click or movement in this frame
        // restarts the count before the timeout is checked.
        HidePlayerCtrl();
    }
    /// <summary>
    /// Each part flips according to its own current visibility. The prev/next group is left alone
    /// in compare mode, the compare name flips only in compare mode, and the fps text is not
    /// touched for photos.
    /// </summary>
    private void ToggleControlUI()
    {
        mControllerViewBg.gameObject.SetActive(!mControllerViewBg.gameObject.activeSelf);
        mUIObj.SetActive(!mUIObj.activeSelf);
        mFileName.gameObject.SetActive(!mFileName.gameObject.activeSelf);
        mCornerObj.SetActive(!mCornerObj.activeSelf);
        if (!PiPlayerService.mInstance.mIsCompareMode)
        {
            mPreOrNextObj.SetActive(!mPreOrNextObj.activeSelf);
        }
        mCompassParentObj.SetActive(!mCompassParentObj.activeSelf);

        if (PiPlayerService.mInstance.mIsCompareMode)
        {
            mCompareFileName.gameObject.SetActive(!mCompareFileName.gameObject.activeSelf);
        }
        if (PiPlayerService.mInstance.GetPlayerType() != PiPlayerService.PlayerFileType.TYPE_PHOTO)
            mFpsText.gameObject.SetActive(!mFpsText.gameObject.activeSelf);
    }
    
    /// <summary>
    /// Static with MonoPInvokeCallback so it can be passed to native code as a
    /// ShowSystemBtnResultHandler; it only logs the result string.
    /// </summary>
    [MonoPInvokeCallback(typeof(UNJniDecoder.ShowSystemBtnResultHandler))]
    static void resultHandler(string resultStr)
    {
        Debug.Log("ShowSystemBtnResultHandler resultHandler:" + resultStr);
    }
    private void HidePlayerCtrl()
    {
        // With no timer, for example before InitPlayerUI's delay ends or after OnDisable, nothing
        // is hidden.
        if (_ClickTimer == null)
            return;

        _ClickTimer.Advance(Time.deltaTime);
        // Once the timer reports a timeout, every overlay part and the cursor are hidden, and this
        // repeats each frame until UIController resets the timer on a click or movement.
        if (_ClickTimer.TimeOutCount > 0)
        {
            mControllerViewBg.gameObject.SetActive(false);
            mUIObj.SetActive(false);
            mFileName.gameObject.SetActive(false);
            mCornerObj.SetActive(false);
            mPreOrNextObj.SetActive(false);
            mCompassParentObj.SetActive(false);

            if (PiPlayerService.mInstance.mIsCompareMode)
            {
                mCompareFileName.gameObject.SetActive(false);
            }
            mFpsText.gameObject.SetActive(false);
            Cursor.visible = false;
            if (mIsAutoHiddenTitle)
            {
                mIsAutoHiddenTitle = false;
            }
        }
        else
        {
            mIsAutoHiddenTitle = true;
        }
    }

    /// <summary>
    /// Movement counts only when both this frame's and the last frame's positions are inside the
    /// window. A pointer that rests over a UI object still counts as moving, which keeps the
    /// controls awake while it is on them.
    /// </summary>
    private bool MouseHasMoved()
    {
        Vector3 currentMousePosition = Input.mousePosition;
        float mouseMovementSqrDist = (currentMousePosition - _PreMousePosition).sqrMagnitude;//两次鼠标之间的距离计算

        //鼠标在窗口内才有效
        if (currentMousePosition.x >= 0 && currentMousePosition.y >= 0 &&
          currentMousePosition.x <= Screen.width && currentMousePosition.y <= Screen.height
          && _PreMousePosition.x >= 0 && _PreMousePosition.y >= 0 &&
          _PreMousePosition.x <= Screen.width && _PreMousePosition.y <= Screen.height)
        {
            //鼠标静止
            if (mouseMovementSqrDist == 0 && !EventSystem.current.IsPointerOverGameObject() && !EventSystem.current.IsPointerOverGameObject(0))
            {
                _PreMousePosition = Input.mousePosition;
                return false;
            }

            _PreMousePosition = Input.mousePosition;
            return true;
        }

        _PreMousePosition = Input.mousePosition;
        return false;
    }

    /// <summary>
    /// Converts milliseconds to minutes and seconds, e.g. 125500 ms is 125 s, "02:05". Minutes are
    /// not wrapped at 60, so 3725000 ms gives "62:05".
    /// </summary>
    private string StringForTimeMin(int timeMs)
    {
        int totalSeconds = timeMs / 1000;
        int seconds = totalSeconds % 60;
        int minutes = totalSeconds / 60;
        return string.Format("{0:D2}:{1:D2}", minutes, seconds);
    }
    private void OnCampare(int state)
    {
        // State 0 leaves compare mode: it clears the compare URL and the pano view's compare
        // state, hides the compare labels and shows the prev/next group again. State 1 only enters
        // the mode with a shorter name width (480); the compare file itself arrives later through
        // a dropped file.
        switch (state)
        {
            case 0:
                {
                    mFileName.text = PiToolsManager.Instance.StripLengthWithSuffix(HardwareInterfaceManager.getFileNameFromAllPath(PiPlayerService.mInstance.mPlayerFileUrl), 900, mFileName);
                    PiPlayerService.mInstance.mCompareFileUrl = null;
                    PiPlayerService.mInstance.mIsCompareMode = false;
                    PIPanoView.Instance.SetCompareMode(false);
                    PIPanoView.Instance.SetCompareView(false);
                    mCompareModeBG.SetActive(false);
                    mCompareFileName.gameObject.SetActive(false);
                    mCompareBtn.SetState(0);
                    mPreOrNextObj.SetActive(true);
                    break;
                }
            case 1:
                {
                    mFileName.text = PiToolsManager.Instance.StripLengthWithSuffix(HardwareInterfaceManager.getFileNameFromAllPath(PiPlayerService.mInstance.mPlayerFileUrl), 480, mFileName);
                    PiPlayerService.mInstance.mIsCompareMode = true;
                    mCompareModeBG.SetActive(true);
                    mCompareBtn.SetState(1);
                    PIPanoView.Instance.SetCompareMode(true);
                    mPreOrNextObj.SetActive(false);
                    break;
                }
        }
    }
    private void OnFlipHorizontal(int state)
    {
        // For files the pano view's horizontal flip is set to the state. For live streams both
        // states invert MeshController's current X flip, so each call flips the mesh whatever the
        // state.
        switch (state)
        {
            case 0:
                {
                    AppMain.Instance.mHorizontalFlip = false;
                    mFlipHorizontalBtn.SetState(0);
                    if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
                    {
                        MeshController.Instance.FlipX(!MeshController.Instance._FlipX);
                    }
                    else
                    {
                        PIPanoView.Instance.FlipX(false);
                    }
                    break;
                }
            case 1:
                {
                    AppMain.Instance.mHorizontalFlip = true;
                    mFlipHorizontalBtn.SetState(1);
                    if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
                        MeshController.Instance.FlipX(!MeshController.Instance._FlipX);
                    else
                        PIPanoView.Instance.FlipX(true);
                    break;
                }
        }
    }
    private void OnFlipVerctial(int state)
    {
        // Same pattern as the horizontal flip: files set the pano view's vertical flip to the
        // state, while live streams invert MeshController's current Y flip on every call.
        switch (state)
        {
            case 0:
                {
                    mFlipVerctialBtn.SetState(0);
                    if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
                    {
                        MeshController.Instance.FlipY(!MeshController.Instance._FlipY);
                    }
                    else
                        PIPanoView.Instance.FlipY(false);
                    break;
                }
            case 1:
                {
                    mFlipVerctialBtn.SetState(1);
                    if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
                        MeshController.Instance.FlipY(!MeshController.Instance._FlipY);
                    else
                        PIPanoView.Instance.FlipY(true);
                    break;
                }
        }
    }
    private void OnGrid(int state)
    {
        // Keeps the grid button state and grid visibility in step.
        switch (state)
        {
            case 0:
                {
                    mGridBtn.SetState(0);
                    mGridObj.gameObject.SetActive(false);
                    break;
                }
            case 1:
                {
                    mGridBtn.SetState(1);
                    mGridObj.gameObject.SetActive(true);
                    break;
                }
        }
    }
    private void OnSettingView(int state)
    {
        // State 0 hides the settings panel for the current size only if it is showing. State 1
        // closes the info panel first, so at most one of the two panels is open.
        switch (state)
        {
            case 0:
                {
                    mSettingBtn.SetState(0);
                    switch (mCurrentScreenType)
                    {
                        case AppMain.SCREENTYPE._1K:
                            {
                                if (mSettingViewObj[0]._isShow)
                                {
                                    mSettingViewObj[0].HideMenu();
                                }
                                break;
                            }
                        case AppMain.SCREENTYPE._2K:
                            {
                                if (mSettingViewObj[1]._isShow)
                                {
                                    mSettingViewObj[1].HideMenu();
                                }
                                break;
                            }
                        case AppMain.SCREENTYPE._4K:
                            {
                                if (mSettingViewObj[2]._isShow)
                                {
                                    mSettingViewObj[2].HideMenu();
                                }
                                break;
                            }
                    }
                    break;
                }
            case 1:
                {
                    if (mInfoBtn.GetCurrentState() != 0)
                        OnInfoView(0);
                    mSettingBtn.SetState(1);
                    switch (mCurrentScreenType)
                    {
                        case AppMain.SCREENTYPE._1K:
                            {
                                mSettingViewObj[0].ShowMenu();
                                break;
                            }
                        case AppMain.SCREENTYPE._2K:
                            {
                                mSettingViewObj[1].ShowMenu();
                                break;
                            }
                        case AppMain.SCREENTYPE._4K:
                            {
                                mSettingViewObj[2].ShowMenu();
                                break;
                            }
                    }
                    break;
                }
        }
    }
    private void OnInfoView(int state)
    {
        // Closing hides whichever of the photo, video and live panels is showing for the current
        // size. Opening closes settings first and shows the panel that matches the player type;
        // with type None nothing is shown, but the button still switches to state 1.
        switch (state)
        {
            case 0:
                {
                    mInfoBtn.SetState(0);
                    switch (mCurrentScreenType)
                    {
                        case AppMain.SCREENTYPE._1K:
                            {
                                if (mPhotoInfoViewObj[0]._isShow)
                                {
                                    mPhotoInfoViewObj[0].HideMenu();
                                }
                                if (mVideoInfoViewObj[0]._isShow)
                                {
                                    mVideoInfoViewObj[0].HideMenu();
                                }
                                if (mLiveInfoViewObj[0]._isShow)
                                {
                                    mLiveInfoViewObj[0].HideMenu();
                                }
                                break;
                            }
                        case AppMain.SCREENTYPE._2K:
                            {
                                if (mPhotoInfoViewObj[1]._isShow)
                                {
                                    mPhotoInfoViewObj[1].HideMenu();
                                }
                                if (mVideoInfoViewObj[1]._isShow)
                                {
                                    mVideoInfoViewObj[1].HideMenu();
                                }
                                if (mLiveInfoViewObj[1]._isShow)
                                {
                                    mLiveInfoViewObj[1].HideMenu();
                                }
                                break;
                            }
                        case AppMain.SCREENTYPE._4K:
                            {
                                if (mPhotoInfoViewObj[2]._isShow)
                                {
                                    mPhotoInfoViewObj[2].HideMenu();
                                }
                                if (mVideoInfoViewObj[2]._isShow)
                                {
                                    mVideoInfoViewObj[2].HideMenu();
                                }
                                if (mLiveInfoViewObj[2]._isShow)
                                {
                                    mLiveInfoViewObj[2].HideMenu();
                                }
                                break;
                            }
                    }
                    break;
                }
            case 1:
                {
                    if (mSettingBtn.GetCurrentState() != 0)
                        OnSettingView(0);
                    mInfoBtn.SetState(1);
                    switch (mCurrentScreenType)
                    {
                        case AppMain.SCREENTYPE._1K:
                            {
                                if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_PHOTO)
                                {
                                    mPhotoInfoViewObj[0].ShowMenu();
                                }
                                else if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_VIDEO)
                                {
                                    mVideoInfoViewObj[0].ShowMenu();
                                }
                                else if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
                                {
                                    mLiveInfoViewObj[0].ShowMenu();
                                }
                                break;
                            }
                        case AppMain.SCREENTYPE._2K:
                            {
                                if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_PHOTO)
                                {
                                    mPhotoInfoViewObj[1].ShowMenu();
                                }
                                else if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_VIDEO)
                                {
                                    mVideoInfoViewObj[1].ShowMenu();
                                }
                                else if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
                                {
                                    mLiveInfoViewObj[1].ShowMenu();
                                }
                                break;
                            }
                        case AppMain.SCREENTYPE._4K:
                            {
                                if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_PHOTO)
                                {
                                    mPhotoInfoViewObj[2].ShowMenu();
                                }
                                else if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_VIDEO)
                                {
                                    mVideoInfoViewObj[2].ShowMenu();
                                }
                                else if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
                                {
                                    mLiveInfoViewObj[2].ShowMenu();
                                }
                                break;
                            }
                    }
                    break;
                }
        }
    }
    private void CreatGridItem()
    {
        // One line per 100 pixels of screen width and one per 100 of height, e.g. 1920x1080 gives
        // 19 and 10 lines. mGridHorItem is 1 pixel wide and screen-tall and goes under the
        // HorizontalLayoutGroup; mGridVerItem is screen-wide and 1 pixel tall and goes under the
        // VerticalLayoutGroup.
        int horCount = Screen.currentResolution.width / 100;
        int verCount = Screen.currentResolution.height / 100;
        mGridHorItem.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(1, Screen.currentResolution.height);
        mGridVerItem.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(Screen.currentResolution.width, 1);

        for (int i = 0; i < horCount; i++)
        {
            GameObject go = GameObject.Instantiate(mGridHorItem);
            go.SetActive(true);
            GameObject goParent = GetComponentInChildren<HorizontalLayoutGroup>().gameObject;
            SetTransformZero(go, goParent);
        }

        for (int i = 0; i < verCount; i++)
        {
            GameObject go = GameObject.Instantiate(mGridVerItem);
            go.SetActive(true);
            GameObject goParent = GetComponentInChildren<VerticalLayoutGroup>().gameObject;
            SetTransformZero(go, goParent);
        }
    }
    private void OnRotate()
    {
        // Rotates by 90 on the view that renders the current type: the 8k view for live streams,
        // the other pano view for files.
        if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
        {
            PiPanoView_8k.Instance.SetZRotate(90);
        }
        else
        {
            PIPanoView.Instance.SetZRotate(90);
        }
    }
    private void OnPatrol(int state)
    {
        // Stores the patrol flag on AppMain and forwards it to the pano view for the current type;
        // OnFinishPlay reads this button's state to restart playback.
        switch (state)
        {
            case 0:
                {
                    mPatrolBtn.SetState(0);
                    AppMain.Instance.mEnablePatrol = false;
                    if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
                    {
                        PiPanoView_8k.Instance.EnablePatrol(false);
                    }
                    else
                    {
                        PIPanoView.Instance.EnablePatrol(false);
                    }
                    break;
                }
            case 1:
                {
                    mPatrolBtn.SetState(1);
                    AppMain.Instance.mEnablePatrol = true;
                    if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
                        PiPanoView_8k.Instance.EnablePatrol(true);
                    else
                        PIPanoView.Instance.EnablePatrol(true);
                    break;
                }
        }
    }
    private void OnStopPlay()
    {
        // Checks the playerType field, not GetPlayerType, before stopping the live stream, then
        // leaves through the same ConfirmBack path as errors.
        if (PiPlayerService.mInstance.playerType == PiPlayerService.PlayerFileType.TYPE_RTMP)
        {
            //释放
            MultiFisheyePlayer.StopReceiverStream();
        }
        ConfirmBack();
    }
    public void OnPlayPreFile()
    {
        ControllerInstance<MediaPlayerController>().PlayPre();
    }
    public void OnPlayNextFile()
    {
        ControllerInstance<MediaPlayerController>().PlayNext();
    }
    private void OnChangeMode(int state)
    {
        // State 0 is the sphere-asteroid panorama: the compass shows unless mIsFromStream is set,
        // patrol is offered and rotate is hidden. State 1 is the raw plane: compass and patrol are
        // hidden, and rotate shows only for files. The type is read from the playerType field.
        switch (state)
        {
            case 0:
                {
                    mViewModeBtn.SetState(0);
                    if (!mIsFromStream)
                    {
                        OnShowOrHideCompass(true);
                    }
                    mPatrolBtn.gameObject.SetActive(true);
                    mRotateBtn.gameObject.SetActive(false);
                    if (PiPlayerService.mInstance.playerType == PiPlayerService.PlayerFileType.TYPE_RTMP)
                        PiPanoView_8k.Instance.EnablePanoMode(PiPanoView_8k.EPANOMESHMODE.EPM_SPHEREASTEROID);
                    else
                        PIPanoView.Instance.EnablePanoMode(PIPanoView.EPANOMESHMODE.EPM_SPHEREASTEROID);
                    break;
                }
            case 1:
                {
                    mViewModeBtn.SetState(1);
                    OnShowOrHideCompass(false);
                    mPatrolBtn.gameObject.SetActive(false);
                    if (PiPlayerService.mInstance.playerType == PiPlayerService.PlayerFileType.TYPE_RTMP)
                    {
                        mRotateBtn.gameObject.SetActive(false);
                        PiPanoView_8k.Instance.EnablePanoMode(PiPanoView_8k.EPANOMESHMODE.EPM_RAWPLANE);
                    }
                    else
                    {
                        mRotateBtn.gameObject.SetActive(true);
                        PIPanoView.Instance.EnablePanoMode(PIPanoView.EPANOMESHMODE.EPM_RAWPLANE);
                    }
                    break;
                }
        }
    }
    private void OnPlayOrPause(int state)
    {
        // After a finish, playing seeks to 0 first so playback restarts from the beginning; the
        // button state mirrors the decoder state.
        switch (state)
        {
            case 0:
                {
                    if (mIsFinish)
                    {
                        _PlayerDecoder.SetSeekBarValue(0);
                    }
                    mIsFinish = false;
                    _PlayerDecoder.Play();
                    mPlayPauseButton.SetState(0);
                    break;
                }
            case 1:
                {
                    _PlayerDecoder.Pause();
                    mPlayPauseButton.SetState(1);
                    break;
                }
        }
    }
    private void OnFullScreen(int state)
    {
        // The state sets only the flag and the button; the window switch itself always goes
        // through WindowsToolMgr's FullScreen whichever state is passed.
        switch (state)
        {
            case 0:
                {
                    mIsFullScreen = false;
                    mFullScreenBtn.SetState(0);
                    break;
                }
            case 1:
                {
                    mIsFullScreen = true;
                    mFullScreenBtn.SetState(1);
                    break;
                }
        }
        WindowsToolMgr.Instance.FullScreen();
    }
    private void OnProgressChanged(float progress)
    {
        // A user seek clears mIsFinish so Update resumes writing the progress bar and time.
        mIsFinish = false;
        _PlayerDecoder.SetSeekBarValue(progress);
    }

    public void SetProgressValue(float progress)
    {
        // The listener is removed while the value is set, so updates from code do not seek the
        // decoder. Only OnProgressChanged is added back, so any other runtime listener on this
        // slider would be lost.
        mProgress.onValueChanged.RemoveAllListeners();
        mProgress.value = progress;
        mProgress.onValueChanged.AddListener(OnProgressChanged);
    }
    private void OnSliderValueChanged(float volume)
    {
        // Live streams only. The volume is applied and saved, and a volume of exactly 0 turns the
        // mute toggle on, which fires OnToggleValueChanged.
        if (PiPlayerService.mInstance.GetPlayerType() != PiPlayerService.PlayerFileType.TYPE_RTMP)
            return;
        MultiFisheyePlayer.mAudioSource.volume = mSoundSlider.value;
        PlayerPrefs.SetFloat("SoundValue", mSoundSlider.value);
        PlayerPrefs.Save();
        if (mSoundSlider.value == 0)
            mSoundToggle.isOn = true;
        else
            mSoundToggle.isOn = false;
    }
    public void OnToggleValueChanged(bool _isOn)
    {
        // isOn means muted: muting sets the volume to 0 and saves toggleValue 0, and unmuting
        // restores the saved SoundValue (falling back to the slider value) and saves 1.
        if (PiPlayerService.mInstance.GetPlayerType() != PiPlayerService.PlayerFileType.TYPE_RTMP)
            return;
        mSoundToggle.isOn = _isOn;
        if (mSoundToggle.isOn)
        {
            MultiFisheyePlayer.mAudioSource.volume = 0;
            PlayerPrefs.SetInt("toggleValue", 0);
            PlayerPrefs.Save();
        }
        else
        {
            MultiFisheyePlayer.mAudioSource.volume = PlayerPrefs.GetFloat("SoundValue", mSoundSlider.value);
            PlayerPrefs.SetInt("toggleValue", 1);
            PlayerPrefs.Save();
        }
    }

    private void OnFirstFrameReady(C2C_OnFirstFrameReady msg)
    {
        // The video counterpart of the photo-loaded step in Update: it marks the window to be
        // kept, clears the finish and stream flags and shows the play state.
        mKeepWindows = true;
        mIsFinish = false;
        mIsFromStream = false;
        mPlayPauseButton.SetState(0);
       

        OnShowOrHideCompass(true);
        CompassInfo.mInstace.mMeshAngle = 0;

        string videofileurl = PiPlayerService.mInstance.mPlayerFileUrl;
        // A file opened directly builds the playlist from its folder, the text before the last
        // slash or backslash. A file reached by prev/next clears that flag, closes the panels and
        // updates the name.
        if (!PiPlayerService.mInstance.mIsPreOrNextFile)
        {
            PIPanoView.Instance.FlipY(false);
            PIPanoView.Instance.UpdatePositionRaw();
            string filedir = videofileurl.Substring(0, videofileurl.LastIndexOfAny(new char[] { '/', '\\' }));
            ControllerInstance<MediaPlayerController>().InitPlayVideoList(filedir, videofileurl);
        }
        else
        {
            PIPanoView.Instance.FlipY(false);
            PIPanoView.Instance.UpdatePositionRaw();
            PiPlayerService.mInstance.mIsPreOrNextFile = false;
            if (mInfoBtn.GetCurrentState() != 0)
                OnInfoView(0);
            if (mSettingBtn.GetCurrentState() != 0)
                OnSettingView(0);
            mFileName.text = PiToolsManager.Instance.StripLengthWithSuffix(HardwareInterfaceManager.getFileNameFromAllPath(PiPlayerService.mInstance.mPlayerFileUrl), 900, mFileName);
        }
    }

    /// <summary>
    /// Waits until the end of the frame before showing the message.
    /// </summary>
    private IEnumerator DelayShowPhotoFailedMsg()
    {
        //防止黑屏状态下提示UI与UIMgr._OneButton_MessageView.mMessage冲突
        yield return new WaitForEndOfFrame();
        PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", ConfirmBack);
    }
    /// <summary>
    /// Maps decoder error codes to localized message keys. 10001, which LoadByIO sends for a
    /// compare image, shows the compare hint again and keeps playing. 10002 only shows the message,
    /// 10003 also stops the live stream, and every other code leaves through ConfirmBack. 10000's
    /// message comes from a coroutine run on TimerManager, not on this view.
    /// </summary>
    private void OnHardwareError(C2C_OnHardwareError msg)
    {
        PIWaitingView.mInstance.StopWait();
        ATrace.Log("Hardware Decoder error: " + msg.errorCode);
        if (msg.errorCode == 10000)
        {
            MonoSingleton<TimerManager>.Instance.StartCoroutine(DelayShowPhotoFailedMsg());
        }
        else if (msg.errorCode == 10001)
        {
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", OpenComapreFileFailed);
        }else if (msg.errorCode == 10002)
        {
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", null);
        }else if (msg.errorCode == 10003)
        {
            PiPlayerService.mInstance.lastPlayType = PiPlayerService.PlayerFileType.TYPE_RTMP;
            MultiFisheyePlayer.StopReceiverStream();
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_server_no_data", ConfirmBack);
        }
        else if (msg.errorCode == -1)
        {
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", ConfirmBack);
        } else if (msg.errorCode == -2)
        {
            //rtsp请求失败
            if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_VIDEO)
                PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", ConfirmBack);
            else
                PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_connect", ConfirmBack);
        }else if (msg.errorCode == -3)
        {
            //rtsp请求失败，多个输入文件
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_more_inout", ConfirmBack);
        }else if (msg.errorCode == -4)
        {
            //rtsp请求失败，没有音频流
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_no_audio", ConfirmBack);
        } else if (msg.errorCode == -5)
        {
            //rtsp请求失败，没有视频流
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_no_video", ConfirmBack);
        }else if (msg.errorCode == -6)
        {
            //rtsp请求失败，初始化音频解码器失败
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_create_audio", ConfirmBack);
        }else if (msg.errorCode == -7)
        {
            //rtsp请求失败，初始化视频解码器失败
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_create_video", ConfirmBack);
        }else if (msg.errorCode == -8)
        {
            //rtsp请求失败，初始化音频渲染器失败
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_create_audio_render", ConfirmBack);
        }else if (msg.errorCode == -9)
        {
            //rtsp播放完毕
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_end", ConfirmBack);
        }else if (msg.errorCode == -10)
        {
            //rtsp请求失败，参数错误
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_params", ConfirmBack);
        }else if (msg.errorCode == -11)
        {
            //rtsp请求失败，中断
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_disconnect", ConfirmBack);
        }
        else if (msg.errorCode == -12)
        {
            // rtsp播放时调用方法
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_invalid_call", ConfirmBack);
        }
        else if (msg.errorCode == -13)
        {
            //rtsp拖动失败
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_seek", ConfirmBack);
        }
        else if (msg.errorCode == -14)
        {
            //rtsp请求失败，不支持播放
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unsupport", ConfirmBack);
        }
        else
        {
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow",ConfirmBack);
        }
    }

    private void ConfirmBack()
    {
        // Common exit path. It shows the quit mask that OnEnable hides again, releases both
        // decoders and hides the 8k view for live streams.
        AppMain.Instance.mIsSaveUrl = true;
        mQuitMaskBg.gameObject.SetActive(true);

        if (_PhotoDecoder != null)
        {
            _PhotoDecoder.Deinit();
        }
        if (_PlayerDecoder != null)
        {
            _PlayerDecoder.Deinit();
        }
        if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_RTMP)
        {
            PiPanoView_8k.Instance.Hide();
        }

        if (mIsFullScreen)
        {
            mFullScreenBtn.SetState(0);
        }
        // With a panel open, the panel is closed and the return waits 1.1 s; otherwise it waits
        // only 0.1 s.
        if (mInfoBtn.GetCurrentState() != 0)
        {
            OnInfoView(0);
            StartCoroutine(DelayBack());
        }
        else
        {
            if (mSettingBtn.GetCurrentState() != 0)
            {
                OnSettingView(0);
                StartCoroutine(DelayBack());
            }
            else
                StartCoroutine(DelayBackHome());
        }
    }

    IEnumerator DelayBack()
    {
        // Hides the compass in panorama mode, resizes the window to the saved home page size
        // (800x600 by default) and asks for the home page.
        yield return new WaitForSeconds(1.1f);
        if (mViewModeBtn._CurrentState == 0)
        {
            OnShowOrHideCompass(false);
        }
        Screen.SetResolution(PlayerPrefs.GetInt("HomepageWidth", 800), PlayerPrefs.GetInt("HomepageHeight", 600), false);
        Message.Send<C2C_Show_HomePageView>(new C2C_Show_HomePageView());
    }
    IEnumerator DelayBackHome()
    {
        // Same steps as DelayBack with a shorter wait, plus an end-of-frame wait between the
        // resize and the home page message.
        yield return new WaitForSeconds(0.1f);
        if (mViewModeBtn._CurrentState == 0)
        {
            OnShowOrHideCompass(false);
        }
        Screen.SetResolution(PlayerPrefs.GetInt("HomepageWidth", 800), PlayerPrefs.GetInt("HomepageHeight", 600), false);
        yield return new WaitForEndOfFrame();
        Message.Send<C2C_Show_HomePageView>(new C2C_Show_HomePageView());
    }

    private void OpenComapreFileFailed()
    {
        // Confirm callback for error 10001: shows the compare hint again so another compare file
        // can be dropped.
        mCompareModeBG.SetActive(true);
    }

    private void OnFinishPlay(C2C_OnFinishPlay msg)
    {
        // With patrol on, playback restarts at once (mIsFinish makes OnPlayOrPause seek to 0).
        // Otherwise the button shows paused, the bar is filled without seeking and the current
        // time shows the full duration.
        mIsFinish = true;
        if (mPatrolBtn.GetCurrentState() != 0)
        {
            OnPlayOrPause(0);
        }
        else
        {
            mPlayPauseButton.SetState(1);

            mProgress.onValueChanged.RemoveAllListeners();
            mProgress.value = 1;
            mProgress.onValueChanged.AddListener(OnProgressChanged);
            mCurrentTime.text = StringForTimeMin(_PlayerDecoder.VideoDuration);
        }
    }

    /// <summary>
    /// 打开对比文件
    /// </summary>
    /// <param name="filePath"></param>
    private void OpenCompareFile(string filePath)
    {
        // The compare file must match the main type. A photo extension while a photo plays loads
        // it as the compare texture. A video extension while a video plays only starts the wait
        // indicator. A video dropped over a photo leaves compare mode and plays it as the main
        // file. After any non-empty path the compare URL is cleared, so Update does not open it
        // again.
        if (!filePath.IsNullOrEmpty())
        {
            // The path is lower-cased before the extension is taken, so "PNG" and "png" both match
            // PHOTO.
            string fileExtension = HardwareInterfaceManager.getExtensionName(filePath.ToLower());
            if (PHOTO.Contains(fileExtension))
            {
                if (PiPlayerService.mInstance.playerType == PiPlayerService.PlayerFileType.TYPE_PHOTO)
                {
                    PIWaitingView.mInstance.StartWaitAddText(10000, Singleton<LocalizationConfig>.Instance.GetStringByName("open_loading"));
                    LoadByIO(filePath);
                }
                else
                {
                    PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", null);
                }
            }
            else if (VIDEO.Contains(fileExtension))
            {
                if (PiPlayerService.mInstance.playerType == PiPlayerService.PlayerFileType.TYPE_VIDEO)
                {
                    PIWaitingView.mInstance.StartWaitAddText(10000, Singleton<LocalizationConfig>.Instance.GetStringByName("open_loading"));
                }
                else
                {
                    OnCampare(0);
                    mCompareFileName.text = null;
                    PiPlayerService.mInstance.PlayerFile(filePath);
                    // Undoes the photo layout's -10 before DeayleInit rebuilds the layout for the
                    // new video.
                    if (PiPlayerService.mInstance.lastPlayType == PiPlayerService.PlayerFileType.TYPE_PHOTO)
                    {
                        mCommonObj.transform.localPosition = new Vector3(mCommonObj.transform.localPosition.x, mCommonObj.transform.localPosition.y + 10, mCommonObj.transform.localPosition.z);
                    }
                    StartCoroutine(DeayleInit());
                }
            }
            else
            {
                PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", null);
            }
            PiPlayerService.mInstance.mCompareFileUrl = null;
        }
    }
    /// <summary>
    /// Rebuilds the layout 0.1 s after a video dropped in compare mode starts, then records the new
    /// type as the last one.
    /// </summary>
    IEnumerator DeayleInit()
    {
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(InitPlayerUI());
        if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_VIDEO)
        {
            if (!mFileName.gameObject.activeSelf)
            {
                mFpsText.gameObject.SetActive(false);
            }
        }

        PiPlayerService.mInstance.lastPlayType = PiPlayerService.mInstance.GetPlayerType();
    }
    /// <summary>
    /// Reads the whole file into memory and decodes it into a texture, which LoadImage resizes from
    /// its 4x4 start. The previous compare texture is destroyed only after the new one decodes. The
    /// size is saved before the width check, and both a width under 10 or above the GPU limit and
    /// any exception send error 10001.
    /// </summary>
    private void LoadByIO(string url)
    {
        try
        {
            FileStream fs = new FileStream(url, FileMode.Open, FileAccess.Read);
            fs.Seek(0, SeekOrigin.Begin);

            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, (int)fs.Length);
            fs.Dispose();
            Texture2D t2d = new Texture2D(4, 4, TextureFormat.ARGB32, false);
            t2d.LoadImage(bytes);
            if (_CurrentTexture)
            {
                Destroy(_CurrentTexture);
                _CurrentTexture = null;
            }
            _CurrentTexture = t2d;
            PlayerPrefs.SetInt("FileWidth_Compare", _CurrentTexture.width);
            PlayerPrefs.SetInt("FileHeight_Compare", _CurrentTexture.height);
            ATrace.Log("PlayerView LoadByIO:" + _CurrentTexture.width + "  _CurrentHeight:" + _CurrentTexture.height);
            if (_CurrentTexture.width < 10 || _CurrentTexture.width > SystemInfo.maxTextureSize)
            {
                Message.Send<C2C_OnHardwareError>(new C2C_OnHardwareError() { errorCode = 10001});
                return;
            }
            mCompareModeBG.SetActive(false);
            // The compare name is shown only if the main name is currently visible, so it follows
            // the auto-hide state.
            mCompareFileName.gameObject.SetActive(mFileName.IsActive());
            mCompareFileName.text = PiToolsManager.Instance.StripLengthWithSuffix(HardwareInterfaceManager.getFileNameFromAllPath(url), 460, mFileName);
            PIPanoView.Instance.SetCompareTexture(_CurrentTexture);
            PIPanoView.Instance.ReSetFlipXY();
            PIPanoView.Instance.SetCompareView(true);
            PIPanoView.Instance.FlipY(false);
            PIPanoView.Instance.FlipX(false);
            PIWaitingView.mInstance.StopWait();
            PiToolsManager.Instance.SaveLinkData(PlayerPrefs.GetInt("LinkID", 0), url);
        }
        catch (Exception e)
        {
            Debug.LogError("onLoadFailed:" + e.ToString());
            mCompareModeBG.SetActive(false);
            Message.Send<C2C_OnHardwareError>(new C2C_OnHardwareError() { errorCode = 10001 });
            PIWaitingView.mInstance.StopWait();
        }
    }
    /// <summary>
    /// 显示或隐藏指南针，并平移FPS和文件名称
    /// </summary>
    /// <param name="show"></param>
    private void OnShowOrHideCompass(bool show)
    {
        // The compass is shown only in panorama mode, and a repeated show just re-inits its
        // direction. Show shifts the fps text and file name right by 120, 180 or 240 for _1K, _2K
        // or _4K, and hide shifts them back. mIsShowCompass stops the shifts from stacking, e.g.
        // two shows on _2K move them by 180 only once.
        if (show)
        {
            if (mViewModeBtn._CurrentState != 0)
                return;

            if (mIsShowCompass)
            {
                CompassInfo.mInstace.InitProgressDirection();
                return;
            }
            switch (AppMain.Instance.mCurrentScreenType)
            {
                case AppMain.SCREENTYPE._1K:
                    {
                        mCompassObj[0].SetActive(true);
                        mFpsText.transform.localPosition = new Vector3(mFpsText.transform.localPosition.x + 120, mFpsText.transform.localPosition.y, mFpsText.transform.localPosition.z);
                        mFileName.transform.localPosition = new Vector3(mFileName.transform.localPosition.x + 120, mFileName.transform.localPosition.y, mFileName.transform.localPosition.z);
                        break;
                    }
                case AppMain.SCREENTYPE._2K:
                    {
                        mCompassObj[1].SetActive(true);
                        mFpsText.transform.localPosition = new Vector3(mFpsText.transform.localPosition.x + 180, mFpsText.transform.localPosition.y, mFpsText.transform.localPosition.z);
                        mFileName.transform.localPosition = new Vector3(mFileName.transform.localPosition.x + 180, mFileName.transform.localPosition.y, mFileName.transform.localPosition.z);
                        break;
                    }
                case AppMain.SCREENTYPE._4K:
                    {
                        mCompassObj[2].SetActive(true);
                        mFpsText.transform.localPosition = new Vector3(mFpsText.transform.localPosition.x + 240, mFpsText.transform.localPosition.y, mFpsText.transform.localPosition.z);
                        mFileName.transform.localPosition = new Vector3(mFileName.transform.localPosition.x + 240, mFileName.transform.localPosition.y, mFileName.transform.localPosition.z);
                        break;
                    }
            }
            mIsShowCompass = true;

        }
        else
        {
            // Hiding when nothing is shown returns early, so the left shift is never applied
            // without a matching right shift.
            if (!mIsShowCompass)
                return;

            mIsShowCompass = false;
            switch (AppMain.Instance.mCurrentScreenType)
            {
                case AppMain.SCREENTYPE._1K:
                    {
                        mCompassObj[0].SetActive(false);
                        mFpsText.transform.localPosition = new Vector3(mFpsText.transform.localPosition.x - 120, mFpsText.transform.localPosition.y, mFpsText.transform.localPosition.z);
                        mFileName.transform.localPosition = new Vector3(mFileName.transform.localPosition.x - 120, mFileName.transform.localPosition.y, mFileName.transform.localPosition.z);
                        break;
                    }
                case AppMain.SCREENTYPE._2K:
                    {
                        mCompassObj[1].SetActive(false);
                        mFpsText.transform.localPosition = new Vector3(mFpsText.transform.localPosition.x - 180, mFpsText.transform.localPosition.y, mFpsText.transform.localPosition.z);
                        mFileName.transform.localPosition = new Vector3(mFileName.transform.localPosition.x - 180, mFileName.transform.localPosition.y, mFileName.transform.localPosition.z);
                        break;
                    }
                case AppMain.SCREENTYPE._4K:
                    {
                        mCompassObj[2].SetActive(false);
                        mFpsText.transform.localPosition = new Vector3(mFpsText.transform.localPosition.x - 240, mFpsText.transform.localPosition.y, mFpsText.transform.localPosition.z);
                        mFileName.transform.localPosition = new Vector3(mFileName.transform.localPosition.x - 240, mFileName.transform.localPosition.y, mFileName.transform.localPosition.z);
                        break;
                    }
            }
        }
      
    }

}
