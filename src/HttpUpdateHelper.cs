using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The update server's requests: the version query and the crash-log upload. Replies reach the callbacks on the main thread.
/// </summary>
public class HttpUpdateHelper
{
    public static HttpUpdateHelper mInstance = new HttpUpdateHelper();

    // The update server; PIPLAYER_UPDATE_URL points it elsewhere (a test server on this machine).
    public static string UpdateUrl
    {
        get
        {
            string url = Environment.GetEnvironmentVariable("PIPLAYER_UPDATE_URL");
            return string.IsNullOrEmpty(url) ? "https://updates.example/api/pilot_piplayer/update?" : url;
        }
    }

    // The log upload sits beside the version query on the same server.
    public static string UploadLogUrl
    {
        get
        {
            Uri uri = new Uri(UpdateUrl);
            return uri.GetLeftPart(UriPartial.Authority) + uri.AbsolutePath.Substring(0, uri.AbsolutePath.LastIndexOf('/') + 1) + "uploadlog";
        }
    }

    public void OnCheckLatestVersion(string url, Action<string> onSuccess, Action<string> onFail)
    {
        MonoSingleton<TimerManager>.Instance.StartCoroutine(Send(UnityWebRequest.Get(url), onSuccess, onFail));
    }

    public void OnUploadLogFile(string zipFilePath, Action<string> onSuccess, Action<string> onFail)
    {
        if (!File.Exists(zipFilePath))
        {
            if (onFail != null) onFail("no file " + zipFilePath);
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("serial_number", SystemInfo.deviceUniqueIdentifier);
        form.AddBinaryData("file", File.ReadAllBytes(zipFilePath), Path.GetFileName(zipFilePath), "application/zip");
        MonoSingleton<TimerManager>.Instance.StartCoroutine(Send(UnityWebRequest.Post(UploadLogUrl, form), onSuccess, onFail));
    }

    private IEnumerator Send(UnityWebRequest request, Action<string> onSuccess, Action<string> onFail)
    {
        request.timeout = 15;
        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        {
            if (onFail != null) onFail(request.error);
        }
        else if (onSuccess != null)
        {
            onSuccess(request.downloadHandler.text);
        }
        request.Dispose();
    }
}
