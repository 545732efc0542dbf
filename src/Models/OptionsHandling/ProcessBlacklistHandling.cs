/*
 * Decides whether a process is excluded, by looking up its name in the blacklist stored in the
 * user preferences.
 */
using System;
using System.Linq;
using DeepL.Utilities;

namespace DeepL.Models.OptionsHandling
{
    public interface IProcessBlacklistHandling
    {
        bool IsProcessBlacklisted(ProcessInfo processInfo);
    }

    internal class ProcessBlacklistHandling : IProcessBlacklistHandling
    {
        private readonly IUserPreferencesHandling userPreferencesHandling;

        public ProcessBlacklistHandling(IUserPreferencesHandling userPreferencesHandling)
        {
            this.userPreferencesHandling = userPreferencesHandling;
        }

        /// <summary>
        /// Reads the list from the preferences on every call and ignores case: "Notepad" in the
        /// list matches a process named "notepad".
        /// </summary>
        public bool IsProcessBlacklisted(ProcessInfo processInfo) =>
            userPreferencesHandling.BlacklistedProcesses.Contains(processInfo.Name, StringComparer.OrdinalIgnoreCase);
    }
}
