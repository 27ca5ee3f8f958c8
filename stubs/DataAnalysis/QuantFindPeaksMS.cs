/*
 * STAND-IN for the mass-spectrometry data-analysis core: peak finding in a line (centroided)
 * spectrum, as the sample data holds: every line above the filter's threshold is a peak at its
 * own m/z and abundance.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class QuantFindPeaksMS : FindPeaksMS
    {
        protected override IPeak PeakAt(double[] x, double[] y, int i)
        {
            return new Peak(x[i], y[i]);
        }
    }
}
