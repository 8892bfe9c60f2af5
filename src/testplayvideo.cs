/*
 * Test panel for playing one video source through the current decoder. The path typed in the input
 * field is trimmed and saved to PlayerPrefs under "videoPath" when editing ends, and OnStart reads
 * it back from there rather than from the field. OnEnable installs a Win32 drag-and-drop hook and
 * wires the buttons, and OnDisable uninstalls the hook and removes the same listeners. Dropped
 * files are only logged.
 */
using UnityEngine;
using Ixranor;
using UnityEngine.UI;
using HardwareInterface;
using System.Linq;
public class TestPlayVideo : MonoSingleton<TestPlayVideo>
{
    public InputField mVideoPathInput;
    public Button mStartPlaye;
    public Button mStopPlay;
    public Button mPauseOrResume;
    public Button mSetPlaneMode;
    public Button mSetFullscreen;

    string mVideoPath;

    B83.Win32.UnityDragAndDropHook hook;

    /// <summary>
    /// Slash-separated extension lists with both letter cases written out.
    /// </summary>
    public const string PHOTO = "jpg/JPG/jpeg/JPEG/png/PNG";
    public const string VIDEO = "mp4/MP4";
    /// <summary>
    /// Looked up on every access, so each call acts on whichever decoder DecoderManager holds at
    /// that moment.
    /// </summary>
    public PlayerDecoderBase _PlayerDecoder
    {
        get
        {
            return DecoderManager.Instance.GetCurrentPlayerDecoder();
        }
    }
    void Start()
    {
        PIPanoView.Instance.SetPreviewMode();
    }

    protected override void OnDestroy()
    {
    }
    void OnEnable()
    {
        // A new hook is made on every enable; OnDisable uninstalls the one from the latest enable.
        hook = new B83.Win32.UnityDragAndDropHook();
        hook.InstallHook();
        hook.OnDroppedFiles += OnOpenFiles;
        // Restores the last saved path; the start button is enabled here only when that path is
        // non-empty.
        mVideoPathInput.text = PlayerPrefs.GetString("videoPath", mVideoPath);
        if (!mVideoPathInput.text.IsNullOrEmpty())
        {
            mStartPlaye.interactable = true;
        }
        mVideoPathInput.onEndEdit.AddListener(OnEndEdit);
        mStartPlaye.onClick.AddListener(OnStart);
        mPauseOrResume.onClick.AddListener(OnPauseOrResume);
        mStopPlay.onClick.AddListener(OnStop);
        mSetPlaneMode.onClick.AddListener(OnSetPlaneMode);
        mSetFullscreen.onClick.AddListener(SetFullScreen);
    }
    void OnDisable()
    {
        hook.UninstallHook();
        mVideoPathInput.onEndEdit.RemoveListener(OnEndEdit);
        mStartPlaye.onClick.RemoveListener(OnStart);
        mPauseOrResume.onClick.RemoveListener(OnPauseOrResume);
        mStopPlay.onClick.RemoveListener(OnStop);
        mSetPlaneMode.onClick.RemoveListener(OnSetPlaneMode);
        mSetFullscreen.onClick.RemoveListener(SetFullScreen);
    }

    /// <summary>
    /// 这里接接收拖拽进来的文件信息
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="aPos"></param>
    public void OnOpenFiles(string filePath, B83.Win32.POINT aPos)
    {
        ATrace.Log("OnOpenFiles Dropped :" + filePath);
    }




    private void OnEndEdit(string url)
    {
        // The trimmed text is stored even when empty, and an empty value disables the start
        // button.
        var path = url.Trim();
        PlayerPrefs.SetString("videoPath", path);
        if (path.IsNullOrEmpty())
        {
            mStartPlaye.interactable = false;
        }else{
            mStartPlaye.interactable = true;
        }
    }

    private void OnStart()
    {
        // Hardware decoding is switched on and the decoder started before a source is loaded.
        DecoderManager.Instance.SetCurrentVideoFileHardware(true);
        DecoderManager.Instance.StartVideoFileDecoder();
        mVideoPath = PlayerPrefs.GetString("videoPath", mVideoPath);
        if (mVideoPath.Contains("rtmp://"))
        {
            _PlayerDecoder.Load(mVideoPath, true);
            return;
        }
        mVideoPath.Replace("\\","\\\\");
        _PlayerDecoder.Load("file://" + mVideoPath, true);
    }

    private void OnPauseOrResume()
    {
        // Toggles playback: a playing decoder is paused, and any other state calls Play.
        if(_PlayerDecoder.IsPlaying())
        {
            _PlayerDecoder.Pause();
            return;
        }
        _PlayerDecoder.Play();
    }

    private void OnStop()
    {
        // Deinit releases the current decoder; a press with no decoder does nothing.
        if(_PlayerDecoder!=null)
        {
            _PlayerDecoder.Deinit();
        }
    }
    private void OnSetPlaneMode()
    {
        MonoSingleton<PIPanoView>.Instance.EnablePanoMode(PIPanoView.EPANOMESHMODE.EPM_RAWPLANE);
    }

    private void SetFullScreen()
    {
        MonoSingleton<WindowsToolMgr>.Instance.FullScreen();
    }

    void Update()
    {
    }


}
