/*
 * Writes warnings to standard error, with the prefix "warning: ".
 */
using System;
using System.Text.RegularExpressions;

namespace DeepL.Utilities.Logging
{
    public interface ILogger
    {
        void Warning(string messageTemplate, params object[] values);
    }

    internal class Logger : ILogger
    {
        public void Warning(string messageTemplate, params object[] values)
        {
            // Fills the template's named holes ("{Exception}") with the values in their order.
            var index = 0;
            // "Failed: {Exception}" with one value e becomes "Failed: " followed by e.ToString().
            // Holes beyond the number of values stay as written, and extra values are dropped.
            var message = Regex.Replace(messageTemplate, @"\{\w+\}",
                                        hole => index < values.Length ? $"{values[index++]}" : hole.Value);
            Console.Error.WriteLine($"warning: {message}");
        }
    }
}
