/*
 * STAND-IN for the mass-spectrometry data-analysis core: peaks of spectra and chromatograms and
 * their lists.
 */
using System.Collections;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IPeak
    {
        /// <summary>
        /// Apex abundance (for a chromatogram peak: above its baseline).
        /// </summary>
        double Height { get; }

        /// <summary>
        /// Apex position (m/z or retention time).
        /// </summary>
        double CenterX { get; }
    }

    public interface IChromPeak : IPeak
    {
        /// <summary>
        /// Area above the baseline from StartX to EndX (abundance x minutes).
        /// </summary>
        double Area { get; }

        double StartX { get; }

        double EndX { get; }

        /// <summary>
        /// Set by SNRCalculator.ComputeSignalToNoise; 0 until then.
        /// </summary>
        double SignalToNoise { get; }
    }

    public interface IPeakList : IEnumerable
    {
    }

    public interface IChromPeakList : IPeakList
    {
        int Count { get; }

        /// <summary>
        /// Largest height, 0 when empty.
        /// </summary>
        double MaxHeight { get; }

        /// <summary>
        /// Largest area, 0 when empty.
        /// </summary>
        double MaxArea { get; }

        IChromPeak this[int index] { get; }
    }
}
