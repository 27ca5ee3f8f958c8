/*
 * The Batch table: one row per sample of a batch, keyed by BatchID and SampleID; BatchID -1 and
 * SampleID -1 is the method's own sample. SeparationTechnique and ChromatographyType hold the names
 * of the sample's acquisition kind.
 */
using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public partial class QuantitationDataSet
    {
        /// <summary>
        /// Defines the Batch table as a typed DataTable holding one BatchRow per sample, keyed by
        /// the BatchID and SampleID pair. The constructor declares the columns and that key.
        /// NewRowFromBuilder makes every row the table creates a BatchRow, which is what lets
        /// NewBatchRow and FindByBatchIDSampleID cast their results. A new row stays detached until
        /// AddBatchRow puts it in Rows. Each BatchRow reads its values by column name and reaches
        /// its compounds through CompoundRelation.
        /// </summary>
        public class BatchDataTable : TypedTable<BatchRow>
        {
            public BatchDataTable()
                : base("Batch")
            {
                // Each space-separated name becomes a column of the given type; the names must
                // match the strings that the column properties and BatchRow look up.
                AddColumns(typeof(short),
                    "BatchID CalibrationReferenceSampleID SampleID");
                AddColumns(typeof(string),
                    "ChromatographyType DataFileName DataPathName LevelName SampleType SeparationTechnique");
                AddColumns(typeof(double),
                    "Dilution SampleAmount TotalSampleAmount");
                // The two columns form one composite key, so rows may share a BatchID as long as
                // their SampleIDs differ, and Find takes its values in this same order.
                SetPrimaryKey("BatchID SampleID");
            }

            public DataColumn BatchIDColumn { get { return Columns["BatchID"]; } }
            public DataColumn DataFileNameColumn { get { return Columns["DataFileName"]; } }
            public DataColumn DataPathNameColumn { get { return Columns["DataPathName"]; } }
            public DataColumn DilutionColumn { get { return Columns["Dilution"]; } }
            public DataColumn LevelNameColumn { get { return Columns["LevelName"]; } }
            public DataColumn SampleAmountColumn { get { return Columns["SampleAmount"]; } }
            public DataColumn SampleIDColumn { get { return Columns["SampleID"]; } }
            public DataColumn SampleTypeColumn { get { return Columns["SampleType"]; } }
            public DataColumn TotalSampleAmountColumn { get { return Columns["TotalSampleAmount"]; } }

            public BatchRow NewBatchRow()
            {
                // DataTable.NewRow builds the row through NewRowFromBuilder below, so the cast
                // holds; the row is not in the table until AddBatchRow is called.
                return (BatchRow)NewRow();
            }

            public void AddBatchRow(BatchRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// The row with the key, or null.
            /// </summary>
            public BatchRow FindByBatchIDSampleID(short batchID, short sampleID)
            {
                // DataRowCollection.Find matches the values to the key columns by position, so
                // batchID must come before sampleID.
                return (BatchRow)Rows.Find(new object[] { batchID, sampleID });
            }

            protected override DataTable CreateInstance()
            {
                // DataTable calls this when it clones or copies the table, so the copy is again a
                // BatchDataTable.
                return new BatchDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new BatchRow(builder);
            }
        }

        public class BatchRow : TypedRow
        {
            internal BatchRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public short BatchID { get { return Get<short>("BatchID"); } set { this["BatchID"] = value; } }
            /// <summary>
            /// This property and the others without a setter are read-only here; writing them goes
            /// through the row indexer with the column name.
            /// </summary>
            public short CalibrationReferenceSampleID { get { return Get<short>("CalibrationReferenceSampleID"); } }
            public string DataFileName { get { return Get<string>("DataFileName"); } set { this["DataFileName"] = value; } }
            public string DataPathName { get { return Get<string>("DataPathName"); } set { this["DataPathName"] = value; } }
            public double Dilution { get { return Get<double>("Dilution"); } }
            public string LevelName { get { return Get<string>("LevelName"); } }
            public double SampleAmount { get { return Get<double>("SampleAmount"); } }
            public short SampleID { get { return Get<short>("SampleID"); } set { this["SampleID"] = value; } }
            public string SampleType { get { return Get<string>("SampleType"); } }
            public double TotalSampleAmount { get { return Get<double>("TotalSampleAmount"); } }

            /// <summary>
            /// Each check lets a caller test a column for an empty value before reading its typed
            /// property.
            /// </summary>
            public bool IsCalibrationReferenceSampleIDNull() { return IsNull("CalibrationReferenceSampleID"); }
            public bool IsDataFileNameNull() { return IsNull("DataFileName"); }
            public bool IsDataPathNameNull() { return IsNull("DataPathName"); }
            public bool IsDilutionNull() { return IsNull("Dilution"); }
            public bool IsLevelNameNull() { return IsNull("LevelName"); }
            public bool IsSampleAmountNull() { return IsNull("SampleAmount"); }
            public bool IsSampleTypeNull() { return IsNull("SampleType"); }
            public bool IsTotalSampleAmountNull() { return IsNull("TotalSampleAmount"); }

            public TargetCompoundRow[] GetTargetCompoundRows()
            {
                // Collects the TargetCompoundRow children reached from this sample through
                // CompoundRelation.
                return GetChildRows<TargetCompoundRow>(CompoundRelation, "CompoundID");
            }
        }
    }
}
