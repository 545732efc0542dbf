/*
 * Wraps the selected text, with its process and window, so that a translation can be written back
 * to that window.
 */
namespace DeepL.Models.TextTranslation
{
    public interface ITranslationRequest
    {
        ShortcutText ShortcutText { get; }
    }

    internal class TranslationRequest : ITranslationRequest
    {
        public ShortcutText ShortcutText { get; }

        public TranslationRequest(ShortcutText shortcutText)
        {
            ShortcutText = shortcutText;
        }
    }
}
