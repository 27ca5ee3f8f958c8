/*
 * Finds and integrates the peaks of a compound's or qualifier's chromatogram.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative
{
    public interface IIntegrator
    {
        IChromPeakList FindPeaks(IChromatogram chromatogram);

        /// <summary>
        /// The peak integrated from (xStart, yStart) to (xEnd, yEnd), null when no point lies
        /// between; peakList is then the found peaks outside it plus the manual peak.
        /// </summary>
        IChromPeak ManualIntegrate(IChromatogram chromatogram, double xStart, double yStart,
            double xEnd, double yEnd, out IChromPeakList peakList);
    }
}
