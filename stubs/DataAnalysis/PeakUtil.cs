/*
 * STAND-IN for the mass-spectrometry data-analysis core: picking a peak from a peak list.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static class PeakUtil
    {
        /// <summary>
        /// The peak with the largest height (useHeight) or area; the first of equals; null when empty.
        /// </summary>
        public static IChromPeak GetLargestPeak(IChromPeakList peakList, bool useHeight)
        {
            IChromPeak largest = null;
            foreach (IChromPeak peak in peakList)
            {
                if (largest == null ||
                    (useHeight ? peak.Height > largest.Height : peak.Area > largest.Area))
                {
                    largest = peak;
                }
            }
            return largest;
        }

        /// <summary>
        /// The peak whose apex is nearest rt; the first of equals; null when empty.
        /// </summary>
        public static IChromPeak GetNearestPeak(IChromPeakList peakList, double rt)
        {
            IChromPeak nearest = null;
            foreach (IChromPeak peak in peakList)
            {
                if (nearest == null || System.Math.Abs(peak.CenterX - rt) < System.Math.Abs(nearest.CenterX - rt))
                {
                    nearest = peak;
                }
            }
            return nearest;
        }
    }
}
