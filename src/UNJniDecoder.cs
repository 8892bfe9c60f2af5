using System;
using System.Runtime.InteropServices;

/// <summary>
/// 定义读写本地文件的回调函数
/// </summary>
public class UNJniDecoder
{
    public const String dllName = "PiReceiver";

    /// <summary>
    /// 创建Media Player对象，并自动开始从流媒体服务器接收数据，但并不播放
    /// </summary>
    /// <param name="ppOutPlayer">[Out] 指向MediaPlayer对象的指针，输出参数，如果失败则为NULL</param>
    /// <param name="url">MediaPlayer的URL，它在内部会创建相应的流媒体协议（如RTSP，HTTP等）</param>
    /// <param name="nTimeoutMillSec">连接超时为毫秒数，-1表示不超时，0以上表示超时时间。当播放RTSP时淡入淡出打开速度较长这里就必须要根据情况调整该
    /// 超时时间，一般2-3秒的超时即可。另外，也可以将该值设置为-1，这样RTSP将在取不到数据时阻塞，这时就必须设置“关闭”超时，以在外部检测连接超时时强行
    /// call MediaPlayer_Stop进行关闭。对于长时间播放优酷网的视频，可以将该值设置大1-2分钟。</param>
    /// <param name="pStateCallBack">当ppOutPlayer序列其状态时的回调，包括缓冲中，播放中和错误等。</param>
    /// <param name="pStateContext">状态序列回调的用户Context</param>
    /// <param name="pDecodeCallBack">解码数据回调函数指针，当播放器正常解码到一帧数据时调用。如果本参数为NULL，则MediaPlayer会自动将解码后的数据从视频解码
    /// 器（外部提供）放入Unity指定的Texture中直接播放，一般用于client模式。如果本参数不是NULL，则会将解码后的数据传到用户指定的函数中，
    /// 一般用于server模式，接收解码后数据并进行后续推送处理。
    /// 注意，如果使用这种方式，并且pDecodeCallBack是一个C#函数，则函数中参数要被转换回基本数据类型，如：
    /// void OnVideoDecode(long pContext, long jSdkObject, byte[] pFrameData, int width, int height)
    /// {
    ///     int pointer = unchecked((int)pFrameData);
    ///     int size = width * height;
    ///     int[] byteArray = new int[size];
    ///     Marshal.Copy((IntPtr)pointer, byteArray, 0, size);
    /// }
    /// 否则，可能会无任何错误但也检测不到回调的发生。
    /// </param>
    /// <param name="pContext">解码回调中的用户Context</param>
    [DllImport(dllName, CallingConvention = CallingConvention.StdCall)]
    public static extern int MediaPlayer_Create(out IntPtr ppOutPlayer, string url, int timeoutMillSec, stateCallBack pStateCallBack, IntPtr pStateContext, decodeCallBack callback, IntPtr pContext);

