using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace PiPlayer.Tests
{
    // Live streams through the stream receiver stand-in, served over http from this machine.
    public class StreamTests
    {
        const string Home = "UI/PIMainNavView/HomePageView/";
        const string Player = "UI/PIMainNavView/PlayerView/";

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Serves the short test stream to every request until disposed.
        sealed class StreamServer : IDisposable
        {
            readonly HttpListener mListener = new HttpListener();
            public readonly string Url;
            public StreamServer()
            {
                int port = FreePort();
                Url = "http://127.0.0.1:" + port + "/live.flv";
                mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                mListener.Start();
                byte[] flv = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "media", "clip.flv"));
                Task.Run(async () =>
                {
                    while (mListener.IsListening)
                    {
                        try
                        {
                            HttpListenerContext c = await mListener.GetContextAsync();
                            c.Response.ContentType = "video/x-flv";
                            await c.Response.OutputStream.WriteAsync(flv, 0, flv.Length);
                            c.Response.Close();
                        }
                        catch (Exception) { }
                    }
                });
            }
            public void Dispose() { mListener.Stop(); }
        }

        [Fact]
        public void StreamUrlPlaysOnTheLiveViewWithItsInfo()
        {
            using (var server = new StreamServer())
            using (var host = new TestHost())
            {
                string screen = host.Run("key LeftControl+L\nset " + Home + "mRtmpUrlField[0] " + server.Url + "\nclick " + Home + "mRtmpStartBtn\nwait 1.5\nclick " + Player + "mInfoBtn\nwait 1.2\nscreen\nclick " + Player + "mStopPlayBtn\nwait 0.5\nquit");
                Assert.Contains("pano PiPanoView_8k mode EPM_SPHEREASTEROID texture 128x64", screen);
                Assert.Contains(Player + "mFpsText  [text \"128*64", screen);
                const string Info = Player + "mLiveInfoViewObj[0]/";
                Assert.Contains(Info + "mUrlField  [input \"" + server.Url + "\"]", screen);
                Assert.Contains(Info + "mResolution  [input \"128*64\"]", screen);
                Assert.Contains(Info + "mCodeType  [input \"H.264\"]", screen);
                Assert.DoesNotContain("UI/PIWaitingView/", screen);
                Assert.Equal(server.Url, PlayerPrefs.GetString("filePath"));
                Assert.Contains(server.Url, MonoSingleton<PiToolsManager>.Instance.ReadLinkData());
            }
        }

        [Fact]
        public void VolumeAndMuteAreSavedAndRestoredOnTheNextStream()
        {
            using (var server = new StreamServer())
            using (var host = new TestHost())
            {
                string open = "key LeftControl+L\nset " + Home + "mRtmpUrlField[0] " + server.Url + "\nclick " + Home + "mRtmpStartBtn\nwait 1.5\n";
                host.Run(open + "set " + Player + "mSoundSlider 0.4\nwait 0.1\nquit");
                Assert.Equal(0.4f, MultiFisheyePlayer.mAudioSource.volume, 3);
                Assert.Equal(0.4f, PlayerPrefs.GetFloat("SoundValue"), 3);
                host.Restart(open + "set " + Player + "mSoundToggle true\nwait 0.1\nquit");
                Assert.Equal(0, PlayerPrefs.GetInt("toggleValue"));
                Assert.Equal(0f, MultiFisheyePlayer.mAudioSource.volume);
                string screen = host.Restart(open + "screen\nquit");
                Assert.Contains(Player + "mSoundToggle  [toggle on]", screen);
                Assert.Contains(Player + "mSoundSlider  [slider 0.4]", screen);
            }
        }

        [Fact]
        public void LiveViewSwitchesToFlatAndFlipsTheStreamMesh()
        {
            using (var server = new StreamServer())
            using (var host = new TestHost())
            {
                string screen = host.Run("key LeftControl+L\nset " + Home + "mRtmpUrlField[0] " + server.Url + "\nclick " + Home + "mRtmpStartBtn\nwait 1\nclick " + Player + "mViewModeBtn\nwait 0.4\nclick " + Player + "mFlipHorizontalBtn\nwait 0.2\nscreen\nquit");
                Assert.Contains("pano PiPanoView_8k mode EPM_RAWPLANE", screen);
                Assert.True(MeshController.Instance._FlipX);
                Assert.True(MonoSingleton<AppMain>.Instance.mHorizontalFlip);
            }
        }

        [Fact]
        public void StreamThatEndsIsReplayedWithTheRetrySignShown()
        {
            using (var server = new StreamServer())
            using (var host = new TestHost())
            {
                string screen = host.Run("key LeftControl+L\nset " + Home + "mRtmpUrlField[0] " + server.Url + "\nclick " + Home + "mRtmpStartBtn\nwait 1\nscreen\nwait 3.5\nscreen\nquit");
                string[] parts = screen.Split("\nAppMain\n");
                Assert.DoesNotContain(Player + "mRetryObj[0]", parts[1]);
                Assert.Contains(Player + "mRetryObj[0]", parts[2]);
            }
        }

        [Fact]
        public void StreamThatStopsSendingShowsTheNoDataDialog()
        {
            int port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Sends the stream and then keeps the connection open without sending more.
            byte[] flv = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "media", "clip.flv"));
            Task.Run(async () =>
            {
                HttpListenerContext c = await listener.GetContextAsync();
                c.Response.SendChunked = true;
                await c.Response.OutputStream.WriteAsync(flv, 0, flv.Length);
                await c.Response.OutputStream.FlushAsync();
            });
            using (var host = new TestHost())
            {
                string screen = host.Run("key LeftControl+L\nset " + Home + "mRtmpUrlField[0] http://127.0.0.1:" + port + "/stalled.flv\nclick " + Home + "mRtmpStartBtn\nwait 9\nscreen\nquit");
                Assert.Contains("UI/PIChoiceMessageView/_Message[0]  [text \"" + Singleton<LocalizationConfig>.Instance.GetStringByName("open_failed_server_no_data") + "\"]", screen);
            }
            listener.Stop();
        }

        [Fact]
        public void RefusedConnectionShowsTheConnectFailedDialog()
        {
            using (var host = new TestHost())
            {
                string url = "http://127.0.0.1:" + FreePort() + "/none.flv";
                string screen = host.Run("key LeftControl+L\nset " + Home + "mRtmpUrlField[0] " + url + "\nclick " + Home + "mRtmpStartBtn\nwait 3\nscreen\nquit");
                Assert.Contains("UI/PIChoiceMessageView/_Message[0]  [text \"" + Singleton<LocalizationConfig>.Instance.GetStringByName("open_failed_connect") + "\"]", screen);
            }
        }
    }
}
