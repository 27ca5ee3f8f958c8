/*
 * Message boxes and help for the program's windows. The help is an HTML file shipped beside the
 * executable, opened by the desktop's browser.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
    public static class Utilities
    {
        private const string HelpFileName = "CheckBatchFiles.html";

        /// <summary>
        /// Shows the exception's message. Safe to call from any thread: a call off the owner's
        /// thread is passed to it.
        /// </summary>
        public static void ShowExceptionMessage(IWin32Window owner, Exception ex)
        {
            Control control = owner as Control;
            if (control != null && control.InvokeRequired)
            {
                control.Invoke(new Action(() => ShowExceptionMessage(owner, ex)));
                return;
            }
            ShowMessage(owner, ex.Message, Caption(owner), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static DialogResult ShowMessage(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (owner == null)
            {
                return MessageBox.Show(text, caption, buttons, icon);
            }
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        /// <summary>
        /// Opens the help at its contents.
        /// </summary>
        public static void ShowHelpContents(IWin32Window owner)
        {
            OpenHelp(owner, string.Empty);
        }

        /// <summary>
        /// Opens the help at the given topic.
        /// </summary>
        public static void ShowHelpTopic(IWin32Window owner, int topicId)
        {
            OpenHelp(owner, "#" + topicId);
        }

        private static void OpenHelp(IWin32Window owner, string anchor)
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(Utilities).Assembly.Location), HelpFileName);
            try
            {
                if (!File.Exists(file))
                {
                    throw new FileNotFoundException("The help file '" + file + "' was not found.", file);
                }
                string url = new Uri(file).AbsoluteUri + anchor;
                // Elsewhere than on Windows the desktop's opener shows the page.
                Process.Start(Environment.OSVersion.Platform == PlatformID.Unix
                    ? new ProcessStartInfo("xdg-open", "\"" + url + "\"") { UseShellExecute = false }
                    : new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                ShowExceptionMessage(owner, ex);
            }
        }

        private static string Caption(IWin32Window owner)
        {
            Form form = owner as Form;
            return form != null && !string.IsNullOrEmpty(form.Text) ? form.Text : Application.ProductName;
        }
    }
}
