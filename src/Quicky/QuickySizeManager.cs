/*
 * Keeps the quick-translate popup size in memory and saves it to user preferences on every change.
 * The constructor loads the saved width and height. Each setter then saves both dimensions
 * together, taking the other one from its current value. For example, setting Width to 500 saves
 * (500, current height).
 */
using DeepL.Models.OptionsHandling;
using DeepL.Utilities.Scheduling;

namespace DeepL.ViewModels.Quicky
{
#nullable enable
    class QuickySizeManager : IQuickySizeManager
    {
        private readonly IUserPreferencesHandling userPreferencesHandling;
        private double height;
        private double width;

        public double Height
        {
            get => height;
            set
            {
                height = value;
                userPreferencesHandling.SetQuickySize(Width, value);
            }
        }

        public double Width
        {
            get => width;
            set
            {
                width = value;
                userPreferencesHandling.SetQuickySize(value, Height);
            }
        }

        public QuickySizeManager(IUserPreferencesHandling userPreferencesHandling)
        {
            this.userPreferencesHandling = userPreferencesHandling;
            
            width = userPreferencesHandling.QuickyWidth;
            height = userPreferencesHandling.QuickyHeight;
        }
    }
}
