// Stand-ins for the window toolkit: the popup, the main window and the notifications are printed,
// and one UI thread runs the work queued for it.
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.Scheduling;
using DeepL.ViewModels.MainWindow.Display;
using DeepL.ViewModels.Notifications;
using DeepL.ViewModels.Quicky;

namespace DeepL.Stubs
{
    /// <summary>
    /// The UI thread: an EventLoopScheduler that counts what is queued, so a caller can wait until
    /// it has run.
    /// </summary>
    public class MainThread : LocalScheduler, IHaveMainScheduler
    {
        private readonly EventLoopScheduler eventLoop = new();
        private readonly object gate = new();
        private int queued;

        public IScheduler MainScheduler => this;

        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            lock (gate)
            {
                queued++;
            }

            return eventLoop.Schedule(state, dueTime, (_, s) =>
            {
                try
                {
                    return action(this, s);
                }
                finally
                {
                    lock (gate)
                    {
                        queued--;
                        Monitor.PulseAll(gate);
                    }
                }
            });
        }

        public void WaitUntilIdle()
        {
            lock (gate)
            {
                while (queued > 0)
                {
                    Monitor.Wait(gate);
                }
            }
        }
    }

    /// <summary>
    /// Draws the popup as printed lines on the UI thread's next turn, and again when they change.
    /// </summary>
    public class QuickyWindow : IDisplayQuickyView
    {
        private readonly IScheduler mainScheduler;

        public IQuickyViewModel? Open { get; private set; }

        public QuickyWindow(IScheduler mainScheduler)
        {
            this.mainScheduler = mainScheduler;
        }

        public IDisposable Show(IQuickyViewModel viewModel)
        {
            var drawn = string.Empty;
            var drawQueued = false;
            var closed = false;

            void QueueDraw()
            {
                if (drawQueued)
                {
                    return;
                }

                drawQueued = true;
                mainScheduler.Schedule(() =>
                {
                    drawQueued = false;
                    var lines = Draw(viewModel);
                    if (closed.Not() && lines != drawn)
                    {
                        drawn = lines;
                        Console.WriteLine(lines);
                    }
                });
            }

            viewModel.PropertyChanged += (_, _) => QueueDraw();
            Open = viewModel;
            QueueDraw();
            return Disposable.Create(() =>
            {
                closed = true;
                if (Open == viewModel)
                {
                    Open = null;
                }

                Console.WriteLine("[popup] closed");
            });
        }

        private static string Draw(IQuickyViewModel viewModel)
        {
            var lines = new[]
            {
                viewModel.HasTargetLanguage
                    ? $"target language: {viewModel.TargetLanguage.DisplayName} ({viewModel.TargetLanguage.Name})"
                    : "no target language: pick one with `languages` and `language <code>`",
                viewModel.HasTranslation ? viewModel.Translation : null,
                viewModel.ShowErrorMessage ? viewModel.ErrorMessage : null,
                viewModel.ShowUpgradeMessage ? $"upgrade: try Pro free for {viewModel.TryDeepLProDays} days (`pro`)" : null,
                viewModel.IsTargetLanguagePopupOpen
                    ? "languages: " + string.Join(", ", viewModel.PossibleLanguages.Select(l => $"{l.Name} {l.DisplayName}"))
                    : null
            };
            return string.Join(Environment.NewLine, lines.OfType<string>().Select(line => $"[popup] {line}"));
        }
    }

    public class MainWindow : IDisplayMainWindow
    {
        public void DisplayWindow(MainWindowPage page) => Console.WriteLine($"[main window] shows the {page} page");

        public void ShowNotification(Notification notification) => Console.WriteLine($"[notification] {notification.Message}");
    }
}
