/*
 * Drives a native media player through UNJniDecoder and draws its YUV frames on the panorama view.
 * Load starts a coroutine that creates the player and, while creation fails, retries once a second
 * up to eight times. The native callbacks only record data: CB_State stores nonzero error codes in
 * the static mErrorCode, and CB_Decode copies each frame into mFrameData and queues it. Update
 * acts on those codes, schedules an end-of-frame upload that splits the frame into Y, U and V
 * textures, and measures the decode rate. Deinit stops the player, frees the callback handle and
 * resets this state so the next Load starts from scratch.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;
using UnityEngine;
using CoreFramework;
using System.Collections;
using System.IO;
using HardwareInterface.PIPlayer;

public class PiCompareDecoder : MonoSingleton<PiCompareDecoder>
{
    /// <summary>
    /// Held in fields so the delegates passed to the native player stay referenced as long as this
    /// object does.
    /// </summary>
    private UNJniDecoder.stateCallBack _state;
    private UNJniDecoder.decodeCallBack _decode;
    private bool _FirstFrameReady;
    int mWidth;
    int mHeight;
    double mFramerate;
    int mLastWidth;
    int mLastHeight;
    Texture2D mTex;
    /// <summary>
    /// Numbered 0 to 4; GetCurrentState is compared with these, and the retry loop also treats -1
    /// like a stopped player.
    /// </summary>
    private enum PIRecState
    {
        PI_REC_STATE_NOT_READY,
        PI_REC_STATE_RUNNING,
        PI_REC_STATE_STOPPED,
        PI_REC_STATE_FINISHING,
        PI_REC_STATE_PAUSED
    };

    /// <summary>
    /// Codes 100 and 101 are events, not errors: Update handles each of them, and reports every
    /// negative code as an error.
    /// </summary>
    private enum PIRecErrorCode
    {
        /* common PI_VIEW error */

        PI_REC_ARRIVE_END_OF_STREAM = 101, //帧达到了结尾
        PI_REC_FIRST_VIDEO_FRAME_COMPLETED = 100, //帧加载完成
        PI_REC_OK = 0, //成功

        /* PI_REC special  */
        PI_REC_ERR_FAILED = -1, //连接失败
        PI_REC_ERR_CANNOT_CONNECT = -2, //连接不上
        PI_REC_ERR_NOT_MORE_INPUT_DATA = -3, //没有更多数据输入
        PI_REC_ERR_NOT_FIND_AUDIO_STREAM = -4, //没有找到音频流
        PI_REC_ERR_NOT_FIND_VIDEO_STREAM = -5, //没有找到视频流
        PI_REC_ERR_CREATE_AUDIO_DECODER = -6, //创建音频解码器出错
        PI_REC_ERR_CREATE_VIDEO_DECODER = -7, //创建视频解码器出错
        PI_REC_ERR_CREATE_AUDIO_RENDER = -8, //创建音频渲染出错
        PI_REC_ERR_END_OF_STREAM = -9, //帧达到末尾
        PI_REC_ERR_INVALID_PARAMS = -10, //设置的参数危险
        PI_REC_ERR_DISCONNECT = -11, //连接断了
        PI_REC_ERR_INVALID_FUNCC_CALL = -12, //无效的功能调用
        PI_REC_ERR_SEEK_FAILED = -13, //快进快退失败
        PI_REC_ERR_VIDEO_DECODER_NOT_SUPPORT = -14, //视频不支持解码
    }

    private int state;
    private IntPtr outPlayer;

    public int mDecodeFramerate = 25;
    /// <summary>
    /// Update divides the frame count by 2, matching the 2 given to this timer, to get frames per
    /// second.
    /// </summary>
    private CrudeElapsedTimer _FramerateTimer;

    public PiCompareDecoder()
    {
        _state = CB_State;
        _decode = CB_Decode;
    }

    /// <summary>
    /// Update uploads frames only while this is 0 (PI_REC_OK), so it starts as a failure and Deinit
    /// puts it back.
    /// </summary>
    int mCreateResult = (int)PIRecErrorCode.PI_REC_ERR_CANNOT_CONNECT;
    /// <summary>
    /// Set from the first frame of a stream; 0 takes the DecodeYUV_YV path, 3 the DecodeYUV_NV
    /// path, and any other value is never uploaded.
    /// </summary>
    int mFrameType = -1;

    public void Deinit()
    {
        ATrace.Log("PiMediaPlayerCtrl Deinit");
        MonoSingleton<PIPanoView>.Instance.Hide();
        if (_TryingCoroutine != null)
        {
            MonoSingleton<TimerManager>.Instance.StopCoroutine(_TryingCoroutine);
            _TryingCoroutine = null;
        }

        // The player is stopped before the handle is freed, because CB_Decode turns pContext back
        // into this object through that handle.
        UNJniDecoder.MediaPlayer_Stop(outPlayer);
        if (mHandle.IsAllocated) mHandle.Free();
        _FirstFrameReady = false;
        mLastHeight = 0;
        mLastWidth = 0;
        mWidth = 0;
        mHeight = 0;
        mErrorCode = 0;
        mCreateResult = (int)PIRecErrorCode.PI_REC_ERR_CANNOT_CONNECT;
        mFrameData = null;
        isFirstFrame = false;
        mFrameType = -1;
        dataU = null;
        dataV = null;
        // The player pointer is zeroed, so later Play, Pause or state queries pass IntPtr.Zero
        // until the next create.
        outPlayer = IntPtr.Zero;
        if (mTex)
        {
            GameObject.Destroy(mTex);
            mTex = null;
        }

        if (texY)
        {
            GameObject.Destroy(texY);
            texY = null;
        }

        if (texU)
        {
            GameObject.Destroy(texU);
            texY = null;
        }

        if (texV)
        {
            GameObject.Destroy(texV);
            texV = null;
        }
    }

    public void Load(string url, bool autoPlay = true)
    {
        _FirstFrameReady = false;
        // Only one connect attempt runs at a time; a Load while one is pending, or while the player
        // it made runs, is ignored. Deinit, or an attempt that gives up, lets the next Load start.
        if (_TryingCoroutine == null)
        {
            _TryingCoroutine = MonoSingleton<TimerManager>.Instance.StartCoroutine(TryStartStream(url));
        }
    }

    IEnumerator TryStartStream(string url)
    {
        if (url != null)
        {
            // A new timer per stream restarts the frame-rate window.
            _FramerateTimer = new CrudeElapsedTimer(2f);
            outPlayer = new IntPtr(2);
            // Worked case: the first create fails, then up to eight one-second waits follow, each
            // re-creating the player only when it looks idle, so at most nine create calls run
            // over about eight seconds.
            int retrytime = 8;
            double timeOut = 5000;

            // Passes this object as the callback context; CB_Decode recovers it from pContext.
            // One handle serves every attempt until Deinit frees it.
            if (!mHandle.IsAllocated) mHandle = GCHandle.Alloc(this);
            GCHandle handle = mHandle;
            mCreateResult = UNJniDecoder.MediaPlayer_Create(out outPlayer,url, (int)timeOut, _state, IntPtr.Zero, _decode, GCHandle.ToIntPtr(handle));
            Debug.LogError("TryStartStream RET:" + mCreateResult + "____url:" + url);
            // The loop runs only when the first create returned a negative code.
            while (mCreateResult < 0 && retrytime > 0)
            {
                yield return new WaitForSeconds(1);
                retrytime--;
                state = GetCurrentState();
                ATrace.Log("TryStartStream RET2:" + mCreateResult + "____retrytime:" + retrytime + "+++++stste:" + state);
                // A player that is running, finishing or paused is left alone and the loop just
                // waits another second.
                if (state == -1 || state == (int)PIRecState.PI_REC_STATE_STOPPED || state == (int)PIRecState.PI_REC_STATE_NOT_READY)
                {
                    mCreateResult = UNJniDecoder.MediaPlayer_Create(out outPlayer,url, (int)timeOut, _state, IntPtr.Zero, _decode, GCHandle.ToIntPtr(handle));
                }

                if (mCreateResult == (int)PIRecErrorCode.PI_REC_OK)
                {
                    break;
                }
                else if (retrytime == 0)
                {
                    // Set to -1 so Update reports the failure through OnPlayerError.
                    mErrorCode = (int)PIRecErrorCode.PI_REC_ERR_FAILED;
                    // Nothing is pending any more, so a later Load may try again.
                    _TryingCoroutine = null;
                    break;
                }
            }
        }
    }

    public void Update()
    {
        if (mCreateResult == (int)PIRecErrorCode.PI_REC_OK)
        {
             // Schedules one upload per Update while mCreateResult is 0. Each upload waits for the end of
             // the frame.
             MonoSingleton<DecoderManager>.Instance.StartCoroutine(CallPluginAtEndOfFrames());
        }


        // Before the first Load there is no timer, so no events are handled.
        if (_FramerateTimer == null)
            return;
        _FramerateTimer.Advance(Time.deltaTime);

        if (_FramerateTimer.TimeOutCount > 0)
        {
            // Integer division: 51 frames in a window gives 25.
            mDecodeFramerate = mFrameCount / 2;
            _FramerateTimer.Reset();
            mFrameCount = 0;
        }

        // The callbacks only store codes; they are acted on here and cleared so each is handled
        // once. Positive codes other than 100 and 101 match no branch and stay set.
        if (mErrorCode == (int)PIRecErrorCode.PI_REC_FIRST_VIDEO_FRAME_COMPLETED)
        {
            mErrorCode = 0;
            // The first frame's size is saved under the compare keys.
            PlayerPrefs.SetInt("FileWidth_Compare", mWidth);
            PlayerPrefs.SetInt("FileHeight_Compare", mHeight);
            OnFirstFrameReady();
        }
        else if (mErrorCode == (int)PIRecErrorCode.PI_REC_ARRIVE_END_OF_STREAM)
        {
            mErrorCode = 0;
            OnFinishedPlaying();
        }
        else if (mErrorCode < 0)
        {
            OnPlayerError(mErrorCode);
            mErrorCode = 0;
        }
    }


    private int mFrameCount = 0;

    /// <summary>
    /// Rebuilds the textures if the size changed, then uploads the current frame when one is
    /// queued, the size is known, the player is running and a buffer exists.
    /// </summary>
    IEnumerator CallPluginAtEndOfFrames()
    {
        yield return new WaitForEndOfFrame();
        if (mWidth != 0 && mHeight != 0)
        {
            CreatYUVTexture(mWidth, mHeight);
        }

        if ( mListFrame.Count > 0  && mWidth != 0 && IsPlaying() &&
            mFrameData != null)
        {
            if (mFrameType == 0)
                DecodeYUV_YV();
            else if (mFrameType == 3)
                DecodeYUV_NV();
            // One entry is dropped per uploaded frame, so the queue holds only the frames pending.
            mListFrame.Dequeue();
        }
    }

    /// <summary>
    /// Planar layout: w*h bytes of Y, then w*h/4 of U, then w*h/4 of V. At 1920x1080 that is
    /// 2073600, 518400 and 518400 bytes, the 3110400 that CB_Decode copies.
    /// </summary>
    void DecodeYUV_YV()
    {
        BinaryReader _bin = new BinaryReader(new MemoryStream(mFrameData));
        byte[] dataY = _bin.ReadBytes(mWidth * mHeight);
        byte[] dataU = _bin.ReadBytes((mWidth * mHeight) / 4);
        byte[] dataV = _bin.ReadBytes((mWidth * mHeight) / 4);
        StickTexture(dataY, dataU, dataV);
    }

    void DecodeYUV_NV()
    {
        BinaryReader _bin = new BinaryReader(new MemoryStream(mFrameData));
        byte[] dataY = _bin.ReadBytes(mWidth * mHeight);
        // The rest of the buffer is the interleaved UV plane: w*h/2 bytes, giving w*h/4 pairs.
        byte[] dataUV = _bin.ReadBytes((mFrameData.Length - mWidth * mHeight));
        // Allocated once and reused for every frame of one size. Deinit clears them, so a new
        // stream gets fresh buffers, and a new frame size gets buffers to match.
        if (this.dataU == null || this.dataU.Length != (mWidth * mHeight) / 4)
        {
            this.dataU = new byte[(mWidth * mHeight) / 4];
        }

        if (this.dataV == null || this.dataV.Length != (mWidth * mHeight) / 4)
        {
            this.dataV = new byte[(mWidth * mHeight) / 4];
        }

        // Even bytes go to U and odd bytes to V: UV[0] to U[0], UV[1] to V[0], UV[2] to U[1].
        for (int i = 0; i < dataUV.Length / 2; i++)
        {
            this.dataU[i] = dataUV[i * 2];
            this.dataV[i] = dataUV[i * 2 + 1];
        }

        StickTexture(dataY, this.dataU, this.dataV);
    }

    /// <summary>
    /// Each array's length matches its R8 texture from CreatYUVTexture: one byte per pixel, Y at
    /// full size and U and V at half width and height.
    /// </summary>
    void StickTexture(byte[] dataY, byte[] dataU, byte[] dataV)
    {
        texY.LoadRawTextureData(dataY);
        texY.Apply();
        texU.LoadRawTextureData(dataU);
        texU.Apply();
        texV.LoadRawTextureData(dataV);
        texV.Apply();
        Shader shader = Shader.Find("Unlit/MakePano");
        // The three planes are bound to the view under _MainTex, _MainTexU and _MainTexV with the
        // MakePano shader.
        MonoSingleton<PIPanoView>.Instance.SetTextureYUV(texY, shader, "_MainTex");
        MonoSingleton<PIPanoView>.Instance.SetTextureYUV(texU, shader, "_MainTexU");
        MonoSingleton<PIPanoView>.Instance.SetTextureYUV(texV, shader, "_MainTexV");
    }

    private unsafe void GetVideoInfo()
    {
        Int32 width, height;
        double frameRate;

        IntPtr pWidth = new IntPtr(&width);
        IntPtr pHeight = new IntPtr(&height);
        IntPtr pFramerate = new IntPtr(&frameRate);

        UNJniDecoder.MediaPlayer_GetVideoInfo(outPlayer,pWidth, pHeight, pFramerate);
        mWidth = width;
        mHeight = height;
        mFramerate = frameRate;
    }
    
    /// <summary>
    /// Returns early while the size is unchanged, so textures are rebuilt only for the first frame
    /// or a resize; Deinit zeroes the last size, so the next stream rebuilds them. At 1920x1080 the
    /// U and V textures are 960x540.
    /// </summary>
    void CreatYUVTexture(int width, int height)
    {
        if (width == mLastWidth && height == mLastHeight)
            return;
        mLastWidth = width;
        mLastHeight = height;
        if (texY)
        {
            GameObject.Destroy(texY);
        }

        if (texU)
        {
            GameObject.Destroy(texU);
        }

        if (texV)
        {
            GameObject.Destroy(texV);
        }

        ATrace.Log("CreatYUVTexture");
        texY = new Texture2D(width, height, TextureFormat.R8, false);
        texY.filterMode = FilterMode.Bilinear;
        texY.wrapMode = TextureWrapMode.Clamp;
        texU = new Texture2D(width / 2, height / 2, TextureFormat.R8, false);
        texU.filterMode = FilterMode.Bilinear;
        texU.wrapMode = TextureWrapMode.Clamp;
        texV = new Texture2D(width / 2, height / 2, TextureFormat.R8, false);
        texV.filterMode = FilterMode.Bilinear;
        texV.wrapMode = TextureWrapMode.Clamp;
    }

    public void Play()
    {
       UNJniDecoder.MediaPlayer_Resume(outPlayer);
    }

    public void Pause()
    {
        UNJniDecoder.MediaPlayer_Pause(outPlayer);
    }

    public void Stop()
    {
        UNJniDecoder.MediaPlayer_Stop(outPlayer);
    }

    public void UnLoad()
    {
        UNJniDecoder.MediaPlayer_Stop(outPlayer);
    }

    public bool IsPlaying()
    {
        return GetCurrentState() == (int)PIRecState.PI_REC_STATE_RUNNING;
    }

    /// <summary>
    /// The native call writes the state through a pointer to the local.
    /// </summary>
    public unsafe int GetCurrentState()
    {
        int state;
        IntPtr pState = new IntPtr(&state);
        UNJniDecoder.MediaPlayer_GetCurrentState(outPlayer, pState);
        return state;
    }

    public unsafe int GetSeekPosition()
    {
        int SeekPosition = 0;
        IntPtr pSeekPosition = new IntPtr(&SeekPosition);
        UNJniDecoder.MediaPlayer_GetCurrentPosition(outPlayer, pSeekPosition);
        return SeekPosition;
    }

    /// <summary>
    /// Also caches the duration for GetSeekBarValue and GetBufferingProgress; until it has run with
    /// a positive result, GetSeekBarValue returns 0.
    /// </summary>
    public unsafe int GetDuration()
    {
        int Duration = 0;
        IntPtr pDuration = new IntPtr(&Duration);
        UNJniDecoder.MediaPlayer_GetFileDuration(outPlayer, pDuration);

        VideoDuration = Duration;
        return Duration;
    }



    public int GetVideFram()
    {
        return (int)mFramerate;
    }

    public int GetWidth()
    {
        return mWidth;
    }

    public int GetHight()
    {
        return mHeight;
    }

    /// <summary>
    /// Position over cached duration: 30000 of 120000 gives 0.25, which GetCurrentSeekPercent turns
    /// into 25.
    /// </summary>
    public float GetSeekBarValue()
    {
        if (VideoDuration <= 0)
            return 0;
        return (float)GetSeekPosition() / VideoDuration;
    }

    public unsafe float GetBufferingProgress()
    {
        int bufferInMs = 0;
        IntPtr pBufferInMs = new IntPtr(&bufferInMs);
        UNJniDecoder.MediaPlayer_GetCurrentDownloadPosition(outPlayer, pBufferInMs);
        return ((float)bufferInMs) / VideoDuration;
    }

    public int GetCurrentSeekPercent()
    {
        return (int)(GetSeekBarValue() * 100);
    }

    //从0.0 到 1.0
    public void SetSeekBarValue(float seekTo)
    {
        // Reads the duration afresh: 0.5 on a duration of 120000 seeks to 60000.
        int seekPosition =(int) (GetDuration() * seekTo);
        UNJniDecoder.MediaPlayer_Seek(outPlayer, seekPosition);
        ATrace.Log("SetSeekBarValue:" + seekTo + "----" + seekPosition);
        // Seeking to exactly 1 raises the end-of-stream event, so the next Update calls
        // OnFinishedPlaying, which pauses and seeks back to 0.
        if (seekTo == 1f)
        {
            mErrorCode = (int)PIRecErrorCode.PI_REC_ARRIVE_END_OF_STREAM;
        }
    }

    public void OnFinishedPlaying()
    {
        Pause();
        SetSeekBarValue(0);
    }

    public void OnPlayerError(int errorCode)
    {
        C2C_OnHardwareError onHardwareError = new C2C_OnHardwareError();
        onHardwareError.errorCode = errorCode;
        Message.Send(onHardwareError);
    }

    public void OnFirstFrameReady()
    {
        PIWaitingView.mInstance.StopWait();
        ATrace.Log("PiCompareDecoder:OnFirstFrameReady");

        MonoSingleton<PIPanoView>.Instance.FlipY(false);
    }

    #region CallBackFromNative

    #region  CallBack

    private Texture2D texY;
    private Texture2D texU;
    private Texture2D texV;
    private float VideoDuration;
    /// <summary>
    /// Static because the native callbacks are static; written by them, the retry loop and
    /// SetSeekBarValue, and read and cleared by Update.
    /// </summary>
    static int mErrorCode;
    Coroutine _TryingCoroutine;
    // The callback context handed to the native player; Deinit frees it once the player is stopped.
    GCHandle mHandle;
    private byte[] mFrameData;
    bool isFirstFrame;
    /// <summary>
    /// Every entry is the same mFrameData array, so the queue counts frames waiting rather than
    /// holding separate copies.
    /// </summary>
    Queue<byte[]> mListFrame = new Queue<byte[]>();

    [MonoPInvokeCallback(typeof(UNJniDecoder.stateCallBack))]
    public static void CB_State(IntPtr pContext, long jSdkObject, int state, int errorCode)
    {
        ATrace.Log("PiCompareDecoder CB_State:" + state + "-----:" + errorCode);

        // Only nonzero codes are kept; the state argument is just logged.
        if (errorCode != 0)
        {
            mErrorCode = errorCode;
        }
    }

    byte[] dataU;
    byte[] dataV;

    [MonoPInvokeCallback(typeof(UNJniDecoder.decodeCallBack))]
    public static void CB_Decode(IntPtr pContext, long jSdkObject, IntPtr pFrameData, int frameType, int width, int height, long pts, long variablepts)
    {
        // Recovers the instance from the handle passed at create time.
        var piplayer = (PiCompareDecoder)GCHandle.FromIntPtr(pContext).Target;
        if (pFrameData != IntPtr.Zero)
        {
            // Counted for the frame rate even when the frame is not copied below.
            piplayer.mFrameCount++;

            // The size follows the frames. A stream that changes resolution gets a buffer of the
            // new size before the new size is set, so the frame is never copied past its end.
            if (piplayer.mFrameData != null && piplayer.mFrameData.Length != width * height * 3 / 2)
            {
                piplayer.mFrameData = new byte[width * height * 3 / 2];
            }
            if (piplayer.mWidth != width || piplayer.mHeight != height)
            {
                piplayer.mWidth = width;
                piplayer.mHeight = height;
                Debug.LogError(width + "   ####:" + height);
            }

            // Only the first frame of a stream lands here, since Deinit clears the buffer; it
            // fixes the frame type and raises the first-frame event.
            if (piplayer.mFrameData == null)
            {
                piplayer.mFrameData = new byte[width * height * 3 / 2];
                piplayer.isFirstFrame = true;
                piplayer.mFrameType = frameType;
                ATrace.Log("PiMediaPlayerCtrl frameType：" + frameType);
            }

            if (piplayer.IsPlaying())
            {
                // Copies width*height*3/2 bytes, e.g. 1382400 for 1280x720, and only while the
                // player reports running.
                Marshal.Copy(pFrameData, piplayer.mFrameData, 0, width * height * 3 / 2);
                piplayer.mListFrame.Enqueue(piplayer.mFrameData);
            }


            if (piplayer.isFirstFrame)
            {
                piplayer.isFirstFrame = false;
                // Overwrites any code still pending, so Update sees the first-frame event next.
                mErrorCode = (int)PIRecErrorCode.PI_REC_FIRST_VIDEO_FRAME_COMPLETED;
            }
        }
    }

    #endregion

    #endregion
}
