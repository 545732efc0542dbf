/*
 * Gives access to the current UI culture through an interface, so callers can be given another
 * implementation.
 */
using System.Globalization;

namespace DeepL.Utilities.Culture
{
    public interface ICurrentCultureInfo
    {
        CultureInfo CurrentCulture { get; }
    }

    internal class CurrentCultureInfo : ICurrentCultureInfo
    {
        /// <summary>
        /// The user's UI culture.
        /// </summary>
        public CultureInfo CurrentCulture => CultureInfo.CurrentUICulture;
    }
}
