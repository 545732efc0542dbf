/*
 * Represents one selected text from one process. It detects the text's language and translates it
 * through the translator, refusing texts longer than the limit for the user's account. The source
 * application's name is resolved once, when the object is built.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using DeepL.Models.Account;
using DeepL.Models.TextTranslation;
using DeepL.Models.Translator;
using DeepL.Utilities;
using DeepL.Utilities.Extensions;

namespace DeepL.Models.Quicky
{
    /// <summary>
    /// One text selected in one process, to be translated in the popup.
    /// </summary>
    public interface IQuicky
    {
        int SourceProcessId { get; }
        string SourceApplication { get; }

        Task<LanguageDetectionResult> DetectSourceLanguageAsync();
        Task<TextTranslationResult> TranslateAsync(CultureInfo targetLanguage);
    }

    internal class Quicky : IQuicky
    {
        private readonly string text;
        private readonly ITranslator translator;
        private readonly ILoginFacade loginFacade;

        public int SourceProcessId { get; }
        public string SourceApplication { get; }

        public Quicky(int sourceProcessId,
                      string text,
                      ITranslator translator,
                      ILoginFacade loginFacade,
                      Func<int, ProcessInfo> processInfoFactory)
        {
            SourceProcessId = sourceProcessId;
            this.text = text;
            this.translator = translator;
            this.loginFacade = loginFacade;
            // Resolved only once, here. It stays empty when the process has already exited.
            SourceApplication = processInfoFactory(sourceProcessId).Name;
        }

        /// <summary>
        /// Detection sends the whole text, with no length check.
        /// </summary>
        public Task<LanguageDetectionResult> DetectSourceLanguageAsync() => translator.DetectLanguageAsync(text);

        public Task<TextTranslationResult> TranslateAsync(CultureInfo targetLanguage)
        {
            // The general limit is checked first, so a 6000-character text throws this exception
            // for every user. The exceptions are thrown synchronously, before any task exists.
            if (text.Length > Constants.QuickyMaxSourceTextLengthProUser)
            {
                throw new DeepLQuickyTooLongSourceTextException();
            }

            // Only users who are not Pro have the lower limit: 2000 characters throws here for a
            // free user, but is translated for a Pro user.
            if (loginFacade.CurrentUser.IsPro.Not() && text.Length > Constants.QuickyMaxSourceTextLengthFreeUser)
            {
                throw new DeepLQuickyTooLongSourceTextForFreeUsersException();
            }

            return translator.TranslateAsync(text, targetLanguage);
        }
    }
}
