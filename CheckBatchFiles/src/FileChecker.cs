/*
 * Checks one batch or report result file and records what it finds, field by field, in a
 * CheckResults object. Check runs _Check, which reads the last write time and then tries the
 * binary batch header. Only when that header is not recognized is the file opened as XML: its hash
 * code is verified, the QuantitationDataSet root is found, and the audit trail, analysis timestamp
 * and data version are read from that element's attributes. Expected file and format errors become
 * per-field errors, and any other exception is stored on the results. Writes go through m_lock so
 * another thread can take a snapshot while a signalled abort handle stops work between steps.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Xml;
using System.Globalization;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Security;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles {
  public class FileChecker : CheckerBase {
    private const string CatEnter = "[ENTER] FileChecker";
    private const string CatFinish = "[FINISH] FileChecker";
    private const string CatError = "[ERROR] FileChecker";

    // These fields are accessed by the job thread synchronously or asynchronously.
    private object m_lock = new object();
    /// <summary>
    /// Polled with a zero timeout by Aborted; null means the check cannot be cancelled.
    /// </summary>
    private WaitHandle m_abort;

    // These fields are only accessed in main thread.
    private CheckResults m_results;
    
    public FileChecker(string file, FileType fileType, WaitHandle abort) {
      m_abort = abort;
      m_results = new CheckResults(file, fileType);
    }
    public override string PathName {
      get {
        return m_results.File;
      }
    }

    /// <summary>
    /// Returns whatever m_results.Clone() gives while m_lock is held, so a caller on another thread
    /// sees the fields set so far rather than a half-written update.
    /// </summary>
    public CheckResults Results {
      get {
        CheckResults results;
        lock (m_lock) {
          results = m_results.Clone();
        }
        return results;
      }
    }

    /// <summary>
    /// Exceptions from the check are not rethrown: they are traced and stored in Exception on the
    /// results. OnComplete runs in finally, so listeners hear completion after a failure or an
    /// abort too.
    /// </summary>
    public void Check() {
      Trace.WriteLineIf(TraceSwitches.TraceInfo, "Enter - Check: " + m_results.File, CatEnter);
      try {
        OnStarted(EventArgs.Empty);

        _Check();

      } catch (Exception ex) {
        Trace.WriteLineIf(TraceSwitches.TraceError, ex, CatError);
        lock (m_lock) {
          m_results.Exception = ex;
        }
      } finally {
        OnComplete(EventArgs.Empty);
        Trace.WriteLineIf(TraceSwitches.TraceInfo, "Finish - Check: " + m_results.File, CatFinish);
      }
    }

    public override void ApplyResults(CheckResultsDataSet.BatchFilesRow row) {
      if (row == null) {
        throw new ArgumentNullException("row");
      }
      // Fills the row from the snapshot, so m_lock is not held while the row is written.
      CheckResults results = Results;
      results.Apply(row);
    }

    private void SetValue(string name, object value) {
      lock (m_lock) {
        m_results.SetValue(name, value);
      }
    }

    private void SetError(string name, string error) {
      lock (m_lock) {
         m_results.SetError(name, error);
      }
    }

    /// <summary>
    /// The abort handle is polled before each step, so an abort takes effect only between steps and
    /// not inside a file read; Aborted also flags the results as aborted.
    /// </summary>
    private void _Check() {
      if (Aborted) {
        return;
      }

      GetLastWriteTime(m_results.File);

      if (Aborted) {
        return;
      }

      // A recognized binary batch is finished after its header; the XML path runs only when
      // ReadFileHeader returns false.
      if (_CheckBin()) {
        return;
      }

      _CheckXml();
    }

    /// <summary>
    /// Reads only the binary header; logAttributes receives the analysis timestamp and data
    /// version. No hash-code or audit-trail field is set on this path.
    /// </summary>
    private bool _CheckBin() {
      BatchAttributes logAttributes = new BatchAttributes();
      int fileFormatVersion;
      int headerLength;
      int batchLength;
      int hashCodeLength;
      byte[] hashCodeValue;
      // FileShare.ReadWrite lets the file be opened even while another process holds it open for
      // writing.
      using (FileStream stream = new FileStream(m_results.File, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
        if (!BinaryBatch.ReadFileHeader(out fileFormatVersion, out headerLength, out batchLength, out hashCodeLength, out hashCodeValue, new BinaryReader(stream), logAttributes)) {
          return false;
        }
      }
      SetValue("AnalysisTimestamp", logAttributes.AnalysisTimeStamp);
      SetValue("DataVersion", logAttributes.DataVersion);
      lock (m_lock) {
        m_results.Complete = true;
      }
      return true;
    }

    private void _CheckXml() {
      if (Aborted) {
        return;
      }

      using (FileStream stream = new FileStream(m_results.File, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
        if (Aborted) {
          return;
        }
        // A failed or invalid hash is recorded as a HashCodeValid error and parsing still goes on.
        CheckHashCodeXml(stream);

        if (Aborted) {
          return;
        }
        // Rewind, because CheckHashCodeXml has read the stream.
        stream.Seek(0, SeekOrigin.Begin);

        XmlTextReader reader = new XmlTextReader(stream);
        // With no resolver, no external resource such as a DTD is fetched while parsing.
        reader.XmlResolver = null;

        if (Aborted) {
          return;
        }

        // BUG: we must check this node name specifically otherwise it will
        // read to first element with 'Batch' as prefix
        if (!reader.ReadToDescendant("QuantitationDataSet")) {
          // This exception is not caught in this method; Check stores it on the results.
          throw new XmlException(Properties.Resources.ExpMsg_FailedToLoadBatchRootElementNotFound);
        }

        if (Aborted) {
          return;
        }

        // The reader stays on the root element, and the three checks below only read its
        // attributes, so each sees the same element.
        string batchHashCode = reader.GetAttribute("HashCode");

        CheckAuditTrailXml(reader, batchHashCode);

        if (Aborted) {
          return;
        }
        CheckAnalysisTimeStampXml(reader);

        if (Aborted) {
          return;
        }
        CheckDataVersionXml(reader);
      }
      // Reached only when no abort return was taken; an aborted check does not set Complete here.
      lock (m_lock) {
        m_results.Complete = true;
      }
    }

    /// <summary>
    /// Expected file-system exceptions become an error on the LastWrittenTime field and the check
    /// carries on; any other exception is traced and rethrown to Check.
    /// </summary>
    private void GetLastWriteTime(string file) {
      Exception fileException = null;
      try {
        DateTime timestamp = File.GetLastWriteTime(file);
        SetValue("LastWrittenTime", timestamp);

      } catch (UnauthorizedAccessException ex) {
        fileException = ex;

      } catch (ArgumentException ex) {
        fileException = ex;

      } catch (PathTooLongException ex) {
        fileException = ex;

      } catch (IOException ex) {
        fileException = ex;

      } catch (NotSupportedException ex) {
        fileException = ex;

      } catch (Exception ex) {
        Trace.WriteLineIf(TraceSwitches.TraceError, ex, CatError);
        throw;

      } finally {
        if (fileException != null) {
          Trace.WriteLineIf(TraceSwitches.TraceError, fileException, CatError);
          SetError("LastWrittenTime", fileException.Message);
        }
      }
    }

    /// <summary>
    /// Sets HashCodeValid from BatchWriter.CheckHashCode, and an invalid hash also gets an error
    /// message. Argument, XML and access exceptions become an error on the same field; others go on
    /// to Check.
    /// </summary>
    private void CheckHashCodeXml(Stream stream) {
      Exception fileException = null;
      try {
        bool valid = BatchWriter.CheckHashCode(stream);

        // If an abort arrives during the hash check, its result is dropped.
        if (Aborted) {
          return;
        }
        SetValue("HashCodeValid", valid);

        if (!valid) {
          SetError("HashCodeValid", Properties.Resources.Msg_InvalidHashCode);
        }

      } catch (ArgumentException ex) {
        fileException = ex;

      } catch (XmlException ex) {
        fileException = ex;

      } catch (UnauthorizedAccessException ex) {
        fileException = ex;

      } catch (Exception ex) {
        Trace.WriteLineIf(TraceSwitches.TraceError, ex, CatError);
        throw;

      } finally {
        if (fileException != null) {
          Trace.WriteLineIf(TraceSwitches.TraceError, fileException, CatError);
          SetError("HashCodeValid", fileException.Message);
        }
      }
    }

    /// <summary>
    /// Runs only when the root's AuditTrail attribute is true; a missing, empty or false attribute
    /// leaves AuditTrailValid unset. Otherwise the audit trail must exist beside the file, pass its
    /// own hash check, have a QuantAuditTrail root and carry a hash equal to the batch's HashCode
    /// attribute.
    /// </summary>
    private void CheckAuditTrailXml(XmlReader reader, string batchHashCode) {
      Exception fileException = null;
      try {
        string stringValue = reader.GetAttribute("AuditTrail");
        if (string.IsNullOrEmpty(stringValue)) {
          return;
        }
        if (Aborted) {
          return;
        }

        // XmlConvert accepts true, false, 1 and 0; other text throws FormatException, which is
        // recorded below as an AuditTrailValid error.
        bool audittrail = XmlConvert.ToBoolean(stringValue);
        if (!audittrail) {
          return;
        }
        if (Aborted) {
          return;
        }
        string folder = Path.GetDirectoryName(m_results.File);
        string auditTrailFile = Path.GetFileName(m_results.File);

        // Example: Run1 plus the XML or binary batch extension maps to Run1.audit.xml in the same
        // folder. The report result file maps to ReportAuditTrailFileName, and any other name gets
        // .audit.xml appended, so data.txt becomes data.txt.audit.xml.
        string xmlextension = "." + FileUtilities.XmlBatchFileExtension;
        string binextension = "." + FileUtilities.BinBatchFileExtension;
        if (auditTrailFile.EndsWith(xmlextension, StringComparison.OrdinalIgnoreCase)) {
          auditTrailFile = auditTrailFile.Substring(0, auditTrailFile.Length - xmlextension.Length);
          auditTrailFile += ".audit.xml";
        } else if (auditTrailFile.EndsWith(binextension, StringComparison.OrdinalIgnoreCase)) {
          auditTrailFile = auditTrailFile.Substring(0, auditTrailFile.Length - binextension.Length);
          auditTrailFile += ".audit.xml";
        } else if(String.Compare(auditTrailFile, FileUtilities.ReportResultFileName, StringComparison.OrdinalIgnoreCase)==0){
          auditTrailFile=FileUtilities.ReportAuditTrailFileName;
        } else {
          auditTrailFile += ".audit.xml";
        }

        auditTrailFile = Path.Combine(folder, auditTrailFile);
        if (!File.Exists(auditTrailFile)) {
          SetError("AuditTrailValid", Properties.Resources.Msg_AuditTrailFileNotExist);
          return;
        }
        if (Aborted) {
          return;
        }

        using (Stream stream = new FileStream(auditTrailFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
          if (Aborted) {
            return;
          }

          // The audit trail's own hash, held in its hashCode attribute, is verified before any of
          // its attributes are read; the stream is then rewound for the reader.
          if (!XmlHashWriter.CheckHashCode(stream, "hashCode")) {
            SetError("AuditTrailValid", Properties.Resources.Msg_InvalidAuditTrailHashCode);
            return;
          }

          if (Aborted) {
            return;
          }
          stream.Seek(0, SeekOrigin.Begin);

          XmlTextReader auditTrailReader = new XmlTextReader(stream);
          auditTrailReader.XmlResolver = null;
          // BUG: we must check this node name specifically otherwise it will
          // read to first element with 'AuditTrail' as prefix
          if (!auditTrailReader.ReadToDescendant("QuantAuditTrail")) {
            SetError("AuditTrailValid", Properties.Resources.Msg_FailedToLoadAuditTrailRootElementNotFound);
            return;
          }
          // A report audit trail holds the hash in reportResultHashCode. When that is absent,
          // batchHashCode is compared instead, using case-sensitive string equality.
          string resultFileHashValue = auditTrailReader.GetAttribute("reportResultHashCode");

          if (!string.IsNullOrEmpty(resultFileHashValue)) {
            if (batchHashCode != resultFileHashValue) {
              SetError("AuditTrailValid", Properties.Resources.Msg_AudiTrailBatchHashError);
              return;
            }
          } else {
            resultFileHashValue = auditTrailReader.GetAttribute("batchHashCode");
            if (batchHashCode != resultFileHashValue) {
              SetError("AuditTrailValid", Properties.Resources.Msg_AudiTrailBatchHashError);
              return;
            }
          }
          
          // Set only after every test above has passed; each failure sets an error instead.
          SetValue("AuditTrailValid", true);
        }
      } catch (ArgumentException ex) {
        fileException = ex;

      } catch (FormatException ex) {
        fileException = ex;

      } catch (IOException ex) {
        fileException = ex;

      } catch (UnauthorizedAccessException ex) {
        fileException = ex;

      } catch (XmlException ex) {
        fileException = ex;

      } catch (Exception ex) {
        Trace.WriteLineIf(TraceSwitches.TraceError, ex, CatError);
        throw;

      } finally {
        if (fileException != null) {
          Trace.WriteLineIf(TraceSwitches.TraceError, fileException, CatError);
          SetError("AuditTrailValid", fileException.Message);
        }
      }
    }

    /// <summary>
    /// A missing or empty attribute is a field error. ArgumentException and FormatException (text
    /// that is not a date) are recorded on the field, and other exceptions are rethrown to Check,
    /// which stores them on the results.
    /// </summary>
    private void CheckAnalysisTimeStampXml(XmlReader reader) {
      try {
        string value = reader.GetAttribute("AnalysisTimeStamp");
        if (string.IsNullOrEmpty(value)) {
          SetError("AnalysisTimestamp", String.Format(CultureInfo.CurrentUICulture, Properties.Resources.Msg_BatchAttributeNotFound, "AnalysisTimestamp"));
          return;
        }

        // Local mode gives local time, the same mode XmlFormatter uses when it writes DateTime
        // values out.
        DateTime timestamp = XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Local);
        SetValue("AnalysisTimestamp", timestamp);

      } catch (ArgumentException ex) {
        Trace.WriteLineIf(TraceSwitches.TraceError, ex, CatError);
        SetError("AnalysisTimestamp", ex.Message);

      } catch (FormatException ex) {
        Trace.WriteLineIf(TraceSwitches.TraceError, ex, CatError);
        SetError("AnalysisTimestamp", ex.Message);

      } catch (Exception ex) {
        Trace.WriteLineIf(TraceSwitches.TraceError, ex, CatError);
        throw;
      }
    }
    
    /// <summary>
    /// Parses with the invariant culture, so "12" reads the same on every machine. Non-numeric or
    /// out-of-range text becomes a DataVersion error instead of failing the whole check.
    /// </summary>
    private void CheckDataVersionXml(XmlReader reader) {
      Exception fileException = null;
      try {
        string value = reader.GetAttribute("DataVersion");
        if (string.IsNullOrEmpty(value)) {
          SetError("DataVersion", String.Format(CultureInfo.CurrentUICulture, Properties.Resources.Msg_BatchAttributeNotFound, "DataVersion"));
          return;
        }

        int dataVersion = Int32.Parse(value, CultureInfo.InvariantCulture);
        SetValue("DataVersion", dataVersion);

      } catch (ArgumentException ex) {
        fileException = ex;

      } catch (FormatException ex) {
        fileException = ex;

      } catch (OverflowException ex) {
        fileException = ex;

      } catch (Exception ex) {
        Trace.WriteLineIf(TraceSwitches.TraceError, ex, CatError);
        throw;

      } finally {
        if (fileException != null) {
          Trace.WriteLineIf(TraceSwitches.TraceError, fileException, CatError);
          SetError("DataVersion", fileException.Message);
        }
      }
    }

    /// <summary>
    /// A non-blocking poll. Whenever it sees the signal it also flags the results as aborted, so
    /// partial results can be told apart.
    /// </summary>
    private bool Aborted {
      get {
        if ((m_abort != null) && (m_abort.WaitOne(0, false))) {
          lock (m_lock) {
            m_results.Aborted = true;
          }
          return true;
        }
        return false;
      }
    }
  }
}
