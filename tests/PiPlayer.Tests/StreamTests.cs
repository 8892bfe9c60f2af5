/*
 * Plays live FLV streams in the booted program and checks the screen dump, the saved settings and
 * the player state that follow. StreamServer hands one fixed byte array to each HTTP request on a
 * free loopback port. WithCameraData builds that array by copying media/clip.flv and putting a
 * user-data SEI NAL unit in front of each AVC picture, which is how the camera's data and commands
 * reach the player. Each test starts a TestHost, drives it with a console script of keys, set,
 * click, wait, screen and quit commands, then asserts on the returned text or on the program's
 * statics. The failure tests use listeners of their own that stall, stay silent or are absent.
 */
using System;
using System.IO;
using System.Linq;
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
        /// <summary>
        /// Path prefixes of the home and player views, as they appear in the screen dump and in set
        /// and click commands.
        /// </summary>
        const string Home = "UI/PIMainNavView/HomePageView/";
        const string Player = "UI/PIMainNavView/PlayerView/";

        /// <summary>
        /// Reads a file from the media folder next to the test assembly; a missing file throws.
        /// </summary>
        static byte[] Media(string name) { return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "media", name)); }

        // The test stream with the camera's data in a user-data SEI (the receiver's 16-byte UUID, then the data) before every picture.
        static byte[] WithCameraData(string uuid, byte[] data)
        {
            // The NAL unit is built in nal: its header byte, then the escaped SEI payload, then
            // the trailing stop bit.
            var nal = new MemoryStream();
            nal.WriteByte(6); // SEI
            int zeros = 0;
            var payload = new MemoryStream();
            payload.WriteByte(5); // user data unregistered
            // The payload size counts the 16 UUID characters plus the data and takes a single byte
            // here, so the data must stay short, as the tests' data does.
            payload.WriteByte((byte)(16 + data.Length));
            // ASCII turns the 16-character uuid string into the 16 UUID bytes.
            payload.Write(System.Text.Encoding.ASCII.GetBytes(uuid));
            payload.Write(data);
            foreach (byte b in payload.ToArray())
            {
                // Any byte from 0 to 3 that follows two zeros gets an escape byte 3 in front of
                // it, so the payload cannot imitate a start code: 00 00 01 becomes 00 00 03 01.
                // The zero count restarts after the escape.
                if (zeros >= 2 && b <= 3) { nal.WriteByte(3); zeros = 0; } // emulation prevention
                nal.WriteByte(b);
                zeros = b == 0 ? zeros + 1 : 0;
            }
            // 0x80 is the stop bit, padded with zero bits, that closes the SEI message.
            nal.WriteByte(0x80);
            byte[] sei = nal.ToArray(), flv = Media("clip.flv");
            var output = new MemoryStream();
            // Offset 13 skips the 9-byte FLV header and the first 4-byte previous-tag size, which
            // are copied unchanged.
            int pos = 13;
            output.Write(flv, 0, pos);
            // Each pass handles one tag: an 11-byte header, size bytes of data, then the 4-byte
            // size of the tag just written. The loop stops when no full header is left.
            while (pos + 11 <= flv.Length)
            {
                // Big-endian 24-bit data size, taken from header bytes 1 to 3.
                int size = flv[pos + 1] << 16 | flv[pos + 2] << 8 | flv[pos + 3];
                var tag = new MemoryStream();
                // Audio, script and AVC sequence-header tags (packet type 0) fail this test and
                // are copied unchanged.
                if ((flv[pos] & 0x1f) == 9 && (flv[pos + 11] & 0x0f) == 7 && flv[pos + 12] == 1) // an AVC picture: 5 header bytes, then 4-byte NAL lengths
                {
                    tag.Write(flv, pos + 11, 5);
                    // The SEI's 4-byte big-endian length has only its low byte filled, so this
                    // holds for an SEI under 256 bytes.
                    tag.Write(new byte[] { 0, 0, 0, (byte)sei.Length });
                    tag.Write(sei);
                    // The picture's own NAL units follow, so the player reads the camera data
                    // before each picture.
                    tag.Write(flv, pos + 16, size - 5);
                }
                else
                {
                    tag.Write(flv, pos + 11, size);
                }
                // Worked example: a 1000-byte picture tag given a 20-byte SEI becomes 5 + 4 + 20 +
                // 995 = 1024 bytes.
                int length = (int)tag.Length;
                // The tag header is rewritten with the new 24-bit size. The 7 bytes of timestamp,
                // its extension and the stream id are copied from the source header.
                output.Write(new byte[] { flv[pos], (byte)(length >> 16), (byte)(length >> 8), (byte)length });
                output.Write(flv, pos + 4, 7);
                output.Write(tag.ToArray());
                // The previous-tag size is the data plus the 11-byte header, 1035 in the example
                // above.
                output.Write(new byte[] { (byte)((length + 11) >> 24), (byte)((length + 11) >> 16), (byte)((length + 11) >> 8), (byte)(length + 11) });
                // pos walks the source file, so it advances by the source tag's size, not the
                // rewritten one.
                pos += 11 + size + 4;
            }
            return output.ToArray();
        }

        // Serves the short test stream to every request until disposed.
        sealed class StreamServer : IDisposable
        {
            readonly HttpListener mListener = new HttpListener();
            public readonly string Url;
            public StreamServer(byte[] flv = null)
            {
                // Each server takes its own free loopback port. The prefix matches every path on
                // that port, so live.flv is only a name.
                int port = TestHost.FreePort();
                Url = "http://127.0.0.1:" + port + "/live.flv";
                mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                mListener.Start();
                // Without bytes given, the plain clip is served.
                flv = flv ?? Media("clip.flv");
                // The accept loop runs in the background. Each request gets the whole array as
                // video/x-flv, and closing the response ends that stream.
                Task.Run(async () =>
                {
                    while (mListener.IsListening)
                    {
                        // Exceptions from a request are swallowed, and the loop ends once
                        // IsListening turns false.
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
            /// <summary>
            /// Stopping the listener lets the accept loop end.
            /// </summary>
            public void Dispose() { mListener.Stop(); }
        }

        /// <summary>
        /// Plays a stream whose pictures carry the camera's info data, then checks the live info
        /// panel, the map link and the saved link.
        /// </summary>
        [Fact]
        public void StreamUrlPlaysOnTheLiveViewWithItsInfo()
        {
            // SN, unshake fixed, initial and current direction, longitude, latitude, altitude
            byte[] diy = System.Text.Encoding.ASCII.GetBytes("\u0003\u0007P123456\u0004\u0001\u0002\u0005\u000290\u0006\u0003135\u0007\u00088.541694\u0008\u000947.376887\u0009\u0005408.5");
            using (var server = new StreamServer(WithCameraData("streamrx-diydata", diy)))
            using (var host = new TestHost())
            {
                // After LeftControl+L, the script types the server URL into the home field, starts
                // the stream, gives it one second, opens the info panel and dumps the screen.
                string screen = host.Run("key LeftControl+L\nset " + Home + "mRtmpUrlField[0] " + server.Url + "\nclick " + Home + "mRtmpStartBtn\nwait 1\nclick " + Player + "mUIObj/mCommonObj/mInfoBtn\nwait 0.1\nscreen\nquit");
                // The map link keeps dot decimals under a comma-decimal culture.
                using (new CommaDecimalCulture())
                    screen += host.Continue("click " + Player + "mInfoViewObj[0]/mLiveInfoViewObj[0]/mOpenMapBtn\nwait 0.1\nclick " + Player + "mUIObj/mCommonObj/mStopPlayBtn\nwait 0.5\nquit");
                // 128x64 is the clip's picture size; it appears again as 128*64 in the fps text
                // and in the resolution field.
                Assert.Contains("pano PiPanoView_8k mode EPM_SPHEREASTEROID texture 128x64", screen);
                Assert.Contains(Player + "mFpsText  [text \"128*64", screen);
                const string Info = Player + "mInfoViewObj[0]/mLiveInfoViewObj[0]/";
                Assert.Contains(Info + "mUrlField  [input \"" + server.Url + "\"]", screen);
                Assert.Contains(Info + "mResolution  [input \"128*64\"]", screen);
                Assert.Contains(Info + "mCodeType  [input \"H.264\"]", screen);
                Assert.Contains(Info + "mSN  [input \"P123456\"]", screen);
                Assert.Contains(Info + "mMoledCamera  [input \"Pilot Era\"]", screen);
                Assert.Contains(Info + "mUnShake  [input \"" + Singleton<LocalizationConfig>.Instance.GetStringByName("info_stream_unshake_on_fix") + "\"]", screen);
                Assert.Contains(Info + "mAlt  [input \"408.5 m\"]", screen);
                Assert.Contains(Info + "mDirectionAngle  [input \"135°\"]", screen);
                Assert.Contains(Player + "mCompassParentObj/mCompassObj[0]/mPointerObj", screen); // the initial direction, as unshake is fixed
                // Latitude and longitude are checked apart because the link puts the latitude
                // first, then a comma, then the longitude. A number formatted under de-DE would
                // carry a comma where the dot is expected.
                Assert.Contains("OpenURL https://www.google.com/maps/place/47.3768", screen);
                Assert.Contains(",8.5416", screen);
                // No waiting view is left on screen once the stream plays.
                Assert.DoesNotContain("UI/PIWaitingView/", screen);
                // The URL is kept as the last file path and in the link history.
                Assert.Equal(server.Url, PlayerPrefs.GetString("filePath"));
                Assert.Contains(server.Url, MonoSingleton<PiToolsManager>.Instance.ReadLinkData());
            }
        }

        /// <summary>
        /// Volume and mute outlive a restart on the same data folder.
        /// </summary>
        [Fact]
        public void VolumeAndMuteAreSavedAndRestoredOnTheNextStream()
        {
            using (var server = new StreamServer())
            using (var host = new TestHost())
            {
                // Shared opening steps, with two seconds for the stream to start before the sound
                // controls are used.
                string open = "key LeftControl+L\nset " + Home + "mRtmpUrlField[0] " + server.Url + "\nclick " + Home + "mRtmpStartBtn\nwait 2\n";
                host.Run(open + "set " + Player + "mUIObj/mSoundObj/mSoundSlider 0.4\nwait 0.1\nquit");
                // A slider value of 0.4 reaches the player's audio source and the SoundValue
                // preference, compared to 3 decimals.
                Assert.Equal(0.4f, MultiFisheyePlayer.mAudioSource.volume, 3);
                Assert.Equal(0.4f, PlayerPrefs.GetFloat("SoundValue"), 3);
                // A second start turns the mute toggle on; this is saved as toggleValue 0 and
                // drops the source volume to 0.
                host.Restart(open + "set " + Player + "mUIObj/mSoundObj/mSoundToggle true\nwait 0.1\nquit");
                Assert.Equal(0, PlayerPrefs.GetInt("toggleValue"));
                Assert.Equal(0f, MultiFisheyePlayer.mAudioSource.volume);
                // A third start shows both restored: the toggle on and the slider still at 0.4.
                string screen = host.Restart(open + "screen\nquit");
                Assert.Contains(Player + "mUIObj/mSoundObj/mSoundToggle  [toggle on]", screen);
                Assert.Contains(Player + "mUIObj/mSoundObj/mSoundSlider  [slider 0.4]", screen);
            }
        }

        /// <summary>
        /// The view mode button switches the pano to raw plane. The flip button then flips the mesh
        /// horizontally on top of the camera's own flip.
        /// </summary>
        [Fact]
        public void LiveViewSwitchesToFlatAndFlipsTheStreamMesh()
        {
            // The camera's flip command (byte 0: flip, byte 2: flipped) comes with every picture.
            using (var server = new StreamServer(WithCameraData("streamrx-command", new byte[] { 1, 1, 1 })))
            using (var host = new TestHost())
            {
                string screen = host.Run("key LeftControl+L\nset " + Home + "mRtmpUrlField[0] " + server.Url + "\nclick " + Home + "mRtmpStartBtn\nwait 1\nclick " + Player + "mUIObj/mCommonObj/mViewModeBtn\nwait 0.4\nclick " + Player + "mUIObj/mCommonObj/mFlipHorizontalBtn\nwait 0.2\nscreen\nquit");
                Assert.Contains("pano PiPanoView_8k mode EPM_RAWPLANE", screen);
                Assert.True(MeshController.Instance._FlipX);
                Assert.True(MonoSingleton<AppMain>.Instance.mHorizontalFlip);
                Assert.Equal(new Vector3(1f, -1f, 1f), MeshController.Instance.transform.localScale); // camera flip (-1, -1), then x back
            }
        }

        /// <summary>
        /// The fisheye stitch mode gives the pano four lens children, each with a mesh and a
        /// texture.
        /// </summary>
        [Fact]
        public void FisheyeStreamGetsALensMeshAndTextureForEachOfItsFourLenses()
        {
            // The stream's metadata names a stitch parameter (media/fisheye.flv is clip.flv with param, model, sn and
            // stitch_distance in its onMetaData): each frame holds four fisheye lenses side by side.
            using (var server = new StreamServer(Media("fisheye.flv")))
            using (var host = new TestHost())
            {
                string screen = host.Run("key LeftControl+L\nset " + Home + "mRtmpUrlField[0] " + server.Url + "\nclick " + Home + "mRtmpStartBtn\nwait 1.5\nscreen\nquit");
                Assert.Equal(MultiFisheyePlayer.VideoStitchMode.FISHEYE, MultiFisheyePlayer.GetVideoStitchMode());
                Assert.Contains(Player + "mFpsText  [text \"7680*3840", screen);
                // Children 0 to 3 of the pano object are the four lenses. Each texture is 32 wide,
                // a quarter of the 128-pixel frame.
                for (int i = 0; i < 4; i++)
                {
                    Transform lens = MakePano.getSingle().transform.GetChild(i);
                    Assert.True(lens.GetComponent<MeshFilter>().mesh.vertexCount > 0);
                    Assert.Equal(32, lens.GetComponent<MeshRenderer>().sharedMaterial.mainTexture.width);
                }
            }
        }

        [Fact]
        public void FisheyeStreamReadsItsStitchDistanceWhateverTheLocale()
        {
            // fisheye.flv with a stitch distance of 1.5 (a string in onMetaData, one byte longer than its -1).
            byte[] flv = Media("fisheye.flv");
            // An AMF string is marker 2, then a 2-byte big-endian length, then its characters, so
            // -1 has length 2 and 1.5 has length 3.
            byte[] from = System.Text.Encoding.ASCII.GetBytes("stitch_distance\u0002\u0000\u0002-1"), to = System.Text.Encoding.ASCII.GetBytes("stitch_distance\u0002\u0000\u00031.5");
            // at is where the value starts in the file. size is the script tag's data size, read
            // from bytes 14 to 16 of the first tag, whose header starts at 13.
            int at = flv.AsSpan().IndexOf(from), size = flv[14] << 16 | flv[15] << 8 | flv[16];
            // The splice keeps the bytes before, puts in the new value and keeps the bytes after,
            // making the file one byte longer.
            byte[] edited = flv.Take(at).Concat(to).Concat(flv.Skip(at + from.Length)).ToArray();
            edited[16]++; // the script tag's data size (0x101) and the tag size after it (0x10c), each one more
            // The script tag's previous-tag size starts at 13 + 11 + size in the source file and
            // one byte later after the splice; its low byte is 3 further on. Both increments touch
            // only low bytes, and neither carries for these values.
            edited[13 + 11 + size + 1 + 3]++;
            // The comma culture is set before the host starts, so the player's new threads inherit
            // it too.
            using (new CommaDecimalCulture())
            using (var server = new StreamServer(edited))
            using (var host = new TestHost())
            {
                string screen = host.Run("key LeftControl+L\nset " + Home + "mRtmpUrlField[0] " + server.Url + "\nclick " + Home + "mRtmpStartBtn\nwait 1.5\nquit");
                // fov[1,5] is 1.5 printed under de-DE; parsing the string "1.5" with that culture
                // would have given 15.
                Assert.Contains("GenerateMesh isStitched[False] fov[1,5]", screen);
            }
        }

        [Fact]
        public void LogoMadeBeforeTheLensMeshesKeepsItsMeshAndMaterial()
        {
            using (var host = new TestHost())
            {
                // Boot only builds AppMain, so the pano calls below run without a script.
                host.Boot();
                // The camera's logo can come before the stream's parameters.
                MakePano pano = MakePano.getSingle();
                // A 32x32 JPEG logo reaches the pano before any stitch parameter, and its object
                // is child 0.
                pano.SetLogoBuffer(File.ReadAllBytes(TestMedia.Jpeg(host.DataDir, "logo.jpg", 32, 32)));
                Transform logo = pano.transform.GetChild(0);
                Mesh logoMesh = logo.GetComponent<MeshFilter>().mesh;
                pano.SetIsStitched(false);
                pano.SetParem("param");
                pano.GenerateMesh();
                // Same compares references, so GenerateMesh must keep the logo's Mesh instance
                // rather than replace it.
                Assert.Same(logoMesh, logo.GetComponent<MeshFilter>().mesh);
                Assert.True(logo.GetComponent<MeshRenderer>().enabled);
                Assert.NotNull(logo.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
                for (int i = 0; i < 4; i++)
                    Assert.True(pano.transform.GetChild(i).GetComponent<MeshFilter>().mesh.vertexCount > 0);
            }
        }

        [Fact]
        public void StreamThatEndsIsReplayedWithTheRetrySignShown()
        {
            using (var server = new StreamServer())
            using (var host = new TestHost())
            {
                // Screens are dumped at one second and again 3.5 seconds later, after the server's
                // single response has been read to its end.
                string screen = host.Run("key LeftControl+L\nset " + Home + "mRtmpUrlField[0] " + server.Url + "\nclick " + Home + "mRtmpStartBtn\nwait 1\nscreen\nwait 3.5\nscreen\nquit");
                // Each dump starts with an AppMain line, so the split gives the text before the
                // first dump, then the two dumps.
                string[] parts = screen.Split("\nAppMain\n");
                // No retry sign shows while the stream plays; it shows in the later dump.
                Assert.DoesNotContain(Player + "mRetryObj[0]", parts[1]);
                Assert.Contains(Player + "mRetryObj[0]", parts[2]);
            }
        }

        [Fact]
        public void StreamThatStopsSendingShowsTheNoDataDialog()
        {
            // A one-shot listener of its own answers the first request with a chunked response
            // that sends the clip and is never closed.
            int port = TestHost.FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Sends the stream and then keeps the connection open without sending more.
            byte[] flv = Media("clip.flv");
            Task.Run(async () =>
            {
                HttpListenerContext c = await listener.GetContextAsync();
                c.Response.SendChunked = true;
                await c.Response.OutputStream.WriteAsync(flv, 0, flv.Length);
                await c.Response.OutputStream.FlushAsync();
            });
            using (var host = new TestHost())
            {
                // Nine seconds with no more data bring up the no-data dialog.
                string screen = host.Run("key LeftControl+L\nset " + Home + "mRtmpUrlField[0] http://127.0.0.1:" + port + "/stalled.flv\nclick " + Home + "mRtmpStartBtn\nwait 9\nscreen\nquit");
                Assert.Contains("UI/PIChoiceMessageView/_Message[0]  [text \"" + Singleton<LocalizationConfig>.Instance.GetStringByName("open_failed_server_no_data") + "\"]", screen);
            }
            // The listener is stopped only after the host is disposed.
            listener.Stop();
        }

        [Fact]
        public void SilentServerFromAHistoryItemTimesOutWithTheNoDataDialog()
        {
            // The server accepts the connection and never answers.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a port. Connections queue on it, but nothing reads from
            // them or answers.
            listener.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/silent.flv";
            using (var host = new TestHost())
            {
                host.Boot();
                // The URL is put in the link history and its list item is clicked, so playback
                // starts from history rather than from the URL field.
                MonoSingleton<PiToolsManager>.Instance.SaveLinkData(0, url);
                // Dumps at 14 s and at 16 s: the first still shows the waiting view and the second
                // shows the dialog. The decoder error may be logged in either.
                string screen = host.Continue("key LeftControl+R\nclick " + Home + "mRecodeViewObj[0]/ContentTrans/RecodeListItem(Clone)/mMainBtn\nwait 14\nscreen\nwait 2\nscreen\nquit");
                string[] parts = screen.Split("\nAppMain\n");
                Assert.Contains("UI/PIWaitingView/", parts[1]);
                // The decoder error is searched for in both dumps.
                Assert.Contains("Hardware Decoder error: 10003", parts[1] + parts[2]);
                Assert.Contains("UI/PIChoiceMessageView/_Message[0]  [text \"" + Singleton<LocalizationConfig>.Instance.GetStringByName("open_failed_server_no_data") + "\"]", parts[2]);
            }
            listener.Stop();
        }

        [Fact]
        public void RefusedConnectionShowsTheConnectFailedDialog()
        {
            using (var host = new TestHost())
            {
                // A free port with nothing listening, so the connection is refused.
                string url = "http://127.0.0.1:" + TestHost.FreePort() + "/none.flv";
                string screen = host.Run("key LeftControl+L\nset " + Home + "mRtmpUrlField[0] " + url + "\nclick " + Home + "mRtmpStartBtn\nwait 3\nscreen\nquit");
                Assert.Contains("UI/PIChoiceMessageView/_Message[0]  [text \"" + Singleton<LocalizationConfig>.Instance.GetStringByName("open_failed_connect") + "\"]", screen);
            }
        }
    }
}
