/*
 * Drops clip.mp4, copied under media beside the test binaries, onto the app through TestHost
 * scripts and asserts on the screen dump: the panorama line with its texture size, the time and
 * progress texts, and the info panel fields. Several tests split one run's output on the AppMain
 * line to compare successive screen commands. Two tests call a decoder's frame callback directly
 * through Decode, handing over a frame of a new size, and check that the texture or the reported
 * width follows it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

namespace PiPlayer.Tests
{
    // Video files through the file player stand-in: play, times, pause and seek, end and loop, info, errors.
    public class VideoTests
    {
        const string Player = "UI/PIMainNavView/PlayerView/";
        /// <summary>
        /// The assertions expect this clip to decode as 128x64, last two seconds and run at 10 fps.
        /// </summary>
        static readonly string Clip = Path.Combine(System.AppContext.BaseDirectory, "media", "clip.mp4");

        [Fact]
        public void VideoPlaysOnTheFileViewWithItsTimesAndInfo()
        {
            using (var host = new TestHost())
            {
                // Opens the info panel after a second of playback and waits for it to appear
                // before the dump.
                string screen = host.Run("drop " + Clip + "\nwait 1\nclick " + Player + "mUIObj/mCommonObj/mInfoBtn\nwait 0.6\nscreen\nquit");
                Assert.Contains("pano PIPanoView mode EPM_SPHEREASTEROID texture 128x64", screen);
                // Only the start of the FPS text is matched; the rest of the line is not checked.
                Assert.Contains(Player + "mFpsText  [text \"128*64", screen);
                Assert.Contains(Player + "mUIObj/mProcessObj/mEndTime  [text \"00:02\"]", screen);
                const string Info = Player + "mInfoViewObj[0]/mVideoInfoViewObj[0]/";
                Assert.Contains(Info + "mDuration  [input \"00:00:02\"]", screen);
                Assert.Contains(Info + "mFps  [input \"10.00 fps\"]", screen);
                Assert.Contains(Info + "mCodeType  [input \"H.264\"]", screen);
                Assert.Contains(Info + "mMake  [input \"TestMake\"]", screen);
                Assert.Contains(Info + "mMoledCamera  [input \"TestModel\"]", screen);
                Assert.Contains("file://" + Clip, MonoSingleton<PiToolsManager>.Instance.ReadLinkData());
            }
        }

        [Fact]
        public void PauseHoldsThePositionAndTheSliderSeeks()
        {
            using (var host = new TestHost())
            {
                // Four screen commands: right after pausing, half a second later, after setting
                // the progress slider to 0.3, and after Space.
                string screen = host.Run("drop " + Clip + "\nwait 0.5\nclick " + Player + "mUIObj/mPlayPauseButton\nwait 0.5\nscreen\nwait 0.5\nscreen\nset " + Player + "mUIObj/mProcessObj/mProgress 0.3\nwait 0.3\nscreen\nkey Space\nwait 0.6\nscreen\nquit");
                // Each dump contains an AppMain line, so parts[1] to parts[4] are the four dumps
                // in order and parts[0] is the output before the first one.
                string[] parts = screen.Split("\nAppMain\n");
                string paused = Between(parts[1], Player + "mUIObj/mProcessObj/mProgress ");
                // Two dumps half a second apart show the same progress line, so pause held the
                // position.
                Assert.Equal(paused, Between(parts[2], Player + "mUIObj/mProcessObj/mProgress "));
                string seeked = Between(parts[3], Player + "mUIObj/mProcessObj/mProgress ");
                Assert.Contains("slider 0.3", seeked);
                // Space plays again.
                Assert.NotEqual(seeked, Between(parts[4], Player + "mUIObj/mProcessObj/mProgress "));
            }
        }

        [Fact]
        public void EndOfVideoStopsOrLoopsAsTheSettingSays()
        {
            // Each setting gets a fresh host, and the pref is written before Run so the app reads
            // it at start.
            foreach (bool loop in new[] { false, true })
                using (var host = new TestHost())
                {
                    PlayerPrefs.SetString("SetVideoLoop", loop ? "true" : "false");
                    string screen = host.Run("drop " + Clip + "\nwait 3\nscreen\nquit");
                    Assert.Contains("OnFinishedPlaying mVideoLoop:" + loop, screen);
                    // Without looping the current time stays at the end, 00:02, after three
                    // seconds; with looping it has gone back and never reads 00:02.
                    Assert.Equal(loop, !screen.Contains(Player + "mUIObj/mProcessObj/mCurrentTime  [text \"00:02\"]"));
                }
        }

        [Fact]
        public void MissingVideoShowsTheErrorDialogWhoseOkGoesHome()
        {
            using (var host = new TestHost())
            {
                // Dumps after the failed open, after pressing OK, and after dropping a second
                // missing file.
                string screen = host.Run("drop " + Path.Combine(host.DataDir, "gone.mp4") + "\nwait 2.5\nscreen\nclick UI/PIChoiceMessageView/_BlueButton[0]\nwait 0.5\nscreen\ndrop " + Path.Combine(host.DataDir, "lost.mp4") + "\nwait 0.5\nscreen\nquit");
                // parts[0] is the log before the first dump; parts[1] to parts[3] are the three
                // dumps.
                string[] parts = screen.Split("\nAppMain\n");
                // The player's retries of the open, one a second, do not show the dialog again.
                Assert.Single(parts[0].Split("Hardware Decoder error").Skip(1));
                Assert.Contains("UI/PIChoiceMessageView/_Title", parts[1]);
                // OK returns to the home page, and the dialog is gone from that dump.
                Assert.Contains("UI/PIMainNavView/HomePageView\n", parts[2]);
                Assert.DoesNotContain("UI/PIChoiceMessageView", parts[2]);
                // A second missing file after the first shows its dialog again.
                Assert.Contains("UI/PIChoiceMessageView/_Title", parts[3]);
            }
        }

        [Fact]
        public void PausedVideoTakesAFrameOfANewSize()
        {
            using (var host = new TestHost())
            {
                // The quit ends this script only; Continue below resumes the same app with the
                // video paused.
                host.Run("drop " + Clip + "\nwait 1\nclick " + Player + "mUIObj/mPlayPauseButton\nwait 0.5\nquit");
                // The player hands over a frame twice the size, as a stream that changes resolution does.
                Decode(PiMediaPlayerCtrl.CB_Decode, DecoderManager.Instance.GetCurrentPlayerDecoder(), 256, 128);
                string screen = host.Continue("wait 0.3\nscreen\nquit");
                Assert.Contains("pano PIPanoView mode EPM_SPHEREASTEROID texture 256x128", screen);
            }
        }

        [Fact]
        public void CompareDecoderPlaysAVideoOnTheSamePlayer()
        {
            using (var host = new TestHost())
            {
                host.Boot();
                // A load whose file is missing gives up after its retries; the next load plays.
                MonoSingleton<PiCompareDecoder>.Instance.Load("file://" + Path.Combine(host.DataDir, "gone.mp4"));
                // Long enough for the missing file's retries to run out before the next load.
                host.Continue("wait 9.5\nquit");
                MonoSingleton<PiCompareDecoder>.Instance.Load("file://" + Clip);
                host.Continue("wait 1\nquit");
                // The panorama material's main texture takes the clip's size, 128x64.
                Texture y = MonoSingleton<PIPanoView>.Instance.GetComponentInChildren<MeshRenderer>(true).sharedMaterial.GetTexture("_MainTex");
                Assert.Equal(128, y.width);
                Assert.Equal(64, y.height);
                // Duration is in milliseconds: 2000 for the two-second clip.
                Assert.Equal(2000, MonoSingleton<PiCompareDecoder>.Instance.GetDuration());
                Decode(PiCompareDecoder.CB_Decode, MonoSingleton<PiCompareDecoder>.Instance, 256, 128);
                // The width reported after the callback follows the handed-over frame, not the
                // clip.
                Assert.Equal(256, MonoSingleton<PiCompareDecoder>.Instance.GetWidth());
            }
        }

        // Calls a decoder's frame callback as the native player does, with an I420 frame of the given size.
        static void Decode(UNJniDecoder.decodeCallBack callback, object decoder, int width, int height)
        {
            GCHandle context = GCHandle.Alloc(decoder);
            IntPtr frame = Marshal.AllocHGlobal(width * height * 3 / 2);
            try { callback(GCHandle.ToIntPtr(context), 0, frame, 0, width, height, 0, 0); }
            finally { Marshal.FreeHGlobal(frame); context.Free(); }
        }

        [Fact]
        public void NextVideoInTheSameFolderPlays()
        {
            using (var host = new TestHost())
            {
                string dir = Directory.CreateDirectory(Path.Combine(host.DataDir, "films")).FullName;
                File.Copy(Clip, Path.Combine(dir, "a.mp4"));
                File.Copy(Clip, Path.Combine(dir, "b.mp4"));
                // a.mp4 and b.mp4 are both copies of the clip, so the next button must pick b.mp4
                // by its place in the folder.
                string screen = host.Run("drop " + Path.Combine(dir, "a.mp4") + "\nwait 0.8\nclick " + Player + "mPreOrNextObj/mPreOrNextObjList[0]/mNextBtn[0]\nwait 0.8\nscreen\nquit");
                Assert.Contains(Player + "mFileName  [text \"b.mp4\"]", screen);
                // On b.mp4 the previous button shows, since a.mp4 comes before it.
                Assert.Contains(Player + "mPreOrNextObj/mPreOrNextObjList[0]/mPreBtn[0]", screen);
                Assert.Contains("pano PIPanoView mode EPM_SPHEREASTEROID texture 128x64", screen);
            }
        }

        /// <summary>
        /// Returns the line from the first match up to, not including, the next newline, or null
        /// when absent. E.g. "…mProgress  [slider 0.3]\n…" gives "…mProgress  [slider 0.3]".
        /// </summary>
        static string Between(string screen, string line)
        {
            int i = screen.IndexOf(line);
            return i < 0 ? null : screen.Substring(i, screen.IndexOf('\n', i) - i);
        }
    }
}
