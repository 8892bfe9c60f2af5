/*
 * Drives the app's home page through TestHost scripts, one console command per line: key, click,
 * set, wait, screen and quit. A line after a file-dialog command gives the chosen path, or none
 * when it is empty. "screen" dumps the UI tree as lines of a path plus a bracketed state, and the
 * tests search that text. Several tests split the output on the home page's own line to get one
 * dump per screen command. Expected texts are looked up in LocalizationConfig, so the checks
 * follow whichever language table is loaded.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace PiPlayer.Tests
{
    // The home page's jobs, driven as a user drives them: console commands, then the screen.
    public class HomePageTests
    {
        /// <summary>
        /// Path prefix of the home page's widgets in a dump; list members carry an [index] suffix.
        /// </summary>
        const string Home = "UI/PIMainNavView/HomePageView/";
        const string Dialog = "UI/PIChoiceMessageView/";

        /// <summary>
        /// Looks up a localized string by key, so the expected text matches the loaded table.
        /// </summary>
        static string Text(string key) { return Singleton<LocalizationConfig>.Instance.GetStringByName(key); }

        [Fact]
        public void StartShowsTheHomePageWithItsTexts()
        {
            using (var host = new TestHost())
            {
                // Run starts the app, runs the script and returns all the output it printed.
                string screen = host.Run("wait 0.2\nscreen\nquit");
                Assert.DoesNotContain("[Exception]", screen);
                // The version line is the localized label, a space, then Application.version.
                Assert.Contains(Home + "mVersionText[0]  [text \"" + Text("app_version") + " " + Application.version + "\"]", screen);
                Assert.Contains(Home + "mUIDText[0]  [input \"" + SystemInfo.deviceUniqueIdentifier + "\"]", screen);
                Assert.Contains(Home + "mOpenFileTip[0]  [text \"Ctrl+O\"]", screen);
                Assert.Contains(Home + "mOpenRtmpInputViewTip[0]  [text \"Ctrl+L\"]", screen);
                Assert.Contains(Home + "mOpenRecodeViewTip[0]  [text \"Ctrl+R\"]", screen);
                Assert.Contains(Home + "mAppInfoObjList[0]/mVersionTip[0]", screen);
                // No update is offered, so only the version tip shows, and only one of it.
                Assert.DoesNotContain(Home + "mAppInfoObjList[0]/mVersionUpdateBtn[0]", screen);
                Assert.DoesNotContain("mVersionTip[1]", screen);
                // The player view is not open at start.
                Assert.DoesNotContain("UI/PIMainNavView/PlayerView", screen);
            }
        }

        [Fact]
        public void OpenFileOfUnknownTypeShowsTheChoiceDialogAndCancelDoesNothing()
        {
            using (var host = new TestHost())
            {
                string notes = Path.Combine(host.DataDir, "notes.txt");
                File.WriteAllText(notes, "x");
                // Four screens: after Ctrl+O with an empty answer, after opening notes.txt, after
                // Ctrl+L with the dialog up, and after the blue button.
                string screen = host.Run("key LeftControl+O\n\nscreen\nclick " + Home + "mOpenFileBtn\n" + notes + "\nscreen\nkey LeftControl+L\nscreen\nclick " + Dialog + "_BlueButton[0]\nscreen\nquit");
                string[] parts = screen.Split("UI/PIMainNavView/HomePageView\n");
                // Five parts: the text before the first home-page line, plus one part for each
                // screen.
                Assert.Equal(5, parts.Length);
                // Ctrl+O opened the file dialog, which the dump reports by its title.
                Assert.Contains("file dialog: Open File", parts[0]);
                // The screen after each command ends in the part after its home page line.
                Assert.DoesNotContain(Dialog, parts[1]);
                // A .txt file is not a type the player opens, so the unknown-type dialog shows.
                Assert.Contains(Dialog + "_Title  [text \"" + Text("file_tip_title") + "\"]", parts[2]);
                Assert.Contains(Dialog + "_Message[0]  [text \"" + Text("open_failed_unknow") + "\"]", parts[2]);
                // The hotkey is ignored while the dialog is open.
                Assert.Contains(Dialog, parts[3]);
                Assert.DoesNotContain(Home + "mRtmpInputObj[0]", parts[3]);
                // The blue button only closes the dialog.
                Assert.DoesNotContain(Dialog, parts[4]);
            }
        }

        [Fact]
        public void OpenFileShowsThePlayerWithTheLoadingText()
        {
            using (var host = new TestHost())
            {
                // The clip is copied next to the test assembly, under media.
                string clip = System.IO.Path.Combine(System.AppContext.BaseDirectory, "media", "clip.mp4");
                string screen = host.Run("click " + Home + "mOpenFileBtn\n" + clip + "\nscreen\nquit");
                Assert.Contains("UI/PIMainNavView/PlayerView\n", screen);
                Assert.Contains("UI/PIWaitingView/_UIObjectText[0]  [text \"" + Text("open_loading") + "\"]", screen);
                // Once the player view shows, the home page is no longer in the tree.
                Assert.DoesNotContain(Home, screen);
            }
        }

        [Fact]
        public void StreamUrlPanelShowsTheLastUrlAndRejectsABadOne()
        {
            using (var host = new TestHost())
            {
                // Seeds the saved path before start, so the panel opens prefilled with it.
                PlayerPrefs.SetString("filePath", "rtmp://127.0.0.1/live/last");
                // Right Control also opens the panel. Then "abc" and an ftp URL are each tried
                // with the start button, and the panel is closed.
                string screen = host.Run("key RightControl+L\nscreen\nset " + Home + "mRtmpUrlField[0] abc\nclick " + Home + "mRtmpStartBtn\nscreen\nset " + Home + "mRtmpUrlField[0] ftp://127.0.0.1/x\nclick " + Home + "mRtmpStartBtn\nscreen\nclick " + Home + "mCloseRtmpInputViewBtn\nscreen\nquit");
                string[] parts = screen.Split("UI/PIMainNavView/HomePageView\n");
                Assert.Contains(Home + "mRtmpInputObj[0]\n", parts[1]);
                Assert.Contains(Home + "mRtmpUrlField[0]  [input \"rtmp://127.0.0.1/live/last\"]", parts[1]);
                // No tip shows before any attempt.
                Assert.DoesNotContain(Home + "mRtmpUrlTipText[0]", parts[1]);
                Assert.Contains(Home + "mRtmpUrlTipText[0]  [text \"" + Text("open_url_format_error") + "\"]", parts[2]);
                // An ftp URL gets the same format error as text with no scheme.
                Assert.Contains(Home + "mRtmpUrlTipText[0]  [text \"" + Text("open_url_format_error") + "\"]", parts[3]);
                // Rejected URLs do not overwrite the saved path.
                Assert.Equal("rtmp://127.0.0.1/live/last", PlayerPrefs.GetString("filePath", ""));
                Assert.DoesNotContain(Home + "mRtmpInputObj[0]", parts[4]);
            }
        }

        [Fact]
        public void HistoryPanelListsRecentLinksNewestFirstWithoutRepeats()
        {
            using (var host = new TestHost())
            {
                string photo = Path.Combine(host.DataDir, "a.jpg");
                // Boot starts the app without running a script, so links can be saved before the
                // first screen.
                host.Boot();
                PiToolsManager tools = MonoSingleton<PiToolsManager>.Instance;
                tools.SaveLinkData(0, "rtmp://127.0.0.1/live/one");
                tools.SaveLinkData(0, photo);
                tools.SaveLinkData(0, "file://" + Path.Combine(host.DataDir, "b.mp4"));
                // Saving an existing stream again moves it to the top instead of adding a second
                // entry.
                tools.SaveLinkData(0, "rtmp://127.0.0.1/live/one");
                string screen = host.Continue("key LeftControl+R\nscreen\nquit");
                // Stream, video and photo icons, newest first; the repeated stream moved to the top.
                int stream = screen.IndexOf("[image mListIcon[0]]"), video = screen.IndexOf("[image mListIcon[2]]"), picture = screen.IndexOf("[image mListIcon[1]]");
                Assert.True(stream > 0 && stream < video && video < picture, screen);
                // The first and last positions match, so "live/one" appears once.
                Assert.Equal(screen.IndexOf("live/one"), screen.LastIndexOf("live/one"));
                Assert.DoesNotContain("mRecodeViewObj[0]/mEmptyText", screen);
            }
        }

        [Fact]
        public void HistoryPanelWithNoLinksShowsTheEmptyTextAndHoldsTheHotkeys()
        {
            using (var host = new TestHost())
            {
                // The empty line would answer a file dialog if one opened.
                string screen = host.Run("key LeftControl+R\nscreen\nkey LeftControl+O\n\nquit");
                Assert.Contains(Home + "mRecodeViewObj[0]/mEmptyText", screen);
                // With no update offered, the open panel still holds the hotkeys.
                Assert.DoesNotContain("file dialog", screen);
            }
        }

        [Fact]
        public void SettingsAreSavedAndReadBackAtTheNextStart()
        {
            using (var host = new TestHost())
            {
                const string Setting = Home + "mSettingViewObj[0]/";
                // Opens settings, picks the second language and the second of each encoding
                // toggle, toggles looping, enters 20 then 0 for the auto-hide time, dumps, closes
                // and dumps again.
                string screen = host.Run("click " + Home + "mSettingBtn[0]\nclick " + Setting + "mLanguageToggles[1]\nclick " + Setting + "mLocalVideoEncodingToggles[1]\nclick " + Setting + "mStreamEncodingToggles[1]\nclick " + Setting + "mVideoLoopBtn[0]\nset " + Setting + "mAutoHideUITimeFields[0] 20\nset " + Setting + "mAutoHideUITimeFields[0] 0\nscreen\nclick " + Setting + "mCloseBtn\nscreen\nquit");
                // The version label is now in the second language.
                Assert.Contains(Home + "mVersionText[0]  [text \"版本 " + Application.version + "\"]", screen);
                Assert.Contains(Setting + "mLanguageToggles[0]  [toggle off]", screen);
                // 0 is refused: the field keeps 20, which is also the saved value. The 3 passed to
                // GetInt is only a fallback.
                Assert.Contains(Setting + "mAutoHideUITimeFields[0]  [input \"20\"]", screen);
                Assert.Equal(20, PlayerPrefs.GetInt("AutoHideUITime", 3));
                string[] parts = screen.Split("UI/PIMainNavView/HomePageView\n");
                // After close, the settings panel is gone.
                Assert.DoesNotContain(Home + "mSettingViewObj[0]", parts[2]);

                // Restart boots again with the same data, so the saved settings are read back.
                string again = host.Restart("screen\nquit");
                AppMain app = MonoSingleton<AppMain>.Instance;
                // The second encoding toggles switch on hard decoding for local video and for
                // streams.
                Assert.True(app.mUseHardDecode);
                Assert.True(app.mStreamUseHardDecode);
                Assert.True(app.mVideoLoop);
                Assert.Contains(Home + "mVersionText[0]  [text \"版本 " + Application.version + "\"]", again);
            }
        }
    }
}
