/*
 * Backs one quick-translate popup. On creation it schedules work on the main scheduler that
 * publishes an opened statistic, records the active window, picks a target language, and runs the
 * first translation. Picking a language uses the remembered preference, the user's culture and the
 * detected source language. Later translations come from the language picker through
 * TranslateAsync, which does nothing while the first one is running. Each finished translation
 * lifts the initial size limits and turns on user resizing, so later Width and Height changes are
 * saved through the size manager. Copy, paste and language changes publish usage statistics, but
 * only once a translation result exists.
 */
using MrMeeseeks.ResXToViewModelGenerator;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DeepL.Models.ActiveWindow;
using DeepL.Models.Localization;
using DeepL.Models.OptionsHandling;
using DeepL.Models.Quicky;
using DeepL.Models.Statistics.Domain;
using DeepL.Models.TextTranslation;
using DeepL.Models.Translator;
using DeepL.ViewModels.Dialogs.Display;
using DeepL.ViewModels.Helper;
using DeepL.ViewModels.Localization;
using DeepL.ViewModels.MainWindow.Display;
using DeepL.ViewModels.Notifications;
using DeepL.Utilities.Culture;
using DeepL.Utilities.Events;
using DeepL.Utilities.Logging;
using DeepL.Utilities.Native;
using DeepL.Utilities.Scheduling;
using DeepL.Utilities.Extensions;

namespace DeepL.ViewModels.Quicky
{
    /// <summary>
    /// View model for one quick-translate popup. It chooses a target language, translates the
    /// quicky's text, and manages the size limits, errors, copy, paste and statistics.
    /// </summary>
    class QuickyViewModel : ViewModelBase, IQuickyViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Passed to the external-sites display when opening the Pro page.
        /// </summary>
        private const string proCta = "quick-translate";
        private const double defaultMinWidth = 350.0;

        private readonly IQuickySizeManager quickySizeManager;
        private readonly IUserPreferencesHandling userPreferencesHandling;
        private readonly IEventPublisher eventPublisher;
        private readonly ITextWriter    textWriter;
        private readonly Func<int, IntPtr, string, QuickyShortcutText> shortcutTextFactory;
        private readonly Func<ShortcutText, ITranslationRequest> translationRequestFactory;

        private readonly	IQuicky quicky;
        private readonly	ICulturesViewModel culturesViewModel;
        private readonly	ILogger logger;
        private readonly	ICurrentCultureInfo currentCultureInfo;
        private readonly ICultures cultures;
        /// <summary>
        /// True while the startup translation runs. It blocks TranslateAsync and hides the error
        /// message.
        /// </summary>
        private bool isFirstTranslationActive;
        /// <summary>
        /// True while a translation started through TranslateAsync runs. It also hides the error
        /// message.
        /// </summary>
        private bool isNextTranslationActive;
        private double maxHeight;
        private double minHeight;
        private double maxWidth;
        private double width;
        private double height;
        /// <summary>
        /// Stays false until the first DoTranslateAsync finishes. Until then, size changes from the
        /// view are not saved as preferences.
        /// </summary>
        private bool userResizingModeActive;
        private string? errorMessage;
        private bool showErrorMessageAsWarning;
        private bool showUpgradeMessage;
        /// <summary>
        /// The window that was active when the popup opened. It is later used as the paste target.
        /// </summary>
        private IntPtr sourceApplicationWindowHandle;
        private TextTranslationResult? translationResult;
        private CultureViewModel? targetLanguage;
        /// <summary>
        /// The language of the last successful translation. DoTranslateAsync skips a request when
        /// TargetLanguage is this same instance. Failed requests never set it, so they can be
        /// retried.
        /// </summary>
        private CultureViewModel? lastTargetLanguage;
        private bool isTargetLanguagePopupOpen;
        /// <summary>
        /// Set on every close. Used to ignore a reopen that arrives within the grace time.
        /// </summary>
        private DateTimeOffset? lastPopupCloseTimestamp;

        public ICurrentTextsViewModel CurrentTextsViewModel { get; }

        public double MaxHeight
        {
            get => maxHeight;
            private set => SetAndRaisePropertyChanged(ref maxHeight, value);
        }

        public double MinHeight
        {
            get => minHeight;
            private set => SetAndRaisePropertyChanged(ref minHeight, value);
        }

