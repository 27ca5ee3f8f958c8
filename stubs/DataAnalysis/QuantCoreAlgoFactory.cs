/*
 * STAND-IN for the deconvolution engine of the mass-spectrometry data-analysis core: the
 * algorithms for line (centroided) spectra, as a sample folder's scans hold them.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class QuantCoreAlgoFactory : ICoreAlgorithmFactory
    {
        public IFindPeaks CreateSpectrumPeakFinder()
        {
            return new QuantFindPeaksMS();
        }
    }
}
