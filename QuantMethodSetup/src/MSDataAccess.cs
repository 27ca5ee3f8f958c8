/*
 * Opens a sample folder for quantitation (IMSDataAccess). A compound's or qualifier's
 * chromatogram is extracted from the scans of the compound's scan type and polarity in its
 * retention-time window (RetentionTime minus LeftRetentionTimeDelta to plus
 * RightRetentionTimeDelta, in minutes or percent of RetentionTime as RetentionTimeDeltaUnits
 * says), of the ion's precursor (SelectedMZ; none when it equals MZ, single-stage data), summing
 * the abundances in the ion's m/z extraction window. Each open sample caches these chromatograms
 * by compound; ClearChromRangeCache drops a compound's.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Agilent.CommandContext;
using Agilent.MassSpectrometry.DataAnalysis.IndexedData;
using AgilentLCMS.DataAccess.Quantitative;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public class MSDataAccess : IMSDataAccess
    {
        /// <summary>
        /// Each sample opened by OpenSampleData is listed here until CloseSampleData removes it, so
        /// ClearChromRangeCache can reach the cache of every open sample across all data sets.
        /// </summary>
        private static List<MSDataAccess> openSamples = new List<MSDataAccess>();

        private QuantitationDataSet dataSet;
        private short batchId;
        private short sampleId;
        private string samplePath;
        private IDataAccess coreDataAccess;
        private bool backgroundSubtracted;
        /// <summary>
        /// Keys are built in GetIonChromatogram and start with the compound ID and "|". The cache
        /// is emptied on close and whenever background subtraction is switched on.
        /// </summary>
        private Dictionary<string, IChromatogram> chromCache = new Dictionary<string, IChromatogram>();

        private MSDataAccess(QuantitationDataSet dataSet, short batchId, short sampleId, string samplePath)
        {
            this.dataSet = dataSet;
            this.batchId = batchId;
            this.sampleId = sampleId;
            this.samplePath = samplePath;
            // Samples are always opened as indexed data, so IsIndexedData stays true until close
            // sets the core access to null.
            this.coreDataAccess = new IndexedDataAccess(samplePath);
        }

        /// <summary>
        /// Opens the sample folder of the data set's sample (batchId, sampleId).
        /// </summary>
        public static IMSDataAccess OpenSampleData(QuantitationDataSet dataSet, short batchId, short sampleId, string samplePath)
        {
            MSDataAccess data = new MSDataAccess(dataSet, batchId, sampleId, samplePath);
            openSamples.Add(data);
            return data;
        }

        /// <summary>
        /// Drops the compound's cached chromatograms, and its qualifiers', in every open sample.
        /// </summary>
        public static void ClearChromRangeCache(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            // The "|" keeps compounds apart: compound 1's prefix "1|" does not match the keys
            // "12|..." of compound 12.
            string prefix = compoundRow.CompoundID + "|";
            foreach (MSDataAccess data in openSamples)
            {
                // The matching keys are copied to a list first, because removing from a Dictionary
                // while enumerating its Keys throws InvalidOperationException.
                foreach (string key in data.chromCache.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList())
                {
                    data.chromCache.Remove(key);
                }
            }
        }

        public bool IsOpen
        {
            get { return coreDataAccess != null; }
        }

        public string SampleDataPath
        {
            get { return samplePath; }
        }

        public bool IsIndexedData
        {
            get { return coreDataAccess is IndexedDataAccess; }
        }

        public ChromatographyType ChromatographyType
        {
            // This reads through the core access, so the sample must still be open.
            get { return FileInformation.ChromatographyType; }
        }

        public IBDAFileInformation FileInformation
        {
            get { return coreDataAccess.FileInformation; }
        }

        public IDataAccess CoreDataAccess
        {
            get { return coreDataAccess; }
        }

        public void CloseSampleData()
        {
            // After this, IsOpen is false, the cache is empty and ClearChromRangeCache no longer
            // visits this sample.
            coreDataAccess = null;
            chromCache.Clear();
            openSamples.Remove(this);
        }

        /// <summary>
        /// The background of a point is the higher of the lowest abundance up to it and the
        /// lowest from it on.
        /// </summary>
        public void DynamicBackgroundSubtract()
        {
            // Nothing turns this off again. The cache is emptied because its chromatograms were
            // extracted without subtraction, and the cache key does not record it.
            backgroundSubtracted = true;
            chromCache.Clear();
        }

        public IChromatogram GetTIC()
        {
            // Because the TIC goes through GetChromatogram, it is background-subtracted too once
            // that is on.
            return GetChromatogram(new PSetExtractChrom());
        }

        public IChromatogram GetTotalSignalChromatogram(double rtMin, double rtMax, Signal signal)
        {
            // This and the spectrum methods read the core access directly, so background
            // subtraction never applies to them.
            return coreDataAccess.GetTotalSignalChromatogram(rtMin, rtMax, signal);
        }

        public Signal[] GetAcquiredSignals()
        {
            return coreDataAccess.GetAcquiredSignals();
        }

        public IChromatogram GetChromatogram(IPSetExtractChrom paramSet)
        {
            IChromatogram chromatogram = coreDataAccess.GetChromatogram(paramSet);
            if (!backgroundSubtracted)
            {
                return chromatogram;
            }
            // The lowest abundance up to each point and from each point on, in one pass each way.
            double[] y = chromatogram.YValues;
            double[] lowestBefore = new double[y.Length];
            double[] lowestAfter = new double[y.Length];
            for (int i = 0; i < y.Length; i++)
            {
                lowestBefore[i] = i == 0 ? y[i] : Math.Min(lowestBefore[i - 1], y[i]);
            }
            for (int i = y.Length - 1; i >= 0; i--)
            {
                lowestAfter[i] = i == y.Length - 1 ? y[i] : Math.Min(lowestAfter[i + 1], y[i]);
            }
            // The subtracted values go into a new array; the x values are passed on unchanged.
            return new Chromatogram(chromatogram.XValues,
                y.Select((v, i) => v - Math.Max(lowestBefore[i], lowestAfter[i])).ToArray());
        }

        public IChromatogram GetChromatogram(double startTime, double endTime, double precursorMz, double[] productMzs,
            IonPolarity polarity, IPSetExtractChrom extra)
        {
            PSetExtractChrom paramSet = new PSetExtractChrom();
            // Only the scan type is taken from extra; its other settings are ignored.
            paramSet.ScanType = extra == null ? MSScanType.Unspecified : extra.ScanType;
            paramSet.Polarity = polarity;
            // The match uses exact double equality. With precursor 100.0 and products {100.0}, the
            // precursor becomes 0, which means none.
            paramSet.PrecursorMz = Array.IndexOf(productMzs, precursorMz) < 0 ? precursorMz : 0;
            paramSet.TimeRange = new DoubleRange(startTime, endTime);
            foreach (double mz in productMzs)
            {
                // Every product ion gets the method's default window on both sides, not a window
                // of its own.
                paramSet.MzRanges.Add(ParamSetBuilder.CreateMZRange(mz, MethodDataSet.DefaultMZExtractionWindow,
                    MethodDataSet.DefaultMZExtractionWindow, MethodDataSet.DefaultMZExtractionWindowUnits));
            }
            return GetChromatogram(paramSet);
        }

        public IChromatogram GetCompoundChromatogram(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            return GetCompoundChromatogram(compoundRow, true);
        }

        public IChromatogram GetCompoundChromatogram(QuantitationDataSet.TargetCompoundRow compoundRow, bool useCache)
        {
            return GetIonChromatogram(compoundRow, compoundRow, useCache);
        }

        public IChromatogram GetQualifierChromatogram(QuantitationDataSet.TargetQualifierRow qualifierRow)
        {
            return GetQualifierChromatogram(qualifierRow, true);
        }

        public IChromatogram GetQualifierChromatogram(QuantitationDataSet.TargetQualifierRow qualifierRow, bool useCache)
        {
            // A qualifier is extracted with its compound's scan type, polarity and retention-time
            // window; only the ion columns come from the qualifier row.
            return GetIonChromatogram(qualifierRow.TargetCompoundRowParent, qualifierRow, useCache);
        }

        public ISpectrum GetSpectrum(IPSetExtractSpectrum paramSet)
        {
            return coreDataAccess.GetSpectrum(paramSet);
        }

        public ISpectrum GetSpectrum(double rtStart, double rtEnd)
        {
            PSetExtractSpectrum paramSet = new PSetExtractSpectrum();
            paramSet.TimeRange = new DoubleRange(rtStart, rtEnd);
            return coreDataAccess.GetSpectrum(paramSet);
        }

        public ISpectrum GetCompoundSpectrum(QuantitationDataSet.TargetCompoundRow compoundRow)
        {
            // The spectrum covers the same scans as the compound chromatogram: same scan type,
            // polarity, precursor, window and m/z range.
            return coreDataAccess.GetSpectrum(GetParamSet(compoundRow, compoundRow));
        }

        public ISpectrum GetCompoundSpectrum(QuantitationDataSet.TargetCompoundRow compoundRow, IChromPeak peak)
        {
            PSetExtractChrom paramSet = GetParamSet(compoundRow, compoundRow);
            // Only the time range is replaced, so the spectrum spans the peak's StartX to EndX
            // instead of the whole window.
            paramSet.TimeRange = new DoubleRange(peak.StartX, peak.EndX);
            return coreDataAccess.GetSpectrum(paramSet);
        }

        public ISpectrum GetQualifierSpectrum(short compoundId, short qualifierId)
        {
            // The qualifier is looked up under the batch and sample this data was opened for.
            return GetQualifierSpectrum(dataSet.TargetQualifier.FindByBatchIDSampleIDCompoundIDQualifierID(batchId, sampleId, compoundId, qualifierId));
        }

        public ISpectrum GetQualifierSpectrum(QuantitationDataSet.TargetQualifierRow qualifierRow)
        {
            return coreDataAccess.GetSpectrum(GetParamSet(qualifierRow.TargetCompoundRowParent, qualifierRow));
        }

        public IRange GetChromatographicRange()
        {
            return coreDataAccess.GetChromatographicRange();
        }

        public RangeCollection GetTimeSegmentRanges()
        {
            return coreDataAccess.GetTimeSegmentRanges();
        }

        private IChromatogram GetIonChromatogram(QuantitationDataSet.TargetCompoundRow compoundRow, DataRow ionRow, bool useCache)
        {
            PSetExtractChrom paramSet = GetParamSet(compoundRow, ionRow);
            // With useCache false the chromatogram is neither looked up nor stored, so a caller
            // can change it without affecting the shared cached one.
            if (!useCache)
            {
                return GetChromatogram(paramSet);
            }
            // The invariant culture keeps the number text the same in every locale. Only the first
            // m/z range is part of the key. A qualifier whose extraction equals its compound's
            // quant ion shares that compound's entry.
            string key = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}",
                compoundRow.CompoundID, paramSet.ScanType, paramSet.Polarity, paramSet.PrecursorMz,
                paramSet.TimeRange.Start, paramSet.TimeRange.End, paramSet.MzRanges[0].Start, paramSet.MzRanges[0].End);
            IChromatogram chromatogram;
            if (!chromCache.TryGetValue(key, out chromatogram))
            {
                chromatogram = GetChromatogram(paramSet);
                chromCache.Add(key, chromatogram);
            }
            return chromatogram;
        }

        /// <summary>
        /// The extraction of an ion (the compound's quant ion or a qualifier) of the compound.
        /// </summary>
        private static PSetExtractChrom GetParamSet(QuantitationDataSet.TargetCompoundRow compoundRow, DataRow ionRow)
        {
            double rt = compoundRow.RetentionTime;
            // With percent units each delta is scaled by RetentionTime/100. Example: RetentionTime
            // 10 min with deltas of 5 gives a scale of 0.1 and a window from 9.5 to 10.5. In
            // absolute minutes, deltas of 0.5 give the same window.
            double rtScale = compoundRow.RetentionTimeDeltaUnits == RTRecognitionWindowUnits.PercentOfRetentionTime.ToString() ? rt / 100 : 1;
            // MZ and the three extraction-window columns must be set, because a DBNull value fails
            // these casts.
            double mz = (double)ionRow["MZ"];
            // An empty SelectedMZ becomes 0, which leaves the extraction with no precursor.
            double selectedMz = ionRow["SelectedMZ"] as double? ?? 0;
            PSetExtractChrom paramSet = new PSetExtractChrom();
            // An unknown scan type name throws ArgumentException. PrecursorScan maps to
            // Unspecified.
            paramSet.ScanType = Enums.ToMSScanType(Enums.ParseScanType(compoundRow.ScanType));
            paramSet.Polarity = (IonPolarity)Enum.Parse(typeof(IonPolarity), compoundRow.IonPolarity);
            // A SelectedMZ equal to MZ marks single-stage data, such as scan or SIM, so no
            // precursor is set.
            paramSet.PrecursorMz = selectedMz == mz ? 0 : selectedMz;
            paramSet.TimeRange = new DoubleRange(rt - compoundRow.LeftRetentionTimeDelta * rtScale,
                rt + compoundRow.RightRetentionTimeDelta * rtScale);
            paramSet.MzRanges.Add(ParamSetBuilder.CreateMZRange(mz, (double)ionRow["MZExtractionWindowFilterLeft"],
                (double)ionRow["MZExtractionWindowFilterRight"], (string)ionRow["MZExtractionWindowUnits"]));
            return paramSet;
        }
    }
}
