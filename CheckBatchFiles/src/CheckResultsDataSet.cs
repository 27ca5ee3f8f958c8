/*
 * Typed data set of the check results: one BatchFiles row per checked file or folder. The column
 * order is the grid's, and so the order of exported fields. FilePath is not unique, because the
 * same path may be reported twice.
 */
using System;
using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.CheckBatchFiles
{
    /// <summary>
    /// A data set holding one table, built and added in the constructor; BatchFiles returns that
    /// same table instance, so rows added through it belong to this set.
    /// </summary>
    public class CheckResultsDataSet : DataSet
    {
        private BatchFilesDataTable m_tableBatchFiles;

        public CheckResultsDataSet()
        {
            DataSetName = "CheckResultsDataSet";
            m_tableBatchFiles = new BatchFilesDataTable();
            Tables.Add(m_tableBatchFiles);
        }

        public BatchFilesDataTable BatchFiles
        {
            get { return m_tableBatchFiles; }
        }

        /// <summary>
        /// A typed table whose columns are all made in its constructor; the three overrides below
        /// make every row it creates a BatchFilesRow.
        /// </summary>
        public class BatchFilesDataTable : DataTable
        {
            private DataColumn m_columnHashCodeValid;

            public BatchFilesDataTable()
                : base("BatchFiles")
            {
                // Only Error has a default, so a new row reads Error as false. HashCodeValid and
                // Messages hold DBNull until they are set, and their getters' casts throw on
                // DBNull, so set them before reading them.
                Columns.Add("Error", typeof(bool)).DefaultValue = false;
                Columns.Add("FilePath", typeof(string));
                Columns.Add("FileType", typeof(string));
                // The HashCodeValid column is kept so HashCodeValidColumn can hand it out without
                // a lookup by name.
                m_columnHashCodeValid = Columns.Add("HashCodeValid", typeof(bool));
                Columns.Add("AuditTrailValid", typeof(bool));
                Columns.Add("DataVersion", typeof(int));
                Columns.Add("AnalysisTimestamp", typeof(DateTime));
                Columns.Add("LastWrittenTime", typeof(DateTime));
                Columns.Add("Messages", typeof(string));
            }

            public DataColumn HashCodeValidColumn
            {
                get { return m_columnHashCodeValid; }
            }

            /// <summary>
            /// NewRow builds the row through NewRowFromBuilder, so the cast holds. The row is
            /// detached until AddBatchFilesRow adds it.
            /// </summary>
            public BatchFilesRow NewBatchFilesRow()
            {
                return (BatchFilesRow)NewRow();
            }

            public void AddBatchFilesRow(BatchFilesRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Clone and Copy create their table through this, so a copy is again a
            /// BatchFilesDataTable with the same columns.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new BatchFilesDataTable();
            }

            protected override Type GetRowType()
            {
                return typeof(BatchFilesRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new BatchFilesRow(builder);
            }
        }

        public class BatchFilesRow : DataRow
        {
            /// <summary>
            /// Internal, so rows come only from the table's NewRowFromBuilder.
            /// </summary>
            internal BatchFilesRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public bool Error
            {
                // Each typed property reads and writes the column by its name, so a renamed column
                // must be renamed here too.
                get { return (bool)this["Error"]; }
                set { this["Error"] = value; }
            }

            public string FilePath
            {
                get { return (string)this["FilePath"]; }
                set { this["FilePath"] = value; }
            }

            public string FileType
            {
                get { return (string)this["FileType"]; }
                set { this["FileType"] = value; }
            }

            public bool HashCodeValid
            {
                get { return (bool)this["HashCodeValid"]; }
                set { this["HashCodeValid"] = value; }
            }

            public string Messages
            {
                get { return (string)this["Messages"]; }
                set { this["Messages"] = value; }
            }

            /// <summary>
            /// The columns with no typed getter are cleared through these methods; DBNull marks a
            /// value the check could not give, such as a file with no data version.
            /// </summary>
            public void SetAuditTrailValidNull()
            {
                this["AuditTrailValid"] = Convert.DBNull;
            }

            public void SetDataVersionNull()
            {
                this["DataVersion"] = Convert.DBNull;
            }

            public void SetAnalysisTimestampNull()
            {
                this["AnalysisTimestamp"] = Convert.DBNull;
            }

            public void SetLastWrittenTimeNull()
            {
                this["LastWrittenTime"] = Convert.DBNull;
            }

            public void SetMessagesNull()
            {
                this["Messages"] = Convert.DBNull;
            }
        }
    }
}
