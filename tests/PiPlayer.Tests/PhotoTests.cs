/*
 * Opens photos by dropping them on the window. TestMedia builds each one as a JPEG of a given
 * size, optionally with a make, XMP text or heading. The tests then check the pano view's mode and
 * texture, the player texts, the saved prefs and the link history. Dumps are split on the
 * "AppMain" line that starts each one, so parts[1] is the first screen. Some checks read component
 * state straight from MonoSingleton instances after the script ends.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace PiPlayer.Tests
{
    // Photos: open, show, info, navigate, neighbours, a bad file.
    public class PhotoTests
    {
        /// <summary>
        /// Path prefix of the player page's widgets in a dump.
        /// </summary>
        const string Player = "UI/PIMainNavView/PlayerView/";

        [Fact]
        public void DroppedPhotoShowsOnTheFileViewAndIsRemembered()
        {
            using (var host = new TestHost())
            {
                string photo = TestMedia.Jpeg(host.DataDir, "room.jpg", 256, 128);
                string screen = host.Run("drop " + photo + "\nwait 0.5\nscreen\nquit");
                // A photo opens in EPM_SPHEREASTEROID mode, with a texture the size of the source.
                Assert.Contains("pano PIPanoView mode EPM_SPHEREASTEROID texture 256x128", screen);
                Assert.Contains(Player + "mFileName  [text \"room.jpg\"]", screen);
                // The opened file's size is saved to PlayerPrefs.
                Assert.Equal(256, PlayerPrefs.GetInt("FileWidth"));
                Assert.Equal(128, PlayerPrefs.GetInt("FileHeight"));
                // The path is added to the link history.
                Assert.Contains(photo, MonoSingleton<PiToolsManager>.Instance.ReadLinkData());
                // Once read, the photo is not held open while it is shown.
                using (File.Open(photo, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            }
        }

        [Fact]
        public void PhotoThatDoesNotDecodeShowsItsDialogWhoseOkGoesHome()
        {
            using (var host = new TestHost())
            {
                string bad = Path.Combine(host.DataDir, "broken.jpg");
                File.WriteAllText(bad, "not a picture");
                string screen = host.Run("drop " + bad + "\nwait 0.3\nscreen\nclick UI/PIChoiceMessageView/_BlueButton[0]\nwait 0.5\nscreen\nquit");
                // parts[0] is the output before the first dump.
                string[] parts = screen.Split("\nAppMain\n");
                // A .jpg that does not decode gets the same unknown-type message as an unknown
                // file type.
                Assert.Contains("UI/PIChoiceMessageView/_Message[0]  [text \"" + Singleton<LocalizationConfig>.Instance.GetStringByName("open_failed_unknow") + "\"]", parts[1]);
                // OK returns to the home page and closes the player.
                Assert.Contains("UI/PIMainNavView/HomePageView\n", parts[2]);
                Assert.DoesNotContain("UI/PIMainNavView/PlayerView", parts[2]);
            }
        }

        [Fact]
        public void InfoPanelShowsTheExifValues()
        {
            using (var host = new TestHost())
            {
                // Builds a photo with a make and an XMP rotation vector.
                string photo = TestMedia.Jpeg(host.DataDir, "exif.jpg", 200, 100, "TestMake", xmp: "Pi:RotationVector=\"0.1 2 -3.25\"");
                string screen = host.Run("drop " + photo + "\nwait 0.5\nclick " + Player + "mUIObj/mCommonObj/mInfoBtn\nwait 0.5\nscreen\nclick " + Player + "mInfoViewObj[0]/mPhotoInfoViewObj[0]/mOpenMapBtn\nclick " + Player + "mInfoViewObj[0]/mPhotoInfoViewObj[0]/mCopyBtn\nquit");
                const string Info = Player + "mInfoViewObj[0]/mPhotoInfoViewObj[0]/";
                Assert.Contains(Info + "mResolution  [input \"200*100\"]", screen);
                Assert.Contains(Info + "mMake  [input \"TestMake\"]", screen);
                Assert.Contains(Info + "mModifyTime  [input \"2024", screen);
                Assert.Contains(Info + "mPath  [input \"" + photo + "\"]", screen);
                // Latitude and longitude show six decimals with a degree sign.
                Assert.Contains(Info + "mLatitude  [input \"48.858333°\"]", screen);
                Assert.Contains(Info + "mLongitude  [input \"2.294444°\"]", screen);
                // The map button prints an OpenURL line whose place starts with the latitude.
                Assert.Contains("OpenURL https://www.google.com/maps/place/48.858333", screen);

                // Under a comma-decimal culture the values and the map link keep dot decimals.
                using (new CommaDecimalCulture())
                    screen = host.Continue("click " + Player + "mUIObj/mCommonObj/mInfoBtn\nwait 0.5\nclick " + Player + "mUIObj/mCommonObj/mInfoBtn\nwait 0.5\nscreen\nclick " + Info + "mOpenMapBtn\nquit");
                // Each value is shown with four decimals and separated by commas: 0.1 becomes
                // 0.1000 and -3.25 becomes -3.2500, with dots even under the comma culture.
                Assert.Contains(Info + "mAutoLevel  [input \"0.1000,2.0000,-3.2500\"]", screen);
                Assert.Contains("OpenURL https://www.google.com/maps/place/48.858333", screen);
                // In the link, the longitude follows a comma, after the latitude.
                Assert.Contains(",2.294444", screen);
            }
        }

        [Fact]
        public void DragWheelAndDoubleTapFromTheCentreMoveTheFileView()
        {
            using (var host = new TestHost())
            {
                string photo = TestMedia.Jpeg(host.DataDir, "turn.jpg", 64, 32);
                // Two press-release pairs at (640, 360), then 0.1 s for the gesture to register.
                const string DoubleTap = "mouse 640 360 down\nmouse 640 360 up\nmouse 640 360 down\nmouse 640 360 up\nwait 0.1\n";
                // Drags 200 right and 72 vertically from (640, 360), then pulls back with the
                // wheel.
                host.Run("drop " + photo + "\nwait 1\nmouse 640 360 down\nwait 0.1\nmouse 740 372\nwait 0.1\nmouse 840 432\nwait 0.1\nmouse 840 432 up\nmouse 640 360\nwheel -2\nwait 0.3\nquit");
                PIPanoView view = MonoSingleton<PIPanoView>.Instance;
                UnityEngine.Camera camera = view.GetComponentInChildren<CameraFovController>(true)._ControlCamera;
                // The horizontal part of the drag changed the manual yaw.
                Assert.NotEqual(0f, view.GetComponentInChildren<GyroSphere>(true).mManualTotalYaw);
                // The vertical part pitches the camera; the wheel's pull-back moves it back from the centre.
                Assert.InRange(camera.transform.rotation.eulerAngles.x, 1f, 359f);
                Assert.True(camera.transform.position.z < 0);
                host.Continue("wheel 2\nwait 0.3\nquit");
                // Wheeling forward narrows the field of view, which stays strictly between 30 and
                // 90.
                Assert.InRange(camera.fieldOfView, 30.1f, 89.9f);
                // The compass arc spans the view angle: the field of view, with the camera at the centre.
                // A pinch (touch only, so handed to the view as its recognizer does) keeps it so.
                UnityEngine.UI.Image arc = CompassInfo.mInstace.mProgress;
                view.OnPinch(new PinchGesture { Delta = 10f });
                host.Continue("wait 0.1\nquit");
                // Fill equals fov/360 to three decimals: a 60 degree view gives about 0.167.
                Assert.Equal(camera.fieldOfView / 360f, arc.fillAmount, 3);
                host.Continue(DoubleTap + "quit");
                // The first double tap zooms in to 30.
                Assert.Equal(30f, camera.fieldOfView);
                Assert.Equal(30f / 360f, arc.fillAmount, 3);
                host.Continue(DoubleTap + "quit");
                // The next double tap goes back to 90.
                Assert.Equal(90f, camera.fieldOfView);
                // Pulled back at 90, a double tap zooms in to 30 at the centre.
                host.Continue("wheel -2\nwait 0.3\n" + DoubleTap + "quit");
                Assert.Equal(30f, camera.fieldOfView);
                Assert.Equal(30f / 360f, arc.fillAmount, 3);
            }
        }

        [Fact]
        public void CompassShowsTheFileHeadingAndAClickTurnsTheView()
        {
            using (var host = new TestHost())
            {
                // The photo carries a heading of 30.
                string photo = TestMedia.Jpeg(host.DataDir, "north.jpg", 64, 32, heading: "30");
                // The click at (90, 610) lands on the compass.
                string screen = host.Run("drop " + photo + "\nwait 1\nscreen\nmouse 90 610 down\nwait 0.1\nmouse 90 610 up\nwait 0.1\nquit");
                Assert.Contains(Player + "mCompassParentObj/mCompassObj[0]/mPointerObj", screen);
                GyroSphere sphere = MonoSingleton<PIPanoView>.Instance.GetComponentInChildren<GyroSphere>(true);
                // The yaw after the click, compared to three decimals.
                Assert.Equal(-60f, sphere.mManualTotalYaw, 3);
            }
        }

        [Fact]
        public void ComparePutsASecondPhotoBesideTheFirstAndABadOneShowsItsDialog()
        {
            using (var host = new TestHost())
            {
                string left = TestMedia.Jpeg(host.DataDir, "left.jpg", 64, 32);
                string right = TestMedia.Jpeg(host.DataDir, "right.jpg", 64, 32);
                string bad = Path.Combine(host.DataDir, "bad.jpg");
                File.WriteAllText(bad, "x");
                // The compare photos are dropped at (1000, 300), away from the first photo.
                string screen = host.Run("drop " + left + "\nwait 0.8\nclick " + Player + "mUIObj/mCommonObj/mCompareBtn\nwait 0.2\ndrop " + right + " 1000 300\nwait 1\nscreen\ndrop " + bad + " 1000 300\nwait 1\nscreen\nquit");
                string[] parts = screen.Split("\nAppMain\n");
                Assert.Contains(Player + "mCompareFileName  [text \"right.jpg\"]", parts[1]);
                // The second photo is shown on its own sphere.
                Assert.Contains("PIPanoView/CompareSphere", parts[1]);
                Assert.Contains("UI/PIChoiceMessageView/_Message[0]", parts[2]);
                // The bad one is neither shown as the compare file nor remembered.
                Assert.Contains(Player + "mCompareFileName  [text \"right.jpg\"]", parts[2]);
                // Nor is it added to the link history.
                Assert.DoesNotContain(bad, MonoSingleton<PiToolsManager>.Instance.ReadLinkData());
            }
        }

        [Fact]
        public void NextAndPreviousButtonsShowWhereANeighbourExists()
        {
            using (var host = new TestHost())
            {
                // An album of two photos, so a.jpg has only a next neighbour and b.jpg only a
                // previous one.
                string dir = Directory.CreateDirectory(Path.Combine(host.DataDir, "album")).FullName;
                string first = TestMedia.Jpeg(dir, "a.jpg", 64, 32);
                TestMedia.Jpeg(dir, "b.jpg", 64, 32);
                string screen = host.Run("drop " + first + "\nwait 0.5\nscreen\nclick " + Player + "mPreOrNextObj/mPreOrNextObjList[0]/mNextBtn[0]\nwait 0.5\nscreen\nquit");
                string[] parts = screen.Split("\nAppMain\n");
                // The first photo has no previous button and only one next button.
                Assert.DoesNotContain(Player + "mPreOrNextObj/mPreOrNextObjList[0]/mPreBtn[0]", parts[1]);
                Assert.DoesNotContain("mNextBtn[1]", parts[1]);
                Assert.Contains(Player + "mPreOrNextObj/mPreOrNextObjList[0]/mNextBtn[0]", parts[1]);
                Assert.Contains(Player + "mFileName  [text \"b.jpg\"]", parts[2]);
                Assert.Contains(Player + "mPreOrNextObj/mPreOrNextObjList[0]/mPreBtn[0]", parts[2]);
                // On the last photo the next button is gone.
                Assert.DoesNotContain(Player + "mPreOrNextObj/mPreOrNextObjList[0]/mNextBtn[0]", parts[2]);
            }
        }
    }
}
