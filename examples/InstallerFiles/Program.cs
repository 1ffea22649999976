using System;
using System.IO;
using Zenlatec.Hurricane.MtaInstaller.UnlockDialog;

namespace Zenlatec.Hurricane.Examples
{
    /// <summary>
    /// Creates a folder and copies a file into it the way the installer does. Run again, the copy
    /// fails (the file is there already) and the user is asked to abort, retry or ignore.
    /// </summary>
    public static class InstallerFiles
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: InstallerFiles.exe FOLDER FILE");
                return 2;
            }
            var dest = Path.Combine(args[0], Path.GetFileName(args[1]));
            Console.WriteLine("CreateDirectory({0}): {1}", args[0], InstallerUtils.CreateDirectory(args[0]));
            Console.WriteLine("CopyFile({0}, {1}): {2}", args[1], dest, InstallerUtils.CopyFile(args[1], dest));
            return 0;
        }
    }
}
