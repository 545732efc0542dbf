/*
 * Shows a quick-translate view for a view model and returns a disposable that callers use to
 * replace or dismiss it.
 */
using System;

namespace DeepL.ViewModels.Quicky
{
    public interface IDisplayQuickyView
    {
        IDisposable Show(IQuickyViewModel viewModel);
    }
}
