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
    /// <summary>Optional hooks around each entry and at the end of Zip.</summary>
    public abstract class ZipCallback
    {
        /// <summary>Return false to leave the entry out.</summary>
        public virtual bool OnPreZip(string entryName)
        {
            return true;
        }

        public virtual void OnPostZip(string entryName)
        {
        }

        public virtual void OnFinished(bool result)
        {
        }
    }

    /// <summary>
    /// Writes outputPathName (replacing an existing file) holding every given file and folder.
    /// Returns false, and logs the reason, when the list is empty, a path does not exist or writing
    /// fails. System.IO.Compression cannot encrypt, so a non-empty password also fails; the
    /// program's callers pass null.
    /// </summary>
    public static bool Zip(string[] fileOrDirectoryArray, string outputPathName, string password, ZipCallback cb)
    {
        bool result = false;
        if (fileOrDirectoryArray == null || fileOrDirectoryArray.Length == 0 || string.IsNullOrEmpty(outputPathName))
        {
            Debug.LogError("ZipUtility.Zip: nothing to zip or no output path");
        }
        else if (!string.IsNullOrEmpty(password))
        {
            Debug.LogError("ZipUtility.Zip: password-protected archives are not supported");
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
                            AddDirectory(archive, path, "", output, cb);
                        }
                        else if (File.Exists(path))
                        {
                            AddFile(archive, path, "", output, cb);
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
        if (cb != null)
        {
            cb.OnFinished(result);
        }
        return result;
    }

    private static void AddFile(ZipArchive archive, string file, string parentPath, string output, ZipCallback cb)
    {
        // The archive being written may sit inside a zipped folder: leave it out.
        if (string.Equals(Path.GetFullPath(file), output, StringComparison.Ordinal))
        {
            return;
        }
        string entryName = parentPath + Path.GetFileName(file);
        if (cb != null && !cb.OnPreZip(entryName))
        {
            return;
        }
        archive.CreateEntryFromFile(file, entryName);
        if (cb != null)
        {
            cb.OnPostZip(entryName);
        }
    }

    private static void AddDirectory(ZipArchive archive, string folder, string parentPath, string output, ZipCallback cb)
    {
        string entryName = parentPath + Path.GetFileName(Path.TrimEndingDirectorySeparator(folder)) + "/";
        if (cb != null && !cb.OnPreZip(entryName))
        {
            return;
        }
        archive.CreateEntry(entryName);
        if (cb != null)
        {
            cb.OnPostZip(entryName);
        }
        foreach (string file in Directory.GetFiles(folder))
        {
            AddFile(archive, file, entryName, output, cb);
        }
        foreach (string sub in Directory.GetDirectories(folder))
        {
            AddDirectory(archive, sub, entryName, output, cb);
        }
    }
}
