/*
 * Checks that the width and height set through QuickySizeManager reach the preferences file, by
 * reading them back through a second UserPreferencesHandling on the same path.
 */
using System.IO;
using DeepL.Models.OptionsHandling;
using DeepL.ViewModels.Quicky;
using Xunit;

namespace DeepL.Tests
{
    public class QuickySizeManagerTests
    {
        [Fact]
        public void SizeSetThroughTheManagerIsReadBackFromTheFile()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "preferences.json");
            var sizeManager = new QuickySizeManager(new UserPreferencesHandling(path));

            sizeManager.Width = 500;
            sizeManager.Height = 300;

            var reloaded = new UserPreferencesHandling(path);
            Assert.Equal((500d, 300d), (reloaded.QuickyWidth, reloaded.QuickyHeight));
        }
    }
}
