using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DeepL.Models.Localization;

namespace DeepL.ViewModels.Localization
{
    /// <summary>
    /// A language as the user sees it; Name is the culture code.
    /// </summary>
    public record CultureViewModel(string Name, string DisplayName, CultureInfo CultureInfo);

    public interface ICulturesViewModel
    {
        CultureViewModel[] AllLanguages { get; }
        IEnumerable<CultureViewModel> SupportedQuickyLanguages { get; }

        /// <summary>
        /// Null when the culture is not one of the languages.
        /// </summary>
        CultureViewModel? Find(CultureInfo culture);
    }

    internal class CulturesViewModel : ICulturesViewModel
    {
        public CultureViewModel[] AllLanguages { get; }
        public IEnumerable<CultureViewModel> SupportedQuickyLanguages => AllLanguages;

        public CulturesViewModel(ICultures cultures)
        {
            AllLanguages = cultures.TargetLanguages
                                   .Select(c => new CultureViewModel(c.Name, c.DisplayName, c))
                                   .ToArray();
        }

        public CultureViewModel? Find(CultureInfo culture) =>
            AllLanguages.FirstOrDefault(vm => vm.CultureInfo.Equals(culture));
    }
}
