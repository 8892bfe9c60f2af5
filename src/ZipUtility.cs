using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

/// <summary>
/// Packs files and folders into one zip archive (System.IO.Compression). A file becomes an entry
/// named after the file; a folder becomes "folder/..." with everything under it.
/// </summary>
public static class ZipUtility
{
    /// <summary>The type of the callback field PIPlayerService passes; it is never set.</summary>
    public abstract class ZipCallback
    {
    }

    /// <summary>
    /// Writes outputPathName (replacing an existing file) holding every given file and folder.
    /// Returns false, and logs the reason, when the list is empty, a path does not exist or writing
    /// fails. password and cb are not used: the program's one caller passes neither.
    /// </summary>
    public static bool Zip(string[] fileOrDirectoryArray, string outputPathName, string password, ZipCallback cb)
    {
        bool result = false;
        if (fileOrDirectoryArray == null || fileOrDirectoryArray.Length == 0 || string.IsNullOrEmpty(outputPathName))
        {
            Debug.LogError("ZipUtility.Zip: nothing to zip or no output path");
        }
        else
        {
            string output = Path.GetFullPath(outputPathName);
            try
            {
                string dir = Path.GetDirectoryName(output);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                using (FileStream stream = new FileStream(output, FileMode.Create, FileAccess.Write))
                using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    foreach (string path in fileOrDirectoryArray)
                    {
                        if (Directory.Exists(path))
                        {
                            AddDirectory(archive, path, "", output);
                        }
                        else if (File.Exists(path))
                        {
                            AddFile(archive, path, "", output);
                        }
                        else
                        {
                            throw new FileNotFoundException("no such file or folder", path);
                        }
                    }
                }
                result = true;
            }
            catch (Exception e)
            {
                Debug.LogError("ZipUtility.Zip: " + e.Message);
                if (File.Exists(output))
                {
                    File.Delete(output);
                }
            }
        }
        return result;
    }

    private static void AddFile(ZipArchive archive, string file, string parentPath, string output)
    {
        // The archive being written may sit inside a zipped folder: leave it out.
        if (string.Equals(Path.GetFullPath(file), output, StringComparison.Ordinal))
        {
            return;
        }
        archive.CreateEntryFromFile(file, parentPath + Path.GetFileName(file));
    }

    private static void AddDirectory(ZipArchive archive, string folder, string parentPath, string output)
    {
        string entryName = parentPath + Path.GetFileName(Path.TrimEndingDirectorySeparator(folder)) + "/";
        archive.CreateEntry(entryName);
        foreach (string file in Directory.GetFiles(folder))
        {
            AddFile(archive, file, entryName, output);
        }
        foreach (string sub in Directory.GetDirectories(folder))
        {
            AddDirectory(archive, sub, entryName, output);
        }
    }
}
