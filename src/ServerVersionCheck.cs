/*
 * Asks the update server whether a newer app build exists and decides whether to show the update
 * dialog. RequestServerVersion builds a query string from the app version, language, platform and
 * device info and hands it to HttpUpdateHelper with OnSuccess and OnFail as callbacks. OnSuccess
 * parses the JSON reply into the public fields and shows PIUpdateVersionView when an update is
 * offered for a different version. That is gated by the "version,time" record
 * OnCancelUpdateVersion writes to PlayerPrefs on dismissal, which holds back a repeat prompt for
 * the same version until two days pass unless the request was forced.
 */
using System;
using System.Text;
using System.Collections;
using UnityEngine;
using HardwareInterface;
using UnityEngine.UI;

public class ServerVersionCheck : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to wake replaces any earlier one.
    /// </summary>
    public static ServerVersionCheck mInstance;
    [HideInInspector]
    public bool mIsUpdate;
    [HideInInspector]
    public string mVersion;
    string _DownloadAddr = "";
    [HideInInspector]
    public bool mIsShowView;
    string mSize;
    [HideInInspector]
    public string mMd5Str;
    string desc;


    void Awake()
    {
        mInstance = this;
    }

    private void OnDestroy()
    {

    }

    void OnServiceInitComplete(N2C_SERVICE_INIT_COMPLETE msg)
    {
        if (HardwareInterfaceManager.Instance.GetRemoteDeviceService()._NeedServerVersionAutoUpdate)
        {
        }
    }


    /// <summary>
    /// forceShow = true shows the dialog even when the same version was dismissed less than two days ago.
    /// </summary>
    public void RequestServerVersion(bool forceShow)
    {
        Debug.Log("RequestServerVersionTime:" + DateTime.Now);
        mIsShowView = forceShow;

        var allReq = "";
        var curVersion = Application.version;
        var urlPath = GetPlatformUrl();
        var language = GetLanguage();
        var platformName = GetPlatform();
        var query =
            "version=" + curVersion
            + "&local=" + language
            + "&type=" + platformName
            + "&publish=" + "1"
            + "&serial_number=" + SystemInfo.deviceUniqueIdentifier
            + "&device_model=" + SystemInfo.deviceModel
            + "&sys_version=" + SystemInfo.operatingSystem;
        allReq = urlPath + query;

        UTF8Encoding encode = new UTF8Encoding();
        // The round trip through UTF-8 returns ordinary text unchanged; no URL escaping is
        // applied, so SystemInfo values are sent as returned.
        allReq = encode.GetString(encode.GetBytes(allReq));
        HttpUpdateHelper.mInstance.OnCheckLatestVersion(allReq, OnSuccess, OnFail);
    }

    void OnSuccess(string rsp)
    {
        // An empty reply is ignored without calling OnFail.
        if (rsp == "") return;
        Debug.Log(rsp);
        var reply = MiniJSON.jsonDecode(rsp) as Hashtable;
        var status = Convert.ToString(reply["status"]);
        var message = Convert.ToString(reply["message"]);
        // When data is absent, the reads below get null from an empty table; Convert.ToBoolean
        // gives false and Convert.ToString gives an empty string, so mIsUpdate ends false and the
        // no-update branch runs.
        Hashtable data = (Hashtable)reply["data"] ?? new Hashtable(); // 出错的回复可能不带data
        mIsUpdate = Convert.ToBoolean(data["update"]);
        mVersion = Convert.ToString(data["version"]);
        desc = Convert.ToString(data["desc"]);  
        mSize = Convert.ToString(data["size"]);
        mMd5Str = Convert.ToString(data["md5"]);
        // The hash is kept lower-case whatever casing the server sends.
        mMd5Str = mMd5Str.ToLower();
        string url = Convert.ToString(data["url"]);
        if (status == "0" && mIsUpdate)
        {
            _DownloadAddr = url;
            // When the server's version equals the running one, nothing is shown and OnFail is not
            // called either.
            if (Application.version != mVersion)//没落后 服务器发布相同版本
            {
                #region 自定义需求，用户已经提示过的更新，在2天后再次提示
                var recordTime = PlayerPrefs.GetString("VerCancleUpdateTime", "");
                Debug.Log("RecordTime:" + recordTime);
                if (string.IsNullOrEmpty(recordTime))
                {
                    ShowUpdateView();
                    return;
                }
                // recordParts[0] is the dismissed version and recordParts[1] the local time of
                // dismissal, as OnCancelUpdateVersion wrote them.
                string[] recordParts = recordTime.Split(new char[] { ',' });
                Debug.Log("lastUpdateVersion:" + recordParts[0] + "   Time:" + 
                    GetSubDays(Convert.ToDateTime(recordParts[1]), DateTime.Now));
                //上次更新弹窗之后，服务器没有版本更新，但是时间相差2天，重新弹更新，防止用户忘记
                if (recordParts[0] != mVersion)
                {
                    ShowUpdateView();
                    return;
                }
                else
                {
                    if (mIsShowView)
                    {
                        ShowUpdateView();
                        return;
                    }
                    // Whole days, truncated: a dismissal 47 hours ago gives 1 and stays silent,
                    // while 49 hours gives 2 and prompts again.
                    if (GetSubDays(Convert.ToDateTime(recordParts[1]), DateTime.Now) >= 2)
                    {
                        ShowUpdateView();
                        return;
                    }
                }
                #endregion
            }
        }
        else
        {
            // Also reached when status is not "0", so server errors and the no-update case both
            // end as a warning log.
            OnFail("No update");
        }
    }

    /// <summary>
    /// Passes the fields filled by OnSuccess; OnCancelUpdateVersion is the dismissal callback that
    /// writes the record checked on later replies.
    /// </summary>
    public void ShowUpdateView()
    {
        Debug.Log("ShowUpdateView:" + mVersion);
        PIUpdateVersionView.mInstance.ShowUpdateView(mVersion, desc, OnUpdateVersion, OnCancelUpdateVersion,
        _DownloadAddr,mMd5Str);
    }

    /// <summary>
    /// 计算startTime到endTime的时间相减值 单位：（秒）
    /// </summary>
    /// <param name="startTime"></param>
    /// <param name="endTime"></param>
    /// <returns></returns>
    public int GetSubSeconds(DateTime startTime, DateTime endTime)
    {
        TimeSpan start = new TimeSpan(startTime.Ticks);
        TimeSpan end = new TimeSpan(endTime.Ticks);
        // Duration makes the difference non-negative whichever time is later, and the cast
        // truncates, so 90.9 seconds gives 90.
        TimeSpan difference = end.Subtract(start).Duration();

        return (int)difference.TotalSeconds;
    }

    /// <summary>
    /// 计算startTime到endTime的时间相减值 单位：（天）
    /// </summary>
    /// <param name="startTime"></param>
    /// <param name="endTime"></param>
    /// <returns></returns>
    public int GetSubDays(DateTime startTime, DateTime endTime)
    {
        TimeSpan start = new TimeSpan(startTime.Ticks);
        TimeSpan end = new TimeSpan(endTime.Ticks);
        // The same absolute difference truncated to whole days, so the order of the two times does
        // not matter.
        TimeSpan difference = end.Subtract(start).Duration();

        return (int)difference.TotalDays;
    }

    void OnFail(string error)
    {
        Debug.LogWarning(error);
    }

    void OnUpdateVersion()
    {
    }

    void OnCancelUpdateVersion()
    {
        Debug.Log("OnCancelUpdateVersion:" + mVersion + "," + DateTime.Now);
        // DateTime.Now is turned into text with the current culture and read back by
        // Convert.ToDateTime in OnSuccess, which also uses the current culture.
        PlayerPrefs.SetString("VerCancleUpdateTime", mVersion + "," + DateTime.Now);
        PlayerPrefs.Save();
    }


    private string GetPlatformUrl()
    {
        return HttpUpdateHelper.UpdateUrl;
    }

    private string GetLanguage()
    {
        var lang = Singleton<LocalizationConfig>.Instance.GetLanguage();
        // A value outside 0..100 counts as unset and falls back to the system language. 0 means
        // "cn" and every other value "en".
        if (lang < 0 || lang > 100)
        {
            if (Application.systemLanguage == SystemLanguage.Chinese ||
                Application.systemLanguage == SystemLanguage.ChineseTraditional ||
                Application.systemLanguage == SystemLanguage.ChineseSimplified)
                return "cn";
            else
                return "en";
        }
        else if (lang == 0)
            return "cn";
        else
            return "en";
    }
    //windows,macos
    private string GetPlatform()
    {
        // Any other runtime, including non-Windows editors, reports macos.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            return "windows";
        else
            return "macos";

    }
}
