/*
 * Finds the name of a process by its id, and leaves the name empty when the process cannot be
 * found.
 */
using System;
using System.Diagnostics;

namespace DeepL.Utilities
{
    public class ProcessInfo
    {
        /// <summary>
        /// Empty when the process is no longer running.
        /// </summary>
        public string Name { get; } = string.Empty;

        public ProcessInfo(int processId)
        {
            try
            {
                // GetProcessById throws ArgumentException when no process has the id, and reading
                // the name of an exited process throws InvalidOperationException. Both leave Name
                // empty. The Process object is disposed on leaving the block.
                using var process = Process.GetProcessById(processId);
                Name = process.ProcessName;
            }
            catch (Exception e) when (e is ArgumentException or InvalidOperationException)
            {
            }
        }
    }
}
