/*
 * Holds the fixed set of target languages and resolves a language code to one of them. The
 * resolution searches only that set, so any culture it returns is always one of TargetLanguages.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace DeepL.Models.Localization
{
    public static class CultureInfos
    {
        /// <summary>
        /// The British English culture, taken from the shared cache of GetCultureInfo.
        /// </summary>
        public static readonly CultureInfo EnglishGb = CultureInfo.GetCultureInfo("en-GB");
    }

    public interface ICultures
    {
        /// <summary>
        /// The languages a text can be translated into.
        /// </summary>
        CultureInfo[] TargetLanguages { get; }

        bool TryResolveLanguageCode(string? languageCode, [NotNullWhen(true)] out CultureInfo? culture);
    }

    internal class Cultures : ICultures
    {
        /// <summary>
        /// 31 culture codes, resolved once per instance through GetCultureInfo.
        /// </summary>
        public CultureInfo[] TargetLanguages { get; } =
            new[]
            {
                "bg", "cs", "da", "de", "el", "en-GB", "en-US", "es", "et", "fi", "fr", "hu", "id", "it", "ja", "ko",
                "lt", "lv", "nb", "nl", "pl", "pt-BR", "pt-PT", "ro", "ru", "sk", "sl", "sv", "tr", "uk", "zh"
            }.Select(CultureInfo.GetCultureInfo).ToArray();

        public bool TryResolveLanguageCode(string? languageCode, [NotNullWhen(true)] out CultureInfo? culture)
        {
            // Compares culture names ignoring case, so "EN-gb" resolves to en-GB. "en" alone
            // matches nothing, because only en-GB and en-US are in the list. A null or unknown
            // code returns false with a null culture.
            culture = TargetLanguages.FirstOrDefault(c => c.Name.Equals(languageCode, System.StringComparison.OrdinalIgnoreCase));
            return culture != null;
        }
    }
}
