/*
 * STAND-IN for the mass-spectrometry data-analysis core: peak finding in a profile spectrum. A peak
 * is a local maximum above the filter's threshold (the first point of a flat top); its m/z is the
 * abundance-weighted centroid of the maximum and its two neighbours, its height the maximum.
 */
using System.Linq;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public class FindPeaksMS : IFindPeaks
    {
        public void FindPeaks(IFXData data, IFindPeaksParameters parameters, out IPeakList peakList)
        {
            PeakList peaks = new PeakList();
            if (data.Count > 0)
            {
                double threshold = data.YValues.Max() * parameters.PeakFilterParameters.RelativeThreshold / 100;
                for (int i = 0; i < data.Count; i++)
                {
                    if (data.YValues[i] > 0 && data.YValues[i] >= threshold)
                    {
                        IPeak peak = PeakAt(data.XValues, data.YValues, i);
                        if (peak != null)
                        {
                            peaks.Add(peak);
                        }
                    }
                }
            }
            peakList = peaks;
        }

        /// <summary>
        /// The peak at point i (which is above the threshold), or null.
        /// </summary>
        protected virtual IPeak PeakAt(double[] x, double[] y, int i)
        {
            int last = x.Length - 1;
            if ((i > 0 && y[i - 1] >= y[i]) || (i < last && y[i + 1] > y[i]))
            {
                return null;
            }
            int from = System.Math.Max(i - 1, 0);
            int to = System.Math.Min(i + 1, last);
            double sum = 0;
            double weighted = 0;
            for (int k = from; k <= to; k++)
            {
                sum += y[k];
                weighted += x[k] * y[k];
            }
            return new Peak(weighted / sum, y[i]);
        }
    }
}
