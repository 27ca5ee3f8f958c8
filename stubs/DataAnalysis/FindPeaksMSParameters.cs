/*
 * STAND-IN for the mass-spectrometry data-analysis core: the parameters of spectrum peak finding.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class FindPeaksMSParameters : IFindPeaksParameters
    {
        public FindPeaksMSParameters()
        {
            PeakFilterParameters = new PSetMSPeakFilter();
        }

        public IPSetPeakFilter PeakFilterParameters { get; set; }
    }
}
