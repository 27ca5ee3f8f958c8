/*
 * STAND-IN for the mass-spectrometry data-analysis core: read access to one sample's raw data
 * (IndexedData.IndexedDataAccess opens a sample folder).
 */
using Agilent.MassSpectrometry.DataAnalysis;

namespace AgilentLCMS.DataAccess.Quantitative
{
    public interface IDataAccess
    {
        IBDAFileInformation FileInformation { get; }

        /// <summary>
        /// One point per scan cycle (the scans of one retention time): the sum of the matching
        /// scans' abundances in the m/z ranges.
        /// </summary>
        IChromatogram GetChromatogram(IPSetExtractChrom paramSet);

        /// <summary>
        /// Total ion chromatogram: all abundances of every scan cycle summed.
        /// </summary>
        IChromatogram GetTIC();

        /// <summary>
        /// The signal's points from rtMin to rtMax; for "MS" the TIC. ArgumentException when the
        /// sample has no such signal.
        /// </summary>
        IChromatogram GetTotalSignalChromatogram(double rtMin, double rtMax, Signal signal);

        /// <summary>
        /// "MS" (ordinal 1) when there are scans, then the other signals in file order.
        /// </summary>
        Signal[] GetAcquiredSignals();

        /// <summary>
        /// The matching scans averaged: per m/z the sum of its abundances / the number of scan
        /// cycles (distinct retention times) they come from.
        /// </summary>
        ISpectrum GetSpectrum(IPSetExtractSpectrum paramSet);

        /// <summary>
        /// First to last scan retention time; null when there are no scans.
        /// </summary>
        IRange GetChromatographicRange();

        /// <summary>
        /// The time segments in order; without any in the file, one spanning the run.
        /// </summary>
        RangeCollection GetTimeSegmentRanges();
    }
}
