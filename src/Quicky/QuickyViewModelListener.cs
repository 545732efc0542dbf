/*
 * Shows a quick-translate popup for each quicky that the listener emits, and closes the current
 * one when Escape is pressed. Each quicky gets a view model from the factory. On the main
 * scheduler, the popup is shown only for an active user. Otherwise the main window opens on the
 * account page. A serial disposable holds the current popup's handle, so a new popup or Escape
 * disposes the previous one, and the owner's composite disposes everything at shutdown.
 */
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DeepL.Models.Account;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.Native;
using DeepL.Utilities.Scheduling;
using System;
using DeepL.Models;
using DeepL.Models.Quicky;
using DeepL.ViewModels.Clipboard;
using DeepL.ViewModels.MainWindow.Display;

namespace DeepL.ViewModels.Quicky
{
    public interface IQuickyViewModelListener { }

    internal class QuickyViewModelListener : IQuickyViewModelListener
    {
        /// <summary>
        /// Holds the handle of the popup currently shown. Replacing it disposes the previous
        /// handle.
        /// </summary>
        private readonly SerialDisposable serialDisposable = new();
        
        public QuickyViewModelListener(IQuickyListener quickyListener,
                                       ITrackShortcutFactory trackShortcutFactory,
                                       IHaveMainScheduler haveMainScheduler,
                                       CompositeDisposable compositeDisposable,
                                       IDisplayQuickyView displayQuickyView,
                                       IDisplayMainWindow displayMainWindow,
                                       ILoginFacade loginFacade,
                                       Func<IQuicky, IQuickyViewModel> quickyViewModelFactory)
        {
            serialDisposable.DisposeLaterBy(compositeDisposable);
            
            // The Escape tracking needs no modifier keys and stays registered for the whole
            // lifetime of the composite.
            trackShortcutFactory.CreateModifierLessSingleKeyTrackShortcut(Key.Escape)
                                .ObserveShortcutTriggering
                                .Subscribe(_ =>
                                           {
                                               serialDisposable.Disposable = Disposable.Empty;
                                           }).DisposeLaterBy(compositeDisposable);

            quickyListener.ObserveQuickies
                          .Select(quickyViewModelFactory)
                          .ObserveOn(haveMainScheduler.MainScheduler)
                          .Subscribe(vm =>
                                     {
                                         // The user state is checked at display time. An inactive
                                         // user gets the account page, and any popup already open
                                         // stays open.
                                         if (loginFacade.CurrentUser.IsActive)
                                         {
                                             serialDisposable.Disposable = displayQuickyView.Show(vm);
                                         }
                                         else
                                         {
                                             displayMainWindow.DisplayWindow(MainWindowPage.Account);
                                         }
                                     })
                          .DisposeLaterBy(compositeDisposable);
        }
    }
}