    /// <summary>
    /// 创建Media Player对象，并自动开始从流媒体服务器接收数据，但并不播放
    /// </summary>
    /// <param name="ppOutPlayer">[Out] 指向MediaPlayer对象的指针，输出参数，如果失败则为NULL</param>
    /// <param name="url">MediaPlayer的URL，它在内部会创建相应的流媒体协议（如RTSP，HTTP等）</param>
    /// <param name="nTimeoutMillSec">连接超时为毫秒数，-1表示不超时，0以上表示超时时间。当播放RTSP时淡入淡出打开速度较长这里就必须要根据情况调整该
    /// 超时时间，一般2-3秒的超时即可。另外，也可以将该值设置为-1，这样RTSP将在取不到数据时阻塞，这时就必须设置“关闭”超时，以在外部检测连接超时时强行
    /// call MediaPlayer_Stop进行关闭。对于长时间播放优酷网的视频，可以将该值设置大1-2分钟。</param>
    /// <param name="pStateCallBack">当ppOutPlayer序列其状态时的回调，包括缓冲中，播放中和错误等。</param>
    /// <param name="pStateContext">状态序列回调的用户Context</param>
    /// <param name="videoDecodeCallback">Video解码数据回调函数指针，当播放器正常解码到一帧数据时调用。如果本参数为NULL，则MediaPlayer会自动将解码后的数据从视频解码
    /// 器（外部提供）放入Unity指定的Texture中直接播放，一般用于client模式。如果本参数不是NULL，则会将解码后的数据传到用户指定的函数中，
    /// 一般用于server模式，接收解码后数据并进行后续推送处理。
    /// <param name="audioDecodeCallback">Audio解码数据回调函数指针，当播放器正常解码到一帧数据时调用。如果本参数为NULL，则MediaPlayer会自动将解码后的数据从视频解码
    /// 器（外部提供）放入Unity指定的Texture中直接播放，一般用于client模式。如果本参数不是NULL，则会将解码后的数据传到用户指定的函数中，
    /// 一般用于server模式，接收解码后数据并进行后续推送处理。
    /// <param name="lastPtsCallback">视频流最后一帧的pts回调函数指针.</param>
    /// <param name="seiDataCallback">视频流结构数据回调函数指针.</param>
    /// <param name="variableMsg">视频流结构数按鱼眼类型走初始化.</param>
    /// <param name="pVideoDecodeContext">解码回调中的用户Context</param>
    /// <param name="isMute">是否静音</param>
    /// <param name="jSdkObject">SDK对象</param>
    /// <param name="isResample">是否是可变帧率</param>
    /// <param name="isExport">是否需要导出视频</param>
    [DllImport(dllName, CallingConvention = CallingConvention.StdCall)]
    public static extern int MediaPlayer_Create(out IntPtr ppOutPlayer, string url, int timeoutMillSec, stateCallBack stateCallback,
        IntPtr pStateContext, decodeCallBack videoDecodeCallback, mediaAudioDecodeCallback audioDecodeCallback,
        piReceiveStreamLastPtsCallback lastPtsCallback, mediaGetSeiDataCallback seiDataCallback, IntPtr variableMsg,
        IntPtr pVideoDecodeContext, Boolean isMute, long jSdkObject,Boolean isResample, Boolean isExport);

    /// <summary>
    /// 创建Media Player对象，并自动开始从流媒体服务器接收数据，但并不播放
    /// </summary>
    /// <param name="ppOutPlayer">[Out] 指向MediaPlayer对象的指针，输出参数，如果失败则为NULL</param>
    /// <param name="url">MediaPlayer的URL，它在内部会创建相应的流媒体协议（如RTSP，HTTP等）</param>
    /// <param name="nTimeoutMillSec">连接超时为毫秒数，-1表示不超时，0以上表示超时时间。当播放RTSP时淡入淡出打开速度较长这里就必须要根据情况调整该
    /// 超时时间，一般2-3秒的超时即可。另外，也可以将该值设置为-1，这样RTSP将在取不到数据时阻塞，这时就必须设置“关闭”超时，以在外部检测连接超时时强行
    /// call MediaPlayer_Stop进行关闭。对于长时间播放优酷网的视频，可以将该值设置大1-2分钟。</param>
    /// <param name="pStateCallBack">当ppOutPlayer序列其状态时的回调，包括缓冲中，播放中和错误等。</param>
    /// <param name="pStateContext">状态序列回调的用户Context</param>
    /// <param name="pDecodeCallBack">解码数据回调函数指针，当播放器正常解码到一帧数据时调用。如果本参数为NULL，则MediaPlayer会自动将解码后的数据从视频解码
    /// 器（外部提供）放入Unity指定的Texture中直接播放，一般用于client模式。如果本参数不是NULL，则会将解码后的数据传到用户指定的函数中，
    /// 一般用于server模式，接收解码后数据并进行后续推送处理。
    /// 注意，如果使用这种方式，并且pDecodeCallBack是一个C#函数，则函数中参数要被转换回基本数据类型，如：
    /// void OnVideoDecode(long pContext, long jSdkObject, byte[] pFrameData, int width, int height)
    /// {
    ///     int pointer = unchecked((int)pFrameData);
    ///     int size = width * height;
    ///     int[] byteArray = new int[size];
    ///     Marshal.Copy((IntPtr)pointer, byteArray, 0, size);
    /// }
    /// 否则，可能会无任何错误但也检测不到回调的发生。
    /// </param>
    /// <param name="pContext">解码回调中的用户Context</param>
    /// <param name="bUseHwDec">是否使用硬件加速解码，本SDK中未使用</param>
    [DllImport(dllName, CallingConvention = CallingConvention.StdCall)]
    public static extern int MediaPlayer_Create(out IntPtr ppOutPlayer, string url, int timeoutMillSec, stateCallBack pStateCallBack, IntPtr pStateContext, decodeCallBack callback, IntPtr pContext, bool useHwDec);

