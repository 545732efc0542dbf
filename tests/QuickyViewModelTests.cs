/*
 * Tests the popup's view model end to end through App: each test opens a popup by pressing C over
 * a selection, then checks its state and runs its commands. The cases cover how the target
 * language is chosen, detection and translation failures, the length limit of each plan,
 * statistics, re-picking a language (also during a held translation), the language list's grace
 * time, copy, paste, saved size and the Pro page. Messages are compared with the localized texts,
 * and side effects with what App records.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeepL.Models.Account;
using DeepL.Models.OptionsHandling;
using DeepL.Utilities.Native;
using DeepL.ViewModels.Notifications;
using DeepL.ViewModels.Quicky;
using MrMeeseeks.ResXToViewModelGenerator;
using Xunit;
using static DeepL.Models.Statistics.Domain.QuickyTranslationStatistic.QuickyUsage;

namespace DeepL.Tests
{
    public class QuickyViewModelTests
    {
        /// <summary>
        /// The localized strings that the expected messages are taken from.
        /// </summary>
        private readonly CurrentTexts texts = new();

        private static IQuickyViewModel Open(App app, string text)
        {
            app.Press(Key.C, text);
            return app.Popup;
        }

        /// <summary>
        /// Single throws if the popup does not offer exactly one language with that code.
        /// </summary>
        private static void Pick(IQuickyViewModel popup, string language) =>
            popup.SelectTargetLanguageCommand.Execute(popup.PossibleLanguages.Single(l => l.Name == language));

        /// <summary>
        /// Rows, traced: a remembered "fr" beats the German UI culture. With nothing remembered,
        /// the UI culture is used, and "de-AT" gives the neutral "de". German text with a Croatian
        /// UI gives "en-GB", and German text with "de" remembered skips to the French UI culture.
        /// English text with a Croatian UI gives no target at all.
        /// </summary>
        [Theory]
        [InlineData("fr", "de-DE", "Hallo Welt", "fr")]
        [InlineData(null, "pl", "Hello world", "pl")]
        [InlineData(null, "de-AT", "Hello world", "de")]
        [InlineData(null, "hr-HR", "Hallo Welt", "en-GB")]
        [InlineData("de", "fr-FR", "Hallo Welt", "fr")]
        [InlineData(null, "hr-HR", "Hello world", null)]
        public void TargetLanguageIsTheRememberedOneThenTheUiCultureButNeverTheSourceLanguage(
            string? remembered, string uiCulture, string text, string? expected)
        {
            var app = new App { CurrentCulture = CultureInfo.GetCultureInfo(uiCulture) };
            app.Preferences.QuickyLastTargetLanguage = remembered;

            var popup = Open(app, text);

            Assert.Equal(expected, popup.TargetLanguage?.Name);
            // Without a target language there is no translation.
            Assert.Equal(expected != null, popup.HasTranslation);
        }

        [Fact]
        public void DetectionThatThrowsIsOnlyLogged()
        {
            var app = new App { DetectionFails = true };

            // Detection throws, yet the text is still translated to the UI language and exactly
            // one warning is logged.
            var popup = Open(app, "Hallo Welt");

            Assert.Equal("[de] Hallo Welt", popup.Translation);
            Assert.Single(app.Recorded, r => r.StartsWith("warning"));
        }

        [Fact]
        public void TranslationIsShownAndItsStatisticSent()
        {
            var app = new App();

            var popup = Open(app, "Hello world");

            Assert.Equal("[de] Hello world", popup.Translation);
            Assert.True(popup.HasTranslation);
            // One successful translation publishes exactly one statistic.
            Assert.Equal(new[] { TranslationResultReceived }, app.Usages);
        }

        /// <summary>
        /// Rows: 5001 characters for a Pro user fail, naming 5000, with no upgrade offer. 1501 for
        /// a free user fail, naming 1500, and offer the upgrade. 1501 for a Pro user translate.
        /// </summary>
        [Theory]
        [InlineData(5001, true, "5000", false)]
        [InlineData(1501, false, "1500", true)]
        [InlineData(1501, true, null, false)]
        public void TooLongTextGivesTheLimitOfTheUsersPlan(int length, bool isPro, string? limit, bool upgradeOffered)
        {
            var app = new App { CurrentUser = new User(IsActive: true, IsPro: isPro) };

            var popup = Open(app, new string('a', length));

            Assert.Equal(limit == null, popup.HasTranslation);
            Assert.Equal(limit != null, popup.ShowErrorMessageAsWarning);
            // Every string contains the empty string, so in the row without a limit this line
            // passes and the other checks decide the result.
            Assert.Contains(limit ?? string.Empty, popup.ErrorMessage ?? string.Empty);
            Assert.Equal(upgradeOffered, popup.ShowUpgradeMessage);
        }

        [Fact]
        public async Task OtherFailureGivesTheGenericErrorAndTheLanguageCanBeTriedAgain()
        {
            // Only the first translation fails; the retry below finds the counter at zero and
            // succeeds.
            var app = new App { TranslationsToFail = 1 };

            var popup = Open(app, "Hello world");
            Assert.True(popup.ShowErrorMessage);
            Assert.Equal(texts.instant_viewer_translate_error, popup.ErrorMessage);

            // The retry is the view model's own TranslateAsync, awaited directly.
            await popup.TranslateAsync();
            Assert.Equal("[de] Hello world", popup.Translation);
            Assert.False(popup.ShowErrorMessage);
        }

        [Fact]
        public void PickedLanguageTranslatesAgainAndIsRememberedAndRepickingSendsNoStatistic()
        {
            var app = new App();
            var popup = Open(app, "Hello world");

            Pick(popup, "fr");
            // Picking the same language again adds no TargetLanguageChanged and no extra
            // translation, as the expected usages below show.
            Pick(popup, "fr");

            Assert.Equal("[fr] Hello world", popup.Translation);
            Assert.Equal("fr", new UserPreferencesHandling(app.PreferencesPath).QuickyLastTargetLanguage);
            Assert.Equal(new[] { TranslationResultReceived, TargetLanguageChanged, TranslationResultReceived }, app.Usages);
        }

        [Fact]
        public void LanguagePickedDuringTheFirstTranslationIsTranslatedWhenPickedAgain()
        {
            // The held translation's continuation then runs inside SetResult, not on xunit's threads.
            SynchronizationContext.SetSynchronizationContext(null);
            // Holds the first, German translation open until SetResult.
            var firstTranslation = new TaskCompletionSource();
            var app = new App { TranslationGate = firstTranslation.Task };
            var popup = Open(app, "Hello world");

            // Picking French while the German translation is held leaves the German result showing
            // once it completes; only the second pick below gives French.
            Pick(popup, "fr");
            firstTranslation.SetResult();
            Assert.Equal("[de] Hello world", popup.Translation);
            Pick(popup, "fr");

            Assert.Equal("[fr] Hello world", popup.Translation);
        }

        [Fact]
        public void LanguageListDoesNotReopenWithinTheGraceTimeAfterItClosed()
        {
            var popup = Open(new App(), "Hello world");
            popup.OpenTargetLanguagePopupCommand.Execute(null);
            Assert.True(popup.IsTargetLanguagePopupOpen);

            popup.IsTargetLanguagePopupOpen = false;
            popup.OpenTargetLanguagePopupCommand.Execute(null);
            Assert.False(popup.IsTargetLanguagePopupOpen);

            // Twice the grace time, so the list is surely past it before opening again.
            Thread.Sleep(Constants.PopupCloseGraceTime * 2);
            popup.OpenTargetLanguagePopupCommand.Execute(null);
            Assert.True(popup.IsTargetLanguagePopupOpen);
        }

        [Fact]
        public void CopyPutsTheTranslationOnTheClipboardWithANotificationAndWithoutOneDoesNothing()
        {
            var app = new App();
            Open(app, "Hello world").CopyCommand.Execute(null);
            Assert.Equal(new[] { "clipboard [de] Hello world" }, app.Recorded);
            Assert.Equal(texts.instant_viewer_copy_success, app.Events.OfType<Notification>().Single().Message);

            // With the invariant culture as UI culture this popup has nothing to copy, so neither
            // the clipboard nor a notification is expected.
            var untranslated = new App { CurrentCulture = CultureInfo.InvariantCulture };
            Open(untranslated, "Hello world").CopyCommand.Execute(null);
            Assert.Empty(untranslated.Recorded);
            Assert.Empty(untranslated.Events.OfType<Notification>());
        }

        [Fact]
        public void PasteGoesToTheSourceWindowAndAFailedPasteIsNotified()
        {
            var app = new App();
            var popup = Open(app, "Hello world");

            // The first paste succeeds and raises no notification; the second is made to fail.
            popup.PasteCommand.Execute(null);
            Assert.Empty(app.Events.OfType<Notification>());
            app.PasteFails = true;
            popup.PasteCommand.Execute(null);

            var paste = $"paste [de] Hello world to {app.Desktop.ProcessId}/{app.Desktop.ActiveWindowHandle}";
            Assert.Equal(new[] { paste, paste }, app.Recorded);
            // Across the two pastes, exactly one TranslationPasted statistic is published.
            Assert.Single(app.Usages, usage => usage == TranslationPasted);
            Assert.Equal(texts.instant_viewer_insert_failed, app.Events.OfType<Notification>().Single().Message);
        }

        [Fact]
        public void SizeIsCappedByTheStoredOneAndSavedOnlyAfterTheFirstTranslation()
        {
            // The invariant culture leaves the popup without a first translation, and the stored
            // 600 by 400 become its maximum size.
            var app = new App("""{"QuickyWidth":600,"QuickyHeight":400}""") { CurrentCulture = CultureInfo.InvariantCulture };
            var popup = Open(app, "Hello world");
            Assert.Equal((600d, 400d), (popup.MaxWidth, popup.MaxHeight));

            popup.Width = 500;
            popup.Height = 300;
            // Before the first translation a resize is not saved, so the file still holds 600.
            Assert.Equal(600, new UserPreferencesHandling(app.PreferencesPath).QuickyWidth);

            // Picking French gives the first translation; from then on the size is saved, even
            // beyond the earlier maximum of 600.
            Pick(popup, "fr");
            popup.Width = 700;
            popup.Height = 450;
            var saved = new UserPreferencesHandling(app.PreferencesPath);
            Assert.Equal((700d, 450d), (saved.QuickyWidth, saved.QuickyHeight));
        }

        [Fact]
        public void ProPageOpensWithThePopupsCta()
        {
            var app = new App();

            Open(app, "Hello world").OpenProPage.Execute(null);

            // The Pro site is opened with the popup's own CTA string.
            Assert.Equal(new[] { "pro quick-translate" }, app.Recorded);
        }
    }
}
