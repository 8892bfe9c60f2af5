/*
 * Drives a settings panel that mirrors the language, decoding, loop and auto-hide options into
 * both AppMain's runtime flags and PlayerPrefs. The decoding, loop and auto-hide options each
 * exist as a Chinese and an English copy. InitUIWithLanguage shows one half of the paired UI,
 * pushes the saved choices back into every copy and scrolls the panel to its top. Listeners are
 * attached in OnEnable and removed in OnDisable. Start runs after the first OnEnable, so a
 * language toggle switched on in Start already reaches the handlers below.
 */
using CoreFramework;
using UnityEngine;
using UnityEngine.UI;
using MediaDecode;
using UnityEngine.Events;

public class MainSettingView : CoreFramework.UIView
{
    public ScrollRect mScrollRect;
    /// <summary>
    /// Both entries are hidden in Start; nothing else here touches them.
    /// </summary>
    public GameObject[] mDecodingObj;
    public Button mCloseBtn;
    /// <summary>
    /// Index 0 follows the system language and index n+1 stands for the stored language value n, so
    /// value 1 maps to index 2.
    /// </summary>
    public Toggle[] mLanguageToggles;                               //语言选择
    /// <summary>
    /// Indices 0 and 2 mean soft decoding, 1 and 3 hard; each pair holds the Chinese and English
    /// copy of one choice.
    /// </summary>
    public Toggle[] mLocalVideoEncodingToggles;                     //本地文件播放解码方式
    public Toggle[] mStreamEncodingToggles;                         //后缀列表流解码方式
    /// <summary>
    /// Index 0 serves the Chinese UI and index 1 the English UI; both report states 0 and 1.
    /// </summary>
    public MultiStateButton[] mVideoLoopBtn;                        //循环播放
    public InputField[] mAutoHideUITimeFields;                      // 自动隐藏时间
    public GameObject[] mVideoLoopUI;                               //循环播放UI
    public GameObject[] mAutoHideUI;                                //自动隐藏UI
    /// <summary>
    /// Static, so every instance shares the value last read in Start.
    /// </summary>
    [HideInInspector]
    public static int mLanguageToggleIndex;                         //语言选择
    protected override void Awake()
    {
    }
    protected override void Start()
    {
        mDecodingObj[0].SetActive(false);
        mDecodingObj[1].SetActive(false);
        // A value outside 0..100 is treated as no explicit language.
        mLanguageToggleIndex = Singleton<LocalizationConfig>.Instance.GetLanguage();
        if (mLanguageToggleIndex < 0 || mLanguageToggleIndex > 100)
        {
            // Turning the system toggle on fires OnLanguageChooseSys only if it was off; the
            // direct call below still builds the UI when the toggle was already on and no event
            // fires.
            this.mLanguageToggles[0].isOn = true;
            InitUIWithLanguage();
        }
        else
        {
            // Shifted by one because index 0 is the system toggle; for example, stored value 0
            // selects index 1. Setting isOn raises onValueChanged only when the value changes, and
            // that handler rebuilds the UI.
            this.mLanguageToggles[mLanguageToggleIndex + 1].isOn = true;
        }
    }
    protected override void OnEnable()
    {
        mCloseBtn.onClick.AddListener(OnClose);
        // Every language and encoding handler acts only on true, so the toggle being switched off
        // does nothing.
        this.mLanguageToggles[0].onValueChanged.AddListener(OnLanguageChooseSys);
        this.mLanguageToggles[1].onValueChanged.AddListener(OnLanguageChooseCn);
        this.mLanguageToggles[2].onValueChanged.AddListener(OnLanguageChooseEng);
        this.mLocalVideoEncodingToggles[0].onValueChanged.AddListener(OnSetVideoEncodingCn_Soft);
        this.mLocalVideoEncodingToggles[1].onValueChanged.AddListener(OnSetVideoEncodingCn_Hard);
        this.mLocalVideoEncodingToggles[2].onValueChanged.AddListener(OnSetVideoEncodingEn_Soft);
        this.mLocalVideoEncodingToggles[3].onValueChanged.AddListener(OnSetVideoEncodingEn_Hard);
        this.mStreamEncodingToggles[0].onValueChanged.AddListener(OnSetStreamEncodingCn_Soft);
        this.mStreamEncodingToggles[1].onValueChanged.AddListener(OnSetStreamEncodingCn_Hard);
        this.mStreamEncodingToggles[2].onValueChanged.AddListener(OnSetStreamEncodingEn_Soft);
        this.mStreamEncodingToggles[3].onValueChanged.AddListener(OnSetStreamEncodingEn_Hard);
        // MultiStateButton exposes a plain C# event rather than a UnityEvent, hence += here and -=
        // in OnDisable.
        this.mVideoLoopBtn[0]._OnClick += OnSetVideoLoopCn;
        this.mVideoLoopBtn[1]._OnClick += OnSetVideoLoopEn;
        // Both auto-hide fields share one handler that writes a single preference.
        this.mAutoHideUITimeFields[0].onEndEdit.AddListener(OnEndEdit);
        this.mAutoHideUITimeFields[1].onEndEdit.AddListener(OnEndEdit);
    }
    protected override void OnDisable()
    {
        // Must mirror OnEnable exactly, otherwise re-enabling the view would register the same
        // handlers a second time.
        mCloseBtn.onClick.RemoveListener(OnClose);
        this.mLanguageToggles[0].onValueChanged.RemoveListener(OnLanguageChooseSys);
        this.mLanguageToggles[1].onValueChanged.RemoveListener(OnLanguageChooseCn);
        this.mLanguageToggles[2].onValueChanged.RemoveListener(OnLanguageChooseEng);
        this.mLocalVideoEncodingToggles[0].onValueChanged.RemoveListener(OnSetVideoEncodingCn_Soft);
        this.mLocalVideoEncodingToggles[1].onValueChanged.RemoveListener(OnSetVideoEncodingCn_Hard);
        this.mLocalVideoEncodingToggles[2].onValueChanged.RemoveListener(OnSetVideoEncodingEn_Soft);
        this.mLocalVideoEncodingToggles[3].onValueChanged.RemoveListener(OnSetVideoEncodingEn_Hard);
        this.mStreamEncodingToggles[0].onValueChanged.RemoveListener(OnSetStreamEncodingCn_Soft);
        this.mStreamEncodingToggles[1].onValueChanged.RemoveListener(OnSetStreamEncodingCn_Hard);
        this.mStreamEncodingToggles[2].onValueChanged.RemoveListener(OnSetStreamEncodingEn_Soft);
        this.mStreamEncodingToggles[3].onValueChanged.RemoveListener(OnSetStreamEncodingEn_Hard);
        this.mVideoLoopBtn[0]._OnClick -= OnSetVideoLoopCn;
        this.mVideoLoopBtn[1]._OnClick -= OnSetVideoLoopEn;
        this.mAutoHideUITimeFields[0].onEndEdit.RemoveListener(OnEndEdit);
        this.mAutoHideUITimeFields[1].onEndEdit.RemoveListener(OnEndEdit);
    }
    protected override void OnDestroy()
    {
    }
    private void OnClose()
    {
        // Releases the hotkey block on AppMain before the panel hides.
        MonoSingleton<AppMain>.Instance.mIsIgnoreHotkey = false;
        Hide();
    }
    private void OnLanguageChooseSys(bool isOn)
    {
        if (isOn == true)
        {
            Singleton<LocalizationConfig>.Instance.SetLanguage(LocalizationConfig.LANGUAGE_SYSTEM);
            // Saves what GetLanguage reports after the change, not the constant passed in.
            PlayerPrefs.SetInt("languageToggleIndex", Singleton<LocalizationConfig>.Instance.GetLanguage());
            PlayerPrefs.Save();
            // Rebuilds the panel for the newly chosen language.
            InitUIWithLanguage();
        }
    }
    private void OnLanguageChooseCn(bool isOn)
    {
        if (isOn == true)
        {
            Singleton<LocalizationConfig>.Instance.SetLanguage(LocalizationConfig.LANGUAGE_CHINESE);
            PlayerPrefs.SetInt("languageToggleIndex", Singleton<LocalizationConfig>.Instance.GetLanguage());
            PlayerPrefs.Save();
            InitUIWithLanguage();
        }
    }
    private void OnLanguageChooseEng(bool isOn)
    {
        if (isOn == true)
        {
            // Passes 1 directly; this matches toggle index 2 under the index n+1 mapping used in
            // Start.
            Singleton<LocalizationConfig>.Instance.SetLanguage(1);
            PlayerPrefs.SetInt("languageToggleIndex", Singleton<LocalizationConfig>.Instance.GetLanguage());
            PlayerPrefs.Save();
            InitUIWithLanguage();
        }
    }
    private void OnSetVideoEncodingCn_Soft(bool isOn)
    {
        if (isOn == true)
        {
            // The Cn and En variants do identical work; each language copy of the toggle gets its
            // own listener.
            MonoSingleton<AppMain>.Instance.mUseHardDecode = false;
            // Stored as the text "false" or "true"; InitUIWithLanguage treats any value other than
            // "false" as hard decoding.
            PlayerPrefs.SetString("SetVideoEncoding", "false");
            Debug.Log("OnSetVideoEncodingCn_Soft:" + false);
        }
    }
    private void OnSetVideoEncodingEn_Soft(bool isOn)
    {
        if (isOn == true)
        {
            MonoSingleton<AppMain>.Instance.mUseHardDecode = false;
            PlayerPrefs.SetString("SetVideoEncoding", "false");
            Debug.Log("OnSetVideoEncodingEn_Soft:" + false);
        }
    }
    private void OnSetVideoEncodingCn_Hard(bool isOn)
    {
        if (isOn == true)
        {
            MonoSingleton<AppMain>.Instance.mUseHardDecode = true;
            PlayerPrefs.SetString("SetVideoEncoding", "true");
            Debug.Log("OnSetVideoEncodingCn_Hard:" + true);
        }
    }
    private void OnSetVideoEncodingEn_Hard(bool isOn)
    {
        if (isOn == true)
        {
            MonoSingleton<AppMain>.Instance.mUseHardDecode = true;
            PlayerPrefs.SetString("SetVideoEncoding", "true");
            Debug.Log("OnSetVideoEncodingEn_Hard:" + true);
        }
    }
    private void OnSetStreamEncodingCn_Soft(bool isOn)
    {
        if (isOn == true)
        {
            // Stream playback uses a separate flag and key from local video, so the two choices
            // can differ.
            MonoSingleton<AppMain>.Instance.mStreamUseHardDecode = false;
            PlayerPrefs.SetString("SetStreamEncoding", "false");
            Debug.Log("OnSetStreamEncodingCn_Soft:" + false);
        }
    }
    private void OnSetStreamEncodingEn_Soft(bool isOn)
    {
        if (isOn == true)
        {
            MonoSingleton<AppMain>.Instance.mStreamUseHardDecode = false;
            PlayerPrefs.SetString("SetStreamEncoding", "false");
            Debug.Log("OnSetStreamEncodingEn_Soft:" + false);
        }
    }
    private void OnSetStreamEncodingCn_Hard(bool isOn)
    {
        if (isOn == true)
        {
            // isOn is always true inside this branch, so this stores true.
            MonoSingleton<AppMain>.Instance.mStreamUseHardDecode = isOn;
            PlayerPrefs.SetString("SetStreamEncoding", "true");
            Debug.Log("OnSetStreamEncodingCn_Hard:" + isOn);
        }
    }
    private void OnSetStreamEncodingEn_Hard(bool isOn)
    {
        if (isOn == true)
        {
            MonoSingleton<AppMain>.Instance.mStreamUseHardDecode = isOn;
            PlayerPrefs.SetString("SetStreamEncoding", "true");
            Debug.Log("OnSetStreamEncodingEn_Hard:" + isOn);
        }
    }
    //设置视频循环播放
    private void OnSetVideoLoopCn(int state)
    {
        // Called by the button event and also by InitUIWithLanguage to restore the saved flag;
        // states other than 0 and 1 change nothing.
        switch (state)
        {
            case 0:
                // Re-applying the state keeps the Chinese button's look in step when this runs
                // from InitUIWithLanguage rather than from a click.
                mVideoLoopBtn[0].SetState(0);
                MonoSingleton<AppMain>.Instance.mVideoLoop = false;
                PlayerPrefs.SetString("SetVideoLoop", "false");
                break;
            case 1:
                mVideoLoopBtn[0].SetState(1);
                MonoSingleton<AppMain>.Instance.mVideoLoop = true;
                PlayerPrefs.SetString("SetVideoLoop", "true");
                break;
        }
    }
    //设置视频循环播放   英文
    private void OnSetVideoLoopEn(int state)
    {
        switch (state)
        {
            case 0:
                // Only the English button is updated here; InitUIWithLanguage calls both handlers
                // so the two buttons agree.
                mVideoLoopBtn[1].SetState(0);
                MonoSingleton<AppMain>.Instance.mVideoLoop = false;
                PlayerPrefs.SetString("SetVideoLoop", "false");
                break;
            case 1:
                mVideoLoopBtn[1].SetState(1);
                MonoSingleton<AppMain>.Instance.mVideoLoop = true;
                PlayerPrefs.SetString("SetVideoLoop", "true");
                break;
        }
    }
    /// <summary>
    ///  当框体输入完启动监听
    /// </summary>
    public void OnEndEdit(string text)
    {
        // Entries from 1 to 10000 seconds are kept.
        int seconds = text.ToInt();
        // For example, "0" or "20000" fall outside the range, so the saved value, or 3 if none
        // exists, is written back and shown in both fields; "45" is stored as is.
        if (seconds < 1 || seconds > 10000)
        {
            // Rewrites the current value, creating the key with 3 when it is absent.
            PlayerPrefs.SetInt("AutoHideUITime", PlayerPrefs.GetInt("AutoHideUITime", 3));
            this.mAutoHideUITimeFields[0].text = PlayerPrefs.GetInt("AutoHideUITime", 3).ToString();
            this.mAutoHideUITimeFields[1].text = PlayerPrefs.GetInt("AutoHideUITime", 3).ToString();
        }
        else
        {
            // Only the stored value changes here; the other field's text is refreshed the next
            // time InitUIWithLanguage runs.
            PlayerPrefs.SetInt("AutoHideUITime", seconds);
        }
    }
    private void InitUIWithLanguage()
    {
        // Same out-of-range rule as Start: such a value means follow the operating system
        // language.
        int languge = Singleton<LocalizationConfig>.Instance.GetLanguage();
        Debug.Log("InitUIWithLanguage:" + languge);
        if (languge < 0 || languge > 100)
        {
            // Any Chinese variant of the system language picks the index-0 UI; every other
            // language picks index 1.
            if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional)
            {
                this.mVideoLoopUI[0].SetActive(true);
                this.mVideoLoopUI[1].SetActive(false);
                this.mAutoHideUI[0].SetActive(true);
                this.mAutoHideUI[1].SetActive(false);
            }
            else
            {
                this.mVideoLoopUI[0].SetActive(false);
                this.mVideoLoopUI[1].SetActive(true);
                this.mAutoHideUI[0].SetActive(false);
                this.mAutoHideUI[1].SetActive(true);
            }
        }
        else if (languge == LocalizationConfig.LANGUAGE_CHINESE)       //中文
        {
            // Explicit Chinese shows the index-0 copies; every other explicit value gets the
            // index-1 copies in the branch below.
            this.mVideoLoopUI[0].SetActive(true);
            this.mVideoLoopUI[1].SetActive(false);
            this.mAutoHideUI[0].SetActive(true);
            this.mAutoHideUI[1].SetActive(false);
        }
        else     //英文
        {
            this.mVideoLoopUI[0].SetActive(false);
            this.mVideoLoopUI[1].SetActive(true);
            this.mAutoHideUI[0].SetActive(false);
            this.mAutoHideUI[1].SetActive(true);
        }
        // Defaults to "false", so with no saved key soft decoding is shown. Turning these toggles
        // on runs their handlers, which also copy the choice into AppMain when a toggle was off
        // before.
        string videoEncoding = PlayerPrefs.GetString("SetVideoEncoding", "false");
        if (videoEncoding == "false")
        {
            // Both language copies are set, so whichever half is visible shows the same choice.
            this.mLocalVideoEncodingToggles[0].isOn = true;
            this.mLocalVideoEncodingToggles[2].isOn = true;
        }
        else
        {
            this.mLocalVideoEncodingToggles[1].isOn = true;
            this.mLocalVideoEncodingToggles[3].isOn = true;
        }
        // The stream setting follows the same rule as the local video setting above.
        string streamEncoding = PlayerPrefs.GetString("SetStreamEncoding", "false");
        if (streamEncoding == "false")
        {
            this.mStreamEncodingToggles[0].isOn = true;
            this.mStreamEncodingToggles[2].isOn = true;
        }
        else
        {
            this.mStreamEncodingToggles[1].isOn = true;
            this.mStreamEncodingToggles[3].isOn = true;
        }
        Debug.Log("InitUIWithLanguage mVideoEncoding:" + videoEncoding + "####mStreamEncoding:" + streamEncoding);
        // Loop state comes from AppMain's flag, not from PlayerPrefs like the encoding options.
        if (MonoSingleton<AppMain>.Instance.mVideoLoop == false)
        {
            OnSetVideoLoopCn(0);
            OnSetVideoLoopEn(0);
        }
        else
        {
            OnSetVideoLoopCn(1);
            OnSetVideoLoopEn(1);
        }
        // A missing key shows 3, matching the fallback in OnEndEdit.
        mAutoHideUITimeFields[0].text = PlayerPrefs.GetInt("AutoHideUITime", 3).ToString();
        mAutoHideUITimeFields[1].text = PlayerPrefs.GetInt("AutoHideUITime", 3).ToString();
        // Layout is brought up to date first so the scroll position below applies to the rebuilt
        // content; 1 is the top.
        Canvas.ForceUpdateCanvases();
        this.mScrollRect.verticalNormalizedPosition = 1f;
    }
}
