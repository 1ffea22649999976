using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NLog;
using LogManager = NLog.LogManager;

namespace Zenlatec.Hurricane.MtaInstaller.UnlockDialog
{
    /// <summary>
    /// Static wrappers for the installer's file and folder operations. Each one retries quietly,
    /// then asks the user to abort, retry or ignore. It returns false only on abort or when a move
    /// or copy source is missing.
    /// </summary>
    public class InstallerUtils
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared by every call in the process. A SetRetryConfig change stays in force until
        /// ResetRetryConfig.
        /// </summary>
        private static int _maxRetry = DefaultMaxRetry;
        private static int _retryDelayMs = DefaultRetryDelayMs;

        private const int DefaultMaxRetry = 4;
        private const int DefaultRetryDelayMs = 500;

        /// <summary>
        /// max counts retries after the first attempt. With the defaults of 4 and 500 there are up
        /// to five attempts and about two seconds of sleeping before the user is asked. A max of
        /// zero or less allows a single attempt.
        /// </summary>
        public static void SetRetryConfig(int max, int msDelay)
        {
            _maxRetry = max;
            _retryDelayMs = msDelay;
        }

        public static void ResetRetryConfig()
        {
            _maxRetry = DefaultMaxRetry;
            _retryDelayMs = DefaultRetryDelayMs;
        }

        public static bool CreateDirectory(string path)
        {
            Logger.Trace("Attempting to create directory {0}.", path);
            var result = DoAction(FileSystemAction.CreateDirectory, path);
            if (result) Logger.Debug("Created directory {0}.", path);
            return result;
        }

        public static bool DeleteDirectory(string path)
        {
            Logger.Trace("Attempting to delete directory {0}.", path);
            var result = DoAction(FileSystemAction.DeleteDirectory, path);
            if (result) Logger.Debug("Deleted directory {0}.", path);
            return result;
        }

        public static bool MoveDirectory(string path, string dest)
        {
            Logger.Trace("Attempting to move directory {0} to {1}.", path, dest);
            var result = DoAction(FileSystemAction.MoveDirectory, path, dest);
            if (result) Logger.Debug("Moved directory {0} to {1}.", path, dest);
            return result;
        }

        public static bool CopyFile(string path, string dest)
        {
            Logger.Trace("Attempting to copy file {0} to {1}.", path, dest);
            var result = DoAction(FileSystemAction.CopyFile, path, dest);
            if (result) Logger.Debug("Copied file {0} to {1}.", path, dest);
            return result;
        }

        public static bool CopyFileWithOverwrite(string path, string dest)
        {
            Logger.Trace("Attempting to copy file {0} to {1}.", path, dest);
            var result = DoAction(FileSystemAction.CopyFileWithOverwrite, path, dest);
            if (result) Logger.Debug("Copied file {0} to {1}.", path, dest);
            return result;
        }

        public static bool MoveFile(string path, string dest)
        {
            Logger.Trace("Attempting to move file {0} to {1}.", path, dest);
            var result = DoAction(FileSystemAction.MoveFile, path, dest);
            if (result) Logger.Debug("Moved file {0} to {1}.", path, dest);
            return result;
        }

        public static bool DeleteFile(string path)
        {
            Logger.Trace("Attempting to delete file {0}.", path);
            var result = DoAction(FileSystemAction.DeleteFile, path);
            if (result) Logger.Debug("Deleted file {0}.", path);
            return result;
        }

