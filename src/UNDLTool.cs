/*
 * Runs queued file downloads one at a time and routes their outcomes to per-download listeners.
 * downloadFile appends a UNDLRunnable unless one for a file with the same name is already queued,
 * and starts it when nothing is running. StartDownload always runs runnables[0] as a coroutine and
 * records it in currentDLRunnable. Runnables report back through downloadRtn with a tag. Every tag
 * except start and progress removes the runnable, clears currentDLRunnable, notifies the listener
 * and starts the next entry. Awake publishes the static instance and registers an "http" prefix
 * creator.
 */
using System.Collections.Generic;
using HardwareInterface;
using System.Net;
using System;
using UnityEngine;

public class UNDLTool : MonoBehaviour, UNDLRunnableListener
{
    /// <summary>
    /// Tags a runnable passes to downloadRtn; any other value is handled as an exception.
    /// </summary>
    public const int TAG_DOWNLOAD_SUCCESS = 100;
    public const int TAG_DOWNLOAD_CANCEL = 101;
    public const int TAG_DOWNLOAD_FAIL = 102;
    public const int TAG_DOWNLOAD_START = 103;
    public const int TAG_DOWNLOAD_PROGRESS = 104;
    /// <summary>
    /// Set in Awake, so getInstance returns null until a UNDLTool has awoken, and the last one to
    /// wake up wins.
    /// </summary>
    static UNDLTool instance;

    /// <summary>
    /// Download queue; the entry at index 0 is the one that StartDownload runs.
    /// </summary>
    List<UNDLRunnable> runnables = new List<UNDLRunnable>();
    /// <summary>
    /// Null means idle; downloadFile starts a download only when this is null.
    /// </summary>
    UNDLRunnable currentDLRunnable;

    void Awake(){
        instance = this;
        WebRequest.RegisterPrefix("http", new HttpRequestCreator());
    }

    public class HttpRequestCreator : IWebRequestCreate
    {
        public WebRequest Create(Uri uri)
        {
            return WebRequest.Create(uri);
        }
    }

    public static UNDLTool getInstance()
    {
        return instance;
    }

    public void downloadFile(UNDLFile dlFile,UNDLToolCallbackListener listener)
    {
        // Duplicates are matched by file name; a second request for a queued name is dropped, and
        // its listener receives no callbacks.
        if (!checkExistDownloadFile(dlFile)) {
            UNDLRunnable runnable = new UNDLRunnable (dlFile,listener, this);
            runnables.Add (runnable);
            // When a download is already running, the new entry waits until a terminal tag calls
            // StartDownload.
            if (currentDLRunnable == null) {
                StartDownload ();
            }else{
                Debug.Log ("*****currentDLRunnable exist, just add to DLlist -> " + currentDLRunnable.getDlFile().getName());
            }
        }
    }

    void StartDownload()
    {
        // With an empty queue, nothing starts and currentDLRunnable keeps its value.
        if (runnables.Count > 0) {
            currentDLRunnable = runnables [0];
            StartCoroutine (runnables [0].run ());
        }
    }

    /// <summary>
    /// Cancels and clears every queued runnable but leaves currentDLRunnable unchanged.
    /// </summary>
    public void CancelDownload()
    {
            for (int i = 0; i < runnables.Count; i++)
            {
                runnables[i].cancelDownload();
            }

            runnables.Clear();
    }
    //外部取消 與取消所有不同
    public void CancelFileDownload(List<RawFile> rawFiles)
    {
        // Iterates backward so that Remove does not shift entries not yet visited.
        for (int i = runnables.Count - 1; i >= 0 ; i--)
        {
            UNDLRunnable runner = runnables[i];
            RawFile file = runner.getDlFile().getRawFile();

            // Contains uses RawFile equality, so only files equal to one in rawFiles are
            // cancelled.
            if (rawFiles.Contains(file))
            {
                // If the match is at the head, it is the running download; clearing
                // currentDLRunnable lets the next downloadFile call start one.
                if (runnables[0] == runner) { currentDLRunnable = null; }
                runner.cancelDownload();
                runnables.Remove(runner);
            }
        }
    }


