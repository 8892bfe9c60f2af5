/*
 * Opens a photo through Open, then checks the player page's controls through the dump and through
 * the state they leave in AppMain, PlayerPrefs, Screen and the window manager. Dumps are split on
 * the "AppMain" line that starts each one, as in the photo tests.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace PiPlayer.Tests
{
    // The player page's own controls on an open photo.
    public class PlayerControlTests
    {
        const string Player = "UI/PIMainNavView/PlayerView/";

        /// <summary>
        /// Drops a 64×32 view.jpg, waits 0.5 s, runs the commands and quits. The panel test reopens
        /// the same file by name after a restart.
        /// </summary>
        static string Open(TestHost host, string commands)
        {
            string photo = TestMedia.Jpeg(host.DataDir, "view.jpg", 64, 32);
            return host.Run("drop " + photo + "\nwait 0.5\n" + commands + "\nquit");
        }

        [Fact]
        public void ViewModeSwitchesBetweenLittlePlanetAndFlatAndFlatRotates()
        {
            using (var host = new TestHost())
            {
                // Switches to flat, presses rotate, then switches back.
                string screen = Open(host, "click " + Player + "mUIObj/mCommonObj/mViewModeBtn\nwait 0.4\nscreen\nclick " + Player + "mUIObj/mCommonObj/mRotateBtn\nwait 0.1\nclick " + Player + "mUIObj/mCommonObj/mViewModeBtn\nwait 0.4\nscreen");
                string[] parts = screen.Split("\nAppMain\n");
                Assert.Contains("pano PIPanoView mode EPM_RAWPLANE", parts[1]);
                // In flat mode rotate shows, while patrol and the compass are hidden.
                Assert.Contains(Player + "mUIObj/mCommonObj/mRotateBtn  [button]", parts[1]);
                Assert.DoesNotContain(Player + "mUIObj/mCommonObj/mPatrolBtn", parts[1]);
                Assert.DoesNotContain(Player + "mCompassParentObj/mCompassObj[0]", parts[1]);
                Assert.Contains("pano PIPanoView mode EPM_SPHEREASTEROID", parts[2]);
                Assert.Contains(Player + "mUIObj/mCommonObj/mPatrolBtn", parts[2]);
                Assert.Contains(Player + "mCompassParentObj/mCompassObj[0]", parts[2]);
            }
        }

        [Fact]
        public void FlipAndPatrolReachAppMainAndTheSavedSpeed()
        {
            using (var host = new TestHost())
            {
                // Sets patrol speed 3, then flips and starts patrol.
                Open(host, "set " + Player + "mSettingViewObj[0]/mPatrolSpeedSlider 3\nclick " + Player + "mUIObj/mCommonObj/mFlipHorizontalBtn\nclick " + Player + "mUIObj/mCommonObj/mPatrolBtn\nwait 0.3");
                AppMain app = MonoSingleton<AppMain>.Instance;
                Assert.True(app.mHorizontalFlip);
                Assert.True(app.mEnablePatrol);
                // The patrol angle moved within the 0.3 s wait.
                Assert.True(app.mPatrolAngle > 0f);
                Assert.Equal(3f, PlayerPrefs.GetFloat("PatrolSpeed"));
            }
        }

        [Fact]
        public void GridShowsItsLinesAndStopGoesHomeInTheHomeWindowSize()
        {
            using (var host = new TestHost())
            {
                string screen = Open(host, "click " + Player + "mUIObj/mCommonObj/mGridBtn\nwait 0.1\nscreen\nclick " + Player + "mUIObj/mCommonObj/mStopPlayBtn\nwait 1\nscreen");
                string[] parts = screen.Split("\nAppMain\n");
                // Grid lines are created as clones of a template item.
                Assert.Contains(Player + "mGridObj/Horizontal/mGridHorItem(Clone)", parts[1]);
                Assert.Contains("UI/PIMainNavView/HomePageView\n", parts[2]);
                // Going home restores the 800×600 home window.
                Assert.Equal(800, Screen.width);
                Assert.Equal(600, Screen.height);
            }
        }

        [Fact]
        public void ControlsHideAfterTheDelayAndAClickShowsThem()
        {
            using (var host = new TestHost())
            {
                // A 1 s auto-hide delay, saved before start.
                PlayerPrefs.SetInt("AutoHideUITime", 1);
                string photo = TestMedia.Jpeg(host.DataDir, "north.jpg", 64, 32, heading: "30");
                // Dumps shortly after the drop, again after the delay, and after a click.
                string screen = host.Run("drop " + photo + "\nmouse 100 100\nwait 1\nscreen\nwait 1.5\nscreen\nmouse 120 100 down\nmouse 120 100 up\nwait 0.3\nscreen\nquit");
                string[] parts = screen.Split("\nAppMain\n");
                foreach (string shown in new[] { "mUIObj/mCommonObj/mInfoBtn", "mCompassParentObj/mCompassObj[0]" })
                {
                    Assert.Contains(Player + shown, parts[1]);
                    Assert.DoesNotContain(Player + shown, parts[2]);
                    Assert.Contains(Player + shown, parts[3]);
                }
                // No button stays on screen but those of the panels that slide in.
                Assert.DoesNotContain("[button]", string.Join("\n", parts[2].Split('\n').Where(line => !line.Contains("InfoViewObj[") && !line.Contains("mSettingViewObj["))));
            }
        }

        [Fact]
        public void WindowPresetResizesAndIsKeptForTheNextFile()
        {
            using (var host = new TestHost())
            {
                string photo = TestMedia.Jpeg(host.DataDir, "size.jpg", 64, 32);
                // Picks the 4:3 preset, goes home, then drops a photo again.
                Open(host, "click " + Player + "mSettingViewObj[0]/Windows/_4_3\nwait 0.3\nclick " + Player + "mUIObj/mCommonObj/mStopPlayBtn\nwait 1\ndrop " + photo + "\nwait 1");
                Assert.Equal("_4_3", PlayerPrefs.GetString("WindowsType"));
                Assert.Equal(960, PlayerPrefs.GetInt("PlayerWidth"));
                Assert.Equal(960, Screen.width);
                // At 960 wide, 4:3 gives 960 × 3 / 4 = 720.
                Assert.Equal(720, Screen.height);
            }
        }

        [Fact]
        public void DraggingTheTopStripMovesTheWindow()
        {
            using (var host = new TestHost())
            {
                // Presses on the top strip at y 710 and drags by +50 in x and -20 in y.
                Open(host, "mouse 100 710\nwait 0.1\nmouse 100 710 down\nwait 0.1\nmouse 150 690\nwait 0.1\nmouse 150 690 up\nwait 0.1");
                // The window moves by (50, 20): y counts the other way from the pointer.
                Assert.Equal(new Vector2(50, 20), MonoSingleton<WindowsToolMgr>.Instance.mWindowPosition);
            }
        }

        [Fact]
        public void InfoAndSettingsPanelsAreExclusiveAndAClickOutsideClosesThem()
        {
            using (var host = new TestHost())
            {
                Open(host, "click " + Player + "mUIObj/mCommonObj/mInfoBtn\nwait 0.6\nclick " + Player + "mUIObj/mCommonObj/mSettingBtn\nwait 0.6");
                PlayerView view = PlayerView.mInstance;
                // Opening settings closed the info panel.
                Assert.False(view.mPhotoInfoViewObj[0]._isShow);
                Assert.True(view.mSettingViewObj[0]._isShow);
                // After a restart, opens settings and clicks at (100, 300), outside the panel.
                host.Restart("drop " + System.IO.Path.Combine(host.DataDir, "view.jpg") + "\nwait 0.5\nclick " + Player + "mUIObj/mCommonObj/mSettingBtn\nwait 0.6\nmouse 100 300\nwait 0.1\nmouse 100 300 down\nwait 0.1\nmouse 100 300 up\nwait 0.2\nquit");
                Assert.False(PlayerView.mInstance.mSettingViewObj[0]._isShow);
            }
        }

        [Fact]
        public void FullScreenButtonAndEscToggleTheWindow()
        {
            using (var host = new TestHost())
            {
                string screen = Open(host, "click " + Player + "mUIObj/mCommonObj/mFullScreenBtn\nwait 0.1\nscreen\nkey Escape\nwait 0.1");
                // The dump shows the window in fullscreen, and Esc leaves it.
                Assert.Contains(" fullscreen\n", screen);
                Assert.False(Screen.fullScreen);
            }
        }
    }
}