        public double MaxWidth
        {
            get => maxWidth;
            private set => SetAndRaisePropertyChanged(ref maxWidth, value);
        }

        public double MinWidth
        {
            get => minWidth;
            private set => SetAndRaisePropertyChanged(ref minWidth, value);
        }

        /// <summary>
        /// Setter-only. The value is kept for statistics and is saved only once resizing mode is
        /// on.
        /// </summary>
        public double Width
        {
            set
            {
                if (SetAndRaisePropertyChanged(ref width, value) && userResizingModeActive)
                {
                    quickySizeManager.Width = value;
                }
            }
        }

        public double Height
        {
            set
            {
                if (SetAndRaisePropertyChanged(ref height, value) && userResizingModeActive)
                {
                    quickySizeManager.Height = value;
                }
            }
        }

        public string Translation => translationResult?.TargetText ?? string.Empty;
        /// <summary>
        /// False while an error is shown, even if an older translation text exists.
        /// </summary>
        public bool HasTranslation => !string.IsNullOrEmpty(Translation) && string.IsNullOrEmpty(ErrorMessage);

        public CultureViewModel[] PossibleLanguages { get; }
        
        /// <summary>
        /// Setting a new value saves its name as the remembered language. It publishes a change
        /// statistic only when a translation result already exists.
        /// </summary>
        public CultureViewModel? TargetLanguage
        {
            get => targetLanguage;
            set
            {
                if (!SetAndRaisePropertyChanged(ref targetLanguage, value))
                    return;

                if (value != null)
                {
                    userPreferencesHandling.QuickyLastTargetLanguage = value.Name;
                }

                if (translationResult != null)
                {
                    PublishStatistic(QuickyTranslationStatistic.QuickyUsage.TargetLanguageChanged);
                }

                RaisePropertyChanged(nameof(HasTargetLanguage));
            }
        }

        /// <summary>
        /// Closing records a timestamp. Opening is ignored if the last close was at most
        /// PopupCloseGraceTime ago.
        /// </summary>
        public bool IsTargetLanguagePopupOpen
        {
            get => isTargetLanguagePopupOpen;
            set
            {
                if (value == false)
                {
                    lastPopupCloseTimestamp = DateTimeOffset.Now;
                }

                // With a 150 ms grace time, a close at time t followed by an open at t+100 ms is
                // dropped, while an open at t+200 ms goes through.
                if (value &&
                    lastPopupCloseTimestamp != null &&
                    !(DateTimeOffset.Now - lastPopupCloseTimestamp > Constants.PopupCloseGraceTime))
                {
                    return;
                }

                SetAndRaisePropertyChanged(ref isTargetLanguagePopupOpen, value);
            }
        }
        
        public bool HasTargetLanguage => TargetLanguage != null;

        /// <summary>
        /// Errors stay hidden while any translation is running.
        /// </summary>
        public bool ShowErrorMessage =>
            IsFirstTranslationActive.Not() &&
            IsNextTranslationActive.Not() &&
            ErrorMessage != null;

        public bool ShowErrorMessageAsWarning
        {
            get => showErrorMessageAsWarning;
            set => SetAndRaisePropertyChanged(ref showErrorMessageAsWarning, value);
        }

        public bool ShowUpgradeMessage
        {
            get => showUpgradeMessage;
            set => SetAndRaisePropertyChanged(ref showUpgradeMessage, value);
        }

        /// <summary>
        /// Raises the derived properties because each of them reads this value.
        /// </summary>
        public string? ErrorMessage
        {
            get => errorMessage;
            private set
            {
                if (SetAndRaisePropertyChanged(ref errorMessage, value))
                {
                    RaisePropertyChanged(nameof(HasTranslation));
                    RaisePropertyChanged(nameof(ShowErrorMessage));
                    RaisePropertyChanged(nameof(ShowUpgradeMessage));
                }
            }
        }

        public Key QuickyKey => userPreferencesHandling.QuickyKey;
        
        public ICommand OpenProPage { get; }
        public ICommand CopyCommand { get; }
        public ICommand PasteCommand { get; }
        public ICommand OpenTargetLanguagePopupCommand { get; }
        public ICommand SelectTargetLanguageCommand { get; }

        public int TryDeepLProDays => Constants.TryDeepLProDays;

