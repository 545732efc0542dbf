// Stand-in for the output of the ResXToViewModelGenerator source generator, which NuGet does not
// serve: the texts of src/Texts.resx, for the UI culture. It is compiled into src.
using System.Resources;

namespace MrMeeseeks.ResXToViewModelGenerator
{
    public interface ICurrentTextsViewModel
    {
        CurrentTexts CurrentTexts { get; }
    }

    internal class CurrentTextsViewModel : ICurrentTextsViewModel
    {
        public CurrentTexts CurrentTexts { get; } = new();
    }

    public class CurrentTexts
    {
        private static readonly ResourceManager resourceManager = new("DeepL.Texts", typeof(CurrentTexts).Assembly);

        public string instant_viewer_translate_limit => Get(nameof(instant_viewer_translate_limit));
        public string instant_viewer_translate_limit_free => Get(nameof(instant_viewer_translate_limit_free));
        public string instant_viewer_translate_error => Get(nameof(instant_viewer_translate_error));
        public string instant_viewer_copy_success => Get(nameof(instant_viewer_copy_success));
        public string instant_viewer_insert_failed => Get(nameof(instant_viewer_insert_failed));

        private static string Get(string name) => resourceManager.GetString(name)!;
    }
}
