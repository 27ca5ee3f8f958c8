/*
 * Collects per-file check results and writes them into one result table row. CheckerBase is the
 * abstract base for a checker: it follows the standard dispose pattern, raises Started and
 * Complete events, and lets subclasses expose PathName and fill a row through ApplyResults.
 * CheckResults holds the results for one file under fixed names, each as a value with an optional
 * error, together with the aborted, complete and exception state. Apply copies all of this into a
 * BatchFilesRow, joins every message with semicolons and sets the row's Error flag.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles
{
    /// <summary>Base class for CheckBatchRun classes
    /// </summary>
    public abstract class CheckerBase : IDisposable
    {
        #region Construction
        protected CheckerBase()
        {
        }
        ~CheckerBase()
        {
            // Passes false so that overrides release only unmanaged resources when the object was
            // never disposed explicitly.
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            // Follows Dispose(true) so the finalizer does not run the disposal a second time.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The base holds nothing to release; overrides should free managed resources only when
        /// disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion

        #region Attributes
        public abstract string PathName { get; }
        #endregion

        #region Results
        /// <summary>
        /// By default the row is left unchanged.
        /// </summary>
        public virtual void ApplyResults(CheckResultsDataSet.BatchFilesRow row)
        {
        }
        #endregion

        #region Thread Events
        private EventHandler m_ehStarted;
        public event EventHandler Started
        {
            add { m_ehStarted += value; }
            remove { m_ehStarted -= value; }
        }
        private EventHandler m_ehComplete;
        public event EventHandler Complete
        {
            add { m_ehComplete += value; }
            remove { m_ehComplete -= value; }
        }
        protected virtual void OnStarted(EventArgs e)
        {
            // The checker is passed as sender; with no handlers attached nothing happens.
            if (null != m_ehStarted) { m_ehStarted(this, e); }
        }
        protected virtual void OnComplete(EventArgs e)
        {
            if (null != m_ehComplete) { m_ehComplete(this, e); }
        }
        #endregion
    }

    /// <summary>
    /// Per-file results, keyed by the name constants below, plus the aborted, complete and
    /// exception state of the check.
    /// </summary>
    public class CheckResults
    {
        // The individual results names.
        public const string HashCodeValid = "HashCodeValid";
        public const string AuditTrailValid = "AuditTrailValid";
        public const string DataVersion = "DataVersion";
        public const string AnalysisTimestamp = "AnalysisTimestamp";
        public const string LastWrittenTime = "LastWrittenTime";

        /// <summary>
        /// Pairs a result value with an error message; either can be set without the other.
        /// </summary>
        private class Result
        {
            #region Internal Properties
            /// <summary>Gets or sets the internally stored Result value
            /// </summary>
            /// <value>The Result value</value>
            internal object Value
            {
                get { return m_value; }
                set { m_value = value; }
            }
            private object m_value;

            /// <summary>Gets or sets the internally stored Result error
            /// </summary>
            /// <value>The Result error</value>
            internal string Error
            {
                get { return m_error; }
                set { m_error = value; }
            }
            private string m_error;

            #endregion

            #region Cloning
            internal Result Clone()
            {
                // Copies references, so the value object is shared between the original and the
                // copy.
                return new Result() { m_value = m_value, m_error = m_error };
            }
            #endregion
        }

        public CheckResults(string file, FileType fileType)
        {
            m_file = file;
            m_fileType = fileType;
            m_results = new Dictionary<string, Result>();
        }

        public CheckResults Clone()
        {
            CheckResults cr = new CheckResults(m_file, m_fileType);
            cr.m_aborted = m_aborted;
            cr.m_complete = m_complete;
            // The exception object is shared, not duplicated; each Result entry is cloned
            // separately.
            cr.m_exception = m_exception;
            foreach (string key in m_results.Keys)
            {
                cr.m_results.Add(key, m_results[key].Clone());
            }
            return cr;
        }

        #region Comparison
        /// <summary>
        /// Identity rests on the file path alone, so two results for the same file are equal
        /// whatever they contain.
        /// </summary>
        public override int GetHashCode()
        { return m_file.GetHashCode(); }
        public override bool Equals(object obj)
        {
            CheckResults cr = obj as CheckResults;
            // Casting to object avoids calling the overloaded == operator recursively.
            if (null == (object)cr) { return false; }
            return m_file == cr.m_file;
        }
        public static bool operator ==(CheckResults cr1, CheckResults cr2)
        {
            // Two nulls are equal; null and non-null are not.
            if (null == (object)cr1)
            {
                return null == (object)cr2;
            }
            return cr1.Equals(cr2);
        }
        public static bool operator !=(CheckResults cr1, CheckResults cr2)
        {
            if (null == (object)cr1)
            {
                return null != (object)cr2;
            }
            return !cr1.Equals(cr2);
        }
        #endregion

        #region Input
        /// <summary>Gets the file to be checked
        /// </summary>
        /// <value>The checker file</value>
        public string File { get { return m_file; } }
        private string m_file;
        #endregion

        #region Output
        public bool Complete { get { return m_complete; } set { m_complete = value; } }
        public bool Aborted { get { return m_aborted; } set { m_aborted = value; } }
        public Exception Exception { get { return m_exception; } set { m_exception = value; } }
        public bool Contains(string key) { return m_results.ContainsKey(key); }
        /// <summary>
        /// Throws KeyNotFoundException for a name that was never set, so callers check Contains
        /// first, as ApplyColumn does.
        /// </summary>
        public object GetValue(string key) { return m_results[key].Value; }
        public void SetValue(string key, object value)
        {
            // Creates the entry on first use, so value and error can be set in either order.
            if ( ! m_results.ContainsKey(key) ) { m_results.Add(key, new Result()); }
            m_results[key].Value = value;
        }
        public string GetError(string key) { return m_results[key].Error; }
        public void SetError(string key, string error)
        {
            if (!m_results.ContainsKey(key)) { m_results.Add(key, new Result()); }
            m_results[key].Error = error;
        }
        FileType m_fileType;
        bool m_complete;
        bool m_aborted;
        Exception m_exception;
        Dictionary<string, Result> m_results;
        #endregion

        #region Application
        /// <summary>
        /// Does nothing for a null row. Messages are gathered in a fixed order: aborted, then the
        /// exception, then column errors in column order. For example, an aborted check whose
        /// HashCodeValid error is "x" yields the aborted message followed by ";x".
        /// </summary>
        public void Apply(CheckResultsDataSet.BatchFilesRow row)
        {
            if (null == row) { return; }

            StringBuilder errors = new StringBuilder();

            row.FilePath = File;
            row.FileType = m_fileType.ToString();

            if (Aborted)
            {
                if (0 < errors.Length) { errors.Append(";"); }
                errors.Append(Properties.Resources.Msg_Aborted);
            }
            if (null != Exception)
            {
                if (0 < errors.Length) { errors.Append(";"); }
                errors.Append(Exception.Message);
            }

            // The order of these calls sets the order of the column errors in Messages.
            ApplyColumn(row, DataVersion, errors);
            ApplyColumn(row, HashCodeValid, errors);
            ApplyColumn(row, AuditTrailValid, errors);
            ApplyColumn(row, AnalysisTimestamp, errors);
            ApplyColumn(row, LastWrittenTime, errors);

            // The row's Error flag is true exactly when at least one message was collected;
            // otherwise Messages is set to null.
            if (0 < errors.Length)
            {
                row.Messages = errors.ToString();
                row.Error = true;
            }
            else
            {
                row.SetMessagesNull();
                row.Error = false;
            }
        }
        private void ApplyColumn(CheckResultsDataSet.BatchFilesRow row, string column, StringBuilder errors)
        {
            if (Contains(column))
            {
                object value = GetValue(column);
                string error = GetError(column);

                // A null value leaves the existing cell unchanged rather than clearing it.
                if (null != value) { row[column] = value; }
                if (!string.IsNullOrEmpty(error))
                {
                    // Marks the error on the cell itself and also adds it to the row's combined
                    // messages.
                    row.SetColumnError(column, error);
                    if (0 < errors.Length) { errors.Append(";"); }
                    errors.Append(error);
                }
            }
            else { row[column] = Convert.DBNull; }
        }
        #endregion
    }
}
