/*
 * STAND-IN for the mass-spectrometry data-analysis core: which scans a spectrum or chromatogram is
 * extracted from.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IPSetExtractSpectrum
    {
        /// <summary>
        /// Scans of these types (flags); Unspecified takes every type.
        /// </summary>
        MSScanType ScanType { get; }

        /// <summary>
        /// Positive or Negative scans; UnSpecified and DontCare take both.
        /// </summary>
        IonPolarity Polarity { get; }

        /// <summary>
        /// Scans whose precursor m/z is within 0.01 of it; 0 takes every precursor.
        /// </summary>
        double PrecursorMz { get; }

        /// <summary>
        /// Scans whose retention time lies in the range (inclusive); null takes the whole run.
        /// </summary>
        IRange TimeRange { get; }
    }

    public interface IPSetExtractChrom : IPSetExtractSpectrum
    {
        /// <summary>
        /// Each point sums the abundances whose m/z lies in any of these ranges (inclusive); an
        /// empty collection sums all of the scan.
        /// </summary>
        RangeCollection MzRanges { get; }
    }
}
