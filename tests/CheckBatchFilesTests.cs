/*
 * The CheckBatchFiles jobs, run through the results window as a user runs them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
    public class CheckBatchFilesTests : IDisposable
    {
        private readonly TestData m_data = new TestData();
        /// <summary>
        /// Set only by OpenResults; some tests never open or already close it, hence the checks in
        /// Dispose.
        /// </summary>
        private ResultsForm m_form;

        public void Dispose()
        {
            if (m_form != null && !m_form.IsDisposed)
            {
                m_form.Dispose();
            }
            m_data.Dispose();
        }

        private ResultsForm OpenResults(params string[] folders)
        {
            // The form is shown before anything else, so its commands and status label are live.
            m_form = new ResultsForm();
            m_form.Show();
            // Folders are put straight into the private list the check reads, skipping the folder
            // dialog.
            Ui.Field<List<string>>(m_form, "m_folders").AddRange(folders);
            return m_form;
        }

        private string Status
        {
            // Polled for "done" or the abort message to tell when a check has ended.
            get { return Ui.Field<ToolStripStatusLabel>(m_form, "m_toolStripStatusLabel").Text; }
        }

        private CheckResultsDataSet.BatchFilesDataTable Rows
        {
            // One row per reported file or folder; tests read its columns by name.
            get { return Ui.Field<CheckResultsDataSet>(m_form, "m_dataset").BatchFiles; }
        }

        private void RunCheck()
        {
            // Start returns before the check ends (StopCheck relies on that), so the status is
            // pumped until it reads "done"; a timeout reports the last status.
            Ui.Command(m_form, "Start");
            Assert.True(Ui.PumpUntil(() => Status == "done"), "the check did not finish: " + Status);
        }

        private System.Data.DataRow Row(string relative)
        {
            // Single quotes are doubled because the path sits in a quoted literal of the filter;
            // Single fails on zero or several rows, so a path reported twice fails the test.
            return Rows.Select("FilePath='" + Path.Combine(m_data.Root, relative).Replace("'", "''") + "'").Single();
        }

        private static void RunProgram(params string[] args)
        {
            Type program = typeof(ResultsForm).Assembly.GetType("Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Program");
            // Main is non-public and static; the args array is wrapped in an object[] so it is
            // passed as one string[] argument.
            program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }

        [Fact]
        public void Start_OpensResultsWindowInTheCultureOfTheSwitch()
        {
            CultureInfo shown = null;
            string status = null;
            // The handler passes on any other window and closes the results window once it has
            // recorded what it showed.
            using (Ui.Answer(form =>
            {
                if (!(form is ResultsForm)) return false;
                shown = Thread.CurrentThread.CurrentUICulture;
                status = Ui.Field<ToolStripStatusLabel>(form, "m_toolStripStatusLabelTotal").Text;
                form.Close();
                return true;
            }))
            {
                RunProgram("/culture:de-DE");
            }
            // Main set this thread's cultures; they are reset so later tests do not run in German.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            Assert.Equal("de-DE", shown.Name);
            // No folders were given, so the total count is zero.
            Assert.Equal("Total: 0", status);
        }

        [Theory]
        [InlineData("/culture:xx-nowhere", "xx-nowhere")]
        [InlineData("/colour:red", "Unknown switch")]
        [InlineData("/culture", "needs a value")]
        public void Start_WithABadCommandLine_ShowsTheErrorAndOpensNoWindow(string arg, string expected)
        {
            List<string> shown = new List<string>();
            using (Ui.Answer(form =>
            {
                // Every window is recorded and closed, so the test can count all that appeared.
                shown.Add(form.GetType().Name + ": " + Ui.TextOf(form));
                form.Close();
                return true;
            }))
            {
                RunProgram(arg);
                // The condition never holds, so this pumps for the whole wait and a late second
                // window would still be counted.
                Ui.PumpUntil(() => false, 300);
            }
            // Exactly one window, a message box, must appear and no results window.
            Assert.Single(shown);
            Assert.StartsWith("MessageBoxForm: ", shown[0]);
            Assert.Contains(expected, shown[0]);
        }

        [Fact]
        public void OpenFolders_AddsEachFolderOnceRemovesAndKeepsTheListOnCancel()
        {
            // Creating a/b makes folder, the parent "a", exist with a subfolder; the window's list
            // starts with its path upper-cased.
            string folder = Directory.CreateDirectory(m_data.PathOf("a/b")).Parent.FullName;
            OpenResults(folder.ToUpperInvariant());
            CheckBatchFiles.Properties.Settings.Default.LastFolder = folder;
            List<string> folders = Ui.Field<List<string>>(m_form, "m_folders");
            int listed = -1;

            Func<Form, bool> add = form => form is SelectFolders && Click(form, "&Add...");
            Func<Form, bool> browse = form => form.Text == "Browse For Folder" && Click(form, "OK");
            using (Ui.Answer(add, browse, form =>
            {
                if (!(form is SelectFolders)) return false;
                listed = ((SelectFolders)form).GetSelectedFolders().Length;
                ListBox list = Ui.Find<ListBox>(form, l => true);
                list.SelectedIndex = 0;
                return Click(form, "&Remove") && Click(form, "OK");
            }))
            {
                Ui.Command(m_form, "OpenFolders");
            }
            // After Add and Browse the dialog lists a single folder.
            Assert.Equal(1, listed);
            Assert.Empty(folders);

            using (Ui.Answer(add, browse, form => form is SelectFolders && Click(form, "OK")))
            {
                Ui.Command(m_form, "OpenFolders");
            }
            Assert.Equal(new[] { folder }, folders);

            // The non-short-circuit | clicks Cancel even after Remove; Cancel discards the
            // removal, so the list keeps its folder.
            using (Ui.Answer(form => form is SelectFolders && Click(form, "&Remove") | Click(form, "Cancel")))
            {
                Ui.Command(m_form, "OpenFolders");
            }
            Assert.Equal(new[] { folder }, folders);
        }

        private static bool Click(Form form, string text)
        {
            Button button = Ui.Find<Button>(form, b => b.Text == text);
            Ui.Click(button);
            // Always true, so a click can end a handler's && chain.
            return true;
        }

        [Fact]
        public void StartCheck_ReportsEveryBatchReportAndDataFolderOnce()
        {
            // Run1 is consistent: batch, audit trail naming its hash.
            string hash = m_data.WriteBatch("Run1.batch.xml", auditTrail: true);
            m_data.WriteAuditTrail("Run1.audit.xml", hash);
            m_data.WriteBatch("Run2.batch.xml");
            // Run2 is changed after its hash was written.
            File.AppendAllText(m_data.PathOf("Run2.batch.xml"), "<!-- changed -->");
            // Run3 claims an audit trail that is never written.
            m_data.WriteBatch("Run3.batch.xml", auditTrail: true);
            string hash4 = m_data.WriteBatch("Run4.batch.xml", auditTrail: true);
            m_data.WriteAuditTrail("Run4.audit.xml", hash4);
            // Run4's audit trail is changed after it was written.
            File.AppendAllText(m_data.PathOf("Run4.audit.xml"), " ");
            m_data.WriteBatch("Run5.batch.xml", auditTrail: true);
            // Run5's audit trail carries Run1's hash.
            m_data.WriteAuditTrail("Run5.audit.xml", hash);
            m_data.WriteBinaryBatch("QuantResults/Run6.batch.bin", 7, "2025-01-02T03:04:05");
            string report = m_data.WriteBatch("QuantReportResults.xml", auditTrail: true);
            // The report's audit trail holds the report's hash, with its own hash stored in the
            // hashCode attribute.
            m_data.WriteHashed("QuantReportAuditTrail.xml", "<QuantAuditTrail hashCode=\"\" reportResultHashCode=\"" + report + "\"/>", "hashCode");
            m_data.WriteBatch("QuantReportResults.de.xml");
            m_data.WriteDataFolder("Sample1.d", null);
            // Sample2 sits in a subfolder and is written unsigned.
            m_data.WriteDataFolder("deep/Sample2.d", null, signed: false);
            m_data.WriteDataFolder("Method.m", "info.xml");
            m_data.WriteDataFolder("Study.s", null);
            m_data.WriteBatch("deep/Run7.batch.xml");

            // The root is listed twice; the counts below show each item is still reported once.
            OpenResults(m_data.Root, m_data.Root);
            RunCheck();

            // 13 rows: Run1 to Run7, the two report files and the four data folders; audit trail
            // files get no row of their own.
            Assert.Equal(13, Rows.Rows.Count);
            // The five errors are Run2 to Run5 and Sample2; on failure the message lists the rows
            // in error with their messages.
            Assert.True("Errors: 5" == Ui.Field<ToolStripStatusLabel>(m_form, "m_toolStripStatusLabelErrors").Text, string.Join("\n", Rows.Select("Error=True").Select(r => r["FilePath"] + " " + r["Messages"])));
            System.Data.DataRow run1 = Row("Run1.batch.xml");
            // Run1 is valid in hash and audit trail, with data version 3 and no messages.
            Assert.Equal(new object[] { false, "Batch", true, true, 3, new DateTime(2026, 3, 4, 5, 6, 7), DBNull.Value },
                         new[] { run1["Error"], run1["FileType"], run1["HashCodeValid"], run1["AuditTrailValid"], run1["DataVersion"], run1["AnalysisTimestamp"], run1["Messages"] });
            Assert.Equal(File.GetLastWriteTime(m_data.PathOf("Run1.batch.xml")), run1["LastWrittenTime"]);
            Assert.Equal("Computed Hash does not agree with stored Hash.", Row("Run2.batch.xml")["Messages"]);
            Assert.Equal("Audit trail file does not exist.", Row("Run3.batch.xml")["Messages"]);
            Assert.Equal("Audit trail file content not consistent with computed hash.", Row("Run4.batch.xml")["Messages"]);
            Assert.Equal("The hash verification of the Batch failed because the AuditTrail has been changed.", Row("Run5.batch.xml")["Messages"]);
            System.Data.DataRow run6 = Row("QuantResults/Run6.batch.bin");
            // The binary batch reports its version and timestamp; its hash validity stays empty.
            Assert.Equal(new object[] { false, 7, new DateTime(2025, 1, 2, 3, 4, 5), DBNull.Value }, new[] { run6["Error"], run6["DataVersion"], run6["AnalysisTimestamp"], run6["HashCodeValid"] });
            Assert.Equal(new object[] { "ReportResult", true }, new[] { Row("QuantReportResults.xml")["FileType"], Row("QuantReportResults.xml")["AuditTrailValid"] });
            Assert.Equal("ReportResult", Row("QuantReportResults.de.xml")["FileType"]);
            Assert.Equal(new object[] { "Sample", true, false }, new[] { Row("Sample1.d")["FileType"], Row("Sample1.d")["HashCodeValid"], Row("Sample1.d")["Error"] });
            Assert.Equal(new object[] { false, "Computed Hash does not agree with stored Hash." }, new[] { Row("deep/Sample2.d")["HashCodeValid"], Row("deep/Sample2.d")["Messages"] });
            Assert.Equal("AcqMethod", Row("Method.m")["FileType"]);
            Assert.Equal("Study", Row("Study.s")["FileType"]);
            // Run7 in a subfolder, written without an audit trail, is no error.
            Assert.Equal(false, Row("deep/Run7.batch.xml")["Error"]);
        }

        [Fact]
        public void StopCheck_EndsTheCheckWithTheAbortMessage()
        {
            // Twenty batches make the check long enough for Stop to land before it ends.
            for (int i = 0; i < 20; i++)
            {
                m_data.WriteBatch("Run" + i + ".batch.xml");
            }
            OpenResults(m_data.Root);
            Ui.Command(m_form, "Start");
            Ui.Command(m_form, "Stop");
            Assert.True(Ui.PumpUntil(() => Status == "operation was aborted by the user."), Status);
            // Fewer than twenty rows shows the check stopped early.
            Assert.True(Rows.Rows.Count < 20);
        }

        [Fact]
        public void ErrorsOnlySelectAllAndCopy_WorkOnTheGrid()
        {
            m_data.WriteBatch("Good.batch.xml");
            m_data.WriteBatch("Bad.batch.xml");
            // A trailing space breaks Bad's stored hash.
            File.AppendAllText(m_data.PathOf("Bad.batch.xml"), " ");
            OpenResults(m_data.Root);
            RunCheck();
            DataGridView grid = Ui.Field<DataGridView>(m_form, "m_dataGridView");

            Ui.Command(m_form, "ErrorsOnly");
            // Only the row in error is left visible.
            Assert.Equal(1, grid.Rows.Count);
            Ui.Command(m_form, "SelectAll");
            // Nine cells: the nine columns of that one row, as in the export headers.
            Assert.Equal(9, grid.SelectedCells.Count);
            Ui.Command(m_form, "Copy");
            Assert.Contains(m_data.PathOf("Bad.batch.xml"), Clipboard.GetText());
            // Copy takes only the visible row.
            Assert.DoesNotContain("Good", Clipboard.GetText());

            // ErrorsOnly toggles: a second use shows both rows again.
            Ui.Command(m_form, "ErrorsOnly");
            Assert.Equal(2, grid.Rows.Count);
        }

        [Theory]
        [InlineData(0, "csv", "Error,File Path,File Type,Hash Code Valid,AuditTrail Valid,Data Version,Analysis Timestamp,Last Written Time,Messages")]
        [InlineData(1, "txt", "Error\tFile Path\tFile Type\tHash Code Valid\tAuditTrail Valid\tData Version\tAnalysis Timestamp\tLast Written Time\tMessages")]
        [InlineData(2, "xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><CheckBatchFiles><BatchFile><Error>false</Error><FilePath>")]
        public void Export_WritesTheResultsInTheChosenFormat(int filterIndex, string extension, string start)
        {
            m_data.WriteBatch("Run1.batch.xml");
            OpenResults(m_data.Root);
            RunCheck();
            string file = Path.Combine(m_data.Root, "export." + extension);
            using (Ui.Answer(form =>
            {
                if (form.Text != "Save As") return false;
                List<ComboBox> boxes = new List<ComboBox>();
                Ui.Find<ComboBox>(form, box => { boxes.Add(box); return false; });
                // The combo box with three items is the file-type filter (csv, txt, xml); the
                // other is the file name box.
                boxes.Single(box => box.GetType() == typeof(ComboBox) && box.Items.Count == 3).SelectedIndex = filterIndex;
                boxes.Single(box => box.GetType() == typeof(ComboBox) && box.Items.Count != 3).Text = file;
                return Click(form, "Save");
            }))
            {
                Ui.Command(m_form, "Export");
            }
            string[] lines = File.ReadAllLines(file);
            // Lines are joined first because the XML may span several lines.
            Assert.StartsWith(start, string.Join("", lines));
            Assert.Contains(m_data.PathOf("Run1.batch.xml"), lines.Last());
            if (extension != "xml")
            {
                // CSV and text hold the header and Run1's one row.
                Assert.Equal(2, lines.Length);
            }
        }

        [Fact]
        public void PrintPreview_ShowsThePagesOfTheGrid()
        {
            m_data.WriteBatch("Run1.batch.xml");
            OpenResults(m_data.Root);
            RunCheck();
            System.Drawing.Bitmap page = PreviewPage(out int pages);
            Assert.Equal(1, pages);
            // The cells' borders are drawn in gray: none without columns to print.
            int y = Enumerable.Range(0, page.Height).FirstOrDefault(row => page.GetPixel(page.Width / 2, row).ToArgb() == System.Drawing.Color.Gray.ToArgb());
            // FirstOrDefault gives 0 when no gray pixel exists, so the lower bound of 1 fails a
            // page without borders.
            Assert.InRange(y, 1, page.Height / 4);
            // The header's text inside them, in black.
            Assert.Contains(Enumerable.Range(y, 20).SelectMany(row => Enumerable.Range(0, page.Width).Select(x => page.GetPixel(x, row))), pixel => pixel.R < 100);
        }

        /// <summary>
        /// The first page that Print Preview shows, and the number of its pages.
        /// </summary>
        private System.Drawing.Bitmap PreviewPage(out int count)
        {
            System.Drawing.Bitmap page = null;
            int pages = 0;
            using (Ui.Answer(form =>
            {
                PrintPreviewDialog dialog = form as PrintPreviewDialog;
                if (dialog == null) return false;
                // Until the control's page list is filled the handler declines, leaving the dialog
                // open.
                System.Drawing.Printing.PreviewPageInfo[] infos = Ui.Field<System.Drawing.Printing.PreviewPageInfo[]>(dialog.PrintPreviewControl, "page_infos");
                if (infos == null) return false;
                pages = infos.Length;
                // The first page image is copied before the dialog is closed.
                page = new System.Drawing.Bitmap(infos[0].Image);
                form.Close();
                return true;
            }))
            {
                Ui.Command(m_form, "PrintPreview");
            }
            count = pages;
            return page;
        }

        [Fact]
        public void Print_SendsTheGridToThePrinterChosenInThePrintDialog()
        {
            m_data.WriteBatch("Run1.batch.xml");
            OpenResults(m_data.Root);
            RunCheck();
            // The File Path column fitted to the path, as a double click on its divider does.
            Ui.Field<DataGridView>(m_form, "m_dataGridView").AutoResizeColumn(1);
            // The printed output is looked for as a new file in the PDF folder of the user's home.
            string pdfs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            int before = Directory.Exists(pdfs) ? Directory.GetFiles(pdfs).Length : 0;
            using (Ui.Answer(form => form.Text == "Print" && Click(form, "OK")))
            {
                Ui.Command(m_form, "Print");
            }
            string text = "";
            // Waits up to 20000 for a new PDF whose text shows Run1's analysis timestamp; the text
            // last read is kept for the failure message.
            Assert.True(Ui.PumpUntil(() => Directory.Exists(pdfs) && Directory.GetFiles(pdfs).Length > before
                                           && (text = PdfText(new DirectoryInfo(pdfs).GetFiles().OrderBy(file => file.LastWriteTimeUtc).Last().FullName)).Contains("03/04/2026"), 20000), text);
            // The header row, and the row of Run1.batch.xml: its analysis timestamp above, its whole
            // path (over 50 characters) here. pdftotext reads the font's "ff" ligature as one unknown
            // character.
            Assert.Contains("FilePath", text.Replace(" ", ""));
            // Spaces are removed because pdftotext may break words; each "ff" becomes a regex "."
            // to match the ligature character.
            Assert.Matches(System.Text.RegularExpressions.Regex.Escape(Path.Combine(m_data.Root, "Run1.batch.xml")).Replace("ff", "."), text.Replace(" ", ""));
        }

        private static string PdfText(string pdf)
        {
            // The "-" argument makes pdftotext write the text to standard output.
            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
            using (System.Diagnostics.Process pdftotext = System.Diagnostics.Process.Start(info))
            {
                // Output is read to the end before waiting, so the process cannot stall on a full
                // pipe.
                string text = pdftotext.StandardOutput.ReadToEnd();
                pdftotext.WaitForExit();
                return text;
            }
        }

        [Fact]
        public void PageSetup_SettingsAreUsedWhenPrinting()
        {
            m_data.WriteBatch("Run1.batch.xml");
            OpenResults(m_data.Root);
            RunCheck();
            using (Ui.Answer(form =>
            {
                if (form.Text != "Page Setup") return false;
                // Landscape is chosen by the radio button's name, not its label.
                Ui.Find<RadioButton>(form, r => r.Name == "radio_landscape").Checked = true;
                return Click(form, "OK");
            }))
            {
                Ui.Command(m_form, "PageSetup");
            }
            System.Drawing.Size page = PreviewPage(out _).Size;
            // A landscape preview page is wider than tall.
            Assert.True(page.Width > page.Height, page.ToString());
        }

        [Fact]
        public void About_ShowsTheProgramAndVersion()
        {
            OpenResults();
            string text = null;
            using (Ui.Answer(form =>
            {
                if (!(form is Dialogs.AboutBoxDialog)) return false;
                // The first label found holds the program's name and version.
                text = Ui.Find<Label>(form, l => true).Text;
                return Click(form, "OK");
            }))
            {
                Ui.Command(m_form, "About");
            }
            Assert.StartsWith("CheckBatchFiles" + Environment.NewLine + "Version 1.0.0.0", text);
        }

        [Fact]
        public void Help_OpensTheHelpFileAtTheFormsTopic()
        {
            string bin = Directory.CreateDirectory(m_data.PathOf("bin/x")).Parent.FullName;
            string log = m_data.PathOf("opened.txt");
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + log + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // The script's folder is put first on PATH so the program's help opener finds it
            // before any real one.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                OpenResults();
                using (Ui.Answer(form => form.GetType().Name == "MessageBoxForm" && Click(form, "OK")))
                {
                    Ui.Command(m_form, "Help");
                    // The message box is answered OK; the wait ends once two lines are logged.
                    Assert.True(Ui.PumpUntil(() => File.Exists(log) && File.ReadAllLines(log).Length == 2, 10000));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
            // The two openers run at once, so their lines come in either order.
            string[] opened = File.ReadAllLines(log);
            // Sorting ordinally puts the bare file name before the one with a topic anchor.
            Array.Sort(opened, StringComparer.Ordinal);
            Assert.EndsWith("/CheckBatchFiles.html", opened[0]);
            Assert.EndsWith("/CheckBatchFiles.html#5202", opened[1]);
        }

        [Fact]
        public void Exit_WhileACheckRunsAsksToConfirm()
        {
            // Three hundred batches keep the check running while Exit is tried.
            for (int i = 0; i < 300; i++)
            {
                m_data.WriteBatch("Run" + i + ".batch.xml");
            }
            OpenResults(m_data.Root);
            List<string> asked = new List<string>();
            // Each answer records the message box's text and clicks the given button, passing on
            // other windows.
            Func<Form, bool> answer(string button) => form =>
            {
                if (form.GetType().Name != "MessageBoxForm") return false;
                asked.Add(Ui.TextOf(form));
                return Click(form, button);
            };
            Ui.Command(m_form, "Start");
            using (Ui.Answer(answer("No")))
            {
                Ui.Command(m_form, "Exit");
            }
            // Answering No keeps the window open and lets the check run on to "done".
            Assert.True(m_form.Visible);
            Assert.True(Ui.PumpUntil(() => Status == "done"));
            // A second check is started so the second Exit also meets a running check.
            Ui.Command(m_form, "Start");
            using (Ui.Answer(answer("Yes")))
            {
                Ui.Command(m_form, "Exit");
            }
            // Answering Yes ends the check and hides the window.
            Assert.False(m_form.Visible);
            // Both Exits asked the same confirmation.
            Assert.Equal(new[] { "Confirm operation abort.", "Confirm operation abort." }, asked);
        }
    }
}
