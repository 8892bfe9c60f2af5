/*
 * Plays a media URL through the native player wrapped by UNJniDecoder and shows each decoded frame
 * as three single-channel YUV plane textures on the pano view. Load starts TryStartStream, which
 * creates the native player with this object's GCHandle as the callback context and retries
 * creation for up to eight seconds. The native callbacks CB_Decode and CB_State only copy frame
 * bytes into mFrameData, queue an entry and post a code in the static mErrorCode. Process runs
 * each frame: it turns those codes into first-frame, end-of-stream and error events, and schedules
 * CallPluginAtEndOfFrames, which splits the latest frame into planes and uploads them. Deinit
 * stops the player, frees the handle and resets the per-stream fields and textures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.InteropServices;
using System.IO;
using AOT;
using CoreFramework;
using HardwareInterface.PIPlayer;

public class PiMediaPlayerCtrl : PlayerDecoderBase
{
	/// <summary>
	/// Compared with the value from GetCurrentState; numbering starts at 0, so RUNNING is 1 and
	/// STOPPED is 2.
	/// </summary>
	enum PIRecState  
	{  
		PI_REC_STATE_NOT_READY = 0,  
		PI_REC_STATE_RUNNING,  
		PI_REC_STATE_STOPPED,   
		PI_REC_STATE_FINISHING, 
		PI_REC_STATE_PAUSED, 
	};  
  
	/// <summary>
	/// Negative values are failures, 0 is success, and 100 and 101 are events; the callbacks post
	/// them in mErrorCode and Process acts on them.
	/// </summary>
	enum PIRecErrorCode  
	{  
		PI_REC_ERR_FAILED                     = -1, 
		PI_REC_ERR_CANNOT_CONNECT             = -2, 
		PI_REC_ERR_NOT_MORE_INPUT_DATA        = -3, 
		PI_REC_ERR_NOT_FIND_AUDIO_STREAM      = -4, 
		PI_REC_ERR_NOT_FIND_VIDEO_STREAM      = -5, 
		PI_REC_ERR_CREATE_AUDIO_DECODER       = -6, 
		PI_REC_ERR_CREATE_VIDEO_DECODER       = -7, 
		PI_REC_ERR_CREATE_AUDIO_RENDER        = -8, 
		PI_REC_ERR_END_OF_STREAM              = -9, 
		PI_REC_ERR_INVALID_PARAMS             = -10,
		PI_REC_ERR_DISCONNECT                 = -11,       
		PI_REC_ERR_INVALID_FUNCC_CALL         = -12,  
		PI_REC_ERR_SEEK_FAILED 			= -13,
		PI_REC_ERR_VIDEO_DECODER_NOT_SUPPORT = -14,

		PI_REC_OK = 0,

		PI_REC_FIRST_VIDEO_FRAME_COMPLETED = 100,  
		PI_REC_ARRIVE_END_OF_STREAM   = 101
	};  

	private int mVideoCodeType = -1;
	
	/// <summary>
	/// Process uploads frames only once this is PI_REC_OK, so it starts at a failure code and
	/// Deinit restores that code.
	/// </summary>
	private int mCreateResult = (int)PIRecErrorCode.PI_REC_ERR_CANNOT_CONNECT; 

	/// <summary>
	/// Kept in fields so the delegates stay reachable while the native player holds them; the
	/// constructor fills _state and _decode, and the other three are still null when passed to
	/// MediaPlayer_Create.
	/// </summary>
	private UNJniDecoder.stateCallBack _state;         
	private UNJniDecoder.decodeCallBack _decode;          
	private UNJniDecoder.mediaAudioDecodeCallback _audioDecode;
	private UNJniDecoder.piReceiveStreamLastPtsCallback _streamLastPts;
	private UNJniDecoder.mediaGetSeiDataCallback _getSeiData;
	
	private string mUrl = "";

	private int mWidth = 0;
	private int mHeight = 0;
	private double mFramerate = 0;
	private int mLastWidth = 0;
	private int mLastHeight = 0;
	/// <summary>
	/// Layout of the first frame: 0 selects the planar split and 3 the interleaved split, and any
	/// other value uploads nothing; -1 means no frame yet.
	/// </summary>
	private int mFrameType = -1;

	/// <summary>
	/// Queue entry; CB_Decode enqueues one per frame and CallPluginAtEndOfFrames dequeues one per
	/// upload and takes its timestamp.
	/// </summary>
	class FrameData{
		public byte[] mdata;
		public int mTimestamp;
	}

	Queue<FrameData> mListFrame = new Queue<FrameData>();
	/// <summary>
	/// Every queued entry refers to this one object, so all of them carry the latest frame's
	/// timestamp.
	/// </summary>
	FrameData mFD = new FrameData();

	/// <summary>
	/// Static so the static callbacks can post to it; zero means nothing pending, and a newer code
	/// overwrites one Process has not yet read.
	/// </summary>
	private static int mErrorCode = 0;

	private Coroutine _TryingCoroutine = null;
	/// <summary>
	/// Set by SetSeekBarValue and cleared by the next non-empty frame in CB_Decode; while set,
	/// further seeks are ignored.
	/// </summary>
	private static bool mIsSeeking = false;

	int state = (int)PIRecState.PI_REC_STATE_NOT_READY;
	System.IntPtr outPlayer = System.IntPtr.Zero;
	// The callback context handed to the native player; Deinit frees it once the player is stopped.
	GCHandle mHandle;
	/// <summary>
	/// One-second timer; null until TryStartStream runs, and Process does nothing while it is null.
	/// </summary>
	CrudeElapsedTimer _FramerateTimer = null;

	public override DecoderManager.ENUMDECODERSTATE _DecoderState    {
		get { return DecoderManager.ENUMDECODERSTATE.EDS_STREAM_FROM_FILE; }
	}

	public PiMediaPlayerCtrl(){
		_state = new UNJniDecoder.stateCallBack(CB_State); 
		_decode = new UNJniDecoder.decodeCallBack(CB_Decode); 
	}

	//----------------------------------------------
	public override void Init( params object[] paramarr )
	{
		base.Init();
	}

	public override void Deinit()
	{
		base.Deinit();
		UNJniDecoder.MediaPlayer_Stop(outPlayer);
		if(mHandle.IsAllocated) mHandle.Free();
		ATrace.Log("PiMediaPlayerCtrl Deinit");


		// The pano view is kept when switching to a previous or next file and hidden otherwise.
		if(!PiPlayerService.mInstance.mIsPreOrNextFile)
		{
			MonoSingleton<PIPanoView>.Instance.Hide();
		}


		//----------------------------------
		if(_TryingCoroutine != null)
		{
			MonoSingleton<TimerManager>.Instance.StopCoroutine(_TryingCoroutine);
			_TryingCoroutine = null;
		}
		_FirstFrameReady = false;

		isFirstFrame = false;

		// With the last size at 0, the next stream's first size always rebuilds the textures.
		mLastHeight = 0;
		mLastWidth = 0;
		mWidth  = 0;
		mHeight  = 0;
		mErrorCode = 0;
		mCreateResult = (int)PIRecErrorCode.PI_REC_ERR_CANNOT_CONNECT;
		// A null buffer makes CB_Decode treat the next frame as the first again and take its frame
		// type.
		mFrameData = null;
		mFrameType = -1;

		dataU = null;
		dataV = null;

		outPlayer = System.IntPtr.Zero;
		mUrl = "";
		VideoDuration = 0;
		mIsSeeking = false;
 
        // The textures are static, so they are destroyed here and later rebuilt by
        // CreatYUVTexture.
        if (texY)
        {
            GameObject.Destroy(texY);
            texY = null;
        }
		if (texU)
        {
            GameObject.Destroy(texU);
            texU = null;
        }
		if (texV)
        {
            GameObject.Destroy(texV);
            texV = null;
        }
	}

	//----------------------------------------------
	public override void Load(string url, bool autoPlay = true)
	{
		_FirstFrameReady = false;
		// _TryingCoroutine is cleared only in Deinit, so a second Load before Deinit does nothing.
		if(_TryingCoroutine == null)
		{
			_TryingCoroutine = MonoSingleton<TimerManager>.Instance.StartCoroutine(TryStartStream(url));
		}
	}


	//尝试播放
	IEnumerator TryStartStream(string url)
	{
		mListFrame.Clear();
		mFrameCount = 0;
		yield return new WaitForSeconds(0.1f);
		if(url != null)
		{
			_FramerateTimer = new CrudeElapsedTimer(1.0f); 
			outPlayer = new System.IntPtr(0);            
			mUrl = url;
			// One first attempt plus up to 8 more a second apart; if all fail, retrytime counts 7
			// down to 0, and at 0 mErrorCode becomes PI_REC_ERR_FAILED, which Process reports
			// through OnPlayerError.
			int retrytime = 8;
			int timeOut = 5000;

			System.IntPtr pContext = new System.IntPtr();
			// The handle is the callback context that CB_Decode turns back into this object.
			GCHandle handle = GCHandle.Alloc(this);
			mHandle = handle;
			Debug.Log("TryStartStream mUseHardDecode:" + MonoSingleton<AppMain>.Instance.mUseHardDecode.ToString());

			mCreateResult = UNJniDecoder.MediaPlayer_Create(out outPlayer, url, timeOut, _state, pContext, _decode, _audioDecode, _streamLastPts, _getSeiData, System.IntPtr.Zero, (System.IntPtr)handle, false, 0, false, false); 
			ATrace.Log("TryStartStream RET:" + mCreateResult + "____url:" + url);
			while (mCreateResult < 0 && retrytime>0) 
			{
				yield return new WaitForSeconds(1.0f); 
				retrytime--;
				state = GetCurrentState();
				ATrace.Log("TryStartStream RET2:" + mCreateResult + "____retrytime:" + retrytime + "+++++stste:" + state);
				// Creation is retried only while the native state shows no running player, -1
				// included; otherwise the loop waits another second with the old result.
				if ( state == (int)PIRecState.PI_REC_STATE_NOT_READY 
	                || state == (int)PIRecState.PI_REC_STATE_STOPPED 
	                || state == -1 ) 
				{
					mCreateResult = UNJniDecoder.MediaPlayer_Create(out outPlayer, url, timeOut, _state, pContext, _decode, _audioDecode, _streamLastPts, _getSeiData, System.IntPtr.Zero, (System.IntPtr)handle, false, 0, false, false); 
				}
				if(mCreateResult == (int)PIRecErrorCode.PI_REC_OK)
				{
					break;
				}

				if(retrytime == 0)
				{
					mErrorCode = (int)PIRecErrorCode.PI_REC_ERR_FAILED;
					break;
				}
			}
		}
	}


	//每帧更新
	public override void Process() 
	{
		if(_FramerateTimer == null)
		{
			return;
		}

		// Once a second, the uploads counted in mFrameCount become mDecodeFramerate; for example
		// 30 uploads in that second give a rate of 30.
		_FramerateTimer.Advance(Time.deltaTime);
		if(_FramerateTimer.TimeOutCount > 0)
		{
			mDecodeFramerate = mFrameCount;
			_FramerateTimer.Reset();
            mFrameCount = 0;
			mRunFrameCount = 0;
		}
		
		//开启每帧渲染
		if(mCreateResult == (int)PIRecErrorCode.PI_REC_OK)
		{
			// One end-of-frame upload coroutine starts for every Process call while mCreateResult is
			// PI_REC_OK.
			MonoSingleton<DecoderManager>.Instance.StartCoroutine(CallPluginAtEndOfFrames());
		}

			// Each posted code is cleared so its event fires only once.
			if(mErrorCode == (int)PIRecErrorCode.PI_REC_FIRST_VIDEO_FRAME_COMPLETED)
			{
				mErrorCode = 0;

				PlayerPrefs.SetInt("FileWidth", mWidth);
                PlayerPrefs.SetInt("FileHeight", mHeight);

				// The screen size at the first frame is kept for DealySetWindowsSize to restore
				// when mKeepWindows is set.
				mWindowWidth = Screen.width;
				mWindowHeight = Screen.height;

				OnFirstFrameReady();
			}
			else if(mErrorCode == (int)PIRecErrorCode.PI_REC_ARRIVE_END_OF_STREAM)
			{
				mErrorCode = 0;

				OnFinishedPlaying();
			}
			else if(mErrorCode < 0)
			{
				OnPlayerError(mErrorCode);
				mErrorCode = 0;
			}
	}


	//播放调用
	IEnumerator CallPluginAtEndOfFrames()
	{
		yield return new WaitForEndOfFrame();
		mRunFrameCount ++;
		// CreatYUVTexture returns at once while the size is unchanged, so this only rebuilds on a
		// size change.
		if(mWidth != 0 && mHeight != 0)
		{
			CreatYUVTexture(mWidth, mHeight);
		}

		// An upload happens only while an entry is queued; each upload dequeues one, and its
		// timestamp feeds GetSeekBarValue.
		if(mListFrame.Count > 0 && mWidth != 0 && mFrameData != null)
		{
			if(mFrameType == 0)
			{
				DecodeYUV_YV();
			}
			else if(mFrameType == 3)
			{
				DecodeYUV_NV();
			}

			FrameData fd = mListFrame.Dequeue();
			mVideoCurrentTime = fd.mTimestamp;
		}
	}
	
	[MonoPInvokeCallback(typeof(UNJniDecoder.stateCallBack))]
	public static void CB_State(System.IntPtr pContext, long jSdkObject, int state, int errorCode)
	{
		ATrace.Log("PiMediaPlayerCtrl CB_State:" + state + "-----:"+ errorCode);
		// The state is only logged; only nonzero error codes are recorded.
		if(errorCode != 0)
		{
			mErrorCode = errorCode;
		}
	}

	//视频解码最终入口
	[MonoPInvokeCallback(typeof(UNJniDecoder.decodeCallBack))]
	public static void CB_Decode(System.IntPtr pContext, long jSdkObject, System.IntPtr pFrameData, int frameType, int width, int height, long pts, long variablepts)
	{
		// pContext is the GCHandle from TryStartStream, so resolving it needs that handle to still
		// be allocated.
		PiMediaPlayerCtrl player = (PiMediaPlayerCtrl)GCHandle.FromIntPtr(pContext).Target;
		if(pFrameData != System.IntPtr.Zero)
		{
			if(mIsSeeking)
			{
				mIsSeeking = false;
				Debug.Log("MediaPlayer_Seek mIsSeeking end");
			}

			// The size follows the frames. A stream that changes resolution gets a buffer of the new
			// size before the new size is set, so the frame is never copied past the buffer's end.
			if(player.mFrameData != null && player.mFrameData.Length != width * height * 3 / 2)
			{
				player.mFrameData = new byte[width * height * 3 / 2];
			}
			if(player.mWidth != width || player.mHeight != height)
			{
				player.mWidth = width;
				player.mHeight = height;
			}

			// For example a 1920x1080 frame needs 1920*1080*3/2 = 3,110,400 bytes: a
			// 2,073,600-byte Y plane and two quarter planes of 518,400. The frame type is read
			// only here, so later frames are split by the first frame's layout.
			if(player.mFrameData == null)
			{
				player.mFrameData = new byte[width * height * 3 / 2];
				player.isFirstFrame = true;
				player.mFrameType = frameType;
				
				player.mFrameCount = 0;
				ATrace.Log("PiMediaPlayerCtrl frameType：" + frameType);
			}
			// The timestamp is the player's position when the frame is copied; pts and variablepts
			// are not used.
			player.mFD.mTimestamp = player.GetSeekPosition();
			System.Runtime.InteropServices.Marshal.Copy(pFrameData, player.mFrameData, 0,width * height * 3 / 2);

			player.mFD.mdata = player.mFrameData;
			player.mListFrame.Enqueue(player.mFD);

			// Posts the first-frame event for Process to pick up on its next run.
			if(player.isFirstFrame)
			{
				player.isFirstFrame = false;
				mErrorCode = (int)PIRecErrorCode.PI_REC_FIRST_VIDEO_FRAME_COMPLETED;
			}
		}
	}

	public UnityEngine.Sprite ByteToSprite (byte[] bytes)
	{
		return null;
	}
	
	//视频解码成功Texture
	private void DecodeYUV_YV()
	{
		// Planar layout: a full Y plane, then the quarter U plane, then the quarter V plane; a 4x2
		// frame gives 8, 2 and 2 bytes.
		System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(mFrameData));
		byte[] dataY = reader.ReadBytes(mWidth * mHeight);
		byte[] dataU = reader.ReadBytes(mWidth * mHeight / 4);
		byte[] dataV = reader.ReadBytes(mWidth * mHeight / 4);

		StickTexture(dataY, dataU, dataV);
	}

	//视频解码成功Texture
	private static byte[] dataU = null;
	private static byte[] dataV = null;
	
	//视频解码成功Texture
	private void DecodeYUV_NV()
	{
		System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(mFrameData));
		byte[] dataY = reader.ReadBytes(mWidth * mHeight);
		// After Y come interleaved pairs, even bytes to U and odd bytes to V; for a 4x2 frame u0
		// v0 u1 v1 gives U {u0,u1} and V {v0,v1}.
		byte[] uvPack = reader.ReadBytes(mFrameData.Length - mWidth * mHeight);
		if(dataU == null || dataU.Length != mWidth * mHeight / 4)
		{
			dataU = new byte[mWidth * mHeight / 4];
		}
		if(dataV == null || dataV.Length != mWidth * mHeight / 4)
		{
			dataV = new byte[mWidth * mHeight / 4];
		}
		for (int i = 0; i < uvPack.Length / 2; i++)
		{
			dataU[i] = uvPack[i * 2];
			dataV[i] = uvPack[i * 2 + 1];
		}

		StickTexture(dataY, dataU, dataV);
	}

	/// <summary>
	/// The textures must already match the frame size, which CallPluginAtEndOfFrames ensures before
	/// calling; Alpha8 takes one byte per texel. mFrameCount counts uploads for Process's rate.
	/// </summary>
	private void StickTexture(byte[] dataY, byte[] dataU, byte[] dataV)
	{
		texY.LoadRawTextureData(dataY);
		texY.Apply();
		
		texU.LoadRawTextureData(dataU);
		texU.Apply();
		
		texV.LoadRawTextureData(dataV);
		texV.Apply();

		Shader shaderYUV = Shader.Find("Unlit/MakePano_Video");
		MonoSingleton<PIPanoView>.Instance.SetTextureYUV(texY, shaderYUV, "_MainTex");
		MonoSingleton<PIPanoView>.Instance.SetTextureYUV(texU, shaderYUV, "_MainTexU");
		MonoSingleton<PIPanoView>.Instance.SetTextureYUV(texV, shaderYUV, "_MainTexV");

		mFrameCount ++;
	}
	
	//------------------- 接口功能实现 ---------------------

    static Texture2D texY = null;
    static Texture2D texU = null;
    static Texture2D texV = null;
	
	private float mLastRefreshFpsTime = 0;
	
	/// <summary>
	/// The screen size recorded at the first frame.
	/// </summary>
	private int mWindowWidth = 0;
	private int mWindowHeight = 0;

	private byte[] mFrameData = null;
	private bool isFirstFrame = false;

	private int mFrameCount = 0;
	/// <summary>
	/// Counts end-of-frame runs; Process resets it each second.
	/// </summary>
	private int mRunFrameCount = 0;
		
	/// <summary>
	/// The native call writes into the locals through their addresses; only the frame rate is kept.
	/// </summary>
	private unsafe void GetVideoInfo()
	{
		int width, height;
		double frameRate;
		
		System.IntPtr pWidth = new System.IntPtr(&width);
		System.IntPtr pHeight = new System.IntPtr(&height);
		System.IntPtr pFramerate = new System.IntPtr(&frameRate);
		UNJniDecoder.MediaPlayer_GetVideoInfo(outPlayer, pWidth, pHeight, pFramerate);
		
		mFramerate = frameRate;
	}
	
    /// <summary>
    /// Y is full size and U and V are half size on each side, e.g. 1920x1080 gives 960x540, to
    /// match the plane sizes.
    /// </summary>
    private void CreatYUVTexture(int width, int height)
    {
        if (width == mLastWidth && height == mLastHeight)
            return;
		mLastWidth = width;
		mLastHeight = height;
        GameObject.Destroy(texY);
        GameObject.Destroy(texU);
        GameObject.Destroy(texV);
		
		ATrace.Log("CreatYUVTexture");
        texY = new Texture2D(width, height, TextureFormat.Alpha8, false);
        texY.filterMode = FilterMode.Bilinear;
        texY.wrapMode = TextureWrapMode.Clamp;

        texU = new Texture2D(width / 2, height / 2, TextureFormat.Alpha8, false);
        texU.filterMode = FilterMode.Bilinear;
        texU.wrapMode = TextureWrapMode.Clamp;

        texV = new Texture2D(width / 2, height / 2, TextureFormat.Alpha8, false);
        texV.filterMode = FilterMode.Bilinear;
        texV.wrapMode = TextureWrapMode.Clamp;

    }
    
    //开始播放视频
    public override void Play()
    {
		UNJniDecoder.MediaPlayer_Resume(outPlayer);
    }
    
    //暂停播放视频
    public override void Pause()
    {
		UNJniDecoder.MediaPlayer_Pause(outPlayer);
    }
    
    //停止播放视频
    public override void Stop()
    {
		// UnLoad makes the same stop call.
		UNJniDecoder.MediaPlayer_Stop(outPlayer);
    }
    
	//如果是正在视频播放，恢复默认状态
	public override void UnLoad()
    {
		UNJniDecoder.MediaPlayer_Stop(outPlayer);
    }
    
    //是否正在播放
    public override bool IsPlaying()
    { 
		// True only in the RUNNING state, 1.
		if(GetCurrentState() == (int)PIRecState.PI_REC_STATE_RUNNING)
		{
        return true;
		}
		return false;
    }
    
    //获取播放器状态
    public unsafe int GetCurrentState()
    {
		// The native call writes the state into the local through its address; TryStartStream
		// treats -1 as no player.
		int state;
		System.IntPtr pState = new System.IntPtr(&state);
		UNJniDecoder.MediaPlayer_GetCurrentState(outPlayer, pState);
		
		return state;
    }
    
    //播放进度
    public override unsafe int GetSeekPosition()
    { 
		int position = 0;
		System.IntPtr pPosition = new System.IntPtr(&position);
		UNJniDecoder.MediaPlayer_GetCurrentPosition(outPlayer, pPosition);
        return position;
    }
    
	//获得文件总时长（毫秒）
    public override unsafe int GetDuration()
    {
		int duration = 0;
		System.IntPtr pDuration = new System.IntPtr(&duration);
		UNJniDecoder.MediaPlayer_GetFileDuration(outPlayer, pDuration);
		
        Debug.Log("GetDuration:" + duration);
        // Caches the result in VideoDuration, which the seek and buffering ratios divide by.
        VideoDuration = duration;
        return VideoDuration;
    }
    
	//获取视频帧率
    public override double GetVideFram()
    {
        return mFramerate;
    }
    
    //获取视频宽度
    public override int GetWidth()
    {
        return mWidth;
    }
    
    //获取视频高度
    public override int GetHight()
    {
        return mHeight;
    }
    //获取视频编码类型
	public override int GetVideoCodeId()
	{
		return mVideoCodeType;
	}
	
    public override float GetSeekBarValue()
    {
        // Returns 0 while the duration is unknown; e.g. 30000 of 120000 ms gives 0.25, which
        // GetCurrentSeekPercent turns into 25.
        if (VideoDuration <= 0)
            return 0;
        return (float)mVideoCurrentTime / (float)VideoDuration;
            
    }

	public override unsafe float GetBufferingProgress()
	{
		int bufferInMs = 0;
		System.IntPtr pBufferInMs = new System.IntPtr(&bufferInMs);
		// Downloaded milliseconds over the duration; 0 while the duration is unknown.
		UNJniDecoder.MediaPlayer_GetCurrentDownloadPosition(outPlayer, pBufferInMs);
		if (VideoDuration <= 0)
			return 0;
	    return (float)bufferInMs / (float)VideoDuration;
	}
	
	public override int GetCurrentSeekPercent() 
	{
		return (int)(GetSeekBarValue() * 100);
	}
	
    public override void SetSeekBarValue(float seekTo)
    {
		// The queue is cleared and the target is the fraction times a fresh duration; e.g. 0.5 of
		// 120000 ms seeks to 60000.
		if(mIsSeeking)
		{
			Debug.Log("MediaPlayer_Seek mIsSeeking return");
			return;
		}
		mListFrame.Clear();
		long seekPosition = (long)(GetDuration() * seekTo);
		UNJniDecoder.MediaPlayer_Seek(outPlayer, seekPosition); 
		mIsSeeking = true;
		Debug.Log("MediaPlayer_Seek mIsSeeking start");
    }
	
    public override void OnFinishedPlaying()
    {
		mListFrame.Clear();
		Debug.Log("OnFinishedPlaying mVideoLoop:" + MonoSingleton<AppMain>.Instance.mVideoLoop.ToString());
		// When looping, it seeks to the start and resumes; otherwise it broadcasts the end of
		// playback.
		if(MonoSingleton<AppMain>.Instance.mVideoLoop)
		{
			SetSeekBarValue(0);
		Play();
		}
		else{
		Message.Send<C2C_OnFinishPlay>(new C2C_OnFinishPlay());
		}
	}
	
	public override void OnPlayerError(int errorCode)
	{
		C2C_OnHardwareError err = new C2C_OnHardwareError();
		err.errorCode = errorCode;
		Message.Send<C2C_OnHardwareError>(err);
	}

    //数据准备阶段，如av_find_stream_info
    public override void OnMetaDataReady()
	{
	}


    //播放器准备完成，播放器可以正式开始工作了，但此时播放器的图像应该还不可见
    public override void OnFirstFrameReady()
	{
		// Stops the waiting view, resizes the window unless switching files, saves the link,
		// broadcasts the frame size and fetches the duration, polling for it when it is still 0.
		PIWaitingView.mInstance.StopWait();

		base.OnFirstFrameReady();
		ATrace.Log("PiMediaPlayerCtrl:OnFirstFrameReady");
		if(!PiPlayerService.mInstance.mIsPreOrNextFile)
		{
			MonoSingleton<TimerManager>.Instance.StartCoroutine(DealySetWindowsSize());
		}

		MonoSingleton<PiToolsManager>.Instance.SaveLinkData(PlayerPrefs.GetInt("LinkID"), mUrl);
		Message.Send<C2C_OnFirstFrameReady>(new C2C_OnFirstFrameReady(){width = mWidth, height = mHeight});


		GetDuration();
		if(VideoDuration == 0)
		{
			MonoSingleton<TimerManager>.Instance.StartCoroutine(DealyGetDuration());
		}
	}

	IEnumerator DealyGetDuration()
	{
		yield return new WaitForSeconds(0.5f);
		GetDuration();
		yield return new WaitForEndOfFrame();
		yield return new WaitForFixedUpdate();

		// Keeps polling every half second as long as the duration stays 0.
		while(VideoDuration == 0)
		{
			yield return new WaitForSeconds(0.5f);
			GetDuration();
			if(VideoDuration != 0)
			{
				break;
			}
		}

		yield return new WaitForEndOfFrame();
		yield return new WaitForFixedUpdate();
	}

	IEnumerator DealySetWindowsSize()
	{
		
		// The defaults are 1280x720, 1920x1080 for 2K and 2880x1620 for 4K, used only when
		// PlayerPrefs has no PlayerWidth or PlayerHeight; always windowed.
		int width = 1280;
		int height = 720;
		if(MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._2K)
		{
			width = 1920;
			height = 1080;
		}
		if(MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._4K)
		{
			width = 2880;
			height = 1620;
		}
		
		if(PlayerView.mInstance.mKeepWindows)
		{
			Screen.SetResolution(mWindowWidth, mWindowHeight ,false);
		}
		else
		{
			Screen.SetResolution(PlayerPrefs.GetInt("PlayerWidth", width),  PlayerPrefs.GetInt("PlayerHeight", height), false);
		}
		yield return new WaitForEndOfFrame();
		yield return new WaitForFixedUpdate();
	}
}
