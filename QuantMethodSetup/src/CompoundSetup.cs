using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Globalization;
using System.Diagnostics;

using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
	/// <summary>
	/// Encapsulates data collected and managed during the
	/// creation and editing of compounds and qualifiers.
	/// </summary>
    public class CompoundSetup : ICompoundSetup, IDisposable
	{
        #region Member Variables

		/// <summary>
		/// Trace category strings, each made of a severity prefix followed by CatBase; CatError
		/// labels the trace written when a batch row has no data file name.
		/// </summary>
		private const string	CatBase		= "CompoundSetup";
		private const string	CatInfo		= "[INFO] " + CatBase;
        private const string    CatError    = "[ERROR] " + CatBase;
        private const string    CatWarning  = "[WARNING] " + CatBase;
        private const string    DataFileName = "MSScan.bin";
		/// <summary>
		/// Owning session, through which every compound and qualifier lookup and update reaches the
		/// method dataset; Dispose nulls it only after the column handlers have been detached,
		/// because ConnectColumns reads the dataset through it.
		/// </summary>
		private MethodSetupSession			methodSetup;
		/// <summary>
		/// Filled by LoadCompoundsFromSample and read by CreateCompoundsFromAcqMethod. Dispose
		/// treats a non-null value as the sign that it has not yet run, so this field is nulled
		/// there.
		/// </summary>
		private AcquisitionMethod			acqMethod;
		/// <summary>
		/// Open sample data file; null until one of the CreateDataAccess methods or
		/// LoadCompoundsFromSample runs. IsInitialized requires it to be non-null and open before
		/// any chromatogram is extracted into a cache entry.
		/// </summary>
		private IMSDataAccess				dataAccess;
		/// <summary>
		/// Total ion chromatogram, fetched on first use and reused; ClearCachedData and a
		/// background subtraction change set it back to null so that it is fetched again.
		/// </summary>
		private IChromatogram				tic;
		/// <summary>
		/// Cached compound entries keyed by CompoundID. An entry marked Dirty stays in the table
		/// until the next GetCompoundData replaces it.
		/// </summary>
		private Dictionary<short, CompoundData> compoundDataTable;
		/// <summary>
		/// Cached qualifier entries keyed by GetQualifierKey, which folds the compound and
		/// qualifier IDs into one number.
		/// </summary>
		private Dictionary<long, QualifierData> qualifierDataTable;
		/// <summary>
		/// Last measured response per ion, keyed by GetResponseKey. Each value is peak height or
		/// peak area according to the parent compound's QuantitateByHeight, and qualifier relative
		/// responses are computed as ratios of these values, so primary and qualifier entries are
		/// always taken with the same compound flag.
		/// </summary>
		private Dictionary<string, double>	ionResponseTable;

		// Provides recommendations for editing a compound based on the analysis of a selected datafile.
		private AutoSetupAssistant			autoSetup;

		// Indicates whether compound data is loaded from an acquisition method.
		private bool						loadFromAcquisition;

		// Indicates whether quantitation dataset columns are connected to event handlers.
		private bool						columnsConnected;

        #endregion

        #region Internal Constructor

        /// <summary>
        /// Allocates empty caches and an empty acquisition method. No data file is opened here, and
        /// handlers are connected only when GetCompoundData first builds an entry.
        /// </summary>
        internal CompoundSetup(MethodSetupSession methodSetup)
        {
            this.methodSetup		= methodSetup;
            this.acqMethod			= new AcquisitionMethod();
            this.compoundDataTable	= new Dictionary<short, CompoundData>();
            this.qualifierDataTable	= new Dictionary<long, QualifierData>();
            this.ionResponseTable	= new Dictionary<string, double>();
            this.columnsConnected	= false;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose off any resources created by this object.
        /// </summary>
        public void Dispose()
        {
            // Releases the managed state and suppresses finalization. A second call finds
            // acqMethod, dataAccess and autoSetup already null and does nothing.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Dispose Methods

        /// <summary>
        /// Dispose off any resources created by this object.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // All cleanup concerns managed objects, so nothing runs when disposing is false.
            if (disposing)
            {
                // A null acqMethod means this block already ran. Handlers are detached before
                // methodSetup is nulled, since ConnectColumns reaches the dataset through
                // methodSetup.
                if (this.acqMethod != null)
                {
                    //disconnect anything connected here first ...
                    ConnectColumns(false);
                    this.acqMethod			= null;
                    this.methodSetup		= null;
                    this.compoundDataTable.Clear();
                    this.qualifierDataTable.Clear();
                    this.ionResponseTable.Clear();
                }

                // The sample file is closed here before the reference is dropped.
                if (this.dataAccess != null)
                {
                    this.dataAccess.CloseSampleData();
                    this.dataAccess = null;
                }

                // The assistant exists only after OnMethodEditStarted has run.
                if (this.autoSetup != null)
                {
                    this.autoSetup.Dispose();
                    this.autoSetup = null;
                }

            }
        }

        #endregion

        #endregion

        #region ICompoundSetup Members

        //AcquisitionMethod Property
        public AcquisitionMethod AcquisitionMethod
        {
            get { return this.acqMethod; }
        }

		//MethodSetupSession Property
		public MethodSetupSession MethodSetupSession
		{
			get { return this.methodSetup; }
		}

		//AutoSetup Property
		public AutoSetupAssistant AutoSetup
		{
			get { return this.autoSetup; }
		}

        //DataAccess Property
        internal IMSDataAccess DataAccess
        {
            get { return this.dataAccess; }
        }

		//FileInformation Property
		public IBDAFileInformation FileInformation
		{
			get
			{
				// Null both before any file is opened and after the data access is closed, so
				// callers must check the result before using it.
				return (this.dataAccess == null) || !this.dataAccess.IsOpen
					? null : this.dataAccess.FileInformation;
			}
		}

		//GetCompoundData
		public CompoundData GetCompoundData(short compoundId)
		{
			// An entry is rebuilt when it is missing or Dirty. The new entry is fully built before
			// the old one is removed, so if CreateCompoundData throws, the old entry and its Dirty
			// flag stay as they were.
			if (!this.compoundDataTable.ContainsKey(compoundId) ||
				this.compoundDataTable[compoundId].Dirty)
			{
				QuantitationDataSet.TargetCompoundRow compoundRow = 
					this.methodSetup.FindCompoundById(compoundId);
				// CreateCompoundData extracts with the ISTD time shift applied and can throw
				// ApplicationCommandException when extraction or integration fails.
				CompoundData compoundData = CreateCompoundData(compoundRow);
				if (this.compoundDataTable.ContainsKey(compoundId))
				{
					this.compoundDataTable.Remove(compoundId);
				}
				this.compoundDataTable.Add(compoundId, compoundData);

				// The first successful build connects the column handlers, so that later edits to
				// compound and qualifier rows mark these entries Dirty. ConnectColumns also checks
				// columnsConnected, so a repeated call adds nothing.
				if (!this.columnsConnected)
				{
					ConnectColumns(true);
				}
			}

			return this.compoundDataTable[compoundId];
		}

		//GetQualifierData
		public QualifierData GetQualifierData(short compoundId, short qualifierId)
		{
			// Same caching rule as GetCompoundData, using the folded compound/qualifier key.
			// Building a qualifier entry calls GetCompoundData to find the target peak, so this
			// call can also rebuild the compound's entry.
			long qualifierKey = GetQualifierKey(compoundId, qualifierId);
			if (!this.qualifierDataTable.ContainsKey(qualifierKey) ||
				this.qualifierDataTable[qualifierKey].Dirty)
			{
				QuantitationDataSet.TargetQualifierRow qualifierRow =
					this.methodSetup.FindQualifierById(compoundId, qualifierId);
				QualifierData qualifierData = CreateQualifierData(qualifierRow);
				if (this.qualifierDataTable.ContainsKey(qualifierKey))
				{
					this.qualifierDataTable.Remove(qualifierKey);
				}
				this.qualifierDataTable.Add(qualifierKey, qualifierData);
			}

			return this.qualifierDataTable[qualifierKey];
		}

		//GetTotalIonChromatogram
        public IChromatogram GetTotalIonChromatogram()
        {
            // Fetched once and reused; with no data access the result is null rather than an
            // exception. If the fetch fails, only the underlying message is carried into the
            // wrapped exception.
            if (this.tic == null && this.DataAccess != null)
            {
                try
                {
                    this.tic = this.DataAccess.GetTIC();
                }
                catch (Exception e)
                {
					throw new ApplicationCommandException(
						String.Format(
						CultureInfo.CurrentUICulture,
						ExceptionMessages.ErrMsg_FailedToGetTIC,
						e.Message));
                }
            }

            return this.tic;
        }

		//GetTotalSignalChromatogram
        public IChromatogram GetTotalSignalChromatogram(double rtMin, double rtMax, Signal signal)
        {
            // DataAccess is not checked for null here, so calling before a file is opened also
            // ends in the wrapped ApplicationCommandException.
            try
            {
                return this.DataAccess.GetTotalSignalChromatogram(rtMin, rtMax, signal);
            }
            catch (Exception e)
            {
				throw new ApplicationCommandException(
					String.Format(
					CultureInfo.CurrentUICulture,
					ExceptionMessages.ErrMsg_FailedToGetTotalSignalChrom,
					e.Message));
            }
        }

		//GetAcquiredSignals
		public Signal[] GetAcquiredSignals()
		{
			// Passes straight through to the open file; there is no wrapping and no null check.
			return this.dataAccess.GetAcquiredSignals();
		}

		//GetChromatogram
		public IChromatogram GetChromatogram(IPSetExtractChrom paramSet)
		{
			return this.DataAccess.GetChromatogram(paramSet);
		}

		//GetChromatogram
		IChromatogram GetChromatogram(QuantitationDataSet.TargetCompoundRow compoundRow)
		{
			// Extracts the compound chromatogram, moved by the time-reference ISTD shift when one
			// applies. Extraction reads its time window from the row, so the shift is applied by
			// writing RT + shift into the row for the call: a stored RT of 7.30 with a shift of
			// 0.12 is extracted around 7.42, and 7.30 is then restored.
			IChromatogram chromatogram = null;

			double rtShift = GetRetentionTimeShift(compoundRow);
			if (rtShift == 0)
			{
				// call through to dataAccess to get chromatogram for this compound
				chromatogram = this.DataAccess.GetCompoundChromatogram(compoundRow);
			}
			else
			{
				// The stored RT is restored in finally, so it survives a failed extraction;
				// BeginChange and EndChange bracket the temporary edit of the row.
				double savedRT = compoundRow.RetentionTime;
				try
				{
					this.methodSetup.MethodDataSet.BeginChange();
					compoundRow.RetentionTime = savedRT + rtShift;
					chromatogram = this.DataAccess.GetCompoundChromatogram(compoundRow);
				}
				finally
				{
					compoundRow.RetentionTime = savedRT;
					this.methodSetup.MethodDataSet.EndChange();
				}
			}

			return chromatogram;
		}

		//GetChromatogram
		IChromatogram GetChromatogram(QuantitationDataSet.TargetQualifierRow qualifierRow)
		{
			// Qualifier version: the shift comes from the parent compound's ISTD, and it is the
			// parent row's RT that is moved temporarily around the qualifier extraction.
			IChromatogram chromatogram = null;
			QuantitationDataSet.TargetCompoundRow compoundRow = qualifierRow.TargetCompoundRowParent;

			double rtShift = GetRetentionTimeShift(compoundRow);
			if (rtShift == 0)
			{
				// call through to dataAccess to get chromatogram for this qualifier
				chromatogram = this.DataAccess.GetQualifierChromatogram(qualifierRow);
			}
			else
			{
				double savedRT = compoundRow.RetentionTime;
				try
				{
					this.methodSetup.MethodDataSet.BeginChange();
					compoundRow.RetentionTime = savedRT + rtShift;
					chromatogram = this.DataAccess.GetQualifierChromatogram(qualifierRow);
				}
				finally
				{
					compoundRow.RetentionTime = savedRT;
					this.methodSetup.MethodDataSet.EndChange();
				}
			}

			return chromatogram;
		}

		//GetSpectrum
        public ISpectrum GetSpectrum(IPSetExtractSpectrum paramSet)
        {
            return this.DataAccess.GetSpectrum(paramSet);
        }

		//GetSpectrum
        public ISpectrum GetSpectrum(double rtStart, double rtEnd)
        {
            // Returns null rather than throwing when no file is open; a failed extraction is
            // wrapped with its message.
            ISpectrum spectrum = null;
            if (this.DataAccess != null)
            {
                try
                {
                    spectrum = this.DataAccess.GetSpectrum(rtStart, rtEnd);
                }
                catch (Exception e)
                {
					throw new ApplicationCommandException(
						String.Format(
						CultureInfo.CurrentUICulture,
						ExceptionMessages.ErrMsg_FailedToGetSpectrum,
						e.Message));
                }
            }

            return spectrum;
        }

		//GetAverageRetentionTimeStep
        public double GetAverageRetentionTimeStep()
        {
            // Refreshes the cached TIC first. The step is the TIC's time span divided by the gaps
            // between its points, for example 0–10 min over 2001 points gives 0.005; with no TIC,
            // or a single point, the result is 0.
            this.tic = GetTotalIonChromatogram();
            double rtStep = CompoundData.GetRetentionTimeStep(this.tic);
            return rtStep;
        }

		//ManuallyIntegratePeak
        public void ManuallyIntegratePeak(
			short compoundId,
			double xStart, double yStart, double xEnd, double yEnd)
        {
			// GetCompoundData must already have run for this compound, because ManualSelectPeak
			// reads its cache entry by index. Every failure, including a missing entry or no peak
			// between the points, surfaces as ApplicationCommandException carrying the inner
			// message.
			try
			{
				QuantitationDataSet.TargetCompoundRow compoundRow =
					this.methodSetup.FindCompoundById(compoundId);

				// Uses the unshifted compound chromatogram, whereas cache building applies the
				// ISTD time shift.
				IChromatogram chromatogram = this.DataAccess.GetCompoundChromatogram(compoundRow);

				IIntegrator integrator = IntegratorFactory.GetIntegrator(compoundRow);
				IChromPeakList peakList = integrator.FindPeaks(chromatogram);
				// Integrates between (xStart, yStart) and (xEnd, yEnd). The peak list returned
				// through the out parameter is the one ManualSelectPeak caches. A null result
				// means no peak was formed and is reported as failure.
				IChromPeak manualPeak = integrator.ManualIntegrate(
					chromatogram, xStart, yStart, xEnd, yEnd, out peakList);
				if (manualPeak == null)
				{
					throw new ApplicationException(ExceptionMessages.ErrMsg_NoPeakFound);
				}

				ManualSelectPeak(compoundRow, peakList, manualPeak);

                // When the row's Integrator is the CLAIR type, the stored integration parameters
                // are regenerated from the manual peak; a row with a null Integrator skips this
                // step.
                if (!compoundRow.IsIntegratorNull() && IntegratorType.CLAIR.ToString() == compoundRow.Integrator)
                {
                    UpdateClaireParameters(compoundRow, chromatogram, manualPeak);
                }
			}
			catch (Exception e)
			{
				throw new ApplicationCommandException(
					String.Format(
					CultureInfo.CurrentUICulture,
					ExceptionMessages.ErrMsg_ManualIntegrationFailed,
					e.Message));
			}
        }

        //UpdateClaireParameters
        private void UpdateClaireParameters(QuantitationDataSet.TargetCompoundRow compoundRow, 
                                            IChromatogram chromatogram, 
                                            IChromPeak manualPeak)
        {
            // Builds a PSetClaireIntegrator from the compound row, the chromatogram and the manual
            // peak's start–end range, and stores its XML in the row's IntegrationParameters.
            PFIWrapper pfiWrapper = new PFIWrapper();
            MinMaxRange detectedRange = new MinMaxRange(manualPeak.StartX, manualPeak.EndX);
            PSetClaireIntegrator psClaire = 
                pfiWrapper.ProcessManualIntegrationResultForClaire(
                                                compoundRow, 
                                                chromatogram, 
                                                detectedRange);
            MethodDataSet methodDataSet = this.MethodSetupSession.MethodDataSet;
            // IntegratorChangedEventHandler is detached around the write. Otherwise storing the
            // parameters would mark the entry that was just set Dirty and clear the chromatogram
            // range cache, and the next GetCompoundData would re-pick the peak. It is reattached
            // in finally even when the write fails.
            methodDataSet.TargetCompound.IntegrationParametersChanged -= new System.Data.DataColumnChangeEventHandler(this.IntegratorChangedEventHandler);
            try
            {
                this.methodSetup.MethodDataSet.BeginChange();
                compoundRow.IntegrationParameters = psClaire.WriteXML();
            }
            finally
            {
                this.methodSetup.MethodDataSet.EndChange();
                methodDataSet.TargetCompound.IntegrationParametersChanged += new System.Data.DataColumnChangeEventHandler(this.IntegratorChangedEventHandler);
            }
        }

        //UpdateClaireParameters for qualifier
        private void UpdateClaireParameters(QuantitationDataSet.TargetQualifierRow qualifierRow,
                                            IChromatogram chromatogram, 
                                            IChromPeak manualPeak)
        {
            // Qualifier version: the parameters are derived from the parent compound row but
            // written to the qualifier row, and QualifierChangedEventHandler is detached for the
            // same reason.
            PFIWrapper pfiWrapper = new PFIWrapper();
            MinMaxRange detectedRange = new MinMaxRange(manualPeak.StartX, manualPeak.EndX);
            PSetClaireIntegrator psClaire = 
                 pfiWrapper.ProcessManualIntegrationResultForClaire(
                                                qualifierRow.TargetCompoundRowParent, 
                                                chromatogram, detectedRange);
            MethodDataSet methodDataSet = this.MethodSetupSession.MethodDataSet;
            methodDataSet.TargetQualifier.IntegrationParametersChanged -= new System.Data.DataColumnChangeEventHandler(this.QualifierChangedEventHandler);
            try
            {
                this.methodSetup.MethodDataSet.BeginChange();
                qualifierRow.IntegrationParameters = psClaire.WriteXML();
            }
            finally
            {
                this.methodSetup.MethodDataSet.EndChange();
                methodDataSet.TargetQualifier.IntegrationParametersChanged += new System.Data.DataColumnChangeEventHandler(this.QualifierChangedEventHandler);
            }
        }

		//SelectPrimaryPeak
		public void SelectPrimaryPeak(short compoundId, short peakIndex)
		{
			// A compound with no cache entry, or an index outside the cached peak list, is ignored
			// without any error. The peak is taken from the cached list, so the list must match
			// the current chromatogram.
			if (this.compoundDataTable.ContainsKey(compoundId))
			{
				CompoundData compoundData = this.compoundDataTable[compoundId];
				IChromPeakList peakList = compoundData.PeakList;
				if ((peakIndex >= 0) &&
					(peakIndex < peakList.Count))
				{
					IChromPeak manualPeak = peakList[peakIndex];
					QuantitationDataSet.TargetCompoundRow compoundRow =
						this.methodSetup.FindCompoundById(compoundId);

					ManualSelectPeak(compoundRow, peakList, manualPeak);
				}
			}
		}

		//ManualSelectPeak
		private void ManualSelectPeak(
			QuantitationDataSet.TargetCompoundRow compoundRow,
			IChromPeakList peakList, IChromPeak manualPeak)
		{
			try
			{
				// Moves the compound RT to the chosen peak's centre, replaces the cached peak
				// list, spectrum and selection, then measures each qualifier at the peak nearest
				// the new one and rewrites its relative response.
				this.methodSetup.MethodDataSet.BeginChange();

				// Update the compound retention time to the manually selected peak center
				compoundRow.RetentionTime = manualPeak.CenterX;

				// set compoundData
				CompoundData  compoundData = this.compoundDataTable[compoundRow.CompoundID];
				// The indexer throws KeyNotFoundException when GetCompoundData never ran for this
				// compound; the public callers either check the table or wrap the failure.
				compoundData.SetPeakList(peakList);
				compoundData.SetSpectrum(GetCompoundSpectrum(compoundRow, manualPeak));
				compoundData.SetSelectedPeak(manualPeak);
				// Dirty is cleared after the RT assignment above. Otherwise the
				// RetentionTimeChanged handler, when connected, would leave this newly set entry
				// to be rebuilt and the manual choice lost.
				compoundData.Dirty = false;

				// set qualifier peaks
                QuantitationDataSet.TargetQualifierRow[] qRows = compoundRow.GetTargetQualifierRows();
                // Qualifier peaks come from fresh, unshifted qualifier chromatograms, not from the
                // qualifier cache.
                foreach (QuantitationDataSet.TargetQualifierRow qRow in qRows)
				{
					IChromPeakList qPeakList = GetQualifierPeakList(qRow);
					// Non-strict search: the qualifier peak nearest the manual peak is used
					// however far away it is. A qualifier with no peak at all keeps whatever
					// response the table already held for it.
					IChromPeak qPeak = FindBestQualifierPeak(qPeakList, qRow, manualPeak, false);
                    if (qPeak != null)
                    {
                        // The qualifier response is taken with the compound's height/area flag, so
                        // it is comparable with the primary response below.
                        double qResponse = (compoundRow.QuantitateByHeight ? qPeak.Height : qPeak.Area);
                        string qRespKey = GetResponseKey(compoundRow, qRow);
                        if (this.ionResponseTable.ContainsKey(qRespKey))
                        {
                            this.ionResponseTable[qRespKey] = qResponse;
                        }
                        else
                        {
                            this.ionResponseTable.Add(qRespKey, qResponse);
                        }
                    }
				}

                // The primary response uses the same measure as the qualifier responses.
                double response = (compoundRow.QuantitateByHeight ? manualPeak.Height : manualPeak.Area);
                // not scaling by area for qualifier

                if (!compoundRow.QuantitateByHeight)
                {
                    foreach (QuantitationDataSet.TargetQualifierRow qRow in qRows)
                    {
                        if (qRow.AreaSum)
                        {
                            string qRespKey = GetResponseKey(compoundRow, qRow);
                            if (this.ionResponseTable.ContainsKey(qRespKey))
                            {
                                double qResponse = this.ionResponseTable[qRespKey];
                            }
                        }
                    }
                }

                // The primary response is stored before the ratios are computed. For example, a
                // primary area of 2000 and a qualifier area of 500 give a RelativeResponse of 25.
                string respKey = GetResponseKey(compoundRow);
				this.ionResponseTable[respKey] = response;

				// Every qualifier with a stored response has its ratio rewritten, including values
				// left in the table from earlier measurements.
				foreach (QuantitationDataSet.TargetQualifierRow qRow in qRows)
				{
					string qRespKey = GetResponseKey(compoundRow, qRow);
					if (this.ionResponseTable.ContainsKey(qRespKey))
					{
						double qResponse = this.ionResponseTable[qRespKey];
						qRow.RelativeResponse = 100 * qResponse / response;
					}
				}
			}
			finally
			{
				// EndChange always pairs with BeginChange, even when a step above throws.
				this.methodSetup.MethodDataSet.EndChange();
			}
		}

        //ManuallyIntegrateQualifierPeak
        public void ManuallyIntegrateQualifierPeak(
			short compoundId, short qualifierId,
			double xStart, double yStart, double xEnd, double yEnd)
        {
			// Integrates the qualifier chromatogram, unshifted, with the compound's integrator.
			// The qualifier's cache entry must exist, because ManualSelectQualifierPeak reads it
			// by key. Any failure is wrapped with its message.
			try
			{
				QuantitationDataSet.TargetCompoundRow compoundRow =
					this.methodSetup.FindCompoundById(compoundId);

                QuantitationDataSet.TargetQualifierRow qualifierRow =
					this.methodSetup.FindQualifierById(compoundId, qualifierId);

                IChromatogram chromatogram = this.DataAccess.GetQualifierChromatogram(qualifierRow);

                IIntegrator integrator = IntegratorFactory.GetIntegrator(compoundRow);
                IChromPeakList peakList = integrator.FindPeaks(chromatogram);
                IChromPeak manualPeak = integrator.ManualIntegrate(chromatogram, xStart, yStart, xEnd, yEnd, out peakList);
				if (manualPeak == null)
				{
					throw new ApplicationException(ExceptionMessages.ErrMsg_NoPeakFound);
				}
                ManualSelectQualifierPeak(compoundRow, qualifierRow, peakList, manualPeak);

                // Whether to regenerate the parameters depends on the parent compound's
                // Integrator, and the result is stored on the qualifier row.
                if (!compoundRow.IsIntegratorNull() && IntegratorType.CLAIR.ToString() == qualifierRow.TargetCompoundRowParent.Integrator)
                {
                    UpdateClaireParameters(qualifierRow, chromatogram, manualPeak);
                }
			}
			catch (Exception e)
			{
				throw new ApplicationCommandException(
					String.Format(
					CultureInfo.CurrentUICulture,
					ExceptionMessages.ErrMsg_ManualQualifierIntegrationFailed,
					e.Message));
			}
        }

        //SelectQualifierPeak
		public void SelectQualifierPeak(short compoundId, short qualifierId, short peakIndex)
		{
			// Only the compound cache is checked. The qualifier entry is read directly, so a
			// qualifier never fetched through GetQualifierData makes this throw
			// KeyNotFoundException. An out-of-range index is ignored.
			if (this.compoundDataTable.ContainsKey(compoundId))
			{
				QuantitationDataSet.TargetCompoundRow compoundRow =
					this.methodSetup.FindCompoundById(compoundId);
				QuantitationDataSet.TargetQualifierRow qualifierRow =
					this.methodSetup.FindQualifierById(compoundId, qualifierId);

				QualifierData qualifierData = this.qualifierDataTable[GetQualifierKey(qualifierRow)];
				IChromPeakList peakList = qualifierData.PeakList;
				if ((peakIndex >= 0) &&
					(peakIndex < peakList.Count))
				{
					IChromPeak manualPeak = peakList[peakIndex];
					ManualSelectQualifierPeak(compoundRow, qualifierRow, peakList, manualPeak);
				}
			}
		}

		//ManualSelectQualifierPeak
		private void ManualSelectQualifierPeak(
            QuantitationDataSet.TargetCompoundRow compoundRow,
			QuantitationDataSet.TargetQualifierRow qualifierRow,
			IChromPeakList peakList, IChromPeak manualPeak)
		{
			try
			{
				// Caches the new peak list and selection and stores the qualifier response.
				// RelativeResponse is set only when a primary response is already known: 300 over
				// 1200 gives 25. The compound's RT and primary peak are left unchanged.
				this.methodSetup.MethodDataSet.BeginChange();

				// set qualifier data
				QualifierData qualifierData = this.qualifierDataTable[GetQualifierKey(qualifierRow)];
				qualifierData.SetPeakList(peakList);
				qualifierData.SetSelectedPeak(manualPeak);
				// Dirty is cleared last, so any change handlers fired during the update do not
				// discard the manual choice.
				qualifierData.Dirty = false;

				// update ion response, relative response from corrected area
				double qResponse = (compoundRow.QuantitateByHeight ? manualPeak.Height : manualPeak.Area);
				// The indexer assignment adds the entry or replaces it.
				this.ionResponseTable[GetResponseKey(compoundRow, qualifierRow)] = qResponse;

				string pRespKey = GetResponseKey(compoundRow);
				if (this.ionResponseTable.ContainsKey(pRespKey))
				{
					double pResponse = this.ionResponseTable[pRespKey];
					qualifierRow.RelativeResponse = 100 * qResponse / pResponse;
				}
			}
			finally
			{
				this.methodSetup.MethodDataSet.EndChange();
			}
        }

        #region Update Selected Method Parameters

		//UpdateRetentionTime
        public void UpdateRetentionTime(short compoundId)
        {
            // A negative compoundId means every compound in the method. A failure is wrapped with
            // the compoundId in the message and the original exception as inner.
            try
            {
                if (compoundId >= 0)
                {
                    QuantitationDataSet.TargetCompoundRow compoundRow =
                        this.methodSetup.FindCompoundById(compoundId);

                    // The new RT comes from peaks in the unshifted compound chromatogram.
                    double rt = GetUpdatedRetentionTime(compoundRow);
                    this.methodSetup.MethodDataSet.UpdateRetentionTime(compoundId, rt);
                }
                else
                {
                    QuantitationDataSet.TargetCompoundRow[] compoundRows =
                        (QuantitationDataSet.TargetCompoundRow[])
                        this.methodSetup.MethodDataSet.TargetCompound.Select();
                    foreach (QuantitationDataSet.TargetCompoundRow compoundRow in compoundRows)
                    {
                        double rt = GetUpdatedRetentionTime(compoundRow);
                        this.methodSetup.MethodDataSet.UpdateRetentionTime(compoundRow.CompoundID, rt);
                    }
                }
            }
            catch (Exception e)
            {
                throw new ApplicationCommandException(
                    String.Format(
                    CultureInfo.CurrentUICulture,
                    ExceptionMessages.ErrMsg_FailedToUpdateRetentionTime,
                    compoundId),
                    e);
            }
        }

		//GetUpdatedRetentionTime
		private double GetUpdatedRetentionTime(QuantitationDataSet.TargetCompoundRow compoundRow)
		{
			// retrieve the PeakList for this row
			IChromPeakList peakList = GetCompoundPeakList(compoundRow);

			// apply the peak selection criterion to the PeakList
			IChromPeak selectedPeak = FindBestPeak(peakList, compoundRow);
			// Uses the peak chosen by the compound's selection criterion. When the criterion finds
			// none, the RT of the largest peak is used instead, which is 0.0 for an empty peak
			// list.
			if (selectedPeak != null)
			{
				return selectedPeak.CenterX;
			}

			return GetMaxPeakRetentionTime(peakList, compoundRow.QuantitateByHeight);
		}

		//AverageRetentionTime
        public void AverageRetentionTime(short compoundId)
        {
            // Same compoundId rule as UpdateRetentionTime: a negative value averages every
            // compound in the method.
            try
            {
                if (compoundId >= 0)
                {
                    QuantitationDataSet.TargetCompoundRow compoundRow =
                        this.methodSetup.FindCompoundById(compoundId);

                    // The result blends the stored RT with a freshly measured one; see
                    // GetAveragedRetentionTime for the weighting.
                    double rt = GetAveragedRetentionTime(compoundRow);
                    this.methodSetup.MethodDataSet.UpdateRetentionTime(compoundId, rt);
                }
                else
                {
                    QuantitationDataSet.TargetCompoundRow[] compoundRows =
                        (QuantitationDataSet.TargetCompoundRow[])
                        this.methodSetup.MethodDataSet.TargetCompound.Select();
                    foreach (QuantitationDataSet.TargetCompoundRow compoundRow in compoundRows)
                    {
                        double rt = GetAveragedRetentionTime(compoundRow);
                        this.methodSetup.MethodDataSet.UpdateRetentionTime(compoundRow.CompoundID, rt);
                    }
                }
            }
            catch (Exception e)
            {
                throw new ApplicationCommandException(
                    String.Format(
                    CultureInfo.CurrentUICulture,
                    ExceptionMessages.ErrMsg_FailedToAverageRetentionTime,
                    compoundId),
                    e);
            }
        }

		//ShiftRetentionTime
		public void ShiftRetentionTime(short compoundId, double shift, double scale)
        {
            try
            {
                // A negative compoundId applies the same shift and scale to every compound.
                if (compoundId >= 0)
                {
                    QuantitationDataSet.TargetCompoundRow compoundRow =
                        this.methodSetup.FindCompoundById(compoundId);

					double rt = compoundRow.RetentionTime;
					// Linear remap of the stored RT: 4.0 with scale 1.1 and shift 0.2 becomes 4.6.
					// A scale of 1 with a shift of 0 leaves every RT unchanged.
					rt = rt * scale + shift;
					this.methodSetup.MethodDataSet.UpdateRetentionTime(compoundId, rt);
                }
                else
                {
                    QuantitationDataSet.TargetCompoundRow[] compoundRows =
                        (QuantitationDataSet.TargetCompoundRow[])
                        this.methodSetup.MethodDataSet.TargetCompound.Select();
                    foreach (QuantitationDataSet.TargetCompoundRow compoundRow in compoundRows)
                    {
                        double rt = compoundRow.RetentionTime;
                        rt = rt * scale + shift;
                        this.methodSetup.MethodDataSet.UpdateRetentionTime(compoundRow.CompoundID, rt);
                    }
                }
            }
            catch (Exception e)
            {
                throw new ApplicationCommandException(
                    String.Format(
                    CultureInfo.CurrentUICulture,
                    ExceptionMessages.ErrMsg_FailedToShiftRetentionTime,
                    compoundId),
                    e);
            }
        }

		//UpdateQualifierRatios
        public void UpdateQualifierRatios(short compoundId, short qualifierId)
        {
            // Measures against the session's own file, so the cached selected peaks are used. A
            // negative ratio means a peak was missing, and the stored ratio is then left
            // untouched. Negative IDs widen the query as described at QueryQualifiers.
            try
            {
				QuantitationDataSet.TargetQualifierRow[] qualifierRows =
					QueryQualifiers(compoundId, qualifierId);

				foreach (QuantitationDataSet.TargetQualifierRow qualifierRow in qualifierRows)
				{
					double ratio = GetMeasuredQualifierRatio(this.DataAccess, qualifierRow);
					if (ratio >= 0)
					{
						this.methodSetup.MethodDataSet.UpdateQualifierRatio(
							qualifierRow.CompoundID, qualifierRow.QualifierID, ratio);
					}
				}
            }
            catch (Exception e)
            {
                throw new ApplicationCommandException(
                    String.Format(
                    CultureInfo.CurrentUICulture,
                    ExceptionMessages.ErrMsg_FailedToUpdateQualifierRatios,
                    compoundId),
                    e);
            }
        }

		//AverageQualifierRatios
        public void AverageQualifierRatios(BatchDataSet batchDataSet, short batchId, 
			short compoundId, short qualifierId, bool useCals, bool useQCs)
        {
            // Averages each qualifier's measured ratio over the calibration and/or QC samples of
            // the batch whose calibration rows match, opening each sample's own file. Samples that
            // do not match, that lack the qualifier row or that give no ratio are skipped: ratios
            // 30, 34 and a missing one average to 32. A qualifier with no usable sample keeps its
            // ratio.
            try
            {
				QuantitationDataSet.BatchRow[] sampleRows = 
					QuerySamples(batchDataSet, batchId, useCals, useQCs);
				// No sample type chosen or no matching samples: nothing is changed.
				if (sampleRows == null || sampleRows.Length == 0)
				{
					return;
				}

				QuantitationDataSet.TargetQualifierRow[] qualifierRows =
					QueryQualifiers(compoundId, qualifierId);

				foreach (QuantitationDataSet.TargetQualifierRow qualifierRow in qualifierRows)
				{
					double ratioSum = 0.0;
					int ratioCount = 0;

					QuantitationDataSet.TargetCompoundRow compoundRow = 
						qualifierRow.TargetCompoundRowParent;

					// A null ISTDFlag counts as not an internal standard.
					bool isISTD = !compoundRow.IsISTDFlagNull() && compoundRow.ISTDFlag;
					// Dependent target IDs are looked up once, using the first sample, and reused
					// for every sample.
					short[] targetCompoundIDs = batchDataSet.
						GetDependentTargetCompoundIDs(batchId, sampleRows[0].SampleID, compoundRow.CompoundID);

					for (int i = 0; i < sampleRows.Length; i++)
					{
						QuantitationDataSet.BatchRow sampleRow = sampleRows[i];

						if (FoundEnabledAndMatchedCalRow(batchDataSet, sampleRow, compoundRow, isISTD, targetCompoundIDs))
						{
							// The qualifier row is looked up in the batch, per sample, by the
							// method qualifier's compound and qualifier IDs.
							QuantitationDataSet.TargetQualifierRow sampleQualifierRow =
								batchDataSet.TargetQualifier.FindByBatchIDSampleIDCompoundIDQualifierID(
									batchId, sampleRow.SampleID, qualifierRow.CompoundID, qualifierRow.QualifierID);

							if (sampleQualifierRow != null)
							{
								string dataFilePath = DataItemNavigator.GetFullSampleDataPath(batchDataSet, sampleRow);
								// Each sample's own file is opened, so GetMeasuredQualifierRatio
								// takes its fresh-extraction path instead of reading the session's
								// caches.
								IMSDataAccess dataAccess = MSDataAccess.OpenSampleData(
									batchDataSet, batchId, sampleRow.SampleID, dataFilePath);
								try
								{
									double ratio = GetMeasuredQualifierRatio(dataAccess, sampleQualifierRow);
									if (ratio >= 0)
									{
										ratioSum += ratio;
										ratioCount++;
									}
								}
								finally
								{
									dataAccess.CloseSampleData();
								}
							}
						}
					}

					// Only positive-count averages are written, so the division never runs with
					// zero samples.
					if (ratioCount > 0)
					{
						double avgRatio = ratioSum / ratioCount;
						this.methodSetup.MethodDataSet.UpdateQualifierRatio(
							qualifierRow.CompoundID, qualifierRow.QualifierID, avgRatio);
					}
				}
            }
            catch (Exception e)
            {
                throw new ApplicationCommandException(
                    String.Format(
                    CultureInfo.CurrentUICulture,
                    ExceptionMessages.ErrMsg_FailedToAverageQualifierRatios,
                    compoundId),
                    e);
            }
        }

		//QuerySamples
		private QuantitationDataSet.BatchRow[] QuerySamples(
			BatchDataSet batchDataSet, short batchId, bool useCals, bool useQCs)
		{
			// Builds a DataTable.Select filter on BatchID and on SampleType, using the text of the
			// SampleType values. When both flags are false, no query runs and null is returned.
			QuantitationDataSet.BatchRow[] sampleRows = null;
			if (useCals)
			{
				if (useQCs)
				{
					sampleRows = (QuantitationDataSet.BatchRow[])
						batchDataSet.Batch.Select(
						"BatchID=" + batchId +
						" AND ((SampleType='" + SampleType.Calibration + "') " +
						"OR (SampleType='" + SampleType.QC + "'))");
				}
				else
				{
					sampleRows = (QuantitationDataSet.BatchRow[])
						batchDataSet.Batch.Select(
						"BatchID=" + batchId +
						" AND SampleType='" + SampleType.Calibration + "'");
				}
			}
			else if (useQCs)
			{
				sampleRows = (QuantitationDataSet.BatchRow[])
					batchDataSet.Batch.Select(
					"BatchID=" + batchId +
					" AND SampleType='" + SampleType.QC + "'");
			}

			return sampleRows;
		}

		/// <summary>
		/// Determine if a calibration row exists that refers to the sample data file and is enabled
		/// </summary>
		/// <param name="batchDataSet"></param>
		/// <param name="calSample"></param>
		/// <param name="compoundRow"></param>
        /// <param name="istd"></param>
        /// <param name="targetCompoundIDs"></param>
		/// <returns></returns>
        private bool FoundEnabledAndMatchedCalRow(BatchDataSet batchDataSet, QuantitationDataSet.BatchRow calSample, QuantitationDataSet.TargetCompoundRow compoundRow, bool istd, short[] targetCompoundIDs)
        {
            // Calibration rows are looked up under the sample's CalibrationReferenceSampleID when
            // it is set, and otherwise under the sample itself.
            short refSampleId = calSample.IsCalibrationReferenceSampleIDNull() ?
                calSample.SampleID : calSample.CalibrationReferenceSampleID;

            // Since the calSample for an internal standard will have multiple cal points,
            // we only want to consider this a match if the levelID of the cal point is
            // found in all the cal points of the dependent target compounds in this sample.
            bool isMatched = false;
            // Non-ISTD: true as soon as any calibration level is enabled and names this sample's
            // data file. ISTD: a level counts only if its path matches and, for every dependent
            // target, the calibration row at the same level exists and is enabled; the first such
            // level ends the search. With no dependents, the first calibration row matches without
            // a path check; with no calibration rows the result is false.
            foreach (QuantitationDataSet.CalibrationRow calRow in compoundRow.GetCalibrationRows())
            {
                if (istd)
                {
                    isMatched = true;
                    foreach (short tCompoundID in targetCompoundIDs)
                    {
                        QuantitationDataSet.CalibrationRow istdCalRow = batchDataSet.Calibration.FindByBatchIDSampleIDCompoundIDLevelID(calSample.BatchID, refSampleId, tCompoundID, calRow.LevelID);

                        if ((istdCalRow == null) || !istdCalRow.IsLevelEnabled() || calRow.IsCalibrationSTDPathNameNull() ||
                            calRow.CalibrationSTDPathName != calSample.DataFileName)
                        {
                            isMatched = false;
                            break;
                        }
                    }

                    if (isMatched)
                    {
                        break;
                    }
                }
                else if (!calRow.IsCalibrationSTDPathNameNull() && calRow.CalibrationSTDPathName == calSample.DataFileName && calRow.IsLevelEnabled())
                {
                    isMatched = true;
                    break;
                }
            }

			return isMatched;
        }

		//UpdateMassAssignment
        public void UpdateMassAssignment(short compoundId)
        {
            // Re-centres the quantifier m/z and then each qualifier's m/z on the tallest spectrum
            // peak inside its extraction window; a negative compoundId does this for every
            // compound. Response keys include m/z, so responses stored before a change are not
            // found under the row's new key.
            try
            {
                QuantitationDataSet.TargetCompoundRow compoundRow;
                if (compoundId >= 0)
                {
                    compoundRow =
                        this.methodSetup.FindCompoundById(compoundId);

                    UpdateMassAssignment(compoundRow);
                    foreach (QuantitationDataSet.TargetQualifierRow qRow in
                                compoundRow.GetTargetQualifierRows())
                    {
                        UpdateQualifierMassAssignment(qRow);
                    }
                }
                else
                {
                    QuantitationDataSet.TargetCompoundRow[] compoundRows =
                        (QuantitationDataSet.TargetCompoundRow[])
                        this.methodSetup.MethodDataSet.TargetCompound.Select();
                    foreach (QuantitationDataSet.TargetCompoundRow cRow in compoundRows)
                    {
                        UpdateMassAssignment(cRow);
                        foreach (QuantitationDataSet.TargetQualifierRow qRow in
                                    cRow.GetTargetQualifierRows())
                        {
                            UpdateQualifierMassAssignment(qRow);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new ApplicationCommandException(
                    String.Format(
                    CultureInfo.CurrentUICulture,
                    ExceptionMessages.ErrMsg_FailedToUpdateMassAssignment,
                    compoundId),
                    e);
            }
        }

        #endregion

        #endregion

		#region Initialization

		//LoadCompoundsFromSample
        internal void LoadCompoundsFromSample(string sampleDirPath)
        {
			// First tries the acquisition method stored with the sample and builds compounds from
			// it. On ApplicationException it builds from the raw data instead: SIM data and MRM
			// data go to the auto-setup assistant, and anything else rethrows the original
			// exception. The fallback needs OnMethodEditStarted to have created autoSetup.
			try
			{
				// The reader fills acqMethod and is released before the file is opened and compounds
				// are built, or when it throws.
				using (AcquisitionMethodReader acqReader =
                    new AcquisitionMethodReader(this.acqMethod))
				{
					acqReader.ReadFromSample(sampleDirPath);
				}
                // The flag is set only after the method was read; the catch block clears it again
                // on failure.
                this.loadFromAcquisition = true;
                // The file must be open before CreateCompoundsFromAcqMethod, which extracts a
                // chromatogram for every product ion.
                CreateDataAccessForSampleFile(sampleDirPath);
                CreateCompoundsFromAcqMethod();
			}
			catch (ApplicationException)
			{
				this.loadFromAcquisition = false;
				// The failure may have come after the file was opened, so the file is reopened
				// only when it is absent, closed or at a different path; otherwise only the sample
				// name and attributes are refreshed.
				if (this.DataAccess == null ||
					!this.DataAccess.IsOpen ||
					this.DataAccess.SampleDataPath != sampleDirPath)
				{
					CreateDataAccessForSampleFile(sampleDirPath);
				}
				else
				{
					this.methodSetup.MethodDataSet.SetSampleNameAndPath(sampleDirPath);
					this.methodSetup.MethodDataSet.SetSampleAttributes(
						this.dataAccess.FileInformation.SeparationTechnique,
						this.dataAccess.ChromatographyType);
				}

				// Throws if no file could be opened, and that exception replaces the
				// ApplicationException being handled.
				MSScanType scanType = this.DataAccess.FileInformation.MSScanFileInformation.ScanTypes;
				// ScanTypes is a flag set. SIM is tested before MRM, so data containing both takes
				// the SIM route.
				if ((scanType & MSScanType.SelectedIon) > 0)
				{
					this.autoSetup.CreateMethodFromSIMData(sampleDirPath);
				}
                else if ((scanType & MSScanType.MultipleReaction) > 0)
                {
                    this.autoSetup.CreateMethodFromMRMData(sampleDirPath);
                }
				else
				{
					throw;
				}
            }
        }

        //CreateDataAccessForBatchSample
        internal void CreateDataAccessForBatchSample(
			BatchDataSet batchDataSet, short batchId, short sampleId)
        {
            // Opens one batch sample's file. A missing batch row or a null data file name throws
            // ArgumentException before anything is opened.
            QuantitationDataSet.BatchRow batchRow =
                batchDataSet.Batch.FindByBatchIDSampleID(batchId, sampleId);
            if (batchRow == null)
            {
                throw new ArgumentException(String.Format(
                    CultureInfo.CurrentUICulture,
                    ExceptionMessages.ErrMsg_FailedToLoadFromBatchSample));
            }
            if (batchRow.IsDataFileNameNull())
            {
                Trace.WriteLineIf(TraceSwitches.TraceError, "Null sample data directory", CatError);
                throw new ArgumentException(String.Format(
                    CultureInfo.CurrentUICulture,
                    ExceptionMessages.ErrMsg_NullSampleDataPath));
            }
            // The full path is resolved from the batch and the sample row.
            string sampleDirPath = DataItemNavigator.GetFullSampleDataPath(batchDataSet, batchRow);

            this.dataAccess = MSDataAccess.OpenSampleData(
                batchDataSet, batchId, sampleId, sampleDirPath);
            // Background subtraction is applied only when the batch attributes enable it.
            SubtractBackgroundIfNeeded();

            // The acquisition method path and the sample attributes are set only after the file
            // has opened, so a failed open leaves them as they were.
            this.acqMethod.SetAcquisitionPath(sampleDirPath);
            this.methodSetup.MethodDataSet.SetSampleAttributes(batchRow,
				this.dataAccess.FileInformation.SeparationTechnique,
				this.dataAccess.ChromatographyType);
        }

        //CreateDataAccessForSampleFile
        internal void CreateDataAccessForSampleFile(string sampleDirPath)
        {
            // Opens a stand-alone file with batch and sample IDs of -1, the IDs of method-level
            // rows, using the absolute path. The sample name and path are recorded before the
            // open, and the attributes after it. A file still open is closed once the new one
            // has opened.
            this.methodSetup.MethodDataSet.SetSampleNameAndPath(sampleDirPath);
            IMSDataAccess previous = this.dataAccess;
            this.dataAccess = MSDataAccess.OpenSampleData(
                this.methodSetup.MethodDataSet, MethodSetupSession.BatchID, MethodSetupSession.SampleID, Path.GetFullPath(sampleDirPath));
            if (previous != null)
            {
                previous.CloseSampleData();
            }
            SubtractBackgroundIfNeeded();

			this.methodSetup.MethodDataSet.SetSampleAttributes(
				this.dataAccess.FileInformation.SeparationTechnique,
				this.dataAccess.ChromatographyType);
        }
        
        //SetBackgroundSubtractionState
        internal void SetBackgroundSubtractionState()
        {
            // Turning subtraction on applies it to the open file. Turning it off closes and
            // reopens the same file to get unsubtracted data; the reopen always uses method-level
            // IDs of -1/-1, even when the file came from a batch sample.
            if (this.methodSetup.MethodDataSet.BatchAttributes.DynamicBackgroundSubtraction)
            {
                this.DataAccess.DynamicBackgroundSubtract();
            }
            else
            {
                string sampleDataPath = this.dataAccess.SampleDataPath;
                this.dataAccess.CloseSampleData();
                this.dataAccess = MSDataAccess.OpenSampleData(
                    this.methodSetup.MethodDataSet, MethodSetupSession.BatchID, MethodSetupSession.SampleID, Path.GetFullPath(sampleDataPath));
            }
        }

        //SubtractBackgroundIfNeeded
        private void SubtractBackgroundIfNeeded()
        {
            // Called right after each open, so a newly opened file starts in the configured
            // subtraction state.
            if (this.methodSetup.MethodDataSet.BatchAttributes.DynamicBackgroundSubtraction)
            {
                this.dataAccess.DynamicBackgroundSubtract();
            }
        }

        //CreateCompoundsFromAcqMethod
        internal void CreateCompoundsFromAcqMethod()
		{
            // Clears every cache but keeps the open file, since chromatograms are extracted from
            // it below.
            Trace.WriteLine("Entered LoadCompoundsFromAcqMethod() ");
            ClearCachedData(false);

            ITimeSegment[] timeSegments = this.acqMethod.GetTimeSegments();
            // Ions without their own polarity take the polarity recorded in the data file.
            this.acqMethod.SetDefaultIonPolarity(this.DataAccess.FileInformation.MSScanFileInformation.IonPolarity);

            CompoundMap compoundMap = this.acqMethod.GetCompoundMap();
            // The configured height/area choice decides how product ions are ranked, independent
            // of any row's flag.
            bool quantHeight = QuantitationConfig.QuantitateByHeight;

            // New compound IDs start at the first unused ID and rise by one per created compound.
            // A compound skipped for having no time segment uses no ID.
            short compoundId = this.methodSetup.MethodDataSet.FindUnusedCompoundID(MethodSetupSession.BatchID, MethodSetupSession.SampleID);


            for (int i = 0; i < compoundMap.Count; i++)
            {
                IAcquisitionCompound acqCompound = compoundMap[i];
                Trace.WriteLine("In LoadCompoundsFromAcqMethod(): processing compound " + acqCompound.Name + " compoundId = " + compoundId);
                // find all time segements associated with this compound
                int[] segIndexes = compoundMap.GetTimeSegmentsForCompoundByIndex(i);
                // Compounds that reference no time segment are skipped.
                if (segIndexes.Length == 0)
                {
                    // skip the compounds with no time segment references,
                    // this shouldn'thappen but can't guarentte it
                    continue;
                }
                // The extraction range spans from the first referenced segment's start to the last
                // one's end.
                ITimeSegment firstSeg = this.acqMethod.GetTimeSegmentByIndex(segIndexes[0]);
                ITimeSegment lastSeg = this.acqMethod.GetTimeSegmentByIndex(segIndexes[segIndexes.Length - 1]);
                ITimeSegment maxSeg = null;

                double maxSignal = 0;
                int maxSignalProductIndex = -1;

                // find the maximum signal product ion in all time segments
                // - some Transitions in the compound may not have the maximum signal
                double[] productMzs = acqCompound.ProductIonMZs.ToArray();
                // For SIM, the precursor is the only ion considered.
                if (acqCompound.ScanType == MSScanType.SelectedIon)
                {
                    productMzs = new double[] { acqCompound.PrecursorIonMZ };
                }
                double[] productSignals = new double[productMzs.Length];
                double maxProductRT = 0;

                // find the maximum signal product ion in its time segment -
                // as the set of transitions may not have the maximum signal in all timesegments
                bool createQualifiers = true;
                // Each product ion is extracted and integrated with the default integrator. The
                // ion whose largest peak signal is highest becomes the quantifier, and that peak's
                // RT and time segment are kept: signals 200, 1000 and 500 pick index 1.
                for (int productIndex = 0; productIndex < productMzs.Length; productIndex++)
                {
                    double productMz = productMzs[productIndex];
                    IChromatogram chromatogram = dataAccess.GetChromatogram(firstSeg.StartTime, lastSeg.EndTime,
                                                    acqCompound.PrecursorIonMZ,
                                                    new double[] { productMz },
                                                    acqCompound.GetScanElement(productMz).IonPolarity,
                                                    null);
                    // find the most intense peak
                    IChromPeakList peakList = IntegratorFactory.GetDefaultIntegrator().FindPeaks(chromatogram);
                    // An empty peak list counts as zero signal.
                    double peakSignal = peakList.Count == 0 ? 0 : GetMaxSignal(peakList, quantHeight);
                    // Strictly greater: on a tie the earlier ion wins, and an ion with zero signal
                    // is never selected.
                    if (peakSignal > maxSignal)
                    {
                        maxSignal = peakSignal;
                        maxSignalProductIndex = productIndex;

                        // NOTE: if only SRM is used then all transitions share a retention time (at present)
                        // so find the maximum peak in all transitions, and find the time segment that contains it,
                        // however if we are doing multiple-time segments then we probably need to locate a transition
                        // that is in the proper time segment, I am guessing that the one having the maximum peak
                        // will be in the right time segment, but I don't have that data - there are multi-ion
                        // multi-time segement sample methods but I dont know how the transitions are structured
                        IChromPeak maxPeak = FindMaxPeak(peakList, quantHeight);
                        maxProductRT = maxPeak.CenterX;

                        if (compoundMap.OverlappedTimeSegments)
                        {
                            // With overlapped segments the first segment is used. Otherwise it is
                            // the segment containing the peak centre, which is null when no
                            // segment contains it.
                            maxSeg = firstSeg;  // there is only one segment - they are overlapped!
                        }
                        else
                        {
                            maxSeg = FindContainingTimeSegment(timeSegments, maxPeak);
                        }
                    }
                    // Every ion's signal is recorded, selected or not, for the relative responses
                    // below.
                    productSignals[productIndex] = peakSignal;
                }

                // No ion gave a positive signal: the first ion becomes the quantifier in the first
                // segment, its RT stays 0, and createQualifiers is set false, so no qualifiers
                // are created.
                if (maxSignalProductIndex == -1)
                {
                    maxSignalProductIndex = 0;
                    createQualifiers = false;
                    maxSeg = firstSeg;
                }

                // create the TargetCompound entry
                Trace.WriteLine("Creating target compound row with compoundId = " + compoundId);
                TargetCompoundRowId id = new TargetCompoundRowId(MethodSetupSession.BatchID, MethodSetupSession.SampleID, compoundId);
                QuantitationDataSet.TargetCompoundRow compoundRow = this.methodSetup.MethodDataSet.AddCompoundFromAcquisition(
                    id, maxSeg, acqCompound, productMzs[maxSignalProductIndex], maxProductRT);

                // The response is stored after the row exists, because the key is built from the
                // row's segment, name and masses.
                this.ionResponseTable[GetResponseKey(compoundRow)] = productSignals[maxSignalProductIndex];

                // create the qualifier entries
                if (createQualifiers)
                {
                    // The remaining ions become qualifiers numbered from 0 in product order, with
                    // relative response 100 × own signal / quantifier signal; signals 200, 1000
                    // and 500 give qualifiers at 20 and 50. The divisor is positive here, because
                    // a quantifier was found.
                    short qualifierId = 0;
                    for (int productIndex = 0; productIndex < productMzs.Length; productIndex++)
                    {
                        if (productIndex != maxSignalProductIndex)
                        {
                            TargetQualifierRowId qId = new TargetQualifierRowId(MethodSetupSession.BatchID, MethodSetupSession.SampleID, compoundId, qualifierId);
                            double productRelativeResponse = 100.0 * productSignals[productIndex] / productSignals[maxSignalProductIndex];
                            QuantitationDataSet.TargetQualifierRow qualRow = this.methodSetup.MethodDataSet.AddQualifierFromAcquisition(
                                qId, acqCompound, productMzs[productIndex], productRelativeResponse);

                            // create ion response table key
                            string qRespKey = GetResponseKey(compoundRow, qualRow);
                            this.ionResponseTable[qRespKey] = productSignals[productIndex];
                            qualifierId++;
                        }
                    }
                }
                compoundId++;
            }

            // Merging same-named compounds needs the responses recorded above, and isomer
            // separation then runs on the merged set.
            MapDuplicateCompoundsToQualifiers();

            IsomerTable isomerTable = new IsomerTable(this);
            isomerTable.SeparateIsomers();
		}

		//FindContainingTimeSegment
		private ITimeSegment FindContainingTimeSegment(ITimeSegment[] timeSegments, IChromPeak peak)
		{
			// Returns the first segment containing the peak centre. A null peak, or a centre
			// outside every segment, gives null.
			if (peak != null)
			{
				double centerX = peak.CenterX;
				foreach (ITimeSegment timeSeg in timeSegments)
				{
					if (timeSeg.Contains(centerX))
					{
						return timeSeg;
					}
				}
			}

			return null;
		}

        //FindMaxPeak
        private IChromPeak FindMaxPeak(IPeakList peakList, bool useHeight)
        {
            // Largest peak by height or area. Only strictly positive signals qualify, so an empty
            // list or a list of zero-signal peaks returns null; on a tie the first peak wins.
            IChromPeak maxPeak = null;
            double maxSignal = 0.0;
			foreach (IChromPeak peak in peakList)
			{
				double signal = useHeight ? peak.Height : peak.Area;
                if (signal > maxSignal)
                {
                    maxPeak = peak;
                    maxSignal = signal;
                }
			}

            return maxPeak;
        }

        //MapCompoundsToQualifiers
        private void MapDuplicateCompoundsToQualifiers()
        {
            // Groups method compounds by name and time segment, for example key 'A | 2'; rows
            // missing either value are left alone. In each group of two or more, the row with the
            // highest stored response stays a compound, and the others, with their qualifiers,
            // become its qualifiers.
            Dictionary<string, List<QuantitationDataSet.TargetCompoundRow>> compoundTable 
                = new Dictionary<string, List<QuantitationDataSet.TargetCompoundRow>>(this.ionResponseTable.Count);

            foreach (QuantitationDataSet.TargetCompoundRow compound in this.methodSetup.MethodDataSet.TargetCompound.Select())
            {
                if (!compound.IsCompoundNameNull() && !compound.IsTimeSegmentNull())
                {
                    string baseCompoundKey = compound.CompoundName + " | " + compound.TimeSegment;
                    if (compoundTable.ContainsKey(baseCompoundKey))
                    {
                        compoundTable[baseCompoundKey].Add(compound);
                    }
                    else
                    {
                        List<QuantitationDataSet.TargetCompoundRow> compoundList = new List<QuantitationDataSet.TargetCompoundRow>();
                        compoundList.Add(compound);
                        compoundTable.Add(baseCompoundKey, compoundList);
                    }
                }
            }

            // create table of candidates, table key is the time segment + compound name
            // candidate count will be one if there is no conflict
            foreach (List<QuantitationDataSet.TargetCompoundRow> candidateList in compoundTable.Values)
            {
                if (candidateList.Count > 1)
                {
                    // find the maximum signal product ion in all time segments
                    // - some Transitions in the compound may not have the maximum signal
                    double maxSignal = Double.MinValue;
                    // Every candidate must already have a response entry, since the table indexer
                    // throws for a missing key.
                    QuantitationDataSet.TargetCompoundRow maxSignalCompoundRow = null;
                    foreach (QuantitationDataSet.TargetCompoundRow candidate in candidateList)
                    {
                        double candidateSignal = this.ionResponseTable[GetResponseKey(candidate)];
                        if (candidateSignal > maxSignal)
                        {
                            maxSignalCompoundRow = candidate;
                            maxSignal = candidateSignal;
                        }
                    }

                    // IDs of the converted qualifiers continue after the IDs the winning compound
                    // already uses.
                    short nextQualifierId = this.methodSetup.MethodDataSet.FindUnusedQualifierID(maxSignalCompoundRow);

                    // map the non-maximum signal compound rows into qualifiers
                    int convertedCount = 0;

                    QuantitationDataSet.TargetQualifierRow convertedQualifierRow = null;
                    double convertedQualifierResponse = 1.0;
                    foreach (QuantitationDataSet.TargetCompoundRow candidate in candidateList)
                    {
                        string candidateRespKey = GetResponseKey(candidate);
                        double candidateSignal = this.ionResponseTable[candidateRespKey];
                        // The cap of 10 is checked before each candidate and before each of its
                        // qualifiers. A candidate whose qualifiers reach the cap is still
                        // converted itself.
                        if ((candidate != maxSignalCompoundRow) &&
                            (convertedCount < 10)) //add instance cap limit
                        {
                            // convert any qualifiers on the candidates into new qualifiers on the main
                            // compound we also have to convert the ratios
                            foreach (QuantitationDataSet.TargetQualifierRow qRow in candidate.GetTargetQualifierRows())
                            {
                                if (convertedCount >= 10)
                                    break;
                                
                                // An existing qualifier's relative response is rescaled from its
                                // old primary to the winner: 40 under a candidate signal of 500,
                                // against a winner signal of 1000, becomes 20.
                                convertedQualifierResponse = qRow.RelativeResponse * candidateSignal / maxSignal;
                                string qualifierRespKey = GetResponseKey(candidate, qRow);
                                convertedQualifierRow = this.methodSetup.MethodDataSet.ConvertQualifier(
                                    qRow, maxSignalCompoundRow, nextQualifierId, convertedQualifierResponse);

                                string convertedRespKey = GetResponseKey(maxSignalCompoundRow, convertedQualifierRow);
                                // The response entry moves from the old key to the key of the
                                // converted row, and the old key is removed.
                                this.ionResponseTable[convertedRespKey] = this.ionResponseTable[qualifierRespKey];
                                this.ionResponseTable.Remove(qualifierRespKey);

                                nextQualifierId++;
                                convertedCount++;
                            }

                            // convert the candidate into a qualifier on the main target candidate compound
                            convertedQualifierResponse = (maxSignal != 0.0 ? 100 * candidateSignal / maxSignal : 0.0);
                            // The candidate itself becomes a qualifier at 100 × its signal /
                            // winner signal, so 500 against 1000 gives 50; a zero winner signal
                            // gives 0.
                            convertedQualifierRow = this.methodSetup.MethodDataSet.ConvertQuantIonToQualifier(
                                candidate, maxSignalCompoundRow, nextQualifierId, convertedQualifierResponse);

                            string convertedSignalKey = GetResponseKey(maxSignalCompoundRow, convertedQualifierRow);
                            // The candidate's response moves to the new qualifier key, and its
                            // compound key is removed.
                            this.ionResponseTable[convertedSignalKey] = candidateSignal;
                            this.ionResponseTable.Remove(candidateRespKey);

                            nextQualifierId++;
                            convertedCount++;
                        }
                    } // -- candidates
                }
            }
        }

        //CreateCompoundRowFromSampleData
        internal QuantitationDataSet.TargetCompoundRow CreateCompoundRowFromSampleData(
            short compoundId, 
            Transition tr, 
            IRange rtRange, 
            RangeCollection timeSegmentRanges)
        {
            // Adds a compound for one transition found in the data, then tries to place it on its
            // largest peak. The name is Compound_ followed by id + 1, so ID 0 becomes Compound_1.
            QuantitationDataSet quantDataSet = this.MethodSetupSession.MethodDataSet;
            
            QuantitationDataSet.TargetCompoundRow targetCompoundRow =
                quantDataSet.TargetCompound.NewTargetCompoundRow();

            MethodDataSet methodDataSet = this.MethodSetupSession.MethodDataSet;
            
            targetCompoundRow.BatchID = MethodSetupSession.BatchID;
            targetCompoundRow.SampleID = MethodSetupSession.SampleID;
            targetCompoundRow.CompoundID = compoundId;
            targetCompoundRow.CompoundName = "Compound_" + (compoundId + 1);
            targetCompoundRow.ISTDFlag = false;
            targetCompoundRow.CompoundType = CompoundType.Regular.ToString();
            targetCompoundRow.TimeSegment = 1;
            targetCompoundRow.SelectedMZ = tr.PrecursorMz;
            targetCompoundRow.MZ = tr.ProductMz;
            targetCompoundRow.ScanType = Enums.ToScanType(tr.ScanType).ToString();
            // Initialisation runs after the IDs, masses and scan type are set and before the
            // polarity, so the transition's polarity overrides whatever initialisation put there.
            methodDataSet.InitTargetCompoundRow(targetCompoundRow);

            targetCompoundRow.IonPolarity = tr.Polarity.ToString();

            // Before any peak is found, the RT is the centre of rtRange and both deltas are half
            // its width: 4.0–6.0 gives an RT of 5.0 and deltas of 1.0.
            double halfWidth = 0.5 * (rtRange.End - rtRange.Start);
            double center = 0.5 * (rtRange.End + rtRange.Start);
            double halfWindow = QuantitationConfig.RetentionTimeWindow / 2;
            targetCompoundRow.RetentionTime = center;
            targetCompoundRow.LeftRetentionTimeDelta = halfWidth;
            targetCompoundRow.RightRetentionTimeDelta = halfWidth;

            // The row is added to the table before the peak search below, which extracts the
            // chromatogram for this row.
            quantDataSet.TargetCompound.AddTargetCompoundRow(targetCompoundRow);

			try
			{
                // If a peak is found, the RT moves to its centre, both deltas become half the
                // configured window, and the response is recorded. Any failure here is swallowed,
                // and the range-based values above remain.
                IChromPeak maxPeak = FindMaxPeak(targetCompoundRow);
                if (maxPeak != null)
                {
                    double retTime = maxPeak.CenterX;
                    targetCompoundRow.RetentionTime = retTime;
                    targetCompoundRow.LeftRetentionTimeDelta = halfWindow;
                    targetCompoundRow.RightRetentionTimeDelta = halfWindow;

                    // The time segment becomes the 1-based index of the first range containing the
                    // new RT; if none contains it, the value stays 1.
                    for (int i = 0; i < timeSegmentRanges.Count; i++)
                    {
                        IRange range = timeSegmentRanges[i];
                        if (range.IsValueWithinRange(retTime))
                        {
                            targetCompoundRow.TimeSegment = i + 1;
                            break;
                        }
                    }

                    UpdateIonResponseTable(targetCompoundRow, maxPeak.Area, maxPeak.Height);
                }
			}
			catch (Exception)
			{
			}

			return targetCompoundRow;
		}

		//CreateQualifierRowFromSampleData
		internal QuantitationDataSet.TargetCompoundRow CreateQualifierRowFromSampleData(
			short qualifierId, QuantitationDataSet.TargetCompoundRow compoundRow, Transition tr)
		{
            // Adds a qualifier for one transition and returns the compound row, whose m/z may be
            // changed below. The ratio uses the compound's stored response; when none is stored,
            // the qualifier is added without response data.
            QuantitationDataSet quantDataSet = this.MethodSetupSession.MethodDataSet;

			QuantitationDataSet.TargetQualifierRow qualifierRow =
				quantDataSet.TargetQualifier.NewTargetQualifierRow();

			qualifierRow.BatchID = compoundRow.BatchID;
			qualifierRow.SampleID = compoundRow.SampleID;
			qualifierRow.CompoundID = compoundRow.CompoundID;
			qualifierRow.QualifierID = qualifierId;
            qualifierRow.SelectedMZ = tr.PrecursorMz;
            qualifierRow.MZ = tr.ProductMz;

            MethodDataSet.InitTargetQualifierRow(qualifierRow);
			quantDataSet.TargetQualifier.AddTargetQualifierRow(qualifierRow);

			try
			{
				IChromPeak maxPeak = FindMaxPeak(qualifierRow);
				if (maxPeak != null)
				{
					string pRespKey = GetResponseKey(compoundRow);
					if (this.ionResponseTable.ContainsKey(pRespKey))
					{
						double pRespArea = this.ionResponseTable[pRespKey];
						// A null QuantitateByHeight counts as area.
						bool useQuantHeight = (!compoundRow.IsQuantitateByHeightNull() && compoundRow.QuantitateByHeight);
						double qRespArea = useQuantHeight ? maxPeak.Height : maxPeak.Area;
						double quantArea = qRespArea;

						// A qualifier stronger than the primary swaps m/z with it, so the compound
						// keeps the stronger ion. Primary 400 and qualifier 1000 give 2.5: the
						// masses swap, the compound response becomes 1000, the ratio becomes 0.4,
						// the qualifier gets 40, and other qualifiers are scaled by 0.4, so 80
						// becomes 32.
						double ratio = qRespArea / pRespArea;
						if (ratio > 1.0)
						{
							// Ensures consistency with legacy quant

							// Swap the masses
							double mass = qualifierRow.MZ;
							// The compound's response is then written under the key built from the
							// swapped m/z.
							qualifierRow.MZ = compoundRow.MZ;
							compoundRow.MZ = mass;

							// Swap the responses
							UpdateIonResponseTable(compoundRow, quantArea, quantArea);
							qRespArea = pRespArea;

							// From here on the ratio is below 1, and it also rescales the
							// compound's other qualifiers.
							ratio = 1.0 / ratio;
							foreach (QuantitationDataSet.TargetQualifierRow qRow in 
								compoundRow.GetTargetQualifierRows())
							{
								if (qRow != qualifierRow)
								{
									qRow.RelativeResponse = qRow.RelativeResponse * ratio;
								}
							}
						}
						qualifierRow.RelativeResponse = 100 * ratio;

						// Stored under the key built from the qualifier's current, possibly
						// swapped, m/z, with the response of the ion at that m/z; failures in this
						// block are swallowed, and the qualifier row remains added.
						UpdateIonResponseTable(qualifierRow, qRespArea, qRespArea);
					}
				}
			}
			catch (Exception)
			{
			}

			return compoundRow;
		}
		#endregion

		//OnMethodEditStarted
		internal void OnMethodEditStarted()
		{
			// Must run before AutoSetup is used and before the fallback in
			// LoadCompoundsFromSample; each call creates a new assistant for this instance.
			this.autoSetup = new AutoSetupAssistant(this);
		}

		//GetCompoundSpectrum
        private ISpectrum GetCompoundSpectrum(
			QuantitationDataSet.TargetCompoundRow compoundRow, IChromPeak selectedPeak)
		{
			// With a selected peak the spectrum is taken at that peak, otherwise the compound's
			// default spectrum is used. A failure is traced and gives null, so a cache entry can
			// hold no spectrum.
			ISpectrum spectrum = null;
			try
			{
				if (selectedPeak != null)
				{
					spectrum = this.DataAccess.GetCompoundSpectrum(compoundRow, selectedPeak);
				}
				else
				{
					spectrum = this.DataAccess.GetCompoundSpectrum(compoundRow);
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(
					String.Format(CultureInfo.InvariantCulture,
					"Failed to get spectrum for compound={0},{1},{2}: {3}",
					compoundRow.BatchID, compoundRow.SampleID,
					compoundRow.CompoundID, e.Message));
			}

			return spectrum;
		}

        //GetQualifierSpectrum
        private ISpectrum GetQualifierSpectrum(short compoundId, short qualifierId)
        {
            // A failure is traced and gives null rather than an exception.
            ISpectrum spectrum = null;
            try
            {
                spectrum = this.DataAccess.GetQualifierSpectrum(compoundId, qualifierId);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(
                    String.Format(CultureInfo.InvariantCulture,
                    "Failed to get spectrum for compoundId {0}, qualifierId {1}: {2}",
                    compoundId, qualifierId, e.Message));
            }

            return spectrum;
        }

		//GetCompoundPeakList
		internal IChromPeakList GetCompoundPeakList(QuantitationDataSet.TargetCompoundRow compoundRow)
		{
			// Extracts the unshifted compound chromatogram and integrates it with the integrator
			// chosen for this row.
			IChromatogram chromatogram = this.DataAccess.GetCompoundChromatogram(compoundRow);

			IIntegrator integrator = IntegratorFactory.GetIntegrator(compoundRow);
			IChromPeakList peakList = integrator.FindPeaks(chromatogram);

			return peakList;
		}

		//GetQualifierPeakList
		internal IChromPeakList GetQualifierPeakList(QuantitationDataSet.TargetQualifierRow qualifierRow)
		{
			// Uses the integrator chosen for the qualifier row, which can differ from the
			// compound's.
			IChromatogram chromatogram = this.DataAccess.GetQualifierChromatogram(qualifierRow);

            IIntegrator integrator = IntegratorFactory.GetIntegrator(qualifierRow);
			IChromPeakList peakList = integrator.FindPeaks(chromatogram);

			return peakList;
		}

        //GetMaxPeakRetentionTime
        private double GetMaxPeakRetentionTime(
			IChromPeakList peakList, bool useHeight)
        {
            // Returns the centre of the first peak whose height or area equals the list maximum
            // exactly; an empty list gives 0.0.
            double rt = 0.0;

            // get the max peak
			double maxSignal = GetMaxSignal(peakList, useHeight);

            // find the peak in the list that matches
			foreach (IChromPeak peak in peakList)
			{
				if (useHeight && peak.Height == maxSignal ||
					!useHeight && peak.Area == maxSignal)
				{
					rt = peak.CenterX;
					break;
				}
			}

            return rt;
        }

		//GetAveragedRetentionTime
		private double GetAveragedRetentionTime(QuantitationDataSet.TargetCompoundRow compoundRow)
		{
			double newRT = GetUpdatedRetentionTime(compoundRow);
			// Weighted blend of the stored RT and a fresh one: a weight of 0.25 with stored 6.0
			// and new 6.4 gives 6.1. Weight 0 keeps the stored RT, and weight 1 takes the new one.
			double weight = MethodSetupConfig.RTAverageWeightFactor;
			double avgRT = (1.0 - weight) * compoundRow.RetentionTime + weight * newRT;
			return avgRT;
		}

		//GetMeasuredQualifierRatio
        private double GetMeasuredQualifierRatio(IMSDataAccess dataAccess,
			QuantitationDataSet.TargetQualifierRow qualifierRow)
		{
            // Returns 100 × qualifier signal / compound signal (250 over 1000 gives 25), or -1
            // when either peak is missing, which callers read as no measurement.
            short compoundID = qualifierRow.CompoundID;
            short qualifierID = qualifierRow.QualifierID;

			QuantitationDataSet.TargetCompoundRow compoundRow = qualifierRow.TargetCompoundRowParent;

            bool areaSum = qualifierRow.AreaSum;

            IChromPeak compoundPeak = null;
            IChromPeak qualifierPeak = null;

            // Reference equality picks the path. The session's own file uses cached selected
            // peaks, rebuilding dirty entries. Any other file is extracted fresh, and there the
            // qualifier peak must lie within the correlation window of the compound peak.
            if (dataAccess == this.dataAccess)
            {
                compoundPeak = GetCompoundData(compoundID).SelectedPeak;
                qualifierPeak = GetQualifierData(compoundID, qualifierID).SelectedPeak;
            }
            else
            {
                IChromatogram compoundChromatogram = dataAccess.GetCompoundChromatogram(compoundRow);
                IChromPeakList compoundPeakList = IntegratorFactory.GetIntegrator(compoundRow).FindPeaks(compoundChromatogram);
                compoundPeak = FindBestPeak(compoundPeakList, compoundRow);

                IChromatogram qualifierChromatogram = dataAccess.GetQualifierChromatogram(qualifierRow);
                ISpectrum qualifierSpectrum = GetQualifierSpectrum(compoundID, qualifierID);
                IChromPeakList qualifierPeakList = IntegratorFactory.GetIntegrator(compoundRow).FindPeaks(qualifierChromatogram);
                qualifierPeak = FindBestQualifierPeak(qualifierPeakList, qualifierRow, compoundPeak, true);
            }

            double ratio = -1;
            if (compoundPeak != null && qualifierPeak != null)
            {
                // Both signals use the compound's height/area flag.
                bool useHeight = compoundRow.QuantitateByHeight;
                double compoundSignal = useHeight ? compoundPeak.Height : compoundPeak.Area;
                double qualifierSignal = useHeight ? qualifierPeak.Height : qualifierPeak.Area;
                ratio = 100 * qualifierSignal / compoundSignal;
            }

            return ratio;
        }

		//UpdateMassAssignment
		private void UpdateMassAssignment(
			QuantitationDataSet.TargetCompoundRow compoundRow)
		{
            // Rows lacking m/z or any extraction-window field are skipped. The cached spectrum is
            // used only when its entry is clean; otherwise the compound spectrum is fetched from
            // the file.
            if (compoundRow == null || 
                compoundRow.IsMZNull() ||
                compoundRow.IsMZExtractionWindowFilterLeftNull() ||
                compoundRow.IsMZExtractionWindowFilterRightNull() ||
                compoundRow.IsMZExtractionWindowUnitsNull())
            {
                return;
            }

            ISpectrum spectrum = null;
            if (this.compoundDataTable.ContainsKey(compoundRow.CompoundID))
            {
                CompoundData cd = this.compoundDataTable[compoundRow.CompoundID];
                if (!cd.Dirty)
                {
                    spectrum = cd.Spectrum;
                }
            }
            if (spectrum == null)
            {
                spectrum = this.DataAccess.GetCompoundSpectrum(compoundRow);
            }
            IPeakList peakList = FindSpectrumPeaks(spectrum);

			IRange mzRange = ParamSetBuilder.CreateMZRange(
				compoundRow.MZ, compoundRow.MZExtractionWindowFilterLeft,
				compoundRow.MZExtractionWindowFilterRight, compoundRow.MZExtractionWindowUnits);

            // The tallest peak strictly inside the window wins: m/z 138.0 with window 137.5–138.5
            // and peaks at 137.9 (height 300) and 138.2 (height 800) moves the m/z to 138.2.
            double mzStart = mzRange.Start;
            double mzEnd = mzRange.End;
            double maxPeakMZ = compoundRow.MZ;
            double maxPeakHeight = 0.0;
            foreach (IPeak peak in peakList)
            {
                double mz = peak.CenterX;
                double height = peak.Height;
                if ((mz > mzStart) && (mz < mzEnd) && (height > maxPeakHeight))
                {
                    maxPeakMZ = mz;
                    maxPeakHeight = height;
                }

            }
            // With no positive-height peak inside the window, the m/z is left as it was.
            if (maxPeakHeight > 0)
            {
                this.methodSetup.MethodDataSet.UpdateMZ(compoundRow.CompoundID, maxPeakMZ);
            }
            // else: we didn't have luck finding a peak that is the same as mz (specified by user)
            // within the search margin, so don't try an alternative mz for the maximum peak
            // and leave the compound alone.
        }

		//UpdateQualifierMassAssignment
		private void UpdateQualifierMassAssignment(
			QuantitationDataSet.TargetQualifierRow qualifierRow)
		{
            // Same rules as the compound version, using the qualifier's own window and its cached
            // or freshly fetched spectrum.
            if (qualifierRow == null ||
                qualifierRow.IsMZNull() ||
                qualifierRow.IsMZExtractionWindowFilterLeftNull() ||
                qualifierRow.IsMZExtractionWindowFilterRightNull() ||
                qualifierRow.IsMZExtractionWindowUnitsNull())
            {
                return;
            }

            ISpectrum spectrum = null;
            long key = GetQualifierKey(qualifierRow);
            if (this.qualifierDataTable.ContainsKey(key))
            {
                QualifierData qd = this.qualifierDataTable[key];
                if (!qd.Dirty)
                {
                    spectrum = qd.Spectrum;
                }
            }
            if (spectrum == null)
            {
                spectrum = this.DataAccess.GetQualifierSpectrum(qualifierRow);
            }
            IPeakList peakList = FindSpectrumPeaks(spectrum);

			IRange mzRange = ParamSetBuilder.CreateMZRange(
				qualifierRow.MZ, qualifierRow.MZExtractionWindowFilterLeft,
				qualifierRow.MZExtractionWindowFilterRight, qualifierRow.MZExtractionWindowUnits);

            double mzStart = mzRange.Start;
            double mzEnd = mzRange.End;
            double maxPeakMZ = qualifierRow.MZ;
            double maxPeakHeight = 0.0;
            foreach (IPeak peak in peakList)
            {
                double mz = peak.CenterX;
                double height = peak.Height;
                if ((mz > mzStart) && (mz < mzEnd) && (height > maxPeakHeight))
                {
                    maxPeakMZ = mz;
                    maxPeakHeight = height;
                }
            }
            // The qualifier m/z changes only when a positive-height peak was found inside its
            // window.
            if (maxPeakHeight > 0)
            {
                this.methodSetup.MethodDataSet.UpdateQualifierMZ(
                    qualifierRow.CompoundID, qualifierRow.QualifierID, maxPeakMZ);
            }
            // else: we didn't have luck finding a peak that is the same as mz (specified by user)
            // within the search margin, so don't try an alternative mz for the maximum peak
            // and leave the compound and qualifier alone.
        }

		//FindSpectrumPeaks
        private IPeakList FindSpectrumPeaks(ISpectrum spectrum)
        {
            // Indexed data uses QuantFindPeaksMS and other data uses FindPeaksMS; both run with
            // default parameters and a default peak filter.
            IFindPeaks fp = null;
            if (DataAccess.IsIndexedData)
            {
                fp = new QuantFindPeaksMS();
            }
            else
            {
                fp = new FindPeaksMS();
            }
            FindPeaksMSParameters fpp = new FindPeaksMSParameters();

            PSetMSPeakFilter psPeakFilter = new PSetMSPeakFilter();

            fpp.PeakFilterParameters = psPeakFilter;
            IPeakList outPeakList = null;
            fp.FindPeaks(spectrum, fpp, out outPeakList);

            return outPeakList;
        }

		//GetMaxSignal
        private static double GetMaxSignal(IChromPeakList peakList, bool useHeight)
        {
            // Gives 0 for an empty list, and also when reading the list's maximum throws.
            double maxSignal = 0.0;
            if (peakList.Count > 0)
            {
                try
                {
                    maxSignal = useHeight ? peakList.MaxHeight : peakList.MaxArea;
                }
                catch (Exception)
                {
                    maxSignal = 0.0;
                }
			}

            return maxSignal;
        }

		//QueryQualifiers
		private QuantitationDataSet.TargetQualifierRow[] QueryQualifiers(
			short compoundId, short qualifierId)
		{
			// Method-level rows only (batch and sample -1). A negative compoundId selects all
			// qualifiers; a valid compoundId with a negative qualifierId selects all of that
			// compound's; (4, 1) adds CompoundID=4 AND QualifierID=1.
			string query = "BatchID=" + MethodSetupSession.BatchID + " AND SampleID=" + MethodSetupSession.SampleID;
			if (compoundId >= 0)
			{
				query += " AND CompoundID=" + compoundId;
				if (qualifierId >= 0)
				{
					query += " AND QualifierID=" + qualifierId;
				}
			}

			QuantitationDataSet.TargetQualifierRow[] qualifierRows =
				(QuantitationDataSet.TargetQualifierRow[]) 
				this.methodSetup.MethodDataSet.TargetQualifier.Select(query);

			return qualifierRows;
		}

        #region Event Handlers

		//ConnectColumns
		private void ConnectColumns(bool connect)
		{
			// Subscribes or unsubscribes the change handlers as one set, guarded by
			// columnsConnected, so repeated calls never double-subscribe or remove twice. Removal
			// works with new delegate instances because delegates compare equal by target and
			// method.
			QuantitationDataSet dataSet = this.methodSetup.MethodDataSet;
			if (connect)
			{
				// TargetCompound
				if (!this.columnsConnected)
				{
					// RT window, selection criterion, scan type, signal and smoothing edits
					// invalidate the compound and its qualifiers. Compound m/z, window, neutral
					// loss/gain and CE/FV edits invalidate only the compound. Segment, polarity,
					// selected m/z and scan range edits also reach the qualifiers, and integrator
					// edits also clear the range cache.
					dataSet.TargetCompound.RetentionTimeChanged +=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.LeftRetentionTimeDeltaChanged +=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.RightRetentionTimeDeltaChanged +=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.RetentionTimeDeltaUnitsChanged +=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.MZChanged +=
						new DataColumnChangeEventHandler(MZChangedEventHandler);
					dataSet.TargetCompound.MZExtractionWindowFilterLeftChanged +=
						new DataColumnChangeEventHandler(MZChangedEventHandler);
					dataSet.TargetCompound.MZExtractionWindowFilterRightChanged +=
						new DataColumnChangeEventHandler(MZChangedEventHandler);
					dataSet.TargetCompound.SelectedMZChanged +=
						new DataColumnChangeEventHandler(SelectedMZChangedEventHandler);
					dataSet.TargetCompound.NeutralLossGainChanged +=
						new DataColumnChangeEventHandler(NeutralLossGainChangedEventHandler);
					dataSet.TargetCompound.MZScanRangeLowChanged +=
						new DataColumnChangeEventHandler(MZScanRangeChangedEventHandler);
					dataSet.TargetCompound.MZScanRangeHighChanged +=
						new DataColumnChangeEventHandler(MZScanRangeChangedEventHandler);
					dataSet.TargetCompound.TimeSegmentChanged +=
						new DataColumnChangeEventHandler(TimeSegmentChangedEventHandler);
					dataSet.TargetCompound.IonPolarityChanged +=
						new DataColumnChangeEventHandler(IonPolarityChangedEventHandler);
					dataSet.TargetCompound.IntegratorChanged +=
						new DataColumnChangeEventHandler(IntegratorChangedEventHandler);
					dataSet.TargetCompound.IntegrationParametersChanged +=
						new DataColumnChangeEventHandler(IntegratorChangedEventHandler);
					dataSet.TargetCompound.PeakSelectionCriterionChanged +=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.ScanTypeChanged +=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.SignalInstanceChanged +=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.SignalNameChanged +=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.SignalTypeChanged +=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.SmoothingChanged +=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.SmoothingFunctionWidthChanged +=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.SmoothingGaussianWidthChanged +=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.CollisionEnergyChanged +=
						new DataColumnChangeEventHandler(CEFVChangedEventHandler);
					dataSet.TargetCompound.CollisionEnergyDeltaChanged +=
						new DataColumnChangeEventHandler(CEFVChangedEventHandler);
					dataSet.TargetCompound.FragmentorVoltageChanged +=
						new DataColumnChangeEventHandler(CEFVChangedEventHandler);
					dataSet.TargetCompound.FragmentorVoltageDeltaChanged +=
						new DataColumnChangeEventHandler(CEFVChangedEventHandler);
					dataSet.TargetCompound.TimeReferenceFlagChanged +=
						new DataColumnChangeEventHandler(TimeReferenceFlagChangedEventHandler);

					// TargetQualifier
					dataSet.TargetQualifier.MZChanged +=
						new DataColumnChangeEventHandler(QualifierMZChangedEventHandler);
					// Qualifier m/z, window, CE/FV and integration parameter edits invalidate only
					// that qualifier's entry.
					dataSet.TargetQualifier.SelectedMZChanged +=
						new DataColumnChangeEventHandler(QualifierSelectedMZChangedEventHandler);
					dataSet.TargetQualifier.MZExtractionWindowFilterLeftChanged +=
						new DataColumnChangeEventHandler(QualifierMZChangedEventHandler);
					dataSet.TargetQualifier.MZExtractionWindowFilterRightChanged +=
						new DataColumnChangeEventHandler(QualifierMZChangedEventHandler);
					dataSet.TargetQualifier.CollisionEnergyChanged +=
						new DataColumnChangeEventHandler(QualifierChangedEventHandler);
					dataSet.TargetQualifier.CollisionEnergyDeltaChanged +=
						new DataColumnChangeEventHandler(QualifierChangedEventHandler);
					dataSet.TargetQualifier.FragmentorVoltageChanged +=
						new DataColumnChangeEventHandler(QualifierChangedEventHandler);
					dataSet.TargetQualifier.FragmentorVoltageDeltaChanged +=
						new DataColumnChangeEventHandler(QualifierChangedEventHandler);
					dataSet.TargetQualifier.IntegrationParametersChanged +=
						new DataColumnChangeEventHandler(QualifierChangedEventHandler);

					//BatchAttributes
					this.methodSetup.MethodDataSet.BatchAttributes.BackgroundSubtractionChangeEvent +=
						new BackgroundSubtractionChangedEventHandler(BackgroundSubtractChangedEventHandler);

					// Set only after every subscription, so the guard reflects the full set.
					this.columnsConnected = true;
				}
			}
			else
			{
				// This list mirrors the subscriptions above; a handler added above but missing
				// here would stay attached after Dispose.
				if (this.columnsConnected)
				{
					// TargetCompound
					dataSet.TargetCompound.RetentionTimeChanged -=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.LeftRetentionTimeDeltaChanged -=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.RightRetentionTimeDeltaChanged -=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.RetentionTimeDeltaUnitsChanged -=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.MZChanged -=
						new DataColumnChangeEventHandler(MZChangedEventHandler);
					dataSet.TargetCompound.MZExtractionWindowFilterLeftChanged -=
						new DataColumnChangeEventHandler(MZChangedEventHandler);
					dataSet.TargetCompound.MZExtractionWindowFilterRightChanged -=
						new DataColumnChangeEventHandler(MZChangedEventHandler);
					dataSet.TargetCompound.SelectedMZChanged -=
						new DataColumnChangeEventHandler(SelectedMZChangedEventHandler);
					dataSet.TargetCompound.NeutralLossGainChanged -=
						new DataColumnChangeEventHandler(NeutralLossGainChangedEventHandler);
					dataSet.TargetCompound.MZScanRangeLowChanged -=
						new DataColumnChangeEventHandler(MZScanRangeChangedEventHandler);
					dataSet.TargetCompound.MZScanRangeHighChanged -=
						new DataColumnChangeEventHandler(MZScanRangeChangedEventHandler);
					dataSet.TargetCompound.TimeSegmentChanged -=
						new DataColumnChangeEventHandler(TimeSegmentChangedEventHandler);
					dataSet.TargetCompound.IonPolarityChanged -=
						new DataColumnChangeEventHandler(IonPolarityChangedEventHandler);
					dataSet.TargetCompound.IntegratorChanged -=
						new DataColumnChangeEventHandler(IntegratorChangedEventHandler);
					dataSet.TargetCompound.IntegrationParametersChanged -=
						new DataColumnChangeEventHandler(IntegratorChangedEventHandler);
					dataSet.TargetCompound.PeakSelectionCriterionChanged -=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.ScanTypeChanged -=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.SignalInstanceChanged -=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.SignalNameChanged -=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.SignalTypeChanged -=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.SmoothingChanged -=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.SmoothingFunctionWidthChanged -=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.SmoothingGaussianWidthChanged -=
						new DataColumnChangeEventHandler(CompoundChangedEventHandler);
					dataSet.TargetCompound.CollisionEnergyChanged -=
						new DataColumnChangeEventHandler(CEFVChangedEventHandler);
					dataSet.TargetCompound.CollisionEnergyDeltaChanged -=
						new DataColumnChangeEventHandler(CEFVChangedEventHandler);
					dataSet.TargetCompound.FragmentorVoltageChanged -=
						new DataColumnChangeEventHandler(CEFVChangedEventHandler);
					dataSet.TargetCompound.FragmentorVoltageDeltaChanged -=
						new DataColumnChangeEventHandler(CEFVChangedEventHandler);
					dataSet.TargetCompound.TimeReferenceFlagChanged -=
						new DataColumnChangeEventHandler(TimeReferenceFlagChangedEventHandler);

					// TargetQualifier
					dataSet.TargetQualifier.MZChanged -=
						new DataColumnChangeEventHandler(QualifierMZChangedEventHandler);
					dataSet.TargetQualifier.SelectedMZChanged -=
						new DataColumnChangeEventHandler(QualifierSelectedMZChangedEventHandler);
					dataSet.TargetQualifier.MZExtractionWindowFilterLeftChanged -=
						new DataColumnChangeEventHandler(QualifierMZChangedEventHandler);
					dataSet.TargetQualifier.MZExtractionWindowFilterRightChanged -=
						new DataColumnChangeEventHandler(QualifierMZChangedEventHandler);
					dataSet.TargetQualifier.CollisionEnergyChanged -=
						new DataColumnChangeEventHandler(QualifierChangedEventHandler);
					dataSet.TargetQualifier.CollisionEnergyDeltaChanged -=
						new DataColumnChangeEventHandler(QualifierChangedEventHandler);
					dataSet.TargetQualifier.FragmentorVoltageChanged -=
						new DataColumnChangeEventHandler(QualifierChangedEventHandler);
					dataSet.TargetQualifier.FragmentorVoltageDeltaChanged -=
						new DataColumnChangeEventHandler(QualifierChangedEventHandler);
					dataSet.TargetQualifier.IntegrationParametersChanged -=
						new DataColumnChangeEventHandler(QualifierChangedEventHandler);

					//BatchAttributes
					this.methodSetup.MethodDataSet.BatchAttributes.BackgroundSubtractionChangeEvent -=
						new BackgroundSubtractionChangedEventHandler(BackgroundSubtractChangedEventHandler);

					this.columnsConnected = false;
				}
			}
		}

		//CompoundChangedEventHandler
		private void CompoundChangedEventHandler(object sender, DataColumnChangeEventArgs e)
		{
			// Rows that are not compound rows are ignored.
			QuantitationDataSet.TargetCompoundRow compoundRow =
				e.Row as QuantitationDataSet.TargetCompoundRow;
			if (compoundRow != null)
			{
				InvalidateCompoundAndQualifierData(compoundRow);
			}
		}

		//MZChangedEventHandler
		private void MZChangedEventHandler(object sender, DataColumnChangeEventArgs e)
		{
			QuantitationDataSet.TargetCompoundRow compoundRow =
				e.Row as QuantitationDataSet.TargetCompoundRow;
			// Clearing the m/z to null does not invalidate the entry.
			if (compoundRow != null && !compoundRow.IsMZNull())
			{
				InvalidateCompoundData(compoundRow);
			}
		}

		//SelectedMZChangedEventHandler
		private void SelectedMZChangedEventHandler(object sender, DataColumnChangeEventArgs e)
		{
            QuantitationDataSet.TargetCompoundRow compoundRow =
				e.Row as QuantitationDataSet.TargetCompoundRow;
			if (compoundRow != null)
			{
                InvalidateCompoundAndQualifierData(compoundRow);
			}
		}

        //QualifierSelectedMZChangedEventHandler
        private void QualifierSelectedMZChangedEventHandler(object sender, DataColumnChangeEventArgs e)
        {
            QuantitationDataSet.TargetQualifierRow qualifierRow =
                e.Row as QuantitationDataSet.TargetQualifierRow;
            if (qualifierRow != null)
            {
                InvalidateQualifierData(qualifierRow);
            }
        }

		//NeutralLossGainChangedEventHandler
		private void NeutralLossGainChangedEventHandler(object sender, DataColumnChangeEventArgs e)
		{
			QuantitationDataSet.TargetCompoundRow compoundRow =
				e.Row as QuantitationDataSet.TargetCompoundRow;
			// Setting neutral loss/gain to null does not invalidate the entry.
			if (compoundRow != null && !compoundRow.IsNeutralLossGainNull())
			{
				// NeutralLossGain only impacts the product ion spectra
				InvalidateCompoundData(compoundRow);
			}
		}

		//MZScanRangeChangedEventHandler
		private void MZScanRangeChangedEventHandler(object sender, DataColumnChangeEventArgs e)
		{
			QuantitationDataSet.TargetCompoundRow compoundRow =
				e.Row as QuantitationDataSet.TargetCompoundRow;
			// Acts only once both scan-range bounds are set.
			if (compoundRow != null &&
				!compoundRow.IsMZScanRangeLowNull() &&
				!compoundRow.IsMZScanRangeHighNull())
			{
				InvalidateCompoundAndQualifierData(compoundRow);
			}
		}

		//TimeSegmentChangedEventHandler
		private void TimeSegmentChangedEventHandler(object sender, DataColumnChangeEventArgs e)
		{
			QuantitationDataSet.TargetCompoundRow compoundRow =
				e.Row as QuantitationDataSet.TargetCompoundRow;
			if (compoundRow != null && !compoundRow.IsTimeSegmentNull())
			{
				InvalidateCompoundAndQualifierData(compoundRow);
			}
		}

		//IonPolarityChangedEventHandler
		private void IonPolarityChangedEventHandler(object sender, DataColumnChangeEventArgs e)
		{
			QuantitationDataSet.TargetCompoundRow compoundRow =
				e.Row as QuantitationDataSet.TargetCompoundRow;
			if (compoundRow != null && !compoundRow.IsIonPolarityNull())
			{
				InvalidateCompoundAndQualifierData(compoundRow);
			}
		}

		//IntegratorChangedEventHandler
		private void IntegratorChangedEventHandler(object sender, DataColumnChangeEventArgs e)
		{
			// The range cache is cleared as well, since a new integrator or new parameters change
			// how the chromatogram is extracted.
			QuantitationDataSet.TargetCompoundRow compoundRow =
				e.Row as QuantitationDataSet.TargetCompoundRow;
			if (compoundRow != null)
			{
				// force recalc of compound/qualifier chromatogram and peakList
				InvalidateCompoundAndQualifierData(compoundRow);
                // need to clear any cached chromatogram data if the extraction
                // criteria has changed.
                MSDataAccess.ClearChromRangeCache(compoundRow);
			}
		}

		//CEFVChangedEventHandler
		private void CEFVChangedEventHandler(object sender, DataColumnChangeEventArgs e)
		{
			QuantitationDataSet.TargetCompoundRow compoundRow =
				e.Row as QuantitationDataSet.TargetCompoundRow;
			if (compoundRow != null)
			{
				// CEFV properties only impact the product ion spectra
				InvalidateCompoundData(compoundRow);
			}
		}

		//TimeReferenceFlagChangedEventHandler
		private void TimeReferenceFlagChangedEventHandler(object sender, DataColumnChangeEventArgs e)
		{
			QuantitationDataSet.TargetCompoundRow compoundRow =
				e.Row as QuantitationDataSet.TargetCompoundRow;
			// Only an ISTD's flag matters. Its dependents are extracted with a shift taken from
			// this ISTD's peak in GetRetentionTimeShift, so their entries are marked Dirty and
			// their range caches cleared.
			if (compoundRow != null && !compoundRow.IsISTDFlagNull() &&
				compoundRow.ISTDFlag)
			{
				QuantitationDataSet.TargetCompoundRow[] relatedRows =
					this.methodSetup.MethodDataSet.GetDependentTargetCompounds(MethodSetupSession.BatchID, MethodSetupSession.SampleID, compoundRow.CompoundID);
				foreach (QuantitationDataSet.TargetCompoundRow relatedRow in relatedRows)
				{
					// force recalc of the chromatogram and peakList, but no need to recalc
					// the spectrum or ion response
					InvalidateCompoundData(relatedRow);

                    // need to clear any cached chromatogram data if the extraction
                    // criteria has changed.
                    MSDataAccess.ClearChromRangeCache(relatedRow);
				}
			}
		}

		//QualifierMZChangedEventHandler
		private void QualifierMZChangedEventHandler(object sender, DataColumnChangeEventArgs e)
		{
			QuantitationDataSet.TargetQualifierRow qualifierRow =
				e.Row as QuantitationDataSet.TargetQualifierRow;
			// Acts only when the m/z and both window sides are set.
			if (qualifierRow != null && !qualifierRow.IsMZNull() &&
				!qualifierRow.IsMZExtractionWindowFilterLeftNull() &&
				!qualifierRow.IsMZExtractionWindowFilterRightNull())
			{
				InvalidateQualifierData(qualifierRow);
			}
		}

		//AreaSumChangedEventHandler
		private void AreaSumChangedEventHandler(object sender, DataColumnChangeEventArgs e)
		{
			QuantitationDataSet.TargetQualifierRow qualifierRow =
				e.Row as QuantitationDataSet.TargetQualifierRow;
			if (qualifierRow != null && !qualifierRow.IsAreaSumNull())
			{
				InvalidateCompoundData(qualifierRow.TargetCompoundRowParent);
			}
		}

		//QualifierChangedEventHandler
		private void QualifierChangedEventHandler(object sender, DataColumnChangeEventArgs e)
		{
			QuantitationDataSet.TargetQualifierRow qualifierRow =
				e.Row as QuantitationDataSet.TargetQualifierRow;
			if (qualifierRow != null)
			{
				InvalidateQualifierData(qualifierRow);
			}
		}

        #endregion

        #region Cache Management

		//InvalidateCompoundData
		internal void InvalidateCompoundData(
			QuantitationDataSet.TargetCompoundRow compoundRow)
		{
			// Only existing entries are marked; a missing entry is built fresh on the next request
			// anyway.
			short compoundId = compoundRow.CompoundID;
			if (this.compoundDataTable.ContainsKey(compoundId))
			{
				this.compoundDataTable[compoundId].Dirty = true;
			}
		}

		//InvalidateQualifierData
		internal void InvalidateQualifierData(
			QuantitationDataSet.TargetQualifierRow qualifierRow)
		{
			long qualifierKey = GetQualifierKey(qualifierRow);
			if (this.qualifierDataTable.ContainsKey(qualifierKey))
			{
				this.qualifierDataTable[qualifierKey].Dirty = true;
			}
		}

		//InvalidateCompoundAndQualifierData
		internal void InvalidateCompoundAndQualifierData(
			QuantitationDataSet.TargetCompoundRow compoundRow)
		{
			// Qualifier entries are marked only when the compound itself is cached.
			short compoundId = compoundRow.CompoundID;
			if (this.compoundDataTable.ContainsKey(compoundId))
			{
				this.compoundDataTable[compoundId].Dirty = true;
				foreach (QuantitationDataSet.TargetQualifierRow qualifierRow in
					compoundRow.GetTargetQualifierRows())
				{
					long qualifierKey = GetQualifierKey(qualifierRow);
					if (this.qualifierDataTable.ContainsKey(qualifierKey))
					{
						this.qualifierDataTable[qualifierKey].Dirty = true;
					}
				}
			}
		}

		//BackgroundSubtractChangedEventHandler
		private void BackgroundSubtractChangedEventHandler(object sender, EventArgs e)
		{
            // Acts only for indexed data. Every cached entry is marked Dirty, the TIC is dropped,
            // and the new subtraction state is applied to the file, which may reopen it.
            if (DataAccess.IsIndexedData)
            {
                foreach (short compoundId in this.compoundDataTable.Keys)
                {
                    this.compoundDataTable[compoundId].Dirty = true;
                }

                foreach (long qualifierKey in this.qualifierDataTable.Keys)
                {
                    this.qualifierDataTable[qualifierKey].Dirty = true;
                }

                // force recalc all cached data
                this.tic = null;
                SetBackgroundSubtractionState();
            }
		}

		//CreateCompoundData
		private CompoundData CreateCompoundData(QuantitationDataSet.TargetCompoundRow compoundRow)
		{
			CompoundData compoundData = null;
			short compoundId = compoundRow.CompoundID;
			// Without an open file, a placeholder holding the TIC (null when there is no data
			// access) and no peaks is returned. Otherwise the shifted chromatogram is integrated,
			// the best peak picked by the selection criterion, its spectrum fetched and its
			// response recorded.
			if (IsInitialized())
			{

				try
				{
					IChromatogram chromatogram = GetChromatogram(compoundRow);

                    IIntegrator integrator = IntegratorFactory.GetIntegrator(compoundRow);
					IChromPeakList peakList = integrator.FindPeaks(chromatogram);

					IChromPeak selectedPeak = FindBestPeak(peakList, compoundRow);

					ISpectrum spectrum = GetCompoundSpectrum(compoundRow, selectedPeak);

					compoundData = new CompoundData(compoundId, chromatogram, spectrum, peakList, selectedPeak);

					// The response table is updated only when a peak was selected; otherwise the
					// previous value stays.
					if (selectedPeak != null)
					{
						// update ion response, (relative response updated for qualifiers)
						this.ionResponseTable[GetResponseKey(compoundRow)] = compoundRow.QuantitateByHeight ?
							selectedPeak.Height : selectedPeak.Area;
					}
				}
				catch (Exception e)
				{
					throw new ApplicationCommandException(
						ExceptionMessages.ErrMsg_FailedToGetCompoundData, e);
				}
			}

			if (compoundData == null)
			{
				compoundData = new CompoundData(compoundId, GetTotalIonChromatogram(), null, null, null);
			}

			return compoundData;
		}

        //CreateQualifierData
		private QualifierData CreateQualifierData(QuantitationDataSet.TargetQualifierRow qualifierRow)
        {
            QualifierData qualifierData = null;
            short compoundId = qualifierRow.CompoundID;
            short qualifierId = qualifierRow.QualifierID;

            // An entry is built only with an open file and a qualifier m/z; otherwise an empty
            // entry is returned. The peak is chosen strictly, nearest the compound's selected peak
            // and within the correlation window.
            if (IsInitialized() && !qualifierRow.IsMZNull())
            {
                try
                {
					QuantitationDataSet.TargetCompoundRow compoundRow = qualifierRow.TargetCompoundRowParent;

					IChromatogram chromatogram = GetChromatogram(qualifierRow);
                    ISpectrum spectrum = GetQualifierSpectrum(compoundId, qualifierId);

                    IIntegrator integrator = IntegratorFactory.GetIntegrator(qualifierRow);
                    IChromPeakList peakList = integrator.FindPeaks(chromatogram);

                    // This can rebuild the compound entry when it is missing or Dirty.
                    CompoundData compoundData = GetCompoundData(compoundId);
                    IChromPeak targetPeak = compoundData == null ? null : compoundData.SelectedPeak;
					IChromPeak selectedPeak =
						FindBestQualifierPeak(peakList, qualifierRow, targetPeak, true);

                    qualifierData = new QualifierData(compoundId, qualifierId, chromatogram, spectrum, peakList, selectedPeak);

					if (selectedPeak != null)
					{
						// update ion response, (relative response updated for this qualifier)
						this.ionResponseTable[GetResponseKey(compoundRow, qualifierRow)] =
							compoundRow.QuantitateByHeight ?
							selectedPeak.Height : selectedPeak.Area;
					}
                }
                catch (Exception e)
                {
					throw new ApplicationCommandException(
						ExceptionMessages.ErrMsg_FailedToGetQualifierData, e);
                }
            }
            else
            {
                qualifierData = new QualifierData(compoundId, qualifierId);
            }

            return qualifierData;
        }

		//FindBestPeak
		private IChromPeak FindBestPeak(
			 IChromPeakList peakList, QuantitationDataSet.TargetCompoundRow compoundRow)
		{
			// The configured default criterion applies unless the row sets both its own criterion
			// and an RT. LargestPeak and AutoSelectRT take the largest peak; RT, Offset, TimeAndHeight
			// and Manual the one nearest the stored RT. An unparsable row value throws through
			// Enum.Parse.
			IChromPeak peak = null;

			PeakSelectionCriterion peakSelectionCriterion =
				 Enums.ParsePeakSelectionCriterion(QuantitationConfig.PeakSelectionCriterion);
			if (!compoundRow.IsPeakSelectionCriterionNull() && !compoundRow.IsRetentionTimeNull())
            {
				peakSelectionCriterion = (PeakSelectionCriterion)
                    Enum.Parse(typeof(PeakSelectionCriterion), compoundRow.PeakSelectionCriterion);
            }

			switch (peakSelectionCriterion)
			{
				case PeakSelectionCriterion.LargestPeak:
				case PeakSelectionCriterion.AutoSelectRT:
					peak = FindMaxPeak(peakList, compoundRow);
					break;

				case PeakSelectionCriterion.RT:
				case PeakSelectionCriterion.Offset:
				case PeakSelectionCriterion.TimeAndHeight:
				case PeakSelectionCriterion.Manual:
					peak = FindNearestPeak(peakList, compoundRow);
					break;

                default:
                    throw new ArgumentException();
			}

            return peak;
		}

		/// <summary>
		/// Picks the qualifier peak nearest the target peak's centre, or the compound RT when there
		/// is no target: target 5.10 with peaks at 4.80 and 5.13 picks 5.13 (delta 0.03). Strict
		/// mode drops the peak when the delta exceeds the correlation window, so a window of 0.1
		/// keeps it. An empty list gives null.
		/// </summary>
		private IChromPeak FindBestQualifierPeak(
            IChromPeakList peakList, QuantitationDataSet.TargetQualifierRow qualifierRow, 
            IChromPeak targetPeak, bool strict)
        {
            IChromPeak peak = null;
            QuantitationDataSet.TargetCompoundRow compoundRow = qualifierRow.TargetCompoundRowParent;
            // With no compound RT, FindBestPeak runs on the qualifier peaks; its row override also
            // needs an RT, so the configured default criterion applies.
            if (!compoundRow.IsRetentionTimeNull())
            {
                double targetRT = targetPeak == null ?
					compoundRow.RetentionTime : targetPeak.CenterX;
                double minDelta = double.MaxValue;
                foreach (IChromPeak qPeak in peakList)
                {
                    double delta = Math.Abs(qPeak.CenterX - targetRT);
                    if (delta < minDelta)
                    {
                        minDelta = delta;
                        peak = qPeak;
                    }
                }

                if (strict)
                {
                    double correlationWindow = this.methodSetup.MethodDataSet.BatchAttributes.CorrelationWindow;
                    if (minDelta > correlationWindow)
                    {
                        peak = null;
                    }
                }
            }
            else
            {
                // no known RT, so just use the target method compound peak
                peak = FindBestPeak(peakList, compoundRow);
            }

            return peak;
        }

		//FindMaxPeak
		internal IChromPeak FindMaxPeak(QuantitationDataSet.TargetCompoundRow compoundRow)
		{
            // Ranks the unshifted compound chromatogram's peaks.
            IChromPeakList peakList = GetCompoundPeakList(compoundRow);
            return FindMaxPeak(peakList, compoundRow);
        }
            
        internal IChromPeak FindMaxPeak(QuantitationDataSet.TargetQualifierRow qualifierRow)
        {
            IChromPeakList peakList = GetQualifierPeakList(qualifierRow);
            // Qualifier peaks are ranked by the parent compound's height/area flag.
            return FindMaxPeak(peakList, qualifierRow.TargetCompoundRowParent);
        }

        internal IChromPeak FindMaxPeak(IChromPeakList peakList, QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            IChromPeak maxPeak = null;

            // A null flag ranks by area.
            if (!compoundRow.IsQuantitateByHeightNull())
            {
                maxPeak = PeakUtil.GetLargestPeak(peakList, compoundRow.QuantitateByHeight);
            }
            else
            {
                maxPeak = PeakUtil.GetLargestPeak(peakList, false);
            }

            return maxPeak;
        }

		//FindNearestPeak
		private IChromPeak FindNearestPeak(
			IChromPeakList peakList, QuantitationDataSet.TargetCompoundRow compoundRow)
		{
			IChromPeak peak = null;
			// Gives null when the row has no RT.
			if (!compoundRow.IsRetentionTimeNull())
			{
				peak = PeakUtil.GetNearestPeak(peakList, compoundRow.RetentionTime);
			}

            return peak;
		}

		//GetRetentionTimeShift
		private double GetRetentionTimeShift(QuantitationDataSet.TargetCompoundRow compoundRow)
		{
			// Non-zero only when the related ISTD has TimeReferenceFlag set, a found peak and a
			// stored RT. The shift is the ISTD peak centre minus the ISTD stored RT, for example
			// 5.12 − 5.00 = 0.12. The ISTD chromatogram itself is extracted unshifted.
			double rtShift = 0;

			QuantitationDataSet.TargetCompoundRow relatedRow =
                this.methodSetup.MethodDataSet.FindRelatedISTDCompoundRow(compoundRow);

			if (relatedRow != null && !relatedRow.IsTimeReferenceFlagNull() && relatedRow.TimeReferenceFlag)
			{
				// retrieve the chromatogram representing compound
				IChromatogram chromatogram = this.DataAccess.GetCompoundChromatogram(relatedRow);

                IIntegrator integrator = IntegratorFactory.GetIntegrator(relatedRow);
				IChromPeakList peakList = integrator.FindPeaks(chromatogram);

				IChromPeak selectedPeak = FindBestPeak(peakList, relatedRow);
				if (selectedPeak != null && !relatedRow.IsRetentionTimeNull())
				{
                    rtShift = selectedPeak.CenterX - relatedRow.RetentionTime;
				}
			}

			return rtShift;
		}

        //GetProductIonList : the value of compoundRow.MZ is product ion mass
        private double[] GetProductIonList(
            QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            // The quantifier m/z comes first, then each qualifier's m/z in row order, so two
            // qualifiers give three entries.
            QuantitationDataSet.TargetQualifierRow[] qualifierRows =
                compoundRow.GetTargetQualifierRows();

            double[] productIonList = new double[qualifierRows.Length + 1];
            productIonList[0] = compoundRow.MZ;

            for (int i = 0; i < qualifierRows.Length; i++)
            {
                productIonList[i + 1] = qualifierRows[i].MZ;
            }

            return productIonList;
        }

		#endregion

        #region Internal Utility Methods

		//IsInitialized
		private bool IsInitialized()
		{
			// An open file is required before any cache entry holds extracted data.
			return this.dataAccess != null && this.dataAccess.IsOpen;
		}

		//ClearCachedData
		internal void ClearCachedData(bool clearDataAccess)
		{
			// Empties all caches and drops the TIC.
			this.compoundDataTable.Clear();
			this.qualifierDataTable.Clear();
			this.ionResponseTable.Clear();
			this.tic = null;

			// The sample file is closed before the reference is dropped.
			if (clearDataAccess)
			{
				if (this.dataAccess != null)
				{
					this.dataAccess.CloseSampleData();
				}
				this.dataAccess = null;
			}
		}

        //UpdateIonResponseTable
        internal void UpdateIonResponseTable(
            QuantitationDataSet.TargetCompoundRow compoundRow,
            double area, double height)
        {
            string respKey = GetResponseKey(compoundRow);

            // Height when the flag is set, otherwise area, including when the flag is null.
            bool useQuantHeight = !compoundRow.IsQuantitateByHeightNull() && compoundRow.QuantitateByHeight;

            double quantArea = (useQuantHeight ? height : area);

            if (this.ionResponseTable.ContainsKey(respKey))
            {
                this.ionResponseTable[respKey] = quantArea;
            }
            else
            {
                this.ionResponseTable.Add(respKey, quantArea);
            }
        }

        //UpdateIonResponseTable
        internal void UpdateIonResponseTable(
            QuantitationDataSet.TargetQualifierRow qualifierRow,
            double area, double height)
        {
            // Keyed by the parent compound together with the qualifier, and measured with the
            // parent's flag.
            QuantitationDataSet.TargetCompoundRow compoundRow = qualifierRow.TargetCompoundRowParent;
            string respKey = GetResponseKey(compoundRow, qualifierRow);

            bool useQuantHeight = !compoundRow.IsQuantitateByHeightNull() && compoundRow.QuantitateByHeight;

            double qualArea = (useQuantHeight ? height : area);

            if (this.ionResponseTable.ContainsKey(respKey))
            {
                this.ionResponseTable[respKey] = qualArea;
            }
            else
            {
                this.ionResponseTable.Add(respKey, qualArea);
            }
        }

		//GetQualifierKey
		private static long GetQualifierKey(
			QuantitationDataSet.TargetQualifierRow qualifierRow)
		{
			return GetQualifierKey(qualifierRow.CompoundID, qualifierRow.QualifierID);
		}

		//GetQualifierKey
		private static long GetQualifierKey(short compoundId, short qualifierId)
		{
			// hack to generate a unique key that is a function of compoundId and qualifierId
			long qualifierKey = compoundId * 100000 + qualifierId;
			// The qualifier ID occupies the low five decimal digits: compound 3, qualifier 2 gives
			// 300002.
			return qualifierKey;
		}

        //GetResponseKey
        private static string GetResponseKey(
            QuantitationDataSet.TargetCompoundRow compound)
        {
            // The key joins segment, compound name (or, when unnamed, ';' and the CompoundID),
            // selected m/z and m/z in invariant culture: segment 2, name A, 195.1 and 138 give
            // '2:A:195.1->138'. Because m/z is part of the key, changing a row's m/z points it at
            // a different entry.
            string respKey;
            if (compound.IsCompoundNameNull())
            {
                respKey = String.Format(CultureInfo.InvariantCulture,
                    "{0};{1}:{2}->{3}",
                    compound.TimeSegment,
                    compound.CompoundID,
                    compound.SelectedMZ.ToString(CultureInfo.InvariantCulture),
                    compound.MZ.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                respKey = String.Format(CultureInfo.InvariantCulture,
                    "{0}:{1}:{2}->{3}",
                    compound.TimeSegment,
                    compound.CompoundName,
                    compound.SelectedMZ.ToString(CultureInfo.InvariantCulture), 
                    compound.MZ.ToString(CultureInfo.InvariantCulture));
            }

            return respKey;
        }

        //GetResponseKey
        private static string GetResponseKey(
            QuantitationDataSet.TargetCompoundRow compound,
            QuantitationDataSet.TargetQualifierRow qualifier)
        {
            // The qualifier key adds the QualifierID and uses the qualifier's own masses: segment
            // 2, name A, qualifier 1, 195.1 and 110 give '2:A,1:195.1->110'.
            string respKey = null;
            if (compound.IsCompoundNameNull())
            {
                respKey = String.Format(CultureInfo.InvariantCulture,
                    "{0};{1},{2}:{3}->{4}",
                    compound.TimeSegment,
                    qualifier.CompoundID,
                    qualifier.QualifierID,
                    qualifier.SelectedMZ.ToString(CultureInfo.InvariantCulture), 
                    qualifier.MZ.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                respKey = String.Format(CultureInfo.InvariantCulture,
                    "{0}:{1},{2}:{3}->{4}",
                    compound.TimeSegment,
                    compound.CompoundName,
                    qualifier.QualifierID,
                    qualifier.SelectedMZ.ToString(CultureInfo.InvariantCulture), 
                    qualifier.MZ.ToString(CultureInfo.InvariantCulture));
            }

            return respKey;
        }

        #endregion
    }
}
