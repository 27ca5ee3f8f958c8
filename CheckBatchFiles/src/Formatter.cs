/*
 * Base class for the output writers. Subclasses write one BatchFilesRow per call to Writer.
 * Dispose flushes and closes the underlying TextWriter only when closeOnDispose was set, so a
 * shared writer such as the console stays open.
 */
using System;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles {
  public abstract class Formatter : IDisposable {
    private TextWriter m_writer;
    private bool m_close;

    protected Formatter(TextWriter writer, bool closeOnDispose) {
      m_writer = writer;
      m_close = closeOnDispose;
    }

    ~Formatter() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// After disposal Writer is null, so no further rows can be written.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing && (m_writer != null)) {
        if (m_close) {
          m_writer.Flush();
          m_writer.Close();
        }
        m_writer = null;
      }
    }

    protected TextWriter Writer {
      get {
        return m_writer;
      }
    }

    /// <summary>
    /// Write a single <c>BatchFilesRow</c> to the output stream.
    /// </summary>
    /// <param name="row">A <c>CheckResultsDataSet.BatchFilesRow</c> object.</param>
    public abstract void WriteFileCheck(CheckResultsDataSet.BatchFilesRow row);
  }
}
