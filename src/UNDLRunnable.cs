/*
 * Runs one file download as a Unity coroutine and reports its state to a listener as integer tags.
 * run validates the UNDLFile, creates the target directory, announces the start, then has a
 * WebClient download into a temporary name made of path, name and the device service's temp tag.
 * WebClient callbacks update progress and the shared mMessage field; run polls this every half
 * second, forwards progress, and stops once the completion callback nulls mClient. Afterwards the
 * temporary file is renamed to the final name on success or deleted otherwise, and the final tag
 * is reported.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Net;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using HardwareInterface;

/**
 * 单个下载文件的线程运行类.
 */
public class UNDLRunnable
{
    /// <summary>
    /// Bundles the request, response, read buffer and output file for the HttpWebRequest path,
    /// passed as AsyncState between ResponseCallback and ReadCallBack. ByteThreshold is the file
    /// length at which the output stream is next reopened.
    /// </summary>
    internal class WebReqState
    {
        public HttpWebRequest mRequest;
        public HttpWebResponse mResponse;
        public byte[] mBuffer;
        public FileStream mFileStream;
        public long ByteThreshold;
        public WebReqState()
        {
        }

        /// <summary>
        /// Releases the file, then the request, then the response, and clears the static mWebReq so
        /// cancelDownload finds nothing left to close.
        /// </summary>
        public void Close()
        {
            if (mFileStream != null)
            {
                mFileStream.Close();
            }

            if (mRequest != null)
            {
                mRequest.Abort();
            }

            if (mResponse != null)
            {
                mResponse.Close();
            }

            mWebReq = null;
        }
    };

    private static WebReqState mWebReq = null;

    private UNDLFile dlFile; //需要下载的文件
    private float dlProgress; //下载进度
    private long dlTotalBytes = -1; //服务器给出的文件长度，-1为未给出
    private bool dlStarted; //本任务已开始下载，mClient才是本任务的
    private UNDLRunnableListener runnableListener; //运行时状态监听器（内部使用）
    public UNDLToolCallbackListener callbackListener; //对外部的回调接口

    /// <summary>
    /// Static, so one WebClient is shared by all runnables; run disposes the previous one before
    /// creating its own.
    /// </summary>
    private static WebClient mClient = null;

    public string dlError = "";

    /// <summary>
    /// Proxy for a Java download listener interface. Its callbacks come from the Java side and are
    /// passed to the bound UNDLRunnable, so setContext must be called before any callback fires.
    /// </summary>
    public class AndroidDownloadListener : AndroidJavaProxy
    {
        private UNDLRunnable context;

        public AndroidDownloadListener() : base("com.pi.xdv360.androiddownload.DownloadListener")
        {
        }

        public void setContext(UNDLRunnable context)
        {
            this.context = context;
        }

        public void onComplete(bool isCancelled, string error)
        {
            context.AndroidDLCompletedCallback(isCancelled, error);
            Debug.LogFormat("androidDL complete -> error:{0} name:{1} mMessage:{2}",
                string.IsNullOrEmpty(error) ? "no error" : error,
                context.dlFile.getName(), context.mMessage);
        }

        public void onProgressChanged(long dlbytes)
        {
            // Progress is bytes received over the UNDLFile's expected size, so 5 MB of 20 MB gives
            // 0.25. With a file_size of 0, the float division yields Infinity or NaN instead of
            // throwing.
            var progress = (float) dlbytes / context.dlFile.getFile_size();
            context.AndroidDLProgressChangeCallback(progress);
        }
    }

    private static AndroidJavaObject mAndroidDLClient = null;

    /// <summary>
    /// Carries the latest tag from the callbacks to the coroutine; 0 means nothing is pending. The
    /// WebClient and Android progress callbacks set it only from 0, and run resets it to 0 after
    /// forwarding progress. A completion tag therefore survives those progress callbacks until the
    /// final report.
    /// </summary>
    private int mMessage = 0;
    /**
    * 10M大小阈值.
    */
    private const long Byte10M = 10 * 1024 * 1024;


    public UNDLRunnable(UNDLFile file, UNDLToolCallbackListener cb, UNDLRunnableListener listener)
    {
        this.dlFile = file;
        this.runnableListener = listener;
        this.callbackListener = cb;
    }

    /**
     * 获取下载实例对象.
     * @return
     */
    public UNDLFile getDlFile()
    {
        return dlFile;
    }

    public void cancelDownload()
    {
        // Cancelling is asynchronous: CancelAsync makes WebClient raise DownloadFileCompleted with
        // Cancelled set, which stores the cancel tag and ends run's polling loop. dlStarted stops
        // a runnable that never started from cancelling the shared client.
        Debug.Log("cancelDownload() name = " + dlFile.getName());
        dlFile.cancelDownload();

        if (mClient != null && dlStarted)
        {
            mClient.CancelAsync();
        }

        if (mWebReq != null)
        {
            mWebReq.Close();
        }
    }

