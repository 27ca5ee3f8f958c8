/*
 * Shows a window where the user picks folders, checks the files in them on a background thread,
 * and lists one grid row per checked file. Start queues WorkerThread on the thread pool.
 * CheckFolders then runs one DirectoryChecker per folder, and every checker shares a dictionary of
 * checked files and the abort event. Checker events are passed to the UI thread with BeginInvoke:
 * a row is added when a file check starts and filled in, found by file path, when it completes.
 * Two manual-reset events hold the run state: m_evtDone is set while idle, and m_evtAbort is set
 * to request a stop. Menu and toolbar items are dispatched and enabled by their Tag strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Dialogs;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles
{
    /// <summary>
    /// Form that displays the file check results.
    /// </summary>
    public class ResultsForm : Form
    {
        /// <summary>
        /// Folders to be searched.
        /// </summary>
        private List<string> m_folders;

        /// <summary>
        /// Determines recursive search
        /// </summary>
        private bool m_recursive = true;

        /// <summary>
        /// Signals that the user wants to abort the thread processing.
        /// </summary>
        private System.Threading.ManualResetEvent m_evtAbort;

        /// <summary>
        /// Signals that the thread processing is done.
        /// </summary>
        private System.Threading.ManualResetEvent m_evtDone;

        /// <summary>
        /// Determines whether Picard Sample Files should be checked
        /// </summary>
        private bool m_checkPicardSamples = true;

        /// <summary>
        /// Determines whether Picard Method Files should be checked
        /// </summary>
        private bool m_checkPicardMethods = true;

        /// <summary>
        /// Designer container; m_bindingSource is created with it, so disposing it in Dispose also
        /// disposes the binding source.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.StatusStrip m_statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel m_toolStripStatusLabel;
        private System.Windows.Forms.MenuStrip m_menuStrip;
        private System.Windows.Forms.ToolStripSeparator separator2;
        private System.Windows.Forms.ToolStrip m_toolStrip;
        private System.Windows.Forms.DataGridView m_dataGridView;
        /// <summary>
        /// Its BatchFiles table is the single store of results, bound to the grid through
        /// m_bindingSource. Rows are only added or changed inside BeginInvoke callbacks on the UI
        /// thread, and Start clears the table before each run.
        /// </summary>
        private CheckResultsDataSet m_dataset;
        private System.Windows.Forms.ToolStripStatusLabel m_toolStripStatusLabelTotal;
        private System.Windows.Forms.ToolStripStatusLabel m_toolStripStatusLabelErrors;
        /// <summary>
        /// Its Filter is toggled between null and "Error=True" by the ErrorsOnly command, and a
        /// non-empty Filter is what shows that command as checked.
        /// </summary>
        private System.Windows.Forms.BindingSource m_bindingSource;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.DataGridViewCheckBoxColumn errorDataGridViewCheckBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn filePathDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn fileTypeDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn hashCodeValidDataGridViewCheckBoxColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn auditTrailValidDataGridViewCheckBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataVersionDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn analysisTimeStampDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn lastWrittenTimeDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn messagesDataGridViewTextBoxColumn;

        /// <summary>
        /// Constructor
        /// </summary>
        public ResultsForm()
        {
            // Must run first, because it creates the dataset, grid and status labels that the rest
            // of the form uses.
            InitializeComponent();

            Icon = Properties.Resources.CheckData;

            // Set application idle event handler.
            Application.Idle += this.OnApplicationIdle;

            // Starts empty, so the Start command stays disabled until OpenFolders supplies at
            // least one folder.
            m_folders = new List<string>();

            // These objects are required for the check and get process started.
            this.m_evtAbort = new System.Threading.ManualResetEvent(false);
            // Done starts signaled, meaning idle: IsAnalysing, Start, OpenFolders and OnClosing
            // all read a set event as "no check running". Abort starts unset so the first run is
            // not stopped at once.
            this.m_evtDone = new System.Threading.ManualResetEvent(true);
        }

        /// <summary>
        /// Called when the form is loaded.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Fills the total and error labels with zero counts before any run has added rows.
            UpdateStatusTools();
        }

        /// <summary>
        /// This method is called when the user wants to close the form.
        /// </summary>
        /// <param name="e">Cancel event allows prevention of form closure.</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // A zero timeout only polls the event; false means the worker has not yet signaled
            // completion, so closing needs confirmation and a Stop first.
            if (!m_evtDone.WaitOne(0, false))
            {
                // If we are checking files, the user has to confirm that he
                // wants to stop before he' is permitted to close the window.

                // ReSharper disable put_LocalizableElement
                DialogResult confirm = Utilities.ShowMessage(
                    this,
                    Properties.Resources.Prompt_AbortAndClose,
                    Text,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                // ReSharper restore put_LocalizableElement

                if (confirm == DialogResult.Yes)
                    Stop();
                else
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Called when help request.
        /// </summary>
        /// <param name="hevent"></param>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            base.OnHelpRequested(hevent);
            ShowHelp();
        }

        /// <summary>
        /// Launch help.
        /// </summary>
        private void ShowHelp()
        {
            Utilities.ShowHelpContents(this);
            // Opens the help contents and then the topic with this id.
            Utilities.ShowHelpTopic(this, 5202);
        }

        /// <summary>
        /// Thread function that can be used as a thread function perform file check.
        /// </summary>
        /// <param name="status">Status object required by the ThreadPool.</param>
        private void WorkerThread(object status)
        {
            // Runs on a thread-pool thread queued by Start; the status argument is not used.
            try
            {
                CheckFolders();
            }
            finally
            {
                // Setting Done in finally means the run always ends as finished, even if
                // CheckFolders throws; otherwise Stop would wait forever on its untimed WaitOne
                // and IsAnalysing would stay true, keeping Start disabled.
                m_evtDone.Set();
            }
        }

        /// <summary>
        /// Does the file checking work.
        /// </summary>
        private void CheckFolders()
        {
            // In order to avoid checking the same file twice, some files
            // have several dependent files. Our object is to check all necessary
            // files but only one time.
            var checkedFiles = new Dictionary<string, bool>();

            // The folders are checked one after the other.
            foreach (string folder in m_folders)
            {
                // Create a new DirectoryChecker.
                DirectoryChecker folderChecker =
                    new DirectoryChecker(folder, m_recursive,
                                         m_checkPicardSamples, m_checkPicardMethods,
                                         checkedFiles,
                                         m_evtAbort);

                // An exception from one folder is traced and shown, and the loop then moves on to
                // the next folder. The shared checkedFiles dictionary and abort event are passed
                // to every checker, so a later folder can skip files an earlier one recorded, and
                // Stop reaches whichever checker is running.
                try
                {
                    // Link the appropiate events.
                    folderChecker.Started += this.OnCheckFolderStarted;
                    folderChecker.Complete += this.OnCheckFolderComplete;
                    folderChecker.FileCheckStarted += this.OnCheckFileStarted;
                    folderChecker.FileCheckComplete += this.OnCheckFileComplete;

                    // Do the checking.
                    folderChecker.Check();
                }
                catch (Exception e)
                {
                    // Record error.
                    Trace.WriteLineIf(TraceSwitches.TraceError, e, @"[ERROR]");

                    // Show the operator a Message Box.
                    Utilities.ShowExceptionMessage(this, e);
                }
                finally
                {
                    // Detaching in finally, whatever the outcome, leaves the finished checker
                    // holding no handlers that point to this form.
                    folderChecker.Started -= this.OnCheckFolderStarted;
                    folderChecker.Complete -= this.OnCheckFolderComplete;
                    folderChecker.FileCheckStarted -= this.OnCheckFileStarted;
                    folderChecker.FileCheckComplete -= this.OnCheckFileComplete;
                }
            }

            // Update staus bar.
            this.BeginInvoke(
                new EventHandler(
                    (ss, ee) =>
                    {
                        // Runs on the UI thread after all folders. Start resets the abort event,
                        // so if it is still set here the run was stopped through Stop.
                        if (m_evtAbort.WaitOne(0, false))
                            m_toolStripStatusLabel.Text = Properties.Resources.Msg_Aborted;
                        else
                            m_toolStripStatusLabel.Text = Properties.Resources.Msg_Done;
                    }),
                this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when checking the folders.
        /// Just updates the satus bar atthe moment.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void OnCheckFolderStarted(object sender, EventArgs e)
        {
            // The path is read here, on the worker thread, and captured in caption, so the queued
            // callback shows the value as it was when the event fired.
            DirectoryChecker folderChecker = (DirectoryChecker)sender;
            string         caption       = folderChecker.PathName;

            // This is an Asynchronous call to the GUI thread.
            this.BeginInvoke(
                new EventHandler(
                    (ss, ee) =>
                    {
                        m_toolStripStatusLabel.Text = caption;
                    }),
                sender, e);
        }

        /// <summary>
        /// Always called when folder check is complete.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void OnCheckFolderComplete(object sender, EventArgs e)
        {
            // This is an Asynchronous call to the GUI thread.
            this.BeginInvoke(
                new EventHandler(
                    (ss, ee) =>
                    {
                        // Does nothing at the moment.
                    }),
                sender, e);
        }

        /// <summary>
        /// Called when check file checking.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void OnCheckFileStarted(object sender, EventArgs e)
        {
            // This is an Asynchronous call to the GUI thread.
            this.BeginInvoke(
                new EventHandler(
                    (ss, ee) =>
                    {
                        // The checker arrives as ss because it was passed as the first BeginInvoke
                        // argument. The new row gets only its FilePath now; the other columns stay
                        // empty until the matching completion callback applies the results.
                        CheckerBase fileChecker = (CheckerBase)ss;
                        m_toolStripStatusLabel.Text = fileChecker.PathName;

                        // Create a new row.
                        CheckResultsDataSet.BatchFilesRow row = m_dataset.BatchFiles.NewBatchFilesRow();
                        // FilePath is the key that OnCheckFileComplete uses later to find this row
                        // again.
                        row.FilePath = fileChecker.PathName;

                        // Place it in the dataset.
                        m_dataset.BatchFiles.AddBatchFilesRow(row);
                    }),
                sender, e);
        }

        /// <summary>
        /// Called file checking completes.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event data.</param>
        private void OnCheckFileComplete(object sender, EventArgs e)
        {
            // This is an Asynchronous call to the GUI thread.
            this.BeginInvoke(
                new EventHandler(
                    (ss, ee) =>
                    {
                        // Get the result.
                        CheckerBase fileChecker = (CheckerBase)ss;

                        // Fix any quotes before querying the table.
                        string filePath = fileChecker.PathName.Replace(@"'", @"''");

                        // Find the corresponding row in the dataset, using the file path as key value.
                        CheckResultsDataSet.BatchFilesRow[] rows = (CheckResultsDataSet.BatchFilesRow[])
                                                            m_dataset.BatchFiles.Select(
                                                                @"FilePath='" + filePath + @"'");

                        // The table is searched with a filter expression, where a single quote
                        // ends the literal, so each quote is doubled first; for example
                        // C:\data\it's.d becomes FilePath='C:\data\it''s.d'. Results are applied
                        // only when exactly one row matches; with none, or with two rows of the
                        // same path, the row is left unfilled, but the grid and counts are still
                        // refreshed.
                        if (rows.Length == 1)
                        {
                            // Writes the checker's findings into the row, including the Error
                            // column that the error count and the ErrorsOnly filter read.
                            fileChecker.ApplyResults(rows[0]);
                        }

                        // Update the data grid.
                        m_dataGridView.Invalidate();

                        // Update the stats.
                        UpdateStatusTools();
                    }),
                sender, e);
        }

        /// <summary>
        /// Update status line.
        /// </summary>
        private void UpdateStatusTools()
        {
            // Count records.
            DataRow[] rows       = m_dataset.BatchFiles.Select(@"Error=True");
            // Counts rows whose Error column is true. For example, with 12 rows of which 3 failed,
            // the labels are formatted with 12 and 3.
            int       iRowsError = null != rows ? rows.Length : 0;

            // The total counts every row in the table, whatever the binding source filter hides in
            // the grid.
            m_toolStripStatusLabelTotal.Text = string.Format(
                CultureInfo.CurrentUICulture,
                Properties.Resources.StatusLabel_Total,
                m_dataset.BatchFiles.Rows.Count);
            m_toolStripStatusLabelErrors.Text = string.Format(
                CultureInfo.CurrentUICulture,
                Properties.Resources.StatusLabel_Errors,
                iRowsError);
        }

        /// <summary>
        /// Called to open a directories for checking.
        /// </summary>
        private void OpenFolders()
        {
            // Refused while a run is active, because CheckFolders enumerates m_folders with
            // foreach and changing the list during that loop would make the enumerator throw.
            bool isFinished = m_evtDone.WaitOne(0, false);
            if (!isFinished)
                return;

            // Show the file-open dialog.
            using (SelectFolders selectFoldersDialog = new SelectFolders())
            {
                selectFoldersDialog.StartPosition = FormStartPosition.CenterParent;
                // Pre-fills the dialog with the current selection so the user can edit it rather
                // than start over.
                selectFoldersDialog.SetSelectedFolders(m_folders.ToArray());
                DialogResult dr = selectFoldersDialog.ShowDialog(this);

                // Cancel leaves the previous folder list unchanged.
                if (DialogResult.OK == dr)
                {
                    // Get the requested folders.
                    m_folders.Clear();
                    // Clear followed by AddRange replaces the list rather than merging the new
                    // selection into it.
                    m_folders.AddRange(selectFoldersDialog.GetSelectedFolders());
                }
            }
        }

        /// <summary>
        /// Called to start the checking.
        /// </summary>
        private void Start()
        {
            // Ignored while running, so a second Start from the menu or toolbar cannot queue a
            // second worker.
            bool isFinished = m_evtDone.WaitOne(0, false);
            if (!isFinished) return;

            // Abort is reset so a previous Stop does not end the new run at once. Done is reset
            // before the work item is queued, so IsAnalysing is already true and the idle update
            // disables Start and enables Stop.
            m_toolStripStatusLabel.Text = string.Empty;

            // Prepare to start a new process.
            m_evtAbort.Reset();
            m_evtDone.Reset();
            // Previous results are discarded; the callbacks of the new run append rows from an
            // empty table.
            m_dataset.BatchFiles.Clear();

            // Start the worker thread.
            System.Threading.ThreadPool.QueueUserWorkItem(WorkerThread);
        }

        /// <summary>
        /// Called to stop processing.
        /// </summary>
        private void Stop()
        {
            // Blocks the UI thread under a wait cursor until the worker sets Done; when idle, Done
            // is already set and the wait returns at once. Callbacks the worker queued with
            // BeginInvoke cannot run during the wait and are handled after it returns.
            using (new ShowWaitCursor(this))
            {
                // Abort the thread.
                m_evtAbort.Set();

                // Wait for the thread to exit.
                m_evtDone.WaitOne();
            }
        }

        /// <summary>
        /// Print report.
        /// </summary>
        private void Print()
        {
            // Prints the grid's contents under the form's caption.
            PrintDataGridViewUtil.Print(m_dataGridView, true, Text);
        }

        /// <summary>
        /// Print Preview report.
        /// </summary>
        private void PrintPreview()
        {
            PrintDataGridViewUtil.PrintPreview(m_dataGridView, Text);
        }

        /// <summary>
        /// Called when the user wants to export the file check results.
        /// </summary>
        private void Export()
        {
            // Only I/O and access errors are reported in a message; any other exception passes on
            // to the caller.
            try
            {
                using (new ShowWaitCursor(this))
                    ExportWork();
            }

            catch (System.IO.IOException eIo)
            {
                Utilities.ShowExceptionMessage(this, eIo);
            }
            catch (UnauthorizedAccessException eUnAuth)
            {
                Utilities.ShowExceptionMessage(this, eUnAuth);
            }
        }

        /// <summary>
        /// Do the export.
        /// </summary>
        private void ExportWork()
        {
            using (SaveFileDialog saveFileDlg = new SaveFileDialog())
            {
                saveFileDlg.OverwritePrompt = true;
                // Three filter entries in a fixed order. SaveFileDialog.FilterIndex is one-based,
                // so CSV is 1, tab-delimited is 2 and XML is 3, which the switch below relies on.
                saveFileDlg.Filter = string.Format(
                    CultureInfo.CurrentUICulture,
                    @"{0} (*.csv)|*.csv|{1} (*.txt)|*.txt|{2} (*.xml)|*.xml",
                    Properties.Resources.Label_CSVFiles,
                    Properties.Resources.Label_TabDelimitedFiles,
                    Properties.Resources.Label_XMLFiles
                    );

                DialogResult dialogResult = saveFileDlg.ShowDialog(this);
                if (DialogResult.OK == dialogResult)
                {
                    // Open file.
                    System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(saveFileDlg.FileName);

                    // Gotta have a formatter.
                    Formatter formatter = null;
                    // For example, choosing the "*.txt" entry gives FilterIndex 2, so a
                    // TextFormatter with a tab separator is used.
                    switch (saveFileDlg.FilterIndex)
                    {
                        case 1: // CSV
                            formatter = new TextFormatter(streamWriter, true, @",");
                            break;

                        case 2: // Tab-delmited
                            formatter = new TextFormatter(streamWriter, true, "\t");
                            break;

                        case 3: // XML
                            formatter = new XmlFormatter(streamWriter, true);
                            break;
                    }

                    // If selected file type is known.
                    if (null != formatter)
                    {
                        try
                        {
                            // Reads the table's rows, not the binding source, so every row is
                            // exported in table order even when ErrorsOnly hides rows or the grid
                            // has been sorted.
                            for (int jRow = 0; jRow < m_dataset.BatchFiles.Rows.Count; jRow++)
                            {
                                CheckResultsDataSet.BatchFilesRow row
                                    = (CheckResultsDataSet.BatchFilesRow)m_dataset.BatchFiles.Rows[jRow];

                                formatter.WriteFileCheck(row);
                            }
                            // The formatter is disposed after the last row, inside the try and
                            // before the writer is disposed in finally.
                            formatter.Dispose();
                        }
                        finally
                        {
                            // The file is closed also when a row could not be written.
                            streamWriter.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Command processing.
        /// </summary>
        /// <param name="sender">Control sending the event.</param>
        /// <param name="e">Never used.</param>
        private void OnCommand(object sender, EventArgs e)
        {
            // The tag identifies the command.
            ToolStripItem control = sender as ToolStripItem;
            // The item's Tag string is the command key; items without a string Tag do nothing.
            string key = control.Tag as string;
            if (null != key)
                OnCommand(key);
        }

        /// <summary>
        /// Command processing.
        /// </summary>
        /// <param name="key">Identifies the command just fired.</param>
        private void OnCommand(string key)
        {
            // ReSharper disable LocalizableElement
            switch (key)
            {
                //
                // File Menu
                //

                case "OpenFolders":
                    // These keys must match the Tag strings set in InitializeComponent and the
                    // cases in OnUpdateTool; a key with no case here does nothing.
                    OpenFolders();
                    break;

                case "Export":
                    Export();
                    break;

                case "PageSetup":
                    UIUtils.PrintUtils.PageSetup(this);
                    break;

                case "Print":
                    Print();
                    break;

                case "PrintPreview":
                    PrintPreview();
                    break;

                case "Exit":
                    // Close goes through OnClosing, so exiting during a run still asks for
                    // confirmation and stops the worker.
                    Close();
                    break;

                //
                // Edit Menu
                //

                case "Copy":
                    Copy();
                    break;

                case "SelectAll":
                    m_dataGridView.SelectAll();
                    break;

                //
                // CheckBatch Menu
                //

                case "Start":
                    Start();
                    break;

                case "Stop":
                    // When no run is active, Done is already set and Stop returns at once.
                    Stop();
                    break;

                //
                // View Menu
                //

                case "ErrorsOnly":
                    // Toggles the view: an empty filter becomes "Error=True", and any other filter
                    // is cleared. Only the grid's rows are hidden; the table, the totals and any
                    // export still cover every row.
                    if (string.IsNullOrEmpty(m_bindingSource.Filter))
                        m_bindingSource.Filter = "Error=True";
                    else
                        m_bindingSource.Filter = null;
                    break;

                //
                // Help Menu
                //

                case "Help":
                    ShowHelp();
                    break;

                case "About":
                    using (AboutBoxDialog aboutBox = new AboutBoxDialog())
                        aboutBox.ShowDialog(this);
                    break;
            }
            // ReSharper restore LocalizableElement
        }

        /// <summary>
        /// Copy component(s) to Windows clipboard.
        /// </summary>
        private void Copy()
        {
            // Select copy format.
            try
            {
                // Copies the grid's selected cells; Clipboard.SetDataObject throws
                // ExternalException when the clipboard cannot be opened, which is reported instead
                // of propagated.
                Clipboard.SetDataObject(m_dataGridView.GetClipboardContent());
            }
            catch (System.Runtime.InteropServices.ExternalException eCopy)
            {
                Utilities.ShowExceptionMessage(this, eCopy);
            }
        }

        /// <summary>
        /// Enable/Disable/Check tools.
        /// </summary>
        /// <param name="sender">Control asking for state.</param>
        /// <param name="e">Event arguments.</param>
        private void OnUpdateTools(object sender, EventArgs e)
        {
            // Used as the DropDownOpening handler of each top-level menu, so item states are
            // recomputed just before a menu opens rather than at idle time.
            ToolStripDropDownItem menuItem = sender as ToolStripDropDownItem;

            // Enumerate the contents of the popup menu.
            // ReSharper disable LoopCanBeConvertedToQuery
            foreach (ToolStripItem item in menuItem.DropDownItems)
            {
                if (!(item is ToolStripSeparator))
                    OnUpdateTool(item);
            }
            // ReSharper restore LoopCanBeConvertedToQuery
        }

        /// <summary>
        /// Enable/Disable/Check tools.
        /// </summary>
        /// <param name="item">Menu item we are interested in.</param>
        private void OnUpdateTool(ToolStripItem item)
        {
            // OnApplicationIdle passes toolbar separators too, so they are filtered out here as
            // well.
            if (item is ToolStripSeparator)
                return;

            // Is the tool associated with a command?
            string key = item.Tag as string;

            // ReSharper disable put_LocalizableElement
            switch (key)
            {
                //
                // File Menu items.
                //

                case "OpenFolders":
                    // Folder selection is locked during a run, matching the guard in OpenFolders.
                    item.Enabled = !IsAnalysing;
                    break;

                case "Export":
                    item.Enabled = !IsAnalysing;
                    break;

                case "PageSetup":
                    item.Enabled = true;
                    break;

                case "Print":
                    item.Enabled = !IsAnalysing;
                    break;

                case "PrintPreview":
                    item.Enabled = !IsAnalysing;
                    break;

                case "Exit":
                    item.Enabled = true;
                    break;

                //
                // Edit Menu.
                //

                case "Copy":
                    // Enabled only when idle and when something is selected, so Copy never puts an
                    // empty clipboard object.
                    item.Enabled = !IsAnalysing
                                   && (m_dataGridView.SelectedCells.Count != 0
                                       || m_dataGridView.SelectedColumns.Count != 0
                                       || m_dataGridView.SelectedRows.Count != 0);
                    break;

                case "SelectAll":
                    item.Enabled = !IsAnalysing;
                    break;

                //
                // View Menu.
                //

                case "ErrorsOnly":
                    // Always enabled. The same tag is used by a toolbar button and a menu item, so
                    // both types are checked, and either one shows as checked while a filter is
                    // set.
                    item.Enabled = true;
                    ToolStripButton tsb = item as ToolStripButton;
                    if (null != tsb)
                        tsb.Checked = !string.IsNullOrEmpty(m_bindingSource.Filter);

                    ToolStripMenuItem tsmi = item as ToolStripMenuItem;
                    if (null != tsmi)
                        tsmi.Checked = !string.IsNullOrEmpty(m_bindingSource.Filter);
                    break;

                //
                // Check Batch menu.
                //

                case "Start":
                    // Needs both an idle state and at least one selected folder.
                    item.Enabled = !IsAnalysing && 0 < m_folders.Count;
                    break;

                case "Stop":
                    item.Enabled = IsAnalysing;
                    break;

                //
                // Help Menu.
                //

                case "Help":
                case "About":
                    item.Enabled = true;
                    break;

                // Any item whose Tag is not a known key, including a null Tag, is disabled.
                default:
                    item.Enabled = false;
                    break;
            }
            // ReSharper restore put_LocalizableElement
        }

        /// <summary>
        /// Query for worker thread processing status.
        /// </summary>
        private bool IsAnalysing
        {
            // An unset Done event means the worker has not finished; the zero timeout keeps this
            // property from blocking.
            get { return !m_evtDone.WaitOne(0, false); }
        }

        /// <summary>
        /// Updates the tools bar at apppliction idle time.
        /// </summary>
        /// <param name="sender">Who is sending the event.</param>
        /// <param name="e">Event args</param>
        private void OnApplicationIdle(object sender, EventArgs e)
        {
            // Update all the tools on the tool strip.
            foreach (ToolStripItem item in m_toolStrip.Items)
            {
                // Application.Idle fires whenever the message queue empties, so toolbar states
                // follow the run state without explicit update calls.
                OnUpdateTool(item);
            }
        }

        /// <summary>
        /// Clends up objects.
        /// </summary>
        /// <param name="disposing">true if this object is being disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components, including the binding source.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Application.Idle is a static event, so without removing the handler the application
            // would keep a reference to this form after it is closed.
            if (disposing)
            {
                // Remove handler.
                Application.Idle -= this.OnApplicationIdle;

                if (null != m_evtAbort)
                {
                    // Closed and nulled, so a later Dispose call skips them.
                    m_evtAbort.Close();
                    m_evtAbort = null;
                }

                if (null != m_evtDone)
                {
                    m_evtDone.Close();
                    m_evtDone = null;
                }
            }

            // The base class releases the form's window and controls.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResultsForm));
            System.Windows.Forms.ToolStripSeparator separator1;
            System.Windows.Forms.ToolStripMenuItem menuItemView;
            System.Windows.Forms.ToolStripMenuItem menuItemHelp;
            System.Windows.Forms.ToolStripButton toolStripButtonOpenFolders;
            System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
            System.Windows.Forms.ToolStripButton toolStripButtonStart;
            System.Windows.Forms.ToolStripButton toolStripButtonStop;
            System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
            System.Windows.Forms.ToolStripButton toolStripButtonPrint;
            System.Windows.Forms.ToolStripButton toolStripButtonPrintPreview;
            System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
            System.Windows.Forms.ToolStripButton toolStripButtonErrorsOnly;
            System.Windows.Forms.ToolStripButton toolStripButtonCopy;
            System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
            System.Windows.Forms.ToolStripMenuItem menuItemFile;
            System.Windows.Forms.ToolStripMenuItem menuItemOpenFolders;
            System.Windows.Forms.ToolStripMenuItem menuItemExport;
            System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
            System.Windows.Forms.ToolStripMenuItem menuItemPageSetup;
            System.Windows.Forms.ToolStripMenuItem menuItemPrint;
            System.Windows.Forms.ToolStripMenuItem menuItemPrintPreview;
            this.separator2 = new System.Windows.Forms.ToolStripSeparator();
            System.Windows.Forms.ToolStripMenuItem menuItemExit;
            System.Windows.Forms.ToolStripMenuItem menuItemEdit;
            System.Windows.Forms.ToolStripMenuItem menuItemCopy;
            System.Windows.Forms.ToolStripMenuItem menuItemSelectAll;
            System.Windows.Forms.ToolStripMenuItem menuItemCheckBatch;
            System.Windows.Forms.ToolStripMenuItem menuItemStart;
            System.Windows.Forms.ToolStripMenuItem menuItemStop;
            System.Windows.Forms.ToolStripMenuItem menuItemHelpTopics;
            System.Windows.Forms.ToolStripSeparator toolStripSeparator;
            System.Windows.Forms.ToolStripMenuItem menuItemAbout;
            System.Windows.Forms.ToolStripMenuItem menuItemShowErrorOnly;
            System.Windows.Forms.ToolStripButton toolStripButtonHelp;
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.m_statusStrip = new System.Windows.Forms.StatusStrip();
            this.m_toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.m_toolStripStatusLabelTotal = new System.Windows.Forms.ToolStripStatusLabel();
            this.m_toolStripStatusLabelErrors = new System.Windows.Forms.ToolStripStatusLabel();
            this.m_menuStrip = new System.Windows.Forms.MenuStrip();
            this.m_toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_dataGridView = new System.Windows.Forms.DataGridView();
            this.m_bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.m_dataset = new Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.CheckResultsDataSet();
            this.errorDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.filePathDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fileTypeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.hashCodeValidDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.auditTrailValidDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataVersionDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.analysisTimeStampDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lastWrittenTimeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.messagesDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            toolStripButtonOpenFolders = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            toolStripButtonStart = new System.Windows.Forms.ToolStripButton();
            toolStripButtonStop = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            toolStripButtonPrint = new System.Windows.Forms.ToolStripButton();
            toolStripButtonPrintPreview = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            toolStripButtonErrorsOnly = new System.Windows.Forms.ToolStripButton();
            toolStripButtonCopy = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            menuItemFile = new System.Windows.Forms.ToolStripMenuItem();
            menuItemOpenFolders = new System.Windows.Forms.ToolStripMenuItem();
            separator1 = new System.Windows.Forms.ToolStripSeparator();
            menuItemExport = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            menuItemPageSetup = new System.Windows.Forms.ToolStripMenuItem();
            menuItemPrint = new System.Windows.Forms.ToolStripMenuItem();
            menuItemPrintPreview = new System.Windows.Forms.ToolStripMenuItem();
            menuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            menuItemEdit = new System.Windows.Forms.ToolStripMenuItem();
            menuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
            menuItemSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            menuItemCheckBatch = new System.Windows.Forms.ToolStripMenuItem();
            menuItemStart = new System.Windows.Forms.ToolStripMenuItem();
            menuItemStop = new System.Windows.Forms.ToolStripMenuItem();
            menuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            menuItemHelpTopics = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            menuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
            menuItemView = new System.Windows.Forms.ToolStripMenuItem();
            menuItemShowErrorOnly = new System.Windows.Forms.ToolStripMenuItem();
            toolStripButtonHelp = new System.Windows.Forms.ToolStripButton();
            this.m_statusStrip.SuspendLayout();
            this.m_menuStrip.SuspendLayout();
            this.m_toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataset)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStripButtonOpenFolders
            // 
            toolStripButtonOpenFolders.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButtonOpenFolders.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.OPEN;
            resources.ApplyResources(toolStripButtonOpenFolders, "toolStripButton1");
            toolStripButtonOpenFolders.Name = "toolStripButton1";
            toolStripButtonOpenFolders.Tag = "OpenFolders";
            toolStripButtonOpenFolders.Click += new System.EventHandler(this.OnCommand);
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripButtonStart
            // 
            toolStripButtonStart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButtonStart.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.RUN;
            resources.ApplyResources(toolStripButtonStart, "toolStripButton2");
            toolStripButtonStart.Name = "toolStripButton2";
            toolStripButtonStart.Tag = "Start";
            toolStripButtonStart.Click += new System.EventHandler(this.OnCommand);
            // 
            // toolStripButtonStop
            // 
            toolStripButtonStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButtonStop.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.STOP;
            resources.ApplyResources(toolStripButtonStop, "toolStripButton3");
            toolStripButtonStop.Name = "toolStripButton3";
            toolStripButtonStop.Tag = "Stop";
            toolStripButtonStop.Click += new System.EventHandler(this.OnCommand);
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripButtonPrint
            // 
            toolStripButtonPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButtonPrint.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.PRINT;
            resources.ApplyResources(toolStripButtonPrint, "toolStripButton4");
            toolStripButtonPrint.Name = "toolStripButton4";
            toolStripButtonPrint.Tag = "Print";
            toolStripButtonPrint.Click += new System.EventHandler(this.OnCommand);
            // 
            // toolStripButtonPrintPreview
            // 
            toolStripButtonPrintPreview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButtonPrintPreview.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.PRINTPREVIEW;
            resources.ApplyResources(toolStripButtonPrintPreview, "toolStripButton5");
            toolStripButtonPrintPreview.Name = "toolStripButton5";
            toolStripButtonPrintPreview.Tag = "PrintPreview";
            toolStripButtonPrintPreview.Click += new System.EventHandler(this.OnCommand);
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
            // 
            // toolStripButtonErrorsOnly
            // 
            toolStripButtonErrorsOnly.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButtonErrorsOnly.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.ERROR;
            resources.ApplyResources(toolStripButtonErrorsOnly, "toolStripButton6");
            toolStripButtonErrorsOnly.Name = "toolStripButton6";
            toolStripButtonErrorsOnly.Tag = "ErrorsOnly";
            toolStripButtonErrorsOnly.Click += new System.EventHandler(this.OnCommand);
            // 
            // toolStripButtonCopy
            // 
            toolStripButtonCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButtonCopy.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.COPY;
            resources.ApplyResources(toolStripButtonCopy, "toolStripButton7");
            toolStripButtonCopy.Name = "toolStripButton7";
            toolStripButtonCopy.Tag = "Copy";
            toolStripButtonCopy.Click += new System.EventHandler(this.OnCommand);
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(toolStripSeparator5, "toolStripSeparator5");
            // 
            // menuItemFile
            // 
            menuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            menuItemOpenFolders,
            separator1,
            menuItemExport,
            toolStripSeparator7,
            menuItemPageSetup,
            menuItemPrint,
            menuItemPrintPreview,
            this.separator2,
            menuItemExit});
            menuItemFile.Name = "menuFile";
            resources.ApplyResources(menuItemFile, "menuFile");
            menuItemFile.DropDownOpening += new System.EventHandler(this.OnUpdateTools);
            // 
            // menuItemOpenFolders
            // 
            menuItemOpenFolders.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.OPEN;
            resources.ApplyResources(menuItemOpenFolders, "menuSelectFolders");
            menuItemOpenFolders.Name = "menuSelectFolders";
            menuItemOpenFolders.Tag = "OpenFolders";
            menuItemOpenFolders.Click += new System.EventHandler(this.OnCommand);
            // 
            // separator1
            // 
            separator1.Name = "separator1";
            resources.ApplyResources(separator1, "separator1");
            // 
            // menuItemExport
            // 
            menuItemExport.Name = "menuExport";
            resources.ApplyResources(menuItemExport, "menuExport");
            menuItemExport.Tag = "Export";
            menuItemExport.Click += new System.EventHandler(this.OnCommand);
            // 
            // toolStripSeparator7
            // 
            toolStripSeparator7.Name = "toolStripMenuItem2";
            resources.ApplyResources(toolStripSeparator7, "toolStripMenuItem2");
            // 
            // menuItemPageSetup
            // 
            menuItemPageSetup.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.PAGESETUP;
            resources.ApplyResources(menuItemPageSetup, "menuPageSetup");
            menuItemPageSetup.Name = "menuPageSetup";
            menuItemPageSetup.Tag = "PageSetup";
            menuItemPageSetup.Click += new System.EventHandler(this.OnCommand);
            // 
            // menuItemPrint
            // 
            menuItemPrint.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.PRINT;
            resources.ApplyResources(menuItemPrint, "menuPrint");
            menuItemPrint.Name = "menuPrint";
            menuItemPrint.Tag = "Print";
            menuItemPrint.Click += new System.EventHandler(this.OnCommand);
            // 
            // menuItemPrintPreview
            // 
            menuItemPrintPreview.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.PRINTPREVIEW;
            resources.ApplyResources(menuItemPrintPreview, "menuPrintPreview");
            menuItemPrintPreview.Name = "menuPrintPreview";
            menuItemPrintPreview.Tag = "PrintPreview";
            menuItemPrintPreview.Click += new System.EventHandler(this.OnCommand);
            // 
            // separator2
            // 
            this.separator2.Name = "separator2";
            resources.ApplyResources(this.separator2, "separator2");
            // 
            // menuItemExit
            // 
            menuItemExit.Name = "menuExit";
            resources.ApplyResources(menuItemExit, "menuExit");
            menuItemExit.Tag = "Exit";
            menuItemExit.Click += new System.EventHandler(this.OnCommand);
            // 
            // menuItemEdit
            // 
            menuItemEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            menuItemCopy,
            menuItemSelectAll});
            menuItemEdit.Name = "menuEdit";
            resources.ApplyResources(menuItemEdit, "menuEdit");
            menuItemEdit.DropDownOpening += new System.EventHandler(this.OnUpdateTools);
            // 
            // menuItemCopy
            // 
            menuItemCopy.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.COPY;
            resources.ApplyResources(menuItemCopy, "menuCopy");
            menuItemCopy.Name = "menuCopy";
            menuItemCopy.Tag = "Copy";
            menuItemCopy.Click += new System.EventHandler(this.OnCommand);
            // 
            // menuItemSelectAll
            // 
            menuItemSelectAll.Name = "menuSelectAll";
            resources.ApplyResources(menuItemSelectAll, "menuSelectAll");
            menuItemSelectAll.Tag = "SelectAll";
            menuItemSelectAll.Click += new System.EventHandler(this.OnCommand);
            // 
            // menuItemCheckBatch
            // 
            menuItemCheckBatch.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            menuItemStart,
            menuItemStop});
            menuItemCheckBatch.Name = "menuCheckBatch";
            resources.ApplyResources(menuItemCheckBatch, "menuCheckBatch");
            menuItemCheckBatch.DropDownOpening += new System.EventHandler(this.OnUpdateTools);
            // 
            // menuItemStart
            // 
            menuItemStart.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.RUN;
            resources.ApplyResources(menuItemStart, "menuStartCheckBatch");
            menuItemStart.Name = "menuStartCheckBatch";
            menuItemStart.Tag = "Start";
            menuItemStart.Click += new System.EventHandler(this.OnCommand);
            // 
            // menuItemStop
            // 
            menuItemStop.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.STOP;
            resources.ApplyResources(menuItemStop, "menuStopCheckBatch");
            menuItemStop.Name = "menuStopCheckBatch";
            menuItemStop.Tag = "Stop";
            menuItemStop.Click += new System.EventHandler(this.OnCommand);
            // 
            // menuItemHelp
            // 
            menuItemHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            menuItemHelpTopics,
            toolStripSeparator,
            menuItemAbout});
            menuItemHelp.Name = "menuHelp";
            resources.ApplyResources(menuItemHelp, "menuHelp");
            menuItemHelp.DropDownOpening += new System.EventHandler(this.OnUpdateTools);
            // 
            // menuItemHelpTopics
            // 
            menuItemHelpTopics.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.HELP;
            resources.ApplyResources(menuItemHelpTopics, "toolStripMenuItem3");
            menuItemHelpTopics.Name = "toolStripMenuItem3";
            menuItemHelpTopics.Tag = "Help";
            menuItemHelpTopics.Click += new System.EventHandler(this.OnCommand);
            // 
            // toolStripSeparator
            // 
            toolStripSeparator.Name = "toolStripMenuItem1";
            resources.ApplyResources(toolStripSeparator, "toolStripMenuItem1");
            // 
            // menuItemAbout
            // 
            menuItemAbout.Name = "menuAbout";
            resources.ApplyResources(menuItemAbout, "menuAbout");
            menuItemAbout.Tag = "About";
            menuItemAbout.Click += new System.EventHandler(this.OnCommand);
            // 
            // menuItemView
            // 
            menuItemView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            menuItemShowErrorOnly});
            menuItemView.Name = "menuView";
            resources.ApplyResources(menuItemView, "menuView");
            menuItemView.DropDownOpening += new System.EventHandler(this.OnUpdateTools);
            // 
            // menuItemShowErrorOnly
            // 
            menuItemShowErrorOnly.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.ERROR;
            resources.ApplyResources(menuItemShowErrorOnly, "menuShowErrorRecordsOnly");
            menuItemShowErrorOnly.Name = "menuShowErrorRecordsOnly";
            menuItemShowErrorOnly.Tag = "ErrorsOnly";
            menuItemShowErrorOnly.Click += new System.EventHandler(this.OnCommand);
            // 
            // toolStripButtonHelp
            // 
            toolStripButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButtonHelp.Image = global::Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles.Properties.Resources.HELP;
            resources.ApplyResources(toolStripButtonHelp, "toolStripButton8");
            toolStripButtonHelp.Name = "toolStripButton8";
            toolStripButtonHelp.Tag = "Help";
            toolStripButtonHelp.Click += new System.EventHandler(this.OnCommand);
            // 
            // m_statusStrip
            // 
            this.m_statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_toolStripStatusLabel,
            this.m_toolStripStatusLabelTotal,
            this.m_toolStripStatusLabelErrors});
            resources.ApplyResources(this.m_statusStrip, "m_statusStrip");
            this.m_statusStrip.Name = "m_statusStrip";
            // 
            // m_toolStripStatusLabel
            // 
            this.m_toolStripStatusLabel.Name = "m_toolStripStatusLabel";
            resources.ApplyResources(this.m_toolStripStatusLabel, "m_toolStripStatusLabel");
            this.m_toolStripStatusLabel.Spring = true;
            // 
            // m_toolStripStatusLabelTotal
            // 
            this.m_toolStripStatusLabelTotal.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.m_toolStripStatusLabelTotal.Name = "m_toolStripStatusLabelTotal";
            resources.ApplyResources(this.m_toolStripStatusLabelTotal, "m_toolStripStatusLabelTotal");
            // 
            // m_toolStripStatusLabelErrors
            // 
            this.m_toolStripStatusLabelErrors.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.m_toolStripStatusLabelErrors.Name = "m_toolStripStatusLabelErrors";
            resources.ApplyResources(this.m_toolStripStatusLabelErrors, "m_toolStripStatusLabelErrors");
            // 
            // m_menuStrip
            // 
            this.m_menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            menuItemFile,
            menuItemEdit,
            menuItemView,
            menuItemCheckBatch,
            menuItemHelp});
            resources.ApplyResources(this.m_menuStrip, "m_menuStrip");
            this.m_menuStrip.Name = "m_menuStrip";
            // 
            // m_toolStrip
            // 
            this.m_toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            toolStripButtonOpenFolders,
            toolStripSeparator2,
            toolStripButtonPrint,
            toolStripButtonPrintPreview,
            toolStripSeparator3,
            toolStripButtonCopy,
            toolStripSeparator5,
            toolStripButtonStart,
            toolStripButtonStop,
            toolStripSeparator4,
            toolStripButtonErrorsOnly,
            this.toolStripSeparator1,
            toolStripButtonHelp});
            resources.ApplyResources(this.m_toolStrip, "m_toolStrip");
            this.m_toolStrip.Name = "m_toolStrip";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // m_dataGridView
            // 
            this.m_dataGridView.AllowUserToAddRows = false;
            this.m_dataGridView.AllowUserToDeleteRows = false;
            this.m_dataGridView.AllowUserToOrderColumns = true;
            this.m_dataGridView.AutoGenerateColumns = false;
            this.m_dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.errorDataGridViewCheckBoxColumn,
            this.filePathDataGridViewTextBoxColumn,
            this.fileTypeDataGridViewTextBoxColumn,
            this.hashCodeValidDataGridViewCheckBoxColumn,
            this.auditTrailValidDataGridViewCheckBoxColumn,
            this.dataVersionDataGridViewTextBoxColumn,
            this.analysisTimeStampDataGridViewTextBoxColumn,
            this.lastWrittenTimeDataGridViewTextBoxColumn,
            this.messagesDataGridViewTextBoxColumn});
            this.m_dataGridView.DataSource = this.m_bindingSource;
            resources.ApplyResources(this.m_dataGridView, "m_dataGridView");
            this.m_dataGridView.Name = "m_dataGridView";
            this.m_dataGridView.ReadOnly = true;
            this.m_dataGridView.RowHeadersVisible = false;
            // 
            // m_bindingSource
            // 
            this.m_bindingSource.AllowNew = false;
            this.m_bindingSource.DataMember = "BatchFiles";
            this.m_bindingSource.DataSource = this.m_dataset;
            // 
            // m_dataset
            // 
            this.m_dataset.DataSetName = "CheckResultsDataSet";
            this.m_dataset.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // errorDataGridViewCheckBoxColumn
            // 
            this.errorDataGridViewCheckBoxColumn.DataPropertyName = "Error";
            resources.ApplyResources(this.errorDataGridViewCheckBoxColumn, "errorDataGridViewCheckBoxColumn");
            this.errorDataGridViewCheckBoxColumn.Name = "errorDataGridViewCheckBoxColumn";
            this.errorDataGridViewCheckBoxColumn.ReadOnly = true;
            // 
            // filePathDataGridViewTextBoxColumn
            // 
            this.filePathDataGridViewTextBoxColumn.DataPropertyName = "FilePath";
            resources.ApplyResources(this.filePathDataGridViewTextBoxColumn, "filePathDataGridViewTextBoxColumn");
            this.filePathDataGridViewTextBoxColumn.Name = "filePathDataGridViewTextBoxColumn";
            this.filePathDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // fileTypeDataGridViewTextBoxColumn
            // 
            this.fileTypeDataGridViewTextBoxColumn.DataPropertyName = "FileType";
            resources.ApplyResources(this.fileTypeDataGridViewTextBoxColumn, "fileTypeDataGridViewTextBoxColumn");
            this.fileTypeDataGridViewTextBoxColumn.Name = "fileTypeDataGridViewTextBoxColumn";
            this.fileTypeDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // hashCodeValidDataGridViewCheckBoxColumn
            // 
            this.hashCodeValidDataGridViewCheckBoxColumn.DataPropertyName = "HashCodeValid";
            resources.ApplyResources(this.hashCodeValidDataGridViewCheckBoxColumn, "hashCodeValidDataGridViewCheckBoxColumn");
            this.hashCodeValidDataGridViewCheckBoxColumn.Name = "hashCodeValidDataGridViewCheckBoxColumn";
            this.hashCodeValidDataGridViewCheckBoxColumn.ReadOnly = true;
            // 
            // auditTrailValidDataGridViewCheckBoxColumn
            // 
            this.auditTrailValidDataGridViewCheckBoxColumn.DataPropertyName = "AuditTrailValid";
            resources.ApplyResources(this.auditTrailValidDataGridViewCheckBoxColumn, "auditTrailValidDataGridViewCheckBoxColumn");
            this.auditTrailValidDataGridViewCheckBoxColumn.Name = "auditTrailValidDataGridViewCheckBoxColumn";
            this.auditTrailValidDataGridViewCheckBoxColumn.ReadOnly = true;
            // 
            // dataVersionDataGridViewTextBoxColumn
            // 
            this.dataVersionDataGridViewTextBoxColumn.DataPropertyName = "DataVersion";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.dataVersionDataGridViewTextBoxColumn.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.dataVersionDataGridViewTextBoxColumn, "dataVersionDataGridViewTextBoxColumn");
            this.dataVersionDataGridViewTextBoxColumn.Name = "dataVersionDataGridViewTextBoxColumn";
            this.dataVersionDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // analysisTimeStampDataGridViewTextBoxColumn
            // 
            this.analysisTimeStampDataGridViewTextBoxColumn.DataPropertyName = "AnalysisTimeStamp";
            resources.ApplyResources(this.analysisTimeStampDataGridViewTextBoxColumn, "analysisTimeStampDataGridViewTextBoxColumn");
            this.analysisTimeStampDataGridViewTextBoxColumn.Name = "analysisTimeStampDataGridViewTextBoxColumn";
            this.analysisTimeStampDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // lastWrittenTimeDataGridViewTextBoxColumn
            // 
            this.lastWrittenTimeDataGridViewTextBoxColumn.DataPropertyName = "LastWrittenTime";
            resources.ApplyResources(this.lastWrittenTimeDataGridViewTextBoxColumn, "lastWrittenTimeDataGridViewTextBoxColumn");
            this.lastWrittenTimeDataGridViewTextBoxColumn.Name = "lastWrittenTimeDataGridViewTextBoxColumn";
            this.lastWrittenTimeDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // messagesDataGridViewTextBoxColumn
            // 
            this.messagesDataGridViewTextBoxColumn.DataPropertyName = "Messages";
            resources.ApplyResources(this.messagesDataGridViewTextBoxColumn, "messagesDataGridViewTextBoxColumn");
            this.messagesDataGridViewTextBoxColumn.Name = "messagesDataGridViewTextBoxColumn";
            this.messagesDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // ResultsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_dataGridView);
            this.Controls.Add(this.m_statusStrip);
            this.Controls.Add(this.m_toolStrip);
            this.Controls.Add(this.m_menuStrip);
            this.MainMenuStrip = this.m_menuStrip;
            this.Name = "ResultsForm";
            this.m_statusStrip.ResumeLayout(false);
            this.m_statusStrip.PerformLayout();
            this.m_menuStrip.ResumeLayout(false);
            this.m_menuStrip.PerformLayout();
            this.m_toolStrip.ResumeLayout(false);
            this.m_toolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_bindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_dataset)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
