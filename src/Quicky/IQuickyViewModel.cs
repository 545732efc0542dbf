/*
 * Declares what a view binds to for a small translation window: size limits and a settable size,
 * the current translation, error and upgrade flags, target language choice, and commands.
 * Extending INotifyPropertyChanged lets bound views refresh these read-only values when an
 * implementation raises change events.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using DeepL.Utilities.Native;
using DeepL.ViewModels.Localization;
using MrMeeseeks.ResXToViewModelGenerator;

namespace DeepL.ViewModels.Quicky
{
    public interface IQuickyViewModel : INotifyPropertyChanged
    {
        double MaxHeight { get; }
        double MinHeight { get; }
        double MaxWidth { get; }
        double MinWidth { get; }

        /// <summary>
        /// Set-only, so the view can push its current size in, but nothing reads it back through
        /// this contract.
        /// </summary>
        double Height { set; }
        double Width { set; }

        string Translation { get; }
        bool IsFirstTranslationActive { get; }
        bool IsNextTranslationActive { get; }
        CultureViewModel[] PossibleLanguages { get; }
        CultureViewModel TargetLanguage { get; set; }
        bool IsTargetLanguagePopupOpen { get; set; }
        bool HasTargetLanguage { get; }
        bool HasTranslation { get; }
        bool ShowErrorMessage { get; }
        bool ShowErrorMessageAsWarning { get; }
        bool ShowUpgradeMessage { get; }
        string ErrorMessage { get; }
        
        Key QuickyKey { get; }

        ICommand OpenProPage { get; }
        ICommand CopyCommand { get; }
        ICommand PasteCommand { get; }
        ICommand OpenTargetLanguagePopupCommand { get; }
        ICommand SelectTargetLanguageCommand { get;  }
        
        int TryDeepLProDays { get; }
        
        // ReSharper disable once UnusedMember.Global
        ICurrentTextsViewModel CurrentTextsViewModel { get; }

        /// <summary>
        /// Returns a Task, so callers can await its completion or observe its failure.
        /// </summary>
        Task TranslateAsync();
        void SendTargetLanguageDropDownOpenedStatistic();
    }
}