    [DllImport(dllName)]
    public static extern int MediaPlayer_Stop(IntPtr pPlayer);

    [DllImport(dllName)]
    public static extern int MediaPlayer_GetVideoInfo(IntPtr pPlayer, IntPtr pWidth, IntPtr pHeight, IntPtr pFramerate);

    [DllImport(dllName)]
    public static extern int MediaPlayer_GetFileDuration(IntPtr pPlayer, IntPtr pFileDuration);

    [DllImport(dllName)]
    public static extern int MediaPlayer_GetCurrentPosition(IntPtr pPlayer, IntPtr pPosition);

    [DllImport(dllName)]
    public static extern int MediaPlayer_GetCurrentDownloadPosition(IntPtr pPlayer, IntPtr pPosition);

    [DllImport(dllName)]
    public static extern int MediaPlayer_GetCurrentState(IntPtr pPlayer, IntPtr pState);

    [DllImport(dllName)]
    public static extern int MediaPlayer_Seek(IntPtr pPlayer, long position);

    [DllImport(dllName)]
    public static extern int MediaPlayer_Pause(IntPtr pPlayer);

    [DllImport(dllName)]
    public static extern int MediaPlayer_Resume(IntPtr pPlayer);

    [DllImport(dllName)]
    public static extern int MediaPlayer_SetLiveMaxDelay(IntPtr pPlayer, int nDelayByMillisecond);

    /// <summary>
    /// 设置视频已获得的Surface，在serve模式下使用。在调用前，需要确保pPlayer的反向量化器已经成功初始化或正在初始化。
    /// 由于MediaPlayer内部会采用异步方式进行码流数据接收，解码等，为了实现并行高速解码，其内部使用多个线程进行操作，
    /// 因此，调用本函数一定要在pPlayer已经建立（从MediaPlayer_Create返回）后的稍后适当时间进行，而不能在同一个线程中同步进行。
    /// 由于该函数在外部进行，为保证正确，最好在pPlayer的VideoDecodeCallBack回调中执行，该回调至少在反向量化开始时肯定会被回调。
    /// </summary>
    /// <param name="pPlayer">播放器对象</param>
    /// <param name="pSurface">已经获得的surface</param>
    [DllImport(dllName)]
    public static extern int MediaPlayer_SetAndroidSurfaceForVideoDecoder(IntPtr pPlayer, IntPtr pSurface);

    #region DrapAndDrop  拖拽更新文件

    /// <summary>
    /// 解除注册拖拽界面
    /// </summary>
    [DllImport("DrapAndDropProj")]
    public static extern void deallocDragView();

    /// <summary>
    /// 匹配渲染图片大小
    /// </summary>
    /// <param name="width">图片渲染出来的宽度</param>
    /// <param name="height">图片渲染出来的高度</param>
    /// <param name="resultHandler">绑定返回回调</param>
    [DllImport("DrapAndDropProj")]
    public static extern bool updateViewSize(int width,int height,ResultHandler resultHandler);

    /// <summary>
    /// 初始化接收回调
    /// </summary>
    /// <param name="resultHandler">绑定返回回调</param>
    [DllImport("DrapAndDropProj")]
    public static extern void initDelegate(ResultHandler resultHandler);

    /// <summary>
    /// 重启程序
    /// </summary>
    /// <param name="resultHandler">绑定返回回调</param>
    [DllImport("DrapAndDropProj")]
    public static extern void restartProgram(ResultHandler resultHandler);

    /// <summary>
    /// 清理zip文件
    /// </summary>
    [DllImport("DrapAndDropProj")]
    public static extern void clearZipFile();

