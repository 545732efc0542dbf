/*
 * Lets callers open the main window at a given page; Account is the only page.
 */
namespace DeepL.ViewModels.MainWindow.Display
{
    public enum MainWindowPage
    {
        Account
    }

    public interface IDisplayMainWindow
    {
        void DisplayWindow(MainWindowPage page);
    }
}
