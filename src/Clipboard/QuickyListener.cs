/*
 * Turns the user's quick-translate settings into a stream of quick-translate requests. Each
 * settings change, and one initial signal, rebuilds the tracking: when the feature is on, a
 * single-key shortcut tracker for the configured key drives a clipboard-text fetcher, and every
 * fetched text becomes a quicky. Texts from blacklisted source processes are dropped. A serial
 * disposable holds the current tracker and fetcher, so each rebuild or disable releases the
 * previous pair, and Switch drops the previous inner stream.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive;
using DeepL.Models.Quicky;
using DeepL.Models.OptionsHandling;
using DeepL.Utilities.Extensions;
using DeepL.Utilities;

namespace DeepL.ViewModels.Clipboard
{
    public interface IQuickyListener
    {
        IObservable<IQuicky> ObserveQuickies { get; }
    }

    class QuickyListener : IQuickyListener
    {
        /// <summary>
        /// Built entirely in the constructor. The setup runs inside Select, so it happens once per
        /// emitted change for each subscription.
        /// </summary>
        public IObservable<IQuicky> ObserveQuickies { get; }
        
        public QuickyListener(ITrackShortcutFactory trackShortcutFactory,
                              IUserPreferencesHandling userPreferencesHandling,
                              IProcessBlacklistHandling processBlacklistHandling,
                              Func<IObservable<Unit>, IFetchShortcutText> fetchClipboardTextOnShortcutFactory,
                              CompositeDisposable compositeDisposable,
                              Func<int, ProcessInfo> processInfoFactory,
                              Func<int, string, IQuicky> quickyFactory)
        {
            // Holds the tracker and fetcher of the latest enabled setting. Assigning a new value
            // disposes the previous one, and the owner's composite disposes the last one.
            var currentTracking = new SerialDisposable().DisposeLaterBy(compositeDisposable);
            // Prepend makes the current settings apply as soon as a subscriber attaches, before
            // any change is reported.
            ObserveQuickies = userPreferencesHandling.ObserveQuickyChanges
                                                     .Prepend(Unit.Default)
                                                     .Select(_ =>
                                                     {
                                                         if (userPreferencesHandling.IsQuickyEnabled.Not())
                                                         {
                                                             // Disabling releases the running shortcut tracking.
                                                             // Never keeps the switched stream silent until the
                                                             // next change.
                                                             currentTracking.Disposable = Disposable.Empty;
                                                             return Observable.Never<IQuicky>();
                                                         }

                                                         // Owns both objects built for this setting, so one
                                                         // assignment to currentTracking replaces them
                                                         // together.
                                                         var allSubscriptions = new CompositeDisposable();  

                                                         var singleKeyTrackShortcut = 
                                                             trackShortcutFactory.CreateSingleKeyTrackShortcut(userPreferencesHandling.QuickyKey)
                                                                                 .DisposeLaterBy(allSubscriptions);
                                                         var fetchClipboardTextOnShortcut = 
                                                             fetchClipboardTextOnShortcutFactory(singleKeyTrackShortcut.ObserveShortcutTriggering)
                                                                 .DisposeLaterBy(allSubscriptions);
                                                         // The new pair exists before this assignment
                                                         // disposes the old one, so for a moment both are
                                                         // alive.
                                                         currentTracking.Disposable = allSubscriptions;

                                                         return                                                           
                                                             fetchClipboardTextOnShortcut.ObserveClipboardTexts
                                                                             .Where(ct => processBlacklistHandling.IsProcessBlacklisted(processInfoFactory(ct.SourceProcessId)).Not())
                                                                             .Select(ct => quickyFactory(ct.SourceProcessId, ct.Text));
                                                     })
                                                     .Switch();
        }
    }
}
