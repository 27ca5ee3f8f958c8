/*
 * Checks a quantitation method, or a whole batch, for missing, out-of-range and inconsistent
 * settings, and returns the problems as an array of MethodValidationMessage objects rather than
 * throwing. Each public ValidateMethod overload resets the shared static message list and
 * retention-time format, then checks the batch-wide attributes. It then walks sample rows down to
 * their target compounds, calibration levels and qualifiers, and makes a second pass per sample
 * for rules that compare rows, such as duplicate names, ISTD links and matching calibration
 * levels. Every internal helper appends to that shared static list, so the helpers only work after
 * a ValidateMethod call has created it. The method-setup overload stores its session in a static
 * field for the run, so compound checks can compare retention times and signals against acquired
 * data; batch runs leave that field null and skip those comparisons.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative;
using Agilent.MassSpectrometry.DataAnalysis.Quantitative.Properties;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    /// <summary>
    /// Holds no instance state. All validation runs through static members, so a run's results live
    /// in the static fields below until the next ValidateMethod call replaces them.
    /// </summary>
    public class MethodValidator
    {
        /// <summary>
        /// Upper bound for NoiseStandardDeviationMultiplier, checked in ValidateCompoundRow. The
        /// range is inclusive, so 5.0 passes and 5.01 is reported.
        /// </summary>
        private const double MAX_NOISE_MULTIPLIER = 5.0;
        /// <summary>
        /// Collects every message of the current run. Each ValidateMethod call replaces it with a
        /// new list and every internal helper appends to it, so calling a helper before any
        /// ValidateMethod call finds it null.
        /// </summary>
        static List<MethodValidationMessage> msgList = null;

        /// <summary>
        /// Set only for the duration of the MethodSetupSession overload and cleared in its finally
        /// block. While it is null, ValidateCompoundRow skips the chromatographic-range check and
        /// ValidateSignalTypeDependentParams skips the acquired-signal lookup.
        /// </summary>
        static MethodSetupSession sMethodSetup;
        /// <summary>
        /// Number format for retention times, refreshed at the start of each ValidateMethod call.
        /// It is used only when formatting the out-of-range retention time message.
        /// </summary>
        static string rtFormat;

        /// <summary>
        /// Examines a batch and determines whether its contents are suitable for quantitation.
        /// </summary>
        /// <param name="batchDataSet">Batch to be examined.</param>
        /// <param name="batchId">The ID of the batch to be examined.</param>
        /// <returns>The list of validation messages describing problems in the batch.</returns>
        public static MethodValidationMessage[] ValidateMethod(BatchDataSet batchDataSet, Int16 batchId)
        {
            // A fresh list here discards the messages of any earlier run, including one made
            // through the other overload.
            msgList = new List<MethodValidationMessage>();

            // Quantitation Agent Properties -> NumberFormat -> Retention Time
            rtFormat = batchDataSet.CommandContext.NumberFormat.GetFormat(NumericColumnCategory.RT);


            // Batch-wide checks run before, and outside, the try block, so an exception thrown
            // while loading or checking the attributes reaches the caller instead of becoming a
            // message. The returned attributes later decide, in ValidateSamplePass2, whether
            // calibration tables are compared.
            BatchAttributes globals = ValidateBatchGlobals(batchDataSet);

            // Any exception from here on stops the remaining samples from being checked. Messages
            // gathered so far stay in the list, and the catch adds one more.
            try
            {

                // Find the individual samples whilst validating the Batch table rows.
                QuantitationDataSet.BatchRow[] sampleRows = (QuantitationDataSet.BatchRow[])batchDataSet.Batch.Select("BatchID=" + batchId);
                // An empty batch is only a warning. The loop below then does nothing, and the
                // result holds the batch-global messages plus this one.
                if (sampleRows.Length == 0)
                {
                    // Has a null row id and points at the BatchID column, since there is no sample
                    // row to point at.
                    msgList.Add(new MethodValidationMessage(null, batchDataSet.Batch.BatchIDColumn, Resources.Msg_NoSamplesFound, ValidationMessageType.Warning));
                }

                // Validate each sample
                foreach (QuantitationDataSet.BatchRow sampRow in sampleRows)
                {
                    // Do not bother validating Blank Calibration Samples. They will not get used in internal calibration.
                    if (sampRow.IsSampleTypeNull() || sampRow.SampleType != SampleType.BlankCalibration.ToString())
                    {
                        // Sample-row fields are checked first, then the compounds with their
                        // calibration and qualifier rows. Passing true makes a sample with no
                        // compounds a warning rather than an error.
                        ValidateSampleRow(sampRow);
                        ValidateSample(sampRow, true);

                        // A sample whose calibration reference is itself is treated as a
                        // calibration source. Its QC/CC level is matched against its own
                        // compounds' calibration levels, and the batch's CC samples are checked
                        // against its calibration tables.
                        if (sampRow.SampleID == sampRow.CalibrationReferenceSampleID)
                        {
                            // Returns without messages for samples that lack a level name or type,
                            // or whose type is not calibration, QC or CC.
                            MatchSampleWithLevel(sampRow);
                            // ValidateCC scans the whole sampleRows array each time. With several
                            // self-referencing samples, each CC sample is checked once per such
                            // sample and may produce repeated messages.
                            ValidateCC(sampleRows, sampRow);
                        }

                        // The second pass runs for every sample that is not a blank calibration,
                        // including those that are not their own calibration reference.
                        // ValidateSamplePass2 itself decides whether calibration tables are
                        // compared.
                        ValidateSamplePass2(sampRow, globals);
                    }
                }
            }
            catch (Exception ex)
            {
                // Unexpected failure, report it as a message.
                msgList.Add(new MethodValidationMessage(null, batchDataSet.Batch.BatchIDColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_InternalValidationError, ex.ToString(), ex.InnerException != null ? ex.InnerException.ToString() : "")));
            }

            // The array is a copy; the static list keeps the same messages until the next
            // ValidateMethod call replaces it.
            return msgList.ToArray();
        }

        /// <summary>
        /// Examines a method an determines whether its contents are suitable for quantitation.
        /// </summary>
        /// <param name="methodSetup">The method to check.</param>
        /// <returns>The list of validation messages describing any problems with the method.</returns>
        public static MethodValidationMessage[] ValidateMethod(MethodSetupSession methodSetup)
        {
            // Reset as in the batch overload. The session is stored next, so helpers deep in the
            // compound walk can reach its data access without extra parameters.
            msgList = new List<MethodValidationMessage>();
            // Must be set before any compound check. ValidateCompoundRow and
            // ValidateSignalTypeDependentParams test this field to decide whether to compare
            // against acquired data.
            sMethodSetup = methodSetup;

            MethodDataSet methodDataSet = methodSetup.MethodDataSet;

            // Do this here for convenience elsewhere.
            // I would not expect any errors, since methods are autocommitted.
            methodDataSet.NormalizeMethod();

            // Quantitation Agent Properties -> NumberFormat -> Retention Time
            rtFormat = methodDataSet.CommandContext.NumberFormat.GetFormat(NumericColumnCategory.RT);

            // Uses the BatchAttributes instance the method dataset already holds instead of
            // loading it from extended properties. As in the batch overload, this sits outside the
            // try block.
            BatchAttributes batchGlobals = ValidateBatchGlobals(methodDataSet);

            try
            {

                // Get the sample row
                QuantitationDataSet.BatchRow sampleRow = methodDataSet.Batch.FindByBatchIDSampleID(MethodSetupSession.BatchID, MethodSetupSession.SampleID);

                // Validate it
                ValidateSample(sampleRow, false);

                // For the method sample, only ValidateSample (with an empty compound list treated
                // as an error) and this second pass run. ValidateSampleRow, MatchSampleWithLevel
                // and ValidateCC run only in batch runs.
                ValidateSamplePass2(sampleRow, batchGlobals);
            }
            catch (Exception ex)
            {
                // Something unexpected happened. Report the error.
                msgList.Add(new MethodValidationMessage(null, methodDataSet.Batch.SampleIDColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_InternalValidationError, ex.ToString(), ex.InnerException != null ? ex.InnerException.ToString() : "")));
            }
            finally
            {
                // Clearing the session in finally keeps a later batch run, which never sets this
                // field, from comparing its compounds against this session's acquired data.
                sMethodSetup = null;
            }

            return msgList.ToArray();
        }

        /// <summary>
        /// Performs validation that is needed partway through the process of normalizing
        /// a dataset.
        /// </summary>
        /// <param name="sampleRow">The sample row to validate.</param>
        /// <param name="allowEmptySample">If true, it is not an error to have no target compounds defined.</param>
        internal static void ValidateSample(QuantitationDataSet.BatchRow sampleRow, bool allowEmptySample)
        {
            // The owning dataset is needed only to name the SampleID column on the no-compounds
            // message.
            QuantitationDataSet dataset = (QuantitationDataSet) sampleRow.Table.DataSet;

            // There must be at least one target compound defined in the sample.
            QuantitationDataSet.TargetCompoundRow[] compoundRows = sampleRow.GetTargetCompoundRows();
            // Severity follows allowEmptySample: the batch overload passes true, giving a Warning,
            // and the method overload passes false, giving an Error.
            if (compoundRows.Length == 0)
            {
                msgList.Add(new MethodValidationMessage(null, dataset.Batch.SampleIDColumn, Resources.Msg_NoCompoundsInSample, 
                    allowEmptySample ? ValidationMessageType.Warning : ValidationMessageType.Error));
            }

            // Each compound's own fields are checked first, then its calibration levels and
            // qualifiers. Rules that compare compounds with each other are left to
            // ValidateSamplePass2.
            foreach (QuantitationDataSet.TargetCompoundRow compoundRow in compoundRows)
            {
                // Validate the target compound stuff.
                ValidateCompoundRow(compoundRow);

                // Validate the target compound child tables.
                foreach (QuantitationDataSet.CalibrationRow calibRow in compoundRow.GetCalibrationRows())
                {
                    // Calibration rows are checked one at a time here. Consistency across
                    // compounds, and with an ISTD's table, is checked later by
                    // ValidateCalibration.
                    ValidateCalibrationRow(calibRow);
                }
                foreach (QuantitationDataSet.TargetQualifierRow qualifierRow in compoundRow.GetTargetQualifierRows())
                {
                    // Per-row qualifier checks only. The count limit and the duplicate-MZ rule
                    // across a compound's qualifiers are applied in ValidateQualifierTable.
                    ValidateQualifierRow(qualifierRow);
                }
            }
        }

        /// <summary>
        /// Reports each analyte compound of a calibration, QC or CC sample whose calibration table
        /// has no level named like the sample's LevelName. Compounds with a null or true ISTDFlag
        /// are skipped. For example, a sample at level "L3" whose compound has levels "L1" and "L2"
        /// gets one message naming the compound, the data file and "L3". The name comparison is
        /// exact and case-sensitive.
        /// </summary>
        internal static void MatchSampleWithLevel(QuantitationDataSet.BatchRow sampleRow)
        {
        	// Only samples that are QCs, calSamples, or CalChecks
            if (sampleRow.IsLevelNameNull() || sampleRow.IsSampleTypeNull() || !Enums.IsCalibrationOrQCOrCCSample(sampleRow.SampleType))
                return;

            SampleRowId sampleRowId = new SampleRowId(sampleRow.BatchID, sampleRow.SampleID);
            QuantitationDataSet.BatchDataTable sampleTable = (QuantitationDataSet.BatchDataTable)sampleRow.Table;

            string levelName = sampleRow.LevelName;

            foreach (QuantitationDataSet.TargetCompoundRow compoundRow in sampleRow.GetTargetCompoundRows())
            {
                if (compoundRow.IsISTDFlagNull()|| compoundRow.ISTDFlag)
                    continue;

                bool foundMatch = false;
                // The loop keeps going after a match; only whether any row matched matters.
                foreach (QuantitationDataSet.CalibrationRow calRow in compoundRow.GetCalibrationRows())
                {
                    if (!calRow.IsLevelNameNull() && levelName == calRow.LevelName)
                    {
                        foundMatch = true;
                    }
                }
                if (!foundMatch)
                {
                    // No calibration levels
                    msgList.Add(new MethodValidationMessage(sampleRowId, sampleTable.LevelNameColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_NoMatchingLevel, compoundRow.CompoundName, sampleRow.DataFileName, levelName)));
                }
            }
        }

        /// <summary>
        /// Checks the Batch-table fields of one sample. The type must be present and parse as
        /// SampleType, StdAddition and Unspecified samples need a level name, the data file and
        /// path names must be present, and dilution and both sample amounts, when given, must be
        /// positive. Every failure is a separate message, so one row can produce several.
        /// </summary>
        internal static void ValidateSampleRow(QuantitationDataSet.BatchRow sampleRow)
        {
            QuantitationDataSet.BatchDataTable sampleTable = (QuantitationDataSet.BatchDataTable)sampleRow.Table;
            SampleRowId sampleRowId = new SampleRowId(sampleRow.BatchID, sampleRow.SampleID);

            if (sampleRow.IsSampleTypeNull())
            {
                msgList.Add(new MethodValidationMessage(sampleRowId, sampleTable.SampleTypeColumn, Resources.Msg_SampleTypeNull));
            }
            else
            {
                // Validate sample type.
                try
                {
                    // Enum.Parse is case-sensitive here and throws on an unknown name. The
                    // exception is discarded, and only the offending text is appended to the
                    // message.
                    Enum.Parse(typeof(SampleType), sampleRow.SampleType);
                }
                catch (Exception)
                {
                    msgList.Add(new MethodValidationMessage(sampleRowId, sampleTable.SampleTypeColumn, Resources.Msg_SampleTypeInvalid + sampleRow.SampleType));
                }

                // Validate level name.
                if (sampleRow.IsLevelNameNull())
                {
                    // Only these two types require a level name. Other types, including an
                    // unparsable one already reported above, may leave it null.
                    if (sampleRow.SampleType == SampleType.StdAddition.ToString() || sampleRow.SampleType == SampleType.Unspecified.ToString())
                    {
                        msgList.Add(new MethodValidationMessage(sampleRowId, sampleTable.LevelNameColumn, Resources.Msg_SampleLevelNameNull));
                    }
                }
            }

            // Presence is all that is checked for the file and path names; the text itself is not
            // examined.
            if (sampleRow.IsDataFileNameNull())
            {
                msgList.Add(new MethodValidationMessage(sampleRowId, sampleTable.DataFileNameColumn, Resources.Msg_DataFileNameNull));
            }

            if (sampleRow.IsDataPathNameNull())
            {
                msgList.Add(new MethodValidationMessage(sampleRowId, sampleTable.DataPathNameColumn, Resources.Msg_DataPathNameNull));
            }

            // A null dilution or amount is accepted. Zero and negative values are errors, so 0.0
            // fails just like -1.0.
            if (!sampleRow.IsDilutionNull() && sampleRow.Dilution <= 0.0)
            {
                msgList.Add(new MethodValidationMessage(sampleRowId, sampleTable.DilutionColumn, Resources.Msg_DilutionInvalid));
            }

            if (!sampleRow.IsSampleAmountNull() && sampleRow.SampleAmount <= 0.0)
            {
                msgList.Add(new MethodValidationMessage(sampleRowId, sampleTable.SampleAmountColumn, Resources.Msg_SampleAmountInvalid));
            }

            if (!sampleRow.IsTotalSampleAmountNull() && sampleRow.TotalSampleAmount <= 0.0)
            {
                msgList.Add(new MethodValidationMessage(sampleRowId, sampleTable.TotalSampleAmountColumn, Resources.Msg_TotalSampleAmountInvalid));
            }
        }

        /// <summary>
        /// Applies every per-compound rule to one TargetCompound row: identity fields, retention
        /// time, ISTD settings, curve fit, integrator, signal-specific parameters, uncertainty,
        /// noise, collision energy, smoothing and outlier limits. It does not stop at the first
        /// problem; each failing field adds its own message. A few steps depend on earlier results,
        /// such as the integration-window check needing a valid retention time.
        /// </summary>
        internal static void ValidateCompoundRow(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            QuantitationDataSet.TargetCompoundDataTable compoundTable = (QuantitationDataSet.TargetCompoundDataTable)compoundRow.Table;
            // Messages carry this three-part key so the caller can locate the offending compound
            // row.
            TargetCompoundRowId rowId = new TargetCompoundRowId(compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID);

            if (compoundRow.IsCompoundNameNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.CompoundNameColumn, Resources.Msg_CompoundNameNull));
            }
            // A null type is reported once here. The ISTD consistency check further down is also
            // skipped for it.
            if (compoundRow.IsCompoundTypeNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.CompoundTypeColumn, Resources.Msg_CompoundTypeNull));
            }
            else
            {
                try
                {
                    // Only parseability is tested here. GetCompoundType parses the same text again
                    // later for the outlier-limit warnings.
                    Enum.Parse(typeof(CompoundType), compoundRow.CompoundType);
                }
                catch (Exception)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.CompoundTypeColumn, Resources.Msg_CompoundTypeInvalid + compoundRow.CompoundType));
                }
            }
            // The time segment must be present and zero or greater; 0 is accepted.
            if (compoundRow.IsTimeSegmentNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.TimeSegmentColumn, Resources.Msg_TimeSegmentNull));
            }
            else if (compoundRow.TimeSegment < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.TimeSegmentColumn, Resources.Msg_TimeSegmentInvalid));
            }

            // Retention Time
            bool validRTFlag = false;
            // validRTFlag ends true only for a present, non-negative retention time that also lies
            // inside the acquired chromatographic range when one is known. It gates
            // ValidateRetentionTimeWindow further down.
            if (compoundRow.IsRetentionTimeNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.RetentionTimeColumn, Resources.Msg_RetentionTimeNull));
            }
            else if (compoundRow.RetentionTime < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.RetentionTimeColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_RetentionTimeInvalid, compoundRow.RetentionTime)));
            }
            else // valid entry in Retention Time table
            {
                validRTFlag = true;
            }
            // check RT against DataFile chromatographic range
            if (sMethodSetup != null)
            {
                // The range check happens only in method-setup runs where data access is available
                // and a range is returned. Otherwise a non-negative RT passes unchecked.
                if (validRTFlag)
                {
                    // The cast expects the session's CompoundSetup to be a CompoundSetup instance.
                    // Any other type throws InvalidCastException, which the calling
                    // ValidateMethod's catch turns into an internal-error message.
                    IMSDataAccess dataAccess = ((CompoundSetup)sMethodSetup.CompoundSetup).DataAccess;
                    if (dataAccess != null)
                    {
                        IRange chromatographicRange = dataAccess.GetChromatographicRange();
                        if (chromatographicRange != null)
                        {
                            // Both ends are inclusive: with a range of 0.5 to 20.0, an RT of 20.0
                            // passes and 20.01 is reported. All three values are formatted with
                            // rtFormat in the current UI culture.
                            if (compoundRow.RetentionTime < chromatographicRange.Start || compoundRow.RetentionTime > chromatographicRange.End)
                            {
                                msgList.Add(new MethodValidationMessage(rowId, compoundTable.RetentionTimeColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_RetentionTimeOutOfRange, compoundRow.RetentionTime.ToString(rtFormat, CultureInfo.CurrentUICulture), chromatographicRange.Start.ToString(rtFormat, CultureInfo.CurrentUICulture), chromatographicRange.End.ToString(rtFormat, CultureInfo.CurrentUICulture))));
                                // Clearing the flag suppresses the integration-window checks for a
                                // retention time already reported as out of range.
                                validRTFlag = false;
                            }
                        }
                    }
                }
            }

            // ISTD
            // We need to find out whether we have an ISTD or not.
            bool compoundIsISTD = false;

            // A null ISTDFlag skips both the type-consistency check and every ISTD-specific check.
            // The time-reference null check below still runs.
            if (compoundRow.IsISTDFlagNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.ISTDFlagColumn, Resources.Msg_ISTDFlagNull));
            }
            else
            {
                // Verify that the ISTDFlag is consistent with the type.
                if (!compoundRow.IsCompoundTypeNull())
                {
                    // Consistency means CompoundType equals "ISTD" exactly when ISTDFlag is true.
                    // A type of ISTD with the flag false, or any other type with the flag true, is
                    // reported once.
                    bool consistent = true;
                    if (compoundRow.CompoundType == CompoundType.ISTD.ToString())
                    {
                        if (!compoundRow.ISTDFlag)
                        {
                            consistent = false;
                        }
                    }
                    else
                    {
                        if (compoundRow.ISTDFlag)
                        {
                            consistent = false;
                        }
                    }
                    if (!consistent)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.ISTDFlagColumn, Resources.Msg_ISTDFlagInconsistent));
                    }
                }

                // Verify other ISTD things:
                if (compoundRow.ISTDFlag)
                {
                    // Drives the skip of the curve-fit block below. A null flag leaves this false,
                    // so such compounds still get curve-fit checks.
                    compoundIsISTD = true;

                    // Validate.
                    if (compoundRow.IsISTDConcentrationNull())
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.ISTDConcentrationColumn, Resources.Msg_ISTDConcentrationNull));
                    }
                    else if (compoundRow.ISTDConcentration <= 0.0)
                    {
                        // The ISTD concentration must be strictly positive; 0.0 is reported, with
                        // the value shown in the message.
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.ISTDConcentrationColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_ISTDConcentrationInvalid, compoundRow.ISTDConcentration)));
                    }

                    // Disallow setting relative multiplier on ISTD compounds (not sure why, but it's how it was done in the client).
                    if (!compoundRow.IsRelativeISTDMultiplierNull())
                    {
                        // Only a warning. The multiplier is flagged whenever it is present,
                        // whatever its value.
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.RelativeISTDMultiplierColumn, Resources.RelativeISTDMultiplierUsage, ValidationMessageType.Warning));
                    }
                }
                else if (!compoundRow.IsTimeReferenceFlagNull())
                {
                    // Reached only for non-ISTD compounds whose time-reference flag is set; a true
                    // value is an error.
                    if (compoundRow.TimeReferenceFlag)
                    {
                        // Only ISTDs can be the time reference flag.
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.TimeReferenceFlagColumn, Resources.Msg_NonISTDTimeReference));
                    }
                }
            }

            // Time reference flag
            if (compoundRow.IsTimeReferenceFlagNull())
            {
                // This check is independent of the ISTD branch above, so a compound with both
                // flags null gets two messages.
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.TimeReferenceFlagColumn, Resources.Msg_TimeReferenceInvalid));
            }

            // Curve Fit. Ignore non-ISTD curve fit options for ISTDs.
            if (!compoundIsISTD)
            {
                // These initial values matter: if a field fails to parse, its initial value is
                // what the combined check below receives.
                CurveFitType fitType = CurveFitType.Linear;
                CurveFitOrigin fitOrigin = CurveFitOrigin.ForceZero;
                CurveFitWeighting fitWeighting = CurveFitWeighting.Off;

                if (compoundRow.IsCurveFitNull())
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.CurveFitColumn, Resources.Msg_CurveFitNull));
                }
                else
                {
                    try
                    {
                        fitType = (CurveFitType)Enum.Parse(typeof(CurveFitType), compoundRow.CurveFit);
                    }
                    catch (Exception)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.CurveFitColumn, Resources.Msg_CurveFitInvalid + compoundRow.CurveFit));
                    }
                }
                if (compoundRow.IsCurveFitOriginNull())
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.CurveFitOriginColumn, Resources.Msg_CurveFitOriginNull));
                }
                else
                {
                    try
                    {
                        fitOrigin = (CurveFitOrigin)Enum.Parse(typeof(CurveFitOrigin), compoundRow.CurveFitOrigin);
                    }
                    catch (Exception)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.CurveFitOriginColumn, Resources.Msg_CurveFitOriginInvalid + compoundRow.CurveFitOrigin));
                    }
                }
                if (compoundRow.IsCurveFitWeightNull())
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.CurveFitWeightColumn, Resources.Msg_CurveFitWeightNull));
                }
                else
                {
                    try
                    {
                        fitWeighting = (CurveFitWeighting)Enum.Parse(typeof(CurveFitWeighting), compoundRow.CurveFitWeight);
                    }
                    catch (Exception)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.CurveFitWeightColumn, Resources.Msg_CurveFitWeightInvalid + compoundRow.CurveFitWeight));
                    }
                }

                // The combination is tested only when all three fields are present, even if one of
                // them failed to parse and kept its initial value. CurveFit.ValidateFit supplies
                // the message text.
                if (!compoundRow.IsCurveFitNull() && !compoundRow.IsCurveFitWeightNull() && !compoundRow.IsCurveFitOriginNull())
                {
                    if (!CurveFit.IsValidFit(fitType, fitWeighting, fitOrigin))
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.CurveFitColumn, CurveFit.ValidateFit(fitType, fitWeighting, fitOrigin, false))); //no exception
                    }
                }
            }

            // Integrator
            if (compoundRow.IsIntegratorNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.IntegratorColumn, Resources.Msg_IntegratorNull));
            }
            else
            {
                // Validate.
                try
                {
                    // Only parseability is tested; the parsed integrator value is not kept.
                    Enum.Parse(typeof(IntegratorType), compoundRow.Integrator);
                }
                catch (Exception)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.IntegratorColumn, Resources.Msg_IntegratorInvalid + compoundRow.Integrator));
                }
            }

            // RT Integration Window
            if (validRTFlag)
            {
                // Skipped when the retention time was null, negative or outside the acquired
                // range. Those compounds get no left/right delta or units messages.
                ValidateRetentionTimeWindow(compoundRow, rowId, compoundTable);
            }

            // Signal Type dependent parameters
            ValidateSignalTypeDependentParams(compoundRow, rowId, compoundTable);



            // Uncertainty
            if (compoundRow.IsUncertaintyRelativeOrAbsoluteNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.UncertaintyRelativeOrAbsoluteColumn, Resources.Msg_UncertaintyRelativeOrAbsoluteNull));
            }
            else
            {
                // Only Absolute and Relative are accepted; any other value is reported as invalid.
                if (compoundRow.UncertaintyRelativeOrAbsolute != UncertaintyMode.Absolute.ToString() &&
                    compoundRow.UncertaintyRelativeOrAbsolute != UncertaintyMode.Relative.ToString())
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.UncertaintyRelativeOrAbsoluteColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_UncertaintyModeInvalid, compoundRow.UncertaintyRelativeOrAbsolute)));
                }
            }

            // QuantByHeight
            if (compoundRow.IsQuantitateByHeightNull())
            {
                // Only presence is required here; the flag's value is not examined.
                // MaximumNumberOfHits below is likewise checked only for null.
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.QuantitateByHeightColumn, Resources.Msg_QuantitateByHeightNull));
            }

            // MaximumNumberOfHits
            if (compoundRow.IsMaximumNumberOfHitsNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.MaximumNumberOfHitsColumn, Resources.Msg_MaximumNumberOfHitsNull));
            }

            // NoiseAlgorithmType
            if (compoundRow.IsNoiseAlgorithmTypeNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.NoiseAlgorithmTypeColumn, Resources.Msg_NoiseAlgorithmTypeNull));
            }
            else
            {
                // Validate.
                try
                {
                    // Same parse-only check as for the integrator; the exact, case-sensitive enum
                    // name is required.
                    Enum.Parse(typeof(NoiseType), compoundRow.NoiseAlgorithmType);
                }
                catch (Exception)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.NoiseAlgorithmTypeColumn, Resources.Msg_NoiseTypeInvalid + compoundRow.NoiseAlgorithmType));
                }
            }

            // Noise Multiplier
            if (!compoundRow.IsNoiseStandardDeviationMultiplierNull())
            {
                // Null means no multiplier and passes. Otherwise the allowed range is 0 to
                // MAX_NOISE_MULTIPLIER inclusive, and the message shows that limit rather than the
                // value entered.
                if (compoundRow.NoiseStandardDeviationMultiplier < 0.0 || compoundRow.NoiseStandardDeviationMultiplier > MAX_NOISE_MULTIPLIER)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.NoiseStandardDeviationMultiplierColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_NoiseMultiplierInvalid, MAX_NOISE_MULTIPLIER)));
                }
            }

            // NoiseRegions
            if (compoundRow.ParseNoiseRegions() == null)
            {
                // ParseNoiseRegions signals unparsable text by returning null; any non-null result
                // passes.
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.NoiseRegionsColumn, Resources.Msg_NoiseRegionsInvalid));
            }

            // Collision-energy and fragmentor-voltage deltas, then smoothing parameters, then the
            // limit fields. These run whatever the earlier results were.
            ValidateCEandFVLimits(compoundRow, rowId, compoundTable);
            ValidateSmoothing(compoundRow, rowId, compoundTable);

            // Outlier limits
            ValidateOutlierLimits(compoundRow, rowId, compoundTable);
        }

        /// <summary>
        /// Routes signal-specific checks on the SignalType text. "MS" goes to ValidateMSParams. Any
        /// other type is looked up among the acquired signals, in method-setup runs with data
        /// access. "DAD" also gets wavelength-range checks. A null signal type is reported and
        /// nothing else runs.
        /// </summary>
        internal static void ValidateSignalTypeDependentParams(QuantitationDataSet.TargetCompoundRow compoundRow, TargetCompoundRowId rowId, QuantitationDataSet.TargetCompoundDataTable compoundTable)
        {
            if (compoundRow.IsSignalTypeNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.SignalTypeColumn, Resources.Msg_SignalTypeNull));
                return;
            }

            string signalType = compoundRow.SignalType;

            // An exact, case-sensitive match, so "ms" falls through to the acquired-signal lookup
            // instead.
            if ("MS" == signalType)
            {
                ValidateMSParams(compoundRow, rowId, compoundTable);
            }
            else if (sMethodSetup != null)
            {
                IMSDataAccess acqData = ((CompoundSetup)sMethodSetup.CompoundSetup).DataAccess;
                if (acqData != null)
                {
                    Signal[] acquiredSignals = acqData.GetAcquiredSignals();
                    // A null SignalInstance counts as 1. So "DAD" with no instance must match an
                    // acquired signal whose device name is "DAD" and whose ordinal number is 1.
                    int signalInstance = (compoundRow.IsSignalInstanceNull()) ? 1 : compoundRow.SignalInstance;
            
                    // Check that the chosen signal is in the acquisition result.
                    bool found = false;
                    // A linear search over the acquired signals; the first signal matching both
                    // device name and ordinal ends it.
                    foreach (Signal sig in acquiredSignals)
                    {
                        if (sig.DeviceName == signalType && sig.OrdinalNumber == signalInstance)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        // The message shows the type and the instance actually searched for,
                        // including the default 1.
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.SignalTypeColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_SignalInvalid, signalType, signalInstance)));
                    }
                }
            }

            // This check is separate from the else-if chain above. DAD compounds get both the
            // acquired-signal lookup, when data is available, and these wavelength checks.
            if ("DAD" == signalType)
            {
                // Check for inconsistency between signal name and DAD settings.
                if (!compoundRow.IsWavelengthExtractionRangeHighNull() && !compoundRow.IsWavelengthExtractionRangeLowNull())
                {
                    // Having both an explicit signal name and instance and a wavelength extraction
                    // range is only a warning.
                    if (!compoundRow.IsSignalNameNull() && !compoundRow.IsSignalInstanceNull())
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.SignalNameColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_DADWavelengthInconsistent), ValidationMessageType.Warning));
                    }
                    // Reversed bounds are an error; equal bounds pass, so 254 to 254 is accepted.
                    if (compoundRow.WavelengthExtractionRangeHigh < compoundRow.WavelengthExtractionRangeLow)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.WavelengthExtractionRangeLowColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_WavelengthRangeInvalid, compoundRow.WavelengthExtractionRangeLow, compoundRow.WavelengthExtractionRangeHigh)));
                    }
                }
                // The reference range is checked on its own and need not be set for the extraction
                // range to pass.
                if (!compoundRow.IsWavelengthReferenceRangeHighNull() && !compoundRow.IsWavelengthReferenceRangeLowNull())
                {
                    if (compoundRow.WavelengthReferenceRangeHigh < compoundRow.WavelengthReferenceRangeLow)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.WavelengthReferenceRangeLowColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_WavelengthReferenceRangeInvalid, compoundRow.WavelengthReferenceRangeLow, compoundRow.WavelengthReferenceRangeHigh)));
                    }
                }
            }
        }

        /// <summary>
        /// Checks MS-specific fields: the scan type and its dependent m/z settings via
        /// ValidateScanType, then extraction windows, polarity and isotopic dilution ratios. It
        /// counts messages before the scan-type step so it can tell whether that step reported
        /// anything.
        /// </summary>
        internal static void ValidateMSParams(QuantitationDataSet.TargetCompoundRow compoundRow, TargetCompoundRowId rowId, QuantitationDataSet.TargetCompoundDataTable compoundTable)
        {
            // A snapshot of the list size. Any message added between here and the end of the
            // scan-type checks makes the method return early.
            int messageCount = msgList.Count;

            // Validate ScanType
            ScanType st = ScanType.Scan;

            // A null scan type adds a message, which also triggers the early return below.
            if (compoundRow.IsScanTypeNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.ScanTypeColumn, Resources.Msg_ScanTypeNull));
            }
            else
            {
                try
                {
                    // The parse and ValidateScanType share this try, so an exception thrown inside
                    // ValidateScanType is also reported as an invalid scan type.
                    st = (ScanType)Enum.Parse(typeof(ScanType), compoundRow.ScanType);

                    ValidateScanType(compoundRow, st);
                }
                catch (Exception)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.ScanTypeColumn, Resources.Msg_ScanTypeInvalid + compoundRow.ScanType));
                }
            }

            // Because the test compares counts, a single message from ValidateScanType, even one
            // about a qualifier, hides every extraction-window, units, polarity and Rx/Ry message
            // for this compound.
            if (msgList.Count > messageCount) //ValidateScanType found something, skip remaining attributes
                return;            //they are out of sequence

            // Validate MS filtering
            if (compoundRow.IsMZExtractionWindowFilterLeftNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.MZExtractionWindowFilterLeftColumn, Resources.Msg_MZExtractionWindowFilterLeftNull));
            }
            else if (compoundRow.MZExtractionWindowFilterLeft < 0.0)
            {
                // Zero-width windows pass; only negative widths are reported, for each side
                // separately.
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.MZExtractionWindowFilterLeftColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_MZExtractionWindowFilterLeftInvalid, compoundRow.MZExtractionWindowFilterLeft)));
            }

            if (compoundRow.IsMZExtractionWindowFilterRightNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.MZExtractionWindowFilterRightColumn, Resources.Msg_MZExtractionWindowFilterRightNull));
            }
            else if (compoundRow.MZExtractionWindowFilterRight < 0.0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.MZExtractionWindowFilterRightColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_MZExtractionWindowFilterRightInvalid, compoundRow.MZExtractionWindowFilterRight)));
            }

            // The units only need to be present; their value is not parsed.
            if (compoundRow.IsMZExtractionWindowUnitsNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.MZExtractionWindowUnitsColumn, Resources.Msg_MZExtractionWindowUnitsNull));
            }

            // A present polarity must name an actual polarity. DontCare and UnSpecified are
            // rejected, and any other text passes without being parsed.
            if (compoundRow.IsIonPolarityNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.IonPolarityColumn, Resources.Msg_IonPolarityNull));
            }
            else if (IonPolarity.DontCare.ToString() == compoundRow.IonPolarity || IonPolarity.UnSpecified.ToString() == compoundRow.IonPolarity)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.IonPolarityColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_IonPolarityInvalid, compoundRow.IonPolarity)));
            }

            // Isotopic dilution ratios may be null or zero; only negative values are reported,
            // each on its own column.
            if (!compoundRow.IsRxUnlabeledIsotopicDilutionNull() && compoundRow.RxUnlabeledIsotopicDilution < 0.0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.RxUnlabeledIsotopicDilutionColumn, Resources.Msg_RxInvalid));
            }

            if (!compoundRow.IsRyLabeledIsotopicDilutionNull() && compoundRow.RyLabeledIsotopicDilution < 0.0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.RyLabeledIsotopicDilutionColumn, Resources.Msg_RyInvalid));
            }
        }
        
        /// <summary>
        /// Collision-energy and fragmentor-voltage deltas, when present, must be strictly positive;
        /// zero is reported. The overload below applies the same rule to qualifier rows.
        /// </summary>
        internal static void ValidateCEandFVLimits(QuantitationDataSet.TargetCompoundRow compoundRow, TargetCompoundRowId rowId, QuantitationDataSet.TargetCompoundDataTable compoundTable)
        {
            if (!compoundRow.IsCollisionEnergyDeltaNull() && compoundRow.CollisionEnergyDelta <= 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.CollisionEnergyDeltaColumn, Resources.Msg_CollisionEnergyRangeInvalid));
            }

            if (!compoundRow.IsFragmentorVoltageDeltaNull() && compoundRow.FragmentorVoltageDelta <= 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.FragmentorVoltageDeltaColumn, Resources.Msg_FragmentorVoltageRangeInvalid));
            }  
        }

        /// <summary>
        /// Same rule as the compound overload, but messages point at the qualifier row and its
        /// columns.
        /// </summary>
        internal static void ValidateCEandFVLimits(QuantitationDataSet.TargetQualifierRow qualifierRow, TargetQualifierRowId rowId, QuantitationDataSet.TargetQualifierDataTable qualifierTable)
        {
            if (!qualifierRow.IsCollisionEnergyDeltaNull() && qualifierRow.CollisionEnergyDelta <= 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, qualifierTable.CollisionEnergyDeltaColumn, Resources.Msg_CollisionEnergyRangeInvalid));
            }

            if (!qualifierRow.IsFragmentorVoltageDeltaNull() && qualifierRow.FragmentorVoltageDelta <= 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, qualifierTable.FragmentorVoltageDeltaColumn, Resources.Msg_FragmentorVoltageRangeInvalid));
            }
        }

        /// <summary>
        /// Delegates the smoothing rules to Smoothing.CheckSmoothing and only decides which column
        /// the message is attached to. Average-point errors go to the smoothing column. MovAvg,
        /// Func and SavGol width errors go to the function-width column, and Gaussian width errors
        /// to the Gaussian-width column. An error value not listed in the switch produces no
        /// message.
        /// </summary>
        internal static void ValidateSmoothing(QuantitationDataSet.TargetCompoundRow compoundRow, TargetCompoundRowId rowId, QuantitationDataSet.TargetCompoundDataTable compoundTable)
        {
            // CheckSmoothing returns a single error value, so at most one smoothing message is
            // added per compound.
            SmoothingParameterError smoothingError = Smoothing.CheckSmoothing(compoundRow);
            if (smoothingError != SmoothingParameterError.None)
            {
                string messageText = Smoothing.GetSmoothingErrorMessage(smoothingError, compoundRow);
                switch (smoothingError)
                {
                    case SmoothingParameterError.AvgPointsLow:
                    case SmoothingParameterError.AvgPointsHigh:
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.SmoothingColumn, messageText));
                        break;
                    case SmoothingParameterError.MovAvgWidthHigh:
                    case SmoothingParameterError.FuncWidthHigh:
                    case SmoothingParameterError.SavGolWidthLow:
                    case SmoothingParameterError.SavGolWidthHigh:
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.SmoothingFunctionWidthColumn, messageText));
                        break;
                    case SmoothingParameterError.GaussianWidthLow:
                    case SmoothingParameterError.GaussianWidthHigh:
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.SmoothingGaussianWidthColumn, messageText));
                        break;
                }
            }
        }

        /// <summary>
        /// Checks the m/z fields a scan type needs. Every type needs a positive MZ. Types other
        /// than MRM, QQQParent, ConstantNeutralGain and ConstantNeutralLoss also need a positive
        /// SelectedMZ on the compound and on each qualifier. Area correction is allowed only for
        /// those four types, and the scan-range rules split the types into three groups; any
        /// remaining type gets no scan-range check. Every message here counts toward the early
        /// return in ValidateMSParams.
        /// </summary>
        internal static void ValidateScanType(QuantitationDataSet.TargetCompoundRow compoundRow, ScanType scanType)
        {
            QuantitationDataSet.TargetCompoundDataTable compoundTable = (QuantitationDataSet.TargetCompoundDataTable)compoundRow.Table;
            TargetCompoundRowId rowId = new TargetCompoundRowId(compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID);

            if (compoundRow.IsMZNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.MZColumn, Resources.Msg_MZNull));
            }
            else if (compoundRow.MZ <= 0.0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.MZColumn, Resources.Msg_MZInvalid));
            }

            // These four types are exempt from the selected-m/z requirement for the compound and
            // its qualifiers.
            if (scanType != ScanType.MRM
                && scanType != ScanType.QQQParent
                && scanType != ScanType.ConstantNeutralGain
                && scanType != ScanType.ConstantNeutralLoss)
            {
                if (compoundRow.IsSelectedMZNull())
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.SelectedMZColumn, Resources.Msg_SelectedMZNull));
                }
                else if (compoundRow.SelectedMZ <= 0.0)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.SelectedMZColumn, Resources.Msg_SelectedMZInvalid));
                }

                // Qualifier messages are keyed to the qualifier row, but they still count as
                // scan-type findings for ValidateMSParams.
                foreach (QuantitationDataSet.TargetQualifierRow qualifierRow in compoundRow.GetTargetQualifierRows())
                {
                    if (qualifierRow.IsSelectedMZNull())
                    {
                        QuantitationDataSet.TargetQualifierDataTable qualifierTable = (QuantitationDataSet.TargetQualifierDataTable)qualifierRow.Table;
                        TargetQualifierRowId qualRowId = new TargetQualifierRowId(qualifierRow.BatchID, qualifierRow.SampleID, qualifierRow.CompoundID, qualifierRow.QualifierID);
                        msgList.Add(new MethodValidationMessage(qualRowId, qualifierTable.SelectedMZColumn, Resources.Msg_SelectedMZNull));
                    }
                    else if (qualifierRow.SelectedMZ <= 0.0)
                    {
                        QuantitationDataSet.TargetQualifierDataTable qualifierTable = (QuantitationDataSet.TargetQualifierDataTable)qualifierRow.Table;
                        TargetQualifierRowId qualRowId = new TargetQualifierRowId(qualifierRow.BatchID, qualifierRow.SampleID, qualifierRow.CompoundID, qualifierRow.QualifierID);
                        msgList.Add(new MethodValidationMessage(qualRowId, qualifierTable.SelectedMZColumn, Resources.Msg_SelectedMZInvalid));
                    }
                }
            }

            // Area correction
            if (!compoundRow.IsAreaCorrectionMZNull() && !compoundRow.IsAreaCorrectionFactorNull())
            {
                // Reached only when both the area-correction m/z and the factor are set. For scan
                // types outside the four listed, the pair is reported once against the scan type
                // column.
                if (scanType == ScanType.MRM || scanType == ScanType.QQQParent || scanType == ScanType.ConstantNeutralGain || scanType == ScanType.ConstantNeutralLoss)
                {
                    // The correction m/z must be positive and must differ from MZ under exact
                    // double comparison, so 150.0 and 150.00001 count as different.
                    if (compoundRow.AreaCorrectionMZ <= 0)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.AreaCorrectionMZColumn, Resources.Msg_AreaCorrectionMZInvalid));
                    }
                    else if (!compoundRow.IsMZNull() && compoundRow.MZ == compoundRow.AreaCorrectionMZ)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.AreaCorrectionMZColumn, Resources.Msg_DuplicateAreaCorrectionMZ));
                    }


                    // A factor of zero passes; only negative factors are reported.
                    if (compoundRow.AreaCorrectionFactor < 0)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.AreaCorrectionFactorColumn, Resources.Msg_AreaCorrectionFactorInvalid));
                    }
                }
                else
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.ScanTypeColumn, Resources.Msg_AreaCorrectionInvalid));
                }
            }

            // Scan range compatibility with scan type
            if (scanType == ScanType.PrecursorNeutralLoss || scanType == ScanType.ProductNeutralLoss)
            {
                // Neutral-loss scan types need NeutralLossGain; without it the consistency test
                // below is skipped.
                if (compoundRow.IsNeutralLossGainNull())
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.NeutralLossGainColumn, Resources.Msg_NeutralLossGainNull));
                }
                else
                {
                    if (!compoundRow.IsSelectedMZNull() && !compoundRow.IsMZNull())
                    {
                        // Compares to a tenth of an m/z unit by rounding both sides times ten. MZ
                        // 150.04 against SelectedMZ 132.0 plus gain 18.02 gives Round(1500.4)=1500
                        // and Round(1500.2)=1500, so it passes; MZ 150.2 gives 1502 and is
                        // reported. Math.Round here rounds exact halves to even.
                        if (Math.Round(10 * compoundRow.MZ) != Math.Round(10 * (compoundRow.SelectedMZ + compoundRow.NeutralLossGain)))
                        {
                            // The same arithmetic applies to both neutral-loss types; only the
                            // message wording differs.
                            if (scanType == ScanType.PrecursorNeutralLoss)
                            {
                                msgList.Add(new MethodValidationMessage(rowId, compoundTable.NeutralLossGainColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_NeutralLossInconsistent, compoundRow.NeutralLossGain, compoundRow.SelectedMZ, compoundRow.MZ)));
                            }
                            else
                            {
                                msgList.Add(new MethodValidationMessage(rowId, compoundTable.NeutralLossGainColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_NeutralGainInconsistent, compoundRow.NeutralLossGain, compoundRow.SelectedMZ, compoundRow.MZ)));
                            }
                        }
                    }
                }
            }
            else if (scanType == ScanType.Scan || scanType == ScanType.ConstantNeutralGain || scanType == ScanType.ConstantNeutralLoss)
            {
                // For Scan, ConstantNeutralGain and ConstantNeutralLoss, any scan-range bound that
                // is set is reported, each bound separately.
                if (!compoundRow.IsMZScanRangeHighNull())
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.MZScanRangeHighColumn, Resources.Msg_ScanRangeForMRM));
                }
                if (!compoundRow.IsMZScanRangeLowNull())
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.MZScanRangeLowColumn, Resources.Msg_ScanRangeForMRM));
                }
            }
            else if (scanType == ScanType.MRM || scanType == ScanType.QQQParent || scanType == ScanType.SIM || scanType == ScanType.Precursor)
            {
                // For these types a scan range is optional. It is checked only when both ends are
                // set, and High must be strictly greater than Low, so 100 to 100 is reported.
                bool scanRangeHighSet = !compoundRow.IsMZScanRangeHighNull();
                bool scanRangeLowSet = !compoundRow.IsMZScanRangeLowNull();
                if (scanRangeHighSet && scanRangeLowSet)
                {
                    if (compoundRow.MZScanRangeHigh <= compoundRow.MZScanRangeLow)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.MZScanRangeHighColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_MZScanRangeInvalid, compoundRow.MZScanRangeLow, compoundRow.MZScanRangeHigh)));
                    }
                }
            }
        }

        /// <summary>
        /// Checks the optional limit and tolerance fields of a compound. Most follow two patterns:
        /// a single value that must not be negative, or a low/high pair that must not be reversed.
        /// Several pairs also add a Warning when the compound's type means the limit has no effect.
        /// Null fields are not reported, except the accuracy multiplier and retention-time window
        /// units, which become required once their companion field is set.
        /// </summary>
        internal static void ValidateOutlierLimits(QuantitationDataSet.TargetCompoundRow compoundRow, TargetCompoundRowId rowId, QuantitationDataSet.TargetCompoundDataTable compoundTable)
        {
            // A null or unparsable type counts as Target here. Such compounds therefore receive
            // the no-effect warnings meant for compounds that are not SpikeMatrix, Surrogate or
            // ISTD.
            CompoundType compoundType = GetCompoundType(compoundRow);

            // Matrix Concentration Limits
            if (!compoundRow.IsMatrixAConcentrationLimitHighNull() && !compoundRow.IsMatrixAConcentrationLimitLowNull())
            {
                // Only a reversed pair is an error; low equal to high passes. The no-effect
                // warning is given only when the pair is otherwise valid, so a compound never gets
                // both messages for the same pair.
                if (compoundRow.MatrixAConcentrationLimitLow > compoundRow.MatrixAConcentrationLimitHigh)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.MatrixAConcentrationLimitLowColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_MatrixLimitsInvalid, "A", compoundRow.MatrixAConcentrationLimitLow, compoundRow.MatrixAConcentrationLimitHigh)));
                }
                else
                {
                    if (compoundType != CompoundType.SpikeMatrix)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.MatrixAConcentrationLimitLowColumn, Resources.Msg_MatrixLimit_NoEffect, ValidationMessageType.Warning));
                    }
                }
            }
            // Matrix B follows the same rules as matrix A, with "B" as the message argument.
            if (!compoundRow.IsMatrixBConcentrationLimitHighNull() && !compoundRow.IsMatrixBConcentrationLimitLowNull())
            {
                if (compoundRow.MatrixBConcentrationLimitLow > compoundRow.MatrixBConcentrationLimitHigh)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.MatrixBConcentrationLimitLowColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_MatrixLimitsInvalid, "B", compoundRow.MatrixBConcentrationLimitLow, compoundRow.MatrixBConcentrationLimitHigh)));
                }
                else
                {
                    if (compoundType != CompoundType.SpikeMatrix)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.MatrixBConcentrationLimitLowColumn, Resources.Msg_MatrixLimit_NoEffect, ValidationMessageType.Warning));
                    }
                }
            }

            // Matrix Recovery Limits
            if (!compoundRow.IsMatrixSpikePercentRecoveryMinimumNull() && !compoundRow.IsMatrixSpikePercentRecoveryMaximumNull())
            {
                // Recovery limits use the same pattern: a minimum above the maximum is an error,
                // and otherwise non-SpikeMatrix compounds get a warning.
                if (compoundRow.MatrixSpikePercentRecoveryMinimum > compoundRow.MatrixSpikePercentRecoveryMaximum)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.MatrixSpikePercentRecoveryMinimumColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_MatrixRecoveryLimitsInvalid, compoundRow.MatrixSpikePercentRecoveryMinimum, compoundRow.MatrixSpikePercentRecoveryMaximum)));
                }
                else
                {
                    if (compoundType != CompoundType.SpikeMatrix)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.MatrixSpikePercentRecoveryMinimumColumn, Resources.Msg_MatrixRecoveryLimit_NoEffect, ValidationMessageType.Warning));
                    }
                }
            }
            // A single deviation value: negative is an error, and a valid value on a
            // non-SpikeMatrix compound is a warning.
            if (!compoundRow.IsMatrixSpikeMaximumPercentDeviationNull())
            {
                if (compoundRow.MatrixSpikeMaximumPercentDeviation < 0)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.MatrixSpikeMaximumPercentDeviationColumn, Resources.Msg_MatrixMaxDeviationInvalid));
                }
                else
                {
                    if (compoundType != CompoundType.SpikeMatrix)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.MatrixSpikeMaximumPercentDeviationColumn, Resources.Msg_MatrixRSDLimit_NoEffect, ValidationMessageType.Warning));
                    }
                }
            }

            // Surrogate Concentration Limits
            if (!compoundRow.IsSurrogateConcentrationLimitHighNull() && !compoundRow.IsSurrogateConcentrationLimitLowNull())
            {
                // Surrogate concentration limits warn when the compound type is anything but
                // Surrogate.
                if (compoundRow.SurrogateConcentrationLimitLow > compoundRow.SurrogateConcentrationLimitHigh)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.SurrogateConcentrationLimitLowColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_SurrogateLimitsInvalid, compoundRow.SurrogateConcentrationLimitLow, compoundRow.SurrogateConcentrationLimitHigh)));
                }
                else
                {
                    if (compoundType != CompoundType.Surrogate)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.SurrogateConcentrationLimitLowColumn, Resources.Msg_SurrogateLimit_NoEffect, ValidationMessageType.Warning));
                    }
                }
            }

            // Surrogate Recovery Limits
            if (!compoundRow.IsSurrogatePercentRecoveryMinimumNull() && !compoundRow.IsSurrogatePercentRecoveryMaximumNull())
            {
                // Surrogate recovery limits follow the same reversed-pair and no-effect rules as
                // the concentration limits above.
                if (compoundRow.SurrogatePercentRecoveryMinimum > compoundRow.SurrogatePercentRecoveryMaximum)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.SurrogatePercentRecoveryMinimumColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_SurrogateRecoveryLimitsInvalid, compoundRow.SurrogatePercentRecoveryMinimum, compoundRow.SurrogatePercentRecoveryMaximum)));
                }
                else
                {
                    if (compoundType != CompoundType.Surrogate)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.SurrogatePercentRecoveryMinimumColumn, Resources.Msg_SurrogateRecoveryLimit_NoEffect, ValidationMessageType.Warning));
                    }
                }
            }

            // Response factor deviation
            if (!compoundRow.IsResponseFactorMaximumPercentDeviationNull() && compoundRow.ResponseFactorMaximumPercentDeviation < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.ResponseFactorMaximumPercentDeviationColumn, Resources.Msg_RFMaxDeviationInvalid));
            }
            // The relative response factor deviation has no effect for an ISTD or for a compound
            // without an ISTD link. The ISTD test comes first, so an ISTD gets only that one
            // warning.
            if (!compoundRow.IsRelativeResponseFactorMaximumPercentDeviationNull())
            {
                if (compoundRow.RelativeResponseFactorMaximumPercentDeviation < 0)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.RelativeResponseFactorMaximumPercentDeviationColumn, Resources.Msg_RRFMaxDeviationInvalid));
                }
                else
                {
                    if (compoundType == CompoundType.ISTD)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.RelativeResponseFactorMaximumPercentDeviationColumn, Resources.Msg_RRFLimit_NoEffect, ValidationMessageType.Warning));
                    }
                    else if (compoundRow.IsISTDCompoundIDNull())
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.RelativeResponseFactorMaximumPercentDeviationColumn, Resources.Msg_RRFLimitNoISTD_NoEffect, ValidationMessageType.Warning));
                    }
                }
            }
            if (!compoundRow.IsMinimumAverageResponseFactorNull() && compoundRow.MinimumAverageResponseFactor < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.MinimumAverageResponseFactorColumn, Resources.Msg_MinimumAverageRFInvalid));
            }

            // QC measurements
            if (!compoundRow.IsQCMaximumDeviationNull() && compoundRow.QCMaximumDeviation < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.QCMaximumDeviationColumn, Resources.Msg_QCMaxDeviationInvalid));
            }
            if (!compoundRow.IsQCMaximumPercentRSDNull() && compoundRow.QCMaximumPercentRSD < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.QCMaximumPercentRSDColumn, Resources.Msg_QCMaximumPercentRSDInvalid));
            }

            // Relative RT deviation
            if (!compoundRow.IsRelativeRetentionTimeMaximumPercentDeviationNull())
            {
                // Same structure as the relative response factor check: negative is an error,
                // otherwise a warning for ISTDs or for compounds without an ISTD link.
                if (compoundRow.RelativeRetentionTimeMaximumPercentDeviation < 0)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.RelativeRetentionTimeMaximumPercentDeviationColumn, Resources.Msg_MaxRelativeRTDeviationInvalid));
                }
                else
                {
                    if (compoundType == CompoundType.ISTD)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.RelativeRetentionTimeMaximumPercentDeviationColumn, Resources.Msg_RRTLimit_NoEffect, ValidationMessageType.Warning));
                    }
                    else if (compoundRow.IsISTDCompoundIDNull())
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.RelativeRetentionTimeMaximumPercentDeviationColumn, Resources.Msg_RRTLimitNoISTD_NoEffect, ValidationMessageType.Warning));
                    }
                }
            }

            // Curve fit R2 minimum
            if (!compoundRow.IsCurveFitMinimumR2Null())
            {
                // The minimum R2 must lie within 0 to 1 inclusive.
                if (compoundRow.CurveFitMinimumR2 < 0 || compoundRow.CurveFitMinimumR2 > 1)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.CurveFitMinimumR2Column, Resources.Msg_CurveFitMinimumR2Invalid));
                }
            }

            // Limit of Detection/Quantitation/MDL
            if (!compoundRow.IsLimitOfDetectionNull() && compoundRow.LimitOfDetection < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.LimitOfDetectionColumn, Resources.Msg_LimitOfDetectionInvalid));
            }
            if (!compoundRow.IsLimitOfQuantitationNull() && compoundRow.LimitOfQuantitation < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.LimitOfQuantitationColumn, Resources.Msg_LimitOfQuantitationInvalid));
            }
            if (!compoundRow.IsMethodDetectionLimitNull() && compoundRow.MethodDetectionLimit < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.MethodDetectionLimitColumn, Resources.Msg_MethodOfDetectionInvalid));
            }

            // Signal to noise
            if (!compoundRow.IsMinimumSignalToNoiseRatioNull() && compoundRow.MinimumSignalToNoiseRatio < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.MinimumSignalToNoiseRatioColumn, Resources.Msg_MinimumSNRInvalid));
            }

            // Accuracy
            if (!compoundRow.IsAccuracyMaximumPercentDeviationNull())
            {
                // A negative deviation is an error. Independently, setting a deviation requires
                // the LOQ multiplier, so a compound can receive both messages.
                if (compoundRow.AccuracyMaximumPercentDeviation < 0)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.AccuracyMaximumPercentDeviationColumn, Resources.Msg_MaxAccuracyDeviationInvalid));
                }
                if (compoundRow.IsAccuracyLimitMultiplierLOQNull())
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.AccuracyLimitMultiplierLOQColumn, Resources.Msg_MaxAccuracyMultiplierNull));
                }
            }

            // Retention Time Window
            bool timeWindowUnitsChecked = false;
            // Setting an RT window requires valid units. The flag records that the units were
            // checked, so the calibration-check window block further down does not report the same
            // units problem twice.
            if (!compoundRow.IsRetentionTimeWindowNull())
            {
                if (compoundRow.RetentionTimeWindow < 0)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.RetentionTimeWindowColumn, Resources.Msg_RetentionTimeWindowInvalid));
                }

                // Set even when the window itself is negative, because the units are still checked
                // below.
                timeWindowUnitsChecked = true;
                if (compoundRow.IsRetentionTimeWindowUnitsNull())
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.RetentionTimeWindowUnitsColumn, Resources.Msg_RetentionTimeWindowUnitsNull));
                }
                else if (RTRecognitionWindowUnits.AbsoluteMin.ToString() != compoundRow.RetentionTimeWindowUnits && RTRecognitionWindowUnits.PercentOfRetentionTime.ToString() != compoundRow.RetentionTimeWindowUnits)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.RetentionTimeWindowUnitsColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_RetentionTimeWindowUnitsInvalid, compoundRow.RetentionTimeWindowUnits)));
                }
            }

            // ISTD response limits
            if (!compoundRow.IsISTDResponseLimitLowNull() && !compoundRow.IsISTDResponseLimitHighNull())
            {
                // A reversed pair is an error. Otherwise, setting ISTD response limits on a
                // compound that is not an ISTD is a warning.
                if (compoundRow.ISTDResponseLimitLow > compoundRow.ISTDResponseLimitHigh)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.ISTDResponseLimitLowColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_ISTDResponseLimitsInvalid, compoundRow.ISTDResponseLimitLow, compoundRow.ISTDResponseLimitHigh)));
                }
                else
                {
                    if (compoundType != CompoundType.ISTD)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.ISTDResponseLimitLowColumn, Resources.Msg_ISTDLimit_NoEffect, ValidationMessageType.Warning));
                    }
                }
            }

            // Response check
            if (!compoundRow.IsResponseCheckMinimumNull() && compoundRow.ResponseCheckMinimum < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.ResponseCheckMinimumColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_ResponseCheckLimitInvalid, compoundRow.ResponseCheckMinimum)));
            }

            // Max blank concentration
            if (!compoundRow.IsMaximumBlankConcentrationNull() && compoundRow.MaximumBlankConcentration < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.MaximumBlankConcentrationColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_BlankConcentrationLimitInvalid, compoundRow.MaximumBlankConcentration)));
            }

            // Min and max sample amounts
            bool minExists = !compoundRow.IsSampleAmountLimitLowNull();
            bool maxExists = !compoundRow.IsSampleAmountLimitHighNull();
            // Each bound is first checked on its own, and the order check then runs separately, so
            // low 5 with high -1 gives two messages.
            if (minExists && compoundRow.SampleAmountLimitLow < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.SampleAmountLimitLowColumn, Resources.Msg_MinSampleAmountInvalid));
            }
            if (maxExists && compoundRow.SampleAmountLimitHigh < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.SampleAmountLimitHighColumn, Resources.Msg_MaxSampleAmountInvalid));
            }
            if (minExists)
            {
                // The column choice points the ordering message at the high bound when that bound
                // is negative, otherwise at the low bound. Low 5 with high -1 goes to the high
                // column; low 10 with high 2 goes to the low column.
                if (maxExists && compoundRow.SampleAmountLimitHigh < compoundRow.SampleAmountLimitLow)
                {
                    msgList.Add(new MethodValidationMessage(rowId,
                        compoundRow.SampleAmountLimitHigh < 0 ? compoundTable.SampleAmountLimitHighColumn : compoundTable.SampleAmountLimitLowColumn, 
                        string.Format(CultureInfo.CurrentUICulture, Resources.Msg_SampleAmountLimitsInvalid, compoundRow.SampleAmountLimitLow, compoundRow.SampleAmountLimitHigh)));
                }
            }

            // Max purity
            if (!compoundRow.IsMinimumPercentPurityNull())
            {
                // Purity must lie within 0 to 100 inclusive.
                if (compoundRow.MinimumPercentPurity < 0 || compoundRow.MinimumPercentPurity > 100)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.MinimumPercentPurityColumn, Resources.Msg_MinPercentPurityInvalid));
                }
            }

            // Min and max symmetry
            bool minSymExists = !compoundRow.IsSymmetryLimitLowNull();
            bool maxSymExists = !compoundRow.IsSymmetryLimitHighNull();
            // Symmetry and FWHM limits repeat the sample-amount pattern: negatives per bound, then
            // an ordering check whose column follows the sign of the high bound.
            if (minSymExists && compoundRow.SymmetryLimitLow < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.SymmetryLimitLowColumn, Resources.Msg_MinSymmetryInvalid));
            }
            if (maxSymExists && compoundRow.SymmetryLimitHigh < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.SymmetryLimitHighColumn, Resources.Msg_MaxSymmetryInvalid));
            }
            if (minSymExists)
            {
                if (maxSymExists && compoundRow.SymmetryLimitHigh < compoundRow.SymmetryLimitLow)
                {
                    msgList.Add(new MethodValidationMessage(rowId,
                        compoundRow.SymmetryLimitHigh < 0 ? compoundTable.SymmetryLimitHighColumn : compoundTable.SymmetryLimitLowColumn,
                        string.Format(CultureInfo.CurrentUICulture, Resources.Msg_SymmetryLimitsInvalid, compoundRow.SymmetryLimitLow, compoundRow.SymmetryLimitHigh)));
                }
            }

            // Min and max FWHM
            bool minFWHMExists = !compoundRow.IsFullWidthHalfMaximumLimitLowNull();
            bool maxFWHMExists = !compoundRow.IsFullWidthHalfMaximumLimitHighNull();
            if (minFWHMExists && compoundRow.FullWidthHalfMaximumLimitLow < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.FullWidthHalfMaximumLimitLowColumn, Resources.Msg_MinFWHMInvalid));
            }
            if (maxFWHMExists && compoundRow.FullWidthHalfMaximumLimitHigh < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.FullWidthHalfMaximumLimitHighColumn, Resources.Msg_MaxFWHMInvalid));
            }
            if (minFWHMExists)
            {
                if (maxFWHMExists && compoundRow.FullWidthHalfMaximumLimitHigh < compoundRow.FullWidthHalfMaximumLimitLow)
                {
                    msgList.Add(new MethodValidationMessage(rowId,
                        compoundRow.FullWidthHalfMaximumLimitHigh < 0 ? compoundTable.FullWidthHalfMaximumLimitHighColumn : compoundTable.FullWidthHalfMaximumLimitLowColumn,
                        string.Format(CultureInfo.CurrentUICulture, Resources.Msg_FWHMLimitsInvalid, compoundRow.FullWidthHalfMaximumLimitLow, compoundRow.FullWidthHalfMaximumLimitHigh)));
                }
            }

            // Response ratio limits
            if (!compoundRow.IsCCResponseRatioLimitLowNull())
            {
                // Response-ratio limits are checked only when a low bound exists. A high bound on
                // its own is never examined, not even for being negative.
                if (compoundRow.CCResponseRatioLimitLow < 0)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.CCResponseRatioLimitLowColumn, Resources.Msg_CCMinResponseInvalid));
                }
                // With the low bound present, a high bound below it is reported on the column
                // chosen by the sign of the high bound.
                if (!compoundRow.IsCCResponseRatioLimitHighNull() && compoundRow.CCResponseRatioLimitHigh < compoundRow.CCResponseRatioLimitLow)
                {
                    msgList.Add(new MethodValidationMessage(rowId,
                        compoundRow.CCResponseRatioLimitHigh < 0 ? compoundTable.CCResponseRatioLimitHighColumn : compoundTable.CCResponseRatioLimitLowColumn,
                        string.Format(CultureInfo.CurrentUICulture, Resources.Msg_CCResponseLimitsInvalid, compoundRow.CCResponseRatioLimitLow, compoundRow.CCResponseRatioLimitHigh)));
                }
            }
            // The ISTD response-ratio pair follows the same low-bound-first rules.
            if (!compoundRow.IsCCISTDResponseRatioLimitLowNull())
            {
                if (compoundRow.CCISTDResponseRatioLimitLow < 0)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.CCISTDResponseRatioLimitLowColumn, Resources.Msg_CCMinISTDResponseInvalid));
                }
                if (!compoundRow.IsCCISTDResponseRatioLimitHighNull() && compoundRow.CCISTDResponseRatioLimitHigh < compoundRow.CCISTDResponseRatioLimitLow)
                {
                    msgList.Add(new MethodValidationMessage(rowId,
                        compoundRow.CCISTDResponseRatioLimitHigh < 0 ? compoundTable.CCISTDResponseRatioLimitHighColumn : compoundTable.CCISTDResponseRatioLimitLowColumn,
                        string.Format(CultureInfo.CurrentUICulture, Resources.Msg_CCISTDResponseLimitsInvalid, compoundRow.CCISTDResponseRatioLimitLow, compoundRow.CCISTDResponseRatioLimitHigh)));
                }
            }

            // Response factors
            if (!compoundRow.IsMaximumCCResponseFactorDeviationNull() && compoundRow.MaximumCCResponseFactorDeviation < 0)
            {
                // Response factor deviation and minimum relative response factor must not be
                // negative; zero is accepted.
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.MaximumCCResponseFactorDeviationColumn, Resources.Msg_CCMaxResponseFactorInvalid));
            }
            if (!compoundRow.IsMinimumCCRelativeResponseFactorNull() && compoundRow.MinimumCCRelativeResponseFactor < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.MinimumCCRelativeResponseFactorColumn, Resources.Msg_CCMinRRFInvalid));
            }

            // Retention time
            if (!compoundRow.IsRetentionTimeWindowCCNull())
            {
                // A negative calibration-check RT window is an error. Its units are validated here
                // only if the general RT window block did not already do so.
                if (compoundRow.RetentionTimeWindowCC < 0)
                {
                    msgList.Add(new MethodValidationMessage(rowId, compoundTable.RetentionTimeWindowCCColumn, Resources.Msg_CCRetentionTimeWindowInvalid));
                }
                if (!timeWindowUnitsChecked)
                {
                    if (compoundRow.IsRetentionTimeWindowUnitsNull())
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.RetentionTimeWindowUnitsColumn, Resources.Msg_RetentionTimeWindowUnitsNull));
                    }
                    else if (RTRecognitionWindowUnits.AbsoluteMin.ToString() != compoundRow.RetentionTimeWindowUnits && RTRecognitionWindowUnits.PercentOfRetentionTime.ToString() != compoundRow.RetentionTimeWindowUnits)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, compoundTable.RetentionTimeWindowUnitsColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_RetentionTimeWindowUnitsInvalid, compoundRow.RetentionTimeWindowUnits)));
                    }
                }
            }

            // User Custom Calculation Limits
            if (!compoundRow.IsUserCustomCalculationLimitLowNull() && !compoundRow.IsUserCustomCalculationLimitHighNull())
            {
                // Custom calculation limits have no sign rule; only a reversed pair is reported,
                // so -10 to -5 passes.
                if (compoundRow.UserCustomCalculationLimitHigh < compoundRow.UserCustomCalculationLimitLow)
                {
                    msgList.Add(new MethodValidationMessage(rowId,
                        compoundRow.UserCustomCalculationLimitHigh < 0 ? compoundTable.UserCustomCalculationLimitHighColumn : compoundTable.UserCustomCalculationLimitLowColumn,
                        string.Format(CultureInfo.CurrentUICulture, Resources.Msg_CustomCalculationLimitsInvalid, compoundRow.UserCustomCalculationLimitLow, compoundRow.UserCustomCalculationLimitHigh)));
                }
            }
        }

        /// <summary>
        /// Checks the integration window around the expected retention time. Both deltas must be
        /// present and non-negative, and the delta units must be exactly AbsoluteMin or
        /// PercentOfRetentionTime. It is called only when the compound's retention time passed its
        /// own checks.
        /// </summary>
        internal static void ValidateRetentionTimeWindow(QuantitationDataSet.TargetCompoundRow compoundRow, TargetCompoundRowId rowId, QuantitationDataSet.TargetCompoundDataTable compoundTable)
        {
            if (compoundRow.IsLeftRetentionTimeDeltaNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.LeftRetentionTimeDeltaColumn, Resources.Msg_LeftRetentionTimeDeltaNull));
            }
            else if (compoundRow.LeftRetentionTimeDelta < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.LeftRetentionTimeDeltaColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_LeftRetentionTimeDeltaInvalid, compoundRow.LeftRetentionTimeDelta)));
            }
            if (compoundRow.IsRightRetentionTimeDeltaNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.RightRetentionTimeDeltaColumn, Resources.Msg_RightRetentionTimeDeltaNull));
            }
            else if (compoundRow.RightRetentionTimeDelta < 0)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.RightRetentionTimeDeltaColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_RightRetentionTimeDeltaInvalid, compoundRow.RightRetentionTimeDelta)));
            }
            if (compoundRow.IsRetentionTimeDeltaUnitsNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.RetentionTimeDeltaUnitsColumn, Resources.Msg_RetentionTimeDeltaUnitsNull));
            }
            else if (RTRecognitionWindowUnits.AbsoluteMin.ToString() != compoundRow.RetentionTimeDeltaUnits && RTRecognitionWindowUnits.PercentOfRetentionTime.ToString() != compoundRow.RetentionTimeDeltaUnits)
            {
                msgList.Add(new MethodValidationMessage(rowId, compoundTable.RetentionTimeDeltaUnitsColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_RetentionTimeDeltaUnitsInvalid, compoundRow.RetentionTimeDeltaUnits)));
            }
        }

        /// <summary>
        /// Checks one calibration level. The type must parse, and the level name, concentration,
        /// average counter and enable flag must be present. It also rejects an enabled
        /// zero-concentration level on a levelled calibration type when the parent compound uses a
        /// singular weighting.
        /// </summary>
        internal static void ValidateCalibrationRow(QuantitationDataSet.CalibrationRow calibRow)
        {
            QuantitationDataSet.CalibrationDataTable calibTable = (QuantitationDataSet.CalibrationDataTable)calibRow.Table;
            CalibrationRowId rowId = new CalibrationRowId(calibRow.BatchID, calibRow.SampleID, calibRow.CompoundID, calibRow.LevelID);
            // These flags start false and stay false when their field is null or, for the type,
            // unparsable. That disables the zero-concentration rule below.
            bool calibrationTypeHasLevels = false;
            bool levelEnable = false;
            bool levelConcentrationIsZero = false;

            if (calibRow.IsCalibrationTypeNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, calibTable.CalibrationTypeColumn, Resources.Msg_CalibrationTypeNull));
            }
            else
            {
                // Validate.
                try
                {
                    Enum.Parse(typeof(CalibrationType), calibRow.CalibrationType);
                    // Only SingleLevel, DefinedLevels and DefinedStartingLevel count as types with
                    // levels.
                    calibrationTypeHasLevels = (calibRow.CalibrationType == CalibrationType.SingleLevel.ToString()) ||
                                                  (calibRow.CalibrationType == CalibrationType.DefinedLevels.ToString()) ||
                                                  (calibRow.CalibrationType == CalibrationType.DefinedStartingLevel.ToString());
                }
                catch (Exception)
                {
                    msgList.Add(new MethodValidationMessage(rowId, calibTable.CalibrationTypeColumn, Resources.Msg_CalibrationTypeInvalid + calibRow.CalibrationType));
                }
            }
            if (calibRow.IsLevelNameNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, calibTable.LevelNameColumn, Resources.Msg_LevelNameNull));
            }
            if (calibRow.IsLevelConcentrationNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, calibTable.LevelConcentrationColumn, Resources.Msg_LevelConcentrationNull));
            }
            else
            {
                // Exact comparison: only a concentration of exactly 0 counts.
                levelConcentrationIsZero = calibRow.LevelConcentration == 0;
            }
            if (calibRow.IsLevelAverageCounterNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, calibTable.LevelAverageCounterColumn, Resources.Msg_LevelAverageCounterNull));
            }
            if (calibRow.IsLevelEnableNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, calibTable.LevelEnableColumn, Resources.Msg_LevelEnableNull));
            }
            else
            {
                levelEnable = calibRow.LevelEnable;
            }

            QuantitationDataSet.TargetCompoundRow compoundRow = calibRow.TargetCompoundRowParent;
            // The weighting is read from the parent compound, not the level, and compared by exact
            // name with the three singular weightings.
            bool compoundNotApplicableForZeroConcentration = (!compoundRow.IsCurveFitWeightNull() &&
                (compoundRow.CurveFitWeight == CurveFitWeighting.CalculatedSingular.ToString() ||
                compoundRow.CurveFitWeight == CurveFitWeighting.ManualSingular.ToString() ||
                compoundRow.CurveFitWeight == CurveFitWeighting.PredictedSingular.ToString()));

            // One of the levels cannot be zero
            if (calibrationTypeHasLevels && levelConcentrationIsZero && levelEnable && compoundNotApplicableForZeroConcentration)
            {
                // For example, a DefinedLevels row with concentration 0 and LevelEnable true, on a
                // compound weighted CalculatedSingular, gets this message naming the weighting.
                // Disabling the level, or giving it any non-zero concentration, avoids it.
                msgList.Add(new MethodValidationMessage(rowId, calibTable.LevelConcentrationColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_ZeroConcentrationWithSingularWeighting, compoundRow.CurveFitWeight)));
            }
        }

        /// <summary>
        /// Checks one qualifier ion. MZ must be present and must not repeat the target's MZ and
        /// SelectedMZ pair. Extraction units must be present, relative response must be positive,
        /// and uncertainty must be present and non-negative. Collision-energy and fragmentor deltas
        /// follow the shared positive rule.
        /// </summary>
        internal static void ValidateQualifierRow(QuantitationDataSet.TargetQualifierRow qualifierRow)
        {
            QuantitationDataSet.TargetQualifierDataTable qualifierTable = (QuantitationDataSet.TargetQualifierDataTable)qualifierRow.Table;
            TargetQualifierRowId rowId = new TargetQualifierRowId(qualifierRow.BatchID, qualifierRow.SampleID, qualifierRow.CompoundID, qualifierRow.QualifierID);

            if (qualifierRow.IsMZNull())
            {
                // This showed up - it seems to be allowed by the upgrade from B.02.00.
                msgList.Add(new MethodValidationMessage(rowId, qualifierTable.MZColumn, Resources.Msg_QualifierMZNull));
            }
            else
            {
                QuantitationDataSet.TargetCompoundRow compoundRow = qualifierRow.TargetCompoundRowParent;
                // Counted as a copy of the target only when MZ and SelectedMZ are set on both rows
                // and both match exactly. A qualifier with the same MZ but a null SelectedMZ
                // passes.
                if (!compoundRow.IsMZNull() && compoundRow.MZ == qualifierRow.MZ &&
                    !compoundRow.IsSelectedMZNull() && !qualifierRow.IsSelectedMZNull() && compoundRow.SelectedMZ == qualifierRow.SelectedMZ)
                {
                    msgList.Add(new MethodValidationMessage(rowId, qualifierTable.MZColumn, Resources.Msg_QualifierSameAsTarget));
                }
            }

            if (qualifierRow.IsMZExtractionWindowUnitsNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, qualifierTable.MZExtractionWindowUnitsColumn, Resources.Msg_MZExtractionWindowUnitsNull));
            }

            if (qualifierRow.IsRelativeResponseNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, qualifierTable.RelativeResponseColumn, Resources.Msg_RelativeResponseNull));
            }
            else if (qualifierRow.RelativeResponse <= 0)
            {
                // Relative response must be strictly positive; zero is reported, with the value
                // shown in the message.
                msgList.Add(new MethodValidationMessage(rowId, qualifierTable.RelativeResponseColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_RelativeResponseInvalid, qualifierRow.RelativeResponse)));
            }

            if (qualifierRow.IsUncertaintyNull())
            {
                msgList.Add(new MethodValidationMessage(rowId, qualifierTable.UncertaintyColumn, Resources.Msg_UncertaintyUndefined));
            }
            else if (qualifierRow.Uncertainty < 0)
            {
                // Zero uncertainty passes; only negative values are reported.
                msgList.Add(new MethodValidationMessage(rowId, qualifierTable.UncertaintyColumn, Resources.Msg_UncertaintyInvalid));
            }

            ValidateCEandFVLimits(qualifierRow, rowId, qualifierTable);
        }

        /// <summary>
        /// Runs rules that compare rows within one sample: duplicate compound names, ISTD
        /// references, calibration consistency across compounds, and each compound's qualifier
        /// table. Calibration consistency is skipped entirely when the batch uses relative ISTD.
        /// Otherwise it runs only for the sample whose ID equals MethodSetupSession.SampleID or
        /// that is its own calibration reference.
        /// </summary>
        internal static void ValidateSamplePass2(QuantitationDataSet.BatchRow sampleRow, BatchAttributes batchGlobals)
        {
            ValidateCompoundNames(sampleRow);
            ValidateISTDLinks(sampleRow);
            QuantitationDataSet.TargetCompoundRow[] compoundRows = sampleRow.GetTargetCompoundRows();
            if (!batchGlobals.RelativeISTD)
            {
                if (sampleRow.SampleID == MethodSetupSession.SampleID || sampleRow.SampleID == sampleRow.CalibrationReferenceSampleID)
                {
                    ValidateCalibration(compoundRows);
                }
            }

            // Validate target qualifiers
            foreach (QuantitationDataSet.TargetCompoundRow compoundRow in compoundRows)
            {
                // Qualifier tables are checked for every compound, ISTDs included.
                ValidateQualifierTable(compoundRow);
            }
        }

        /// <summary>
        /// Warns about compounds in one sample that share both a name and a time segment. The first
        /// occurrence is accepted, and each later duplicate gets its own warning. Names come from
        /// GetCompoundName rather than the raw column.
        /// </summary>
        internal static void ValidateCompoundNames(QuantitationDataSet.BatchRow sampleRow)
        {
            QuantitationDataSet.TargetCompoundRow[] compoundRows = sampleRow.GetTargetCompoundRows();
            Dictionary<string, string> compoundNameByUniqueName = new Dictionary<string, string>(compoundRows.Length);

            foreach (QuantitationDataSet.TargetCompoundRow compoundRow in compoundRows)
            {
                string compoundName = compoundRow.GetCompoundName();
                int timeSegment = compoundRow.IsTimeSegmentNull() ? 0 : compoundRow.TimeSegment;
                // The key is the name with the time segment appended after a separator, and a null
                // segment counts as 0, so "A1" in segment 2 ("A1|2") and "A" in segment 12 ("A|12")
                // differ.
                string uniqueName = compoundName + "|" + timeSegment;
                if (compoundNameByUniqueName.ContainsKey(uniqueName))
                {
                    msgList.Add(new MethodValidationMessage(
                        new TargetCompoundRowId(compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID),
                        ((QuantitationDataSet.TargetCompoundDataTable)compoundRow.Table).CompoundNameColumn,
                        String.Format(CultureInfo.CurrentUICulture, Resources.Msg_DuplicateCompoundName, compoundName, timeSegment),
                        ValidationMessageType.Warning));
                }
                else
                {
                    // The stored value is never read; only the key takes part in the duplicate
                    // test.
                    compoundNameByUniqueName.Add(uniqueName, compoundName);
                }
            }
        }

        /// <summary>
        /// Checks ISTD references within one sample. Each non-ISTD link must point to a compound
        /// flagged ISTD in the same sample, an ISTD must not link to anything, and each ISTD must
        /// be referenced by some compound. The istds dictionary is built in the first pass and
        /// emptied of referenced entries in the third, so whatever remains at the end is reported
        /// as orphaned.
        /// </summary>
        internal static void ValidateISTDLinks(QuantitationDataSet.BatchRow sampleRow)
        {
            QuantitationDataSet.TargetCompoundRow[] compoundRows = sampleRow.GetTargetCompoundRows();
            QuantitationDataSet dataSet = (QuantitationDataSet)sampleRow.Table.DataSet;
            QuantitationDataSet.TargetCompoundDataTable compoundTable = dataSet.TargetCompound;
            Dictionary<Int16, QuantitationDataSet.TargetCompoundRow> istds = new Dictionary<Int16, QuantitationDataSet.TargetCompoundRow>();
            List<QuantitationDataSet.TargetCompoundRow> nonIstds = new List<QuantitationDataSet.TargetCompoundRow>(compoundRows.Length);

            // First build up a list of ISTDs and a list of specific compounds.
            foreach (QuantitationDataSet.TargetCompoundRow compoundRow in compoundRows)
            {
                if (compoundRow.ISTDFlag)
                {
                    // Keyed by CompoundID. Dictionary.Add throws on a repeated key, and in both
                    // ValidateMethod entry points such an exception becomes an internal-error
                    // message.
                    istds.Add(compoundRow.CompoundID, compoundRow);
                }
                else
                {
                    nonIstds.Add(compoundRow);
                }
            }
            // Check that each compound's ISTDCompoundID reference is valid.
            foreach (QuantitationDataSet.TargetCompoundRow compoundRow in compoundRows)
            {
                if (!compoundRow.ISTDFlag && !compoundRow.IsISTDCompoundIDNull())
                {
                    // A link to a compound that exists but is not flagged ISTD also fails, since
                    // only ISTD rows are in the dictionary.
                    if (!istds.ContainsKey(compoundRow.ISTDCompoundID))
                    {
                        msgList.Add(new MethodValidationMessage(
                            new TargetCompoundRowId(compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID),
                            compoundTable.ISTDCompoundIDColumn,
                           Resources.Msg_BrokenISTDLink + compoundRow.ISTDCompoundID));
                    }
                }
            }
            // Check that each ISTD is not linked to another ISTD
            foreach (QuantitationDataSet.TargetCompoundRow compoundRow in istds.Values)
            {
                if (!compoundRow.IsISTDCompoundIDNull())
                {
                    // The message names the ISTD and the ID it links to; one message per linked
                    // ISTD.
                    msgList.Add(new MethodValidationMessage(
                        new TargetCompoundRowId(compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID),
                        compoundTable.ISTDCompoundIDColumn,
                        string.Format(CultureInfo.CurrentUICulture, Resources.Msg_ISTDCannotHaveISTD, compoundRow.CompoundName, compoundRow.ISTDCompoundID)));
                }
            }
            // Check that each ISTD is used by something.
            foreach (QuantitationDataSet.TargetCompoundRow compoundRow in compoundRows)
            {
                // Any compound's link counts as use, including an ISTD linking to another ISTD.
                // That removes the target from the orphan set even though the link itself was
                // reported above.
                if (!compoundRow.IsISTDCompoundIDNull())
                {
                    if (istds.ContainsKey(compoundRow.ISTDCompoundID))
                    {
                        istds.Remove(compoundRow.ISTDCompoundID);
                    }
                }
            }
            foreach (QuantitationDataSet.TargetCompoundRow istd in istds.Values)
            {
                // Orphans are only warnings and are attached to the CompoundType column.
                msgList.Add(new MethodValidationMessage(
                    new TargetCompoundRowId(istd.BatchID, istd.SampleID, istd.CompoundID),
                    compoundTable.CompoundTypeColumn,
                    Resources.Msg_OrphanISTD, ValidationMessageType.Warning));
            }
        }

        /// <summary>
        /// Checks each calibration-check sample in the batch that has a level name against
        /// calRefSample's calibration tables. Every compound of the reference sample, ISTDs
        /// included, must have a calibration level of the same name. For each CC sample, only the
        /// first compound missing the level is reported; the search then moves to the next CC
        /// sample.
        /// </summary>
        internal static void ValidateCC(QuantitationDataSet.BatchRow[] sampleRows, QuantitationDataSet.BatchRow calRefSample)
        {
            // This expects Normalize() to have been called.
            // Extract the cal check samples
            List<QuantitationDataSet.BatchRow> ccSampleRows = new List<QuantitationDataSet.BatchRow>();
            string ccSampleType = SampleType.CalibrationCheck.ToString();
            foreach (QuantitationDataSet.BatchRow sampleRow in sampleRows)
            {
                // SampleType must equal CalibrationCheck exactly. Samples without a level name are
                // left out and get no message here.
                if (!sampleRow.IsSampleTypeNull() && sampleRow.SampleType == ccSampleType 
                    && !sampleRow.IsLevelNameNull())
                {
                    ccSampleRows.Add(sampleRow);
                }
            }
            if (ccSampleRows.Count > 0)
            {
                // Validate that each level has a matching calibration level in the calibration reference sample.
                foreach (QuantitationDataSet.BatchRow ccSampleRow in ccSampleRows)
                {
                    string levelName = ccSampleRow.LevelName;
                    foreach (QuantitationDataSet.TargetCompoundRow compoundRow in calRefSample.GetTargetCompoundRows())
                    {
                        bool foundIt = false;
                        foreach (QuantitationDataSet.CalibrationRow calRow in compoundRow.GetCalibrationRows())
                        {
                            if (!calRow.IsLevelNameNull() && calRow.LevelName == levelName)
                            {
                                foundIt = true;
                                break;
                            }
                        }
                        if (!foundIt)
                        {
                            msgList.Add(new MethodValidationMessage(new SampleRowId(ccSampleRow.BatchID, ccSampleRow.SampleID),
                                ((QuantitationDataSet.BatchDataTable)ccSampleRow.Table).LevelNameColumn,
                                string.Format(CultureInfo.CurrentUICulture, Resources.Msg_InvalidCCLevel, levelName, compoundRow.GetCompoundName())));
                            // One message per CC sample is enough; the break leaves the compound
                            // loop for this CC sample.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares calibration tables across a sample's non-ISTD compounds, using the first such
        /// compound as the reference. Every other compound must have the same number of distinct
        /// level names, and when the counts agree, each of its calibration rows must use a name
        /// from the reference set. For each compound it first runs ValidateCalibrationTable, which
        /// also compares the compound with its ISTD.
        /// </summary>
        internal static void ValidateCalibration(QuantitationDataSet.TargetCompoundRow[] compoundRows)
        {
            // Empty input returns before the dataset lookup, which needs the first row.
            if (compoundRows.Length == 0)
                return;

            QuantitationDataSet dataSet = (QuantitationDataSet)compoundRows[0].Table.DataSet;
            QuantitationDataSet.CalibrationDataTable calibTable = dataSet.Calibration;

            String firstCompoundName = null;
            int levelCount = 0;
            List<string> firstLevelNames = null;
            for (int i = 0; i < compoundRows.Length; i++)
            {
                // For each target compound, all of the calibration tables have:
                // - the same number of levels
                // - the same names of levels.
                QuantitationDataSet.TargetCompoundRow compoundRow = compoundRows[i];
                QuantitationDataSet.CalibrationRow[] calibRows = compoundRow.GetCalibrationRows();
                if (compoundRow.ISTDFlag)
                {
                    // ISTD calibration is validated when we validate its associated compound's calibration.
                    continue;
                }
                // First validate that the calibration table itself is ok...
                ValidateCalibrationTable(compoundRow);
                // Record the compound id in case we have to use this for error messages.
                TargetCompoundRowId rowId = new TargetCompoundRowId(compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID);
                // Now validate that it has the same number/name of calibration levels as the first target compound.
                if (firstCompoundName == null)
                {
                    firstCompoundName = compoundRow.CompoundName;
                    firstLevelNames = GetDistinctLevelNames(calibRows);
                    levelCount = firstLevelNames.Count;
                }
                else
                {
                    List<string> levelNames = GetDistinctLevelNames(calibRows);
                    // Example: with reference levels L1, L2, L3, a compound with L1, L2 gets a
                    // count message. A compound with L1, L2, L4 has the same count, so its L4 row
                    // is reported instead. When the counts differ, no per-row name messages
                    // follow.
                    if (levelCount != levelNames.Count)
                    {
                        msgList.Add(new MethodValidationMessage(rowId, dataSet.TargetCompound.CompoundNameColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_LevelCountInvalid, firstCompoundName, compoundRow.CompoundName)));
                    }
                    else
                    {
                        for (int j = 0; j < calibRows.Length; j++)
                        {
                            QuantitationDataSet.CalibrationRow calibRow = calibRows[j];
                            CalibrationRowId calibRowId = new CalibrationRowId(calibRow.BatchID, calibRow.SampleID, calibRow.CompoundID, calibRow.LevelID);
                            // Replicate rows reuse a name and pass as long as that name is in the
                            // reference set.
                            if (!firstLevelNames.Contains(calibRow.LevelName))
                            {
                                msgList.Add(new MethodValidationMessage(calibRowId, calibTable.LevelNameColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_LevelNameInvalid, firstCompoundName, compoundRow.CompoundName, calibRow.LevelName)));
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Returns the level names once each, in order of first appearance: rows named L1, L1, L2
        /// give L1, L2. Each lookup scans the list built so far.
        /// </summary>
        static internal List<string> GetDistinctLevelNames(QuantitationDataSet.CalibrationRow[] calRows)
        {
            List<string> distinctLevelNames = new List<string> (calRows.Length);
            foreach (QuantitationDataSet.CalibrationRow calRow in calRows)
            {
                if (!distinctLevelNames.Contains(calRow.LevelName))
                {
                    distinctLevelNames.Add(calRow.LevelName);
                }
            }
            return distinctLevelNames;
        }

        /// <summary>
        /// Checks one compound's calibration table. It must have between 1 and 200 rows, and
        /// same-named levels must share a concentration unless a MatrixMix type exempts them. When
        /// the compound has a related ISTD, the two tables must line up.
        /// </summary>
        internal static void ValidateCalibrationTable(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            QuantitationDataSet.CalibrationRow[] calibrationRows = compoundRow.GetCalibrationRows();
            // A compound with no calibration rows gets this message and skips the replicate and
            // ISTD checks.
            if (calibrationRows.Length == 0)
            {
                // Warn that this compound has no calibration levels.
                msgList.Add(new MethodValidationMessage(new TargetCompoundRowId(compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID), ((QuantitationDataSet.TargetCompoundDataTable)compoundRow.Table).CompoundNameColumn, Resources.Msg_CalibrationTableEmpty + compoundRow.CompoundName));
                return;
            }

            // You cannot have more than 200 calibration entries.
            if (calibrationRows.Length > 200)
            {
                msgList.Add(new MethodValidationMessage(new TargetCompoundRowId(compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID), ((QuantitationDataSet.TargetCompoundDataTable)compoundRow.Table).CompoundNameColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_TooManyCalibrationRows, calibrationRows.Length, 200)));
                // Returning here also skips the replicate and ISTD checks for an oversized table.
                return;
            }

            // Two levels of the same name must have the same concentration unless the
            // calibration type is MatrixMix.
            Dictionary<string, Double> levelNameToConcMap = new Dictionary<string, Double>(calibrationRows.Length);
            string matrixMixCalType = CalibrationType.MatrixMix.ToString();
            foreach (QuantitationDataSet.CalibrationRow calibRow in calibrationRows)
            {
                // MatrixMix rows are neither compared nor recorded, so they never set the
                // reference concentration for a name.
                if (calibRow.CalibrationType == matrixMixCalType)
                {
                    continue;
                }

                // The comparison is against the first non-MatrixMix row seen with that name. L1 at
                // 10.0 followed by L1 at 12.5 reports the second row, while L1 at 10.0 twice
                // passes. A MatrixMixSameConc row with a different concentration is not reported.
                // Doubles are compared exactly.
                if (levelNameToConcMap.ContainsKey(calibRow.LevelName))
                {
                    // Only MatrixMix is allowed to have same-named levels with non-equal conc.
                    if (CalibrationType.MatrixMixSameConc.ToString() != calibRow.CalibrationType && levelNameToConcMap[calibRow.LevelName] != calibRow.LevelConcentration)
                    {
                        msgList.Add(new MethodValidationMessage(new CalibrationRowId(calibRow.BatchID, calibRow.SampleID, calibRow.CompoundID, calibRow.LevelID), ((QuantitationDataSet.CalibrationDataTable)calibRow.Table).LevelConcentrationColumn, string.Format(CultureInfo.CurrentUICulture, Resources.Msg_InvalidLevelReplicate, calibRow.LevelName)));
                    }
                }
                else
                {
                    levelNameToConcMap.Add(calibRow.LevelName, calibRow.LevelConcentration);
                }
            }

            // If this is an Internal Standard compound, we need to verify that at least its
            // calibration table is consistent with the associated target compound.
            QuantitationDataSet dataSet = (QuantitationDataSet)compoundRow.Table.DataSet;
            // A null result skips the ISTD table comparison.
            QuantitationDataSet.TargetCompoundRow istdRow = dataSet.FindRelatedISTDCompoundRow(compoundRow);

            if (istdRow != null)
            {
                ValidateISTDCalibrationTable(compoundRow, istdRow);
            }
        }

        

        /// <summary>
        /// Compares a compound's calibration table with its ISTD's table, position by position. A
        /// length mismatch is reported once, with no further checks. Otherwise each pair of rows
        /// must share a level name and, unless either uses UseDefault, the same calibration type
        /// and, when both are set, the same STD path name.
        /// </summary>
        internal static void ValidateISTDCalibrationTable(QuantitationDataSet.TargetCompoundRow compoundRow, QuantitationDataSet.TargetCompoundRow istdCompoundRow)
        {
            // With respect to validation of calibration table, the "relative ISTD" configuration
            // is one in which a target compound and its ISTD each have a calibration table.  The
            // tables are the same size, with corresponding levels having the same names.  The calibTypes
            // are the same.

            QuantitationDataSet.CalibrationRow[] compoundCalibRows = compoundRow.GetCalibrationRows();
            QuantitationDataSet.CalibrationRow[] istdCalibRows = istdCompoundRow.GetCalibrationRows();
            if (istdCalibRows.Length == 0)
            {
                // The ISTD has no calibration data, so won't validate it.
                return;
            }

            // Tables of different length cannot be paired row by row, so one message on the
            // compound ends the comparison.
            if (compoundCalibRows.Length != istdCalibRows.Length)
            {
                // The sizes of the calibration tables are not equal
                msgList.Add(new MethodValidationMessage(new TargetCompoundRowId(compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID), ((QuantitationDataSet.TargetCompoundDataTable)compoundRow.Table).CompoundNameColumn, Resources.Msg_CalibrationTableMismatch));
                return;
            }

            // Okay, we know the tables are the same size.  Is the corresponding level of the tables the same?
            for (int i = 0; i < compoundCalibRows.Length; i++)
            {
                // Rows are paired by index in the order GetCalibrationRows returns them. The same
                // levels in a different order are therefore reported as name mismatches.
                QuantitationDataSet.CalibrationRow compoundCalibRow = compoundCalibRows[i];
                QuantitationDataSet.CalibrationRow istdCalibRow = istdCalibRows[i];

                if (compoundCalibRow.LevelName != istdCalibRow.LevelName)
                {
                    msgList.Add(new MethodValidationMessage(new CalibrationRowId(compoundCalibRow.BatchID, compoundCalibRow.SampleID, compoundCalibRow.CompoundID, compoundCalibRow.LevelID), ((QuantitationDataSet.CalibrationDataTable)compoundCalibRow.Table).LevelNameColumn, Resources.Msg_LevelNameMismatch));
                }

                // UseDefault on either side skips only the type and path checks; the level-name
                // comparison above has already run.
                bool eitherUsesDefault = compoundCalibRow.CalibrationType == CalibrationType.UseDefault.ToString() ||
                                  istdCalibRow.CalibrationType == CalibrationType.UseDefault.ToString();

                if (eitherUsesDefault)
                {
                    // ISTD does not use a calibration source, so we do not have to check additional attributes.
                    continue;
                }
                
                if (compoundCalibRow.CalibrationType != istdCalibRow.CalibrationType)
                {
                    msgList.Add(new MethodValidationMessage(new CalibrationRowId(compoundCalibRow.BatchID, compoundCalibRow.SampleID, compoundCalibRow.CompoundID, compoundCalibRow.LevelID), ((QuantitationDataSet.CalibrationDataTable)compoundCalibRow.Table).CalibrationTypeColumn, Resources.Msg_CalibrationTypeMismatch));
                }
                // Paths are compared only when both rows have one, and the comparison is exact and
                // case-sensitive.
                if (!compoundCalibRow.IsCalibrationSTDPathNameNull() && !istdCalibRow.IsCalibrationSTDPathNameNull() &&
                    compoundCalibRow.CalibrationSTDPathName != istdCalibRow.CalibrationSTDPathName)
                {
                    msgList.Add(new MethodValidationMessage(new CalibrationRowId(compoundCalibRow.BatchID, compoundCalibRow.SampleID, compoundCalibRow.CompoundID, compoundCalibRow.LevelID), ((QuantitationDataSet.CalibrationDataTable)compoundCalibRow.Table).CalibrationSTDPathNameColumn, Resources.Msg_CalibrationSTDPathMismatch));
                }
            }
        }

        /// <summary>
        /// Checks a compound's qualifiers as a group: at most 10, and no two with exactly equal MZ.
        /// More than 10 is an Error that returns before the duplicate check. Duplicates are
        /// Warnings, one for each repeat after the first.
        /// </summary>
        internal static void ValidateQualifierTable(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            // We don't care if the table is empty, since qualifiers are optional.
            QuantitationDataSet.TargetQualifierRow[] qualifierRows = compoundRow.GetTargetQualifierRows();
            if (qualifierRows.Length == 0)
                return;

            // You cannot have more than 10 qualifier entries.
            if (qualifierRows.Length > 10)
            {
                // For example, 11 qualifiers give one Error showing 11 and the limit 10.
                msgList.Add(new MethodValidationMessage(new TargetCompoundRowId(compoundRow.BatchID, compoundRow.SampleID, compoundRow.CompoundID), ((QuantitationDataSet.TargetCompoundDataTable)compoundRow.Table).CompoundNameColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_TooManyQualifiers, qualifierRows.Length, 10), ValidationMessageType.Error, null));
                return;
            }

            // Qualifier MZ values must be unique
            Dictionary<Double, Int16> mzMap = new Dictionary<double, short>(qualifierRows.Length);
            foreach (QuantitationDataSet.TargetQualifierRow qualifierRow in qualifierRows)
            {
                // Keys are exact doubles, so 120.1 and 120.10001 count as different.
                if (mzMap.ContainsKey(qualifierRow.MZ))
                {
                    msgList.Add(new MethodValidationMessage(new TargetQualifierRowId(qualifierRow.BatchID, qualifierRow.SampleID, qualifierRow.CompoundID, qualifierRow.QualifierID), ((QuantitationDataSet.TargetQualifierDataTable)qualifierRow.Table).MZColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_DuplicateQualifierMZ, qualifierRow.MZ), ValidationMessageType.Warning, null));
                }
                else
                {
                    mzMap.Add(qualifierRow.MZ, qualifierRow.QualifierID);
                }
            }
        }

        /// <summary>
        /// Builds fresh attributes from the batch dataset's extended properties, checks them, and
        /// returns them for ValidateSamplePass2 to use.
        /// </summary>
        internal static BatchAttributes ValidateBatchGlobals(BatchDataSet batchDataSet)
        {
            BatchAttributes batchGlobals = new BatchAttributes ();
            batchGlobals.LoadFromExtendedProperties(batchDataSet);
            ValidateBatchGlobalsImpl(batchDataSet, batchGlobals);
            return batchGlobals;
        }

        /// <summary>
        /// Uses the method dataset's existing BatchAttributes instance, checks it, and returns that
        /// same instance.
        /// </summary>
        internal static BatchAttributes ValidateBatchGlobals(MethodDataSet methodDataSet)
        {
            BatchAttributes batchGlobals = methodDataSet.BatchAttributes;
            ValidateBatchGlobalsImpl(methodDataSet, batchGlobals);
            return batchGlobals;
        }

        /// <summary>
        /// All three retention-time windows must be strictly positive. Standard addition requires
        /// some bracketing type. The calibration-check elapsed time may be zero but not negative.
        /// Each message has a null row id, points at the BatchID column and is an Error.
        /// </summary>
        private static void ValidateBatchGlobalsImpl(QuantitationDataSet dataSet, BatchAttributes batchGlobals)
        {
            if (batchGlobals.NonReferenceWindow <= 0.0)
            {
                msgList.Add(new MethodValidationMessage(null, dataSet.Batch.BatchIDColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_NonReferenceRTWindowInvalid, batchGlobals.NonReferenceWindow), ValidationMessageType.Error));
            }
            if (batchGlobals.ReferenceWindow <= 0.0)
            {
                msgList.Add(new MethodValidationMessage(null, dataSet.Batch.BatchIDColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_ReferenceRTWindowInvalid, batchGlobals.ReferenceWindow), ValidationMessageType.Error));
            }
            if (batchGlobals.CorrelationWindow <= 0.0)
            {
                msgList.Add(new MethodValidationMessage(null, dataSet.Batch.BatchIDColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_CorrelationRTWindowInvalid, batchGlobals.CorrelationWindow), ValidationMessageType.Error));
            }
            if (batchGlobals.StandardAddition && batchGlobals.BracketingType == BracketingType.None)
            {
                msgList.Add(new MethodValidationMessage(null, dataSet.Batch.BatchIDColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_NoBracketingWithStdAddition, batchGlobals.BracketingType), ValidationMessageType.Error));
            }

            if (batchGlobals.CCMaximumElapsedTimeInHours < 0)
            {
                msgList.Add(new MethodValidationMessage(null, dataSet.Batch.BatchIDColumn, String.Format(CultureInfo.CurrentUICulture, Resources.Msg_CCMaxElapsedTimeInvalid, batchGlobals.CCMaximumElapsedTimeInHours), ValidationMessageType.Error));
            }
        }

        /// <summary>
        /// Parses CompoundType and falls back to Target for a null or unparsable value. The parse
        /// failure is already reported by ValidateCompoundRow, so it is swallowed here.
        /// </summary>
        static CompoundType GetCompoundType(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            CompoundType compoundType = CompoundType.Target;
            if (!compoundRow.IsCompoundTypeNull())
            {
                try
                {
                    compoundType = (CompoundType)Enum.Parse(typeof(CompoundType), compoundRow.CompoundType);
                }
                catch (Exception)
                {
                }
            }
            return compoundType;
        }
    }
}
