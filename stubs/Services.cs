// Stand-ins for the services: translation, sign-in and statistics.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DeepL.Models.Account;
using DeepL.Models.TextTranslation;
using DeepL.Models.Translator;

namespace DeepL.Stubs
{
    /// <summary>
    /// Detects English, German, French or Spanish from a few common words of each, and
    /// "translates" by marking the text with the target code.
    /// </summary>
    public class Translator : ITranslator
    {
        private static readonly Dictionary<string, string[]> commonWords = new()
        {
            ["en"] = new[] { "the", "and", "is", "you", "hello", "world", "thanks" },
            ["de"] = new[] { "der", "die", "und", "ist", "ich", "hallo", "welt", "danke" },
            ["fr"] = new[] { "le", "et", "est", "je", "bonjour", "monde", "merci" },
            ["es"] = new[] { "el", "los", "y", "yo", "hola", "mundo", "gracias" }
        };

        public Task<LanguageDetectionResult> DetectLanguageAsync(string text) =>
            Task.FromResult(new LanguageDetectionResult(Detect(text)));

        public Task<TextTranslationResult> TranslateAsync(string text, CultureInfo targetLanguage) =>
            Task.FromResult(new TextTranslationResult(text, Detect(text), $"[{targetLanguage.Name}] {text}", targetLanguage));

        private static CultureInfo? Detect(string text)
        {
            var words = text.ToLowerInvariant().Split(' ', ',', '.', '!', '?', '\n');
            var (code, hits) = commonWords.Select(language => (language.Key, words.Count(language.Value.Contains)))
                                          .MaxBy(language => language.Item2);
            return hits > 0 ? CultureInfo.GetCultureInfo(code) : null;
        }
    }

    /// <summary>
    /// Signed in at start as a user who is not Pro; nothing here makes the user Pro.
    /// </summary>
    public class LoginFacade : ILoginFacade
    {
        public User CurrentUser { get; private set; } = new(IsActive: true, IsPro: false);

        public void LogIn() => CurrentUser = CurrentUser with { IsActive = true };

        public void LogOut() => CurrentUser = CurrentUser with { IsActive = false };
    }

    public class Statistics
    {
        public void Send(object statistic) => Console.WriteLine($"[statistic] {statistic}");
    }
}