        public bool IsFirstTranslationActive
        {
            get => isFirstTranslationActive;
            private set
            {
                if (SetAndRaisePropertyChanged(ref isFirstTranslationActive, value))
                {
                    RaisePropertyChanged(nameof(HasTranslation));
                    RaisePropertyChanged(nameof(ShowErrorMessage));
                    RaisePropertyChanged(nameof(ShowUpgradeMessage));
                }
            }
        }

        public bool IsNextTranslationActive
        {
            get => isNextTranslationActive;
            private set
            {
                if (SetAndRaisePropertyChanged(ref isNextTranslationActive, value))
                {
                    RaisePropertyChanged(nameof(HasTranslation));
                    RaisePropertyChanged(nameof(ShowErrorMessage));
                    RaisePropertyChanged(nameof(ShowUpgradeMessage));
                }
            }
        }

        /// <summary>
        /// Starts at the default so the view gets a lower width bound before the first translation.
        /// </summary>
        private double minWidth = defaultMinWidth;


        /// <summary>
        /// Commands and languages are set up synchronously. The language choice and first
        /// translation run later on the main scheduler.
        /// </summary>
        public QuickyViewModel(IQuicky quicky,
			IHaveMainScheduler haveMainScheduler,
			IQuickySizeManager quickySizeManager,
			IEventPublisher eventPublisher,
			IUserPreferencesHandling userPreferencesHandling,
			IDisplayExternalSites externalSites,
			ICurrentTextsViewModel currentTextsViewModel,
			ITextWriter textWriter,
			IActiveWindowListener activeWindowListener,
			ICurrentCultureInfo currentCultureInfo,
			ICulturesViewModel culturesViewModel,
			ICultures cultures,
			ILogger logger,
			Func<int, IntPtr, string, QuickyShortcutText> shortcutTextFactory,
			Func<ShortcutText, ITranslationRequest> translationRequestFactory)
        {
            CurrentTextsViewModel = currentTextsViewModel;
            this.quickySizeManager     = quickySizeManager;
            // Before the first translation, the popup is limited to the saved size but no less
            // than the floor. For example, a saved height of 150 gives 200, and a saved width of
            // 500 gives 500.
            MaxHeight                  = Math.Max(this.quickySizeManager.Height, 200);
            MaxWidth                   = Math.Max(this.quickySizeManager.Width, defaultMinWidth);
            this.userPreferencesHandling = userPreferencesHandling;
            this.eventPublisher          = eventPublisher;
            this.textWriter              = textWriter;
            this.shortcutTextFactory     = shortcutTextFactory;
            this.translationRequestFactory = translationRequestFactory;

            this.quicky                    = quicky;
            this.culturesViewModel         = culturesViewModel;
            this.logger                    = logger;
            this.currentCultureInfo        = currentCultureInfo;
            this.cultures                  = cultures;

            OpenProPage = new SimpleCommand(() => externalSites.ShowProSite(proCta));
            CopyCommand = new SimpleCommand(DoCopy);
            // Uses the source process and application captured in the quicky.
            PasteCommand = new SimpleCommand(() => DoPaste(quicky.SourceProcessId, quicky.SourceApplication));
            OpenTargetLanguagePopupCommand = new SimpleCommand(() =>
            {
                IsTargetLanguagePopupOpen = true;
                SendTargetLanguageDropDownOpenedStatistic();
            });
            // Goes through TranslateAsync, so a pick made during the startup translation changes
            // the language but does not translate.
            SelectTargetLanguageCommand = new SimpleAsyncCommand<CultureViewModel>(async vm =>
            {
                IsTargetLanguagePopupOpen = false;
                TargetLanguage = vm;
                await TranslateAsync();
            });

            // Sorted by display name for the picker.
            PossibleLanguages = culturesViewModel
                                .SupportedQuickyLanguages
                                .OrderBy(vm => vm.DisplayName)
                                .ToArray();

            haveMainScheduler
                .MainScheduler
                .ScheduleAsync(async () =>
                {
                    PublishOpenedStatistic(this.quicky.SourceApplication);
                    // Read on the main scheduler before any awaits, so it records the window that
                    // was active when the popup opened.
                    sourceApplicationWindowHandle = activeWindowListener.ActiveWindowHandle;
                    try
                    {
                        // Set before the language lookup, so TranslateAsync calls are blocked
                        // throughout the startup sequence. The finally clears it even if something
                        // throws.
                        IsFirstTranslationActive = true;  
                        TargetLanguage = await DetermineTargetLanguageAsync();
                        if (TargetLanguage != null)
                        {
                            await DoTranslateAsync();
                        }
                    }
                    finally
                    {
                        IsFirstTranslationActive = false;
                    }
                });
        }

