/*
 * Gives access to the UI thread's scheduler, and adds a ScheduleAsync overload for a plain
 * asynchronous action.
 */
using System;
using System.Reactive.Concurrency;
using System.Threading.Tasks;

namespace DeepL.Utilities.Scheduling
{
    public interface IHaveMainScheduler
    {
        /// <summary>
        /// Runs work on the UI thread.
        /// </summary>
        IScheduler MainScheduler { get; }
    }

    public static class SchedulerExtensions
    {
        /// <summary>
        /// Adapts the action to Rx's ScheduleAsync overload, ignoring the scheduler and the
        /// cancellation token that overload passes in.
        /// </summary>
        public static IDisposable ScheduleAsync(this IScheduler scheduler, Func<Task> action) =>
            scheduler.ScheduleAsync((_, _) => action());
    }
}
