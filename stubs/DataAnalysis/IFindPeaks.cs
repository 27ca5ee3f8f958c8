/*
 * STAND-IN for the mass-spectrometry data-analysis core: spectrum peak finding and its parameters.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IFindPeaks
    {
        void FindPeaks(IFXData data, IFindPeaksParameters parameters, out IPeakList peakList);
    }

    public interface IFindPeaksParameters
    {
        IPSetPeakFilter PeakFilterParameters { get; }
    }

    public interface IPSetPeakFilter
    {
        /// <summary>
        /// Peaks lower than this percentage of the data's largest abundance are dropped.
        /// </summary>
        double RelativeThreshold { get; }
    }
}