        /// <summary>
        /// Returns null when neither the remembered language nor the user's culture differs from
        /// the detected source. The user then has to pick a language.
        /// </summary>
        private async Task<CultureViewModel?> DetermineTargetLanguageAsync()
        {
            CultureViewModel? targetCandidate = null;
            
            // Fallback chain: the current culture, then its parent, then English (GB), then the
            // first known language.
            var translationTargetLanguageUserCulture =
                culturesViewModel.Find(currentCultureInfo.CurrentCulture) ??
                culturesViewModel.Find(currentCultureInfo.CurrentCulture.Parent) ??
                culturesViewModel.Find(Models.Localization.CultureInfos.EnglishGb) ??
                culturesViewModel.AllLanguages[0];

            // remembered language
            if (cultures.TryResolveLanguageCode(userPreferencesHandling.QuickyLastTargetLanguage, out var culture))
            {
                // Find may return null if the remembered code resolves to a culture outside the
                // supported set. That case falls through to the user culture.
                targetCandidate = culturesViewModel.Find(culture);
            }

            if (targetCandidate == null)
            {
                targetCandidate = translationTargetLanguageUserCulture;
            }

            // source language
            var sourceLanguage = await TryDetectSourceLanguage();

            // Only runs when detection succeeded. For example, with source "en" and a remembered
            // "en-GB", the parent matches, so the user culture is tried instead. If that is
            // "en-US", the result is null.
            if (sourceLanguage != null && !IsTargetLanguageValidForSourceLanguage(sourceLanguage, targetCandidate.CultureInfo))
            {
                targetCandidate = translationTargetLanguageUserCulture;

                if (!IsTargetLanguageValidForSourceLanguage(sourceLanguage, targetCandidate.CultureInfo))
                {
                    targetCandidate = null;
                }
            }
            
            return targetCandidate;
        }

        /// <summary>
        /// Detection failures are logged and turned into null, which skips the source-language
        /// check.
        /// </summary>
        private async Task<CultureInfo?> TryDetectSourceLanguage()
        {
            try
            {
                var result = await quicky.DetectSourceLanguageAsync();
                var culture = result.DetectedLanguage;
                if (culture != null)
                {
                    return culture;
                }
            }
            catch (Exception e)
            {
                logger.Warning("Exception during determining source language for quick translate: {Exception}", e);
            }

            return null;
        }

        /// <summary>
        /// Rejects a target that equals the source or whose parent equals the source. "en" against
        /// "en-GB" is rejected, while "en-GB" against "en" is not.
        /// </summary>
        private bool IsTargetLanguageValidForSourceLanguage(CultureInfo sourceLanguage, CultureInfo tgtLanguage)
        {
            return !sourceLanguage.Equals(tgtLanguage) && !sourceLanguage.Equals(tgtLanguage.Parent);
        }
        
        /// <summary>
        /// The flag wraps DoTranslateAsync so the error message stays hidden until the new attempt
        /// finishes.
        /// </summary>
        public async Task TranslateAsync()
        {
            if (IsFirstTranslationActive)
            {
                return;
            }

            try
            {
                IsNextTranslationActive = true;
                await DoTranslateAsync();
            }
            finally
            {
                IsNextTranslationActive = false;
            }
        }

        public void SendTargetLanguageDropDownOpenedStatistic()
        {
            PublishStatistic(QuickyTranslationStatistic.QuickyUsage.TargetLanguageDropDownOpened);
        }

