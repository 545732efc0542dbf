using System;
using System.Globalization;

namespace DeepL.Models.TextTranslation
{
    public record TextTranslationResult(string SourceText, CultureInfo? SourceLanguage, string TargetText, CultureInfo TargetLanguage);

    public record TranslatedText(string Text, CultureInfo Language);

    /// <summary>
    /// Text selected in a window of a process when the shortcut was pressed.
    /// </summary>
    public record ShortcutText(int SourceProcessId, IntPtr WindowHandle, string Text);

    /// <summary>
    /// DetectedLanguage is null when the language is unknown.
    /// </summary>
    public record LanguageDetectionResult(CultureInfo? DetectedLanguage);
}
