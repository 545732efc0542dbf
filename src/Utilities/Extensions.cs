using System;
using System.Reactive.Disposables;

namespace DeepL.Utilities.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// Hands the disposable to the composite and returns it, so it can be kept in the same
        /// statement.
        /// </summary>
        public static T DisposeLaterBy<T>(this T disposable, CompositeDisposable compositeDisposable)
            where T : IDisposable
        {
            compositeDisposable.Add(disposable);
            return disposable;
        }

        public static bool Not(this bool value) => !value;
    }
}
