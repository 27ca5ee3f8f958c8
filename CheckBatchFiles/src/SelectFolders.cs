/*
 * Modal dialog that edits a list of folder paths to check. The caller seeds it with
 * SetSelectedFolders, shows it, and reads GetSelectedFolders after OK. Add browses for a folder
 * starting from the last one chosen and skips paths already listed, while Remove deletes every
 * selected entry. SetButtons keeps Remove enabled only while something is selected.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles
{
    //============================================================
    //
    // SelectFolders class.
    //
    //============================================================
    public class SelectFolders : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox m_listBoxFolders;
        private System.Windows.Forms.Button m_buttonAdd;
        private System.Windows.Forms.Button m_buttonRemove;
        private System.Windows.Forms.Button m_buttonCancel;
        private System.Windows.Forms.Button m_buttonOk;
        private System.Windows.Forms.Label label1;
        private const string CatError = "[ERROR] SelectFolders";

        public SelectFolders()
        {
            this.InitializeComponent();
            this.SetButtons();
        }

        public string[] GetSelectedFolders()
        {
            System.Collections.Generic.List<string> paths = new System.Collections.Generic.List<string>();
            // Paths come back in list order, including those passed to SetSelectedFolders.
            foreach (string path in this.m_listBoxFolders.Items)
            {
                paths.Add(path);
            }
            return paths.ToArray();
        }

        public void SetSelectedFolders(string[] folders)
        {
            // Replaces rather than appends; a null array leaves the list empty.
            this.m_listBoxFolders.Items.Clear();
            if (null != folders)
            {
                foreach (string folder in folders)
                {
                    this.m_listBoxFolders.Items.Add(folder);
                }
            }
        }

        private void OnButtonAddClick(object sender, System.EventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                string lastFolder = Properties.Settings.Default.LastFolder;
                try
                {
                    // The remembered folder is used as the start only if it still exists,
                    // otherwise the dialog opens at its default location.
                    if (!string.IsNullOrEmpty(lastFolder) && System.IO.Directory.Exists(lastFolder))
                    {
                        dialog.SelectedPath = lastFolder;
                    }
                }
                catch (System.IO.IOException exception)
                {
                    System.Diagnostics.Trace
                        .WriteLineIf(
                            TraceSwitches.TraceError,
                            exception,
                            SelectFolders.CatError);
                }

                dialog.ShowNewFolderButton = false;
                if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog(this))
                {
                    // The chosen folder is remembered even when it turns out to be a duplicate; it
                    // persists once Program saves settings on exit.
                    Properties.Settings.Default.LastFolder = dialog.SelectedPath;
                    foreach (string path in this.m_listBoxFolders.Items)
                    {
                        // Duplicates are matched ignoring case, so picking "C:\Data" when
                        // "c:\data" is listed adds nothing.
                        if (0 == System.String.Compare(path, dialog.SelectedPath, System.StringComparison.OrdinalIgnoreCase))
                        {
                            return;
                        }
                    }
                    this.m_listBoxFolders.Items.Add(dialog.SelectedPath);
                }
            }
            this.SetButtons();
        }

        private void OnListBoxFoldersSelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.SetButtons();
        }

        private void SetButtons()
        {
            this.m_buttonRemove.Enabled = 0 < this.m_listBoxFolders.SelectedItems.Count;
        }

        private void OnButtonRemoveClick(object sender, System.EventArgs e)
        {
            // Indices are copied first because SelectedIndices changes as items are removed.
            System.Collections.Generic.List<int> indices = new System.Collections.Generic.List<int>();
            for (int i = 0; i < this.m_listBoxFolders.SelectedIndices.Count; i++)
            {
                indices.Add(this.m_listBoxFolders.SelectedIndices[i]);
            }
            indices.Sort();
            // Removing from the highest index down keeps lower indices valid. With items 1 and 3
            // selected, removing 1 first would shift the old item 3 to index 2, and the wrong item
            // would go.
            for (int i = indices.Count - 1; 0 <= i; i--)
            {
                this.m_listBoxFolders.Items.RemoveAt(indices[i]);
            }
            this.SetButtons();
        }

        private void OnButtonOk(object sender, System.EventArgs e)
        {
            // Setting DialogResult closes the modal dialog; Cancel closes through the button's own
            // DialogResult.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

/// <summary>
/// Text and layout come from the form's resources, so they follow the UI culture Program sets from
/// the command line.
/// </summary>
private void InitializeComponent()
{
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectFolders));
    m_listBoxFolders = new System.Windows.Forms.ListBox();
    m_buttonAdd = new System.Windows.Forms.Button();
    m_buttonRemove = new System.Windows.Forms.Button();
    m_buttonCancel = new System.Windows.Forms.Button();
    m_buttonOk = new System.Windows.Forms.Button();
    label1 = new System.Windows.Forms.Label();
    SuspendLayout();
    // 
    // m_listBoxFolders
    // 
    resources.ApplyResources(m_listBoxFolders, "m_listBoxFolders");
    m_listBoxFolders.FormattingEnabled = true;
    m_listBoxFolders.Name = "m_listBoxFolders";
    m_listBoxFolders.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
    m_listBoxFolders.SelectedIndexChanged += new System.EventHandler(OnListBoxFoldersSelectedIndexChanged);
    // 
    // m_buttonAdd
    // 
    resources.ApplyResources(m_buttonAdd, "m_buttonAdd");
    m_buttonAdd.Name = "m_buttonAdd";
    m_buttonAdd.Click += new System.EventHandler(OnButtonAddClick);
    // 
    // m_buttonRemove
    //
    resources.ApplyResources(m_buttonRemove, "m_buttonRemove");
    m_buttonRemove.Name = "m_buttonRemove";
    m_buttonRemove.Click += new System.EventHandler(OnButtonRemoveClick);
    // 
    // m_buttonCancel
    // 
    resources.ApplyResources(m_buttonCancel, "m_buttonCancel");
    m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    m_buttonCancel.Name = "m_buttonCancel";
    // 
    // m_buttonOk
    // 
    resources.ApplyResources(m_buttonOk, "m_buttonOk");
    m_buttonOk.Name = "m_buttonOk";
    m_buttonOk.Click += new System.EventHandler(OnButtonOk);
    // 
    // label1
    // 
    resources.ApplyResources(label1, "label1");
    label1.Name = "label1";
    // 
    // SelectFolders
    // 
    AcceptButton = m_buttonOk;
    resources.ApplyResources(this, "$this");
    AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    CancelButton = m_buttonCancel;
    Controls.Add(label1);
    Controls.Add(m_buttonOk);
    Controls.Add(m_buttonCancel);
    Controls.Add(m_buttonRemove);
    Controls.Add(m_buttonAdd);
    Controls.Add(m_listBoxFolders);
    MaximizeBox = false;
    MinimizeBox = false;
    Name = "SelectFolders";
    ShowIcon = false;
    ResumeLayout(false);
    PerformLayout();
}

        #endregion
    }
}
