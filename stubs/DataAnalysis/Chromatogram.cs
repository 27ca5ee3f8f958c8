/*
 * STAND-IN for the mass-spectrometry data-analysis core: a chromatogram, retention times
 * (minutes, ascending) and abundances.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class Chromatogram : FXData, IChromatogram, IChromLimits
    {
        public Chromatogram(double[] retentionTimes, double[] abundances)
            : base(retentionTimes, abundances)
        {
        }

        public IChromLimits Limits
        {
            get { return this; }
        }

        public double XMin
        {
            get { return Count == 0 ? 0 : XValues[0]; }
        }

        public double XMax
        {
            get { return Count == 0 ? 0 : XValues[Count - 1]; }
        }

        public IChromPeakList PeakList { get; set; }
    }
}
