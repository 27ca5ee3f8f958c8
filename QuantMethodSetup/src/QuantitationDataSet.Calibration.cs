/*
 * The Calibration table: the calibration levels of a compound, keyed by the compound's key and
 * LevelID.
 */
using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public partial class QuantitationDataSet
    {
        /// <summary>
        /// Defines the Calibration table as a typed DataTable holding one CalibrationRow per
        /// calibration level of a compound in a sample, keyed by BatchID, SampleID, CompoundID and
        /// LevelID. The constructor sets up the columns and that four-part key. NewRowFromBuilder
        /// makes every created row a CalibrationRow, so NewCalibrationRow and the Find method can
        /// cast their results. Rows stay detached until AddCalibrationRow is called. Each row
        /// reaches its compound through CalibrationRelation, and IsLevelEnabled reads an empty
        /// LevelEnable as disabled.
        /// </summary>
        public class CalibrationDataTable : TypedTable<CalibrationRow>
        {
            public CalibrationDataTable()
                : base("Calibration")
            {
                AddColumns(typeof(short),
                    "BatchID CompoundID LevelID SampleID");
                AddColumns(typeof(string),
                    "CalibrationSTDPathName CalibrationType LevelName");
                // LevelAverageCounter has a null check on the row but no typed property, so its
                // value is reached through LevelAverageCounterColumn or the row indexer.
                AddColumns(typeof(int),
                    "LevelAverageCounter");
                AddColumns(typeof(double),
                    "LevelConcentration");
                AddColumns(typeof(bool),
                    "LevelEnable");
                // The key order here is the order Find expects: a level is identified within one
                // compound of one sample of one batch, so the same LevelID may recur for other
                // compounds.
                SetPrimaryKey("BatchID SampleID CompoundID LevelID");
            }

            public DataColumn CalibrationSTDPathNameColumn { get { return Columns["CalibrationSTDPathName"]; } }
            public DataColumn CalibrationTypeColumn { get { return Columns["CalibrationType"]; } }
            public DataColumn LevelAverageCounterColumn { get { return Columns["LevelAverageCounter"]; } }
            public DataColumn LevelConcentrationColumn { get { return Columns["LevelConcentration"]; } }
            public DataColumn LevelEnableColumn { get { return Columns["LevelEnable"]; } }
            public DataColumn LevelNameColumn { get { return Columns["LevelName"]; } }

            public CalibrationRow NewCalibrationRow()
            {
                // The cast holds because NewRow goes through NewRowFromBuilder; the new row stays
                // detached until AddCalibrationRow is called.
                return (CalibrationRow)NewRow();
            }

            public void AddCalibrationRow(CalibrationRow row)
            {
                Rows.Add(row);
            }

            public void RemoveCalibrationRow(CalibrationRow row)
            {
                // DataRowCollection.Remove drops the row at once rather than marking it deleted,
                // so the removal does not appear among the table's pending changes.
                Rows.Remove(row);
            }

            /// <summary>
            /// The row with the key, or null.
            /// </summary>
            public CalibrationRow FindByBatchIDSampleIDCompoundIDLevelID(short batchID, short sampleID, short compoundID, short levelID)
            {
                // The four values are matched to the key columns by position, batch first and
                // level last.
                return (CalibrationRow)Rows.Find(new object[] { batchID, sampleID, compoundID, levelID });
            }

            protected override DataTable CreateInstance()
            {
                // DataTable uses this when it clones or copies the table, so copies stay
                // CalibrationDataTable instances.
                return new CalibrationDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CalibrationRow(builder);
            }
        }

        public class CalibrationRow : TypedRow
        {
            internal CalibrationRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public short BatchID { get { return Get<short>("BatchID"); } set { this["BatchID"] = value; } }
            public string CalibrationSTDPathName { get { return Get<string>("CalibrationSTDPathName"); } }
            public string CalibrationType { get { return Get<string>("CalibrationType"); } set { this["CalibrationType"] = value; } }
            public short CompoundID { get { return Get<short>("CompoundID"); } set { this["CompoundID"] = value; } }
            public double LevelConcentration { get { return Get<double>("LevelConcentration"); } set { this["LevelConcentration"] = value; } }
            public bool LevelEnable { get { return Get<bool>("LevelEnable"); } set { this["LevelEnable"] = value; } }
            public short LevelID { get { return Get<short>("LevelID"); } set { this["LevelID"] = value; } }
            public string LevelName { get { return Get<string>("LevelName"); } set { this["LevelName"] = value; } }
            public short SampleID { get { return Get<short>("SampleID"); } set { this["SampleID"] = value; } }

            public bool IsCalibrationSTDPathNameNull() { return IsNull("CalibrationSTDPathName"); }
            public bool IsCalibrationTypeNull() { return IsNull("CalibrationType"); }
            public bool IsLevelAverageCounterNull() { return IsNull("LevelAverageCounter"); }
            public bool IsLevelConcentrationNull() { return IsNull("LevelConcentration"); }
            public bool IsLevelEnableNull() { return IsNull("LevelEnable"); }
            public bool IsLevelNameNull() { return IsNull("LevelName"); }

            public TargetCompoundRow TargetCompoundRowParent
            {
                // GetParentRow gives null when no compound row matches through
                // CalibrationRelation, so callers must allow for a level without its compound.
                get { return (TargetCompoundRow)GetParentRow(CalibrationRelation); }
            }

            public bool IsLevelEnabled()
            {
                // An empty LevelEnable counts as disabled, so a level counts as enabled only when
                // the column holds true; for example, null gives false and true gives true.
                return !IsLevelEnableNull() && LevelEnable;
            }
        }
    }
}
