// Stand-in for the operating system's desktop: the keyboard, and the foreground application,
// which is this program's own terminal, with its selection, the clipboard and the web browser.
// What they do is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DeepL.Models.ActiveWindow;
using DeepL.Models.TextTranslation;
using DeepL.Models.Translator;
using DeepL.Utilities.Native;
using DeepL.ViewModels.Clipboard;
using DeepL.ViewModels.Dialogs.Display;

namespace DeepL.Stubs
{
    /// <summary>
    /// A tracker fires when its key is pressed; disposed, it stops.
    /// </summary>
    public class Keyboard : ITrackShortcutFactory
    {
        private readonly List<Tracker> trackers = new();

        public ITrackShortcut CreateSingleKeyTrackShortcut(Key key) => Track(key);

        public ITrackShortcut CreateModifierLessSingleKeyTrackShortcut(Key key) => Track(key);

        public void Press(Key key)
        {
            foreach (var tracker in trackers.Where(t => t.Key == key).ToList())
            {
                tracker.Triggering.OnNext(Unit.Default);
            }
        }

        private Tracker Track(Key key)
        {
            var tracker = new Tracker(key, trackers);
            trackers.Add(tracker);
            return tracker;
        }

        private class Tracker(Key key, List<Tracker> trackers) : ITrackShortcut
        {
            public Key Key => key;
            public Subject<Unit> Triggering { get; } = new();
            public IObservable<Unit> ObserveShortcutTriggering => Triggering;

            public void Dispose() => trackers.Remove(this);
        }
    }

    /// <summary>
    /// The foreground application: this program's terminal, one window of this process.
    /// </summary>
    public class Desktop : IActiveWindowListener, ITextWriter, IDisplayExternalSites
    {
        public int ProcessId { get; } = Environment.ProcessId;
        public IntPtr ActiveWindowHandle { get; } = 0x1001;
        public string SelectedText { get; set; } = string.Empty;

        /// <summary>
        /// On each trigger, the current selection with its process; nothing when nothing is selected.
        /// </summary>
        public IFetchShortcutText FetchSelection(IObservable<Unit> triggering) =>
            new SelectionFetcher(triggering.Select(_ => SelectedText)
                                           .Where(text => text.Length > 0)
                                           .Select(text => new ShortcutText(ProcessId, ActiveWindowHandle, text)));

        public void WriteToClipboard(TranslatedText translatedText, ITranslationRequest? translationRequest) =>
            Console.WriteLine($"[clipboard] {translatedText.Text}");

        public bool Paste(TranslatedText translatedText, ITranslationRequest translationRequest)
        {
            // Only the foreground window takes a paste.
            if (translationRequest.ShortcutText.WindowHandle != ActiveWindowHandle)
            {
                return false;
            }

            Console.WriteLine($"[paste] into window {ActiveWindowHandle:x} of process {ProcessId}: {translatedText.Text}");
            return true;
        }

        public void ShowProSite(string cta) => Console.WriteLine($"[browser] the Pro page opens (cta {cta})");

        private record SelectionFetcher(IObservable<ShortcutText> ObserveClipboardTexts) : IFetchShortcutText
        {
            public void Dispose()
            {
            }
        }
    }
}