        private async Task DoTranslateAsync()
        {
            // A repeated pick of the language that was already translated sends no request. The
            // reference comparison means only the same instance counts as a repeat.
            if (ReferenceEquals(lastTargetLanguage, TargetLanguage) || TargetLanguage == null)
            {
                return;
            }

            // Clears the old result and error first, so a failed request leaves neither stale text
            // nor a stale error on screen.
            translationResult = null;
            ErrorMessage = null;

            // Held so a language picked while the request runs is not recorded as translated.
            var requestedLanguage = TargetLanguage;
            try
            {
                translationResult = await quicky.TranslateAsync(requestedLanguage.CultureInfo);
                lastTargetLanguage = requestedLanguage;

                RaisePropertyChanged(nameof(Translation));
            }
            catch (DeepLQuickyTooLongSourceTextException)
            {
                // Pro limit: shown as a warning with no upgrade offer.
                ErrorMessage =
                    string.Format(CurrentTextsViewModel.CurrentTexts.instant_viewer_translate_limit, 
                        Models.Quicky.Constants.QuickyMaxSourceTextLengthProUser);
                ShowErrorMessageAsWarning = true;
                ShowUpgradeMessage = false;
            }
            catch (DeepLQuickyTooLongSourceTextForFreeUsersException)
            {
                // Free-user limit: shown as a warning together with the upgrade message.
                ErrorMessage =
                    string.Format(CurrentTextsViewModel.CurrentTexts.instant_viewer_translate_limit_free,
                        Models.Quicky.Constants.QuickyMaxSourceTextLengthFreeUser);
                ShowErrorMessageAsWarning = true;
                ShowUpgradeMessage = true;
            }
            catch (Exception)
            {
                // Any other failure shows the generic error. The warning and upgrade flags keep
                // their previous values.
                ErrorMessage = CurrentTextsViewModel.CurrentTexts.instant_viewer_translate_error;
            }
            // Runs after success and after every handled failure, so layout and resizing are
            // unlocked in both cases.
            RaisePropertyChanged(nameof(HasTranslation));
            IsFirstTranslationActive = false;
            MinHeight = 200;
            MaxHeight = double.PositiveInfinity;
            MaxWidth = double.PositiveInfinity;
            MinWidth = defaultMinWidth;
            // From here on, size changes from the view are saved as the user's preferred popup
            // size.
            userResizingModeActive = true;

            if (translationResult != null)
            {
                PublishStatistic(QuickyTranslationStatistic.QuickyUsage.TranslationResultReceived);
            }
        }
        
        /// <summary>
        /// Does nothing until a translation exists. Otherwise it copies the text with its language,
        /// shows a notification and records a statistic.
        /// </summary>
        private void DoCopy()
        {
            if (translationResult != null)
            {
                textWriter.WriteToClipboard(new TranslatedText(
                                                translationResult.TargetText,
                                                translationResult.TargetLanguage),
                                            null);
                
                eventPublisher.Publish(new Notification(CurrentTextsViewModel.CurrentTexts.instant_viewer_copy_success));
                PublishStatistic(QuickyTranslationStatistic.QuickyUsage.TranslationCopiedToClipboard);
            }
        }

        private void DoPaste(int sourceProcessId, string sourceApplication)
        {
            if (translationResult != null)
            {
                // Combines the source process, the window captured at open and the translated text
                // into the request that the writer uses to paste.
                var sourceShortcutText = shortcutTextFactory(sourceProcessId, sourceApplicationWindowHandle, translationResult.TargetText);
                var translationRequest = translationRequestFactory(sourceShortcutText);

                // A failed paste shows a notification and records no statistic.
                if (!textWriter.Paste(
                        new TranslatedText(
                            translationResult.TargetText,
                            translationResult.TargetLanguage),
                        translationRequest))
                {
                    eventPublisher.Publish(new Notification(
                                               CurrentTextsViewModel.CurrentTexts.instant_viewer_insert_failed));
                    return;
                }

                PublishStatistic(QuickyTranslationStatistic.QuickyUsage.TranslationPasted, sourceApplication);
            }
        }
        
        /// <summary>
        /// Silently skipped without a result or a target language. Width and height are the values
        /// last set by the view.
        /// </summary>
        private void PublishStatistic(QuickyTranslationStatistic.QuickyUsage usage, string sourceApplication = "")
        {
            if (translationResult != null && targetLanguage != null)
            {
                eventPublisher.Publish(new QuickyTranslationStatistic(
                    usage,
                    translationResult.SourceText.Length,
                    translationResult.SourceLanguage,
                    targetLanguage.CultureInfo,
                    sourceApplication,
                    width,
                    height));
            }
        }


        /// <summary>
        /// Sent unconditionally when the popup opens, before any translation.
        /// </summary>
        private void PublishOpenedStatistic(string? sourceApplication)
        {
            eventPublisher.Publish(new OpenedStatistic
                                   {
                                       Mode = OpenMode.Quicky,
                                       Process = sourceApplication
                                   }
            );
        }
    }
}
