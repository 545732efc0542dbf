/*
 * Popup height and width that can be read and written.
 */
namespace DeepL.ViewModels.Quicky
{
    public interface IQuickySizeManager
    {
        double Height { get; set; }
        double Width { get; set; }
    }
}