    /// <summary>
    /// 导出的下载地址
    /// </summary>
    [DllImport("DrapAndDropProj")]
    public static extern void downloadPath(DownloadPathResultHandler resultHandler);

    /// <summary>
    /// 解压文件
    /// </summary>
    [DllImport("DrapAndDropProj")]
    public static extern bool unzipFile(UnZipPathResultHandler resultHandler);
    
    /// <summary>
    /// 获取当前程序运行目录
    /// </summary>
    [DllImport("DrapAndDropProj")]
    public static extern void getAppPath(GetAppPathResultHandler resultHandler);

    [DllImport("DrapAndDropProj")]
    public static extern void getOtherLinkUrl(GetOtherLinkUrlResultHandler resultHandler);

    [DllImport("DrapAndDropProj")]
    public static extern void getSystemFilePathProgram(GetSystemFilePathResultHandler resultHandler);

    [DllImport("DrapAndDropProj")]
    public static extern void showSystemBtn(Boolean isShow, ShowSystemBtnResultHandler resultHandler);

    /// <summary>
    /// 获取系统文件夹路径
    /// </summary>
    /// <param name="resultString">返回"path|type"</param>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void GetSystemFilePathResultHandler(string resultString);

    /// <summary>
    /// 获取当下程序运行目录
    /// </summary>
    /// <param name="resultString">返回"path|fileName"</param>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void GetAppPathResultHandler(string resultString);
    /// <summary>
    /// 下载路径回调
    /// </summary>
    /// <param name="resultString">返回"path|fileName"</param>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DownloadPathResultHandler(string resultString);
    /// <summary>
    /// 解压文件路径回调
    /// </summary>
    /// <param name="resultString">返回"path|fileName"</param>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void UnZipPathResultHandler(string resultString);
    /// <summary>
    /// 其他需要下载URL
    /// </summary>
    /// <param name="resultString">返回"url|path|type"</param>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void GetOtherLinkUrlResultHandler(string resultString);
    /// <summary>
    /// 隐藏系统按钮
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ShowSystemBtnResultHandler(string resultString);
    /// <summary>
    /// 调用回调函数
    /// </summary>
    /// <param name="resultString">回调函数处理文件名及其包含扩展名的绝对路径 </param>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ResultHandler(String resultString);
    #endregion
    
    #region 淡入淡出
    
    /// <summary>
    /// 解码数据回调函数指针
    /// </summary>
    /// <param name="pContext">解码回调中的用户Context</param>
    /// <param name="jSdkObject">SDK对象 long值</param>
    /// <param name="pFrameData">视频解码数据</param>
    /// <param name="frameType">解码类型</param>
    /// <param name="width">视频流结构体宽</param>
    /// <param name="height">视频流结构体高</param>
    /// <param name="pts">解码的pts</param>
    /// <param name="variablepts">解码的可变帧率pts</param>
    public delegate void decodeCallBack(IntPtr pContext, long jSdkObject, IntPtr pFrameData, int frameType, int width, int height,long pts,long variablepts);

    /// <summary>
    /// 音频解码数据回调函数指针
    /// </summary>
    public delegate void mediaAudioDecodeCallback(IntPtr pContext, long jSdkObject, IntPtr pFrameData, int frameLenth, long pts, long variablepts);


    /// <summary>
    /// 回调视频流最后一帧的pts变量
    /// </summary>
    public delegate void piReceiveStreamLastPtsCallback(IntPtr pContext, long jSdkObject, long lastPts, long variablelastPts);

    /// <summary>
    /// 视频结构体数据回调函数指针
    /// </summary>
    public delegate void mediaGetSeiDataCallback(IntPtr pContext, long jSdkObject, IntPtr seiData, int DataLenth);

    /// <summary>
    /// 状态回调序列函数指针
    /// </summary>
    /// <param name="pContext">状态回调中的用户Context</param>
    /// <param name="jSdkObject">SDK对象 long值</param>
    /// <param name="state">状态反馈， state=1 <= MEDIA_STREAM_STATE_BUFFERING，state=2 <= MEDIA_STREAM_STATE_DECODING </param>
    public delegate void stateCallBack(IntPtr pContext, long jSdkObject, int state, int errorCode);
    #endregion
}
