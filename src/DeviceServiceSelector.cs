/*
 * Saves the chosen device service name and switches the app configuration to it. The name is
 * stored in PlayerPrefs, the matching appinfo config is loaded, and the name is written to a file
 * under streaming assets.
 */
using UnityEngine;
using System.IO;
using System.Text;

public static class DeviceServiceSelector
{
    /// <summary>
    /// 设备服务名
    /// </summary>
    public static string CurrentDeviceServiceName = "";

    public static void SetDeviceService(string servicename)
    {
        UnityEngine.PlayerPrefs.SetString("servicename", servicename);
        Debug.LogFormat("servicename:{0}", PlayerPrefs.GetString("servicename"));
        UnityEngine.PlayerPrefs.Save();

        // 更换配置资源, 由于这是脱离于资源管理器的使用, 所以直接读Resources下文件
        Singleton<AppInfoConfig>.Instance.Init("Xml/Hardware/Series/" + servicename + "/appinfo");

        // The old file is deleted first so that FileMode.CreateNew can open the path. The name is
        // written as UTF-16 little-endian bytes, with no byte order mark and no length prefix.
        string path = Application.streamingAssetsPath + "/deviceservice.bytes";
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        // 强制创建文件
        Stream fs = new FileStream(path, FileMode.CreateNew);
        byte[] buffer = new UnicodeEncoding().GetBytes(servicename);
        BinaryWriter bwriter = new BinaryWriter(fs);
        bwriter.Write(buffer);
        bwriter.Close();
        fs.Close();

    }

    public static void GetDeviceService()
    {
        CurrentDeviceServiceName = "PiPlayer";
    }

}
