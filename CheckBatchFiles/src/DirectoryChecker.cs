/*
 * Walks one directory and runs a FileChecker or PicardFolderChecker for each item it finds,
 * relaying their start and completion events to its own listeners. A directory that is itself a
 * sample, method or study folder is checked as one unit. Otherwise _Check covers the batch files
 * in the folder and its results folder, the report result file and its localized copies, and
 * optionally sample and method subfolders; with recursion it adds a child DirectoryChecker per
 * subfolder. Every checker in one walk shares the results dictionary of upper-cased paths, so
 * nothing is checked twice, and all poll the same abort handle.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles {
  public class DirectoryChecker : CheckerBase {
    private const string CatVerbose = "[VERBOSE] DirectoryChecker";
    private const string CatInfo = "[INFO] DirectoryChecker";
    private const string CatEnter = "[ENTER] DirectoryChecker";
    private const string CatFinish = "[FINISH] DirectoryChecker";
    private const string CatError = "[ERROR] DirectoryChecker";
    private EventHandler m_ehFileCheckStarted;
    private EventHandler m_ehFileCheckComplete;
    private WaitHandle m_abort;
    private string m_directory;
    private bool m_recursive;
    private bool m_checkPicardSamples;
    private bool m_checkPicardMethods;
    /// <summary>
    /// Shared with every child checker; presence of a key marks a path as already checked.
    /// </summary>
    private Dictionary<string, bool> m_results;

    public DirectoryChecker(
      string directory, 
      bool recursive,
      bool checkPicardSamples,
      bool checkPicardMethods,
      Dictionary<string, bool> results,
      WaitHandle abortHandle) {
      m_directory = directory;
      m_recursive = recursive;
      m_checkPicardSamples = checkPicardSamples;
      m_checkPicardMethods = checkPicardMethods;
      m_abort = abortHandle;
      m_results = results;
    }

    public override string PathName {
      get {
        return m_directory;
      }
    }

    public bool Recursive {
      get {
        return m_recursive;
      }
    }

    /// <summary>
    /// Unlike FileChecker.Check, exceptions such as directory enumeration errors are rethrown,
    /// after OnComplete has run in finally.
    /// </summary>
    public void Check() {
      Trace.WriteLineIf(TraceSwitches.TraceInfo, "Enter - Check: " + m_directory, CatEnter);
      try {
        OnStarted(EventArgs.Empty);

        _Check();

      } catch (Exception ex) {
        Trace.WriteLineIf(TraceSwitches.TraceError, ex, CatError);
        throw;

      } finally {
        OnComplete(EventArgs.Empty);
        Trace.WriteLineIf(TraceSwitches.TraceInfo, "Finish - Check: " + m_directory, CatFinish);
      }
    }

    private void _Check() {
      // CheckAbort returns true when work may go on, the opposite sense of FileChecker.Aborted.
      if (!CheckAbort()) {
        return;
      }

      // A folder that matches one of these types is checked as a whole, and its files and
      // subfolders are not scanned. The study test does not depend on either flag.
      if (m_checkPicardSamples && IsSampleFolder(m_directory)) {
        if (!CheckAbort()) {
          return;
        }
        CheckPicardFolder(m_directory, FileType.Sample);
        return;

      } else if (m_checkPicardMethods && IsMethodFolder(m_directory)) {
        if (!CheckAbort()) {
          return;
        }
        CheckPicardFolder(m_directory, FileType.AcqMethod);
        return;

      } else if (IsStudyFolder(m_directory)) {
        if (!CheckAbort()) {
          return;
        }
        CheckPicardFolder(m_directory, FileType.Study);
        return;
      } 


      Trace.WriteLineIf(TraceSwitches.TraceVerbose, "Batch files", CatVerbose);
      // Check the batch files in the current directory
      string pattern = "*." + FileUtilities.XmlBatchFileExtension;
      // GetFiles looks only in this folder; deeper folders are reached only through
      // _CheckChildren.
      string[] files = Directory.GetFiles(m_directory, pattern);
      foreach (string file in files) {
        if (!CheckAbort()) {
          return;
        }
        CheckFile(file, FileType.Batch);
      }

      // Check bin batch files in the current directory.
      pattern = "*." + FileUtilities.BinBatchFileExtension;
      files = Directory.GetFiles(m_directory, pattern);
      foreach (string file in files) {
        if (!CheckAbort()) {
          return;
        }
        CheckFile(file, FileType.Batch);
      }

      // Check batch files in the results folder.
      string resultsFolder = FileUtilities.GetResultsFolder(m_directory);
      // If the results folder is also reached by recursion, the shared dictionary skips files
      // already checked here.
      if (Directory.Exists(resultsFolder)) {
        pattern = "*." + FileUtilities.XmlBatchFileExtension;
        files = Directory.GetFiles(resultsFolder, pattern);
        foreach (string file in files) {
          if (!CheckAbort()) {
            return;
          }
          CheckFile(file, FileType.Batch);
        }
        // Check bin batch files for the later version.
        pattern = "*." + FileUtilities.BinBatchFileExtension;
        files = Directory.GetFiles(resultsFolder, pattern);
        foreach (string file in files) {
          if (!CheckAbort()) {
            return;
          }
          CheckFile(file, FileType.Batch);
        }
      }

      Trace.WriteLineIf(TraceSwitches.TraceVerbose, "Resport Result files", CatVerbose);
      string qlLogFile = Path.Combine(m_directory, FileUtilities.ReportResultFileName);
      // GetFullPath gives the dictionary key an absolute form.
      qlLogFile = Path.GetFullPath(qlLogFile);
      if (File.Exists(qlLogFile)) {
        CheckFile(qlLogFile, FileType.ReportResult);
      }

      Trace.WriteLineIf(TraceSwitches.TraceVerbose, "Localized report result files", CatVerbose);
      // A report result name such as Report.xml gives the pattern Report.*.xml, which matches
      // localized copies like Report.de.xml.
      string localizedLogFilePattern = Path.GetFileNameWithoutExtension(FileUtilities.ReportResultFileName) +
            ".*" + Path.GetExtension(FileUtilities.ReportResultFileName);
      string[] logfiles = Directory.GetFiles(m_directory, localizedLogFilePattern);
      foreach (string file in logfiles) {
        CheckFile(file, FileType.ReportResult);
      }

      // Pathway - CheckPicardSampleFolder
      // See if any subfolders are Picard folders. If so, check directly (or recursively).
      if (m_checkPicardSamples || m_checkPicardMethods){
        // Only direct subfolders are tested here. With recursion the same folders get child
        // checkers, whose CheckPicardFolder call finds the key already present and returns.
        string[] picardFolders = Directory.GetDirectories(m_directory);
        foreach (string folder in picardFolders){
          if (m_checkPicardSamples && IsSampleFolder(folder)) {
            if (!CheckAbort()) {
              return;
            }
            CheckPicardFolder(folder, FileType.Sample);
          } else if (m_checkPicardMethods && IsMethodFolder(folder)) {
              if (!CheckAbort()) {
                return;
              }
              CheckPicardFolder(folder, FileType.AcqMethod);
          }
        }
      }

      // Pathway - CheckChildren
      if (m_recursive) {
        _CheckChildren();
      }
    }
    
    /// <summary>
    /// Each child gets recursion on and the same flags, dictionary and abort handle. Child Started
    /// and Complete are re-raised as this checker's events, and file-check events pass through.
    /// Handlers are removed in finally even when a child's Check throws; the exception then
    /// propagates.
    /// </summary>
    private void _CheckChildren() {
      string[] directories = Directory.GetDirectories(m_directory);
      foreach (string directory in directories) {
        if (!CheckAbort()) {
          break;
        }
        DirectoryChecker checker = new DirectoryChecker(directory, true, m_checkPicardSamples, m_checkPicardMethods,m_results, m_abort);
        try {
          checker.Started += new EventHandler(OnChildStarted);
          checker.Complete += new EventHandler(OnChildComplete);
          checker.FileCheckStarted += new EventHandler(OnFileCheckStarted);
          checker.FileCheckComplete += new EventHandler(OnFileCheckComplete);
          checker.Check();

        } finally {
          checker.Started -= new EventHandler(OnChildStarted);
          checker.Complete -= new EventHandler(OnChildComplete);
          checker.FileCheckStarted -= new EventHandler(OnFileCheckStarted);
          checker.FileCheckComplete -= new EventHandler(OnFileCheckComplete);
        }
      }
    }

    private bool CheckAbort() {
      if ((m_abort != null) && (m_abort.WaitOne(0, false))) {
        Trace.WriteLineIf(TraceSwitches.TraceInfo, "Abort signal detected.", CatInfo);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Paths that differ only in case, such as Run1\A.XML and run1\a.xml, share a key and are
    /// checked once. The key is added only after Check returns, and the checker is disposed in
    /// every case.
    /// </summary>
    private void CheckFile(string file, FileType fileType) {
      Trace.WriteLineIf(TraceSwitches.TraceInfo, "CheckFile: " + file, CatEnter);
      string key = file.ToUpper(CultureInfo.InvariantCulture);
      if (m_results.ContainsKey(key)) {
        return;
      }
      FileChecker checker = new FileChecker(file, fileType, m_abort);
      try {
        checker.Started += new EventHandler(OnFileCheckStarted);
        checker.Complete += new EventHandler(OnFileCheckComplete);
        checker.Check();

        m_results.Add(key, true);

      } finally {
        checker.Started -= new EventHandler(OnFileCheckStarted);
        checker.Complete -= new EventHandler(OnFileCheckComplete);
        checker.Dispose();
        Trace.WriteLineIf(TraceSwitches.TraceInfo, "CheckFile: " + file, CatFinish);
      }
    }

    /// <summary>
    /// Uses the same duplicate guard and event wiring as CheckFile, for a whole sample, method or
    /// study folder.
    /// </summary>
    private void CheckPicardFolder(string folder, FileType fileType) {
      Trace.WriteLineIf(TraceSwitches.TraceInfo, "CheckPicardSample: " + folder, CatEnter);
      string key = folder.ToUpper(CultureInfo.InvariantCulture);
      if (m_results.ContainsKey(key)) {
        return;
      }
      PicardFolderChecker checker = new PicardFolderChecker(folder, fileType, m_abort);
      try {
        checker.Started += new EventHandler(OnFileCheckStarted);
        checker.Complete += new EventHandler(OnFileCheckComplete);
        checker.Check();

        m_results.Add(key, true);

      } finally {
        checker.Started -= new EventHandler(OnFileCheckStarted);
        checker.Complete -= new EventHandler(OnFileCheckComplete);
        checker.Dispose();
        Trace.WriteLineIf(TraceSwitches.TraceInfo, "CheckPicardSample", CatFinish);
      }
    }

    /// <summary>
    /// Explicit accessors over private delegate fields, so OnFileCheckStarted and
    /// OnFileCheckComplete can invoke them and child checkers can chain into them.
    /// </summary>
    public event EventHandler FileCheckStarted {
      add {
        m_ehFileCheckStarted += value;
      }
      remove {
        m_ehFileCheckStarted -= value;
      }
    }

    public event EventHandler FileCheckComplete {
      add {
        m_ehFileCheckComplete += value;
      }
      remove {
        m_ehFileCheckComplete -= value;
      }
    }

    /// <summary>
    /// Re-raises a child's events through this checker's OnStarted and OnComplete, so nested
    /// directories reach listeners as this checker's events.
    /// </summary>
    private void OnChildStarted(object sender, EventArgs e) {
      OnStarted(e);
    }

    private void OnChildComplete(object sender, EventArgs e) {
      OnComplete(e);
    }

    /// <summary>
    /// Keeps the original sender, so a listener receives the FileChecker or PicardFolderChecker
    /// that did the work.
    /// </summary>
    private void OnFileCheckStarted(object sender, EventArgs e) {
      if (m_ehFileCheckStarted != null) {
        m_ehFileCheckStarted(sender, e);
      }
    }

    private void OnFileCheckComplete(object sender, EventArgs e) {
      if (m_ehFileCheckComplete != null) {
        m_ehFileCheckComplete(sender, e);
      }
    }

    /// <summary>
    /// A method folder has a .m extension and an info.xml file inside; IO errors are traced and
    /// count as no match.
    /// </summary>
    private static bool IsMethodFolder(string folder) {
      if (String.IsNullOrEmpty(folder)){
        return false;
      }
      try {
        // Validate that the folder has a valid extension, and the folder contains the desired file.
        if (HasExtension(folder, ".m") &&
              (File.Exists(Path.Combine(folder, "info.xml")))) {
          return true;
        }
      } catch (IOException ex) {
        Trace.WriteLineIf(TraceSwitches.TraceError, ex, CatError);
      }
      return false;
    }

    /// <summary>
    /// A sample folder has a .d extension and an AcqData subfolder.
    /// </summary>
    private static bool IsSampleFolder(string folder) {
      if (String.IsNullOrEmpty(folder)) {
        return false;
      }
      try {
        // Validate that the folder has a valid extension, and the folder contains an Acqdata Sub-folder.
        if (HasExtension(folder, ".d") &&
              (Directory.Exists(Path.Combine(folder, "AcqData")))) {
          return true;
        }
      } catch (IOException ex) {
        Trace.WriteLineIf(TraceSwitches.TraceError, ex, CatError);
      }
      return false;
    }

    /// <summary>
    /// A study folder is recognized by its .s extension alone.
    /// </summary>
    private static bool IsStudyFolder(string folder) {
      if (String.IsNullOrEmpty(folder)) {
        return false;
      }
      try {
        if (HasExtension(folder, ".s")) {
          return true;
        }
      } catch (IOException ex) {
        Trace.WriteLineIf(TraceSwitches.TraceError, ex, CatError);
      }
      return false;
    }

    /// <summary>
    /// The comparison is ordinal and ignores case, so X.D matches .d; a name with no extension
    /// yields an empty string and never matches.
    /// </summary>
    private static bool HasExtension(string file, string ext) {
      string extension = Path.GetExtension(file);
      return (0 == String.Compare(extension, ext, StringComparison.OrdinalIgnoreCase));
    }

}
}