    /**
     * 线程的主体方法.
     */
    public IEnumerator run()
    {
        // Each validation failure records dlError, reports the fail tag if a listener exists, and
        // ends the coroutine before anything touches the disk.
        if (dlFile == null)
        {
            dlError = "dlFile == null!";
            if (runnableListener != null)
            {
                Debug.Log("**********dlFile null");
                runnableListener.downloadRtn(UNDLTool.TAG_DOWNLOAD_FAIL
                    , this);
            }

            yield break;
        }

        if (String.IsNullOrEmpty(dlFile.getPath()))
        {
            dlError = "dlFile==null!";
            if (runnableListener != null)
            {
                runnableListener.downloadRtn(UNDLTool.TAG_DOWNLOAD_FAIL
                    , this);
            }

            yield break;
        }

        if (String.IsNullOrEmpty(dlFile.getUrl()))
        {
            dlError = "dlFile url is null!";
            if (runnableListener != null)
            {
                runnableListener.downloadRtn(UNDLTool.TAG_DOWNLOAD_FAIL
                    , this);
            }

            yield break;
        }

        if (String.IsNullOrEmpty(dlFile.getName()))
        {
            dlError = "dlFile name is null!";
            if (runnableListener != null)
            {
                runnableListener.downloadRtn(UNDLTool.TAG_DOWNLOAD_FAIL
                    , this);
            }

            yield break;
        }

        var dlPath = dlFile.getPath();

        if (Directory.Exists(dlPath) == false)
        {
            Directory.CreateDirectory(dlPath);
        }

        //加多一个下载文件夹创建确认通知.
        if (runnableListener != null)
        {
            yield return new WaitForSeconds(0.1f);
            runnableListener.downloadRtn(UNDLTool.TAG_DOWNLOAD_START, this);
        }

        var fileName = dlFile.getPath() + "/" + dlFile.getName();

        if (mClient != null)
        {
            mClient.Dispose();
        }

        mClient = new WebClient();
        dlStarted = true;
        mClient.Proxy = null;
        mClient.DownloadFileCompleted += DownloadFileCompletedCallback;
        mClient.DownloadProgressChanged += DownloadProgressChangedCallback;
        Debug.LogFormat("{0}", dlFile.getUrl());
        // Downloads to the temporary name so a partial file never sits under the final name; the
        // rename happens after the loop.
        mClient.DownloadFileAsync(new Uri(dlFile.getUrl()),
            fileName + HardwareInterfaceManager.Instance.GetLocalDeviceService().GetTempTag());

        while (true)
        {
            // mClient is set to null only in DownloadFileCompletedCallback, so this is how the
            // loop exits after completion, failure or cancellation.
            if (mClient == null)
            {
                Debug.LogWarning("********** mClient == null: ");
                break;
            }

            // Only progress tags are forwarded here and then cleared. Completion tags stay set for
            // the report after the loop.
            if (mMessage == UNDLTool.TAG_DOWNLOAD_PROGRESS)
            {
                runnableListener.downloadRtn(mMessage, this);
                mMessage = 0;
            }

            yield return new WaitForSeconds(0.5f);
        }

        // A missing temporary file turns any outcome into a failure. On success, an existing
        // temporary file replaces the final name, and any earlier file there is deleted first
        // because File.Move cannot overwrite.
        if (File.Exists(fileName + HardwareInterfaceManager.Instance.GetLocalDeviceService().GetTempTag()))
        {
            if (mMessage == UNDLTool.TAG_DOWNLOAD_SUCCESS)
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                File.Move(fileName + HardwareInterfaceManager.Instance.GetLocalDeviceService().GetTempTag(), fileName);
            }
            else
            {
                File.Delete(fileName + HardwareInterfaceManager.Instance.GetLocalDeviceService().GetTempTag());
            }
        }
        else
        {
            dlError = "dlFownloadFile == null";
            mMessage = UNDLTool.TAG_DOWNLOAD_FAIL;
        }

