namespace DeepL.ViewModels.Dialogs.Display
{
    public interface IDisplayExternalSites
    {
        /// <summary>
        /// Opens the Pro page; cta names where the user came from.
        /// </summary>
        void ShowProSite(string cta);
    }
}
