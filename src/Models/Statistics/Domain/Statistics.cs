/*
 * Records sent as statistics events: one for each use of a quicky, and one for each opening.
 */
using System.Globalization;

namespace DeepL.Models.Statistics.Domain
{
    /// <summary>
    /// One use of a quicky. SourceLanguage is null when the language was not known, and Width and
    /// Height carry the values given at publication.
    /// </summary>
    public record QuickyTranslationStatistic(QuickyTranslationStatistic.QuickyUsage Usage,
                                             int SourceTextLength,
                                             CultureInfo? SourceLanguage,
                                             CultureInfo TargetLanguage,
                                             string SourceApplication,
                                             double Width,
                                             double Height)
    {
        /// <summary>
        /// The action that produced the statistic.
        /// </summary>
        public enum QuickyUsage
        {
            TranslationResultReceived,
            TargetLanguageDropDownOpened,
            TargetLanguageChanged,
            TranslationCopiedToClipboard,
            TranslationPasted
        }
    }

    public enum OpenMode
    {
        Quicky
    }

    /// <summary>
    /// Both properties are init-only, so they are set in an object initializer.
    /// </summary>
    public record OpenedStatistic
    {
        public OpenMode Mode { get; init; }
        public string? Process { get; init; }
    }
}
