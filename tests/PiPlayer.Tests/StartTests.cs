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
    }
}
