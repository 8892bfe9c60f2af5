using UnityEngine;
using Xunit;

namespace PiPlayer.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartLoadsTheSavedSettingsIntoAppMain()
        {
            using (var host = new TestHost())
            {
                PlayerPrefs.SetString("SetVideoEncoding", "true");
                PlayerPrefs.SetString("SetStreamEncoding", "false");
                PlayerPrefs.SetString("SetVideoLoop", "true");
                host.Run("quit");
                AppMain app = MonoSingleton<AppMain>.Instance;
                Assert.True(app.mUseHardDecode);
                Assert.False(app.mStreamUseHardDecode);
                Assert.True(app.mVideoLoop);
                Assert.True(app.mIsSaveUrl);
            }
        }

        [Fact]
        public void StartShowsTheHomePage()
        {
            using (var host = new TestHost())
            {
                string screen = host.Run("wait 0.2\nscreen\nquit");
                Assert.DoesNotContain("[Exception]", screen);
                Assert.Contains("UI/PIMainNavView/HomePageView/mOpenFileBtn  [button]", screen);
                Assert.Contains("UI/PIMainNavView/HomePageView/mOpenFileTip[0]  [text \"Ctrl+O\"]", screen);
                Assert.DoesNotContain("UI/PIMainNavView/PlayerView", screen);
            }
        }
    }
}
