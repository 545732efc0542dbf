using System.Globalization;
using System.Threading.Tasks;
using DeepL.Models.TextTranslation;

namespace DeepL.Models.Translator
{
    /// <summary>
    /// Puts a translation where the user wants it; the operating system does the work.
    /// </summary>
    public interface ITextWriter
    {
        void WriteToClipboard(TranslatedText translatedText, ITranslationRequest? translationRequest);

        /// <summary>
        /// Pastes into the window of the request's text; false when that fails.
        /// </summary>
        bool Paste(TranslatedText translatedText, ITranslationRequest translationRequest);
    }

    /// <summary>
    /// The translation service.
    /// </summary>
    public interface ITranslator
    {
        Task<LanguageDetectionResult> DetectLanguageAsync(string text);
        Task<TextTranslationResult> TranslateAsync(string text, CultureInfo targetLanguage);
    }
}
