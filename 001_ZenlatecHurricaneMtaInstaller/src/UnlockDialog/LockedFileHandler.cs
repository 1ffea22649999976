using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NLog;

namespace Zenlatec.Hurricane.MtaInstaller.UnlockDialog
{
    /// <summary>
    /// Finds the processes that hold files open as loaded modules.
    /// </summary>
    public static class LockedFileHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The running processes that have any of the files loaded. Processes whose modules cannot
        /// be read are skipped.
        /// </summary>
        public static List<Process> GetProcessesUsingFiles(List<string> files)
        {
            var paths = files.Select(Path.GetFullPath).ToList();
            var result = new List<Process>();
            foreach (var process in Process.GetProcesses())
            {
                try
                {
                    if (process.Modules.Cast<ProcessModule>().Any(m =>
                        paths.Any(p => string.Equals(p, m.FileName, StringComparison.OrdinalIgnoreCase))))
                    {
                        result.Add(process);
                    }
                }
                catch (Exception e)
                {
                    Logger.Trace("Skipping process {0}: {1}", process.Id, e.Message);
                }
            }
            Logger.Debug("{0} processes hold {1}.", result.Count, string.Join(", ", paths));
            return result;
        }
    }
}
