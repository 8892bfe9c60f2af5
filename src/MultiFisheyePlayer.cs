/*
 * Plays a network video stream through the native StreamReceiver library and feeds its video,
 * audio and metadata into Unity. Play checks the native state and calls InitPlay, which hands the
 * library a set of static callbacks. Those callbacks run on native threads, so most of them only
 * enqueue closures on mActionList; Update drains that queue under the same lock on the main
 * thread, where textures, materials and the pano mesh can be touched. Update also issues the
 * plugin render event while mIsRender is set, and retries InitPlay after Replay. Stream metadata
 * lands in public static fields that other code reads, and OnAudioFilterRead hands Unity's audio
 * buffer to the library.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using AOT;
using System.Collections.Generic;
using System;
using System.Text;
using System.Globalization;
using _Script;

/// <summary>
/// Awake stores this AudioSource in mAudioSource and OnAudioConfigurationChanged calls Play on it,
/// so the attribute keeps that component present.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MultiFisheyePlayer : MonoBehaviour
{
    /// <summary>
    /// Every DllImport below resolves against this library name.
    /// </summary>
    public const string dllName = "StreamReceiver";

    /// <summary>
    /// OnReveiverParam calls this directly on the native thread with the raw parameter text, or
    /// with null when the native pointer was zero, so it must be assigned before a stream delivers
    /// parameters.
    /// </summary>
    public static OnReveiveParams onReveiveParams;
	public GameObject mLogoObj;

    public static AudioSource mAudioSource;
    private float mLastConnectingTime = 0;
    /// <summary>
    /// UpdateSecond uses this as the start of a no-decoding period and calls InitPlay again once
    /// more than 10 seconds have passed.
    /// </summary>
    private float mLastDecodingTime = 0;
    /// <summary>
    /// Update refreshes this every frame while no retry is pending, so the first retry after Replay
    /// comes about 10 seconds later rather than at once.
    /// </summary>
    private float mTryReplayeTime = 0;
    static private string mUrl;
    static private int mBufferTime;
    static private bool mTryHWDecode;
    /// <summary>
    /// Both audio fields are stored by ResetAudioConfiguration so that a later device change can
    /// apply the stream's configuration again.
    /// </summary>
    private int mAudioSampleRate;
    private int mAudioSpeakerMode;
    public static VideoStitchMode mVideoStitchMode;
    /// <summary>
    /// Replay sets this flag; RefreshPano and OnDisable clear it.
    /// </summary>
    public static bool mIsTryReplay = false;
    /// <summary>
    /// Update sets this to false when it fires OnReplay, and only RefreshPano or StopReceiverStream
    /// set it back to true. This limits Update to one retry until parameters arrive or the stream
    /// is stopped.
    /// </summary>
    public static bool mReplay = true;
    /// <summary>
    /// Set by RefreshPano once parameters arrive; it gates both the plugin render event and the
    /// audio copy.
    /// </summary>
    [HideInInspector] public static bool mIsRender = false;
    /// <summary>
    /// OnCommand sets this flag when the flip byte changes, and StopReceiverStream clears it;
    /// mIsFlipYValue holds the requested direction.
    /// </summary>
    [HideInInspector] public static bool mIsFlipY = false;
    [HideInInspector] public static bool mIsFlipYValue = false;
    /// <summary>
    /// Each of these fields uses -1 for "not received"; DecodeDiyData fills them from the custom
    /// data packets.
    /// </summary>
    [HideInInspector] static public int mUnShake = -1;
    [HideInInspector] static public int mInitDirectionAngle = -1;
    [HideInInspector] static public int mCurrentDirectionAngle = -1;
    [HideInInspector] static public int mDirectionAngleValue = -1;
    /// <summary>
    /// float.MinValue marks "no value". mLon and mLat are doubles but hold the float sentinel, so
    /// readers must compare against float.MinValue.
    /// </summary>
    [HideInInspector] static public double mLon = float.MinValue;
    [HideInInspector] static public double mLat = float.MinValue;
    [HideInInspector] static public float mAlt = float.MinValue;
    /// <summary>
    /// Starts at -1, which differs from every byte value, so the first flip command is always
    /// applied.
    /// </summary>
    private static int mLastFlipValue = -1;
    /// <summary>
    /// Holds "H.264" or "H.265" after RefreshPano, and "" after StopReceiverStream.
    /// </summary>
    static private string mDecodeType;

    /// <summary>
    /// Returns the native function pointer that Update passes to GL.IssuePluginEvent.
    /// </summary>
    [DllImport(dllName)]
    private static extern IntPtr GetRenderEventFunc();

    /// <summary>
    /// Receives the URL, the buffer time and the hardware flag together with seven callbacks.
    /// InitPlay ignores the return value.
    /// </summary>
    [DllImport(dllName)]
    private static extern int Init(string url, int bufferTimeMs, bool tryHWDecode,
       OnReveiverParamDelegate onReveiverParamDelegate, OnCreateTextureDelegate onCreateTextureCallback,
        OnAudioConfigDelegate onAudioConfigDelegate, OnWatermarkDelegate onWatermarkDelegate, OnStitchDistanceCallback onStitchDistanceCallback,
        OnStreamEndCallback onStreamEndCallback, OnLogDelegate onLogDelegate);

    [DllImport(dllName)]
    public static extern void Release();

    [DllImport(dllName)]
    public static extern void GetState(out State state , out Error error);

    [DllImport(dllName)]
    public static extern void GetDebugInfo(out int rtmpCount, out int decodedVideoCount, out int decodedAudioCount);

    [DllImport(dllName)]
    public static extern Boolean IsDecoding();

    [DllImport(dllName)]
    public static extern void SetBufferTimeMs(int time);

    /// <summary>
    /// Holds one material per texture index. CreateTexture replaces the slot named by the native
    /// index, so that index must fall in 0..3.
    /// </summary>
    public Material[] mMaterial = new Material[4] { null, null, null, null };

    [DllImport(dllName)]
    public static extern void CopyAudioData(IntPtr data, int size, int channels);

    [DllImport(dllName)]
    public static extern int GetCurrentStreamBitrate();

    [DllImport(dllName)]
    public static extern int GetCurrentVideoCodeId();

    [DllImport(dllName)]
    public static extern int SetTextureIdFromUnity(int index, IntPtr y, IntPtr u, IntPtr v);

    [DllImport(dllName)]
    private static extern void SetOnCommandCallback(OnCommandCallback onCommandCallback);

    [DllImport(dllName)]
    private static extern void SetDiyDataCallback(OnGetDiyDataCallback callback);

    /// <summary>
    /// In stitched mode these hold the stream's frame size; in fisheye mode RefreshPano sets them
    /// to 7680 by 3840.
    /// </summary>
    [HideInInspector] public static int mWidth = 0;
    [HideInInspector] public static int mHeight = 0;
    [HideInInspector] public static string mSN = "";

    public Shader mShaderWindows;
    public Shader mShaderAndroid;

    /// <summary>
    /// These hold the most recently created planes. StopReceiverStream destroys them, and
    /// CreateTexture destroys the textures of any material it replaces.
    /// </summary>
    private static Texture2D mTexY;
    private static Texture2D mTexU;
    private static Texture2D mTexV;

    /// <summary>
    /// Subscribes to audio configuration changes; OnDestroy unsubscribes.
    /// </summary>
    void Awake()
    {
        AudioSettings.OnAudioConfigurationChanged += OnAudioConfigurationChanged;
        mAudioSource = gameObject.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Carries work from native callback threads to Update. Every enqueue and the drain lock on the
    /// queue itself.
    /// </summary>
    private static Queue<Action<MultiFisheyePlayer>> mActionList = new Queue<Action<MultiFisheyePlayer>>();

    /// <summary>
    /// Starts playing only when the native state is STOPED and url is not null; in any other case
    /// it stops the stream, so calling Play on a playing stream stops it. The hardware-decode flag
    /// comes from AppMain's mStreamUseHardDecode, not from the tryHWDecode argument.
    /// </summary>
    static public void Play(string url, int bufferTimeMs = 3000, bool tryHWDecode = false)
    {
        State state;
        Error error;
        GetState(out state,out error);

        if (state == State.STOPED && url != null)
        {
            mUrl = url;
            mBufferTime = bufferTimeMs;
            mTryHWDecode = MonoSingleton<AppMain>.Instance.mStreamUseHardDecode;
            Debug.Log("mStreamUseHardDecode:"+ mTryHWDecode.ToString());
            Debug.Log("Play url:" + url);
            InitPlay();
        }
        else
        {
            StopReceiverStream();
        }
    }

    // Native code keeps calling these, so statics hold the delegates for the program's life and the
    // collector never frees them.
    static readonly OnReveiverParamDelegate sOnReveiverParam = OnReveiverParam;
    static readonly OnCreateTextureDelegate sOnCreateTexture = OnCreateTexture;
    static readonly OnAudioConfigDelegate sOnAudioConfig = OnAudioConfig;
    static readonly OnWatermarkDelegate sOnWatermark = OnWatermark;
    static readonly OnStitchDistanceCallback sOnStitchDistance = OnStitchDistance;
    static readonly OnStreamEndCallback sOnStreamEnd = OnStreamEnd;
    static readonly OnLogDelegate sOnLog = OnLog;
    static readonly OnCommandCallback sOnCommand = OnCommand;
    static readonly OnGetDiyDataCallback sOnGetDiyData = OnGetDiyData;

    /// <summary>
    /// Uses the stored mUrl, mBufferTime and mTryHWDecode, so Play must have run once before
    /// OnReplay or the watchdog call it. The command and custom-data callbacks are registered again
    /// on every call.
    /// </summary>
    static void InitPlay()
    {
        Init(mUrl, mBufferTime, mTryHWDecode, sOnReveiverParam, sOnCreateTexture, sOnAudioConfig, sOnWatermark, sOnStitchDistance, sOnStreamEnd, sOnLog);
        SetOnCommandCallback(sOnCommand);
        SetDiyDataCallback(sOnGetDiyData);
    }

    /// <summary>
    /// Returns "" after a stop, and keeps the previous value when the codec id is neither 7 nor 12.
    /// </summary>
    public static string GetCurrentVideoCodeType()
    {
        return mDecodeType;
    }

    /// <summary>
    /// Destroys the plane textures, resets all stream metadata to its "not received" values and
    /// sets mReplay back to true before calling Release. The materials in mMaterial are left in
    /// place.
    /// </summary>
    public static void StopReceiverStream()
    {
        if (StringExtension.IsNull(mTexY) == false)
        {
            Destroy(mTexY);
        }
        if (StringExtension.IsNull(mTexU) == false)
        {
            Destroy(mTexU);
        }
        if (StringExtension.IsNull(mTexV) == false)
        {
            Destroy(mTexV);
        }
        mDecodeType = "";
        mIsRender = false;
        mIsFlipY = false;
        mLastFlipValue = -1;
        mReplay = true;
        mSN = "";
        mUnShake = -1;
        mInitDirectionAngle = -1;
        mCurrentDirectionAngle = -1;
        mDirectionAngleValue = -1;
        mLat = float.MinValue;
        mLon = float.MinValue;
        mAlt = float.MinValue;
        Release();
    }

    /// <summary>
    /// Stops the replay retry in Update while the component is disabled.
    /// </summary>
    void OnDisable()
    {
        mIsTryReplay = false;
    }
    public static VideoStitchMode GetVideoStitchMode()
    {
        return mVideoStitchMode;
    }

    // Update is called once per frame
    void Update()
    {

        if (mIsRender)
        {
            // The event id is passed to the library unchanged; the native render function decides
            // what it means.
            GL.IssuePluginEvent(GetRenderEventFunc(), 179522773);
        }

        // The lock is held while the actions run. A native callback that enqueues during the drain
        // waits until the drain finishes, and each action runs on the main thread, where Unity
        // objects may be created.
        lock (mActionList)
        {
            while (mActionList.Count > 0)
            {
                mActionList.Dequeue().Invoke(this);
            }
        }


        // Replay at t=100 leaves mTryReplayeTime near 100, so OnReplay fires on the first frame
        // after t=110. At t=120 the interval passes again, but mReplay is still false, so nothing
        // more happens until it is reset.
        if (mIsTryReplay)
        {
            if (Time.time - mTryReplayeTime > 10)
            {
                mTryReplayeTime = Time.time;

                if (mReplay)
                {
                    mReplay = false;
                    OnReplay();
                }

            }
        }
        else
        {
            mTryReplayeTime = Time.time;
        }

    }

    /// <summary>
    /// Acts as a watchdog. While the native state is PLAYING but IsDecoding stays false for more
    /// than 10 seconds, it calls InitPlay and restarts the timer. Active decoding or any other
    /// state only moves the timer forward.
    /// </summary>
    void UpdateSecond()
    {
        State state;
        Error error;
        GetState(out state,out error);
        if (state == State.PLAYING)
        {
            if (!IsDecoding())
            {
                if (Time.time - mLastDecodingTime > 10)
                {
                    Debug.Log("decoding time is too long, replay");
                    mLastDecodingTime = Time.time;
                    InitPlay();
                }
            }
            else
            {
                mLastDecodingTime = Time.time;
            }
        }
        else
        {
            mLastDecodingTime = Time.time;
        }
    }

    /// <summary>
    /// Runs InitPlay again with the stored parameters.
    /// </summary>
    static public void OnReplay()
    {
        Debug.Log("OnReplay init Time:" + DateTime.Now);
        InitPlay();
    }
    /// <summary>
    /// Clears the metadata, releases the native receiver and arms the retry loop in Update. Unlike
    /// StopReceiverStream, it leaves the textures, mIsRender and mDecodeType as they are.
    /// </summary>
    public static void Replay()
    {
        mSN = "";
        mUnShake = -1;
        mInitDirectionAngle = -1;
        mCurrentDirectionAngle = -1;
        mDirectionAngleValue = -1;
        mLat = float.MinValue;
        mLon = float.MinValue;
        mAlt = float.MinValue;
        Release();
        mIsTryReplay = true;
    }
    void OnDestroy()
    {
        AudioSettings.OnAudioConfigurationChanged -= OnAudioConfigurationChanged;
        StopReceiverStream();
    }

    /// <summary>
    /// Runs on the main thread through the queue. It disposes of the old material and textures at
    /// this index, then builds a new material from the shader for the current platform. On
    /// non-Android platforms, software decoding enables the _MainTexVOn keyword.
    /// </summary>
    void CreateTexture(int index, int width, int height, bool isHardware, IntPtr y, IntPtr u, IntPtr v)
    {
        if (mMaterial[index])
        {
            Destroy(mMaterial[index].mainTexture);
            if (mMaterial[index].HasProperty("_MainTexU"))
            {
                Destroy(mMaterial[index].GetTexture("_MainTexU"));
            }
            if (mMaterial[index].HasProperty("_MainTexV"))
            {
                Destroy(mMaterial[index].GetTexture("_MainTexV"));
            }
            Destroy(mMaterial[index]);
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            mMaterial[index] = new Material(mShaderAndroid);
        }
        else
        {
            mMaterial[index] = new Material(mShaderWindows);
            if (isHardware == false)
            {
                mMaterial[index].EnableKeyword("_MainTexVOn");
            }
        }

        // With the same base queue, the offsets give the order 2 (-3), 3 (-2), 1 (-1) and 0
        // (unchanged), so the materials draw in that order.
        if (index == 1)
        {
            mMaterial[index].renderQueue = mMaterial[index].renderQueue - 1;
        }
        else if (index == 2)
        {
            mMaterial[index].renderQueue = mMaterial[index].renderQueue - 3;
        }
        else if (index == 3)
        {
            mMaterial[index].renderQueue = mMaterial[index].renderQueue-2;
        }
        // Y wraps a native handle at full size as ARGB32. U and V use half the width and height in
        // integer division, so 3840x1920 gives 1920x960, and an odd width of 3841 gives 1920.
        if (y != IntPtr.Zero)
        {
            mTexY = Texture2D.CreateExternalTexture(width, height, TextureFormat.ARGB32, false, false, y);
            mTexY.filterMode = FilterMode.Trilinear;
            mMaterial[index].mainTexture = mTexY;
        }

        if (u != IntPtr.Zero)
        {
            mTexU = Texture2D.CreateExternalTexture(width / 2, height / 2, TextureFormat.R8, false, false, u);
            mTexU.filterMode = FilterMode.Trilinear;
            mMaterial[index].SetTexture("_MainTexU", mTexU);
        }

        if (v != IntPtr.Zero)
        {
            mTexV = Texture2D.CreateExternalTexture(width / 2, height / 2, TextureFormat.R8, false, false, v);
            mTexV.filterMode = FilterMode.Trilinear;
            mMaterial[index].SetTexture("_MainTexV", mTexV);
        }
        MakePano.getSingle().RefreshMaterial();
        Debug.Log("CreateTexture index:" + index + " " + width + " " + height);

    }


    /// <summary>
    /// A null or empty param means a stitched pano at the stream's own size. Otherwise fisheye mode
    /// takes distance as the field of view, along with the logo size and model, and uses a fixed
    /// 7680x3840. After the mesh is regenerated, the flags stop the retry loop, start rendering and
    /// re-arm mReplay.
    /// </summary>
    void RefreshPano(string param, float distance, string sn, float logoSize, int width, int height , string model, bool isFocusArea)
    {
        if (StringExtension.IsNullOrEmpty(param))
        {
            //stitched pano
            mVideoStitchMode = VideoStitchMode.STITCHED;
            MakePano.getSingle().SetIsStitched(true);
            MakePano.getSingle().SetIsFocusArea(isFocusArea);
            MakePano.getSingle().SetLogoBuffer(null);
            mWidth = width;
            mHeight = height;
        }
        else
        {
            mVideoStitchMode = VideoStitchMode.FISHEYE;
            MakePano.getSingle().SetIsStitched(false);
            MakePano.getSingle().SetParem(param);
            MakePano.getSingle().SetFov(distance);
            MakePano.getSingle().SetLogoSize(logoSize);
            MakePano.getSingle().SetPilotType(model);
            mWidth = 7680;
            mHeight = 3840;
        }
        MakePano.getSingle().GenerateMesh();
        // Only codec ids 7 and 12 are mapped; any other id leaves mDecodeType unchanged.
        int codeId = GetCurrentVideoCodeId();
        if (codeId == 7)
        {
            mDecodeType = "H.264";
        }
        else if (codeId == 12)
        {
            mDecodeType = "H.265";
        }
        mIsTryReplay = false;
        mIsRender = true;
        mReplay = true;
        // The 8k view's raw position is updated only when MakePano is not in sphere mode.
        if (MakePano.getSingle().GetIsSphere() == false)
        {
            MonoSingleton<PiPanoView_8k>.Instance.UpdatePositionRaw();
		}
	}

	/// <summary>
	/// Runs on the main thread when the native side reports a new stitch distance, and rebuilds the
	/// mesh with it as the field of view.
	/// </summary>
	void StitchDistanceChange(float distance)
	{
		MakePano.getSingle ().SetFov (distance);
		MakePano.getSingle ().GenerateMesh ();
	}

	/// <summary>
	/// Hands the watermark bytes to MakePano; RefreshPano in stitched mode clears them with null.
	/// </summary>
	void CreateLogo(byte[] buffer)
	{
		MakePano.getSingle ().SetLogoBuffer (buffer);
    }

	void StreamEnd(bool isPause)
	{
	}

	/// <summary>
	/// Runs on a native thread and writes the statics directly, without the queue. It needs at
	/// least 3 bytes: {1, x, 1} sets the flip value to true, repeating it does nothing, and {1, x,
	/// 0} later sets it to false.
	/// </summary>
	[MonoPInvokeCallback(typeof(OnCommandCallback))]
    static void OnCommand(IntPtr bufferPtr, int bufferSize)
    {
        if (bufferPtr == IntPtr.Zero || bufferSize <= 0)
        {
            return;
        }
        Byte[] buffer = new Byte[bufferSize];
        Marshal.Copy(bufferPtr, buffer, 0, bufferSize);
        if (buffer.Length > 2)
        {
            if (buffer[0] == 1 &&mLastFlipValue != buffer[2] )
            {
                mLastFlipValue = buffer[2];
                mIsFlipY = true;
                mIsFlipYValue = buffer[2] == 1 ?true :false ;
            }
         }
    }

    /// <summary>
    /// Resets the current angle and position first, so any value missing from this packet reads as
    /// not received. The serial, unshake and initial angle keep their values from earlier packets.
    /// </summary>
    [MonoPInvokeCallback(typeof(OnGetDiyDataCallback))]
    private static void OnGetDiyData(IntPtr bufferPtr, int bufferSize)
    {
        mCurrentDirectionAngle = -1;
        mLat = float.MinValue;
        mLon = float.MinValue;
        mAlt = float.MinValue;
        if (bufferPtr == IntPtr.Zero || bufferSize <= 0)
        {
            return;
        }
        Byte[] buffer = new Byte[bufferSize];
        Marshal.Copy(bufferPtr, buffer, 0, bufferSize);
        DecodeDiyData(buffer, 0 , false);
    }

    /// <summary>
    /// Parses key, length, value records, with one byte each for key and length. Key 0 or an
    /// unknown key ends the parse. Keys 3 to 9 fill the serial, unshake, initial angle, current
    /// angle, longitude, latitude and altitude; keys 5 to 9 hold ASCII numbers. For example,
    /// {3,2,'A','B',0,0} sets mSN to "AB" and then stops at key 0.
    /// </summary>
    private static void DecodeDiyData(Byte[] buffer,int index , bool isEnd)
    {
        if (buffer == null || buffer.Length == 0)
        {
            return;
        }
        while (!isEnd && index >= 0 && index < buffer.Length)
        {
            try
            {
                // A record header needs two bytes; a single trailing byte ends the parse.
                if (index + 1 >= buffer.Length)
                {
                    return;
                }
                int key = ObjectExtension.ConvertTo<int>(buffer[index]);
                index++;
                int length = ObjectExtension.ConvertTo<int>(buffer[index]);
                index++;
                // Rejects a length that runs past the buffer end. For example, a length byte of 5
                // with index 2 in a 6-byte buffer returns, because only 4 bytes remain.
                if (length < 0 || length > buffer.Length - index)
                {
                    return;
                }
                switch (key)
                {
                    case 0:
                        isEnd = true; break;
                    case 3:
                        mSN = System.Text.Encoding.ASCII.GetString(buffer, index, length);
                        index += length;
                        break;
                    case 4:
                        // Only the first value byte is read, but index skips the whole length. A
                        // zero length ends the parse.
                        if (length > 0)
                        {
                            mUnShake = ObjectExtension.ConvertTo<int>(buffer[index]);
                        }
                        else
                        {
                            return;
                        }
                        index += length;
                        break;
                    case 5:
                        // An empty text skips the assignment, so the field keeps its earlier value
                        // or the reset from OnGetDiyData.
                        if (!StringExtension.IsNullOrEmpty(System.Text.Encoding.ASCII.GetString(buffer, index, length)))
                        {
                            mInitDirectionAngle = StringExtension.ToInt(System.Text.Encoding.ASCII.GetString(buffer, index, length));
                        }
                        index += length;
                        break;
                    case 6:

                        if (!StringExtension.IsNullOrEmpty(System.Text.Encoding.ASCII.GetString(buffer, index, length)))
                        {
                            mCurrentDirectionAngle = StringExtension.ToInt(System.Text.Encoding.ASCII.GetString(buffer, index, length));
                        }
                        index += length;
                        break;
                    case 7:
                        if (!StringExtension.IsNullOrEmpty(System.Text.Encoding.ASCII.GetString(buffer, index, length)))
                        {
                            mLon = StringExtension.ToFloat(System.Text.Encoding.ASCII.GetString(buffer, index, length));
                        }
                        index += length;
                        break;
                    case 8:
                        if (!StringExtension.IsNullOrEmpty(System.Text.Encoding.ASCII.GetString(buffer, index, length)))
                        {
                            mLat = StringExtension.ToFloat(System.Text.Encoding.ASCII.GetString(buffer, index, length));
                        }
                        index += length;
                        break;
                    case 9:
                        if (!StringExtension.IsNullOrEmpty(System.Text.Encoding.ASCII.GetString(buffer, index, length)))
                        {
                            mAlt = StringExtension.ToFloat(System.Text.Encoding.ASCII.GetString(buffer, index, length));
                        }
                        index += length;
                        break;
                    default:
                        isEnd = true; break;
                }
            }
            catch (System.Exception e)
            {
                // Fields set before the exception keep their values.
                isEnd = true;
                Debug.Log("DecodeDiyData Exception:" + e.ToString());
            }
        }
    }

    /// <summary>
    /// Shift binds tighter than &amp;, so this returns the given bit: value 6 with bit 1 gives
    /// (6&gt;&gt;1)&amp;1, which is 1.
    /// </summary>
    static int getIntegerSomeBit(int value, int bit)
    {
        return value >> bit & 1;
    }

    /// <summary>
    /// Runs on a native thread and parses newline-separated key=value lines, taking everything
    /// after the first '='. Numbers parse with the invariant culture, and a failed parse leaves 0.
    /// focus_area counts only when a line starts with "focus_area=1". A zero pointer leaves
    /// stitchParam null, so RefreshPano picks stitched mode.
    /// </summary>
    [MonoPInvokeCallback(typeof(OnReveiverParamDelegate))]
    static void OnReveiverParam(IntPtr bufferPtr, int bufferSize, int videoCount, int width, int height)
    {
        string strBuffer = null;
        string stitchParam =null;
        float stitchDistance = 0;
        string sn = null;
        float logoSize = 0;
        string model = null;
        bool isFocusArea = false;
        if (bufferPtr != IntPtr.Zero)
        {
            Byte[] buffer = new Byte[bufferSize];
            Marshal.Copy(bufferPtr, buffer, 0, bufferSize);
            strBuffer = Encoding.ASCII.GetString(buffer, 0, bufferSize);
            var param = strBuffer.Split('\n');

            foreach (string item in param)
            {
                if (item.StartsWith("param="))
                {
                    stitchParam = item.Substring(item.IndexOf("=") + 1);
                }
                else if (item.StartsWith("stitch_distance="))
                {
                    Single.TryParse(item.Substring(item.IndexOf("=") + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out stitchDistance);
                }
                else if (item.StartsWith("sn="))
                {
                    sn = item.Substring(item.IndexOf("=") + 1);
                }
                else if (item.StartsWith("logo_size="))
                {
                    Single.TryParse(item.Substring(item.IndexOf("=") + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out logoSize);
                }
                else if (item.StartsWith("model="))
                {
                    model = item.Substring(item.IndexOf("=") + 1);
                }
                else if (item.StartsWith("focus_area=1"))
                {
                    isFocusArea = true;
                }
            }
        }

		// The closure captures the parsed locals, so RefreshPano sees these values later on the
		// main thread.
		lock (mActionList)
        {
			mActionList.Enqueue(delegate (MultiFisheyePlayer player)
			{
				player.RefreshPano(stitchParam, stitchDistance, sn, logoSize, width, height , model , isFocusArea);
			});
		}
		onReveiveParams(strBuffer);
    }

	/// <summary>
	/// Copies the logo bytes into a managed array before queuing, so the closure holds its own
	/// bytes instead of the native pointer.
	/// </summary>
	[MonoPInvokeCallback(typeof(OnWatermarkDelegate))]
	static void OnWatermark(IntPtr bufferPtr, int bufferSize)
	{
		Debug.Log ("OnWatermark size: "+ bufferSize);
		Byte[] buffer = new Byte[bufferSize ];
		Marshal.Copy(bufferPtr, buffer, 0, bufferSize);

		lock (mActionList)
		{
			mActionList.Enqueue(delegate (MultiFisheyePlayer player)
			{
				player.CreateLogo(buffer);
			});
		}
	}
	
	/// <summary>
	/// Queues the raw native handles, so the textures are created on the main thread.
	/// </summary>
	[MonoPInvokeCallback(typeof(OnCreateTextureDelegate))]
    static void OnCreateTexture(int index, int width, int height, bool isHardware, IntPtr y, IntPtr u, IntPtr v)
    {
        lock (mActionList)
        {
            mActionList.Enqueue(delegate (MultiFisheyePlayer player)
            {
                player.CreateTexture(index, width, height, isHardware, y, u, v);
            });
        }
    }

    /// <summary>
    /// Queues the new audio settings, so ResetAudioConfiguration applies them on the main thread.
    /// </summary>
    [MonoPInvokeCallback(typeof(OnAudioConfigDelegate))]
    static void OnAudioConfig(int sampleRate, int mode)
    {
        Debug.LogFormat("OnAudioConfig sampleRate[{0}] mode[{1}]", sampleRate, mode);
        lock (mActionList)
        {
            mActionList.Enqueue(delegate (MultiFisheyePlayer player)
            {
                player.ResetAudioConfiguration(sampleRate, mode);
            });
        }
    }

    /// <summary>
    /// Drops negative distances; only values of 0 or more reach StitchDistanceChange.
    /// </summary>
    [MonoPInvokeCallback(typeof(OnStitchDistanceCallback))]
    static void OnStitchDistance(float distance)
    {
        Debug.LogFormat("OnStitchDistance distance[{0}]", distance);
        if (distance >= 0)
        {
			lock (mActionList)
			{
				mActionList.Enqueue(delegate (MultiFisheyePlayer player)
				{
					player.StitchDistanceChange(distance);
				});
			}
		}
    }

	/// <summary>
	/// Queues StreamEnd with the pause flag, so it runs on the main thread.
	/// </summary>
	[MonoPInvokeCallback(typeof(OnStreamEndCallback))]
	static void OnStreamEnd(bool isPause)
	{
		lock (mActionList)
		{
			mActionList.Enqueue(delegate (MultiFisheyePlayer player)
				{
					player.StreamEnd(isPause);
				});
		}
	}
	/// <summary>
	/// Reads the message as an ANSI string. Level 0 logs as info, level 1 as a warning, and any
	/// other level as an error.
	/// </summary>
	[MonoPInvokeCallback(typeof(OnLogDelegate))]
    static private void OnLog(int logLevel, IntPtr strPtr)
    {
        string str = Marshal.PtrToStringAnsi(strPtr);
        if (logLevel == 0)
        {
            Debug.Log(str);
        }
        else if (logLevel == 1)
        {
            Debug.LogWarning(str);
        }
        else
        {
            Debug.LogError(str);
        }
    }

    /// <summary>
    /// On a device change it applies the stream's stored configuration again. In every case it then
    /// calls Play, so the source plays under the new configuration.
    /// </summary>
    void OnAudioConfigurationChanged(bool deviceWasChanged)
    {
        if (deviceWasChanged)
        {
            ResetAudioConfiguration(mAudioSampleRate, mAudioSpeakerMode);
        }
        GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// Stores the values for later device changes. Mode 1 selects mono and any other mode selects
    /// stereo, so mode 2 gives stereo.
    /// </summary>
    void ResetAudioConfiguration(int sampleRate, int speakerMode)
    {
        mAudioSampleRate = sampleRate;
        mAudioSpeakerMode = speakerMode;

        AudioConfiguration config = AudioSettings.GetConfiguration();
        config.sampleRate = sampleRate;
        if (speakerMode == 1)
        {
            config.speakerMode = AudioSpeakerMode.Mono;
        }
        else
        {
            config.speakerMode = AudioSpeakerMode.Stereo;
        }
        AudioSettings.Reset(config);
    }

    /// <summary>
    /// Runs on Unity's audio thread. It pins the buffer and passes the interleaved sample count,
    /// frames times channels, so 1024 stereo frames give 2048. The copy happens only while
    /// mIsRender is true.
    /// </summary>
    unsafe void OnAudioFilterRead(float[] data, int channels)
    {
        if (mIsRender)
        {
            fixed (float* p = &data[0])
            {
                CopyAudioData((IntPtr)p, data.Length, channels);
            }
        }
    }


    /// <summary>
    /// These names are the states GetState reports through its out parameter.
    /// </summary>
    public enum State
    {
        STOPED,
        CONNECTING,
        PLAYING,
    }

    /// <summary>
    /// Error codes that GetState reports alongside the state; NONE is 0 and every other code is
    /// negative.
    /// </summary>
    public enum Error
    {
        NONE = 0,
        RTMP_READ_DONE = -1,
        RTMP_ERROR_OPEN_ALLOC = -2,
        RTMP_ERROR_OPEN_CONNECT_STREAM = -3,
        RTMP_ERROR_UNKNOWN_RTMP_OPTION = -4,
        RTMP_ERROR_UNKNOWN_RTMP_AMF_TYPE = -5,
        RTMP_ERROR_DNS_NOT_REACHABLE = -6,
        RTMP_ERROR_SOCKET_CONNECT_FAIL = -7,
        RTMP_ERROR_SOCKS_NEGOTIATION_FAIL = -8,
        RTMP_ERROR_SOCKET_CREATE_FAIL = -9,
        RTMP_ERROR_NO_SSL_TLS_SUPP = -10,
        RTMP_ERROR_HANDSHAKE_CONNECT_FAIL = -11,
        RTMP_ERROR_HANDSHAKE_FAIL = -12,
        RTMP_ERROR_CONNECT_FAIL = -13,
        RTMP_ERROR_CONNECTION_LOST = -14,
        RTMP_ERROR_KEYFRAME_TS_MISMATCH = -15,
        RTMP_ERROR_READ_CORRUPT_STREAM = -16,
        RTMP_ERROR_MEM_ALLOC_FAIL = -17,
        RTMP_ERROR_STREAM_BAD_DATASIZE = -18,
        RTMP_ERROR_PACKET_TOO_SMALL = -19,
        RTMP_ERROR_SEND_PACKET_FAIL = -20,
        RTMP_ERROR_AMF_ENCODE_FAIL = -21,
        RTMP_ERROR_URL_MISSING_PROTOCOL = -22,
        RTMP_ERROR_URL_MISSING_HOSTNAME = -23,
        RTMP_ERROR_URL_INCORRECT_PORT = -24,
        RTMP_ERROR_IGNORED = -25,
        RTMP_ERROR_GENERIC = -26,
        RTMP_ERROR_SANITY_FAIL = -27,
        RTMP_ERROR_STREAM_END = -28,
    };

    /// <summary>
    /// These delegate signatures must match what the native library calls; the static fields above
    /// keep the instances passed to it.
    /// </summary>
    delegate void OnReveiverParamDelegate(IntPtr bufferPtr, int bufferSize, int videoCount, int width, int height);

	private delegate void OnWatermarkDelegate(IntPtr bufferPtr, int bufferSize);

    delegate void OnCreateTextureDelegate(int index , int width, int height, bool isHardware , IntPtr y, IntPtr u, IntPtr v);

    delegate void OnAudioConfigDelegate(int sampleRate, int mode);

    delegate void OnStitchDistanceCallback(float distance);

    private delegate void OnCommandCallback(IntPtr bufferPtr, int bufferSize);

    private delegate void OnGetDiyDataCallback(IntPtr bufferPtr, int bufferSize);

    delegate void OnLogDelegate(int logLevel, IntPtr strPtr);

	private delegate void OnStreamEndCallback(bool isPause);

	/// <summary>
	/// Stays NONE until RefreshPano picks STITCHED or FISHEYE.
	/// </summary>
	public enum VideoStitchMode
    {
        NONE,
        STITCHED,
        FISHEYE,
    }
    /// <summary>
    /// Signature of the onReveiveParams handler, which receives the raw parameter text.
    /// </summary>
    public delegate void OnReveiveParams(string paramStr);

}
