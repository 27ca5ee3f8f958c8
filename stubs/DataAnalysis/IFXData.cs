/*
 * STAND-IN for the mass-spectrometry data-analysis core: x/y data (chromatograms: retention time
 * in minutes / abundance; spectra: m/z / abundance), x ascending.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IFXData
    {
        int Count { get; }

        double[] XValues { get; }

        double[] YValues { get; }
    }

    public interface ISpectrum : IFXData
    {
    }

    public interface IChromLimits
    {
        double XMin { get; }

        double XMax { get; }
    }

    public interface IChromatogram : IFXData
    {
        /// <summary>
        /// First and last retention time of the points (0, 0 when empty).
        /// </summary>
        IChromLimits Limits { get; }

        /// <summary>
        /// The peaks found on the chromatogram; SNRCalculator reads them. Null until set.
        /// </summary>
        IChromPeakList PeakList { get; set; }
    }
}
