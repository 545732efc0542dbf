using System;

namespace DeepL.Models.ActiveWindow
{
    public interface IActiveWindowListener
    {
        /// <summary>
        /// The operating system's foreground window.
        /// </summary>
        IntPtr ActiveWindowHandle { get; }
    }
}
