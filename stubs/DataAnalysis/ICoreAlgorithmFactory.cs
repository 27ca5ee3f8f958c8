/*
 * STAND-IN for the deconvolution engine of the mass-spectrometry data-analysis core: makes the
 * algorithms ChromData runs that depend on the kind of data.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface ICoreAlgorithmFactory
    {
        /// <summary>
        /// The peak finder that picks the ions from the spectrum of the deconvoluted range.
        /// </summary>
        IFindPeaks CreateSpectrumPeakFinder();
    }
}
