/*
 * Keeps an in-memory snapshot of media files, keyed by file name, where each RawFile records
 * through flags whether it exists locally, on the remote device or in transfer. It also builds the
 * local folder paths those files live in. Scans of the media folder or of a chosen folder add or
 * update entries through AddFileLocation, which merges a new sighting into any existing entry
 * instead of replacing it. ClearNotExist prunes entries left with neither a local nor a remote
 * flag. Query methods filter the snapshot by location and type, or group it by creation day or
 * month with the newest group first.
 */
using Ookii.Dialogs;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.IO;
using System.Security.Policy;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace HardwareInterface
{
    public class LocalDeviceServiceBase : ServiceBase
    {
        protected string XTAG_UID = "uid";
        protected string XTAG_SSID = "ssid";
        protected string XTAG_SSIDPWD = "ssidpwd";
        protected string XTAG_VERSION = "version";
        /// <summary>
        /// The folder scans below skip any file whose full path contains this text, and GetTempTag
        /// hands the same text out to callers.
        /// </summary>
        protected string DL_TMP_TAG = "_DLTMP";

        /// <summary>
        /// Base address that GetDownloadServerUrl prefixes to a path, so the path passed there
        /// should start with a slash.
        /// </summary>
        protected string DEVICE_IPADDR = "http://192.168.100.1:80";
        public RawFile _LatestFile;
        protected static string MAIN_DIR = "/main";
        protected static string DATA_FILE = "/data.txt";

        protected static string MEDIA_DIR = "/media";
        protected static string UPDATE_DIR = "/update";
        protected static string THUMB_DIR = "/thumb";
        protected static string DOWNLOAD_DIR = "/download";
        protected static string CACHE_DIR = "/cache";

        protected static string EVENT_DIR = "/event";
        protected static string TIME_LOCATION_DIR = "/time-location";
        /// <summary>
        /// Media folder chosen through SetMediaPath; while it is empty, GetMediaPath falls back to
        /// the media folder under persistent data.
        /// </summary>
        protected string SELECT_MEDIAPATH = "";
        [HideInInspector]
        public Dictionary<string, RawFile> _FilesStateShot = new Dictionary<string, RawFile>();

        [HideInInspector]
        protected RawDevice _ConnectedDevice = null;
        [HideInInspector]
        public long size_left = long.MaxValue;
        [HideInInspector]
        public long size_total = long.MaxValue;
        [HideInInspector]
        public bool _IsOnline = false;
        public string GetDownloadServerUrl(string filepath="")
        {
            return DEVICE_IPADDR + filepath;
        }

        public string GetMainPath(string file = "")
        {
            // Each getter builds its path under Application.persistentDataPath plus /main. Most of
            // them create the folder first, so callers can write to the returned path at once.
            // With the default empty file argument the folder itself is returned, ending in a
            // slash.
            string path = Application.persistentDataPath + MAIN_DIR + "/";
            checkDir(path);
            return path + file;
        }

        public string GetDataFilePath()
        {
            // Unlike GetMainPath, this getter does not create the main folder itself.
            return Application.persistentDataPath + MAIN_DIR + DATA_FILE;
        }


        public string GetMediaPath(string file = "")
        {
            // A chosen media folder is used as given and is not created here. Path.Combine with an
            // empty file name returns that folder unchanged.
            if (StringExtension.IsNullOrEmpty(SELECT_MEDIAPATH))
            {
                string path = Application.persistentDataPath + MAIN_DIR + MEDIA_DIR + "/";
                checkDir(path);
                return path + file;
            }
            else
            {
                return Path.Combine(SELECT_MEDIAPATH, file);
            }

        }

        public void SetMediaPath(string path)
        {
            SELECT_MEDIAPATH = path;
        }


        public string GetCachePath(string file = "")
        {
            string path = Application.persistentDataPath + MAIN_DIR + CACHE_DIR + "/";
            checkDir(path);
            return path + file;
        }

        public string GetEventPath(string file = "")
        {
            string path = Application.persistentDataPath + MAIN_DIR + EVENT_DIR + "/";
            checkDir(path);
            return path + file;
        }

        public string GetThumbPath(string file = "")
        {
            string path = Application.persistentDataPath + MAIN_DIR + THUMB_DIR + "/";
            checkDir(path);
            return path + file;
        }

        public string GetShareThumbPath(string file = "")
        {
            // Resolves to the same thumb folder as GetThumbPath.
            string path = Application.persistentDataPath + MAIN_DIR + THUMB_DIR + "/";
            checkDir(path);
            return path + file;
        }


        public string GetTimeLocationPath(string file = "")
        {
            string path = Application.persistentDataPath + MAIN_DIR + TIME_LOCATION_DIR + "/";
            checkDir(path);
            return path + file;
        }

        public string GetUpdatePath(string file = "")
        {
            // Unlike most getters, this one does not create the update folder, so callers must
            // create it before writing there.
            return Application.persistentDataPath + MAIN_DIR + UPDATE_DIR + "/" + file;
        }

        public string GetDonwloadPath(string file = "")
        {
            // As with GetUpdatePath, the download folder is not created here.
            return Application.persistentDataPath + MAIN_DIR + DOWNLOAD_DIR + "/" + file;
        }

        public string GetTempTag()
        {
            return DL_TMP_TAG;
        }

        private void checkDir(string filePath)
        {
            if (filePath == null)
            {
                Debug.LogError("checkDir() filePath == null!");
            }
            // Directory.CreateDirectory also creates any missing parent folders, so the nested
            // main subfolders need no separate step to create main.
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
        }

        protected virtual void Awake()
        {}

        public override void Init()
        {
            // Init and Deinit leave the same state: offline, no known files and no connected
            // device, so a restarted service begins from an empty snapshot.
            _IsOnline = false;
            _FilesStateShot.Clear();
            _ConnectedDevice = null;
        }

        public override void Deinit()
        {
            _IsOnline = false;
            _FilesStateShot.Clear();
            _ConnectedDevice = null;
        }

        // check local dir files and add in files
        public List<RawFile> CheckLocalFiles()
        {
            // Scans the resolved media folder, either the chosen one or the default. Entries
            // already in the snapshot are updated in place rather than replaced.
            string camdir = GetMediaPath();
            HardwareInterfaceManager.checkDir(camdir);
            DirectoryInfo camDir = new DirectoryInfo(camdir);
            if (camDir.Exists)
            {
                // Patterns are listed in both cases because matching can be case-sensitive on some
                // platforms. Where it is not, one file can appear more than once; entries are
                // keyed by name, so the repeat only refreshes the same RawFile.
                List<FileInfo> fileList = new List<FileInfo>(camDir.GetFiles("*.mp4"));
                fileList.AddRange(camDir.GetFiles("*.jpeg"));
                fileList.AddRange(camDir.GetFiles("*.jpg"));
                fileList.AddRange(camDir.GetFiles("*.MP4"));
                fileList.AddRange(camDir.GetFiles("*.JPG"));
                fileList.AddRange(camDir.GetFiles("*.png"));
                fileList.AddRange(camDir.GetFiles("*.PNG"));
                // Files whose names contain VR_ are left out of the snapshot entirely.
                fileList.RemoveAll(f => f.Name.Contains("VR_"));
                if (fileList.Count > 0)
                {
                    // The name sort only fixes the order in which entries are processed; the
                    // returned list comes from the dictionary and is not sorted again.
                    fileList.Sort(delegate (FileInfo x, FileInfo y)
                    {
                        return x.Name.CompareTo(y.Name);
                    });
                    for (int i = 0; i < fileList.Count; i++)
                    {
                        if (!fileList[i].FullName.Contains(DL_TMP_TAG))
                        {
                            string name = fileList[i].Name;
                            // Reusing an existing entry keeps its remote flag and URL, so a file
                            // present on both sides stays one record.
                            RawFile file = GetFile(name);
                            if (file == null)
                            {
                                file = new RawFile(name);
                            }
                            file.setSize(fileList[i].Length);
                            // Every rescan resets selection, so any earlier selection of a local
                            // file is lost.
                            file.setSelected(false);
                            file.setLocation(fileList[i].FullName);
                            file.setVisibleOnMobile(true);
                            // The extension test runs on the lower-cased full path. PNG files pass
                            // it, but GetLocalPhotoResolution reads only JPEG headers, so their
                            // height and width end up 0.
                            if (fileList[i].FullName.ToLower().Contains(".jpg") || fileList[i].FullName.ToLower().Contains(".png") || fileList[i].FullName.ToLower().Contains(".jpeg"))
                            {
                                int height;
                                int width;
                                GetLocalPhotoResolution(fileList[i].FullName, out height, out width);
                                file.setHeight(height);
                                file.setWidth(width);
                            }
                            //judge create time or modify time is more latest
                            HardwareInterfaceManager.Instance.GetRemoteDeviceService().SetFileCreateTime(file);
                            //check thumb path
                            HardwareInterfaceManager.Instance.GetRemoteDeviceService().SetLocalThumbFullPathNameByFileName(file);

                            // Sets the Local flag and copies this file's path into the stored
                            // entry.
                            AddFileLocation(RawFile.LocationFlags.Local, file);
                        }
                    }
                }

            }
            else
            {
                Debug.LogFormat("media Path error:{0}", camdir);
            }
            // Prunes only entries whose flags show neither local nor remote presence; this scan
            // adds Local flags but never removes them.
            ClearNotExist();
            // Returns every snapshot entry flagged Local, not only those found in this scan.
            return GetLocalFiles();
        }

        public List<RawFile> LoadDirectoryPhotoFiles(string directoryPath)
        {
            // Clears the whole snapshot first, so afterwards it holds only this folder's files and
            // any remote flags are gone. The snapshot is cleared even when the path is null or
            // empty and null is returned.
            ClearAll();

            if (!StringExtension.IsNullOrEmpty(directoryPath))
            {
                DirectoryInfo camDir = new DirectoryInfo(directoryPath);
                if (camDir.Exists)
                {
                    // Picks up only jpg, jpeg and png. Unlike CheckLocalFiles, there is no VR_
                    // filter, no size, resolution or create-time setup, and no sorting.
                    List<FileInfo> fileList = new List<FileInfo>(camDir.GetFiles("*.jpg"));
                    fileList.AddRange(camDir.GetFiles("*.jpeg"));
                    fileList.AddRange(camDir.GetFiles("*.png"));
                    if (fileList.Count > 0)
                    {
                        for (int i = 0; i < fileList.Count; i++)
                        {
                            if (!fileList[i].FullName.Contains(DL_TMP_TAG))
                            {

                                string name = fileList[i].Name;




                                // After ClearAll, this lookup finds an entry only when a name
                                // repeats within the list, such as one file matched by two
                                // patterns.
                                RawFile file = GetFile(name);

                                if (file == null)
                                {
                                    file = new RawFile(name);
                                }

                                file.setLocation(fileList[i].FullName);

                                AddFileLocation(RawFile.LocationFlags.Local, file);
                            }
                        }
                    }

                }
                else
                {
                    Debug.LogFormat("media Path error:{0}", directoryPath);
                }
                // A folder that does not exist yields an empty list, while a null or empty path
                // yields null.
                return GetLocalFiles();
            }
            else
            {
                return null;
            }

        }

        public List<RawFile> LoadDirectoryVideoFiles(string directoryPath)
        {
            // Same flow as LoadDirectoryPhotoFiles with video extensions: the snapshot is cleared
            // first, then only the location and the Local flag are set.
            ClearAll();
            if (!StringExtension.IsNullOrEmpty(directoryPath))
            {
                DirectoryInfo camDir = new DirectoryInfo(directoryPath);
                if (camDir.Exists)
                {
                    List<FileInfo> fileList = new List<FileInfo>(camDir.GetFiles("*.mp4"));
                    fileList.AddRange(camDir.GetFiles("*.mov"));
                    fileList.AddRange(camDir.GetFiles("*.mkv"));
                    fileList.AddRange(camDir.GetFiles("*.m4v"));
                    if (fileList.Count > 0)
                    {
                        for (int i = 0; i < fileList.Count; i++)
                        {
                            if (!fileList[i].FullName.Contains(DL_TMP_TAG))
                            {

                                string name = fileList[i].Name;




                                RawFile file = GetFile(name);

                                if (file == null)
                                {
                                    file = new RawFile(name);
                                }
                                file.setLocation(fileList[i].FullName);


                                AddFileLocation(RawFile.LocationFlags.Local, file);
                            }
                        }
                    }

                }
                else
                {
                    Debug.LogFormat("media Path error:{0}", directoryPath);
                }
                return GetLocalFiles();

            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Reads a JPEG's pixel size by walking its marker segments from the start of the file up
        /// to the start-of-scan marker. Returns 1 once a SOF0 frame header has been read and 0
        /// otherwise. Height and width stay 0 when the file is missing, is not a JPEG (as with PNG)
        /// or ends early.
        /// </summary>
        public static int GetLocalPhotoResolution(string fileName, out int height, out int width)
        {
            height = 0;
            width = 0;
            int _nOK = 0;
            if (!File.Exists(fileName))
                return _nOK;

            // Every return path below closes the stream before leaving.
            FileStream fs = File.OpenRead(fileName);
            //every jpeg content begin with 255 216
            int x = fs.ReadByte();
            int y = fs.ReadByte();
            if (x != 255 || y != 216)
            {
                fs.Close();
                return _nOK;
            }

            long offset = 0;
            while (true)
            {
                // Outside a marker the loop steps one byte at a time until it meets 255; a read of
                // -1 means end of file and ends the search.
                x = fs.ReadByte();
                if (x < 0)
                {
                    fs.Close();
                    return _nOK;
                }
                if (x == 255)
                {
                    // Repeated 255 bytes are fill before a marker, so the first byte that is not
                    // 255 is the marker code.
                    do
                    { y = fs.ReadByte(); } while (y == 255);
                    // With offset set to the current position, markers that have no length field
                    // leave the stream where it is when offset is applied below.
                    offset = fs.Position;
                    // Codes 0 and 1 are not treated as segment markers, so no length is read for
                    // them.
                    if (y != 0 && y != 1)
                    {
                        if (y == 192)//SOF0
                        {
                            // The segment length is big-endian and counts its own two bytes. With
                            // the stream at P after the marker code and length bytes 0x00 0x11
                            // (17), offset becomes (P+1) + 0 + 17 - 2 = P+16, the segment's last
                            // byte. The outer scan then moves on to the next 255.
                            offset = fs.ReadByte() * 256;//next offset 2 byte
                            offset = fs.Position + offset + fs.ReadByte() - 2;//-2 is skip 2 byte
                            fs.ReadByte();//skip 1 byte,not important
                            // Height, then width, follow the skipped byte as two big-endian bytes
                            // each: bytes 0x01 0xE0 give 1*256 + 224 = 480.
                            height = fs.ReadByte() * 256;
                            height = height + fs.ReadByte();
                            width = fs.ReadByte() * 256;
                            width = width + fs.ReadByte();
                            // This test only lets _nOK rise from 0 to 1, so a later SOF0 segment
                            // overwrites height and width but leaves the result at 1.
                            if (!(_nOK == 1 || _nOK >= 3))
                                _nOK++;
                        }
                        else if ((y >= 208) && (y <= 215))
                        {

                        }
                        else
                        {
                            // Any other marker, including start-of-scan 0xDA, has its length read
                            // the same way, so the jump lands at the end of its segment.
                            offset = fs.ReadByte() * 256;//next offset 2 byte
                            offset = fs.Position + offset + fs.ReadByte() - 2;
                        }
                    }
                    // Stops with the current result, which may already be 1, when the stream
                    // position or the jump target reaches the end of the file.
                    if (fs.Position >= fs.Length || (offset + 1) >= fs.Length)//prevent file error: a read past the end of a cut-off file
                    {
                        fs.Close();
                        return _nOK;
                    }
                    fs.Position = offset;
                    // The scan stops at start-of-scan after the jump, since the frame header comes
                    // before the image data.
                    if (y == 0xda)//SOS
                        break;
                }
            }

            fs.Close();
            return _nOK;
        }

        /// <summary>
        /// Strips the Remote and Transfer flags from every entry, then prunes the entries left
        /// without a local copy.
        /// </summary>
        public void RemoveAllRemoteFile()
        {
            ATrace.Log("RemoveAllRemoteFile");
            foreach (KeyValuePair<string, RawFile> pairs in this._FilesStateShot)
            {
                RawFile file = pairs.Value;
                file.RemoveLocation(RawFile.LocationFlags.Remote);
                file.RemoveLocation(RawFile.LocationFlags.Transfer);
            }
            ClearNotExist();
        }

        public void ClearNotExist()
        {
            // Keys are collected first and removed afterwards, because removing from a Dictionary
            // while enumerating it throws InvalidOperationException.
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, RawFile> pairs in this._FilesStateShot)
            {
                if (!pairs.Value.LocalExist() && !pairs.Value.RemoteExist())
                    list.Add(pairs.Key);
            }
            foreach (string key in list)
            {
                this._FilesStateShot.Remove(key);
            }
        }

        /// <summary>
        /// Uses the same collect-then-remove pattern to drop every key, which leaves the snapshot
        /// empty just as Dictionary.Clear would.
        /// </summary>
        public void ClearAll()
        {
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, RawFile> pairs in this._FilesStateShot)
            {
                list.Add(pairs.Key);
            }

            foreach (string key in list)
            {
                this._FilesStateShot.Remove(key);
            }
        }

        public List<RawFile> GetFiles(
            RawFile.LocationFlags loc = RawFile.LocationFlags.Local | RawFile.LocationFlags.Remote,
            RawFile.FileType type = RawFile.FileType.TYPE_PHOTO | RawFile.FileType.TYPE_VIDEO)
        {
            // Flattens the day groups in their order, so files come out newest day first and,
            // within a day, in the order that day's list was sorted.
            HashMap<string, List<RawFile>> map = GetFilesDicByCreateDay(loc, type);
            List<RawFile> list = new List<RawFile>();
            for (int i = 0; i < map.GetCount(); i++)
            {
                List<RawFile> innerList = map.GetValueFromKeyIndex(i);
                foreach (RawFile file in innerList)
                {
                    list.Add(file);
                }
            }
            return list;
        }

        public List<RawFile> GetLocalFiles()
        {
            // Builds a new list on every call; its order follows dictionary enumeration, not
            // creation time.
            List<RawFile> list = new List<RawFile>();
            foreach (KeyValuePair<string, RawFile> pairs in this._FilesStateShot)
            {
                if (pairs.Value.LocalExist())
                {
                    list.Add(pairs.Value);
                }
            }
            return list;
        }

        public List<RawFile> GetRemoteFiles()
        {
            List<RawFile> list = new List<RawFile>();
            foreach (KeyValuePair<string, RawFile> pairs in this._FilesStateShot)
            {
                if (pairs.Value.RemoteExist())
                {
                    list.Add(pairs.Value);
                }
            }
            return list;
        }

        public RawFile GetFile(string name)
        {
            // Looks up by exact name; null means the name is not in the snapshot.
            if (this._FilesStateShot.ContainsKey(name))
                return this._FilesStateShot[name];
            else
                return null;
        }

        public HashMap<string, List<RawFile>> GetFilesDicByCreateDay(RawFile.LocationFlags loc, RawFile.FileType type)
        {
            HashMap<string, List<RawFile>> map = new HashMap<string, List<RawFile>>();
            foreach (KeyValuePair<string, RawFile> pairs in this._FilesStateShot)
            {
                // The type test keeps a file whose type shares any bit with the requested flags,
                // so TYPE_PHOTO | TYPE_VIDEO matches either kind.
                if (pairs.Value.ExistInLocation(loc) && ((pairs.Value.getType() & type) > 0))
                {
                    // The day string used as the group key must parse back through
                    // getCreateTimeByDayString for the sort below to order it.
                    string day = pairs.Value.getCreateTimeDayString();
                    if (map.ContainsKey(day))
                    {
                        map.GetValueFromKey(day).Add(pairs.Value);
                    }
                    else
                    {
                        map.Add(day, new List<RawFile>());
                        map.GetValueFromKey(day).Add(pairs.Value);
                    }
                }
            }
            // Returning 1 when left is earlier sorts in descending order, so a later day's group
            // comes before an earlier day's.
            map.SortByKey(delegate (string left, string right)
            {
                System.DateTime lTime = RawFile.getCreateTimeByDayString(left);
                System.DateTime rTime = RawFile.getCreateTimeByDayString(right);
                if (lTime < rTime)
                {
                    return 1;//lTime is earlier
                }
                else if (lTime > rTime)
                {
                    return -1;//lTime is later
                }
                else
                {
                    return 0;
                }
            });
            for (int i = 0; i < map.GetCount(); i++)
            {
                map.GetValueFromKeyIndex(i).Sort();//recent file upon
            }
            return map;
        }

        public HashMap<string, List<RawFile>> GetFilesDicByCreateMonth(RawFile.LocationFlags loc, RawFile.FileType type)
        {
            // Uses the same filtering and newest-first ordering as GetFilesDicByCreateDay, keyed
            // by month string instead of day.
            HashMap<string, List<RawFile>> map = new HashMap<string, List<RawFile>>();
            foreach (KeyValuePair<string, RawFile> pairs in this._FilesStateShot)
            {
                if (pairs.Value.ExistInLocation(loc) && ((pairs.Value.getType() & type) > 0))
                {
                    string month = pairs.Value.getCreateTimeMonthString();
                    if (map.ContainsKey(month))
                    {
                        map.GetValueFromKey(month).Add(pairs.Value);
                    }
                    else
                    {
                        map.Add(month, new List<RawFile>());
                        map.GetValueFromKey(month).Add(pairs.Value);
                    }
                }
            }
            map.SortByKey(delegate (string left, string right)
            {
                System.DateTime lTime = RawFile.getCreateTimeByMonthString(left);
                System.DateTime rTime = RawFile.getCreateTimeByMonthString(right);
                if (lTime < rTime)
                {
                    return 1;//lTime is earlier
                }
                else if (lTime > rTime)
                {
                    return -1;//lTime is later
                }
                else
                {
                    return 0;
                }
            });
            for (int i = 0; i < map.GetCount(); i++)
            {
                map.GetValueFromKeyIndex(i).Sort();//recent file upon
            }
            return map;
        }

        public int GetFileIndexInList(List<RawFile> list, RawFile file)
        {
            // Matches by name rather than by reference, so an equal-named copy is also found;
            // returns -1 when absent, and file must not be null.
            for (int i = 0; i < list.Count; i++)
            {
                if (file.getName() == list[i].getName())
                {
                    return i;
                }
            }
            return -1;
        }

        public RawFile GetTransferFile(string key)
        {
            // Each of these getters returns the stored entry only when it carries the requested
            // flag; a known name without that flag gives null, just like an unknown one.
            if (this._FilesStateShot.ContainsKey(key) && this._FilesStateShot[key].ExistInLocation(RawFile.LocationFlags.Transfer))
            {
                return this._FilesStateShot[key];
            }
            else
            {
                return null;
            }
        }

        public RawFile GetLocalFile(string key)
        {
            if (this._FilesStateShot.ContainsKey(key) && this._FilesStateShot[key].LocalExist())
            {
                return this._FilesStateShot[key];
            }
            else
            {
                return null;
            }
        }

        public RawFile GetRemoteFile(string key)
        {
            if (this._FilesStateShot.ContainsKey(key) && this._FilesStateShot[key].RemoteExist())
            {
                return this._FilesStateShot[key];
            }
            else
            {
                return null;
            }
        }

        public RawFile AddFileLocation(RawFile.LocationFlags loc, RawFile file)
        {
            string key = file.getName();
            // An existing entry is kept and updated rather than replaced, so references held
            // elsewhere stay valid and the returned RawFile may differ from the argument.
            if (this._FilesStateShot.ContainsKey(key))
            {
                this._FilesStateShot[key].AddLocation(loc);
                // Copies only the field that belongs to the added location: the path for Local,
                // the URL for Remote, and neither for any other flag.
                if (loc == RawFile.LocationFlags.Local)
                {
                    this._FilesStateShot[key].setLocation(file.getLocation());
                }
                else if (loc == RawFile.LocationFlags.Remote)
                {
                    this._FilesStateShot[key].setUrl(file.getUrlRaw());
                }
                //update info
                this._FilesStateShot[key].setInfo(file.getInfo());
            }
            else
            {
                // A new name stores the caller's own object after flagging it.
                file.AddLocation(loc);
                this._FilesStateShot[key] = file;
            }
            return this._FilesStateShot[key];
        }

        public void RemoveFileLocation(RawFile.LocationFlags loc, RawFile file)
        {
            string key = file.getName();
            if (this._FilesStateShot.ContainsKey(key))
            {
                // ClearNotExist then prunes the whole snapshot, so any other entry without local
                // or remote flags is removed as well.
                this._FilesStateShot[key].RemoveLocation(loc);
                ClearNotExist();
            }
        }

        /// <summary>
        /// Makes one location flag mirror the given list: snapshot entries named in it gain loc,
        /// and all others lose it. Names in the list that are not yet in the snapshot are not
        /// added, and no pruning follows, so entries can be left with no location.
        /// </summary>
        public void AddLocationInListAndRemoveLocationNotInList(List<RawFile> fromlist, RawFile.LocationFlags loc)
        {
            List<string> inListFileNames = new List<string>();

            foreach (RawFile file in fromlist)
            {
                inListFileNames.Add(file.getName());
            }

            foreach (KeyValuePair<string, RawFile> pairs in _FilesStateShot)
            {
                // List.Contains is a linear search, so the cost grows with snapshot size times
                // list size.
                if (inListFileNames.Contains(pairs.Key))
                {
                    pairs.Value.AddLocation(loc);
                }
                else
                {
                    pairs.Value.RemoveLocation(loc);
                }
            }
        }

        public RawDevice GetConnectedDevice()
        {
            return _ConnectedDevice;
        }

        public void SetConnectDevice(string ssid, string ssidpwd, string firmware_versio)
        {
            _ConnectedDevice = new RawDevice();
        }

        public void SetConnectDevice(RawDevice dv)
        {
            // Stores the device as given, null included.
            _ConnectedDevice = dv;
        }
    }
}
