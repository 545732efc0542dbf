/*
 * Wires the popup's real classes into one object for the tests, the way the app wires them. The
 * object stands in for many of their services itself, so a test can switch sign-in, translation,
 * detection and pasting behaviour by setting a property between key presses. A test drives it only
 * through Press, which sets the desktop selection and then presses the key. It reads the outcome
 * from OpenPopups, from the strings in Recorded and from the published objects in Events. Each
 * instance gets its own preferences file, written from the JSON it is given before anything reads
 * it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using DeepL.Models.Account;
using DeepL.Models.Localization;
using DeepL.Models.OptionsHandling;
using DeepL.Models.Quicky;
using DeepL.Models.Statistics.Domain;
using DeepL.Models.TextTranslation;
using DeepL.Models.Translator;
using DeepL.Stubs;
using DeepL.Utilities;
using DeepL.Utilities.Culture;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.Events;
using DeepL.Utilities.Logging;
using DeepL.Utilities.Native;
using DeepL.Utilities.Scheduling;
using DeepL.ViewModels.Clipboard;
using DeepL.ViewModels.Dialogs.Display;
using DeepL.ViewModels.Localization;
using DeepL.ViewModels.MainWindow.Display;
using DeepL.ViewModels.Quicky;
using MrMeeseeks.ResXToViewModelGenerator;

namespace DeepL.Tests
{
    /// <summary>
    /// The popup's classes joined as app/ joins them, with the keyboard and desktop stand-ins, a
    /// UI thread that runs at once, and fakes that record what the windows, the clipboard and the
    /// log get, sign the user in or out, hold translations back, and make translation or pasting fail
    /// on demand.
    /// </summary>
    internal class App : IDisplayQuickyView, IDisplayMainWindow, IDisplayExternalSites, ITextWriter, ITranslator,
                         ILoginFacade, ILogger, ICurrentCultureInfo, IHaveMainScheduler
    {
        /// <summary>
        /// The stub translator marks its output with the target code, so translating "Hello world"
        /// to German reads "[de] Hello world".
        /// </summary>
        private readonly Translator translator = new();

        /// <summary>
        /// A random folder per instance keeps tests from sharing one preferences file.
        /// </summary>
        public string PreferencesPath { get; } = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "preferences.json");
        public UserPreferencesHandling Preferences { get; }
        public Keyboard Keyboard { get; } = new();
        public Desktop Desktop { get; } = new();
        /// <summary>
        /// Settable so a test can sign the user out between presses.
        /// </summary>
        public User CurrentUser { get; set; } = new(IsActive: true, IsPro: false);
        public IQuickyListener QuickyListener { get; }
        public List<IQuickyViewModel> OpenPopups { get; } = new();
        /// <summary>
        /// Single throws unless exactly one popup is open, so reading Popup also asserts that.
        /// </summary>
        public IQuickyViewModel Popup => OpenPopups.Single();
        public List<object> Events { get; } = new();
        public List<string> Recorded { get; } = new();
        /// <summary>
        /// German by default, which is why the tests expect translations such as "[de] Hello
        /// world".
        /// </summary>
        public CultureInfo CurrentCulture { get; set; } = CultureInfo.GetCultureInfo("de-DE");
        /// <summary>
        /// ImmediateScheduler runs scheduled work inline, so the effects of a press are in place
        /// when Press returns.
        /// </summary>
        public IScheduler MainScheduler => ImmediateScheduler.Instance;
        public bool DetectionFails { get; set; }
        /// <summary>
        /// Counted down on every TranslateAsync call; a call that finds it above zero throws.
        /// </summary>
        public int TranslationsToFail { get; set; }
        public bool PasteFails { get; set; }
        /// <summary>
        /// Awaited before each translation; a test sets an unfinished task here to hold
        /// translations back until it completes the task.
        /// </summary>
        public Task TranslationGate { get; set; } = Task.CompletedTask;

        /// <summary>
        /// The usage of each statistic published so far, in the order published.
        /// </summary>
        public IEnumerable<QuickyTranslationStatistic.QuickyUsage> Usages =>
            Events.OfType<QuickyTranslationStatistic>().Select(s => s.Usage);

        public App(string preferencesJson = "{}")
        {
            // The folder must exist before WriteAllText can create the file in it.
            Directory.CreateDirectory(Path.GetDirectoryName(PreferencesPath)!);
            File.WriteAllText(PreferencesPath, preferencesJson);
            Preferences = new UserPreferencesHandling(PreferencesPath);
            var cultures = new Cultures();
            var eventPublisher = new EventPublisher();
            // Every published object lands in Events, so notifications and statistics sit in one
            // list and the tests filter them by type.
            eventPublisher.Observe<object>().Subscribe(Events.Add);
            var compositeDisposable = new CompositeDisposable();
            Func<int, ProcessInfo> processInfoFactory = processId => new ProcessInfo(processId);
            QuickyListener = new QuickyListener(
                Keyboard, Preferences, new ProcessBlacklistHandling(Preferences), Desktop.FetchSelection,
                compositeDisposable, processInfoFactory,
                (processId, text) => new Quicky(processId, text, this, this, processInfoFactory));
            // The instance is not stored; the popups it opens reach the tests through Show.
            _ = new QuickyViewModelListener(
                QuickyListener, Keyboard, this, compositeDisposable, this, this, this,
                quicky => new QuickyViewModel(
                    quicky, this, new QuickySizeManager(Preferences), eventPublisher, Preferences, this,
                    new CurrentTextsViewModel(), this, Desktop, this, new CulturesViewModel(cultures), cultures, this,
                    (processId, windowHandle, text) => new QuickyShortcutText(processId, windowHandle, text),
                    shortcutText => new TranslationRequest(shortcutText)));
        }

        public void Press(Key key, string text)
        {
            // The selection is set before the key is pressed, so Desktop.FetchSelection has the
            // given text when the press is handled.
            Desktop.SelectedText = text;
            Keyboard.Press(key);
        }

        public IDisposable Show(IQuickyViewModel viewModel)
        {
            OpenPopups.Add(viewModel);
            // Closing a popup disposes this, which takes it out of OpenPopups again.
            return Disposable.Create(() => OpenPopups.Remove(viewModel));
        }

        public void DisplayWindow(MainWindowPage page) => Recorded.Add($"page {page}");

        public void ShowProSite(string cta) => Recorded.Add($"pro {cta}");

        public void WriteToClipboard(TranslatedText translatedText, ITranslationRequest? translationRequest) =>
            Recorded.Add($"clipboard {translatedText.Text}");

        public bool Paste(TranslatedText translatedText, ITranslationRequest translationRequest)
        {
            // The paste goes to the process and window taken from the request's shortcut text, and
            // both are recorded.
            var (processId, windowHandle, _) = translationRequest.ShortcutText;
            Recorded.Add($"paste {translatedText.Text} to {processId}/{windowHandle}");
            // Returns false while PasteFails is set, which the view model tests expect to produce
            // a failure notification.
            return PasteFails.Not();
        }

        public Task<LanguageDetectionResult> DetectLanguageAsync(string text) =>
            DetectionFails ? throw new InvalidOperationException() : translator.DetectLanguageAsync(text);

        public async Task<TextTranslationResult> TranslateAsync(string text, CultureInfo targetLanguage)
        {
            // Postfix decrement compares the old value: with TranslationsToFail = 1 the first call
            // sees 1 and throws, and the second sees 0 and goes on. Later calls drive the count
            // below zero and still succeed.
            if (TranslationsToFail-- > 0)
            {
                throw new InvalidOperationException();
            }

            // A failing call has already thrown above, so only successful translations wait on the
            // gate.
            await TranslationGate;
            return await translator.TranslateAsync(text, targetLanguage);
        }

        /// <summary>
        /// Only the template is recorded; the values are dropped.
        /// </summary>
        public void Warning(string messageTemplate, params object[] values) => Recorded.Add($"warning {messageTemplate}");
    }
}
