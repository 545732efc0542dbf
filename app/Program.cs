/*
 * Runs the popup's model and view-model classes from a terminal, with the keyboard, desktop,
 * windows, translator, sign-in and statistics classes built in the stubs. Main builds every object
 * once, connects the listeners, and routes published notifications and statistics to the main
 * window and the statistics object. Each line read from standard input is handled on the main
 * thread, and the loop waits until that thread is idle before reading the next line. When input
 * ends, the collected subscriptions are disposed on the main thread as well.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using DeepL.Models.Localization;
using DeepL.Models.OptionsHandling;
using DeepL.Models.Quicky;
using DeepL.Models.Statistics.Domain;
using DeepL.Models.TextTranslation;
using DeepL.Stubs;
using DeepL.Utilities;
using DeepL.Utilities.Culture;
using DeepL.Utilities.Events;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.Logging;
using DeepL.Utilities.Native;
using DeepL.ViewModels.Clipboard;
using DeepL.ViewModels.Localization;
using DeepL.ViewModels.Notifications;
using DeepL.ViewModels.Quicky;
using MrMeeseeks.ResXToViewModelGenerator;

namespace DeepL.App
{
    /// <summary>
    /// Starts the popup's classes in a terminal, with stand-ins for the desktop, the windows and
    /// the services; each line typed is one user action.
    /// </summary>
    internal static class Program
    {
        public static void Main(string[] args)
        {
            // The preferences file is the first command-line argument, or
            // LocalApplicationData/Quicky/preferences.json when there is none.
            var userPreferencesHandling = new UserPreferencesHandling(
                args.FirstOrDefault() ??
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Quicky", "preferences.json"));
            var processBlacklistHandling = new ProcessBlacklistHandling(userPreferencesHandling);
            var cultures = new Cultures();
            var culturesViewModel = new CulturesViewModel(cultures);
            var currentCultureInfo = new CurrentCultureInfo();
            var currentTextsViewModel = new CurrentTextsViewModel();
            var eventPublisher = new EventPublisher();
            var logger = new Logger();
            var quickySizeManager = new QuickySizeManager(userPreferencesHandling);
            // Collects the listeners' subscriptions and the event subscriptions below, so that one
            // Dispose at the end releases them all.
            var compositeDisposable = new CompositeDisposable();

            var keyboard = new Keyboard();
            var desktop = new Desktop();
            var mainThread = new MainThread();
            var quickyWindow = new QuickyWindow(mainThread);
            var mainWindow = new MainWindow();
            var translator = new Translator();
            var loginFacade = new LoginFacade();
            var statistics = new Statistics();

            // Shared by the listener and every Quicky, so both resolve a process id to a name in
            // the same way.
            Func<int, ProcessInfo> processInfoFactory = processId => new ProcessInfo(processId);
            // desktop.FetchSelection is how the listener obtains the selected text when its
            // shortcut is triggered.
            var quickyListener = new QuickyListener(
                keyboard, userPreferencesHandling, processBlacklistHandling, desktop.FetchSelection, compositeDisposable,
                processInfoFactory,
                (processId, text) => new Quicky(processId, text, translator, loginFacade, processInfoFactory));
            // The instance is not kept in a variable. desktop is passed in three places, with one
            // object serving several of the parameters.
            _ = new QuickyViewModelListener(
                quickyListener, keyboard, mainThread, compositeDisposable, quickyWindow, mainWindow, loginFacade,
                quicky => new QuickyViewModel(
                    quicky, mainThread, quickySizeManager, eventPublisher, userPreferencesHandling, desktop,
                    currentTextsViewModel, desktop, desktop, currentCultureInfo, culturesViewModel, cultures, logger,
                    (processId, windowHandle, text) => new QuickyShortcutText(processId, windowHandle, text),
                    shortcutText => new TranslationRequest(shortcutText)));
            // Each subscription is added to compositeDisposable, so it lasts until the final
            // dispose.
            eventPublisher.Observe<Notification>().Subscribe(mainWindow.ShowNotification).DisposeLaterBy(compositeDisposable);
            eventPublisher.Observe<OpenedStatistic>().Subscribe(statistics.Send).DisposeLaterBy(compositeDisposable);
            eventPublisher.Observe<QuickyTranslationStatistic>().Subscribe(statistics.Send).DisposeLaterBy(compositeDisposable);

            Console.WriteLine($"Foreground application: {new ProcessInfo(desktop.ProcessId).Name}, process {desktop.ProcessId}");
            // ReadLine returns null at end of input, which ends the loop.
            while (Console.ReadLine() is { } line)
            {
                // WaitUntilIdle blocks until the scheduled line and any work it queued have run,
                // so the output stays in the same order as the input.
                mainThread.Schedule(() => Handle(line));
                mainThread.WaitUntilIdle();
            }

            // Disposal is scheduled on the main thread like every other change to these objects.
            mainThread.Schedule(compositeDisposable.Dispose);
            mainThread.WaitUntilIdle();

            void Handle(string line)
            {
                // The split happens at the first space only: "size 300 200" gives "size" and "300
                // 200". A line with no space gets an empty argument.
                var command = line.Split(' ', 2);
                var argument = command.ElementAtOrDefault(1) ?? string.Empty;
                // Read once per line; it is null while no popup is open.
                var popup = quickyWindow.Open;
                // A word made only of letters that names a Key is a key press, and the rest of the
                // line becomes the selection first. For example, "C hello" selects "hello" and
                // presses C. The letter check stops Enum.TryParse from accepting numbers such as
                // "1". The parse is case-sensitive, so "copy" and "c" are not keys.
                if (command[0].All(char.IsLetter) && Enum.TryParse(command[0], out Key key))
                {
                    desktop.SelectedText = argument;
                    keyboard.Press(key);
                    return;
                }

                switch (command[0], argument)
                {
                    // "quicky on" enables the popup and "quicky off" disables it. Any other
                    // argument falls through to default.
                    case ("quicky", "on" or "off"):
                        userPreferencesHandling.IsQuickyEnabled = argument == "on";
                        break;
                    // "key Q" makes Q the popup's shortcut key. The same letter-only check as
                    // above applies.
                    case ("key", _) when argument.All(char.IsLetter) && Enum.TryParse(argument, out Key quickyKey):
                        userPreferencesHandling.QuickyKey = quickyKey;
                        break;
                    case ("login", ""):
                        loginFacade.LogIn();
                        break;
                    case ("logout", ""):
                        loginFacade.LogOut();
                        break;
                    // This case must stay ahead of the popup commands below, because they
                    // dereference popup.
                    case ("copy" or "paste" or "languages" or "language" or "pro" or "size", _) when popup == null:
                        Console.WriteLine("No popup is open.");
                        break;
                    // The popup commands take no argument, so "copy now" falls through to default.
                    case ("copy", ""):
                        popup.CopyCommand.Execute(null);
                        break;
                    case ("paste", ""):
                        popup.PasteCommand.Execute(null);
                        break;
                    case ("pro", ""):
                        popup.OpenProPage.Execute(null);
                        break;
                    case ("languages", ""):
                        popup.OpenTargetLanguagePopupCommand.Execute(null);
                        break;
                    case ("language", _):
                        // Matched by culture code, ignoring case: "language DE" selects German. An
                        // unknown code only prints a message.
                        var language = popup.PossibleLanguages.FirstOrDefault(l => l.Name.Equals(argument, StringComparison.OrdinalIgnoreCase));
                        if (language == null)
                        {
                            Console.WriteLine($"Unknown language: {argument}");
                            break;
                        }

                        popup.SelectTargetLanguageCommand.Execute(language);
                        break;
                    // Needs exactly two numbers: "size 300 200" sets width 300 and height 200.
                    // double.TryParse uses the current culture's number format. Any other form
                    // falls through to default.
                    case ("size", _) when argument.Split(' ') is [var width, var height] &&
                                          double.TryParse(width, out var popupWidth) &&
                                          double.TryParse(height, out var popupHeight):
                        popup.Width = popupWidth;
                        popup.Height = popupHeight;
                        break;
                    default:
                        Console.WriteLine($"Unknown line: {line}");
                        break;
                }
            }
        }
    }
}