        /// <summary>
        /// Returns true on success, on Ignore, or when there is nothing to do. Returns false on
        /// Abort or when a move or copy source does not exist. Loops until one of these outcomes.
        /// </summary>
        private static bool DoAction(FileSystemAction action, string path, string dest = "")
        {
            var result = false;
            var doLoop = true;
            switch (action)
            {
                case FileSystemAction.CreateDirectory:
                    //leave doLoop true if we need to create, otherwise result to true.
                    if (Directory.Exists(path))
                    {
                        result = true;
                        doLoop = false;
                    }
                    break;
                case FileSystemAction.DeleteDirectory:
                    if (!Directory.Exists(path))
                    {
                        result = true;
                        doLoop = false;
                    }
                    break;
                // A missing source returns false with no retry and no prompt.
                case FileSystemAction.MoveDirectory:
                    if (!Directory.Exists(path))
                    {
                        doLoop = false;
                    }
                    break;
                case FileSystemAction.CopyFile:
                case FileSystemAction.MoveFile:
                case FileSystemAction.CopyFileWithOverwrite:
                    if (!File.Exists(path))
                    {
                        doLoop = false;
                    }
                    break;
                case FileSystemAction.DeleteFile:
                    if (!File.Exists(path))
                    {
                        result = true;
                        doLoop = false;
                    }
                    break;
            }

            while (doLoop)
            {
                try
                {
                    var retrying = true;
                    var currRetry = 0;

                    while (retrying)
                    {
                        try
                        {
                            switch (action)
                            {
                                case FileSystemAction.CreateDirectory:
                                    Directory.CreateDirectory(path);
                                    break;
                                case FileSystemAction.DeleteDirectory:
                                    // Recursive, so the folder's contents are deleted with it.
                                    Directory.Delete(path, true);
                                    break;
                                case FileSystemAction.MoveDirectory:
                                    Directory.Move(path, dest);
                                    break;
                                case FileSystemAction.CopyFile:
                                    // Throws if dest already exists, which runs through the
                                    // retries and then reaches the user.
                                    File.Copy(path, dest);
                                    break;
                                case FileSystemAction.CopyFileWithOverwrite:
                                    File.Copy(path, dest, true);
                                    break;
                                case FileSystemAction.MoveFile:
                                    // Throws if dest already exists; there is no overwrite form of
                                    // this move.
                                    File.Move(path, dest);
                                    break;
                                case FileSystemAction.DeleteFile:
                                    File.Delete(path);
                                    break;
                            }
                            retrying = false;
                        }
                        catch (Exception)
                        {
                            Logger.Trace("Retrying action due to exception. Retry count is at {0} out of {1} maximum.", currRetry, _maxRetry);
                            // The count runs from 0 to _maxRetry, so the failure at the last count
                            // is rethrown to the outer handler.
                            if (currRetry >= _maxRetry)
                            {
                                throw;
                            }
                            currRetry++;
                            // Blocks the calling thread. On the UI thread the window stops
                            // responding for the delay.
                            Thread.Sleep(_retryDelayMs);
                        }
                    }
                    doLoop = false;
                    result = true;
                }
                catch (Exception e)
                {
                    Logger.Warn("Unable to perform filesystem action '{0}' due to exception.", action.ToString());
                    Logger.WarnException("Exception: ", e);

                    var filesToCheck = new List<string>();
                    // Directory actions and CopyFileWithOverwrite check no files for locks.
                    if (action.Equals(FileSystemAction.CopyFile) || action.Equals(FileSystemAction.MoveFile))
                    {
                        filesToCheck.Add(dest);
                    }

                    if (action.Equals(FileSystemAction.MoveFile) || action.Equals(FileSystemAction.DeleteFile))
                    {
                        filesToCheck.Add(path);
                    }

                    var dlgResult = DialogResult.OK;
                    var useMessageBox = true;
                    // A major version above 5 means Windows Vista or later. Older systems skip the
                    // lock lookup and always get the message box.
                    var lockedFilesEnsued = Environment.OSVersion.Version.Major > 5;

                    if (lockedFilesEnsued)
                    {
                        var processes = LockedFileHandler.GetProcessesUsingFiles(filesToCheck);
                        // If no process is found, the message box is shown instead.
                        if (processes.Count > 0)
                        {
                            using (var dialog = new LockedFileDialog(filesToCheck))
                                dlgResult = dialog.ShowDialog();
                            useMessageBox = false;
                        }
                    }

                    // useMessageBox alone decides here, because it stays true whenever the lock
                    // lookup is skipped or finds nothing.
                    if (!lockedFilesEnsued | useMessageBox)
                    {
                        var message = Environment.NewLine + "Exception: " + e.Message + Environment.NewLine;

                        switch (action)
                        {
                            case FileSystemAction.CreateDirectory:
                                message = "Unable to create directory: " + path + Environment.NewLine +
                                          "Please verify that you're running this installer with elevated privileges." +
                                          Environment.NewLine + message;
                                break;
                            case FileSystemAction.DeleteDirectory:
                                message = "Unable to delete directory: " + path + Environment.NewLine + message;
                                break;
                            case FileSystemAction.MoveDirectory:
                                message = "Unable to move directory: " + path + " to " + dest + Environment.NewLine + message;
                                break;
                            case FileSystemAction.CopyFile:
                            case FileSystemAction.CopyFileWithOverwrite:
                                message = "Unable to copy file: " + path + " to " + dest + Environment.NewLine + message;
                                break;
                            case FileSystemAction.MoveFile:
                                message = "Unable to move file: " + path + " to " + dest + Environment.NewLine + message;
                                break;
                            case FileSystemAction.DeleteFile:
                                message = "Unable to delete file: " + path + Environment.NewLine + message;
                                break;
                        }

                        Logger.Debug("Unsuccessful filesystem operation caused the following message to be shown: {0}", message);

                        dlgResult = MessageBox.Show(message, "Warning: Installation Paused", MessageBoxButtons.AbortRetryIgnore);
                    }


                    // Retry, and any result other than Abort or Ignore, leaves doLoop true. The
                    // action then runs again with its retry count back at zero.
                    switch (dlgResult)
                    {
                        case DialogResult.Retry:
                            Logger.Warn("Filesystem operation failed; user is attempting to retry operation.");
                            break;
                        case DialogResult.Abort:
                            Logger.Warn("Filesystem operation failed; installation aborted by user.");
                            doLoop = false;
                            result = false;
                            break;
                        case DialogResult.Ignore:
                            Logger.Warn("Filesystem operation failed; ignored by user.");
                            doLoop = false;
                            // The caller sees success even though the operation never completed.
                            result = true;
                            break;
                    }
                }
            }

            return result;
        }

        private enum FileSystemAction
        {
            CreateDirectory = 0,
            DeleteDirectory = 1,
            MoveDirectory = 2,
            CopyFile = 3,
            MoveFile = 4,
            DeleteFile = 5,
            CopyFileWithOverwrite = 6
        }
    }
}
