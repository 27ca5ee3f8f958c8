/*
 * STAND-IN for the mass-spectrometry data-analysis core: a line spectrum, m/z (ascending) and
 * abundances.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class Spectrum : FXData, ISpectrum
    {
        public Spectrum(double[] mzs, double[] abundances)
            : base(mzs, abundances)
        {
        }
    }
}
