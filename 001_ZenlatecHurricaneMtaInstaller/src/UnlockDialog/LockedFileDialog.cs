using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NLog;

namespace Zenlatec.Hurricane.MtaInstaller.UnlockDialog
{
    /// <summary>
    /// Lists the files that running processes hold, with those processes, and asks the user to
    /// abort, retry or ignore.
    /// </summary>
    public class LockedFileDialog : Form
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Builds the dialog for the files; each is listed with the processes (name and id) holding it.
        /// </summary>
        public LockedFileDialog(List<string> files)
        {
            // Setting Text replaces any inherited title. The fixed border with no minimize or
            // maximize box keeps the 560 by 300 layout below as it was placed.
            Text = "Warning: Installation Paused";
            ClientSize = new Size(560, 300);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;

            var label = new Label
            {
                Text = "These files are in use. Close the programs that hold them, then choose Retry.",
                Location = new Point(12, 12),
                Size = new Size(536, 20)
            };
            var list = new ListBox { Location = new Point(12, 40), Size = new Size(536, 210) };
            foreach (var file in files)
            {
                // Each file is asked about on its own, so the processes under a file are those
                // that hold it. A process holding several files is listed under each one.
                var processes = LockedFileHandler.GetProcessesUsingFiles(new List<string> { file });
                if (processes.Count == 0)
                {
                    // A file that no process holds any more is left out of the list.
                    continue;
                }
                list.Items.Add(file);
                foreach (var process in processes)
                {
                    list.Items.Add("    " + process.ProcessName + " (" + process.Id + ")");
                }
            }
            // ListBox items are a non-generic collection, so they are cast before joining.
            Logger.Debug("Locked files: {0}", string.Join("; ", list.Items.Cast<object>()));

            Controls.Add(label);
            Controls.Add(list);
            var x = 310;
            foreach (var result in new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore })
            {
                // Each button's DialogResult closes a modal dialog with that result when clicked.
                Controls.Add(new Button { Text = result.ToString(), DialogResult = result, Location = new Point(x, 262), Size = new Size(75, 26) });
                // Buttons are 75 wide with a 6 gap, so they sit at x 310, 391 and 472. The last
                // ends at 547, inside the 560 width.
                x += 81;
            }
        }
    }
}
