/*
 * StartUpdate runs the Download coroutine on the TimerManager singleton unless one is already
 * running. The coroutine streams the file into the Update folder under persistentDataPath,
 * refreshing the update view's panel every frame from the shared mProgress and mError fields.
 * Afterwards it checks the request error, then the file's MD5; on success it opens the file
 * through the operating system, otherwise it logs the error and deletes the file.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Downloads the new installer, checks its MD5 against the server's, and opens it.
/// </summary>
public class ProgramUpdate
{
    public static ProgramUpdate mInstance = new ProgramUpdate();

    // 0..1 while the installer downloads.
    public float mProgress;
    /// <summary>
    /// Set in the coroutine's first step, which StartCoroutine runs at once, so a second
    /// StartUpdate right after is ignored.
    /// </summary>
    public bool mIsDownloading;
    /// <summary>
    /// Null on success; otherwise the request's error or "md5 mismatch".
    /// </summary>
    public string mError;

    public void StartUpdate(string url, string md5)
    {
        if (mIsDownloading)
            return;
        MonoSingleton<TimerManager>.Instance.StartCoroutine(Download(url, md5));
    }

    private IEnumerator Download(string url, string md5)
    {
        mIsDownloading = true;
        mError = null;
        mProgress = 0;
        // LocalPath leaves out the query string, so the last path segment alone names the file.
        string file = Path.Combine(Application.persistentDataPath, "Update", Path.GetFileName(new Uri(url).LocalPath));
        UnityWebRequest request = new UnityWebRequest(url, "GET", new DownloadHandlerFile(file), null);
        UnityWebRequestAsyncOperation op = request.SendWebRequest();
        while (!op.isDone)
        {
            mProgress = request.downloadProgress;
            ShowProgress();
            yield return null;
        }
        mProgress = 1;
        // After a network or HTTP error the MD5 is not computed.
        if (request.isNetworkError || request.isHttpError)
            mError = request.error;
        else if (FileMD5(file) != md5.ToLower())
            mError = "md5 mismatch";
        // Disposed before the file is opened or deleted.
        request.Dispose();
        mIsDownloading = false;
        ShowProgress();
        if (mError == null)
        {
            Application.OpenURL("file://" + file);
        }
        else
        {
            Debug.LogError("ProgramUpdate: " + mError);
            if (File.Exists(file))
                File.Delete(file);
        }
    }

    // The update view's progress panel for the screen type: its slider, and its text with the percentage or the error.
    private void ShowProgress()
    {
        Transform panel = PIUpdateVersionView.mInstance._MacUpdateView[(int)MonoSingleton<AppMain>.Instance.mCurrentScreenType].transform;
        panel.Find("Progress").GetComponent<Slider>().value = mProgress;
        // The error wins over the percentage; a progress of 0.427 shows "43%".
        panel.Find("Text").GetComponent<Text>().text = mError ?? Mathf.RoundToInt(mProgress * 100) + "%";
    }

    private static string FileMD5(string path)
    {
        using (MD5 md5 = MD5.Create())
        using (FileStream fs = File.OpenRead(path))
            return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "").ToLower();
    }
}
