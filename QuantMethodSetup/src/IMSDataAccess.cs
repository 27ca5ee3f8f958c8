/*
 * Quantitation access to one open sample: the chromatograms and spectra of the method's
 * compounds and qualifiers, extracted as their rows say, and the sample's raw data.
 */
using Agilent.CommandContext;
using AgilentLCMS.DataAccess.Quantitative;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public interface IMSDataAccess
    {
        /// <summary>
        /// False after CloseSampleData.
        /// </summary>
        bool IsOpen { get; }

        string SampleDataPath { get; }

        /// <summary>
        /// True for indexed (sample folder) data.
        /// </summary>
        bool IsIndexedData { get; }

        ChromatographyType ChromatographyType { get; }

        IBDAFileInformation FileInformation { get; }

        IDataAccess CoreDataAccess { get; }

        void CloseSampleData();

        /// <summary>
        /// From now on the MS chromatograms come without their background.
        /// </summary>
        void DynamicBackgroundSubtract();

        IChromatogram GetTIC();

        IChromatogram GetTotalSignalChromatogram(double rtMin, double rtMax, Signal signal);

        Signal[] GetAcquiredSignals();

        IChromatogram GetChromatogram(IPSetExtractChrom paramSet);

        /// <summary>
        /// The product ions of the precursor from startTime to endTime, each in the method's default
        /// m/z window; extra gives the scan type, null any. A precursor that is one of the product
        /// ions is single-stage (SIM or scan) data, which has no precursor.
        /// </summary>
        IChromatogram GetChromatogram(double startTime, double endTime, double precursorMz, double[] productMzs,
            IonPolarity polarity, IPSetExtractChrom extra);

        IChromatogram GetCompoundChromatogram(QuantitationDataSet.TargetCompoundRow compoundRow);

        /// <summary>
        /// useCache false gives a chromatogram of the caller's own, neither taken from nor put in
        /// the cache.
        /// </summary>
        IChromatogram GetCompoundChromatogram(QuantitationDataSet.TargetCompoundRow compoundRow, bool useCache);

        IChromatogram GetQualifierChromatogram(QuantitationDataSet.TargetQualifierRow qualifierRow);

        IChromatogram GetQualifierChromatogram(QuantitationDataSet.TargetQualifierRow qualifierRow, bool useCache);

        ISpectrum GetSpectrum(IPSetExtractSpectrum paramSet);

        /// <summary>
        /// All scans from rtStart to rtEnd, averaged.
        /// </summary>
        ISpectrum GetSpectrum(double rtStart, double rtEnd);

        /// <summary>
        /// The compound's scans in its retention-time window, averaged.
        /// </summary>
        ISpectrum GetCompoundSpectrum(QuantitationDataSet.TargetCompoundRow compoundRow);

        /// <summary>
        /// The compound's scans from the peak's start to its end, averaged.
        /// </summary>
        ISpectrum GetCompoundSpectrum(QuantitationDataSet.TargetCompoundRow compoundRow, IChromPeak peak);

        /// <summary>
        /// The spectrum of the qualifier of the sample the data were opened for.
        /// </summary>
        ISpectrum GetQualifierSpectrum(short compoundId, short qualifierId);

        ISpectrum GetQualifierSpectrum(QuantitationDataSet.TargetQualifierRow qualifierRow);

        /// <summary>
        /// First to last scan; null when there are no scans.
        /// </summary>
        IRange GetChromatographicRange();

        RangeCollection GetTimeSegmentRanges();
    }
}
