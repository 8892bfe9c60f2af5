/*
 * Checks UNDLTool's download queue and HttpsUtility's one-shot fetch against the local HTTP server
 * that TestHost runs, which serves an installer file written into its folder. Each test boots the
 * host, queues work, then pumps the host with short "wait" commands until a listener event appears
 * or a loop limit runs out. Callbacks reach the test only while the host is being pumped. Listener
 * turns each callback into a "kind name" string so whole sequences can be compared in order. The
 * tests add "?slow" to a URL where they need a transfer still running when they look.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using HardwareInterface;
using Xunit;

namespace PiPlayer.Tests
{
    // The download queue and the one-shot fetch, against the stand-in update server's installer.
    public class DownloadTests
    {
        /// <summary>
        /// Records every UNDLTool callback as one string, in arrival order, so a test can assert
        /// the exact sequence.
        /// </summary>
        class Listener : UNDLToolCallbackListener
        {
            public readonly List<string> Events = new List<string>();
            public void downloadStartRtn(string name) { Events.Add("start " + name); }
            public void downloadCancelRtn(string name) { Events.Add("cancel " + name); }
            public void downloadallSuccess(string name) { Events.Add("all " + name); }
            public void downloadSuccessRtn(string name) { Events.Add("success " + name); }
            /// <summary>
            /// The error text is dropped; the tests only check which file failed.
            /// </summary>
            public void downloadFailRtn(string name, string error) { Events.Add("fail " + name); }
            /// <summary>
            /// Progress is recorded once per name, so the sequence does not depend on how many
            /// progress reports arrive: three reports for a.exe still give one "progress a.exe".
            /// </summary>
            public void downloadProgressRtn(string name, float progress) { if (!Events.Contains("progress " + name)) Events.Add("progress " + name); }
            public void downloadExceptionRtn(string name) { Events.Add("exception " + name); }
        }

        /// <summary>
        /// Writes a zero-filled file of the given size into the server folder and returns its
        /// loopback download URL. The file name is fixed, so a second call overwrites the first
        /// file.
        /// </summary>
        static string Installer(TestHost host, int size)
        {
            File.WriteAllBytes(Path.Combine(host.Server.Folder, "PiPlayer_9.9.9.exe"), new byte[size]);
            return "http://127.0.0.1:" + host.Server.Port + "/download/PiPlayer_9.9.9.exe";
        }

        [Fact]
        public void QueueDownloadsOneAtATimeAndReportsFailure()
        {
            using (var host = new TestHost(true))
            {
                // The 9.9.9 file is written, so a.exe can succeed; b.exe asks for the 0.0.1 name,
                // which is never written, so its request is expected to fail.
                string url = Installer(host, 500000), dir = Path.Combine(host.DataDir, "dl");
                var listener = new Listener();
                host.Boot();
                host.Continue("wait 0.1\n");
                UNDLTool.getInstance().downloadFile(new UNDLFile("a.exe", url + "?slow", dir), listener);
                UNDLTool.getInstance().downloadFile(new UNDLFile("b.exe", url.Replace("9.9.9", "0.0.1"), dir), listener);
                // Polls up to 30 times at 0.1 s for a's first progress. The bound makes a hang
                // show up as an assertion failure rather than a stuck test.
                for (int i = 0; i < 30 && !listener.Events.Contains("progress a.exe"); i++) host.Continue("wait 0.1\n");
                // The first is still arriving under its temporary name, the second waits.
                Assert.True(File.Exists(Path.Combine(dir, "a.exe_DLTMP")));
                // Nothing has been reported for b.exe yet: the queue starts a file only after the
                // one before it ends.
                Assert.Equal(new[] { "start a.exe", "progress a.exe" }, listener.Events);
                for (int i = 0; i < 50 && !listener.Events.Contains("fail b.exe"); i++) host.Continue("wait 0.1\n");
                // b starts only after a's success and then fails.
                Assert.Equal(new[] { "start a.exe", "progress a.exe", "success a.exe", "start b.exe", "fail b.exe" }, listener.Events);
                Assert.Equal(500000, new FileInfo(Path.Combine(dir, "a.exe")).Length);
                // Only the final a.exe remains: its _DLTMP name is gone, and the failed b.exe left
                // no file.
                Assert.Equal(new[] { Path.Combine(dir, "a.exe") }, Directory.GetFiles(dir));
            }
        }

        [Fact]
        public void CancelStopsTheGivenFileOrAll()
        {
            using (var host = new TestHost(true))
            {
                string url = Installer(host, 400000) + "?slow", dir = Path.Combine(host.DataDir, "dl");
                var listener = new Listener();
                // This RawFile handle, passed as the fifth UNDLFile argument, is what
                // CancelFileDownload matches to find the download.
                var raw = new RawFile("a.exe");
                host.Boot();
                host.Continue("wait 0.1\n");
                UNDLTool tool = UNDLTool.getInstance();
                tool.downloadFile(new UNDLFile("a.exe", url, dir, 0, raw), listener);
                tool.downloadFile(new UNDLFile("b.exe", url, dir), listener);
                for (int i = 0; i < 30 && !listener.Events.Contains("progress a.exe"); i++) host.Continue("wait 0.1\n");
                // Cancels only a; b is not named, so the queue goes on to start it.
                tool.CancelFileDownload(new List<RawFile> { raw });
                // Each cancel takes effect when that download stops (WebClient on .NET reads the body to its end first).
                for (int i = 0; i < 30 && !listener.Events.Contains("progress b.exe"); i++) host.Continue("wait 0.1\n");
                // With no arguments this cancels what is left, here the running b.
                tool.CancelDownload();
                // Gives b's stop time to arrive, since a cancel is reported only when the download
                // stops.
                host.Continue("wait 1.5\n");
                Assert.Equal(new[] { "start a.exe", "progress a.exe", "cancel a.exe", "start b.exe", "progress b.exe", "cancel b.exe" }, listener.Events);
                // Neither cancelled file leaves a final or temporary file behind.
                Assert.Empty(Directory.GetFiles(dir));
            }
        }

        [Fact]
        public void CancellingAQueuedFileLeavesTheRunningOne()
        {
            using (var host = new TestHost(true))
            {
                string url = Installer(host, 400000) + "?slow", dir = Path.Combine(host.DataDir, "dl");
                var listener = new Listener();
                var queued = new RawFile("b.exe");
                host.Boot();
                host.Continue("wait 0.1\n");
                UNDLTool tool = UNDLTool.getInstance();
                tool.downloadFile(new UNDLFile("a.exe", url, dir), listener);
                // b gets the handle here, so the cancel below targets the queued file, not the
                // running a.
                tool.downloadFile(new UNDLFile("b.exe", url, dir, 0, queued), listener);
                for (int i = 0; i < 30 && !listener.Events.Contains("progress a.exe"); i++) host.Continue("wait 0.1\n");
                tool.CancelFileDownload(new List<RawFile> { queued });
                // Waits until at least three events have arrived.
                for (int i = 0; i < 50 && listener.Events.Count < 3; i++) host.Continue("wait 0.1\n");
                // b has no events at all, and "all a.exe" comes before "success a.exe" once b is
                // out of the queue.
                Assert.Equal(new[] { "start a.exe", "progress a.exe", "all a.exe", "success a.exe" }, listener.Events);
                Assert.Equal(400000, new FileInfo(Path.Combine(dir, "a.exe")).Length);
            }
        }

        [Fact]
        public void HttpsUtilityFetchesIntoMemoryAndCallsBackOnTheMainThread()
        {
            using (var host = new TestHost(true))
            {
                string url = Installer(host, 5000);
                host.Boot();
                byte[] got = null;
                object param = null;
                int thread = 0;
                // The callback stores its data, its parameter and the id of the thread it ran on.
                HttpsUtility.StartAsyn(url, (data, p) => { got = data; param = p; thread = Thread.CurrentThread.ManagedThreadId; }, "p");
                host.Continue("wait 0.5\n");
                Assert.Equal(5000, got.Length);
                Assert.Equal("p", param);
                // The callback ran on the test's own thread, the one that pumps host.Continue.
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);
                // The server goes away partway through: the callback still comes, with no data.
                got = null;
                // A larger file, so the slow transfer is still running when the server goes away.
                Installer(host, 500000);
                HttpsUtility.StartAsyn(url + "?slow", (data, p) => got = data, null);
                // Waits until the server has seen the second request, so the transfer has begun
                // before the server is disposed.
                for (int i = 0; i < 30 && host.Server.Requests.Count < 2; i++) host.Continue("wait 0.1\n");
                host.Continue("wait 0.3\n");
                host.Server.Dispose();
                host.Continue("wait 1\n");
                // The result is an empty array, not null: Assert.Empty would throw on null.
                Assert.Empty(got);
            }
        }
    }
}
