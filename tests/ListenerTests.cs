/*
 * Checks that a key press becomes a quicky only when the shortcut is enabled, the key is the
 * configured one and the source process is not blacklisted. It also checks what the popup layer
 * does with quickies: each press replaces the open popup, Escape closes it, and a signed-out user
 * is sent to the Account page instead of getting a popup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DeepL.Models.Account;
using DeepL.Models.Localization;
using DeepL.Models.OptionsHandling;
using DeepL.Models.Quicky;
using DeepL.Utilities;
using DeepL.Utilities.Native;
using Xunit;

namespace DeepL.Tests
{
    public class ListenerTests
    {
        /// <summary>
        /// Called before any press, so the list collects the quickies of the presses that follow.
        /// </summary>
        private static List<IQuicky> ObserveQuickies(App app)
        {
            var quickies = new List<IQuicky>();
            app.QuickyListener.ObserveQuickies.Subscribe(quickies.Add);
            return quickies;
        }

        [Fact]
        public async Task PressOfTheQuickyKeyWithASelectionGivesOneQuicky()
        {
            var app = new App();
            var quickies = ObserveQuickies(app);

            app.Press(Key.C, "Hello world");

            var quicky = Assert.Single(quickies);
            Assert.Equal(app.Desktop.ProcessId, quicky.SourceProcessId);
            Assert.Equal(new ProcessInfo(app.Desktop.ProcessId).Name, quicky.SourceApplication);
            Assert.Equal("Hello world", (await quicky.TranslateAsync(CultureInfos.EnglishGb)).SourceText);
        }

        [Fact]
        public void OptionsTurnTheShortcutOffAndOnAndMoveItToANewKey()
        {
            var app = new App();
            var quickies = ObserveQuickies(app);

            app.Preferences.IsQuickyEnabled = false;
            app.Press(Key.C, "off");
            Assert.Empty(quickies);
            // A fresh UserPreferencesHandling reads the file, so this checks that the setting was
            // saved to disk and not only held in memory.
            Assert.False(new UserPreferencesHandling(app.PreferencesPath).IsQuickyEnabled);

            app.Preferences.IsQuickyEnabled = true;
            app.Press(Key.C, "on");
            app.Preferences.QuickyKey = Key.Q;
            app.Press(Key.C, "old key");
            app.Press(Key.Q, "new key");
            // Two quickies are expected, from the "on" press and the "new key" press; once the key
            // has moved to Q, C gives nothing.
            Assert.Equal(2, quickies.Count);
        }

        [Fact]
        public void SelectionInABlacklistedProcessGivesNothing()
        {
            // Upper-cased, so the test passes only if blacklist matching ignores the case of the
            // name.
            var processName = new ProcessInfo(Environment.ProcessId).Name.ToUpperInvariant();
            // The $$ raw string keeps single braces as JSON and interpolates only inside double
            // braces.
            var app = new App($$"""{"BlacklistedProcesses":["{{processName}}"]}""");
            var quickies = ObserveQuickies(app);

            app.Press(Key.C, "Hello world");

            Assert.Empty(quickies);
        }

        [Fact]
        public void SignedInUserGetsOnePopupAtATimeUntilEscapeAndSignedOutUserTheAccountPage()
        {
            var app = new App();
            app.Press(Key.C, "Hello");
            var first = app.Popup;
            app.Press(Key.C, "world");
            // A second press while a popup is open gives a new popup, and Popup's Single shows
            // that the first one was closed.
            Assert.NotSame(first, app.Popup);

            app.Press(Key.Escape, string.Empty);
            Assert.Empty(app.OpenPopups);

            app.CurrentUser = new User(IsActive: false, IsPro: false);
            app.Press(Key.C, "Hello");
            Assert.Empty(app.OpenPopups);
            // A press by a signed-out user opens no popup and records only the Account page.
            Assert.Equal(new[] { "page Account" }, app.Recorded);
        }
    }
}
