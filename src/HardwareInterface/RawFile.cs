/*
 * Represents one camera media file, a photo or a video, whose place is tracked by the LocationFlag
 * bit set: on the camera, on the phone, or in transfer. The AddsFile2RawFile overloads turn camera
 * result records into these objects. Each reuses the record the local device service holds under
 * that name, sets type, mobile visibility and stitch flags, copies metadata, then passes the
 * record to the device services. URL getters prefix the selected device's address. Static helpers
 * filter lists by location, format and parse creation-time strings, and hash files. CompareTo
 * orders records newest first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace HardwareInterface
{
    public class RawFile : IComparable<RawFile>
    {
        /// <summary>
        /// Checked with string Contains against an extension, so any extension appearing inside
        /// this slash-joined text counts as a photo; see getFileTypeByFileName.
        /// </summary>
        public const string PHOTO = "jpg/JPG/jpeg/JPEG/png/PNG";
        public const string VIDEO = "mp4/MP4";
        public const string SOS = "SOS";

        public const int THUMB_WIDTH = 100;
        public const int THUMB_HEIGHT = 100;

        /// <summary>
        /// Bit flags, so a file may hold several at once: Local | Remote is 3, and None (0) means
        /// no location is known.
        /// </summary>
        [Flags]
        public enum LocationFlags
        {
            None,
            Local = 1,
            Remote = 2,
            Transfer = 4
        }

        /// <summary>
        /// Current location bits, changed through bitwise OR in AddLocation and AND-NOT in
        /// RemoveLocation; LocalExist also resyncs the Local bit.
        /// </summary>
        public LocationFlags LocationFlag;

        /// <summary>
        /// Values 1 and 2. The constructor picks one from the name, and the AddsFile2RawFile
        /// overloads may overwrite it.
        /// </summary>
        public enum FileType { TYPE_PHOTO = 1, TYPE_VIDEO = 2 };
        
        private string name;
        public FileType type;
        private long size;
        private string location;
        private string url;
        private string timelen;
        private int width;
        private int height;
        private string thumbUrl;
        private string thumbLocal;
        private string thunmShare;
        private string cache;
        private string codec;
        private string fps;

        public const string PARAM_NAMES = "param_names";
        public const string PARAM_URLS = "param_urls";
        public const string PARAM_INDEX = "param_index";

        private DateTime createtime;
        private object info;

        private bool isUISelected;
        private bool isDownLoad;

        public bool isDirectDownload;
        public bool isVisibleOnMobile;
        public bool isStitch;

        public const int STATE_IN_MEDIA_DIR = 2;
        public const int STATE_IN_DOWNLOAD_DIR = 1;
        public const int STATE_IN_INIT = 0;

        /// <summary>
        /// Receives the URL passed to OnThumbnailReady; may stay null, in which case nothing is
        /// notified.
        /// </summary>
        public ThumbnailListener _ThumbnailListener;

        
        public bool getSelected()
        {
            return isUISelected;
        }

        public string getThumbLocal()
        {
            return this.thumbLocal;
        }

        public void setThumbLocal(string thumbLocal)
        {
            this.thumbLocal = thumbLocal;
        }

        public string getShareThumbLocal() {
            return this.thunmShare;
        }

        public void setShareThumbLocal(string thunmShare) {
            this.thunmShare = thunmShare;
        }

        /// <summary>
        /// Builds an absolute address from the HTTP header, the IP of the device selected at call
        /// time, the port and the stored relative path. It therefore needs a selected device;
        /// getThumbUrlRaw returns the stored path alone.
        /// </summary>
        public string getThumbUrl()
        {
            return OSCAPI.OSCApiUtility._HttpHeader
                + PI8895Network.mInstance._SelectedDevice.ip
                + ":" + OSCAPI.OSCApiUtility._Port
                + thumbUrl;
        }

        public string getThumbUrlRaw()
        {
            return thumbUrl;
        }

        public void setThumbUrl(string thumbUrl)
        {
            this.thumbUrl = thumbUrl;
        }

        public void setSelected(bool isEditing)
        {
            this.isUISelected = isEditing;
        }

        public string getName()
        {
            return name;
        }

        public void setName(string name)
        {
            this.name = name;
        }

        public long getSize()
        {
            return size;
        }

        public void setSize(long size)
        {
            this.size = size;
        }

        public string getLocation()
        {
            return location;
        }

        public void setLocation(string location)
        {
            this.location = location;
        }

        public string getUrlRaw()
        {
            return url;
        }

        /// <summary>
        /// Same composition as getThumbUrl but for the file itself. The address follows whichever
        /// device is selected when this is called, not when the URL was stored.
        /// </summary>
        public string getUrl()
        {
            return OSCAPI.OSCApiUtility._HttpHeader
                + PI8895Network.mInstance._SelectedDevice.ip
                + ":" + OSCAPI.OSCApiUtility._Port
                + url;
        }

        public void setUrl(string url)
        {
            this.url = url;
        }

        public bool getVisibleOnMobile()
        {
            return this.isVisibleOnMobile;
        }

        public void setVisibleOnMobile(bool isVisibleOnMobile)
        {
            this.isVisibleOnMobile = isVisibleOnMobile;
        }

        public bool getStitch()
        {
            return this.isStitch;
        }

        public void setStitch(bool isStitch)
        {
            this.isStitch = isStitch;
        }

        public string getTimeLen()
        {
            return timelen;
        }

        public void setTimeLen(string timelen)
        {
            this.timelen = timelen;
        }

        public int getWidth()
        {
            return width;
        }

        public void setWidth(int width)
        {
            this.width = width;
        }

        public int getHeight()
        {
            return height;
        }

        public void setHeight(int height)
        {
            this.height = height;
        }

        //视频附加信息
        public string getFPS()
        {
            return fps;
        }

        public void setFPS(string fps)
        {
            this.fps = fps;
        }

        public string getCodec()
        {
            return codec;
        }

        public void setCodec(string codec)
        {
            this.codec = codec;
        }

        public DateTime getCreateTime()
        {
            return createtime;
        }

        public string getCreateTimeMonthString()
        {
            return getCreateTimeMonthString(createtime);
        }

        public string getCreateTimeDayString()
        {
            return getCreateTimeDayString(createtime);
        }

        public string getCreateTimeDayTimeString()
        {
            return getCreateTimeDayTimeString(createtime);
        }

        public string getCreatTimeString()
        {
            return getCreateTimeString(createtime);
        }

        public string getCacheFile()
        {
            return cache;
        }

        public void setCacheFile(string cacheLocal)
        {
            cache = cacheLocal;
        }

        /// <summary>
        /// Numbers are not zero padded, so month 3 yields "-3" rather than "-03". The
        /// getCreateTimeBy... parsers below split these strings back on '-'.
        /// </summary>
        public static string getCreateTimeMonthString(DateTime dt)
        {
            return string.Format("{0}-{1}", dt.Year, dt.Month);
        }

        public static string getCreateTimeDayString(DateTime dt)
        {
            return string.Format("{0}-{1}-{2}", dt.Year, dt.Month, dt.Day);
        }

        /// <summary>
        /// Six dash-separated fields, so hour 9, minute 5, second 7 end as "9-5-7";
        /// getCreateTimeByDayTimeString reverses it.
        /// </summary>
        public static string getCreateTimeDayTimeString(DateTime dt)
        {
            return string.Format("{0}-{1}-{2}-{3}-{4}-{5}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
        }

        /// <summary>
        /// Unlike the other formatters, this one pads each field and uses a space and colons. Its
        /// output is therefore not accepted by the parsers below.
        /// </summary>
        public static string getCreateTimeString(DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Reads year and month from the first two fields and fixes the day at 1. Convert.ToInt32
        /// throws on non-numeric text, a missing field throws IndexOutOfRangeException, and an
        /// invalid month throws from the DateTime constructor.
        /// </summary>
        public static DateTime getCreateTimeByMonthString(string monthString)
        {
            string[] time = monthString.Split('-');
            return new DateTime(Convert.ToInt32(time[0]), Convert.ToInt32(time[1]), 1);
        }

        /// <summary>
        /// Needs at least three numeric fields; extra fields, such as those in a full day-time
        /// string, are ignored.
        /// </summary>
        public static DateTime getCreateTimeByDayString(string dayString)
        {
            string[] time = dayString.Split('-');
            return new DateTime(Convert.ToInt32(time[0]), Convert.ToInt32(time[1]), Convert.ToInt32(time[2]));
        }

        /// <summary>
        /// Needs six fields in the order written by getCreateTimeDayTimeString; fewer fields throw.
        /// </summary>
        public static DateTime getCreateTimeByDayTimeString(string dayTimeString)
        {
            string[] time = dayTimeString.Split('-');
            return new DateTime(Convert.ToInt32(time[0]), Convert.ToInt32(time[1]), Convert.ToInt32(time[2]), Convert.ToInt32(time[3]), Convert.ToInt32(time[4]), Convert.ToInt32(time[5]));
        }

        /// <summary>
        /// Returns a new list in input order, and an empty input gives an empty list. Only the
        /// stored Local bit is tested, without the disk check LocalExist does.
        /// </summary>
        public static List<RawFile> GetLocalFilesInList(List<RawFile> files)
        {
            List<RawFile> localFiles = new List<RawFile>();
            foreach (RawFile f in files)
            {
                if ((f.LocationFlag & LocationFlags.Local) != 0)
                {
                    localFiles.Add(f);
                }
            }
            return localFiles;
        }

        /// <summary>
        /// Same filter as GetLocalFilesInList, but on the Remote bit.
        /// </summary>
        public static List<RawFile> GetRemoteFilesInList(List<RawFile> files)
        {
            List<RawFile> remoteFiles = new List<RawFile>();
            foreach (RawFile f in files)
            {
                if ((f.LocationFlag & LocationFlags.Remote) != 0)
                {
                    remoteFiles.Add(f);
                }
            }
            return remoteFiles;
        }

        /// <summary>
        /// Keeps files that are on the camera but not on the phone: Remote set and Local clear.
        /// Flags 2 or 6 pass; 3 does not.
        /// </summary>
        public static List<RawFile> GetRemoteFilesNoLocalInList(List<RawFile> files)
        {
            List<RawFile> remoteFiles = new List<RawFile>();
            foreach (RawFile f in files)
            {
                if ((f.LocationFlag & LocationFlags.Remote) != 0 && (f.LocationFlag & LocationFlags.Local) == 0)
                {
                    remoteFiles.Add(f);
                }
            }
            return remoteFiles;
        }

        /// <summary>
        /// Handles a photo just taken. The name is looked up first, so a record already held keeps
        /// its identity and has its fields refreshed instead of being duplicated.
        /// </summary>
        public static RawFile AddsFile2RawFile(OSCAPI.Camera.takePicture.Results file)
        {
            RawFile rfile = null;
            rfile = HardwareInterfaceManager.Instance.GetLocalDeviceService().GetFile(file.name);
            if (rfile == null)
            {
                rfile = new RawFile(file.name);
            }
            else
            {
                //存在，则不创建
            }

            // Matches by substring in the name or by suffix of the URL. When nothing matches, the
            // type and visibility flags keep whatever the constructor or an earlier call set.
            if (file.name.Contains("jpg") || file.fileUrl.EndsWith("jpg") || file.name.Contains("jpeg") || file.fileUrl.EndsWith("jpeg"))
            {
                rfile.setType(RawFile.FileType.TYPE_PHOTO);

                //先判断16k全景图    来自底层版本2.9
                if (file.width > 16384 || file.height > 16384)
                {
                    // Over 16384 pixels on either side, the photo is hidden on mobile and the
                    // stitch flag is left as it was. A stitched 4000 x 2000 photo falls to the
                    // next branch and becomes visible and stitched.
                    rfile.setVisibleOnMobile(false);
                }
                else if (file.stitch)
                {
                    rfile.setVisibleOnMobile(true);
                    rfile.setStitch(true);
                }
                else
                {
                    rfile.setVisibleOnMobile(false);
                    rfile.setStitch(false);
                }
            }

            // Metadata is copied after classification; a photo gets an empty time length.
            rfile.setUrl(file.fileUrl);
            rfile.setTimeLen("");
            rfile.setWidth(file.width);
            rfile.setHeight(file.height);

            rfile.setThumbUrl(file.thumbnail);
            rfile.setSize(file.size);

            // Runs once every field is filled, so the services see the final name, URLs and size.
            // The record goes to the remote service, then to the local service together with the
            // Remote flag, and back to the remote service last.
            HardwareInterfaceManager.Instance.GetRemoteDeviceService().SetLocalThumbFullPathNameByFileName(rfile);
            HardwareInterfaceManager.Instance.GetLocalDeviceService().AddFileLocation(LocationFlags.Remote, rfile);
            HardwareInterfaceManager.Instance.GetRemoteDeviceService().SetFileCreateTime(rfile);

            return rfile;
        }

        /// <summary>
        /// Handles a finished recording. URLs ending in "sti" are also treated as video, and
        /// duration, frame rate and codec are copied.
        /// </summary>
        public static RawFile AddsFile2RawFile(OSCAPI.Camera.stopCapture.Results file)
        {
            RawFile rfile = null;
            rfile = HardwareInterfaceManager.Instance.GetLocalDeviceService().GetFile(file.name);
            if (rfile == null)
            {
                rfile = new RawFile(file.name);
            }
            else
            {
                //存在，则不创建
            }

            if (file.name.Contains("mp4") || file.fileUrl.EndsWith("mp4")
            || file.fileUrl.EndsWith("sti"))
            {
                rfile.setType(RawFile.FileType.TYPE_VIDEO);

                //先判断8k全景图    来自底层版本2.9.1
                if (file.width > 4096 || file.height > 4096
                    || file.width > UnityEngine.SystemInfo.maxTextureSize
                    || file.height > UnityEngine.SystemInfo.maxTextureSize)
                {
                    // Past 4096 pixels on a side, or past this device's maximum texture size, the
                    // video is always hidden, but the stitch flag still mirrors the camera. A
                    // stitched 5760 x 2880 video is hidden and stitched; a stitched 3840 x 1920
                    // one on a device allowing 4096 textures is visible and stitched.
                    if (!file.stitch)
                    {
                        rfile.setVisibleOnMobile(false);
                        rfile.setStitch(false);
                    }
                    else
                    {
                        rfile.setVisibleOnMobile(false);
                        rfile.setStitch(true);
                    }
                }
                else if (file.stitch)
                {
                    rfile.setVisibleOnMobile(true);
                    rfile.setStitch(true);
                }
                else
                {
                    rfile.setVisibleOnMobile(false);
                    rfile.setStitch(false);
                }
            }

            rfile.setUrl(file.fileUrl);
            rfile.setTimeLen(file.duration);
            rfile.setWidth(file.width);
            rfile.setHeight(file.height);
            rfile.setThumbUrl(file.thumbnail);

            rfile.setFPS(file.fps);
            rfile.setCodec(file.codec);

            rfile.setSize(file.size);

            HardwareInterfaceManager.Instance.GetRemoteDeviceService().SetLocalThumbFullPathNameByFileName(rfile);
            HardwareInterfaceManager.Instance.GetLocalDeviceService().AddFileLocation(LocationFlags.Remote, rfile);
            HardwareInterfaceManager.Instance.GetRemoteDeviceService().SetFileCreateTime(rfile);

            return rfile;
        }

        /// <summary>
        /// Handles listing entries, which may be either kind. It combines the photo test of the
        /// first overload with the video test of the second, checking photo first.
        /// </summary>
        public static RawFile AddsFile2RawFile(OSCAPI.Camera.listFiles.Results.Entry file)
        {
            RawFile rfile = null;
            rfile = HardwareInterfaceManager.Instance.GetLocalDeviceService().GetFile(file.name);
            if (rfile == null)
            {
                rfile = new RawFile(file.name);
            }
            else
            {
                //存在，则不创建
            }

            if (file.name.Contains("jpg") || file.fileUrl.EndsWith("jpg") || file.name.Contains("jpeg") || file.fileUrl.EndsWith("jpeg"))
            {
                rfile.setType(RawFile.FileType.TYPE_PHOTO);
                //先判断16k全景图    来自底层版本2.9
                if (file.width > 16384 || file.height > 16384)
                {
                    rfile.setVisibleOnMobile(false);
                }
                else if (file.stitch)
                {
                    rfile.setVisibleOnMobile(true);
                    rfile.setStitch(true);
                }
                else
                {
                    rfile.setVisibleOnMobile(false);
                    rfile.setStitch(false);
                }
            }
            else if (file.name.Contains("mp4") || file.fileUrl.EndsWith("mp4")
            || file.fileUrl.EndsWith("sti"))
            {
                rfile.setType(RawFile.FileType.TYPE_VIDEO);

                //先判断8k全景图    来自底层版本2.9.1
                if (file.width > 4096 || file.height > 4096
                    || file.width > UnityEngine.SystemInfo.maxTextureSize
                    || file.height > UnityEngine.SystemInfo.maxTextureSize)
                {
                    if (!file.stitch)
                    {
                        rfile.setVisibleOnMobile(false);
                        rfile.setStitch(false);
                    }
                    else
                    {
                        rfile.setVisibleOnMobile(false);
                        rfile.setStitch(true);
                    }
                }
                else if (file.stitch)
                {
                    rfile.setVisibleOnMobile(true);
                    rfile.setStitch(true);
                }
                else
                {
                    rfile.setVisibleOnMobile(false);
                    rfile.setStitch(false);
                }
            }

            rfile.setUrl(file.fileUrl);
            rfile.setTimeLen(file.duration);
            rfile.setWidth(file.width);
            rfile.setHeight(file.height);
            rfile.setThumbUrl(file.thumbnail);

            rfile.setFPS(file.fps);
            rfile.setCodec(file.codec);

            rfile.setSize(file.size);

            HardwareInterfaceManager.Instance.GetRemoteDeviceService().SetLocalThumbFullPathNameByFileName(rfile);
            HardwareInterfaceManager.Instance.GetLocalDeviceService().AddFileLocation(LocationFlags.Remote, rfile);
            HardwareInterfaceManager.Instance.GetRemoteDeviceService().SetFileCreateTime(rfile);

            return rfile;
        }

        /// <summary>
        /// Compares by reference, since RawFile defines no equality, so another object with the
        /// same name is not found. Returns the first matching index or -1.
        /// </summary>
        public static int GetFileIndexInList(List<RawFile> list, RawFile file)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (file == list[i])
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The DateTime constructor throws ArgumentOutOfRangeException for out-of-range parts, such
        /// as month 13.
        /// </summary>
        public void setCreateTime(int year, int month, int day, int hour, int minite, int sec)
        {
            createtime = new DateTime(year, month, day, hour, minite, sec);
        }

        public void setInfo(object info)
        {
            this.info = info;
        }

        public object getInfo()
        {
            return info;
        }

        public FileType getType()
        {
            return type;
        }

        /// <summary>
        /// Streams the file through MD5 and returns 32 lowercase hex characters. Any exception,
        /// such as a missing file, is logged and gives null.
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                FileStream file = new FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read);
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
            return null;
        }

        public void setType(FileType type)
        {
            this.type = type;
        }

        /// <summary>
        /// The type is guessed from the name. Size 0 and the empty location and URL remain until a
        /// setter or AddsFile2RawFile fills them.
        /// </summary>
        public RawFile(string name)
        {
            this.name = name;
            type = getFileTypeByFileName(this.name);
            this.size = 0;
            this.location = "";
            this.url = "";
            this.isUISelected = false;
        }

        /// <summary>
        /// Takes the text after the last '/' or '\\'. With no separator, or a separator as the
        /// final character, the whole string comes back: "a/b.jpg" gives "b.jpg", while "a/" stays
        /// "a/".
        /// </summary>
        private string getFileNameByLocation(string location)
        {
            int index = location.LastIndexOfAny(new char[] { '/', '\\' });
            if (index >= 0 && index < location.Length - 1)
            {
                return location.Substring(index + 1);
            }
            else
            {
                return location;
            }
        }

        /// <summary>
        /// Defaults to photo when the extension helper returns null or empty. Otherwise any
        /// extension not found in PHOTO, including unknown ones, counts as video.
        /// </summary>
        private FileType getFileTypeByFileName(string name)
        {
            FileType rType = FileType.TYPE_PHOTO;
            string extensionName = HardwareInterfaceManager.getExtensionName(name);
            if (string.IsNullOrEmpty(extensionName))
            {
                return rType;
            }
            if (PHOTO.Contains(extensionName))
            {
                rType = FileType.TYPE_PHOTO;
            }
            else
            {
                rType = FileType.TYPE_VIDEO;
            }
            return rType;
        }

        /// <summary>
        /// Not an override of Object.ToString, so string conversion and interpolation do not use
        /// it; it must be called directly.
        /// </summary>
        public String toString()
        {
            return new StringBuilder().Append("CCFile [name=").Append(name)
                    .Append(", size=").Append(size).Append(", location=")
                    .Append(location)
                    .Append(", url=").Append(url)
                    .Append(", type=").Append(type)
                    .Append(", isEditing=").Append(isUISelected)
                    .Append("]").ToString();
        }

        public bool getDownLoad()
        {
            return isDownLoad;
        }

        public void setDownLoad(bool isDownLoad)
        {
            this.isDownLoad = isDownLoad;
        }

        /// <summary>
        /// Bitwise OR adds flags without clearing others, so adding a flag already set changes
        /// nothing.
        /// </summary>
        public void AddLocation(LocationFlags loc)
        {
            LocationFlag |= loc;
        }

        /// <summary>
        /// Clears only the given bits: Local | Remote minus Local leaves Remote.
        /// </summary>
        public void RemoveLocation(LocationFlags loc)
        {
            LocationFlag &= ~loc;
        }

        public bool Transfering()
        {
            return (LocationFlag & LocationFlags.Transfer) > 0;
        }

        /// <summary>
        /// Resyncs the Local bit with the disk on every call before reporting it. File.Exists
        /// returns false for an empty or missing path, which clears the bit.
        /// </summary>
        public bool LocalExist()
        {
            if (File.Exists(this.getLocation()))
            {
                AddLocation(LocationFlags.Local);
            }
            else
            {
                RemoveLocation(LocationFlags.Local);
            }

            return (LocationFlag & LocationFlags.Local) > 0;
        }

        public bool RemoteExist()
        {
            return (LocationFlag & LocationFlags.Remote) > 0;
        }

        /// <summary>
        /// True when any of the given bits is set, so a combined argument means either location;
        /// None always gives false.
        /// </summary>
        public bool ExistInLocation(LocationFlags loc)
        {
            return (LocationFlag & loc) > 0;
        }

        /// <summary>
        /// The comparison is reversed so that List.Sort puts the newest creation time first; equal
        /// times give 0.
        /// </summary>
        public int CompareTo(RawFile other)
        {
            if (this.getCreateTime().CompareTo(other.getCreateTime()) < 0)
            {
                return 1;
            }
            else if (this.getCreateTime().CompareTo(other.getCreateTime()) > 0)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Forwards the URL only when a listener is set.
        /// </summary>
        private void OnThumbnailReady(string url)
        {
            if (_ThumbnailListener != null)
            {
                _ThumbnailListener.OnThumbnailFileReady(url);
            }
        }

    }
}
