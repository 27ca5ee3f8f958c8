/*
 * STAND-IN for the mass-spectrometry data-analysis core: the filter of spectrum peaks by height.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class PSetMSPeakFilter : IPSetPeakFilter
    {
        public PSetMSPeakFilter()
        {
            RelativeThreshold = 0.1;
        }

        public double RelativeThreshold { get; set; }
    }
}
