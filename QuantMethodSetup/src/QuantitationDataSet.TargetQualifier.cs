/*
 * The TargetQualifier table: the qualifier ions of a compound, keyed by the compound's key and
 * QualifierID.
 */
using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public partial class QuantitationDataSet
    {
        public class TargetQualifierDataTable : TypedTable<TargetQualifierRow>
        {
            /// <summary>
            /// Columns are added one group per type, and each space-separated name becomes one
            /// column. SetPrimaryKey looks its columns up by name, so it has to run after the key
            /// columns exist.
            /// </summary>
            public TargetQualifierDataTable()
                : base("TargetQualifier")
            {
                AddColumns(typeof(bool),
                    "AreaSum");
                AddColumns(typeof(short),
                    "BatchID CompoundID QualifierID SampleID");
                AddColumns(typeof(double),
                    "CollisionEnergy CollisionEnergyDelta FragmentorVoltage FragmentorVoltageDelta MZ " +
                    "MZExtractionWindowFilterLeft MZExtractionWindowFilterRight RelativeResponse " +
                    "SelectedMZ Uncertainty");
                AddColumns(typeof(string),
                    "IntegrationParameters MZExtractionWindowUnits");
                // Find expects key values in this order: BatchID, SampleID, CompoundID,
                // QualifierID. The first three are the child columns of the data set's relation to
                // TargetCompound. For example, qualifier 2 of compound 7 in sample 3 of batch 1
                // has the key (1, 3, 7, 2). A second row with the same key makes Rows.Add throw.
                SetPrimaryKey("BatchID SampleID CompoundID QualifierID");
            }

            public DataColumn CollisionEnergyDeltaColumn { get { return Columns["CollisionEnergyDelta"]; } }
            public DataColumn FragmentorVoltageDeltaColumn { get { return Columns["FragmentorVoltageDelta"]; } }
            public DataColumn MZColumn { get { return Columns["MZ"]; } }
            public DataColumn MZExtractionWindowUnitsColumn { get { return Columns["MZExtractionWindowUnits"]; } }
            public DataColumn RelativeResponseColumn { get { return Columns["RelativeResponse"]; } }
            public DataColumn SelectedMZColumn { get { return Columns["SelectedMZ"]; } }
            public DataColumn UncertaintyColumn { get { return Columns["Uncertainty"]; } }
            /// <summary>
            /// Adding or removing a handler on these events goes to TypedTable's per-column
            /// delegate list, keyed by column name. OnColumnChanged calls that list after the base
            /// ColumnChanged event, and only while ColumnEventsDisabled is false. A handler
            /// subscribed twice runs twice.
            /// </summary>
            public event DataColumnChangeEventHandler CollisionEnergyChanged { add { AddColumnHandler("CollisionEnergy", value); } remove { RemoveColumnHandler("CollisionEnergy", value); } }
            public event DataColumnChangeEventHandler CollisionEnergyDeltaChanged { add { AddColumnHandler("CollisionEnergyDelta", value); } remove { RemoveColumnHandler("CollisionEnergyDelta", value); } }
            public event DataColumnChangeEventHandler FragmentorVoltageChanged { add { AddColumnHandler("FragmentorVoltage", value); } remove { RemoveColumnHandler("FragmentorVoltage", value); } }
            public event DataColumnChangeEventHandler FragmentorVoltageDeltaChanged { add { AddColumnHandler("FragmentorVoltageDelta", value); } remove { RemoveColumnHandler("FragmentorVoltageDelta", value); } }
            public event DataColumnChangeEventHandler IntegrationParametersChanged { add { AddColumnHandler("IntegrationParameters", value); } remove { RemoveColumnHandler("IntegrationParameters", value); } }
            public event DataColumnChangeEventHandler MZChanged { add { AddColumnHandler("MZ", value); } remove { RemoveColumnHandler("MZ", value); } }
            public event DataColumnChangeEventHandler MZExtractionWindowFilterLeftChanged { add { AddColumnHandler("MZExtractionWindowFilterLeft", value); } remove { RemoveColumnHandler("MZExtractionWindowFilterLeft", value); } }
            public event DataColumnChangeEventHandler MZExtractionWindowFilterRightChanged { add { AddColumnHandler("MZExtractionWindowFilterRight", value); } remove { RemoveColumnHandler("MZExtractionWindowFilterRight", value); } }
            public event DataColumnChangeEventHandler SelectedMZChanged { add { AddColumnHandler("SelectedMZ", value); } remove { RemoveColumnHandler("SelectedMZ", value); } }

            /// <summary>
            /// NewRow builds the row through NewRowFromBuilder, so the cast holds. The row stays
            /// detached until it is added.
            /// </summary>
            public TargetQualifierRow NewTargetQualifierRow()
            {
                return (TargetQualifierRow)NewRow();
            }

            /// <summary>
            /// The data set's relation between compounds and qualifiers carries a foreign-key
            /// constraint. While constraints are enforced, a row whose BatchID, SampleID and
            /// CompoundID match no TargetCompound row is rejected here.
            /// </summary>
            public void AddTargetQualifierRow(TargetQualifierRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Rows.Remove takes the row out of the table completely rather than marking it
            /// Deleted, so no deleted version is left behind for a change set.
            /// </summary>
            public void RemoveTargetQualifierRow(TargetQualifierRow row)
            {
                Rows.Remove(row);
            }

            /// <summary>
            /// The row with the key, or null.
            /// </summary>
            public TargetQualifierRow FindByBatchIDSampleIDCompoundIDQualifierID(short batchID, short sampleID, short compoundID, short qualifierID)
            {
                // The values must be in the primary key order set in the constructor. In any other
                // order, Find looks up a different key.
                return (TargetQualifierRow)Rows.Find(new object[] { batchID, sampleID, compoundID, qualifierID });
            }

            /// <summary>
            /// DataTable calls this when it clones or copies the table, so a clone stays a
            /// TargetQualifierDataTable.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new TargetQualifierDataTable();
            }

            /// <summary>
            /// Every row the table creates, whether from NewRow or from loading XML, comes through
            /// here, which is why the casts to TargetQualifierRow elsewhere hold.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TargetQualifierRow(builder);
            }
        }

        /// <summary>
        /// Each typed getter reads through Get, which throws StrongTypingException when the column
        /// holds DBNull. Call the matching Is...Null method first for columns that may be empty.
        /// </summary>
        public class TargetQualifierRow : TypedRow
        {
            /// <summary>
            /// The constructor is internal, so rows come only from the table's NewRowFromBuilder.
            /// </summary>
            internal TargetQualifierRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public bool AreaSum { get { return Get<bool>("AreaSum"); } }
            /// <summary>
            /// On an attached row, setting a key column is checked against the primary key and the
            /// relation right away. Changing one key part to a value with no matching compound or
            /// an existing key fails while constraints are enforced.
            /// </summary>
            public short BatchID { get { return Get<short>("BatchID"); } set { this["BatchID"] = value; } }
            public double CollisionEnergyDelta { get { return Get<double>("CollisionEnergyDelta"); } }
            public short CompoundID { get { return Get<short>("CompoundID"); } set { this["CompoundID"] = value; } }
            public double FragmentorVoltageDelta { get { return Get<double>("FragmentorVoltageDelta"); } }
            public string IntegrationParameters { set { this["IntegrationParameters"] = value; } }
            public double MZ { get { return Get<double>("MZ"); } set { this["MZ"] = value; } }
            public double MZExtractionWindowFilterLeft { get { return Get<double>("MZExtractionWindowFilterLeft"); } }
            public double MZExtractionWindowFilterRight { get { return Get<double>("MZExtractionWindowFilterRight"); } }
            public string MZExtractionWindowUnits { get { return Get<string>("MZExtractionWindowUnits"); } }
            public short QualifierID { get { return Get<short>("QualifierID"); } set { this["QualifierID"] = value; } }
            public double RelativeResponse { get { return Get<double>("RelativeResponse"); } set { this["RelativeResponse"] = value; } }
            public short SampleID { get { return Get<short>("SampleID"); } set { this["SampleID"] = value; } }
            public double SelectedMZ { get { return Get<double>("SelectedMZ"); } set { this["SelectedMZ"] = value; } }
            public double Uncertainty { get { return Get<double>("Uncertainty"); } }

            /// <summary>
            /// These checks test the raw value for DBNull and never throw, unlike the typed getters
            /// above.
            /// </summary>
            public bool IsAreaSumNull() { return IsNull("AreaSum"); }
            public bool IsCollisionEnergyDeltaNull() { return IsNull("CollisionEnergyDelta"); }
            public bool IsFragmentorVoltageDeltaNull() { return IsNull("FragmentorVoltageDelta"); }
            public bool IsMZNull() { return IsNull("MZ"); }
            public bool IsMZExtractionWindowFilterLeftNull() { return IsNull("MZExtractionWindowFilterLeft"); }
            public bool IsMZExtractionWindowFilterRightNull() { return IsNull("MZExtractionWindowFilterRight"); }
            public bool IsMZExtractionWindowUnitsNull() { return IsNull("MZExtractionWindowUnits"); }
            public bool IsRelativeResponseNull() { return IsNull("RelativeResponse"); }
            public bool IsSelectedMZNull() { return IsNull("SelectedMZ"); }
            public bool IsUncertaintyNull() { return IsNull("Uncertainty"); }

            /// <summary>
            /// The parent compound is looked up through the qualifier relation by BatchID, SampleID
            /// and CompoundID. For example, qualifier (1, 3, 7, 2) has the compound (1, 3, 7) as
            /// its parent. The result is null when no compound row matches.
            /// </summary>
            public TargetCompoundRow TargetCompoundRowParent
            {
                get { return (TargetCompoundRow)GetParentRow(QualifierRelation); }
            }
        }
    }
}