    /// <summary>
    /// Logs the queued names and the current runnable, then clears the queue without cancelling any
    /// runnable or resetting currentDLRunnable.
    /// </summary>
    public void SetDownLoadState()
    {
        
        Debug.Log("***setIsCancleDownLoad(): counts:" + runnables.Count);

        string debug = "";
        for (int i = 0; i < runnables.Count; i++)
        {
            
            debug += runnables[i].getDlFile().getName();
            debug += "\n";
        }
        Debug.Log(debug);
        if (currentDLRunnable != null)
        {
            Debug.Log("*****currenctRunnable ->" + currentDLRunnable.getDlFile().getName());
        }
        runnables.Clear();
    }
    bool checkExistDownloadFile(UNDLFile dlFile)
    {
        bool isExist = false;
        int count = runnables.Count;
        // An empty queue can hold no duplicate; otherwise this is a linear scan by name that stops
        // at the first match.
        if (count <= 0) {
            isExist = false;
            return isExist;
        } else {
            for (int i = 0; i < count; i++) {
                UNDLRunnable runnable = runnables [i];
                if (dlFile.getName () == runnable.getDlFile ().getName ()) {
                    isExist = true;
                    break;
                }
            }
        }
        return isExist;
    }

    /// <summary>
    /// Start and progress only notify the listener; every other tag ends the runnable and advances
    /// the queue.
    /// </summary>
    public void downloadRtn(int tag,UNDLRunnable runnable){

        if (tag != TAG_DOWNLOAD_PROGRESS) {
            Debug.LogFormat ("downloadTag:{0}", tag);
        }
        switch (tag) {
        case TAG_DOWNLOAD_START:
            callbackDLStart (runnable);
            break;
        case TAG_DOWNLOAD_SUCCESS:
            callbackDLSuccess (runnable);
            break;
        case TAG_DOWNLOAD_CANCEL:
            callbackDLCancel (runnable);
            break;
        case TAG_DOWNLOAD_FAIL:
            callbackDLFail (runnable);
            break;
        case TAG_DOWNLOAD_PROGRESS:
            callbackDLProgress (runnable);
            break;
        default:
            callbackDLException (runnable);
            break;
        }
    }
    void callbackDLStart(UNDLRunnable runnable)
    {
        // With no listener, nothing is notified, but the queue still advances on terminal tags.
        if (runnable.callbackListener != null) {
            runnable.callbackListener.downloadStartRtn (runnable.getDlFile ().getName ());
        }
    }
    void callbackDLCancel(UNDLRunnable runnable)
    {
        Debug.Log("callbackDLCancel() name=" + runnable.getDlFile().getName() + "  runnable:"+ runnables.Count);
        currentDLRunnable = null;
        runnables.Remove (runnable);
        if (runnable.callbackListener != null) {
            runnable.callbackListener.downloadCancelRtn (runnable.getDlFile ().getName ());
        }
        StartDownload ();
    }
    void callbackDLSuccess(UNDLRunnable runnable)
    {
        Debug.Log("callbackDLSuccess() name=<color=green>" + runnable.getDlFile().getName() + "</color>  runnable:" + runnables.Count);
        currentDLRunnable = null;
        // Removal happens before the count check, so with A and B queued, A's success gives only
        // downloadSuccessRtn, while B's success gives downloadallSuccess and then
        // downloadSuccessRtn.
        runnables.Remove (runnable);
        if (runnable.callbackListener != null) {
            if (runnables.Count == 0) {
                runnable.callbackListener.downloadallSuccess (runnable.getDlFile ().getName ());
            }
            runnable.callbackListener.downloadSuccessRtn (runnable.getDlFile ().getName ());
        }
        // Removal has already happened, so runnables[0] is now the next queued entry.
        StartDownload ();
    }
    void callbackDLFail(UNDLRunnable runnable)
    {
        currentDLRunnable = null;
        runnables.Remove (runnable);
        if (runnable.callbackListener != null) {
            // Passes the runnable's dlError to the listener along with the file name.
            runnable.callbackListener.downloadFailRtn (runnable.getDlFile ().getName (), runnable.dlError);
        }
        StartDownload ();
    }
    void callbackDLProgress(UNDLRunnable runnable)
    {
        if (runnable.callbackListener != null) {
            // Progress does not touch the queue; it only forwards the file's current progress.
            runnable.callbackListener.downloadProgressRtn (runnable.getDlFile ().getName (), runnable.getDlFile ().getProgress ());
        }
    }
    void callbackDLException(UNDLRunnable runnable)
    {
        Debug.LogError("callbackDLException() name:" + runnable.getDlFile().getName() + " error:" + runnable.dlError + "  runnable:" + runnables.Count);
        currentDLRunnable = null;
        runnables.Remove (runnable);
        if (runnable.callbackListener != null) {
            runnable.callbackListener.downloadExceptionRtn (runnable.getDlFile ().getName ());
        }
        StartDownload ();
    }
}
