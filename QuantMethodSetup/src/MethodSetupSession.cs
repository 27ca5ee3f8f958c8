/*
 * Keeps one method-editing session per application command context in a static registry, and sends
 * method-setup commands through it. StartMethodSetup registers a session, starts method editing on
 * the context and then tells the compound setup that editing has started. GetInstance and IsActive
 * look sessions up, and EndMethodSetup ends editing and removes the entry, so a context can only
 * be started again after that. The import and create commands fill the context's method data set
 * from acquisition samples, scan data, batch samples or batch files, and wrap failures in
 * ApplicationCommandException. The session also passes progress events on to the context, and
 * MethodValidationMessage carries the results of validation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class MethodSetupSession
    {
        /// <summary>
        /// These -1 keys are passed as the batch and sample parts when FindCompoundById and
        /// FindQualifierById address rows in the method data set.
        /// </summary>
        internal const short BatchID = -1;
        internal const short SampleID = -1;
        private AppCommandContext context;
        private string acquisitionSamplePath;
        private CompoundSetup compoundSetup;
        private CalibrationSetup calibrationSetup;
        /// <summary>
        /// Static and keyed by context, so it holds at most one session for each context across the
        /// process, and every session shares it.
        /// </summary>
        private static Dictionary<AppCommandContext, MethodSetupSession> setupSessions = new Dictionary<AppCommandContext, MethodSetupSession>();

        public static MethodSetupSession StartMethodSetup(AppCommandContext context, bool silent)
        {
            // A second start for the same context throws here, before any session is created or
            // editing begins.
            if (setupSessions.ContainsKey(context))
                throw new ApplicationCommandException(ExceptionMessages.ErrMsg_SetupAlreadyStarted);

            MethodSetupSession session = new MethodSetupSession(context);
            // The session is registered before editing starts, so the catch path's EndMethodSetup
            // can find and remove it.
            setupSessions[context] = session;

            // A start that fails ends the session again, so the context can be started anew.
            try
            {
                context.StartMethodEditing(silent);
                // The compound setup is told only after the context has started editing without
                // throwing.
                session.compoundSetup.OnMethodEditStarted();
            }
            catch
            {
                session.EndMethodSetup(true);
                throw;
            }

            return session;
        }

        public static MethodSetupSession StartMethodSetup(AppCommandContext context)
        {
            return StartMethodSetup(context, false);
        }

        public static MethodSetupSession GetInstance(AppCommandContext context)
        {
            if (!setupSessions.ContainsKey(context))
                throw new ApplicationCommandException(ExceptionMessages.ErrMsg_SetupNotStarted);

            return setupSessions[context];
        }

      
        public static bool IsActive(AppCommandContext context)
        {
            return setupSessions.ContainsKey(context);
        }

      
        /// <summary>
        /// Protected: sessions are made through StartMethodSetup so that they get registered. Both
        /// setups receive this session as their owner.
        /// </summary>
        protected MethodSetupSession(AppCommandContext context)
        {
            this.context = context;
            // It stays null until one of the import methods sets it.
            this.acquisitionSamplePath = null;

            compoundSetup = new CompoundSetup(this);
            calibrationSetup = new CalibrationSetup(this);
        }

        public MethodDataSet MethodDataSet
        {
            get { return context.MethodDataSet; }
        }

        public AcquisitionMethod AcquisitionMethod
        {
            get { return compoundSetup.AcquisitionMethod; }
        }

     
        public string AcquisitionSamplePath
        {
            get { return acquisitionSamplePath; }
        }

        public ICompoundSetup CompoundSetup
        {
            get { return compoundSetup; }
        }

        public ICalibrationSetup CalibrationSetup
        {
            get { return calibrationSetup; }
        }

        public ICompoundIdentification CompoundIdentification
        {
            // Each read builds a new assistant around the same compound setup.
            get { return new AutoSetupAssistant(compoundSetup); }
        }

        public void ImportMethodFromAcquisition(string sampleDataDir)
        {
            try
            {
                // The path is stored before loading, so it stays set even if the load throws.
                acquisitionSamplePath = sampleDataDir;
                compoundSetup.LoadCompoundsFromSample(sampleDataDir);
            }
            catch (Exception e)
            {
                throw new ApplicationCommandException(ExceptionMessages.ErrMsg_AcqMethodImportFailed, e);
            }
        }

        public void AppendMethodFromAcquisition(string sampleDataDir)
        {
            try
            {
                acquisitionSamplePath = sampleDataDir;

                // The merge object is created from the context before the new compounds are
                // loaded, and it is applied to the method data set after the load; keep that
                // order.
                MethodMerge merge = new MethodMerge(context);
                compoundSetup.LoadCompoundsFromSample(sampleDataDir);

                merge.MergeMethodData(context.MethodDataSet);
            }
            catch (Exception e)
            {
                throw new ApplicationCommandException(ExceptionMessages.ErrMsg_AcqMethodImportFailed, e);
            }
        }

        public void CreateMethodFromScanData(string sampleDataDir, string libraryName)
        {
            CreateMethodFromScanDataImpl(sampleDataDir, libraryName);
        }

        private void CreateMethodFromScanDataImpl(string sampleDataDir, string libraryName)
        {
            AutoSetupAssistant assistant = compoundSetup.AutoSetup;

            // Either argument may be null to skip its stage; when both are null, the method does
            // nothing.
            if (sampleDataDir != null)
            {
                try
                {
                    // Column events stay off during the bulk creation, and the finally block turns
                    // them back on even when creation throws.
                    MethodDataSet.ColumnEventsDisabled = true;
                    assistant.CreateMethodFromScanData(sampleDataDir);
                }
                catch (Exception e)
                {
                    throw new ApplicationCommandException(ExceptionMessages.ErrMsg_FailedToCreateMethodFromScanData, e);
                }
                finally
                {
                    MethodDataSet.ColumnEventsDisabled = false;
                }
            }

            if (libraryName != null)
            {
                // The library path is recorded before identification runs, so it remains set if
                // identification fails.
                MethodDataSet.BatchAttributes.LibraryPathFileName = libraryName;
                try
                {
                    assistant.IdentifyCompounds(libraryName);
                }
                catch (Exception e)
                {
                    throw new ApplicationCommandException(ExceptionMessages.ErrMsg_FailedToIdentifyCompounds, e);
                }
            }
        }

        public void AppendMethodFromScanData(string sampleDataDir, string libraryName)
        {
            try
            {
                MethodMerge merge = new MethodMerge(context);
                // Failures from the implementation, already ApplicationCommandException, are
                // wrapped again here under the import-failed message.
                CreateMethodFromScanDataImpl(sampleDataDir, libraryName);
                merge.MergeMethodData(context.MethodDataSet);
            }
            catch (Exception e)
            {
                throw new ApplicationCommandException(ExceptionMessages.ErrMsg_AcqMethodImportFailed, e);
            }
        }

        public void ImportMethodFromBatchSample(BatchDataSet batchDataSet, short batchId, short sampleId)
        {
            try
            {
                // Cached data is cleared before the data access for the new batch sample is
                // created.
                compoundSetup.ClearCachedData(true);

                compoundSetup.CreateDataAccessForBatchSample(batchDataSet, batchId, sampleId);
                acquisitionSamplePath = compoundSetup.DataAccess.SampleDataPath;
            }
            catch (Exception e)
            {
                throw new ApplicationCommandException(ExceptionMessages.ErrMsg_FailedToLoadFromBatchSample, e);
            }
        }

        public void ImportMethodFromBatchFile(string batchDataPath, string batchFileName)
        {
            compoundSetup.ClearCachedData(true);

            // First the batch is looked for among the context's own batch files, matching both
            // data path and file name. On a match, the method is imported straight from that
            // batch's method sample, and the method returns.
            foreach (BatchFile batchFile in context.BatchFiles)
            {
                if (batchFile.DataPath == batchDataPath &&
                    batchFile.FileName == batchFileName)
                {
                  
                    QuantitationDataSet.BatchRow methodSampleRow = context.BatchDataSet.GetMethodSample(batchFile.ID);
                    if (methodSampleRow == null)
                        throw new ApplicationCommandException(ExceptionMessages.ErrMsg_MethodSampleNotFound);

                    compoundSetup.CreateDataAccessForBatchSample(context.BatchDataSet, methodSampleRow.BatchID, methodSampleRow.SampleID);
                    acquisitionSamplePath = compoundSetup.DataAccess.SampleDataPath;
                    this.MethodDataSet.ImportFromSample(methodSampleRow.BatchID, methodSampleRow.SampleID);
                    return;
                }
            }
          
            // Otherwise the batch is opened in a separate context, so that its method can be
            // prepared without touching this context's batch.
            AppCommandContext appContext = new AppCommandContext();
            short batchFileID = appContext.BatchDataSet.OpenBatchTable(batchDataPath, batchFileName, true);

            QuantitationDataSet.BatchRow methodSamplRow = appContext.BatchDataSet.GetMethodSample(batchFileID);
            if (methodSamplRow == null)
                throw new ApplicationCommandException(ExceptionMessages.ErrMsg_MethodSampleNotFound);

            // If the method sample is not its own calibration reference, the calibration data of
            // the first row that is its own reference is moved onto the method sample. If no row
            // qualifies, nothing is moved.
            if (methodSamplRow.IsCalibrationReferenceSampleIDNull() || methodSamplRow.CalibrationReferenceSampleID != methodSamplRow.SampleID)
            {
                foreach (QuantitationDataSet.BatchRow row in appContext.BatchDataSet.Batch.Rows)
                {
                    if (!row.IsCalibrationReferenceSampleIDNull() && row.CalibrationReferenceSampleID == row.SampleID)
                    {
                        appContext.BatchDataSet.MoveCalibrationData(row, methodSamplRow);
                        break;
                    }
                }
            }

            // The number format is copied so that the separate context works with the same format
            // as this one.
            appContext.NumberFormat = context.NumberFormat;

            appContext.StartMethodEditing(true);
            appContext.MethodDataSet.ImportFromSample(batchFileID, methodSamplRow.SampleID);

            appContext.MethodDataSet.BatchAttributes.AuditTrail = context.BatchDataSet.AuditTrail;
         
            // The data version comes from this context's batch only when exactly one batch file is
            // loaded and it has key 0. For example, with two batch files loaded, or a null batch
            // data set, it is 0.
            appContext.MethodDataSet.BatchAttributes.DataVersion =
                (context.BatchDataSet != null && context.BatchDataSet.BatchFiles.Count == 1 &&
                 context.BatchDataSet.BatchFiles.Contains(0))
                    ? context.BatchDataSet.BatchFiles[0].BatchAttributes.DataVersion
                    : 0;

            // The method travels through a temporary file: the separate context saves it, and this
            // session's data set imports it.
            string tempMethodFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            try
            {
                if (!System.IO.File.Exists(tempMethodFile))
                    appContext.MethodDataSet.SaveAs(tempMethodFile);

                // The separate context's editing ends before the file is imported into this data
                // set.
                appContext.EndMethodEditing(true);

                this.MethodDataSet.ImportFromFile(tempMethodFile);

                InitMethodImportedFromBatchFile(batchDataPath, methodSamplRow);
            }
            finally
            {
                // Whether or not the import succeeded, the temporary file is deleted and the
                // method file path is cleared.
                if (System.IO.File.Exists(tempMethodFile))
                    System.IO.File.Delete(tempMethodFile);
                this.MethodDataSet.ClearMethodFilePath();
            }
        }

        public void PrepareToImportMethodFromFile()
        {
            try
            {
                compoundSetup.ClearCachedData(true);
            }
            catch (Exception e)
            {
                throw new ApplicationCommandException(ExceptionMessages.ErrMsg_FailedToLoadFromFile, e);
            }
        }

        public void InitMethodImportedFromBatchFile(string batchDataDir, QuantitationDataSet.BatchRow methodSampleRow)
        {
            try
            {
                // The sample path joins the batch directory with the method sample's data file
                // name, e.g. "C:\Batch" and "s1.d" give "C:\Batch\s1.d".
                string acqSamplePath = System.IO.Path.Combine(batchDataDir, methodSampleRow.DataFileName);

                acquisitionSamplePath = acqSamplePath;
                compoundSetup.CreateDataAccessForSampleFile(acqSamplePath);

                compoundSetup.AcquisitionMethod.SetAcquisitionPath(acqSamplePath);

            }
            catch (Exception e)
            {
                throw new ApplicationCommandException(ExceptionMessages.ErrMsg_FailedToLoadFromBatchSample, e);
            }

        }

        public void CheckMethodAndThrowOnErrors()
        {
            // Only messages of type Error count here; any other type does not cause a throw.
            MethodValidationMessage[] messages = ValidateMethodSetup();

			StringBuilder bldr = new StringBuilder();

			foreach (MethodValidationMessage msg in messages)
			{
				if (msg.MessageType == ValidationMessageType.Error)
				{
					// Each error is put on its own line after the header message.
					bldr.Append(Environment.NewLine);
					bldr.Append(msg.Message);
				}
			}
            
			if (bldr.Length > 0)
				throw new ApplicationCommandException(ExceptionMessages.ErrMsg_MethodValidationErrors + Environment.NewLine + bldr.ToString());

		}

        public MethodValidationMessage[] ValidateMethodSetup()
        {
            return MethodValidator.ValidateMethod(this);
        }

        public void CombineCalibrationReplicates(short compoundId)
        {
            try
            {
                // The start and end notifications are paired, and the finally block sends the end
                // even if combining throws.
                NotifyLargeDataSetChangeStart();
                MethodDataSet.CombineCalibrationReplicates(compoundId);
            }
            finally
            {
                NotifyLargeDataSetChangeEnd();
            }
        }

        public double GetFixedYScaleForChromatogram(short compoundId)
        {
            QuantitationDataSet.TargetCompoundRow compoundRow = FindCompoundById(compoundId);
            // The compound row is found in the method data set, but the scale is computed by the
            // context's batch data set.
            return context.BatchDataSet.GetFixedYScaleForChromatogram(compoundRow);
        }

        public void EndMethodSetup(bool silent)
        {
            // Editing ends first; if that throws, the session stays registered for this context.
            context.EndMethodEditing(silent);
            setupSessions.Remove(context);
        }

        public void EndMethodSetup()
        {
            EndMethodSetup(false);
        }

        internal QuantitationDataSet.TargetCompoundRow FindCompoundById(short compoundId)
        {
            try
            {
                // An ApplicationException from the lookup is rethrown as
                // ApplicationCommandException, keeping its message and the original as the inner
                // exception.
                return MethodDataSet.GetCompoundRow(BatchID, SampleID, compoundId);
            }
            catch (ApplicationException e)
            {
                throw new ApplicationCommandException(e.Message, e);
            }
        }


        internal QuantitationDataSet.TargetQualifierRow FindQualifierById(short compoundId, short qualifierId)
        {
            try
            {
                return MethodDataSet.GetTargetQualifierRow(BatchID, SampleID, compoundId, qualifierId);
            }
            catch (ApplicationException e)
            {
                throw new ApplicationCommandException(e.Message, e);
            }
        }

        internal void NotifyLargeDataSetChangeStart()
        {
            MethodDataSet.StartLargeDataSetChange();
            context.OnLargeDataSetChangeStart(EventArgs.Empty);
        }

        internal void NotifyLargeDataSetChangeEnd()
        {
            MethodDataSet.EndLargeDataSetChange();
            context.OnLargeDataSetChangeEnd(EventArgs.Empty);
        }
      
        internal void NotifyDeconvolutionStart(int totalSteps)
        {
            // Start events pass the total and -1. Step events pass -1, the step and a target. End
            // events pass -1 twice.
            context.OnDeconvolutionStart(new AnalysisEventArgs(totalSteps, -1));
        }

        internal void NotifyDeconvolutionStep(int step, string deconvolutionTarget)
        {
            context.OnDeconvolutionStep(new AnalysisEventArgs(-1, step, deconvolutionTarget));
        }

        internal void NotifyDeconvolutionEnd()
        {
            context.OnDeconvolutionEnd(new AnalysisEventArgs(-1, -1));
        }
    
		internal void NotifyCompoundIdentificationStart(int totalSteps)
        {
            context.OnCompoundIdentificationStart(new AnalysisEventArgs(totalSteps, -1));
        }

        internal void NotifyCompoundIdentificationStep(int step, string compoundIdentTarget)
        {
            context.OnCompoundIdentificationStep(new AnalysisEventArgs(-1, step, compoundIdentTarget));
        }

        internal void NotifyCompoundIdentificationEnd()
        {
            context.OnCompoundIdentificationEnd(new AnalysisEventArgs(-1, -1));
        }
    }

    /// <summary>
    /// Holds the result of one validation check: an optional row id, the column it concerns, a type
    /// and text. The shorter constructors default the type to Error and helpId to null.
    /// </summary>
    public class MethodValidationMessage
    {
        private RowIdBase rowId;
        private DataColumn column;
        private ValidationMessageType messageType;
        private string message;
        private string helpId;

        internal MethodValidationMessage(DataColumn column, string message)
            : this(null, column, message, ValidationMessageType.Error, null)
        {
        }

        internal MethodValidationMessage(DataColumn column, string message, string helpId)
            : this(null, column, message, ValidationMessageType.Error, helpId)
        {
        }

        internal MethodValidationMessage(RowIdBase rowId, DataColumn column, string message)
            : this(rowId, column, message, ValidationMessageType.Error, null)
        {
        }

        internal MethodValidationMessage(RowIdBase rowId, DataColumn column, string message, string helpId)
            : this(rowId, column, message, ValidationMessageType.Error, helpId)
        {
        }

        internal MethodValidationMessage(RowIdBase rowId, DataColumn column, string message, ValidationMessageType messageType)
            : this(rowId, column, message, messageType, null)
        {
        }

        internal MethodValidationMessage(RowIdBase rowId, DataColumn column, string message, ValidationMessageType messageType, string helpId)
        {
            this.rowId = rowId;
            this.column = column;
            this.messageType = messageType;
            this.message = message;
            this.helpId = helpId;
        }

        public RowIdBase RowId
        {
            get { return rowId; }
        }

        public string ColumnName
        {
            // ColumnName and TableName are read through the column, so they need a non-null
            // column, and TableName also needs the column to belong to a table.
            get { return column.ColumnName; }
        }

        public string TableName
        {
            get { return column.Table.TableName; }
        }

        public ValidationMessageType MessageType
        {
            get { return messageType; }
        }

        public string Message
        {
            get { return message; }
        }
    }
}
