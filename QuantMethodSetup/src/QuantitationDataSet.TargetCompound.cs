/*
 * The TargetCompound table: one row per compound of a sample (or of the method),
 * keyed by BatchID, SampleID and CompoundID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public partial class QuantitationDataSet
    {
        /// <summary>
        /// Typed table for compound rows. The constructor fixes the schema. The column properties
        /// and per-column events give named access to it. The Add, Remove and Find methods wrap the
        /// row collection, so callers handle TargetCompoundRow values instead of plain DataRow
        /// objects. Every member addresses its column by a name string, so a string that drifts
        /// from the name declared in the constructor breaks only that member, and only when it is
        /// used.
        /// </summary>
        public class TargetCompoundDataTable : TypedTable<TargetCompoundRow>
        {
            /// <summary>
            /// The string passed to the base constructor is the table name. The five AddColumns
            /// calls then declare every column, grouped by .NET type, before the key is set. A
            /// column that is not declared here cannot be reached by the row properties below,
            /// since each of them looks its column up by name.
            /// </summary>
            public TargetCompoundDataTable()
                : base("TargetCompound")
            {
                // Each call takes its column names as one string with the names separated by
                // spaces. Every concatenated piece ends in a space so adjacent names stay apart.
                // Dropping one trailing space would fuse two names, for example
                // "RetentionTimeWindowCC" and "RightRetentionTimeDelta", and neither column would
                // then exist under its own name. All of these columns hold double, which the
                // double getters and setters on TargetCompoundRow depend on.
                AddColumns(typeof(double),
                    "AccuracyLimitMultiplierLOQ AccuracyMaximumPercentDeviation AreaCorrectionFactor " +
                    "AreaCorrectionMZ CCISTDResponseRatioLimitHigh CCISTDResponseRatioLimitLow " +
                    "CCResponseRatioLimitHigh CCResponseRatioLimitLow CollisionEnergy " +
                    "CollisionEnergyDelta CurveFitMinimumR2 DilutionHighestConcentration " +
                    "ExpectedConcentration FragmentorVoltage FragmentorVoltageDelta " +
                    "FullWidthHalfMaximumLimitHigh FullWidthHalfMaximumLimitLow ISTDConcentration " +
                    "ISTDResponseLimitHigh ISTDResponseLimitLow LeftRetentionTimeDelta LibraryMatchScore " +
                    "LibraryRetentionIndex LibraryRetentionTime LimitOfDetection LimitOfQuantitation MZ " +
                    "MZExtractionWindowFilterLeft MZExtractionWindowFilterRight MZScanRangeHigh " +
                    "MZScanRangeLow MatrixAConcentrationLimitHigh MatrixAConcentrationLimitLow " +
                    "MatrixBConcentrationLimitHigh MatrixBConcentrationLimitLow " +
                    "MatrixSpikeMaximumPercentDeviation MatrixSpikePercentRecoveryMaximum " +
                    "MatrixSpikePercentRecoveryMinimum MaximumBlankConcentration " +
                    "MaximumCCResponseFactorDeviation MethodDetectionLimit MinimumAverageResponseFactor " +
                    "MinimumCCRelativeResponseFactor MinimumPercentPurity MinimumSignalToNoiseRatio " +
                    "NeutralLossGain NoiseStandardDeviationMultiplier QCMaximumDeviation " +
                    "QCMaximumPercentRSD RelativeISTDMultiplier " +
                    "RelativeResponseFactorMaximumPercentDeviation " +
                    "RelativeRetentionTimeMaximumPercentDeviation ResponseCheckMinimum " +
                    "ResponseFactorMaximumPercentDeviation RetentionIndex RetentionTime " +
                    "RetentionTimeWindow RetentionTimeWindowCC RightRetentionTimeDelta " +
                    "RxUnlabeledIsotopicDilution RyLabeledIsotopicDilution SampleAmountLimitHigh " +
                    "SampleAmountLimitLow SelectedMZ SmoothingGaussianWidth " +
                    "SurrogateConcentrationLimitHigh SurrogateConcentrationLimitLow " +
                    "SurrogatePercentRecoveryMaximum SurrogatePercentRecoveryMinimum SymmetryLimitHigh " +
                    "SymmetryLimitLow UserCustomCalculationLimitHigh UserCustomCalculationLimitLow " +
                    "WavelengthExtractionRangeHigh WavelengthExtractionRangeLow " +
                    "WavelengthReferenceRangeHigh WavelengthReferenceRangeLow");
                // The three key columns and ISTDCompoundID are short. The values boxed in
                // FindByBatchIDSampleIDCompoundID and the short properties on the row use the same
                // type, so the key comparison and the Get<short> reads line up with the column
                // type.
                AddColumns(typeof(short),
                    "BatchID CompoundID ISTDCompoundID SampleID");
                // The string columns include NoiseRegions. It has no typed property on the row and
                // is read only by name, inside ParseNoiseRegions, which turns its text into
                // numeric regions.
                AddColumns(typeof(string),
                    "CASNumber CompoundGroup CompoundName CompoundType CurveFit CurveFitOrigin " +
                    "CurveFitWeight DilutionPattern IntegrationParameters Integrator IonPolarity " +
                    "MZExtractionWindowUnits NoiseAlgorithmType NoiseRegions PeakSelectionCriterion " +
                    "RetentionTimeDeltaUnits RetentionTimeWindowUnits ScanType SignalName SignalType " +
                    "Smoothing UncertaintyRelativeOrAbsolute");
                // Boolean columns, read with Get<bool> on the row. Where a flag may be left empty,
                // the matching Is...Null method tells an empty cell apart from a stored false.
                AddColumns(typeof(bool),
                    "ISTDFlag QuantitateByHeight TimeReferenceFlag");
                // These four columns are int, not short like the ID columns, and the row reads
                // them with Get<int>. If a name moves to another AddColumns group, the type
                // argument of its getter has to follow.
                AddColumns(typeof(int),
                    "MaximumNumberOfHits SignalInstance SmoothingFunctionWidth TimeSegment");
                // This call comes after all AddColumns calls because the key names columns that
                // must already exist. The order BatchID, SampleID, CompoundID is also the order in
                // which FindByBatchIDSampleIDCompoundID passes its values. As a primary key, the
                // three values together identify at most one row.
                SetPrimaryKey("BatchID SampleID CompoundID");
            }

            /// <summary>
            /// Each column property looks its column up by name on every call instead of caching
            /// it. The string indexer of DataColumnCollection returns null for an unknown name, so
            /// a mistyped string gives null rather than an exception. Not every declared column has
            /// a property here; the others are reached through Columns by name.
            /// </summary>
            public DataColumn AccuracyLimitMultiplierLOQColumn { get { return Columns["AccuracyLimitMultiplierLOQ"]; } }
            public DataColumn AccuracyMaximumPercentDeviationColumn { get { return Columns["AccuracyMaximumPercentDeviation"]; } }
            public DataColumn AreaCorrectionFactorColumn { get { return Columns["AreaCorrectionFactor"]; } }
            public DataColumn AreaCorrectionMZColumn { get { return Columns["AreaCorrectionMZ"]; } }
            public DataColumn CCISTDResponseRatioLimitHighColumn { get { return Columns["CCISTDResponseRatioLimitHigh"]; } }
            public DataColumn CCISTDResponseRatioLimitLowColumn { get { return Columns["CCISTDResponseRatioLimitLow"]; } }
            public DataColumn CCResponseRatioLimitHighColumn { get { return Columns["CCResponseRatioLimitHigh"]; } }
            public DataColumn CCResponseRatioLimitLowColumn { get { return Columns["CCResponseRatioLimitLow"]; } }
            public DataColumn CollisionEnergyDeltaColumn { get { return Columns["CollisionEnergyDelta"]; } }
            public DataColumn CompoundNameColumn { get { return Columns["CompoundName"]; } }
            public DataColumn CompoundTypeColumn { get { return Columns["CompoundType"]; } }
            public DataColumn CurveFitColumn { get { return Columns["CurveFit"]; } }
            public DataColumn CurveFitMinimumR2Column { get { return Columns["CurveFitMinimumR2"]; } }
            public DataColumn CurveFitOriginColumn { get { return Columns["CurveFitOrigin"]; } }
            public DataColumn CurveFitWeightColumn { get { return Columns["CurveFitWeight"]; } }
            public DataColumn FragmentorVoltageDeltaColumn { get { return Columns["FragmentorVoltageDelta"]; } }
            public DataColumn FullWidthHalfMaximumLimitHighColumn { get { return Columns["FullWidthHalfMaximumLimitHigh"]; } }
            public DataColumn FullWidthHalfMaximumLimitLowColumn { get { return Columns["FullWidthHalfMaximumLimitLow"]; } }
            public DataColumn ISTDCompoundIDColumn { get { return Columns["ISTDCompoundID"]; } }
            public DataColumn ISTDConcentrationColumn { get { return Columns["ISTDConcentration"]; } }
            public DataColumn ISTDFlagColumn { get { return Columns["ISTDFlag"]; } }
            public DataColumn ISTDResponseLimitLowColumn { get { return Columns["ISTDResponseLimitLow"]; } }
            public DataColumn IntegratorColumn { get { return Columns["Integrator"]; } }
            public DataColumn IonPolarityColumn { get { return Columns["IonPolarity"]; } }
            public DataColumn LeftRetentionTimeDeltaColumn { get { return Columns["LeftRetentionTimeDelta"]; } }
            public DataColumn LimitOfDetectionColumn { get { return Columns["LimitOfDetection"]; } }
            public DataColumn LimitOfQuantitationColumn { get { return Columns["LimitOfQuantitation"]; } }
            public DataColumn MZColumn { get { return Columns["MZ"]; } }
            public DataColumn MZExtractionWindowFilterLeftColumn { get { return Columns["MZExtractionWindowFilterLeft"]; } }
            public DataColumn MZExtractionWindowFilterRightColumn { get { return Columns["MZExtractionWindowFilterRight"]; } }
            public DataColumn MZExtractionWindowUnitsColumn { get { return Columns["MZExtractionWindowUnits"]; } }
            public DataColumn MZScanRangeHighColumn { get { return Columns["MZScanRangeHigh"]; } }
            public DataColumn MZScanRangeLowColumn { get { return Columns["MZScanRangeLow"]; } }
            public DataColumn MatrixAConcentrationLimitLowColumn { get { return Columns["MatrixAConcentrationLimitLow"]; } }
            public DataColumn MatrixBConcentrationLimitLowColumn { get { return Columns["MatrixBConcentrationLimitLow"]; } }
            public DataColumn MatrixSpikeMaximumPercentDeviationColumn { get { return Columns["MatrixSpikeMaximumPercentDeviation"]; } }
            public DataColumn MatrixSpikePercentRecoveryMinimumColumn { get { return Columns["MatrixSpikePercentRecoveryMinimum"]; } }
            public DataColumn MaximumBlankConcentrationColumn { get { return Columns["MaximumBlankConcentration"]; } }
            public DataColumn MaximumCCResponseFactorDeviationColumn { get { return Columns["MaximumCCResponseFactorDeviation"]; } }
            public DataColumn MaximumNumberOfHitsColumn { get { return Columns["MaximumNumberOfHits"]; } }
            public DataColumn MethodDetectionLimitColumn { get { return Columns["MethodDetectionLimit"]; } }
            public DataColumn MinimumAverageResponseFactorColumn { get { return Columns["MinimumAverageResponseFactor"]; } }
            public DataColumn MinimumCCRelativeResponseFactorColumn { get { return Columns["MinimumCCRelativeResponseFactor"]; } }
            public DataColumn MinimumPercentPurityColumn { get { return Columns["MinimumPercentPurity"]; } }
            public DataColumn MinimumSignalToNoiseRatioColumn { get { return Columns["MinimumSignalToNoiseRatio"]; } }
            public DataColumn NeutralLossGainColumn { get { return Columns["NeutralLossGain"]; } }
            public DataColumn NoiseAlgorithmTypeColumn { get { return Columns["NoiseAlgorithmType"]; } }
            public DataColumn NoiseRegionsColumn { get { return Columns["NoiseRegions"]; } }
            public DataColumn NoiseStandardDeviationMultiplierColumn { get { return Columns["NoiseStandardDeviationMultiplier"]; } }
            public DataColumn QCMaximumDeviationColumn { get { return Columns["QCMaximumDeviation"]; } }
            public DataColumn QCMaximumPercentRSDColumn { get { return Columns["QCMaximumPercentRSD"]; } }
            public DataColumn QuantitateByHeightColumn { get { return Columns["QuantitateByHeight"]; } }
            public DataColumn RelativeISTDMultiplierColumn { get { return Columns["RelativeISTDMultiplier"]; } }
            public DataColumn RelativeResponseFactorMaximumPercentDeviationColumn { get { return Columns["RelativeResponseFactorMaximumPercentDeviation"]; } }
            public DataColumn RelativeRetentionTimeMaximumPercentDeviationColumn { get { return Columns["RelativeRetentionTimeMaximumPercentDeviation"]; } }
            public DataColumn ResponseCheckMinimumColumn { get { return Columns["ResponseCheckMinimum"]; } }
            public DataColumn ResponseFactorMaximumPercentDeviationColumn { get { return Columns["ResponseFactorMaximumPercentDeviation"]; } }
            public DataColumn RetentionTimeColumn { get { return Columns["RetentionTime"]; } }
            public DataColumn RetentionTimeDeltaUnitsColumn { get { return Columns["RetentionTimeDeltaUnits"]; } }
            public DataColumn RetentionTimeWindowColumn { get { return Columns["RetentionTimeWindow"]; } }
            public DataColumn RetentionTimeWindowCCColumn { get { return Columns["RetentionTimeWindowCC"]; } }
            public DataColumn RetentionTimeWindowUnitsColumn { get { return Columns["RetentionTimeWindowUnits"]; } }
            public DataColumn RightRetentionTimeDeltaColumn { get { return Columns["RightRetentionTimeDelta"]; } }
            public DataColumn RxUnlabeledIsotopicDilutionColumn { get { return Columns["RxUnlabeledIsotopicDilution"]; } }
            public DataColumn RyLabeledIsotopicDilutionColumn { get { return Columns["RyLabeledIsotopicDilution"]; } }
            public DataColumn SampleAmountLimitHighColumn { get { return Columns["SampleAmountLimitHigh"]; } }
            public DataColumn SampleAmountLimitLowColumn { get { return Columns["SampleAmountLimitLow"]; } }
            public DataColumn ScanTypeColumn { get { return Columns["ScanType"]; } }
            public DataColumn SelectedMZColumn { get { return Columns["SelectedMZ"]; } }
            public DataColumn SignalNameColumn { get { return Columns["SignalName"]; } }
            public DataColumn SignalTypeColumn { get { return Columns["SignalType"]; } }
            public DataColumn SmoothingColumn { get { return Columns["Smoothing"]; } }
            public DataColumn SmoothingFunctionWidthColumn { get { return Columns["SmoothingFunctionWidth"]; } }
            public DataColumn SmoothingGaussianWidthColumn { get { return Columns["SmoothingGaussianWidth"]; } }
            public DataColumn SurrogateConcentrationLimitLowColumn { get { return Columns["SurrogateConcentrationLimitLow"]; } }
            public DataColumn SurrogatePercentRecoveryMinimumColumn { get { return Columns["SurrogatePercentRecoveryMinimum"]; } }
            public DataColumn SymmetryLimitHighColumn { get { return Columns["SymmetryLimitHigh"]; } }
            public DataColumn SymmetryLimitLowColumn { get { return Columns["SymmetryLimitLow"]; } }
            public DataColumn TimeReferenceFlagColumn { get { return Columns["TimeReferenceFlag"]; } }
            public DataColumn TimeSegmentColumn { get { return Columns["TimeSegment"]; } }
            public DataColumn UncertaintyRelativeOrAbsoluteColumn { get { return Columns["UncertaintyRelativeOrAbsolute"]; } }
            public DataColumn UserCustomCalculationLimitHighColumn { get { return Columns["UserCustomCalculationLimitHigh"]; } }
            public DataColumn UserCustomCalculationLimitLowColumn { get { return Columns["UserCustomCalculationLimitLow"]; } }
            public DataColumn WavelengthExtractionRangeLowColumn { get { return Columns["WavelengthExtractionRangeLow"]; } }
            public DataColumn WavelengthReferenceRangeLowColumn { get { return Columns["WavelengthReferenceRangeLow"]; } }
            /// <summary>
            /// Each event passes its handler, together with one column name, to AddColumnHandler on
            /// subscribe and to RemoveColumnHandler on unsubscribe. The event list is separate from
            /// the column properties: CollisionEnergy and FragmentorVoltage, for example, have an
            /// event but no column property on this table.
            /// </summary>
            public event DataColumnChangeEventHandler CollisionEnergyChanged { add { AddColumnHandler("CollisionEnergy", value); } remove { RemoveColumnHandler("CollisionEnergy", value); } }
            public event DataColumnChangeEventHandler CollisionEnergyDeltaChanged { add { AddColumnHandler("CollisionEnergyDelta", value); } remove { RemoveColumnHandler("CollisionEnergyDelta", value); } }
            public event DataColumnChangeEventHandler FragmentorVoltageChanged { add { AddColumnHandler("FragmentorVoltage", value); } remove { RemoveColumnHandler("FragmentorVoltage", value); } }
            public event DataColumnChangeEventHandler FragmentorVoltageDeltaChanged { add { AddColumnHandler("FragmentorVoltageDelta", value); } remove { RemoveColumnHandler("FragmentorVoltageDelta", value); } }
            public event DataColumnChangeEventHandler IntegrationParametersChanged { add { AddColumnHandler("IntegrationParameters", value); } remove { RemoveColumnHandler("IntegrationParameters", value); } }
            public event DataColumnChangeEventHandler IntegratorChanged { add { AddColumnHandler("Integrator", value); } remove { RemoveColumnHandler("Integrator", value); } }
            public event DataColumnChangeEventHandler IonPolarityChanged { add { AddColumnHandler("IonPolarity", value); } remove { RemoveColumnHandler("IonPolarity", value); } }
            public event DataColumnChangeEventHandler LeftRetentionTimeDeltaChanged { add { AddColumnHandler("LeftRetentionTimeDelta", value); } remove { RemoveColumnHandler("LeftRetentionTimeDelta", value); } }
            public event DataColumnChangeEventHandler MZChanged { add { AddColumnHandler("MZ", value); } remove { RemoveColumnHandler("MZ", value); } }
            public event DataColumnChangeEventHandler MZExtractionWindowFilterLeftChanged { add { AddColumnHandler("MZExtractionWindowFilterLeft", value); } remove { RemoveColumnHandler("MZExtractionWindowFilterLeft", value); } }
            public event DataColumnChangeEventHandler MZExtractionWindowFilterRightChanged { add { AddColumnHandler("MZExtractionWindowFilterRight", value); } remove { RemoveColumnHandler("MZExtractionWindowFilterRight", value); } }
            public event DataColumnChangeEventHandler MZScanRangeHighChanged { add { AddColumnHandler("MZScanRangeHigh", value); } remove { RemoveColumnHandler("MZScanRangeHigh", value); } }
            public event DataColumnChangeEventHandler MZScanRangeLowChanged { add { AddColumnHandler("MZScanRangeLow", value); } remove { RemoveColumnHandler("MZScanRangeLow", value); } }
            public event DataColumnChangeEventHandler NeutralLossGainChanged { add { AddColumnHandler("NeutralLossGain", value); } remove { RemoveColumnHandler("NeutralLossGain", value); } }
            public event DataColumnChangeEventHandler PeakSelectionCriterionChanged { add { AddColumnHandler("PeakSelectionCriterion", value); } remove { RemoveColumnHandler("PeakSelectionCriterion", value); } }
            public event DataColumnChangeEventHandler RetentionTimeChanged { add { AddColumnHandler("RetentionTime", value); } remove { RemoveColumnHandler("RetentionTime", value); } }
            public event DataColumnChangeEventHandler RetentionTimeDeltaUnitsChanged { add { AddColumnHandler("RetentionTimeDeltaUnits", value); } remove { RemoveColumnHandler("RetentionTimeDeltaUnits", value); } }
            public event DataColumnChangeEventHandler RightRetentionTimeDeltaChanged { add { AddColumnHandler("RightRetentionTimeDelta", value); } remove { RemoveColumnHandler("RightRetentionTimeDelta", value); } }
            public event DataColumnChangeEventHandler ScanTypeChanged { add { AddColumnHandler("ScanType", value); } remove { RemoveColumnHandler("ScanType", value); } }
            public event DataColumnChangeEventHandler SelectedMZChanged { add { AddColumnHandler("SelectedMZ", value); } remove { RemoveColumnHandler("SelectedMZ", value); } }
            public event DataColumnChangeEventHandler SignalInstanceChanged { add { AddColumnHandler("SignalInstance", value); } remove { RemoveColumnHandler("SignalInstance", value); } }
            public event DataColumnChangeEventHandler SignalNameChanged { add { AddColumnHandler("SignalName", value); } remove { RemoveColumnHandler("SignalName", value); } }
            public event DataColumnChangeEventHandler SignalTypeChanged { add { AddColumnHandler("SignalType", value); } remove { RemoveColumnHandler("SignalType", value); } }
            public event DataColumnChangeEventHandler SmoothingChanged { add { AddColumnHandler("Smoothing", value); } remove { RemoveColumnHandler("Smoothing", value); } }
            public event DataColumnChangeEventHandler SmoothingFunctionWidthChanged { add { AddColumnHandler("SmoothingFunctionWidth", value); } remove { RemoveColumnHandler("SmoothingFunctionWidth", value); } }
            public event DataColumnChangeEventHandler SmoothingGaussianWidthChanged { add { AddColumnHandler("SmoothingGaussianWidth", value); } remove { RemoveColumnHandler("SmoothingGaussianWidth", value); } }
            public event DataColumnChangeEventHandler TimeReferenceFlagChanged { add { AddColumnHandler("TimeReferenceFlag", value); } remove { RemoveColumnHandler("TimeReferenceFlag", value); } }
            public event DataColumnChangeEventHandler TimeSegmentChanged { add { AddColumnHandler("TimeSegment", value); } remove { RemoveColumnHandler("TimeSegment", value); } }

            public TargetCompoundRow NewTargetCompoundRow()
            {
                // NewRow builds a detached row with this table's schema through the
                // NewRowFromBuilder override below, which is why the cast holds. The row is not
                // part of the table until AddTargetCompoundRow is called. BatchID, SampleID and
                // CompoundID should be filled in before that, because the key is checked when the
                // row is added.
                return (TargetCompoundRow)NewRow();
            }

            public void AddTargetCompoundRow(TargetCompoundRow row)
            {
                // Rows.Add checks the row against the table's constraints. A row whose three key
                // values equal those of a row already present raises a ConstraintException, and a
                // row that already belongs to a table raises an ArgumentException. In those cases
                // the row is not added.
                Rows.Add(row);
            }

            public void RemoveTargetCompoundRow(TargetCompoundRow row)
            {
                // Rows.Remove detaches the row outright instead of only marking it Deleted. It
                // behaves like Delete followed by AcceptChanges, so no deleted-row record remains
                // for a later change set.
                Rows.Remove(row);
            }

            /// <summary>
            /// The row with the key, or null.
            /// </summary>
            public TargetCompoundRow FindByBatchIDSampleIDCompoundID(short batchID, short sampleID, short compoundID)
            {
                // The three values are boxed shorts given in the key's column order, BatchID,
                // SampleID, CompoundID, the same order as in SetPrimaryKey. Swapping two of them
                // looks up a different row or none. Example: batch 1, sample 3, compound 12
                // becomes new object[] { 1, 3, 12 }. Rows.Find raises a MissingPrimaryKeyException
                // if the table has no primary key.
                return (TargetCompoundRow)Rows.Find(new object[] { batchID, sampleID, compoundID });
            }

            /// <summary>
            /// DataTable.Clone and Copy create their new table through CreateInstance. Returning
            /// this type keeps copies typed, so their rows are TargetCompoundRow as well.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                // A new instance runs the constructor above, so it starts empty but with every
                // column and the key already in place. Copy then fills it with rows; Clone leaves
                // it empty.
                return new TargetCompoundDataTable();
            }

            /// <summary>
            /// DataTable calls this for each row it creates, including rows from NewRow and from
            /// loading or merging data. This is what lets the casts in NewTargetCompoundRow and
            /// FindByBatchIDSampleIDCompoundID hold.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                // The builder carries what the base DataRow needs to bind the new row to this
                // table's columns and storage.
                return new TargetCompoundRow(builder);
            }
        }

        /// <summary>
        /// One compound's settings as a typed row. Getters read through Get with the type each
        /// column was given in the table constructor; setters write through the DataRow indexer.
        /// Many properties are get-only, and CompoundGroup, IntegrationParameters,
        /// LibraryRetentionIndex, LibraryRetentionTime and RetentionIndex are set-only, so those
        /// columns are read or written elsewhere only by name.
        /// </summary>
        public class TargetCompoundRow : TypedRow
        {
            /// <summary>
            /// The constructor is internal, so code outside the assembly obtains rows through the
            /// table's NewRow path and not by constructing them.
            /// </summary>
            internal TargetCompoundRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// Check the matching Is...Null method before reading a column that may be empty, as
            /// GetCompoundName does. The type argument of each Get call must match the group the
            /// column was added to in the table constructor, which is double for this one.
            /// </summary>
            public double AccuracyMaximumPercentDeviation { get { return Get<double>("AccuracyMaximumPercentDeviation"); } }
            public double AreaCorrectionFactor { get { return Get<double>("AreaCorrectionFactor"); } }
            public double AreaCorrectionMZ { get { return Get<double>("AreaCorrectionMZ"); } }
            /// <summary>
            /// BatchID, SampleID and CompoundID form the key. Setting one of them on a row already
            /// in the table changes that row's key. A value that makes the key equal another row's
            /// key raises a ConstraintException.
            /// </summary>
            public short BatchID { get { return Get<short>("BatchID"); } set { this["BatchID"] = value; } }
            public string CASNumber { get { return Get<string>("CASNumber"); } set { this["CASNumber"] = value; } }
            public double CCISTDResponseRatioLimitHigh { get { return Get<double>("CCISTDResponseRatioLimitHigh"); } }
            public double CCISTDResponseRatioLimitLow { get { return Get<double>("CCISTDResponseRatioLimitLow"); } }
            public double CCResponseRatioLimitHigh { get { return Get<double>("CCResponseRatioLimitHigh"); } }
            public double CCResponseRatioLimitLow { get { return Get<double>("CCResponseRatioLimitLow"); } }
            public double CollisionEnergyDelta { get { return Get<double>("CollisionEnergyDelta"); } }
            /// <summary>
            /// This property can only be written. Reading CompoundGroup back needs
            /// this["CompoundGroup"] or the table's columns.
            /// </summary>
            public string CompoundGroup { set { this["CompoundGroup"] = value; } }
            public short CompoundID { get { return Get<short>("CompoundID"); } set { this["CompoundID"] = value; } }
            /// <summary>
            /// When the name may be missing, callers use GetCompoundName, which checks
            /// IsCompoundNameNull before this getter runs.
            /// </summary>
            public string CompoundName { get { return Get<string>("CompoundName"); } set { this["CompoundName"] = value; } }
            public string CompoundType { get { return Get<string>("CompoundType"); } set { this["CompoundType"] = value; } }
            public string CurveFit { get { return Get<string>("CurveFit"); } }
            public double CurveFitMinimumR2 { get { return Get<double>("CurveFitMinimumR2"); } }
            public string CurveFitOrigin { get { return Get<string>("CurveFitOrigin"); } }
            public string CurveFitWeight { get { return Get<string>("CurveFitWeight"); } }
            public double DilutionHighestConcentration { get { return Get<double>("DilutionHighestConcentration"); } }
            public string DilutionPattern { get { return Get<string>("DilutionPattern"); } }
            public double ExpectedConcentration { get { return Get<double>("ExpectedConcentration"); } }
            public double FragmentorVoltageDelta { get { return Get<double>("FragmentorVoltageDelta"); } }
            public double FullWidthHalfMaximumLimitHigh { get { return Get<double>("FullWidthHalfMaximumLimitHigh"); } }
            public double FullWidthHalfMaximumLimitLow { get { return Get<double>("FullWidthHalfMaximumLimitLow"); } }
            /// <summary>
            /// The getter reads ISTDCompoundID as short because the constructor put that column in
            /// the short group with the key columns.
            /// </summary>
            public short ISTDCompoundID { get { return Get<short>("ISTDCompoundID"); } }
            public double ISTDConcentration { get { return Get<double>("ISTDConcentration"); } }
            public bool ISTDFlag { get { return Get<bool>("ISTDFlag"); } set { this["ISTDFlag"] = value; } }
            public double ISTDResponseLimitHigh { get { return Get<double>("ISTDResponseLimitHigh"); } }
            public double ISTDResponseLimitLow { get { return Get<double>("ISTDResponseLimitLow"); } }
            public string IntegrationParameters { set { this["IntegrationParameters"] = value; } }
            public string Integrator { get { return Get<string>("Integrator"); } set { this["Integrator"] = value; } }
            public string IonPolarity { get { return Get<string>("IonPolarity"); } set { this["IonPolarity"] = value; } }
            public double LeftRetentionTimeDelta { get { return Get<double>("LeftRetentionTimeDelta"); } set { this["LeftRetentionTimeDelta"] = value; } }
            public double LibraryMatchScore { get { return Get<double>("LibraryMatchScore"); } set { this["LibraryMatchScore"] = value; } }
            public double LibraryRetentionIndex { set { this["LibraryRetentionIndex"] = value; } }
            public double LibraryRetentionTime { set { this["LibraryRetentionTime"] = value; } }
            public double LimitOfDetection { get { return Get<double>("LimitOfDetection"); } }
            public double LimitOfQuantitation { get { return Get<double>("LimitOfQuantitation"); } }
            /// <summary>
            /// Setters write through the DataRow indexer. On a row that is already in a table, this
            /// raises the table's ColumnChanging and ColumnChanged events before and after the
            /// value is stored. MZ, SelectedMZ and NeutralLossGain are among the double columns
            /// that can be written this way.
            /// </summary>
            public double MZ { get { return Get<double>("MZ"); } set { this["MZ"] = value; } }
            public double MZExtractionWindowFilterLeft { get { return Get<double>("MZExtractionWindowFilterLeft"); } }
            public double MZExtractionWindowFilterRight { get { return Get<double>("MZExtractionWindowFilterRight"); } }
            public string MZExtractionWindowUnits { get { return Get<string>("MZExtractionWindowUnits"); } }
            public double MZScanRangeHigh { get { return Get<double>("MZScanRangeHigh"); } }
            public double MZScanRangeLow { get { return Get<double>("MZScanRangeLow"); } }
            public double MatrixAConcentrationLimitHigh { get { return Get<double>("MatrixAConcentrationLimitHigh"); } }
            public double MatrixAConcentrationLimitLow { get { return Get<double>("MatrixAConcentrationLimitLow"); } }
            public double MatrixBConcentrationLimitHigh { get { return Get<double>("MatrixBConcentrationLimitHigh"); } }
            public double MatrixBConcentrationLimitLow { get { return Get<double>("MatrixBConcentrationLimitLow"); } }
            public double MatrixSpikeMaximumPercentDeviation { get { return Get<double>("MatrixSpikeMaximumPercentDeviation"); } }
            public double MatrixSpikePercentRecoveryMaximum { get { return Get<double>("MatrixSpikePercentRecoveryMaximum"); } }
            public double MatrixSpikePercentRecoveryMinimum { get { return Get<double>("MatrixSpikePercentRecoveryMinimum"); } }
            public double MaximumBlankConcentration { get { return Get<double>("MaximumBlankConcentration"); } }
            public double MaximumCCResponseFactorDeviation { get { return Get<double>("MaximumCCResponseFactorDeviation"); } }
            public double MethodDetectionLimit { get { return Get<double>("MethodDetectionLimit"); } }
            public double MinimumAverageResponseFactor { get { return Get<double>("MinimumAverageResponseFactor"); } }
            public double MinimumCCRelativeResponseFactor { get { return Get<double>("MinimumCCRelativeResponseFactor"); } }
            public double MinimumPercentPurity { get { return Get<double>("MinimumPercentPurity"); } }
            public double MinimumSignalToNoiseRatio { get { return Get<double>("MinimumSignalToNoiseRatio"); } }
            public double NeutralLossGain { get { return Get<double>("NeutralLossGain"); } set { this["NeutralLossGain"] = value; } }
            public string NoiseAlgorithmType { get { return Get<string>("NoiseAlgorithmType"); } }
            public double NoiseStandardDeviationMultiplier { get { return Get<double>("NoiseStandardDeviationMultiplier"); } }
            public string PeakSelectionCriterion { get { return Get<string>("PeakSelectionCriterion"); } set { this["PeakSelectionCriterion"] = value; } }
            public double QCMaximumDeviation { get { return Get<double>("QCMaximumDeviation"); } }
            public double QCMaximumPercentRSD { get { return Get<double>("QCMaximumPercentRSD"); } }
            public bool QuantitateByHeight { get { return Get<bool>("QuantitateByHeight"); } }
            public double RelativeResponseFactorMaximumPercentDeviation { get { return Get<double>("RelativeResponseFactorMaximumPercentDeviation"); } }
            public double RelativeRetentionTimeMaximumPercentDeviation { get { return Get<double>("RelativeRetentionTimeMaximumPercentDeviation"); } }
            public double ResponseCheckMinimum { get { return Get<double>("ResponseCheckMinimum"); } }
            public double ResponseFactorMaximumPercentDeviation { get { return Get<double>("ResponseFactorMaximumPercentDeviation"); } }
            /// <summary>
            /// Like CompoundGroup, RetentionIndex has only a setter. The table also has no
            /// RetentionIndexColumn property, so reading the value goes through the column name.
            /// </summary>
            public double RetentionIndex { set { this["RetentionIndex"] = value; } }
            public double RetentionTime { get { return Get<double>("RetentionTime"); } set { this["RetentionTime"] = value; } }
            public string RetentionTimeDeltaUnits { get { return Get<string>("RetentionTimeDeltaUnits"); } }
            public double RetentionTimeWindow { get { return Get<double>("RetentionTimeWindow"); } }
            public double RetentionTimeWindowCC { get { return Get<double>("RetentionTimeWindowCC"); } }
            public string RetentionTimeWindowUnits { get { return Get<string>("RetentionTimeWindowUnits"); } }
            public double RightRetentionTimeDelta { get { return Get<double>("RightRetentionTimeDelta"); } set { this["RightRetentionTimeDelta"] = value; } }
            public double RxUnlabeledIsotopicDilution { get { return Get<double>("RxUnlabeledIsotopicDilution"); } }
            public double RyLabeledIsotopicDilution { get { return Get<double>("RyLabeledIsotopicDilution"); } }
            public double SampleAmountLimitHigh { get { return Get<double>("SampleAmountLimitHigh"); } }
            public double SampleAmountLimitLow { get { return Get<double>("SampleAmountLimitLow"); } }
            public short SampleID { get { return Get<short>("SampleID"); } set { this["SampleID"] = value; } }
            public string ScanType { get { return Get<string>("ScanType"); } set { this["ScanType"] = value; } }
            public double SelectedMZ { get { return Get<double>("SelectedMZ"); } set { this["SelectedMZ"] = value; } }
            /// <summary>
            /// SignalInstance, SmoothingFunctionWidth and TimeSegment are int columns and are read
            /// with Get&lt;int&gt;. Reading them as short, like the ID columns, would not match
            /// their column type.
            /// </summary>
            public int SignalInstance { get { return Get<int>("SignalInstance"); } }
            public string SignalType { get { return Get<string>("SignalType"); } }
            public string Smoothing { get { return Get<string>("Smoothing"); } }
            public int SmoothingFunctionWidth { get { return Get<int>("SmoothingFunctionWidth"); } }
            /// <summary>
            /// SmoothingGaussianWidth is double while SmoothingFunctionWidth is int, matching the
            /// groups they were added to in the table constructor.
            /// </summary>
            public double SmoothingGaussianWidth { get { return Get<double>("SmoothingGaussianWidth"); } }
            public double SurrogateConcentrationLimitHigh { get { return Get<double>("SurrogateConcentrationLimitHigh"); } }
            public double SurrogateConcentrationLimitLow { get { return Get<double>("SurrogateConcentrationLimitLow"); } }
            public double SurrogatePercentRecoveryMaximum { get { return Get<double>("SurrogatePercentRecoveryMaximum"); } }
            public double SurrogatePercentRecoveryMinimum { get { return Get<double>("SurrogatePercentRecoveryMinimum"); } }
            public double SymmetryLimitHigh { get { return Get<double>("SymmetryLimitHigh"); } }
            public double SymmetryLimitLow { get { return Get<double>("SymmetryLimitLow"); } }
            public bool TimeReferenceFlag { get { return Get<bool>("TimeReferenceFlag"); } }
            public int TimeSegment { get { return Get<int>("TimeSegment"); } set { this["TimeSegment"] = value; } }
            public string UncertaintyRelativeOrAbsolute { get { return Get<string>("UncertaintyRelativeOrAbsolute"); } }
            public double UserCustomCalculationLimitHigh { get { return Get<double>("UserCustomCalculationLimitHigh"); } }
            public double UserCustomCalculationLimitLow { get { return Get<double>("UserCustomCalculationLimitLow"); } }
            public double WavelengthExtractionRangeHigh { get { return Get<double>("WavelengthExtractionRangeHigh"); } }
            public double WavelengthExtractionRangeLow { get { return Get<double>("WavelengthExtractionRangeLow"); } }
            public double WavelengthReferenceRangeHigh { get { return Get<double>("WavelengthReferenceRangeHigh"); } }
            public double WavelengthReferenceRangeLow { get { return Get<double>("WavelengthReferenceRangeLow"); } }

            /// <summary>
            /// Each Is...Null method asks about its column by name. Use it before the matching
            /// getter, and to tell an empty cell apart from a stored zero, empty string or false.
            /// </summary>
            public bool IsAccuracyLimitMultiplierLOQNull() { return IsNull("AccuracyLimitMultiplierLOQ"); }
            public bool IsAccuracyMaximumPercentDeviationNull() { return IsNull("AccuracyMaximumPercentDeviation"); }
            public bool IsAreaCorrectionFactorNull() { return IsNull("AreaCorrectionFactor"); }
            public bool IsAreaCorrectionMZNull() { return IsNull("AreaCorrectionMZ"); }
            public bool IsCASNumberNull() { return IsNull("CASNumber"); }
            public bool IsCCISTDResponseRatioLimitHighNull() { return IsNull("CCISTDResponseRatioLimitHigh"); }
            public bool IsCCISTDResponseRatioLimitLowNull() { return IsNull("CCISTDResponseRatioLimitLow"); }
            public bool IsCCResponseRatioLimitHighNull() { return IsNull("CCResponseRatioLimitHigh"); }
            public bool IsCCResponseRatioLimitLowNull() { return IsNull("CCResponseRatioLimitLow"); }
            public bool IsCollisionEnergyDeltaNull() { return IsNull("CollisionEnergyDelta"); }
            public bool IsCompoundNameNull() { return IsNull("CompoundName"); }
            public bool IsCompoundTypeNull() { return IsNull("CompoundType"); }
            public bool IsCurveFitNull() { return IsNull("CurveFit"); }
            public bool IsCurveFitMinimumR2Null() { return IsNull("CurveFitMinimumR2"); }
            public bool IsCurveFitOriginNull() { return IsNull("CurveFitOrigin"); }
            public bool IsCurveFitWeightNull() { return IsNull("CurveFitWeight"); }
            public bool IsExpectedConcentrationNull() { return IsNull("ExpectedConcentration"); }
            public bool IsFragmentorVoltageDeltaNull() { return IsNull("FragmentorVoltageDelta"); }
            public bool IsFullWidthHalfMaximumLimitHighNull() { return IsNull("FullWidthHalfMaximumLimitHigh"); }
            public bool IsFullWidthHalfMaximumLimitLowNull() { return IsNull("FullWidthHalfMaximumLimitLow"); }
            public bool IsISTDCompoundIDNull() { return IsNull("ISTDCompoundID"); }
            public bool IsISTDConcentrationNull() { return IsNull("ISTDConcentration"); }
            public bool IsISTDFlagNull() { return IsNull("ISTDFlag"); }
            public bool IsISTDResponseLimitHighNull() { return IsNull("ISTDResponseLimitHigh"); }
            public bool IsISTDResponseLimitLowNull() { return IsNull("ISTDResponseLimitLow"); }
            public bool IsIntegratorNull() { return IsNull("Integrator"); }
            public bool IsIonPolarityNull() { return IsNull("IonPolarity"); }
            public bool IsLeftRetentionTimeDeltaNull() { return IsNull("LeftRetentionTimeDelta"); }
            public bool IsLibraryMatchScoreNull() { return IsNull("LibraryMatchScore"); }
            public bool IsLimitOfDetectionNull() { return IsNull("LimitOfDetection"); }
            public bool IsLimitOfQuantitationNull() { return IsNull("LimitOfQuantitation"); }
            public bool IsMZNull() { return IsNull("MZ"); }
            public bool IsMZExtractionWindowFilterLeftNull() { return IsNull("MZExtractionWindowFilterLeft"); }
            public bool IsMZExtractionWindowFilterRightNull() { return IsNull("MZExtractionWindowFilterRight"); }
            public bool IsMZExtractionWindowUnitsNull() { return IsNull("MZExtractionWindowUnits"); }
            public bool IsMZScanRangeHighNull() { return IsNull("MZScanRangeHigh"); }
            public bool IsMZScanRangeLowNull() { return IsNull("MZScanRangeLow"); }
            public bool IsMatrixAConcentrationLimitHighNull() { return IsNull("MatrixAConcentrationLimitHigh"); }
            public bool IsMatrixAConcentrationLimitLowNull() { return IsNull("MatrixAConcentrationLimitLow"); }
            public bool IsMatrixBConcentrationLimitHighNull() { return IsNull("MatrixBConcentrationLimitHigh"); }
            public bool IsMatrixBConcentrationLimitLowNull() { return IsNull("MatrixBConcentrationLimitLow"); }
            public bool IsMatrixSpikeMaximumPercentDeviationNull() { return IsNull("MatrixSpikeMaximumPercentDeviation"); }
            public bool IsMatrixSpikePercentRecoveryMaximumNull() { return IsNull("MatrixSpikePercentRecoveryMaximum"); }
            public bool IsMatrixSpikePercentRecoveryMinimumNull() { return IsNull("MatrixSpikePercentRecoveryMinimum"); }
            public bool IsMaximumBlankConcentrationNull() { return IsNull("MaximumBlankConcentration"); }
            public bool IsMaximumCCResponseFactorDeviationNull() { return IsNull("MaximumCCResponseFactorDeviation"); }
            public bool IsMaximumNumberOfHitsNull() { return IsNull("MaximumNumberOfHits"); }
            public bool IsMethodDetectionLimitNull() { return IsNull("MethodDetectionLimit"); }
            public bool IsMinimumAverageResponseFactorNull() { return IsNull("MinimumAverageResponseFactor"); }
            public bool IsMinimumCCRelativeResponseFactorNull() { return IsNull("MinimumCCRelativeResponseFactor"); }
            public bool IsMinimumPercentPurityNull() { return IsNull("MinimumPercentPurity"); }
            public bool IsMinimumSignalToNoiseRatioNull() { return IsNull("MinimumSignalToNoiseRatio"); }
            public bool IsNeutralLossGainNull() { return IsNull("NeutralLossGain"); }
            public bool IsNoiseAlgorithmTypeNull() { return IsNull("NoiseAlgorithmType"); }
            public bool IsNoiseStandardDeviationMultiplierNull() { return IsNull("NoiseStandardDeviationMultiplier"); }
            public bool IsPeakSelectionCriterionNull() { return IsNull("PeakSelectionCriterion"); }
            public bool IsQCMaximumDeviationNull() { return IsNull("QCMaximumDeviation"); }
            public bool IsQCMaximumPercentRSDNull() { return IsNull("QCMaximumPercentRSD"); }
            public bool IsQuantitateByHeightNull() { return IsNull("QuantitateByHeight"); }
            public bool IsRelativeISTDMultiplierNull() { return IsNull("RelativeISTDMultiplier"); }
            public bool IsRelativeResponseFactorMaximumPercentDeviationNull() { return IsNull("RelativeResponseFactorMaximumPercentDeviation"); }
            public bool IsRelativeRetentionTimeMaximumPercentDeviationNull() { return IsNull("RelativeRetentionTimeMaximumPercentDeviation"); }
            public bool IsResponseCheckMinimumNull() { return IsNull("ResponseCheckMinimum"); }
            public bool IsResponseFactorMaximumPercentDeviationNull() { return IsNull("ResponseFactorMaximumPercentDeviation"); }
            public bool IsRetentionTimeNull() { return IsNull("RetentionTime"); }
            public bool IsRetentionTimeDeltaUnitsNull() { return IsNull("RetentionTimeDeltaUnits"); }
            public bool IsRetentionTimeWindowNull() { return IsNull("RetentionTimeWindow"); }
            public bool IsRetentionTimeWindowCCNull() { return IsNull("RetentionTimeWindowCC"); }
            public bool IsRetentionTimeWindowUnitsNull() { return IsNull("RetentionTimeWindowUnits"); }
            public bool IsRightRetentionTimeDeltaNull() { return IsNull("RightRetentionTimeDelta"); }
            public bool IsRxUnlabeledIsotopicDilutionNull() { return IsNull("RxUnlabeledIsotopicDilution"); }
            public bool IsRyLabeledIsotopicDilutionNull() { return IsNull("RyLabeledIsotopicDilution"); }
            public bool IsSampleAmountLimitHighNull() { return IsNull("SampleAmountLimitHigh"); }
            public bool IsSampleAmountLimitLowNull() { return IsNull("SampleAmountLimitLow"); }
            public bool IsScanTypeNull() { return IsNull("ScanType"); }
            public bool IsSelectedMZNull() { return IsNull("SelectedMZ"); }
            public bool IsSignalInstanceNull() { return IsNull("SignalInstance"); }
            public bool IsSignalNameNull() { return IsNull("SignalName"); }
            public bool IsSignalTypeNull() { return IsNull("SignalType"); }
            public bool IsSmoothingNull() { return IsNull("Smoothing"); }
            public bool IsSmoothingFunctionWidthNull() { return IsNull("SmoothingFunctionWidth"); }
            public bool IsSmoothingGaussianWidthNull() { return IsNull("SmoothingGaussianWidth"); }
            public bool IsSurrogateConcentrationLimitHighNull() { return IsNull("SurrogateConcentrationLimitHigh"); }
            public bool IsSurrogateConcentrationLimitLowNull() { return IsNull("SurrogateConcentrationLimitLow"); }
            public bool IsSurrogatePercentRecoveryMaximumNull() { return IsNull("SurrogatePercentRecoveryMaximum"); }
            public bool IsSurrogatePercentRecoveryMinimumNull() { return IsNull("SurrogatePercentRecoveryMinimum"); }
            public bool IsSymmetryLimitHighNull() { return IsNull("SymmetryLimitHigh"); }
            public bool IsSymmetryLimitLowNull() { return IsNull("SymmetryLimitLow"); }
            public bool IsTimeReferenceFlagNull() { return IsNull("TimeReferenceFlag"); }
            public bool IsTimeSegmentNull() { return IsNull("TimeSegment"); }
            public bool IsUncertaintyRelativeOrAbsoluteNull() { return IsNull("UncertaintyRelativeOrAbsolute"); }
            public bool IsUserCustomCalculationLimitHighNull() { return IsNull("UserCustomCalculationLimitHigh"); }
            public bool IsUserCustomCalculationLimitLowNull() { return IsNull("UserCustomCalculationLimitLow"); }
            public bool IsWavelengthExtractionRangeHighNull() { return IsNull("WavelengthExtractionRangeHigh"); }
            public bool IsWavelengthExtractionRangeLowNull() { return IsNull("WavelengthExtractionRangeLow"); }
            public bool IsWavelengthReferenceRangeHighNull() { return IsNull("WavelengthReferenceRangeHigh"); }
            public bool IsWavelengthReferenceRangeLowNull() { return IsNull("WavelengthReferenceRangeLow"); }

            public TargetQualifierRow[] GetTargetQualifierRows()
            {
                // Both child lookups call GetChildRows with a relation and a column name of the
                // child table: QualifierID here and LevelID for calibration rows. The type
                // argument fixes the element type of the returned array.
                return GetChildRows<TargetQualifierRow>(QualifierRelation, "QualifierID");
            }

            public CalibrationRow[] GetCalibrationRows()
            {
                return GetChildRows<CalibrationRow>(CalibrationRelation, "LevelID");
            }

            /// <summary>
            /// The compound's name, or null when it has none.
            /// </summary>
            public string GetCompoundName()
            {
                // The null check runs first, so Get is never asked to read an empty name cell.
                return IsCompoundNameNull() ? null : CompoundName;
            }

            /// <summary>
            /// The regions of the NoiseRegions column, each {start, end} in minutes. The column
            /// holds "start-end" pairs in invariant notation separated by ';', for example
            /// "0.5-1.2;7.0-7.5". Empty when the column is empty; null when it does not parse or a
            /// region is empty or negative.
            /// </summary>
            public double[][] ParseNoiseRegions()
            {
                // An empty cell is read as the empty string, so a compound without noise regions
                // gets a zero-length array, not null. Null is kept for text that is present but
                // malformed. The cast relies on NoiseRegions being in the string group of the
                // table constructor.
                string text = IsNull("NoiseRegions") ? "" : (string)this["NoiseRegions"];
                // Regions are gathered here and returned only after every one parses. One bad
                // region therefore makes the whole result null, even when earlier regions were
                // valid: "0.5-1.2;x" gives null, not one region.
                List<double[]> regions = new List<double[]>();
                // RemoveEmptyEntries drops empty pieces, so a trailing or doubled separator does
                // no harm. "0.5-1.2;;7.0-7.5;" yields the same two regions as "0.5-1.2;7.0-7.5",
                // and ";" alone yields a zero-length array.
                foreach (string region in text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Splitting on '-' keeps empty pieces, so any other minus sign breaks the
                    // pair. "-1-2" splits into "", "1" and "2", and "1e-3-2" into "1e", "3" and
                    // "2". Both have three parts and so give null.
                    string[] ends = region.Split('-');
                    double start = 0;
                    double end = 0;
                    // The tests short-circuit left to right, so end is parsed only after start
                    // succeeds. NumberStyles.Float allows surrounding spaces, a decimal point and
                    // an exponent, but no thousands separator. The invariant culture fixes '.' as
                    // the decimal mark whatever the user's locale. So " 0.5 - 1.2 " parses and
                    // "0,5-1,2" does not. A region needs start of at least 0 and end strictly
                    // above it, so "7.5-7.0" and "2-2" both give null.
                    if (ends.Length != 2 ||
                        !double.TryParse(ends[0], NumberStyles.Float, CultureInfo.InvariantCulture, out start) ||
                        !double.TryParse(ends[1], NumberStyles.Float, CultureInfo.InvariantCulture, out end) ||
                        start < 0 || end <= start)
                    {
                        return null;
                    }
                    // Each region is stored as its own two-element array of start then end. For
                    // "0.5-1.2;7.0-7.5" the list becomes {0.5, 1.2} then {7.0, 7.5}, in text
                    // order, with no sorting and no merging of overlapping regions.
                    regions.Add(new double[] { start, end });
                }
                // ToArray copies the collected regions into a new array. When no region was found,
                // the result is a zero-length array.
                return regions.ToArray();
            }
        }
    }
}
