/*
 * STAND-IN for the deconvolution engine of the mass-spectrometry data-analysis core: the
 * algorithms for data with profile spectra.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class CoreAlgorithmFactory : ICoreAlgorithmFactory
    {
        public IFindPeaks CreateSpectrumPeakFinder()
        {
            return new FindPeaksMS();
        }
    }
}