        runnableListener.downloadRtn(mMessage, this);
    }


    /**
    * 响应回调.
    * 获取网页的响应字节流，while循环读取直到文件末尾
    * @param ar
    */
    private void ResponseCallback(IAsyncResult ar)
    {
        // Ends the asynchronous GetResponse. Any status other than 200 OK, or any exception, sets
        // the fail tag and closes the state. Otherwise it starts the first 4096-byte read, which
        // chains into ReadCallBack.
        try
        {
            mWebReq = ar.AsyncState as WebReqState;
            HttpWebRequest Request = mWebReq.mRequest;
            mWebReq.mResponse = Request.EndGetResponse(ar) as HttpWebResponse;
            if (mWebReq.mResponse.StatusCode != HttpStatusCode.OK)
            {
                mMessage = UNDLTool.TAG_DOWNLOAD_FAIL;
                mWebReq.Close();
                return;
            }

            mWebReq.mBuffer = new byte[4096];
            mWebReq.mResponse.GetResponseStream().BeginRead(mWebReq.mBuffer, 0, 4096,
                ReadCallBack, mWebReq);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            mMessage = UNDLTool.TAG_DOWNLOAD_FAIL;
            mWebReq.Close();
        }
    }

    /**
    * 读取字节流.
    * @param ar
    */
    private void ReadCallBack(IAsyncResult ar)
    {
        try
        {
            mWebReq = ar.AsyncState as WebReqState;
            Stream responseStream = mWebReq.mResponse.GetResponseStream();
            int bytesSize = responseStream.EndRead(ar);
            // For each chunk, it sets the progress tag, writes and flushes the data, and issues
            // the next read. A 0-byte read means the end of the stream and sets the success tag.
            if (bytesSize > 0)
            {
                mMessage = UNDLTool.TAG_DOWNLOAD_PROGRESS;
                dlProgress = mWebReq.mFileStream.Length * 1f /
                             mWebReq.mResponse.ContentLength;
                dlFile.setProgress(dlProgress);

                //10M 临时文件名切换逻辑
                if (mWebReq.mFileStream.Length >= mWebReq.ByteThreshold)
                {
                    mWebReq.ByteThreshold += Byte10M;
                    mWebReq.mFileStream.Close();
                    mWebReq.mFileStream = null;
                    mWebReq.mFileStream = File.Open(
                        dlFile.getPath() + "/" + dlFile.getName() +
                        HardwareInterfaceManager.Instance.GetLocalDeviceService().GetTempTag(),
                        FileMode.Append,
                        FileAccess.Write);
                }

                mWebReq.mFileStream.Write(mWebReq.mBuffer, 0, bytesSize);
                mWebReq.mFileStream.Flush();
                responseStream.BeginRead(mWebReq.mBuffer, 0, 4096,
                    ReadCallBack, mWebReq);
            }
            else
            {
                mMessage = UNDLTool.TAG_DOWNLOAD_SUCCESS;
                mWebReq.Close();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            mMessage = UNDLTool.TAG_DOWNLOAD_FAIL;
            mWebReq.Close();
        }
    }

    public void DownloadFileCompletedCallback(object sender, AsyncCompletedEventArgs e)
    {
        Debug.Log("DL complete");
        // An error takes precedence over cancellation. After that, completion counts as success
        // only at full progress or when the server gave no length (TotalBytesToReceive of -1). For
        // example, ending at 0.97 of a known size is a failure.
        if (e.Error != null)
        {
            dlError = e.Error.ToString();
            Debug.LogError("********** TAG_DOWNLOAD_FAIL" + dlError);
            mMessage = UNDLTool.TAG_DOWNLOAD_FAIL;
        }
        else if (e.Cancelled)
        {
            Debug.LogError("********** TAG_DOWNLOAD_CANCEL");
            mMessage = UNDLTool.TAG_DOWNLOAD_CANCEL;
        }
        else if (dlProgress >= 1 || dlTotalBytes < 0) //未给出长度时百分比一直为0，无错无取消即为下载完成
        {
            mMessage = UNDLTool.TAG_DOWNLOAD_SUCCESS;
        }
        else
        {
            mMessage = UNDLTool.TAG_DOWNLOAD_FAIL;
        }

        mClient.CancelAsync();
        mClient.Dispose();
        mClient = null;
    }


    private void DownloadProgressChangedCallback(object sender, DownloadProgressChangedEventArgs e)
    {
        dlTotalBytes = e.TotalBytesToReceive;
        // ProgressPercentage is an integer from 0 to 100, so 57 becomes 0.57.
        dlProgress = (float) e.ProgressPercentage / 100;
        dlFile.setProgress(dlProgress);
        if (mMessage == 0)
        {
            mMessage = UNDLTool.TAG_DOWNLOAD_PROGRESS;
        }
    }

    private void AndroidDLCompletedCallback(bool isCancelled, string error)
    {
        Debug.Log("androidDL complete");
        // Follows the same order as the WebClient path: a non-empty error fails, then
        // cancellation, otherwise success. Clearing mAndroidDLClient afterwards drops the static
        // client reference.
        if (!string.IsNullOrEmpty(error))
        {
            mMessage = UNDLTool.TAG_DOWNLOAD_FAIL;
            Debug.LogFormat("********** TAG_DOWNLOAD_FAIL mAndroidClientNull: {0} mMessage:{1} name:{2}",
                mAndroidDLClient == null, mMessage, dlFile.getName());
        }
        else if (isCancelled)
        {
            mMessage = UNDLTool.TAG_DOWNLOAD_CANCEL;
            Debug.LogFormat("********** TAG_DOWNLOAD_CANCEL mMessage:{0} name:{1}", mMessage, dlFile.getName());
        }
        else
        {
            mMessage = UNDLTool.TAG_DOWNLOAD_SUCCESS;
            Debug.LogFormat("********** TAG_DOWNLOAD_SUCCESS mAndroidClientNull:{0} mMessage:{1} name:{2}",
                mAndroidDLClient == null, mMessage, dlFile.getName());
        }

        Debug.LogFormat("set state", mMessage);

        mAndroidDLClient = null;
    }

    public void AndroidDLProgressChangeCallback(float progress)
    {
        dlProgress = progress;
        dlFile.setProgress(progress);
        if (mMessage == 0)
        {
            mMessage = UNDLTool.TAG_DOWNLOAD_PROGRESS;
        }
    }
}
