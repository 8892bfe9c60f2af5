/*
 * Places single scene and UI components inside a TestHost and checks what each does to the
 * broadcasts, materials, window position, screen state or log, then exercises static helpers for
 * JSON, file names, sizes and files. Scene.Place adds a named object with the component, an
 * optional setup callback and, where given, a position and extra components; Scene.Frames,
 * Scene.Wait and Scene.Mouse advance frames, time and pointer input. Tests that need the program
 * itself call host.Boot and drive it with host.Continue scripts, while the rest work on the bare
 * host.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace PiPlayer.Tests
{
    public class ComponentTests
    {
        [Fact]
        public void OrientationNotifierSendsEachScreenChangeOnce()
        {
            using (new TestHost())
            {
                var got = new List<ScreenOrientation>();
                CoreFramework.Message.AddListener<N_Broadcast_ChangeScreenOrientation>(m => got.Add(m._Orientation));
                // The notifier starts with LandscapeLeft recorded, so nothing is due until the
                // screen reports another orientation.
                var first = Scene.Place<DeviceInfoChangeNotifier>("Notifier", n => n.screenOrientation = ScreenOrientation.LandscapeLeft);
                Scene.Frames(1);
                // Destroying the first notifier and placing a second checks that a replaced
                // notifier sends nothing on its own start.
                Object.Destroy(first.gameObject);
                Scene.Frames(1);
                Scene.Place<DeviceInfoChangeNotifier>("Notifier", n => n.screenOrientation = ScreenOrientation.LandscapeLeft);
                Scene.Frames(1);
                Assert.Empty(got);
                Screen.orientation = ScreenOrientation.Portrait;
                Scene.Wait(0.7f);
                // Portrait arrives exactly once, although two notifiers were created.
                Assert.Equal(new[] { ScreenOrientation.Portrait }, got);
            }
        }

        [Fact]
        public void FingerHoverSwapsTheMaterialAndScales()
        {
            using (new TestHost())
            {
                Assert.NotNull(EventSystem.current);
                new GameObject("Gestures", typeof(FingerHoverDetector));
                var normal = new Material(Shader.Find("Standard"));
                // A ball at 200,200 with an Image for the pointer to hit and a MeshRenderer whose
                // material is swapped.
                var mat = Scene.Place<TBHoverChangeMaterial>("Ball", m => m.GetComponent<MeshRenderer>().sharedMaterial = normal, 200f, 200f, typeof(Image), typeof(MeshRenderer), typeof(TBHoverChangeScale));
                mat.transform.localScale = new Vector3(2f, 2f, 2f);
                // Starting off the ball at 600,600 makes the move onto it an enter.
                Scene.Mouse(600, 600);
                Scene.Mouse(200, 200);
                Assert.Same(mat.hoverMaterial, mat.GetComponent<MeshRenderer>().sharedMaterial);
                // The scale goes from 2 to 3 on hover and back to 2 on exit.
                Assert.Equal(new Vector3(3f, 3f, 3f), mat.transform.localScale);
                Scene.Mouse(600, 600);
                Assert.Same(normal, mat.GetComponent<MeshRenderer>().sharedMaterial);
                Assert.Equal(new Vector3(2f, 2f, 2f), mat.transform.localScale);
            }
        }

        [Fact]
        public void WindowBarDragsTheWindowUnlessPressedOnTheButtonLayer()
        {
            using (new TestHost())
            {
                Assert.NotNull(EventSystem.current);
                // An 800x60 bar centred at 640,700; the icon placed at local x 300 sits near its
                // right end, on the Button layer.
                var bar = Scene.Place<WindowDragObject>("Bar", null, 640f, 700f, typeof(Image));
                ((RectTransform)bar.transform).sizeDelta = new Vector2(800f, 60f);
                var icon = new GameObject("CloseIcon", typeof(Image)) { layer = LayerMask.NameToLayer("Button") };
                icon.transform.SetParent(bar.transform, false);
                icon.transform.localPosition = new Vector3(300f, 0f, 0f);
                WindowsToolMgr win = MonoSingleton<WindowsToolMgr>.Instance;
                Scene.Mouse(640, 700);
                Scene.Mouse(640, 700, true);
                Scene.Frames(1);
                // Press at 640,700 and move to 660,690: 660 − 640 = 20 and 700 − 690 = 10 give the
                // stored (20, 10).
                Scene.Mouse(660, 690);
                Scene.Mouse(660, 690, false);
                // Moving after the release leaves the position unchanged.
                Scene.Mouse(700, 700);
                Assert.Equal(new Vector2(20f, 10f), win.mWindowPosition);
                // 940 = 640 + 300, on the icon; a drag there leaves the position at (20, 10).
                Scene.Mouse(940, 700);
                Scene.Mouse(940, 700, true);
                Scene.Mouse(960, 690);
                Scene.Mouse(960, 690, false);
                Assert.Equal(new Vector2(20f, 10f), win.mWindowPosition);
            }
        }

        [Fact]
        public void PassiveComponentsRunWhenPlaced()
        {
            using (new TestHost())
            {
                var errors = new List<string>();
                // Only exceptions are collected; warnings and logged errors are not counted.
                Application.logMessageReceived += (c, s, t) => { if (t == LogType.Exception) errors.Add(c); };
                Scene.Place<uGuiBlur>("Blur", null, 0f, 0f, typeof(Image));
                Scene.Place<MeshUVFlip>("Sphere");
                // Two frames, so each component's Start and at least one Update run.
                Scene.Frames(2);
                Assert.Empty(errors);
            }
        }

        [Fact]
        public void TestPanelKeepsThePathAndSwitchesFullScreen()
        {
            using (var host = new TestHost())
            {
                // Saved before boot so the panel loads it into the input field.
                PlayerPrefs.SetString("videoPath", "/saved.mp4");
                host.Boot();
                Scene.Place<TestPlayVideo>("TestPlayVideo");
                const string P = "TestPlayVideo/";
                // Sets a path with surrounding spaces, switches full screen, then clears the
                // field, with a screen dump before and after.
                string screen = host.Continue("screen\nset " + P + "mVideoPathInput   /clips/a.mp4  \nclick " + P + "mSetFullscreen\nset " + P + "mVideoPathInput \nscreen\nquit");
                // Splitting on the start-button line leaves each dump's button state at the head
                // of parts[1] and parts[2].
                string[] parts = screen.Split(P + "mStartPlaye  ");
                Assert.Contains(P + "mVideoPathInput  [input \"/saved.mp4\"]", parts[0]);
                Assert.StartsWith("[button]", parts[1]);
                // With the field cleared, the start button is disabled.
                Assert.StartsWith("[button disabled]", parts[2]);
                // Clearing the field stores an empty path rather than removing the key, since the
                // default "x" is not returned.
                Assert.Equal("", PlayerPrefs.GetString("videoPath", "x"));
                Assert.True(Screen.fullScreen);
            }
        }

        [Fact]
        public void TestPanelPlaysASecondPathInPlaceOfTheFirst()
        {
            using (var host = new TestHost())
            {
                string clip = Path.Combine(System.AppContext.BaseDirectory, "media", "clip.mp4");
                string second = Path.Combine(host.DataDir, "second.mp4");
                // A copy under another name, so the second request names a different file.
                File.Copy(clip, second);
                host.Boot();
                Scene.Place<TestPlayVideo>("TestPlayVideo");
                const string P = "TestPlayVideo/";
                host.Continue("set " + P + "mVideoPathInput " + clip + "\nclick " + P + "mStartPlaye\nwait 1\nset " + P + "mVideoPathInput " + second + "\nclick " + P + "mStartPlaye\nwait 1\nclick " + P + "mStopPlay\nquit");
                Assert.Contains("file://" + second, MonoSingleton<PiToolsManager>.Instance.ReadLinkData());
            }
        }

        [Fact]
        public void HelpersConvertTrimAndHandleFiles()
        {
            using (var host = new TestHost())
            {
                string json = new JsonGyro(false, true, true).JsonBooToString();
                Assert.Equal("{\"gallery\":false,\"preview\":true,\"live\":true}", json);
                JsonGyro g = JsonGyro.JsonStringToBool(json);
                Assert.Equal(new[] { false, true, true }, new[] { g.Gallery, g.Preview, g.Live });
                // An empty string gives true, false, false.
                g = JsonGyro.JsonStringToBool("");
                Assert.Equal(new[] { true, false, false }, new[] { g.Gallery, g.Preview, g.Live });

                Assert.Equal("mp4", MiscHelper.getExtensionName("a.b.mp4"));
                Assert.Equal("noext", MiscHelper.getExtensionName("noext"));
                Assert.Equal("a.b", MiscHelper.getFileNameNoEx("a.b.mp4"));
                // 1572864 bytes = 1.5 × 1048576 gives 1.5M; 1536 MB = 1.5 × 1024 gives 1.5GB;
                // 3221225472 = 3 × 2^30 gives 3G.
                Assert.Equal("1.5M", MiscHelper.getFileSizeInByte2M(1572864));
                Assert.Equal("1.5GB", MiscHelper.getFileSizeInM2G(1536));
                Assert.Equal("3G", MiscHelper.FormatFileSize(3221225472));
                Assert.Equal(0, MiscHelper.getOppValue(1));
                string dir = Path.Combine(host.DataDir, "d", "e");
                MiscHelper.checkDir(dir);
                File.WriteAllText(Path.Combine(dir, "f.txt"), "12345");
                // The missing sub folder is created and the move returns true; from a path that no
                // longer exists it returns false.
                Assert.True(MiscHelper.moveFile(Path.Combine(dir, "f.txt"), Path.Combine(dir, "sub", "g.txt")));
                Assert.False(File.Exists(Path.Combine(dir, "f.txt")));
                Assert.False(MiscHelper.moveFile(Path.Combine(dir, "f.txt"), Path.Combine(dir, "h.txt")));
                File.WriteAllText(Path.Combine(dir, "i.txt"), "123");
                new FileInfo(Path.Combine(dir, "i.txt")).IsReadOnly = true;
                long total = 0;
                // 5 + 3 bytes under d gives 8; the total accumulates through ref, so the single
                // file's 3 bytes then bring it to 11.
                FileUtilityHelper.GetFileSize_Long(Path.Combine(host.DataDir, "d"), ref total);
                Assert.Equal(8, total);
                // A single file counts too, and the query leaves the file read-only.
                FileUtilityHelper.GetFileSize_Long(Path.Combine(dir, "i.txt"), ref total);
                Assert.Equal(11, total);
                Assert.True(new FileInfo(Path.Combine(dir, "i.txt")).IsReadOnly);
                FileUtilityHelper.DeleteFile(Path.Combine(dir, "i.txt"));
                Assert.False(File.Exists(Path.Combine(dir, "i.txt")));
                File.WriteAllText(Path.Combine(dir, "i.txt"), "123");
                // DeleteFile on a directory removes e itself, leaving d empty; DeleteFolder on d
                // leaves d in place, still empty.
                FileUtilityHelper.DeleteFile(dir);
                Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(host.DataDir, "d")));
                FileUtilityHelper.DeleteFolder(Path.Combine(host.DataDir, "d"));
                Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(host.DataDir, "d")));

                var text = new GameObject("Caption", typeof(Text)).GetComponent<Text>();
                text.fontSize = 20;
                PiToolsManager tools = MonoSingleton<PiToolsManager>.Instance;
                // At font size 20 and width 100 the 20 letters are cut to seven plus "..."; a text
                // that fits comes back unchanged.
                Assert.Equal("abcdefg...", tools.StripLengthWithSuffix("abcdefghijklmnopqrst", 100, text));
                Assert.Equal("abc", tools.StripLengthWithSuffix("abc", 100, text));
                // Values are written as quoted strings and the space in "x y" is kept as is.
                Assert.Equal("{\"a\":\"1\",\"b\":\"x y\"}", PiToolsManager.DictionaryToJson(new Dictionary<string, string> { { "a", "1" }, { "b", "x y" } }));
            }
        }
    }
}
