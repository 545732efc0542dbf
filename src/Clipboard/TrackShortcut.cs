using System;
using System.Reactive;
using DeepL.Models.TextTranslation;
using DeepL.Utilities.Native;

namespace DeepL.ViewModels.Clipboard
{
    /// <summary>
    /// Makes trackers of global keyboard shortcuts; the operating system does the tracking.
    /// </summary>
    public interface ITrackShortcutFactory
    {
        ITrackShortcut CreateSingleKeyTrackShortcut(Key key);
        ITrackShortcut CreateModifierLessSingleKeyTrackShortcut(Key key);
    }

    /// <summary>
    /// Fires on each press of its shortcut until disposed.
    /// </summary>
    public interface ITrackShortcut : IDisposable
    {
        IObservable<Unit> ObserveShortcutTriggering { get; }
    }

    /// <summary>
    /// Fetches the selected text, with its process, each time the shortcut fires.
    /// </summary>
    public interface IFetchShortcutText : IDisposable
    {
        IObservable<ShortcutText> ObserveClipboardTexts { get; }
    }
}
