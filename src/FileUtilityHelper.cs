/*
 * Recursive file-system helpers: two delete a file or a directory tree, and one adds up the sizes
 * of files under a path into a total the caller supplies. Each walks
 * Directory.GetFileSystemEntries, handling files directly and recursing into subdirectories.
 */
using System;
using System.IO;

// 一些关于文件操作的工具集(Application子目录下)
public class FileUtilityHelper
{
	
	static public void DeleteFile(string file)
	{// 删除文件或目录
		// Both resets set the top-level path's attributes back to normal so a read-only entry can
		// be deleted. Files found inside a directory are deleted without a reset.
		new DirectoryInfo(file).Attributes = 0;
		File.SetAttributes(file, FileAttributes.Normal);
		if(Directory.Exists(file))
		{//目录
            foreach(string child in Directory.GetFileSystemEntries(file))
            {
                if(File.Exists(child))
                {
                   File.Delete(child);
                }
                else{
					DeleteFile(child);
                }

			}
			Directory.Delete(file);
		}
		else File.Delete(file);
	}

    /// <summary>
    /// 删除文件夹及下边所有文件
    /// </summary>
    static public void DeleteFolder(string dir)
    {
        // Empties dir but leaves dir itself in place. Read-only files are reset to Normal first,
        // and each non-empty subdirectory is emptied recursively before Directory.Delete, which
        // needs an empty directory.
        foreach (string child in Directory.GetFileSystemEntries(dir))
        {
            if (File.Exists(child))
            {
                FileInfo fileInfo = new FileInfo(child);
                if (fileInfo.Attributes.ToString().IndexOf("ReadOnly") != -1)
                    fileInfo.Attributes = FileAttributes.Normal;
                System.IO.File.Delete(child);
            }
            else
            {
                DirectoryInfo childInfo = new DirectoryInfo(child);
                if (childInfo.GetFiles().Length != 0 || childInfo.GetDirectories().Length != 0)
                    DeleteFolder(childInfo.FullName);
                Directory.Delete(child);
            }
        }
    }

    /// <summary>
    /// long 获取文件大小
    /// </summary>
    /// <param name="file"></param>
    /// <param name="defaultSize">初始化Size值,一般情况设定为0</param>
    /// <returns></returns>
    static public void GetFileSize_Long(string file, ref long defaultSize)
    {
        // 递
        if (Directory.Exists(file))
        {
            // defaultSize accumulates across the recursion. For example, a folder holding files of
            // 100 and 250 bytes and a subfolder with 50 bytes raises a starting 0 to 400.
            foreach (string child in Directory.GetFileSystemEntries(file))
            {
                if (File.Exists(child))
                {
                    FileInfo fi = new FileInfo(child);
                    defaultSize += fi.Length;
                }
                else
                {
                    GetFileSize_Long(child, ref defaultSize);
                }
            }
        }
        else defaultSize += new FileInfo(file).Length;
        return;
    }
}
