/*
 * Drives the booted program through TestHost against the camera the host serves on a local port,
 * and checks both what reaches the camera (host.Camera.Commands, Settings, Errors, Folder) and
 * what the program shows, stores or broadcasts in return. Each test opens its own host in a using
 * block, connects or boots it, then moves program time forward with host.Continue scripts such as
 * "wait 0.1", "screen" and "click path"; the screen text they return is searched for UI lines.
 * Listeners on Message collect broadcasts into local lists, and WaitFor polls a condition between
 * short waits so that replies can arrive before the asserts run. Shared state is read through
 * singletons: the HardwareInterfaceManager, OSCApiUtility's session id and the localization table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreFramework;
using HardwareInterface;
using HardwareInterface.PIPlayer;
using OSCAPI;
using UnityEngine;
using Xunit;

namespace PiPlayer.Tests
{
    // The camera link against the stand-in camera: session and heartbeat, setting commands, error replies,
    // the settings menu, camera files (delete, download, thumbnails) and the local catalogue.
    public class CameraTests
    {
        /// <summary>
        /// Scene path prefix of the choice dialog; asserts match its _Message[0] text line and
        /// clicks target its _BlueButton[0].
        /// </summary>
        const string Dialog = "UI/PIChoiceMessageView/";

        /// <summary>
        /// Reads the same localization table the UI uses, so asserts compare against whatever
        /// wording the program shows rather than a fixed string.
        /// </summary>
        static string Text(string key) { return Singleton<LocalizationConfig>.Instance.GetStringByName(key); }
        /// <summary>
        /// A property, so each use reads whatever manager instance is current once the host has
        /// booted.
        /// </summary>
        static HardwareInterfaceManager Manager { get { return MonoSingleton<HardwareInterfaceManager>.Instance; } }

        // Boots the program, whose start asks the camera named by PIPLAYER_CAMERA for a session.
        static void Connect(TestHost host)
        {
            host.Boot();
            // Stops once the program is online or the camera has received any command at all; the
            // second case covers a boot whose session request fails, as in the error test.
            WaitFor(host, () => Manager.IsOnline() || host.Camera.Commands.Count > 0);
            // A short extra wait so the reply to that first request is handled before the caller
            // checks any state.
            host.Continue("wait 0.2\n");
        }

        static void WaitFor(TestHost host, Func<bool> done)
        {
            // At most 50 checks with 0.1 s of program time between them, about 5 s in all; on
            // timeout it returns silently, so the caller's asserts decide the outcome.
            for (int i = 0; i < 50 && !done(); i++) host.Continue("wait 0.1\n");
        }

        static string[] Sent(TestHost host, string name)
        {
            // Holds host.Camera's lock while filtering; ToArray copies the matching versions, in
            // recorded order, so the result stays fixed after the lock is released.
            lock (host.Camera) return host.Camera.Commands.Where(c => c.Name == name).Select(c => c.Version).ToArray();
        }

        [Fact]
        public void StartSessionSetsTheSessionFirmwareAndChannelAndTheHeartbeatKeepsItUntilTheCameraStops()
        {
            using (var host = new TestHost(camera: true))
            {
                // Set before Connect so the session reply already carries it, which GetChannel
                // checks below.
                host.Camera.Channel = "pro";
                host.Camera.SessionTimeout = 2.5; // heartbeats come every second
                var online = new List<bool>();
                Connect(host);
                // Added after Connect, so only SetOnline broadcasts from here on are counted; the
                // asserts look only at the count, not the recorded values.
                Message.AddListener<N_Broadcast_SetOnline>(m => online.Add(false));
                Assert.True(Manager.IsOnline());
                Assert.Equal(host.Camera.SessionId, OSCApiUtility._CurrentSessionID);
                Assert.Equal(4.31f, PiPlayerService.mInstance.GetFirmwareVersion(), 3);
                Assert.Equal("pro", PiPlayerService.mInstance.GetChannel());
                // Exactly one session request was sent, with version 3.1; the heartbeat versions
                // are checked against the same value below.
                Assert.Equal(new[] { "3.1" }, Sent(host, "camera.startSession"));
                // Longer than the camera's session timeout: the heartbeats keep the session.
                host.Continue("wait 3.5\n");
                // 3.5 s at one heartbeat a second; the bound of two leaves slack for timing.
                Assert.True(Sent(host, "camera._getHeart").Length >= 2);
                Assert.All(Sent(host, "camera._getHeart"), v => Assert.Equal("3.1", v));
                // Compared with the literal id, so a session replaced during the wait would fail
                // here.
                Assert.Equal("SID_0001", host.Camera.SessionId);
                Assert.True(Manager.IsOnline());
                Assert.Empty(online);
                // The camera goes away: the next heartbeat fails and takes the program offline once.
                host.Camera.Dispose();
                // Returns once the program notices the loss; the following 1.5 s leaves room for a
                // second SetOnline broadcast, which Assert.Single rules out.
                WaitFor(host, () => !Manager.IsOnline());
                host.Continue("wait 1.5\n");
                Assert.False(Manager.IsOnline());
                Assert.Single(online);
            }
        }

        [Fact]
        public void SettingCommandsReachTheCameraAndTheirRepliesUpdateTheStore()
        {
            using (var host = new TestHost(camera: true))
            {
                Connect(host);
                var changes = new List<string>();
                var replies = new List<string>();
                Message.AddListener<CmdValueChangeMsg>(m => changes.Add(m._DeviceCmd + "=" + m._Value));
                Message.AddListener<RSP_SET_PHOTO_QUALITY_CMD>(m => replies.Add("photo " + m._Success));
                Message.AddListener<RSP_TIME_TAKE_VIDEO_CMD>(m => replies.Add("video delay"));
                Message.AddListener<RSP_START_VIDEO_STREAM_CMD>(m => replies.Add("preview"));
                RawDevice device = Manager.GetConnectDevice();
                // As a user chooses them: each after the reply to the one before (the reply of a shared
                // command name goes to the kind of the request sent last).
                void Set(ENUM_COMMAND_DEF cmd, string value)
                {
                    // Waits until a CmdValueChangeMsg beyond the count taken before the request
                    // arrives, that is, until this request's reply has been stored.
                    int n = changes.Count;
                    Manager.Req_Command(cmd, value);
                    WaitFor(host, () => changes.Count > n);
                }
                Set(ENUM_COMMAND_DEF.REQ_SET_PHOTO_QUALITY, "5.7K");
                Set(ENUM_COMMAND_DEF.REQ_SET_RECORDER_QUALITY, "8K");
                Set(ENUM_COMMAND_DEF.REQ_SET_RECORDER_FEYE_QUALITY, "2K");
                Set(ENUM_COMMAND_DEF.REQ_TIME_TAKE_PHOTO, "3");
                device.SetValueByCmd(ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO, "5");
                Set(ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO, "5");
                Set(ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO_FEYE, "10");
                Set(ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO_STREET, "2");
                // Starting the preview carries no value and raises no value change, so the wait
                // uses its own reply listener instead.
                Manager.Req_Command(ENUM_COMMAND_DEF.REQ_START_VIDEO_STREAM);
                WaitFor(host, () => replies.Contains("preview"));
                var s = host.Camera.Settings;
                // The camera keeps the type it stored: resolutions stay strings, while the delays
                // compare as the boxed ints 3, 5, 10 and 2 although they were sent as strings.
                Assert.Equal(new object[] { "5.7K", "8K", "2K", 3, 5, 10, 2 }, new[] { s["resolutionphoto"], s["resolutionvideo"], s["resolutionvideo_feye"], s["delayphoto"], s["delayvideo"], s["delayvideo_feye"], s["delayvideo_street_view"] });
                Assert.True(host.Camera.Previewing);
                // All three resolution requests (photo, video, fisheye video) went out under the
                // same command name with version 3.0.
                Assert.Equal(new[] { "3.0", "3.0", "3.0" }, Sent(host, "camera._setResolution"));
                // Each reply went to the command of its own request, which stored the value sent.
                Assert.Equal(new[] { "photo True", "video delay", "preview" }, replies);
                // The device store returns the value as sent, a string, while the camera holds the
                // delay as an int.
                Assert.Equal("2K", device.GetValueByCmd<string>(ENUM_COMMAND_DEF.REQ_SET_RECORDER_FEYE_QUALITY));
                Assert.Equal("2", device.GetValueByCmd<string>(ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO_STREET));
                Assert.Contains("REQ_SET_PHOTO_QUALITY=5.7K", changes);
                Assert.Contains("REQ_TIME_TAKE_VIDEO_FEYE=10", changes);
                Manager.Req_Command(ENUM_COMMAND_DEF.REQ_STOP_VIDEO_STREAM);
                // Stopping has no reply listener here, so the wait uses the camera's own
                // Previewing flag.
                WaitFor(host, () => !host.Camera.Previewing);
                Assert.False(host.Camera.Previewing);
                // The reply to the switch into RTSP streaming leaves only the RTSP mode on.
                new RSP_SET_RTSP_MODE_CMD().ProcessRsp(null);
                // The handler runs with a null reply body, and the tuple reads photo 0, video 0,
                // RTSP 1.
                Assert.Equal((0, 0, 1), (device.GetValueByCmd<int>(ENUM_COMMAND_DEF.REQ_SET_PHOTO_MODE), device.GetValueByCmd<int>(ENUM_COMMAND_DEF.REQ_SET_VIDEO_MODE), device.GetValueByCmd<int>(ENUM_COMMAND_DEF.REQ_SET_RTSP_MODE)));
            }
        }

        [Fact]
        public void ErrorRepliesShowTheBusyAndOldFirmwareNoticesAndSessionLossGoesOffline()
        {
            using (var host = new TestHost(camera: true))
            {
                // Every startSession is answered with this error until the dictionary is cleared,
                // so the boot's session request fails.
                host.Camera.Errors["camera.startSession"] = "_cameraBusy";
                Connect(host);
                string screen = host.Continue("screen\n");
                // The expected line is the localized busy tip formatted with the camera name.
                Assert.Contains(Dialog + "_Message[0]  [text \"" + string.Format(Text("connect_target_tips_connect_failed_busy"), "Pi Camera") + "\"]", screen);
                Assert.False(Manager.IsOnline());
                // A failed start leaves no session id behind.
                Assert.Null(OSCApiUtility._CurrentSessionID);
                // Dismisses the busy dialog, so the _Message[0] line checked later belongs to the
                // next dialog.
                host.Continue("click " + Dialog + "_BlueButton[0]\n");

                host.Camera.Errors.Clear();
                // Asks for a new session explicitly now that no errors are injected.
                Manager.Req_Command(ENUM_COMMAND_DEF.REQ_CONNECT_DEVICE);
                WaitFor(host, () => Manager.IsOnline());
                int busy = 0, offline = 0;
                // Added after the reconnect, so the earlier failed start is not counted.
                Message.AddListener<C2C_CameraIsBusy>(m => busy++);
                Message.AddListener<N_Broadcast_SetOnline>(m => offline++);
                // Two failures at once: the preview start is refused as in exclusive use, and the
                // resolution command is reported unknown.
                host.Camera.Errors["camera._startPreview"] = "cameraInExclusiveUse";
                host.Camera.Errors["camera._setResolution"] = "unknownCommand";
                Manager.Req_Command(ENUM_COMMAND_DEF.REQ_START_VIDEO_STREAM);
                Manager.Req_Command(ENUM_COMMAND_DEF.REQ_SET_PHOTO_QUALITY, "8K");
                // Waits on the old-version flag; the busy broadcast from the preview error is
                // counted afterwards without a wait of its own.
                WaitFor(host, () => Manager._IsOldVersion);
                screen = host.Continue("screen\n");
                Assert.Equal(1, busy);
                Assert.True(Manager._IsOldVersion);
                Assert.Contains(Dialog + "_Message[0]  [text \"" + Text("capture_pilot_old_version") + "\"]", screen);
                // Neither error drops the connection.
                Assert.True(Manager.IsOnline());

                // The camera forgets the session: the next heartbeat's reply takes the program offline once.
                host.Camera.SessionId = null;
                WaitFor(host, () => !Manager.IsOnline());
                // The extra 1.5 s gives a second SetOnline broadcast time to appear, which the
                // count of one rules out.
                host.Continue("wait 1.5\n");
                Assert.False(Manager.IsOnline());
                Assert.Equal(1, offline);
            }
        }

        [Fact]
        public void SettingsMenuShowsTheStoredValueAndChoosingOneStoresAndSendsIt()
        {
            using (var host = new TestHost(camera: true))
            {
                Connect(host);
                // Stored before the menu is built, so the row's description starts at 5.7K.
                Manager.GetConnectDevice().SetValueByCmd(ENUM_COMMAND_DEF.REQ_SET_PHOTO_QUALITY, "5.7K");
                // As the scene holds it: templates under an inactive object, the menu under the UI.
                var prefabs = new GameObject("Prefabs");
                // An inactive parent keeps the templates off the screen; only their instances,
                // named "(Clone)" below, appear in the UI.
                prefabs.SetActive(false);
                GameObject Template(string name) { var go = new GameObject(name); go.transform.SetParent(prefabs.transform, false); return go; }
                GameObject v8 = Template("Value8K"), v57 = Template("Value57K");
                v8.AddComponent<SettingValueOptionItem>();
                v57.AddComponent<SettingValueOptionItem>();
                Template("OptionMenu").AddComponent<SettingItemOptionMenu>();
                SettingItemOption row = Template("PhotoQuality").AddComponent<SettingItemOption>();
                // The row carries an _OptionMenuPrefab of its own after AddComponent; it is
                // destroyed and replaced by the OptionMenu template so the submenu opens with the
                // test's value items.
                UnityEngine.Object.DestroyImmediate(row._OptionMenuPrefab);
                row._OptionMenuPrefab = prefabs.transform.Find("OptionMenu").gameObject;
                var menuGo = new GameObject("SettingMainMenu");
                // Kept inactive while _Settings is filled, and activated only once the list is
                // complete.
                menuGo.SetActive(false);
                menuGo.transform.SetParent(GameObject.Find("UI").transform, false);
                SettingMainMenu menu = menuGo.AddComponent<SettingMainMenu>();
                // The three lists line up by index: 8K at 0 and 5.7K at 1 for label, value and
                // value template.
                menu._Settings.Add(new SettingItemBase.SettingItemData
                {
                    _Prefab = row.gameObject, _TitleLocalizationText = "Photo quality", _DeviceOperationCmd = ENUM_COMMAND_DEF.REQ_SET_PHOTO_QUALITY,
                    _ValueLocalizationTextList = new List<string> { "8K 7680x3840", "5.7K 5760x2880" }, _ValueList = new List<string> { "8K", "5.7K" },
                    _ValuePrefabList = new List<GameObject> { v8, v57 },
                });
                menuGo.SetActive(true);
                const string Row = "UI/SettingMainMenu/_MainContentTrans/PhotoQuality(Clone)/", Sub = "UI/OptionMenu(Clone)/";
                // One script runs the whole flow; splitting on the UI/PIMainNavView line gives the
                // four screen dumps as parts[1] to parts[4] in order, with parts[0] the text
                // before the first.
                string[] parts = host.Continue("wait 0.1\nscreen\nclick " + Row + "_MainBtn\nscreen\nclick " + Sub + "_MainContentTrans/Value8K(Clone)/_MainBtn\nwait 0.3\nclick " + Sub + "_BackBtn\nscreen\nkey Escape\nscreen\n").Split("UI/PIMainNavView\n");
                Assert.Contains(Row + "_Desc  [text \"5.7K\"]", parts[1]);
                // The choice rows: the stored value has the check.
                Assert.DoesNotContain("UI/SettingMainMenu/", parts[2]);
                Assert.Contains(Sub + "_MainContentTrans/Value57K(Clone)/_Check", parts[2]);
                Assert.DoesNotContain(Sub + "_MainContentTrans/Value8K(Clone)/_Check", parts[2]);
                // Chosen: stored, sent to the camera, and shown by the parent menu after back.
                Assert.Equal("8K", Manager.GetConnectDevice().GetValueByCmd<string>(ENUM_COMMAND_DEF.REQ_SET_PHOTO_QUALITY));
                Assert.Equal("8K", host.Camera.Settings["resolutionphoto"]);
                // Back closes the submenu entirely.
                Assert.DoesNotContain(Sub, parts[3]);
                Assert.Contains(Row + "_Desc  [text \"8K\"]", parts[3]);
                // Back on the root menu asks before quitting.
                Assert.Contains(Dialog + "_Message[0]  [text \"" + Text("app_quit") + "\"]", parts[4]);
            }
        }

        [Fact]
        public void EachSwitchRowSendsItsOwnSettingOnThenOff()
        {
            // No camera: the switch rows need only the message system, and what they send is
            // observed through CmdValueChangeMsg.
            using (var host = new TestHost())
            {
                host.Boot();
                host.Continue("wait 0.1\n");
                var sent = new List<string>();
                Message.AddListener<CmdValueChangeMsg>(m => sent.Add(m._DeviceCmd + "=" + m._Value));
                // Two switch rows of one page, each given its own setting as its row does.
                foreach (var (name, cmd) in new[] { ("KeyTone", ENUM_COMMAND_DEF.REQ_SET_KEYTONE), ("Mute", ENUM_COMMAND_DEF.REQ_SET_MUTE) })
                {
                    // Index 0 is off and 1 is on; the row starts at off, so the first click gives
                    // on and the second gives off again.
                    var data = new SettingItemBase.SettingItemData { _DeviceOperationCmd = cmd, _ValueList = new List<string> { "off", "on" }, _ValueLocalizationTextList = new List<string> { "off", "on" } };
                    var row = new GameObject(name);
                    row.transform.SetParent(GameObject.Find("UI").transform, false);
                    row.AddComponent<SettingValueSwitchItem>().SetData("off", "off", data);
                }
                // Only KeyTone is clicked; no Mute entry in the list shows that each row's click
                // uses its own command and not that of the row placed last.
                host.Continue("wait 0.1\nclick UI/KeyTone/_MainBtn\nclick UI/KeyTone/_MainBtn\n");
                Assert.Equal(new[] { "REQ_SET_KEYTONE=on", "REQ_SET_KEYTONE=off" }, sent);
            }
        }

        [Fact]
        public void CameraFilesAreListedDownloadedWithThumbnailsAndDeletedWithTheLocalCopy()
        {
            using (var host = new TestHost(camera: true))
            {
                // A 64x32 JPEG whose yymmdd_hhmmss name becomes its creation time below.
                string photo = TestMedia.Jpeg(host.Camera.Folder, "190731_142530.jpg", 64, 32);
                // A 3000-byte video with a later name; it remains after the photo is deleted and
                // becomes the latest file.
                File.WriteAllBytes(Path.Combine(host.Camera.Folder, "190801_090000.mp4"), new byte[3000]);
                Connect(host);
                var states = new List<string>();
                var deleted = new List<string>();
                // Records each download state with the file's name, or with nothing after the
                // space when the message carries no file.
                Message.AddListener<RSP_REQUEST_FILE_CMD>(m => states.Add(m._State + " " + m._File?.getName()));
                Message.AddListener<N_Broadcast_DeleteRemoteFile>(m => deleted.Add(string.Join(",", m._File.Select(f => f.getName()))));
                LocalDeviceServiceBase local = Manager.GetLocalDeviceService();
                Manager.Req_Command(ENUM_COMMAND_DEF.REQ_GET_FILE_LIST);
                // Waits until both camera files are listed as remote files.
                WaitFor(host, () => local.GetRemoteFiles().Count == 2);
                RawFile file = local.GetFile("190731_142530.jpg");
                // 190731_142530 reads as 2019-07-31 14:25:30.
                Assert.Equal(new DateTime(2019, 7, 31, 14, 25, 30), file.getCreateTime());
                Assert.Equal("http://127.0.0.1:" + host.Camera.Port + "/DCIM/190731_142530.jpg", file.getUrl());

                // Only starts the thumbnail fetch; the result is ignored here and the texture is
                // read again after the download.
                ThumbDownloader.getInstance().GetTextureFormName(file.getThumbUrl());
                Manager.DownloadSpecifiedFile(file);
                WaitFor(host, () => states.Any(s => s.StartsWith("TAG_DOWNLOAD_SUCCESS_ALL")));
                Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(local.GetMediaPath("190731_142530.jpg")));
                // The first state recorded is the start for this file; the file's success and the
                // final SUCCESS_ALL follow.
                Assert.Equal("TAG_DOWNLOAD_START 190731_142530.jpg", states[0]);
                Assert.Contains("TAG_DOWNLOAD_SUCCESS 190731_142530.jpg", states);
                Assert.True(file.ExistInLocation(RawFile.LocationFlags.Local) && !file.Transfering());
                Texture2D thumb = ThumbDownloader.getInstance().GetTextureFormName(file.getThumbUrl());
                // The thumbnail is 8 pixels wide, not the photo's 64.
                Assert.Equal(8, thumb.width);

                // One delete gives at least two N_Broadcast_DeleteRemoteFile messages; the second
                // names the photo, and both the camera's and the local copy are removed.
                Manager.DeleteFiles(new List<RawFile> { file });
                WaitFor(host, () => deleted.Count == 2);
                Assert.False(File.Exists(local.GetMediaPath("190731_142530.jpg")));
                Assert.False(File.Exists(photo));
                Assert.Equal("190731_142530.jpg", deleted[1]);
                Assert.Null(local.GetFile("190731_142530.jpg"));
                // With the photo gone, the video becomes the latest file.
                Assert.Equal("190801_090000.mp4", local._LatestFile.getName());
            }
        }

        [Fact]
        public void ThumbnailsAskedForWhileLoadingKeepTheirColoursAndTheCacheKeepsTheNewest()
        {
            using (var host = new TestHost())
            {
                host.Boot();
                ThumbDownloader thumbs = ThumbDownloader.getInstance();
                // 5x2 24-bit BMPs: rows padded to 16 bytes, pixels stored blue, green, red.
                var urls = new List<string>();
                // 52 files, more than the 50 the cache keeps.
                for (int n = 0; n < 52; n++)
                {
                    var w = new BinaryWriter(new MemoryStream());
                    // The file size is the 54-byte header plus 32 bytes of pixels (2 rows of 16),
                    // and the pixel data starts at offset 54.
                    w.Write((byte)'B'); w.Write((byte)'M'); w.Write(54 + 32); w.Write(0); w.Write(54);
                    w.Write(40); w.Write(5); w.Write(2); w.Write((short)1); w.Write((short)24); w.Write(0); w.Write(32); w.Write(2835); w.Write(2835); w.Write(0); w.Write(0);
                    // Each row is five pixels of bytes 50, 100, 200 and one pad byte: 5 × 3 + 1 =
                    // 16.
                    for (int y = 0; y < 2; y++) { for (int x = 0; x < 5; x++) w.Write(new byte[] { 50, 100, 200 }); w.Write((byte)0); }
                    urls.Add("file://" + Path.Combine(host.DataDir, "thumb" + n + ".bmp"));
                    File.WriteAllBytes(urls[n].Substring(7), ((MemoryStream)w.BaseStream).ToArray());
                }
                // Asked for every frame until it arrives.
                Texture2D first = null;
                // An empty line advances one frame; after 100 frames without a texture the assert
                // below fails on null.
                for (int i = 0; i < 100 && (first = thumbs.GetTextureFormName(urls[0])) == null; i++) host.Continue("\n");
                Assert.Equal((5, 2), (first.width, first.height));
                // Bytes 50, 100, 200 stored blue first read back as red 200, green 100, blue 50,
                // with alpha 255.
                Assert.All(first.GetPixels32(), p => Assert.Equal(new Color32(200, 100, 50, 255), p));
                // Past 50 thumbnails the oldest go and the newest stay.
                urls.ForEach(u => thumbs.GetTextureFormName(u));
                for (int i = 0; i < 100 && thumbs.GetTextureFormName(urls[51]) == null; i++) host.Continue("wait 0.1\n");
                Assert.NotNull(thumbs.GetTextureFormName(urls[51]));
                // urls[2] is still cached while urls[1] has gone.
                Assert.NotNull(thumbs.GetTextureFormName(urls[2]));
                Assert.Null(thumbs.GetTextureFormName(urls[1]));
            }
        }

        [Fact]
        public void LocalCatalogueScansTheMediaFolderWithJpegSizesAndDates()
        {
            using (var host = new TestHost())
            {
                host.Boot();
                host.Continue("wait 0.1\n");
                LocalDeviceServiceBase local = Manager.GetLocalDeviceService();
                string media = local.GetMediaPath();
                // A 96x48 JPEG with a make field, whose size the scan reads from its headers.
                TestMedia.Jpeg(media, "200102_030405.jpg", 96, 48, make: "TestMake");
                // The VR_ copy is left out of the list, as the expected names show.
                TestMedia.Jpeg(media, "VR_200102_030405.jpg", 16, 8);
                File.WriteAllBytes(Path.Combine(media, "200101_000000.mp4"), new byte[10]);
                // A name ending in _DLTMP is left out as well.
                File.WriteAllBytes(Path.Combine(media, "200103_000000.jpg_DLTMP"), new byte[10]);
                // Sorted by name so the indexes below are fixed whatever order the scan returns.
                List<RawFile> files = local.CheckLocalFiles().OrderBy(f => f.getName()).ToList();
                Assert.Equal(new[] { "200101_000000.mp4", "200102_030405.jpg" }, files.Select(f => f.getName()));
                RawFile photo = files[1];
                Assert.Equal((96, 48), (photo.getWidth(), photo.getHeight()));
                Assert.Equal(RawFile.FileType.TYPE_PHOTO, photo.getType());
                Assert.Equal(RawFile.FileType.TYPE_VIDEO, files[0].getType());
                Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), photo.getCreateTime());
                // The local thumbnail path comes from GetThumbPath for the same name.
                Assert.Equal(local.GetThumbPath("200102_030405.jpg"), photo.getThumbLocal());
                // Newest first, and a file gone from the folder leaves the catalogue at the next scan.
                Assert.Equal(new[] { "200102_030405.jpg", "200101_000000.mp4" }, local.GetFiles().Select(f => f.getName()));
                File.Delete(Path.Combine(media, "200101_000000.mp4"));
                // Rescanning after the delete leaves only the photo.
                Assert.Single(local.CheckLocalFiles());
                // A picture cut off inside its headers is listed without a size.
                File.WriteAllBytes(Path.Combine(media, "200104_000000.jpg"), File.ReadAllBytes(Path.Combine(media, "200102_030405.jpg")).Take(5).ToArray());
                Assert.Equal((0, 0), local.CheckLocalFiles().Where(f => f.getName() == "200104_000000.jpg").Select(f => (f.getWidth(), f.getHeight())).Single());
            }
        }
    }
}
