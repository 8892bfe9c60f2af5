/*
 * Drives the app through TestHost console scripts to check the version check end to end. An
 * installer file written into the server folder is what the server offers as the new version, and
 * a reply.json written there replaces that reply. Each test runs a script of click, wait and
 * screen commands, then asserts on the screen dump text, on the server's recorded requests or
 * uploads, or on files the app saved. A cancelled offer is kept in PlayerPrefs under
 * VerCancleUpdateTime. Confirming downloads the installer into persistentDataPath/Update. Crash
 * data is zipped into the server's upload folder at start and at quit.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace PiPlayer.Tests
{
    // The update check, the installer download and the crash-log upload against the stand-in update server.
    public class UpdateTests
    {
        const string Home = "UI/PIMainNavView/HomePageView/";
        const string View = "UI/PIUpdateVersionView/";
        /// <summary>
        /// Shared script prefix: clicks the version tip of the first app entry, waits two seconds
        /// for the reply to be handled and shown, then dumps the screen. Tests append further
        /// commands to it.
        /// </summary>
        const string Check = "click " + Home + "mAppInfoObjList[0]/mVersionTip[0]\nwait 2\nscreen\n";

        /// <summary>
        /// Expected texts are built from the same localization entry the app uses, so the
        /// assertions hold whatever the key translates to; args fill its format placeholders.
        /// </summary>
        static string Text(string key, params object[] args) { return string.Format(Singleton<LocalizationConfig>.Instance.GetStringByName(key), args); }

        /// <summary>
        /// Names the file PiPlayer_&lt;version&gt;.exe, the name the offered version is read from
        /// in these tests, and returns the path so callers can delete it or compare its bytes with
        /// the download.
        /// </summary>
        static string Installer(TestHost host, string version, string content = "installer")
        {
            string file = Path.Combine(host.Server.Folder, "PiPlayer_" + version + ".exe");
            File.WriteAllText(file, content);
            return file;
        }

        [Fact]
        public void UpdateButtonShowsTheNewVersionAndTheNewVersionButton()
        {
            using (var host = new TestHost(true))
            {
                Installer(host, "9.9.9");
                string screen = host.Run(Check + "quit");
                // The first recorded request is the update check carrying the running version; the
                // value after local= is not checked.
                Assert.Contains("GET /api/pilot_piplayer/update?version=" + Application.version + "&local=", host.Server.Requests[0]);
                Assert.Contains(View + "_ViewObj[0]/_NewVersionTitle[0]  [text \"" + Text("update_tips_new_title", "9.9.9") + "\"]", screen);
                Assert.Contains(View + "_ViewObj[0]/_CurrentVersionTitle[0]  [text \"" + Text("update_tips_cur_title", Application.version) + "\"]", screen);
                Assert.Contains(View + "_ViewObj[0]/_Message[0]  [text \"PiPlayer 9.9.9\"]", screen);
                Assert.Contains(Home + "mAppInfoObjList[0]/mVersionUpdateBtn[0]/Label  [text \"" + Text("update_new_version_btn", "9.9.9") + "\"]", screen);
            }
        }

        [Fact]
        public void OlderOrSameVersionErrorStatusOrEmptyReplyShowNothing()
        {
            using (var host = new TestHost(true))
            {
                string older = Installer(host, "0.9.9");
                // Booted once so that each Continue below runs its check against the same running
                // app.
                host.Boot();
                string reply = Path.Combine(host.Server.Folder, "reply.json");
                // An older installer, one of the running version, an error status, an empty reply.
                foreach (string body in new[] { null, null, "{\"status\":1,\"message\":\"bad request\",\"data\":{}}", "" })
                {
                    // A null body leaves the reply to the installer files; a string writes
                    // reply.json, so the third pass answers with an error status and the fourth
                    // with an empty body.
                    if (body != null) File.WriteAllText(reply, body);
                    string screen = host.Continue(Check);
                    Assert.DoesNotContain(View, screen);
                    Assert.DoesNotContain(Home + "mAppInfoObjList[0]/mVersionUpdateBtn[0]", screen);
                    // True only after the first pass: the 0.9.9 installer is swapped for one of
                    // the running version, which the second pass then checks.
                    if (File.Exists(older)) { File.Delete(older); Installer(host, Application.version); }
                }
                // Every pass still sent exactly one GET, so nothing shown means the reply was
                // rejected, not that no check was made.
                Assert.Equal(4, host.Server.Requests.Count(r => r.StartsWith("GET")));
            }
        }

        [Fact]
        public void CancelledVersionIsOfferedAgainOnlyWhenForcedOrAfterTwoDays()
        {
            using (var host = new TestHost(true))
            {
                Installer(host, "9.9.9");
                host.Boot();
                host.Continue(Check + "click " + View + "_CancelBtn\n");
                // Cancel stores "version,time", so the check can tell which version was put off
                // and when.
                Assert.StartsWith("9.9.9,", PlayerPrefs.GetString("VerCancleUpdateTime", ""));

                // A request with false right after the cancel is held back and shows nothing; the
                // click in Check still shows the view.
                ServerVersionCheck.mInstance.RequestServerVersion(false);
                Assert.DoesNotContain(View, host.Continue("wait 1\nscreen\n"));
                Assert.Contains(View, host.Continue(Check + "click " + View + "_CancelBtn\n"));

                // Backdates the cancel to two days and one minute ago, just past the limit, so the
                // same non-forced request shows the view again.
                PlayerPrefs.SetString("VerCancleUpdateTime", "9.9.9," + DateTime.Now.AddDays(-2).AddMinutes(-1));
                ServerVersionCheck.mInstance.RequestServerVersion(false);
                Assert.Contains(View + "_ViewObj[0]", host.Continue("wait 1\nscreen\n"));
            }
        }

        [Fact]
        public void ConfirmDownloadsChecksAndOpensTheInstaller()
        {
            using (var host = new TestHost(true))
            {
                // A 200000-byte body, compared byte for byte with the saved copy below.
                string installer = Installer(host, "9.9.9", new string('x', 200000));
                string screen = host.Run(Check + "click " + View + "_ConfirmBtn\nwait 1\nscreen\nquit");
                string saved = Path.Combine(Application.persistentDataPath, "Update", "PiPlayer_9.9.9.exe");
                Assert.Contains("OpenURL file://" + saved, screen);
                Assert.Equal(File.ReadAllBytes(installer), File.ReadAllBytes(saved));
                // Keeps only the text from the last dump of the update view onward, so the asserts
                // see the state after the download finished.
                string after = screen.Substring(screen.LastIndexOf("UI/PIUpdateVersionView\n"));
                Assert.Contains(View + "_MacUpdateView[0]/Text  [text \"100%\"]", after);
                Assert.Contains(View + "_MacUpdateView[0]/Progress  [slider 1]", after);
                Assert.DoesNotContain(View + "_ViewObj[0]", after);
            }
        }

        [Fact]
        public void InstallerWithAnotherMd5IsReportedAndRemoved()
        {
            using (var host = new TestHost(true))
            {
                Installer(host, "9.9.9");
                // reply.json is served as the update reply: version 9.9.9, size 9 (the length of
                // "installer") and an md5 set by the test rather than taken from the file; the url
                // points back at this server's download path.
                File.WriteAllText(Path.Combine(host.Server.Folder, "reply.json"), "{\"status\":0,\"message\":\"ok\",\"data\":{\"update\":true,\"version\":\"9.9.9\",\"desc\":\"\",\"size\":9,"
                    + "\"md5\":\"00000000000000000000000000000000\",\"url\":\"http://127.0.0.1:" + host.Server.Port + "/download/PiPlayer_9.9.9.exe\"}}");
                string screen = host.Run(Check + "click " + View + "_ConfirmBtn\nwait 1\nscreen\nquit");
                Assert.DoesNotContain("OpenURL", screen);
                Assert.Contains(View + "_MacUpdateView[0]/Text  [text \"md5 mismatch\"]", screen);
                // A failed md5 check deletes the saved installer, and no OpenURL is issued for it.
                Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "Update", "PiPlayer_9.9.9.exe")));
            }
        }

        /// <summary>
        /// Thrown from its own method so the logged stack trace carries this frame's name, which
        /// the quit upload is checked for.
        /// </summary>
        static void Boom() { throw new InvalidOperationException("boom"); }

        [Fact]
        public void CrashFolderIsUploadedAtStartAndTheLogAtQuit()
        {
            using (var host = new TestHost(true))
            {
                // PiPlayerService looks for the crash folder under the first four segments of persistentDataPath.
                string[] seg = Application.persistentDataPath.Split('/');
                // E.g. "C:/Users/u/AppData/LocalLow/A/B" splits into C:, Users, u, AppData…; the
                // first four joined give "C:/Users/u/AppData", to which Local/Temp/.../Crashes is
                // added.
                string crashes = string.Join("/", seg.Take(4)) + "/Local/Temp/Pellaria/PiPlayer/Crashes";
                Directory.CreateDirectory(crashes);
                File.WriteAllText(Path.Combine(crashes, "crash.dmp"), "dump");
                host.Boot();
                // Frames without the console, which quits at the end of its input, until the folder goes or 5 s pass.
                for (DateTime end = DateTime.Now.AddSeconds(5); DateTime.Now < end && Directory.Exists(crashes); ) { Engine.RunFrame(); Thread.Sleep(10); }
                // The folder is removed once its contents are uploaded at start.
                Assert.False(Directory.Exists(crashes));
                // Logging the caught exception puts it into the log that is zipped and sent at
                // quit.
                try { Boom(); } catch (InvalidOperationException e) { Debug.LogException(e); }
                host.Continue("quit\n");

                // Sorted by file name; the test takes the first zip as the start upload and the
                // second as the quit upload.
                string[] zips = Directory.GetFiles(host.Server.UploadDir).OrderBy(f => f).ToArray();
                Assert.Equal(2, zips.Length);
                using (ZipArchive start = ZipFile.OpenRead(zips[0]))
                    Assert.Contains("Crashes/crash.dmp", start.Entries.Select(e => e.FullName));
                using (ZipArchive quit = ZipFile.OpenRead(zips[1]))
                {
                    Assert.Contains("CrashLog/Player.log", quit.Entries.Select(e => e.FullName));
                    // The quit zip holds exactly one .txt entry, the exception report written from
                    // the log.
                    ZipArchiveEntry log = quit.Entries.Single(e => e.FullName.EndsWith(".txt"));
                    string text = new StreamReader(log.Open()).ReadToEnd();
                    Assert.Contains("Exception: InvalidOperationException: boom", text);
                    // The trace is the exception's own, where it was thrown.
                    Assert.Contains(nameof(Boom), text.Substring(text.IndexOf("stack trace: ")));
                }
            }
        }
    }
}
