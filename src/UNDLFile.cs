/*
 * Holds the state of one download: file name, source URL, target directory, progress, an optional
 * expected size, and an optional RawFile from the hardware interface. Callers read and write these
 * through get/set pairs. Cancelling removes the Transfer location from that RawFile through the
 * local device service.
 */
using UnityEngine;
using HardwareInterface;

/**
 * 下载文件类实例.
 */
public class UNDLFile
{
    /**
    * 文件名称.
    */
    private string name;
    /**
    * url 链接地址.
    */
    private string url;
    /**
    * 下载地址路径.
    */
    private string path;
    /**
    * when complete that value will be 1.0.
    */
    private float progress;
    /**
    * 未指定文件大小,请注意该值可能为0,若下载的时候再获取.
    */
    private long file_size = 0;


    //log的时候会用到的相互对应概念

    private RawFile rawfile;

    /// <summary>
    /// Leaves file_size at 0 and rawfile null. With these defaults, cancelDownload does nothing and
    /// UNDLRunnable's Android progress callback would divide by zero.
    /// </summary>
    public UNDLFile(string name, string url, string path)
    {
        this.name = name;
        this.url = url;
        this.path = path;
    }

    public UNDLFile(string name, string url, string path, long file_size, RawFile rf)
    {
        this.name = name;
        this.url = url;
        this.path = path;
        this.file_size = file_size;
        rawfile = rf;
    }

    public string getName()
    {
        return name;
    }

    public void setName(string name)
    {
        this.name = name;
    }

    public string getUrl()
    {
        return url;
    }

    public void setUrl(string url)
    {
        this.url = url;
    }

    public string getPath()
    {
        return path;
    }

    public void setPath(string path)
    {
        this.path = path;
    }

    public float getProgress()
    {
        return progress;
    }

    public void setProgress(float progress)
    {
        this.progress = progress;
    }

    public long getFile_size()
    {
        return file_size;
    }

    public void setFile_size(long file_size)
    {
        this.file_size = file_size;
    }

    public RawFile getRawFile()
    {
        return rawfile;
    }

    public void cancelDownload()
    {
        // Only the five-argument constructor sets rawfile, so files built with the short
        // constructor skip this step.
        if (rawfile != null)
        {
            HardwareInterfaceManager.Instance.GetLocalDeviceService().RemoveFileLocation(RawFile.LocationFlags
                .Transfer, rawfile);
        }
    }
}
