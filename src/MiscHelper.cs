/*
 * Small static helpers: flipping a 0/1 flag, making sure a directory exists, splitting a file name
 * at its last dot, formatting byte or megabyte counts as rounded strings, and moving a file over
 * an existing destination.
 */
using UnityEngine;
using System;
using System.IO;

public class MiscHelper
{
   
    public static int getOppValue(int value)
    {
        if(value == 0)
        {
            return 1;
        }else
        {
            return 0;
        }
    }
    public static void checkDir(string filePath)
    {
        if (filePath == null)
        {
            Debug.LogError("checkDir() filePath == null!");
        }
        if (Directory.Exists(filePath) == false)
        {
            Directory.CreateDirectory(filePath);
        }
    }

    public static string getExtensionName(string filename)
    {
        if ((!String.IsNullOrEmpty(filename)) && filename.Length > 0)
        {
            // The last dot is used, so "a.tar.gz" yields "gz". A trailing dot, as in "a.", fails
            // the check and the whole name is returned.
            int dot = filename.LastIndexOf('.');
            if ((dot > -1) && (dot < filename.Length - 1))
            {
                return filename.Substring(dot + 1);
            }
        }
        else
        {
            return "";
        }

        return filename;
    }

    public static string getFileNameNoEx(string filename)
    {
        if ((filename != null) && (filename.Length > 0))
        {
            // Cuts at the last dot, so "a.tar.gz" becomes "a.tar". A name with no dot comes back
            // unchanged.
            int dot = filename.LastIndexOf('.');
            if ((dot > -1) && (dot < filename.Length))
            {
                return filename.Substring(0, dot);
            }
        }
        return filename;
    }

    public static string getFileSizeInByte2M(long size)
    {
        // Rounds to two decimals by scaling by 100. For example, 1572864 bytes is 1.5 MB and gives
        // "1.5M".
        return "" + Mathf.Round(size / 1024f / 1024f * 100f) / 100f + "M";
    }

    public static string getFileSizeInM2G(long size)
    {
        // The input is taken as megabytes and divided by 1024 once, so 2560 gives "2.5GB".
        return "" + Mathf.Round((float)(size / 1024.0) * 100f) / 100f + "GB";
    }

    // 格式化文件大小（以G为单位）
    public static String FormatFileSize(long size)
    {
        return "" + Mathf.Round(size / 1024f / 1024f / 1024f * 100f) / 100f + "G";
    }

    //  移动文件(注意,涉及到IO,注意线程问题)
    public static bool moveFile(string from,string to)
    {
        if(File.Exists(from) == false)
        {
            Debug.LogError(from + " can't find!");
            return false;
        }
        // Any existing destination is deleted and its parent directory created first, because
        // File.Move fails if the target exists or its directory is missing.
        FileInfo dst = new FileInfo(to);
        if (dst.Exists)
        {
            dst.Delete();
        }
        if (dst.Directory.Exists == false)
        {
            dst.Directory.Create();
        }
        try
        {
            File.Move(from, to);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
        return true;
    }
}
