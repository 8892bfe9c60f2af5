/*
 * Base player for decoders that stream from a file; its virtual methods return placeholders such
 * as -1 or 0 until a subclass overrides them. Subclasses set the public fields, and
 * OnFirstFrameReady and OnDataReady are the hooks that report progress to listeners.
 */
using UnityEngine;
using System.Runtime;

public class PlayerDecoderBase : DecoderBase 
{
    public delegate void OnDataReadyDelegate();
    public OnDataReadyDelegate _ReadyEvnet;

	/// <summary>
	/// Set by OnFirstFrameReady; subclasses clear it when loading or tearing down.
	/// </summary>
	public bool _FirstFrameReady = false;
	public int mVideoCurrentTime = 0;
	public int VideoDuration = 0;


    public override DecoderManager.ENUMDECODERSTATE _DecoderState
    {
        get { return DecoderManager.ENUMDECODERSTATE.EDS_STREAM_FROM_FILE; }
    }

    /// <summary>
    /// Holds 25 until a subclass writes a measured rate.
    /// </summary>
    public int mDecodeFramerate = 25;
	
	public override void Load(string url, bool autoPlay = true)
	{
		ATrace.Log ("PlayerDecoderBase:Load");
		base.Load (url, autoPlay);
	}

    //开始播放视频
    public virtual void Play()
    {
    }

    //暂停播放视频
    public virtual void Pause()
    {
    }

    //停止播放视频
    public virtual void Stop()
    {
    }
    
    //如果是正在视频播放，恢复默认状态
    public virtual void UnLoad()
    {
    }
    
    //是否正在播放
    public virtual bool IsPlaying()
    {
        // The defaults mean no value: -1 for sizes, times and rates, and 0 for progress.
        return false;
    }
    
    //播放进度
    public virtual int GetSeekPosition()
    {
        return -1;
    }
    
	//获得文件总时长（毫秒）
    public virtual int GetDuration()
    {
        return -1;
    }
    
	//获取视频帧率
    public virtual double GetVideFram()
    {
        return -1;
    }
    
    //获取视频宽度
    public virtual int GetWidth()
    {
        return -1;
    }
    
    //获取视频高度
    public virtual int GetHight()
    {
        return -1;
    }
    //获取视频编码类型
	public virtual int GetVideoCodeId()
	{
		return -1;
	}
	
	
    public virtual float GetSeekBarValue()
    {
        return -1;
    }

	public virtual float GetBufferingProgress()
	{
	    return 0;
	}
	
	public virtual int GetCurrentSeekPercent()
	{
		return 0;
	}
	
    public virtual void SetSeekBarValue(float seekTo)
    {
    }

    public virtual void OnDataReady()
    {
        // Does nothing when no handler is attached.
        if (_ReadyEvnet != null)
            _ReadyEvnet();
    }
    
    //数据准备阶段，如av_find_stream_info
    public virtual void OnMetaDataReady()
    { } 
    
    //播放器准备完成，播放器可以正式开始工作了，但此时播放器的图像应该还不可见
    public virtual void OnFirstFrameReady()
    {
		_FirstFrameReady = true;
    }
    
    //视频播完了, 这里接收这个事件是可选的，正确的流程是播放完的事件通过message系统到MediaEngin里面去
    public virtual void OnFinishedPlaying()
    {
    }
	
	public virtual void OnPlayerError(int errorCode)
	{
		
	}
}
