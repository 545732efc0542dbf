using System;
using DeepL.Models.TextTranslation;

namespace DeepL.Models.Quicky
{
    /// <summary>
    /// The text the popup pastes back into the window it came from.
    /// </summary>
    public record QuickyShortcutText(int SourceProcessId, IntPtr WindowHandle, string Text)
        : ShortcutText(SourceProcessId, WindowHandle, Text);

    public class DeepLQuickyTooLongSourceTextException : Exception
    {
    }

    public class DeepLQuickyTooLongSourceTextForFreeUsersException : Exception
    {
    }
}
