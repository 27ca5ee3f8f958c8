/*
 * The method edited in a context: a quantitation data set whose rows all carry BatchID -1 and
 * SampleID -1, starting with the method's own sample row. Its batch attributes are kept in the
 * ExtendedProperties. SaveAs writes the method file (the tables as XML, the attributes and the
 * hash code on the root element QuantitationDataSet); ImportFromFile reads one back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Agilent.CommandContext;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.Security;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class MethodDataSet : QuantitationDataSet
    {
        private const short MethodID = -1;
        internal const double DefaultMZExtractionWindow = 0.5;
        internal const string DefaultMZExtractionWindowUnits = "AMU";
        private const double DefaultQualifierUncertainty = 20.0;

        private BatchAttributes batchAttributes;
        private int changeCount;
        private int largeChangeCount;
        private bool enforceConstraintsBeforeLargeChange;
        private string methodFilePath;

        internal MethodDataSet(AppCommandContext context)
            : base(context)
        {
            batchAttributes = new BatchAttributes(this);
            batchAttributes.AnalysisTimeStamp = DateTime.Now;
            BatchRow sampleRow = Batch.NewBatchRow();
            sampleRow.BatchID = MethodID;
            sampleRow.SampleID = MethodID;
            Batch.AddBatchRow(sampleRow);
            AcceptChanges();
        }

        public BatchAttributes BatchAttributes
        {
            get { return batchAttributes; }
        }

        /// <summary>
        /// The file the method was last saved to or imported from; null when none.
        /// </summary>
        public string MethodFilePath
        {
            get { return methodFilePath; }
        }

        /// <summary>
        /// Opens a bracket of row edits. Brackets nest; closing the outermost commits the edits
        /// (AcceptChanges).
        /// </summary>
        public void BeginChange()
        {
            changeCount++;
        }

        /// <summary>
        /// Closes a bracket; a call with no bracket open does nothing.
        /// </summary>
        public void EndChange()
        {
            if (changeCount > 0 && --changeCount == 0)
            {
                AcceptChanges();
            }
        }

        /// <summary>
        /// Opens a bracket of bulk edits: constraints are checked once, when the outermost
        /// bracket closes. Brackets nest.
        /// </summary>
        public void StartLargeDataSetChange()
        {
            if (largeChangeCount++ == 0)
            {
                enforceConstraintsBeforeLargeChange = EnforceConstraints;
                EnforceConstraints = false;
            }
        }

        /// <summary>
        /// Closes a bulk bracket; a call with no bracket open does nothing.
        /// </summary>
        public void EndLargeDataSetChange()
        {
            if (largeChangeCount > 0 && --largeChangeCount == 0)
            {
                EnforceConstraints = enforceConstraintsBeforeLargeChange;
            }
        }

        /// <summary>
        /// Replaces the method by the compounds, qualifiers and calibration levels that the batch
        /// sample of the context's batch data set holds.
        /// </summary>
        public void ImportFromSample(short batchId, short sampleId)
        {
            ImportSample(CommandContext.BatchDataSet, batchId, sampleId, false);
        }

        /// <summary>
        /// Replaces the method by the one a method file (written by SaveAs) holds.
        /// </summary>
        public void ImportFromFile(string path)
        {
            QuantitationDataSet file = ReadFile(path);
            batchAttributes.LoadFromExtendedProperties(file);
            ImportSample(file, MethodID, MethodID, true);
            methodFilePath = path;
        }

        /// <summary>
        /// Writes the method file. The hash code is that of the file written with HashCode="".
        /// </summary>
        public void SaveAs(string path)
        {
            XmlDocument document = new XmlDocument();
            using (MemoryStream stream = new MemoryStream())
            {
                WriteXml(stream, XmlWriteMode.IgnoreSchema);
                stream.Position = 0;
                document.Load(stream);
            }
            if (document.FirstChild is XmlDeclaration)
            {
                document.RemoveChild(document.FirstChild);
            }
            XmlElement root = document.DocumentElement;
            root.SetAttribute(BatchWriter.HashCodeAttribute, "");
            batchAttributes.WriteXmlAttributes(root);
            root.SetAttribute(BatchWriter.HashCodeAttribute, XmlHashWriter.ComputeHashCode(GetBytes(document)));
            File.WriteAllBytes(path, GetBytes(document));
            methodFilePath = path;
        }

        public void ClearMethodFilePath()
        {
            methodFilePath = null;
        }

        /// <summary>
        /// Removes every compound with its qualifiers and calibration levels.
        /// </summary>
        public void ClearMethod()
        {
            Calibration.Clear();
            TargetQualifier.Clear();
            TargetCompound.Clear();
        }

        /// <summary>
        /// Gives every empty column that has a default its default value.
        /// </summary>
        public void NormalizeMethod()
        {
            foreach (TargetCompoundRow row in TargetCompound.Select())
            {
                InitTargetCompoundRow(row);
            }
            foreach (TargetQualifierRow row in TargetQualifier.Select())
            {
                InitTargetQualifierRow(row);
            }
            foreach (CalibrationRow row in Calibration.Select())
            {
                InitCalibrationRow(row);
            }
        }

        /// <summary>
        /// Fills the empty columns of a new compound row with the defaults; columns already set
        /// keep their values.
        /// </summary>
        public void InitTargetCompoundRow(TargetCompoundRow row)
        {
            double halfWindow = QuantitationConfig.RetentionTimeWindow / 2;
            FillDefaults(row,
                "CompoundType", CompoundType.Target.ToString(),
                "ISTDFlag", false,
                "TimeReferenceFlag", false,
                "TimeSegment", 1,
                "ScanType", ScanType.Scan.ToString(),
                "IonPolarity", IonPolarity.Positive.ToString(),
                "SignalType", "MS",
                "LeftRetentionTimeDelta", halfWindow,
                "RightRetentionTimeDelta", halfWindow,
                "RetentionTimeDeltaUnits", RTRecognitionWindowUnits.AbsoluteMin.ToString(),
                "MZExtractionWindowFilterLeft", DefaultMZExtractionWindow,
                "MZExtractionWindowFilterRight", DefaultMZExtractionWindow,
                "MZExtractionWindowUnits", DefaultMZExtractionWindowUnits,
                "CurveFit", CurveFitType.Linear.ToString(),
                "CurveFitOrigin", CurveFitOrigin.ForceZero.ToString(),
                "CurveFitWeight", CurveFitWeighting.Off.ToString(),
                "Integrator", MethodSetupConfig.DefaultIntegratorForGC,
                "UncertaintyRelativeOrAbsolute", UncertaintyMode.Absolute.ToString(),
                "QuantitateByHeight", QuantitationConfig.QuantitateByHeight,
                "MaximumNumberOfHits", 1,
                "NoiseAlgorithmType", NoiseType.RMS.ToString(),
                "NoiseStandardDeviationMultiplier", 3.0,
                "Smoothing", Smoothing.NoSmoothing);
        }

        /// <summary>
        /// Fills the empty columns of a new qualifier row with the defaults.
        /// </summary>
        public static void InitTargetQualifierRow(TargetQualifierRow row)
        {
            FillDefaults(row,
                "MZExtractionWindowFilterLeft", DefaultMZExtractionWindow,
                "MZExtractionWindowFilterRight", DefaultMZExtractionWindow,
                "MZExtractionWindowUnits", DefaultMZExtractionWindowUnits,
                "Uncertainty", DefaultQualifierUncertainty,
                "AreaSum", false);
        }

        /// <summary>
        /// Derives what follows from the compound's transition (SelectedMZ to MZ): a single-stage
        /// scan selects the quant ion itself, and a neutral loss or gain is MZ - SelectedMZ.
        /// </summary>
        public void UpdateTransition(TargetCompoundRow row)
        {
            if (row.IsMZNull() || row.IsScanTypeNull())
                return;
            ScanType scanType = Enums.ParseScanType(row.ScanType);
            if (row.IsSelectedMZNull() && IsSingleStage(scanType))
            {
                row.SelectedMZ = row.MZ;
            }
            if (!row.IsSelectedMZNull() && IsNeutralLossOrGain(scanType))
            {
                row.NeutralLossGain = row.MZ - row.SelectedMZ;
            }
        }

        /// <summary>
        /// A qualifier without a SelectedMZ takes its compound's precursor, or for a single-stage
        /// compound its own MZ.
        /// </summary>
        public void UpdateTransition(TargetQualifierRow row)
        {
            if (row.IsMZNull() || !row.IsSelectedMZNull())
                return;
            TargetCompoundRow compoundRow = TargetCompound.FindByBatchIDSampleIDCompoundID(row.BatchID, row.SampleID, row.CompoundID);
            bool precursor = compoundRow != null && !compoundRow.IsScanTypeNull() && !compoundRow.IsSelectedMZNull() &&
                !IsSingleStage(Enums.ParseScanType(compoundRow.ScanType));
            row.SelectedMZ = precursor ? compoundRow.SelectedMZ : row.MZ;
        }

        /// <summary>
        /// The method compound; ApplicationException when there is none.
        /// </summary>
        public TargetCompoundRow GetCompoundRow(short batchId, short sampleId, short compoundId)
        {
            TargetCompoundRow row = TargetCompound.FindByBatchIDSampleIDCompoundID(batchId, sampleId, compoundId);
            if (row == null)
            {
                throw new ApplicationException(string.Format(CultureInfo.CurrentCulture,
                    "Compound {0} not found in batch {1}, sample {2}", compoundId, batchId, sampleId));
            }
            return row;
        }

        /// <summary>
        /// The qualifier; ApplicationException when there is none.
        /// </summary>
        public TargetQualifierRow GetTargetQualifierRow(short batchId, short sampleId, short compoundId, short qualifierId)
        {
            TargetQualifierRow row = TargetQualifier.FindByBatchIDSampleIDCompoundIDQualifierID(batchId, sampleId, compoundId, qualifierId);
            if (row == null)
            {
                throw new ApplicationException(string.Format(CultureInfo.CurrentCulture,
                    "Qualifier {0} of compound {1} not found in batch {2}, sample {3}", qualifierId, compoundId, batchId, sampleId));
            }
            return row;
        }

        /// <summary>
        /// The first free compound ID of the batch sample: the one after the highest in use, 0
        /// when none is, so that the IDs above it are free as well.
        /// </summary>
        public short FindUnusedCompoundID(short batchId, short sampleId)
        {
            return NextID(TargetCompound.Select("BatchID=" + batchId + " AND SampleID=" + sampleId), "CompoundID");
        }

        /// <summary>
        /// The first free qualifier ID of the compound, as FindUnusedCompoundID.
        /// </summary>
        public short FindUnusedQualifierID(TargetCompoundRow compoundRow)
        {
            return NextID(compoundRow.GetTargetQualifierRows(), "QualifierID");
        }

        /// <summary>
        /// The first free level ID of the compound, as FindUnusedCompoundID.
        /// </summary>
        public short FindUnusedCalibrationLevelID(TargetCompoundRow compoundRow)
        {
            return NextID(compoundRow.GetCalibrationRows(), "LevelID");
        }

        /// <summary>
        /// Adds an enabled calibration level with the row id's key.
        /// </summary>
        public void AddCalibrationLevel(CalibrationRowId id, CalibrationType calibrationType, string levelName, double concentration)
        {
            CalibrationRow row = Calibration.NewCalibrationRow();
            row.BatchID = id.BatchID;
            row.SampleID = id.SampleID;
            row.CompoundID = id.CompoundID;
            row.LevelID = id.LevelID;
            row.CalibrationType = calibrationType.ToString();
            row.LevelName = levelName;
            row.LevelConcentration = concentration;
            InitCalibrationRow(row);
            Calibration.AddCalibrationRow(row);
        }

        /// <summary>
        /// Replaces the levels of toRow by copies of those of fromRow.
        /// </summary>
        public void CopyCalibrationLevels(TargetCompoundRow fromRow, TargetCompoundRow toRow)
        {
            DeleteAllCalibrationRows(toRow);
            AddChildCopies(fromRow, toRow.BatchID, toRow.SampleID, toRow.CompoundID, false);
        }

        /// <summary>
        /// Levels of the same concentration become one: the first level (by LevelID) stays, the
        /// others are removed.
        /// </summary>
        public void CombineCalibrationReplicates(short compoundId)
        {
            List<double> concentrations = new List<double>();
            foreach (CalibrationRow row in GetCompoundRow(MethodID, MethodID, compoundId).GetCalibrationRows())
            {
                if (row.IsLevelConcentrationNull())
                    continue;
                if (concentrations.Contains(row.LevelConcentration))
                    Calibration.RemoveCalibrationRow(row);
                else
                    concentrations.Add(row.LevelConcentration);
            }
        }

        /// <summary>
        /// Adds a copy of the source compound under the new key, with copies of the qualifiers
        /// and calibration levels of the template compound; returns the new row.
        /// </summary>
        public TargetCompoundRow CopyCompoundRow(TargetCompoundRow source, TargetCompoundRow template, short batchId, short sampleId, short compoundId)
        {
            TargetCompoundRow row = NewCopy<TargetCompoundRow>(TargetCompound, source, "BatchID", batchId, "SampleID", sampleId, "CompoundID", compoundId);
            TargetCompound.AddTargetCompoundRow(row);
            AddChildCopies(template, batchId, sampleId, compoundId, true);
            return row;
        }

        public void UpdateRetentionTime(short compoundId, double rt)
        {
            GetCompoundRow(MethodID, MethodID, compoundId).RetentionTime = rt;
        }

        /// <summary>
        /// Sets the qualifier's relative response, in percent.
        /// </summary>
        public void UpdateQualifierRatio(short compoundId, short qualifierId, double ratio)
        {
            GetTargetQualifierRow(MethodID, MethodID, compoundId, qualifierId).RelativeResponse = ratio;
        }

        /// <summary>
        /// Moves the compound's quant ion to mz. A SelectedMZ equal to the old MZ (the ion
        /// selects itself) moves with it.
        /// </summary>
        public void UpdateMZ(short compoundId, double mz)
        {
            TargetCompoundRow row = GetCompoundRow(MethodID, MethodID, compoundId);
            if (!row.IsSelectedMZNull() && !row.IsMZNull() && row.SelectedMZ == row.MZ)
            {
                row.SelectedMZ = mz;
            }
            row.MZ = mz;
            UpdateTransition(row);
        }

        /// <summary>
        /// Moves the qualifier ion to mz, as UpdateMZ.
        /// </summary>
        public void UpdateQualifierMZ(short compoundId, short qualifierId, double mz)
        {
            TargetQualifierRow row = GetTargetQualifierRow(MethodID, MethodID, compoundId, qualifierId);
            if (!row.IsSelectedMZNull() && !row.IsMZNull() && row.SelectedMZ == row.MZ)
            {
                row.SelectedMZ = mz;
            }
            row.MZ = mz;
        }

        /// <summary>
        /// Moves the qualifier under newParent as newQualifierId with the relative response;
        /// returns the new row.
        /// </summary>
        public TargetQualifierRow ConvertQualifier(TargetQualifierRow qualifierRow, TargetCompoundRow newParent, short newQualifierId, double relativeResponse)
        {
            TargetQualifierRow row = NewQualifierCopy(qualifierRow, newParent, newQualifierId, relativeResponse);
            TargetQualifier.RemoveTargetQualifierRow(qualifierRow);
            return row;
        }

        /// <summary>
        /// Makes the compound's quant ion a qualifier of newParent and removes the compound with
        /// what is left of its qualifiers and levels; returns the new qualifier.
        /// </summary>
        public TargetQualifierRow ConvertQuantIonToQualifier(TargetCompoundRow compoundRow, TargetCompoundRow newParent, short newQualifierId, double relativeResponse)
        {
            TargetQualifierRow row = NewQualifierCopy(compoundRow, newParent, newQualifierId, relativeResponse);
            foreach (TargetQualifierRow qualifierRow in compoundRow.GetTargetQualifierRows())
            {
                TargetQualifier.RemoveTargetQualifierRow(qualifierRow);
            }
            DeleteAllCalibrationRows(compoundRow);
            TargetCompound.RemoveTargetCompoundRow(compoundRow);
            return row;
        }

        /// <summary>
        /// Records the acquisition sample's folder name and parent folder in the method's sample
        /// row.
        /// </summary>
        public void SetSampleNameAndPath(string samplePath)
        {
            string fullPath = Path.GetFullPath(samplePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            BatchRow sampleRow = Batch.FindByBatchIDSampleID(MethodID, MethodID);
            sampleRow.DataFileName = Path.GetFileName(fullPath);
            sampleRow.DataPathName = Path.GetDirectoryName(fullPath);
        }

        /// <summary>
        /// Records how the method's sample was acquired in its sample row.
        /// </summary>
        public void SetSampleAttributes(SeparationTechnique separationTechnique, ChromatographyType chromatographyType)
        {
            BatchRow sampleRow = Batch.FindByBatchIDSampleID(MethodID, MethodID);
            sampleRow["SeparationTechnique"] = separationTechnique.ToString();
            sampleRow["ChromatographyType"] = chromatographyType.ToString();
        }

        /// <summary>
        /// Makes the batch sample the method's sample: its data folder and how it was acquired.
        /// </summary>
        public void SetSampleAttributes(BatchRow batchRow, SeparationTechnique separationTechnique, ChromatographyType chromatographyType)
        {
            SetSampleNameAndPath(DataItemNavigator.GetFullSampleDataPath((BatchDataSet)batchRow.Table.DataSet, batchRow));
            SetSampleAttributes(separationTechnique, chromatographyType);
        }

        /// <summary>
        /// Adds the compound of the acquisition method with productMz as its quant ion at the
        /// retention time, in the time segment (segment 1 when null), integrated with the default
        /// integrator for the chromatography of the method's sample.
        /// </summary>
        public TargetCompoundRow AddCompoundFromAcquisition(TargetCompoundRowId id, ITimeSegment timeSegment, IAcquisitionCompound acqCompound, double productMz, double retentionTime)
        {
            TargetCompoundRow row = TargetCompound.NewTargetCompoundRow();
            row.BatchID = id.BatchID;
            row.SampleID = id.SampleID;
            row.CompoundID = id.CompoundID;
            row.CompoundName = acqCompound.Name;
            row.ScanType = Enums.ToScanType(acqCompound.ScanType).ToString();
            row.IonPolarity = acqCompound.GetScanElement(productMz).IonPolarity.ToString();
            row.SelectedMZ = acqCompound.PrecursorIonMZ;
            row.MZ = productMz;
            row.RetentionTime = retentionTime;
            if (timeSegment != null)
            {
                row.TimeSegment = timeSegment.Number;
            }
            row.Integrator = ChromatographyType.LC.ToString().Equals(Batch.FindByBatchIDSampleID(MethodID, MethodID)["ChromatographyType"]) ?
                MethodSetupConfig.DefaultIntegratorForLC : MethodSetupConfig.DefaultIntegratorForGC;
            InitTargetCompoundRow(row);
            UpdateTransition(row);
            TargetCompound.AddTargetCompoundRow(row);
            return row;
        }

        /// <summary>
        /// Adds the product ion of the acquisition compound as a qualifier with the relative
        /// response (percent).
        /// </summary>
        public TargetQualifierRow AddQualifierFromAcquisition(TargetQualifierRowId id, IAcquisitionCompound acqCompound, double productMz, double relativeResponse)
        {
            TargetQualifierRow row = TargetQualifier.NewTargetQualifierRow();
            row.BatchID = id.BatchID;
            row.SampleID = id.SampleID;
            row.CompoundID = id.CompoundID;
            row.QualifierID = id.QualifierID;
            row.SelectedMZ = acqCompound.PrecursorIonMZ;
            row.MZ = productMz;
            row.RelativeResponse = relativeResponse;
            InitTargetQualifierRow(row);
            TargetQualifier.AddTargetQualifierRow(row);
            return row;
        }

        /// <summary>
        /// Replaces the method by the sample's compounds, qualifiers and levels, and with
        /// withSampleRow (a method file) by its sample row's values too; a batch sample's row stays
        /// the batch's, the method's sample row keeps the data file it was given.
        /// </summary>
        private void ImportSample(QuantitationDataSet source, short batchId, short sampleId, bool withSampleRow)
        {
            BeginChange();
            try
            {
                ClearMethod();
                BatchRow sourceSample = source.Batch.FindByBatchIDSampleID(batchId, sampleId);
                BatchRow sampleRow = Batch.FindByBatchIDSampleID(MethodID, MethodID);
                if (sourceSample != null && withSampleRow)
                {
                    foreach (DataColumn column in Batch.Columns)
                    {
                        if (Array.IndexOf(Batch.PrimaryKey, column) < 0)
                        {
                            sampleRow[column] = sourceSample[column.ColumnName];
                        }
                    }
                }
                foreach (TargetCompoundRow compoundRow in source.TargetCompound.Select("BatchID=" + batchId + " AND SampleID=" + sampleId))
                {
                    CopyCompoundRow(compoundRow, compoundRow, MethodID, MethodID, compoundRow.CompoundID);
                }
            }
            finally
            {
                EndChange();
            }
        }

        /// <summary>
        /// Adds copies of the compound's calibration levels, and when withQualifiers of its
        /// qualifiers, under the given compound key.
        /// </summary>
        private void AddChildCopies(TargetCompoundRow compoundRow, short batchId, short sampleId, short compoundId, bool withQualifiers)
        {
            if (withQualifiers)
            {
                foreach (TargetQualifierRow row in compoundRow.GetTargetQualifierRows())
                {
                    TargetQualifier.AddTargetQualifierRow(NewCopy<TargetQualifierRow>(TargetQualifier, row, "BatchID", batchId, "SampleID", sampleId, "CompoundID", compoundId));
                }
            }
            foreach (CalibrationRow row in compoundRow.GetCalibrationRows())
            {
                Calibration.AddCalibrationRow(NewCopy<CalibrationRow>(Calibration, row, "BatchID", batchId, "SampleID", sampleId, "CompoundID", compoundId));
            }
        }

        /// <summary>
        /// Adds a qualifier of newParent made from the source row's ions and settings.
        /// </summary>
        private TargetQualifierRow NewQualifierCopy(DataRow source, TargetCompoundRow newParent, short qualifierId, double relativeResponse)
        {
            TargetQualifierRow row = NewCopy<TargetQualifierRow>(TargetQualifier, source,
                "BatchID", newParent.BatchID, "SampleID", newParent.SampleID, "CompoundID", newParent.CompoundID,
                "QualifierID", qualifierId, "RelativeResponse", relativeResponse);
            InitTargetQualifierRow(row);
            TargetQualifier.AddTargetQualifierRow(row);
            return row;
        }

        private static void InitCalibrationRow(CalibrationRow row)
        {
            FillDefaults(row,
                "CalibrationType", CalibrationType.Amount.ToString(),
                "LevelEnable", true,
                "LevelAverageCounter", 0);
        }

        /// <summary>
        /// Sets each column of the column/value pairs that is empty.
        /// </summary>
        private static void FillDefaults(DataRow row, params object[] columnValues)
        {
            for (int i = 0; i < columnValues.Length; i += 2)
            {
                if (row.IsNull((string)columnValues[i]))
                {
                    row[(string)columnValues[i]] = columnValues[i + 1];
                }
            }
        }

        private static short NextID(IEnumerable rows, string idColumn)
        {
            int next = 0;
            foreach (DataRow row in rows)
            {
                next = Math.Max(next, (short)row[idColumn] + 1);
            }
            return (short)next;
        }

        private static bool IsSingleStage(ScanType scanType)
        {
            return scanType == ScanType.Scan || scanType == ScanType.SIM || scanType == ScanType.QQQParent;
        }

        private static bool IsNeutralLossOrGain(ScanType scanType)
        {
            return scanType == ScanType.NeutralLoss || scanType == ScanType.PrecursorNeutralLoss || scanType == ScanType.ProductNeutralLoss ||
                scanType == ScanType.ConstantNeutralLoss || scanType == ScanType.ConstantNeutralGain;
        }

        private static byte[] GetBytes(XmlDocument document)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    document.Save(writer);
                }
                return stream.ToArray();
            }
        }
    }
}
