/*
 * Downloads the bytes at a URL over HTTP(S) and hands them to a callback on Unity's main thread,
 * using a throwaway GameObject for each request. StartAsyn creates that object and starts
 * StartAsynInst, which waits while _LoadingCer is set and then issues an asynchronous
 * HttpWebRequest. RespCallback and ReadCallBack run on background threads, append response chunks
 * to memStream until a zero-length read, and then set _LoadFinish. Update polls that flag each
 * frame, copies the stream into an array, invokes the callback and destroys the GameObject. On any
 * caught failure the stream is empty, so the callback receives a zero-length array.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;

public class HttpsUtility : MonoBehaviour {
    /// <summary>
    /// Receives the downloaded bytes together with the caller's param object; Update invokes it on
    /// the main thread.
    /// </summary>
    public delegate void HttpsCallBack(byte[] data, object param);
    /// <summary>
    /// Byte count for each BeginRead and the size of every read buffer; it is static, so a change
    /// affects all instances.
    /// </summary>
    public static int m_buffetSize = 1024;
    private HttpsCallBack _CB;
    private object _Param;
    /// <summary>
    /// Filled by the I/O callback threads; Update reads it only after _LoadFinish is set.
    /// </summary>
    private MemoryStream memStream;
    /// <summary>
    /// Set by the network callbacks on both success and failure; Update polls it to decide when to
    /// deliver and self-destruct.
    /// </summary>
    private bool _LoadFinish;
    /// <summary>
    /// Shared by all instances; when non-null it is attached to each request as a client
    /// certificate.
    /// </summary>
    private static X509Certificate _HttpsCer = null;

    /// <summary>
    /// While true, CheckCer holds every new download before its request is created.
    /// </summary>
    private static bool _LoadingCer = false;

    /// <summary>
    /// Yields one frame at a time until _LoadingCer is false, and finishes at once if it is already
    /// false.
    /// </summary>
    public IEnumerator CheckCer()
    {
        while (_LoadingCer)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Each call gets its own GameObject and component, so concurrent downloads keep separate
    /// streams, callbacks and flags.
    /// </summary>
    public static void StartAsyn(string url, HttpsCallBack cb,object param)
    {
        HttpsUtility comp = new GameObject().AddComponent<HttpsUtility>();
        comp.StartCoroutine(comp.StartAsynInst(url, cb,param));        
    }

    /// <summary>
    /// Carries the request, response, stream and current read buffer from one async callback to the
    /// next through AsyncState.
    /// </summary>
    public class RequestState
    {

        public StringBuilder m_requestData;
        public byte[] m_bufferRead;
        public HttpWebRequest m_request;
        public HttpWebResponse m_response;
        public Stream m_streamResponse;
        public RequestState()
        {
            m_bufferRead = new byte[HttpsUtility.m_buffetSize];
            m_requestData = new StringBuilder("");
            m_request = null;
            m_streamResponse = null;
        }
    }
    /// <summary>
    /// Stores the callback and param before waiting, so Update can deliver them once the background
    /// work sets _LoadFinish.
    /// </summary>
    public IEnumerator StartAsynInst(string url, HttpsCallBack cb,object param)
    {
        memStream = new MemoryStream();
        _Param = param;
        _CB = cb;
            yield return StartCoroutine(CheckCer());

            DownloadMusicAsyn(url);
    }


    void DownloadMusicAsyn(string url)
    {
        ATrace.Log("DownloadMusicAsyn Thread Start:" + url);
        try {
            // This sets a process-wide callback, so it governs validation for every request that
            // ServicePointManager handles, not only this one.
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.AuthenticationLevel = AuthenticationLevel.MutualAuthRequested;
            if (_HttpsCer != null)
            {
                request.ClientCertificates.Add(_HttpsCer);
            }
            RequestState rs = new RequestState();
            rs.m_request = request;
            ATrace.Log("BeginGetResponse Start");
            // Returns immediately; RespCallback runs later on a thread-pool thread with rs as its
            // AsyncState.
            request.BeginGetResponse(RespCallback, rs);
            ATrace.Log("BeginGetResponse End");
        }catch(System.Exception e) {
            ATrace.LogError(e.ToString());
            // Any setup failure ends the download with memStream still empty, so the callback gets
            // a zero-length array.
            _LoadFinish = true;
        }
    }
    void RespCallback(System.IAsyncResult result)
    {
        ATrace.Log("RespCallback 0");
        try {
            RequestState state = (RequestState)result.AsyncState;
            HttpWebRequest request = state.m_request;

            ATrace.Log("RespCallback EndGetResponse");
            // HTTP error statuses surface here as a WebException and land in the catch below.
            state.m_response = (HttpWebResponse)request.EndGetResponse(result);

            Stream responseStream = state.m_response.GetResponseStream();
            state.m_streamResponse = responseStream;
            responseStream.BeginRead(state.m_bufferRead, 0, HttpsUtility.m_buffetSize, new AsyncCallback(ReadCallBack), state);
        }
        catch (System.Exception e){
            ATrace.LogError(e.ToString());
            WebException we = e as WebException;
            // Closes the error response that a WebException may carry, releasing its connection.
            if (we != null && we.Response != null) we.Response.Close();
            _LoadFinish = true;
        }

    }

    // To make HTTPS request
    public bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        // Accepts a server certificate only when no SSL policy error was reported.
        return sslPolicyErrors == SslPolicyErrors.None;
    }
    void ReadCallBack(System.IAsyncResult result)
    {
        ATrace.Log("ReadCallBack");
        try {
            RequestState state = (RequestState)result.AsyncState;
            Stream responseStream = state.m_streamResponse;
            //data read according to the buffer dimensions
            int read = responseStream.EndRead(result);
            ATrace.Log("read size =" + read);
            // A count of 0 means end of stream; any positive count is appended and another read is
            // issued, so a 2500-byte body might arrive as 1024, 1024, 452 and then 0.
            if (read > 0)
            {
                memStream.Write(state.m_bufferRead, 0, read);
                memStream.Flush();
                state.m_bufferRead = new Byte[HttpsUtility.m_buffetSize];
                responseStream.BeginRead(state.m_bufferRead, 0, HttpsUtility.m_buffetSize, new AsyncCallback(ReadCallBack), state);
            }
            else
            {
                state.m_response.Close();
                _LoadFinish = true;
            }
        }
        catch (System.Exception e)
        {
            ATrace.LogError(e.ToString());
            // 读取中途失败：关闭连接，回调空数据（与请求失败时相同），不把残缺数据当成完整结果
            ((RequestState)result.AsyncState).m_response.Close();
            memStream.SetLength(0);
            _LoadFinish = true;
        }
    }

    /// <summary>
    /// Matches the WaitOrTimerCallback shape; on timeout it aborts the request if state is an
    /// HttpWebRequest.
    /// </summary>
    private void TimeoutCallback(object state, bool timeout)
    {
        if (timeout)
        {
            HttpWebRequest request = state as HttpWebRequest;

            if (request != null)
            {
                request.Abort();
            }
            // Destroying the object here means Update never runs again, so the callback is not
            // invoked.
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Runs on the main thread, unlike the network callbacks, so the callback can safely use Unity
    /// APIs.
    /// </summary>
    private void Update()
    {
        if (_LoadFinish)
        {
            if (_CB != null)
            {
                byte[] data = new byte[memStream.Length];
                //设置当前流的位置为流的开始
                memStream.Seek(0, SeekOrigin.Begin);
                // Rewinding first is required because the writes left the position at the end of
                // the stream.
                memStream.Read(data, 0, (int)memStream.Length);
                _CB(data, _Param);
            }
            // The object is destroyed even when no callback was given, so each component serves
            // exactly one download.
            Destroy(gameObject);
        }
    }
}
