using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Zenlatec.Hurricane.MtaInstaller.UnlockDialog;

namespace Zenlatec.Hurricane.Tests
{
    public class InstallerUtilsTests : IDisposable
    {
        /// <summary>
        /// A folder of its own for each test instance, so parallel or repeated runs do not share
        /// files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "installer-" + Guid.NewGuid().ToString("N"));
        private readonly string _source;
        private readonly string _dest;
        private readonly List<Task> _answers = new List<Task>();
        private volatile bool _done;

        public InstallerUtilsTests()
        {
            Directory.CreateDirectory(_dir);
            _source = Path.Combine(_dir, "source.txt");
            _dest = Path.Combine(_dir, "dest.txt");
            File.WriteAllText(_source, "new");
            // No quiet retries, so a failure goes straight to a dialog; Dispose restores the
            // settings.
            InstallerUtils.SetRetryConfig(0, 0);
        }

        public void Dispose()
        {
            InstallerUtils.ResetRetryConfig();
            // Stops any answer still waiting, then waits for all of them, so none outlives this
            // test and closes another test's dialog.
            _done = true;
            Task.WaitAll(_answers.ToArray());
        }

        /// <summary>
        /// Waits on another thread for the first dialog the action shows, runs before on it, and
        /// closes it with the answer. The task gives the dialog's type, or null when none showed; it
        /// ends once the dialog is gone, so that the next answer finds the next dialog.
        /// </summary>
        private Task<Type> Answer(DialogResult answer, Action before = null)
        {
            var task = Task.Run(() =>
            {
                // Polls every 50 ms for up to 20 seconds, or until the test ends.
                for (var waited = 0; waited < 20000 && !_done; waited += 50)
                {
                    // Only a visible form is answered; hidden forms are skipped.
                    var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible);
                    if (form != null)
                    {
                        before?.Invoke();
                        // Set on the form's own thread; setting DialogResult closes a modal form.
                        form.Invoke((Action)(() => form.DialogResult = answer));
                        // Waits up to 5 seconds for the form to go, so that the next Answer cannot
                        // find it again.
                        SpinWait.SpinUntil(() => !Application.OpenForms.Cast<Form>().Contains(form), 5000);
                        return form.GetType();
                    }
                    Thread.Sleep(50);
                }
                return null;
            });
            _answers.Add(task);
            return task;
        }

        [Fact]
        public void EachOperationSucceedsAndNothingToDoIsSuccess()
        {
            var folder = Path.Combine(_dir, "a");
            Assert.True(InstallerUtils.CreateDirectory(folder));
            // A folder that already exists is a success.
            Assert.True(InstallerUtils.CreateDirectory(folder));
            Assert.True(InstallerUtils.MoveDirectory(folder, folder + "b"));
            Assert.True(Directory.Exists(folder + "b"));
            File.WriteAllText(Path.Combine(folder + "b", "inside"), "");
            Assert.True(InstallerUtils.DeleteDirectory(folder + "b"));
            Assert.False(Directory.Exists(folder + "b"));
            // Deleting what is not there is a success, for folders as for files.
            Assert.True(InstallerUtils.DeleteDirectory(folder + "b"));

            Assert.True(InstallerUtils.CopyFile(_source, _dest));
            File.WriteAllText(_source, "newer");
            Assert.True(InstallerUtils.CopyFileWithOverwrite(_source, _dest));
            Assert.Equal("newer", File.ReadAllText(_dest));
            Assert.True(InstallerUtils.MoveFile(_source, _source + ".moved"));
            Assert.True(File.Exists(_source + ".moved"));
            Assert.True(InstallerUtils.DeleteFile(_dest));
            Assert.False(File.Exists(_dest));
            Assert.True(InstallerUtils.DeleteFile(_dest));
        }

        [Fact]
        public void AMissingSourceIsFalseWithoutAsking()
        {
            // Armed but never to be used: a missing source gives false without any dialog, and
            // Wait(1000) returning false shows none appeared.
            var dialog = Answer(DialogResult.Ignore);
            Assert.False(InstallerUtils.CopyFile(_source + ".missing", _dest));
            Assert.False(InstallerUtils.CopyFileWithOverwrite(_source + ".missing", _dest));
            Assert.False(InstallerUtils.MoveFile(_source + ".missing", _dest));
            Assert.False(InstallerUtils.MoveDirectory(_dir + ".missing", _dir + ".b"));
            Assert.False(dialog.Wait(1000));
        }

        [Fact]
        public void AFailureAsksAndAbortIgnoreAndRetryAreHonoured()
        {
            // The destination exists, so the plain copy fails and a dialog is shown.
            File.WriteAllText(_dest, "old");
            var dialog = Answer(DialogResult.Abort);
            Assert.False(InstallerUtils.CopyFile(_source, _dest));
            // No process holds the file, so the dialog shown is not the locked-file one.
            Assert.NotEqual(typeof(LockedFileDialog), dialog.Result);

            dialog = Answer(DialogResult.Ignore);
            // Ignore reports success though the old file stays.
            Assert.True(InstallerUtils.CopyFile(_source, _dest));
            Assert.NotNull(dialog.Result);
            Assert.Equal("old", File.ReadAllText(_dest));

            // The file is deleted before answering, so the retry finds no destination and copies.
            dialog = Answer(DialogResult.Retry, () => File.Delete(_dest));
            Assert.True(InstallerUtils.CopyFile(_source, _dest));
            Assert.NotNull(dialog.Result);
            Assert.Equal("new", File.ReadAllText(_dest));
        }

        [Fact]
        public void QuietRetriesComeBeforeAsking()
        {
            File.WriteAllText(_dest, "old");
            // Up to 20 quiet retries 50 ms apart, about a second, which is longer than the 200 ms
            // before the file is freed.
            InstallerUtils.SetRetryConfig(20, 50);
            var dialog = Answer(DialogResult.Abort);
            var unlock = Task.Run(() =>
            {
                Thread.Sleep(200);
                File.Delete(_dest);
            });
            Assert.True(InstallerUtils.CopyFile(_source, _dest));
            unlock.Wait();
            // The copy succeeded without any dialog.
            Assert.False(dialog.Wait(500));
        }

        [Fact]
        public void AFileHeldByARunningProcessShowsTheLockedFileDialog()
        {
            // The copy is run from the destination path, so that running process holds the file.
            File.Copy("/bin/sleep", _dest);
            using (var holder = Process.Start(_dest, "30"))
            {
                try
                {
                    // Gives the process time to start before the copy is tried.
                    Thread.Sleep(300);
                    var dialog = Answer(DialogResult.Abort);
                    Assert.False(InstallerUtils.CopyFile(_source, _dest));
                    Assert.NotNull(dialog.Result);
                    // The locked-file dialog is expected only when the OS major version is above
                    // 5.
                    Assert.Equal(Environment.OSVersion.Version.Major > 5, dialog.Result == typeof(LockedFileDialog));
                    Assert.Contains(holder.Id, LockedFileHandler.GetProcessesUsingFiles(new[] { _dest }.ToList()).Select(p => p.Id));
                }
                finally
                {
                    // Ends the holder, so the file is free once the test is over.
                    holder.Kill();
                }
            }
        }
    }
}
